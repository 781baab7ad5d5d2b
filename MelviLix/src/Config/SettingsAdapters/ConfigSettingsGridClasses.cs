/*
 * Adapts three kinds of setting lists into dynamic property sets for a Windows Forms property
 * grid. Each adapter implements ICustomTypeDescriptor and, on every GetProperties call, builds one
 * nested DictionaryPropertyDescriptor per setting that passes its visibility and filter rules. A
 * grid edit goes through that descriptor's SetValue: an optional validator type runs first, then
 * the value is stored, then the owning adapter raises events so the host can rebuild the grid. The
 * first two adapters also raise HeightChanged with a pixel estimate from visible rows and
 * categories. The third adapter also considers template and auto-style state.
 */
namespace MelviLix.Config.SettingsAdapters
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Forms;
  using MelviLix.Helpers.Namespace;
  using MelviLix.Interfaces;
  using MelviLix.Node.Attributes;
  using MelviLix.Node.Common;
  using MelviLix.Object.Attributes;
  using MelviLix.Validators;
  using MessageBox = System.Windows.Forms.MessageBox;

  /// <summary>
  /// Exposes node settings held in NodeSettingData entries and stores edits through
  /// NodeHost.SetSetting. Filter conditions are read from the host node's settings, not from this
  /// list.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SettingsInfoGridAdapter : ICustomTypeDescriptor
  {
    /// <summary>
    /// The list shown in the grid, and also the list SetValue scans to decide which refresh events
    /// to raise.
    /// </summary>
    public List<NodeSettingData> SettingList;
    /// <summary>
    /// Set by each GetProperties call and used only to compute the HeightChanged value.
    /// </summary>
    private int mVisibleCount;
    private int mCategoryCount;

    /// <summary>
    /// The host must be non-null, because its Config is read here before any other use.
    /// </summary>
    public SettingsInfoGridAdapter(NodeHost host, List<NodeSettingData> d, IThemePanel panel)
    {
      Host = host;
      Config = host.Config;
      SettingList = d;
      ThemePanel = panel;
    }

    // Add event delegate and event
    public delegate void RefreshDelegate();
    /// <summary>
    /// Receives a suggested grid height in pixels, computed as 16 per visible row plus 16 per
    /// category.
    /// </summary>
    public delegate void HeightChangedDelegate(int size);

    public event HeightChangedDelegate HeightChanged;

    public IConfig Config { get; set; }

    public NodeHost Host { get; set; }

    public IThemePanel ThemePanel { get; set; }

    /// <summary>
    /// Returns an empty string so that, when the ExpandableObjectConverter turns this object into
    /// text, no summary appears beside the expandable entry.
    /// </summary>
    public override string ToString()
    {
      return "";
    }

    // Add event delegate and event
    public event RefreshDelegate Refresh;
    /// <summary>
    /// Raised instead of Refresh after an edit when a list entry has both a filter and a
    /// ConfigControl. Such entries are never placed in the grid, so they are presumably drawn by a
    /// separate control.
    /// </summary>
    public event RefreshDelegate RefreshConfigControl;

    #region ICustomTypeDescriptor explicit interface definitions
    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public String GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    /// <summary>
    /// Every descriptor gets the adapter itself as its component. The descriptors ignore that
    /// argument and work on the setting they captured.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    public AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    public object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    /// <summary>
    /// With no default property, the grid does not preselect any row.
    /// </summary>
    public PropertyDescriptor GetDefaultProperty()
    {
      return null;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      // The parameterless overload delegates with an empty filter array, so both entry points
      // build the same descriptor set.
      return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
    }

    /// <summary>
    /// Rebuilds the descriptor list from scratch on each call, so visibility depends on the current
    /// filter values. The grid calls this again after Refresh is raised.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      ArrayList properties = new ArrayList();
      List<string> categories = new List<string>();
      this.mVisibleCount = 0;

      foreach (NodeSettingData si in SettingList)
      {
        // Starts from the shared attributes array. AddCategory returns a resized copy, so the
        // caller's array stays unchanged for the next setting.
        Attribute[] attr = attributes;
        if (si.PasswordField)
        {
          // Marks the row as a password field so the grid masks its text.
          attr = AddCategory(attributes, new PasswordPropertyTextAttribute(true));
        }

        // The descriptor is created before the visibility check. It is added to the result only if
        // one of the branches below accepts it.
        var thisProp = new DictionaryPropertyDescriptor(si, si.Name, this, this.SettingList, attr);

        // A filtered setting is shown only while another setting holds a matching value. Filtered
        // settings that have a ConfigControl fall to the else branch, where a non-empty
        // ConfigControl keeps them out.
        if (!string.IsNullOrEmpty(si.FilterPropertyName) && string.IsNullOrEmpty(si.ConfigControl))
        {
          // The controlling setting is looked up in the host node's settings. If no such name
          // exists, or its value is null, the dependent setting stays hidden.
          NodeSettingData fsi = this.GetSettingData(Host, si.FilterPropertyName);
          if (fsi?.Value != null)
          {
            // Enums are compared by integer value. For example, an enum value of 2 matches a
            // FilterPropertyValue of 2. Other types are compared by their ToString text.
            if (fsi.Value is Enum enumValue)
            {
              var currentValue = Convert.ToInt32(enumValue);
              var targetValue = (int)si.FilterPropertyValue;
              if (currentValue == targetValue)
              {
                properties.Add(thisProp);
              }
            }
            else if (fsi.Value.ToString() == si.FilterPropertyValue.ToString())
            {
              properties.Add(thisProp);
            }
          }
        }
        else
        {
          // Unfiltered settings appear unless marked Hidden or assigned to a ConfigControl.
          if (!si.Hidden && string.IsNullOrEmpty(si.ConfigControl))
          {
            properties.Add(thisProp);
          }
        }

        // Categories are collected for every setting, including hidden and filtered-out ones, so
        // the category count can exceed the number of categories actually shown.
        if (!categories.Contains(si.Category))
        {
          categories.Add(si.Category);
        }

      }

      // For example, 5 visible rows in 3 collected categories give a height of (3 + 5) * 16 = 128.
      this.mVisibleCount = properties.Count;
      this.mCategoryCount = categories.Count;

      // Notify subscribers about height change
      this.HeightChanged?.Invoke((this.mCategoryCount + this.mVisibleCount) * 16);

      var pdc = new PropertyDescriptorCollection(
          (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));

      return pdc;
    }

    /// <summary>
    /// Returns the first match by exact, case-sensitive name, or null when the node has no setting
    /// with that name.
    /// </summary>
    public NodeSettingData GetSettingData(NodeHost host, string name)
    {
      return host.NodeObject.NodeSettings.FirstOrDefault(si => si.Name == name);
    }

    #endregion

    /// <summary>
    /// Array.Resize makes a new array one longer and copies into it, then the extra attribute goes
    /// in the last slot. For example, 2 attributes become 3 with the password attribute third.
    /// </summary>
    private static Attribute[] AddCategory(Attribute[] attributes, Attribute attrObj)
    {
      Array.Resize(ref attributes, attributes.Length + 1);
      attributes[attributes.Length - 1] = attrObj;
      return attributes;
    }

    public void RefreshSettings(string propertyName, object value)
    {
    }


    // Custom PropertyDescriptor
    private class DictionaryPropertyDescriptor : PropertyDescriptor
    {
      /// <summary>
      /// The setting captured at construction is the only data source for reads and writes. Every
      /// descriptor built in one GetProperties call shares the same list and parent.
      /// </summary>
      private readonly NodeSettingData mSettingInfo;
      private readonly List<NodeSettingData> mList;
      private readonly SettingsInfoGridAdapter mParent;

      internal DictionaryPropertyDescriptor(NodeSettingData d, object key, SettingsInfoGridAdapter parent, List<NodeSettingData> dictionary, Attribute[] attributes)
          : base(key.ToString(), attributes)
      {
        this.mSettingInfo = d;
        this.mList = dictionary;
        this.mParent = parent;
      }

      /// <summary>
      /// Falls back to the internal setting name when no display name is set.
      /// </summary>
      public override string DisplayName
      {
        get
        {
          if (!string.IsNullOrEmpty(this.mSettingInfo.DisplayName))
          {
            return this.mSettingInfo.DisplayName;
          }

          return this.mSettingInfo.Name;
        }
      }

      public override Type PropertyType
      {
        get
        {
          // The grid uses this type to choose the converter and editor for the row.
          return this.mSettingInfo.ValueType;
        }
      }

      public override void SetValue(object component, object value)
      {
        // Validator holds a type name that Type.GetType resolves. If the name cannot be resolved,
        // validation is skipped and the value is stored as entered.
        if (!string.IsNullOrEmpty(this.mSettingInfo.Validator))
        {
          Type t = Type.GetType(this.mSettingInfo.Validator);
          if (t != null)
          {
            object o = Activator.CreateInstance(t);

            // A validator instance can act both as an auto-corrector and as a validator.
            // Correction runs first, so validation checks the corrected value.
            if (o is IAutoCorrectAttribute autocorrect)
            {
              value = autocorrect.GetCorrectedValue(value);
            }

            // If validation fails, the error message is shown and the method returns before
            // storing anything or raising events, so the grid keeps the old value.
            if (o is IValidationAttribute validate)
            {
              if (!validate.Validate(this.mParent.Host, value))
              {
                MessageBox.Show(validate.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
              }
            }
          }
        }

        // The value the host returns is stored in the setting, not the raw input. With no host,
        // the edit is not stored at all.
        if (this.mParent.Host != null)
        {
          object v = this.mParent.Host.SetSetting(this.mSettingInfo.Name, value, false);
          this.mSettingInfo.Value = v;
        }

        // Scans the whole list and raises an event once for each filtered entry. With three
        // filtered settings, one edit raises the event three times.
        foreach (NodeSettingData n in this.mList)
        {
          if (!string.IsNullOrEmpty(n.FilterPropertyName) && !string.IsNullOrEmpty(n.ConfigControl))
          {
            this.mParent.RefreshConfigControl?.Invoke();
          }
          else if (!string.IsNullOrEmpty(n.FilterPropertyName))
          {
            this.mParent.Refresh?.Invoke();
          }
        }
      }

      /// <summary>
      /// Returns the cached setting value. It is refreshed only when SetValue stores the host's
      /// result.
      /// </summary>
      public override object GetValue(object component)
      {
        return this.mSettingInfo.Value;
      }

      public override string Description
      {
        get
        {
          return this.mSettingInfo.Description;
        }
      }

      public override string Category
      {
        get
        {
          return this.mSettingInfo.Category;
        }
      }

      /// <summary>
      /// A setting-specific editor takes precedence. Otherwise the grid's default editor lookup for
      /// the property type applies.
      /// </summary>
      public override object GetEditor(Type editorBaseType)
      {
        object o = this.mSettingInfo.GetEditor();
        if (o != null)
        {
          return o;
        }

        return base.GetEditor(editorBaseType);
      }

      public override bool IsReadOnly
      {
        get
        {
          if (this.mSettingInfo.ReadOnly)
          {
            return true;
          }
          return false;
        }
      }

      public override Type ComponentType
      {
        get { return null; }
      }

      /// <summary>
      /// Reset is disabled, so the grid's reset command is never offered. The empty ResetValue
      /// below is never reached through it.
      /// </summary>
      public override bool CanResetValue(object component)
      {
        return false;
      }

      public override void ResetValue(object component)
      {
      }

      /// <summary>
      /// Returning true makes the grid show every value as changed from its default, in bold.
      /// </summary>
      public override bool ShouldSerializeValue(object component)
      {
        return true;
      }
    }
  }

  /// <summary>
  /// Exposes the public properties of any object that carry SettingInfoAttribute. Edits are written
  /// back through each SettingData.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class GenericSettingsInfoGridAdapter : ICustomTypeDescriptor
  {
    public delegate void HeightChangedDelegate(int size);
    public delegate void RefreshDelegate();
    public delegate void UpdateDelegate();

    public List<SettingData> SettingList;
    private int mVisibleCount;
    private int mCategoryCount;

    public NodeHost Host { get; set; }

    public event HeightChangedDelegate HeightChanged;

    public object SelectedObject { get; set; }

    public override string ToString()
    {
      return "";
    }

    public event RefreshDelegate Refresh;

    public event UpdateDelegate Update;

    /// <summary>
    /// A null selectedObject throws at GetType. The object's public properties are scanned once
    /// here, so properties added later are not picked up.
    /// </summary>
    public GenericSettingsInfoGridAdapter(object selectedObject, NodeHost host)
    {
      this.Host = host;
      Type type = selectedObject.GetType();
      var allSettingInfo = new List<SettingInfoInfo>();

      // Each SettingInfoAttribute on a property produces its own entry. A property with two such
      // attributes therefore appears twice.
      foreach (PropertyInfo i in type.GetProperties())
      {
        foreach (object o in i.GetCustomAttributes(true))
        {
          SettingInfoAttribute nsi = o as SettingInfoAttribute;
          if (nsi != null)
          {
            var tsi = new SettingInfoInfo(i.Name, nsi, i);
            allSettingInfo.Add(tsi);
          }
        }
      }

      // Each entry is bound to selectedObject so that SettingData can read and write the object's
      // property.
      var settingList = allSettingInfo.Select(nsi => new SettingData(nsi, selectedObject)).ToList();
      this.SettingList = settingList;
      this.SelectedObject = selectedObject;
    }

    #region ICustomTypeDescriptor explicit interface definitions
    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public String GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    public AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    public object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
      return null;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
    }

    /// <summary>
    /// Same visibility and height logic as the node adapter. Filters are resolved against this
    /// adapter's own list, and ConfigControl is not checked for filtered settings.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      ArrayList properties = new ArrayList();
      List<string> categories = new List<string>();
      this.mVisibleCount = 0;

      // All values are refreshed from the object before any filter is checked. A filter that tests
      // another setting then sees that setting's current property value, not a stale cached one.
      foreach (SettingData si in this.SettingList)
      {
        si.UpdateValueFromPropertyInfo();
      }

      // The second pass decides visibility using the values just refreshed.
      foreach (SettingData si in this.SettingList)
      {
        Attribute[] attr = attributes;
        if (si.PasswordField)
        {
          attr = AddCategory(attributes, new PasswordPropertyTextAttribute(true));
        }

        var thisProp = new DictionaryPropertyDescriptor(si, si.Name, this, this.SettingList, attr);

        // A filtered setting is shown only while its controlling setting's value matches
        // FilterPropertyValue. A missing controlling setting or a null value hides it.
        if (!string.IsNullOrEmpty(si.FilterPropertyName))
        {
          SettingData fsi = this.GetSettingData(si.FilterPropertyName);

          if (fsi?.Value != null)
          {
            // For enum values the comparison is numeric. Otherwise the ToString texts must be
            // equal, so a bool filter written as the text True matches a true value.
            if (fsi.Value is Enum)
            {
              if ((int)fsi.Value == (int)si.FilterPropertyValue)
              {
                properties.Add(thisProp);
              }
            }
            else
            {
              if (fsi.Value.ToString() == si.FilterPropertyValue.ToString())
              {
                properties.Add(thisProp);
              }
            }
          }
        }
        else
        {
          if (!si.Hidden && string.IsNullOrEmpty(si.ConfigControl))
          {
            properties.Add(thisProp);
          }
        }

        if (!categories.Contains(si.Category))
        {
          categories.Add(si.Category);
        }
      }

      this.mVisibleCount = properties.Count;
      this.mCategoryCount = categories.Count;

      // Notify subscribers about height change
      this.HeightChanged?.Invoke((this.mCategoryCount + this.mVisibleCount) * 16);

      var pdc = new PropertyDescriptorCollection(
          (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));

      return pdc;
    }

    /// <summary>
    /// Searches only this adapter's list by exact name and returns null when nothing matches.
    /// </summary>
    public SettingData GetSettingData(string name)
    {
      return this.SettingList.FirstOrDefault(si => si.Name == name);
    }

    #endregion

    private static Attribute[] AddCategory(Attribute[] attributes, Attribute attrObj)
    {
      Array.Resize(ref attributes, attributes.Length + 1);
      attributes[attributes.Length - 1] = attrObj;
      return attributes;
    }

    // Custom PropertyDescriptor
    private class DictionaryPropertyDescriptor : PropertyDescriptor
    {
      private readonly SettingData mSettingInfo;
      private readonly List<SettingData> mList;
      private readonly GenericSettingsInfoGridAdapter mParent;

      internal DictionaryPropertyDescriptor(SettingData d, object key, GenericSettingsInfoGridAdapter parent, List<SettingData> dictionary, Attribute[] attributes)
          : base(key.ToString(), attributes)
      {
        this.mSettingInfo = d;
        this.mList = dictionary;
        this.mParent = parent;
      }

      public override string DisplayName
      {
        get
        {
          if (!string.IsNullOrEmpty(this.mSettingInfo.DisplayName))
          {
            return this.mSettingInfo.DisplayName;
          }

          return this.mSettingInfo.Name;
        }
      }

      public override Type PropertyType
      {
        get
        {
          return this.mSettingInfo.ValueType;
        }
      }

      public override void SetValue(object component, object value)
      {
        if (!string.IsNullOrEmpty(this.mSettingInfo.Validator))
        {
          Type t = Type.GetType(this.mSettingInfo.Validator);
          if (t != null)
          {
            object o = Activator.CreateInstance(t);

            if (o is IAutoCorrectAttribute autocorrect)
            {
              value = autocorrect.GetCorrectedValue(value);
            }

            if (o is IValidationAttribute validate)
            {
              if (!validate.Validate(this.mParent.Host, value))
              {
                MessageBox.Show(validate.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
              }
            }
          }
        }

        // The value is written back to the selected object. Update then notifies listeners of the
        // change.
        this.mSettingInfo.SetValue(value);
        this.mParent.Update?.Invoke();

        // Refresh is raised at most once per edit, and only when some setting in the list depends
        // on a filter.
        foreach (SettingData n in this.mList)
        {
          if (!string.IsNullOrEmpty(n.FilterPropertyName))
          {
            this.mParent.Refresh?.Invoke();
            return;
          }
        }
      }

      public override object GetValue(object component)
      {
        return this.mSettingInfo.Value;
      }

      public override string Description
      {
        get
        {
          return this.mSettingInfo.Description;
        }
      }

      public override string Category
      {
        get
        {
          return this.mSettingInfo.Category;
        }
      }

      public override object GetEditor(Type editorBaseType)
      {
        // This will return a type converter based editor if defined
        object o = this.mSettingInfo.GetEditor();
        if (o != null)
        {
          return o;
        }

        return base.GetEditor(editorBaseType);
      }

      public override bool IsReadOnly
      {
        get
        {
          if (this.mSettingInfo.ReadOnly)
          {
            return true;
          }
          return false;
        }
      }

      public override Type ComponentType
      {
        get { return null; }
      }

      public override bool CanResetValue(object component)
      {
        return false;
      }

      public override void ResetValue(object component)
      {
      }

      public override bool ShouldSerializeValue(object component)
      {
        return true;
      }
    }
  }

  /// <summary>
  /// Exposes a control's settings. Visibility also depends on whether the host is editing a
  /// template and on the control's auto-style state. Filters are evaluated by reading properties of
  /// Object through reflection.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class ControlSettingsInfoGridAdapter : ICustomTypeDescriptor
  {
    public delegate void ValueChangedDelegate();
    /// <summary>
    /// Stored by the first constructor but not read by any code in this class.
    /// </summary>
    public Type ObjectType;
    public bool UpdateHost;

    public List<SettingData> SettingList;

    public IConfig Config { get; set; }

    public NodeHost Host { get; set; }

    public object Object { get; set; }

    public IThemePanel ThemePanel { get; set; }

    public override string ToString()
    {
      return "";
    }

    public event ValueChangedDelegate ValueChanged;

    /// <summary>
    /// The host must be non-null, since its Config is read first. The settings list is supplied by
    /// the caller rather than discovered.
    /// </summary>
    public ControlSettingsInfoGridAdapter(NodeHost host, List<SettingData> d, Type type, object themeObject, IThemePanel panel)
    {
      this.Config = host.Config;
      Host = host;
      ObjectType = type;
      SettingList = d;
      this.Object = themeObject;
      this.ThemePanel = panel;
    }

    /// <summary>
    /// This constructor leaves Host null. Template checks in GetProperties are skipped and
    /// validators receive a null host.
    /// </summary>
    public ControlSettingsInfoGridAdapter(IConfig config, IThemeControl themeObject)
    {
      this.Config = config;
      // The type's full name and its assembly's simple name are joined with a comma and a space to
      // form the key for the control type lookup.
      List<SettingInfoInfo> allSettingInfoInfo = NamespaceBrowser.GetControlTypeInfo(themeObject.GetType().FullName + ", " + themeObject.GetType().Assembly.GetName().Name).NodeSettings;
      var settingList = new List<SettingData>();
      foreach (SettingInfoInfo nsi in allSettingInfoInfo)
      {
        var tsi = new SettingData(nsi, themeObject);
        settingList.Add(tsi);
      }

      SettingList = settingList;
      this.Object = themeObject;
    }

    #region ICustomTypeDescriptor explicit interface definitions
    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public String GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    public AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    public object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
      return null;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { });
    }

    /// <summary>
    /// There is no height event here. ValueChanged is the only notification, raised from SetValue
    /// through Refresh.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      var templateObject = false;
      // Template mode holds only when the host's node type string equals one of the two template
      // type names.
      if (Host != null)
      {
        templateObject = ((Host.NodeObjectType == "NORSAVANGeneral.Template.ControlTemplate, NORSAVANGeneral") || (Host.NodeObjectType == "NORSAVANGeneral.Template.ControlType, NORSAVANGeneral"));
      }

      var properties = new ArrayList();

      foreach (SettingData si in this.SettingList)
      {
        Attribute[] attr = attributes;
        if (si.PasswordField)
        {
          attr = AddCategory(attributes, new PasswordPropertyTextAttribute(true));
        }

        var thisProp = new DictionaryPropertyDescriptor(si, si.Name, this, this.SettingList, attr);
        // While a template is edited, only the Image setting and settings marked TemplateSettable
        // are listed.
        if (templateObject)
        {
          if (si.Name != "Image" && !si.TemplateSettable)
          {
            continue;
          }
        }
        else
        {
          // On a non-template control with AutoStyle on and a template attached, TemplateSettable
          // settings are dropped, since the template supplies those values.
          if ((this.Object is IValueDataControl dataControl) && (dataControl.AutoStyle && si.TemplateSettable && dataControl.HasTemplate))
          {
            continue;
          }
        }

        // Unlike the other adapters, the filter is checked against a live property of Object,
        // found by name. If that property does not exist, the setting is hidden.
        if (!string.IsNullOrEmpty(si.FilterPropertyName))
        {
          if (!si.Hidden)
          {
            PropertyInfo filterProperty = this.Object.GetType().GetProperty(si.FilterPropertyName);
            if (filterProperty != null)
            {
              // The live value is compared as text. A null property value matches nothing, because
              // FilterPropertyValue.ToString() is not null.
              if (filterProperty.GetValue(this.Object, null)?.ToString() == si.FilterPropertyValue.ToString())
              {
                properties.Add(thisProp);
              }
            }
          }
        }
        else
        {
          if (!si.Hidden && string.IsNullOrEmpty(si.ConfigControl))
          {
            properties.Add(thisProp);
          }
        }
      }

      var pdc = new PropertyDescriptorCollection(
          (PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));

      return pdc;
    }

    #endregion

    /// <summary>
    /// Returns a copy one element longer, so the shared attributes array passed to GetProperties is
    /// never changed.
    /// </summary>
    private static Attribute[] AddCategory(Attribute[] attributes, Attribute attrObj)
    {
      Array.Resize(ref attributes, attributes.Length + 1);
      attributes[attributes.Length - 1] = attrObj;
      return attributes;
    }

    /// <summary>
    /// SetValue reaches this method through mParent to raise ValueChanged.
    /// </summary>
    private void Refresh()
    {
      this.ValueChanged?.Invoke();
    }

    // Custom PropertyDescriptor
    private class DictionaryPropertyDescriptor : PropertyDescriptor
    {
      private readonly SettingData mSettingInfo;
      private readonly List<SettingData> mList;
      private readonly ControlSettingsInfoGridAdapter mParent;

      internal DictionaryPropertyDescriptor(SettingData d, object key, ControlSettingsInfoGridAdapter parent, List<SettingData> dictionary, Attribute[] attributes)
          : base(key.ToString(), attributes)
      {
        this.mSettingInfo = d;
        this.mList = dictionary;
        this.mParent = parent;
      }

      public override string DisplayName
      {
        get
        {
          if (!string.IsNullOrEmpty(this.mSettingInfo.DisplayName))
          {
            return this.mSettingInfo.DisplayName;
          }

          return this.mSettingInfo.Name;
        }
      }

      /// <summary>
      /// Resolves the setting's type name string. The three System.Drawing types map directly to
      /// typeof, so they resolve without a type lookup.
      /// </summary>
      public override Type PropertyType
      {
        get
        {
          Type converter;
          if (this.mSettingInfo != null)
          {
            if (this.mSettingInfo.Type == "System.Drawing.Color, System.Drawing")
            {
              return typeof(System.Drawing.Color);
            }
            else if (this.mSettingInfo.Type == "System.Drawing.Point, System.Drawing")
            {
              return typeof(System.Drawing.Point);
            }
            else if (this.mSettingInfo.Type == "System.Drawing.Size, System.Drawing")
            {
              return typeof(System.Drawing.Size);
            }
            else
            {
              // Type.GetType returns null for an unknown name and can throw for a badly formed
              // one. Both cases give a null property type.
              try
              {
                converter = Type.GetType(this.mSettingInfo.Type);
              }
              catch (Exception)
              {
                converter = null;
              }
            }
          }
          else
          {
            return null;
          }

          return converter;
        }
      }

      public override void SetValue(object component, object value)
      {
        if (!string.IsNullOrEmpty(this.mSettingInfo.Validator))
        {
          Type type = Type.GetType(this.mSettingInfo.Validator);
          if (type != null)
          {
            object o = Activator.CreateInstance(type);

            if (o is IAutoCorrectAttribute autoCorrect)
            {
              value = autoCorrect.GetCorrectedValue(value);
            }

            if (o is IValidationAttribute validate)
            {
              if (!validate.Validate(this.mParent.Host, value))
              {
                MessageBox.Show(validate.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
              }
            }
          }
        }

        // A null value, for example one an auto-corrector returned, is not stored. The refresh
        // below still runs.
        if (value != null)
        {
          this.mSettingInfo.SetValue(value);
        }

        // ValueChanged is raised once, on the first filtered setting found. It is not raised when
        // no setting in the list has a filter.
        foreach (SettingData n in this.mList)
        {
          if (!string.IsNullOrEmpty(n.FilterPropertyName))
          {
            this.mParent.Refresh();
            return;
          }
        }
      }

      public override object GetValue(object component)
      {
        return this.mSettingInfo.Value;
      }

      public override string Description
      {
        get
        {
          return this.mSettingInfo.Description;
        }
      }

      public override string Category
      {
        get
        {
          return this.mSettingInfo.Category;
        }
      }

      public override object GetEditor(Type editorBaseType)
      {
        object o = this.mSettingInfo.GetEditor();
        if (o != null)
        {
          return o;
        }

        return base.GetEditor(editorBaseType);
      }

      public override bool IsReadOnly
      {
        get
        {
          if (this.mSettingInfo.ReadOnly) 
          {
            return true;
          }
          return false;
        }
      }

      public override Type ComponentType
      {
        get { return null; }
      }

      public override bool CanResetValue(object component)
      {
        return false;
      }

      public override void ResetValue(object component)
      {
      }

      public override bool ShouldSerializeValue(object component)
      {
        return true;
      }
    }
  }
}
