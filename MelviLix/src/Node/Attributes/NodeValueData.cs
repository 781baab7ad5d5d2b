using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviLix.Data.Converters;
using MelviLix.Helpers.Instance;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Log.Data;
using MelviLix.Node.Common;
using MelviLix.Node.Interfaces;
using MelviLix.Interfaces;
using MelviLix.Object.Namespace;
using MelviLix.References;
using MelviLix.ValueTypes;

namespace MelviLix.Node.Attributes
{
    /// <summary>
    ///     This object holds the value and display behaviour of a value
    /// </summary>
    [Serializable, TypeConverter(typeof(ValueDataConverter))]
    public class NodeValueData : NodeValueInfo, ISerializable
    {
        #region Variables

        [NonSerialized][JsonIgnore] private NodeBase _nodeObject;

        /// <summary>
        ///     The List of ValueReferences that may change the value of this Node
        /// </summary>
        public List<ValueReference> Usages = new List<ValueReference>();
        [NonSerialized][JsonIgnore] public NodeHost Host;
        [Browsable(true)] private List<EnumItem> _descriptions = new List<EnumItem>();
        ValueTemplateReference mOldTemplate;
        ImageReference mOldImage;
        private readonly object _usagesLock = new object();
        private object mLock = new object();
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a NodeValueData, a sub-object of NodeValue. Contains settings for UI elements when visualising the NodeValue.
        /// </summary>
        public NodeValueData()
        {
            Template = "";
            Image = "";
            TextTrue = "";
            TextFalse = "";
            Unit = "";
            MinValue = 0;
            MaxValue = 0;
            DecimalPlaces = 1;
            Descriptions = new List<EnumItem>();
        }

        /// <summary>
        /// Creates a NodeValueData, a sub-object of NodeValue
        /// </summary>
        /// <param name="nsi">Base NodeValueInfo</param>
        /// <param name="nodeObject"></param>
        public NodeValueData(NodeValueInfo nsi, NodeBase nodeObject)
        {
            Attribute = nsi.Attribute;
            Name = nsi.Name;
            ValueType = nsi.ValueType;
            PropertyInfo = nsi.PropertyInfo;
            if (!string.IsNullOrEmpty(Attribute.Image))
                Image = nsi.Attribute.Image;
            _nodeObject = nodeObject;
            UpdateValueFromPropertyInfo();
            if (Value == null)
                Value = Reflector.CreateInstance(ValueType);
            if (Value is NORSAVANEnum norsavanEnum)
                Descriptions = norsavanEnum.StatusValues;

        }

        /// <summary>
        /// Used for deserialization
        /// </summary>
        /// <param name="info">The Serialization Info</param>
        /// <param name="context"></param>
        public NodeValueData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Name = (string)info.GetValue("NodeValueInfo+<Name>k__BackingField", typeof(string));
                Value = info.GetValue("<Value>k__BackingField", typeof(object));
                LastChange = (DateTime)info.GetValue("<LastChange>k__BackingField", typeof(DateTime));
                if (SerCheck.HasValue(info, nameof(Template), typeof(ValueTemplateReference)))
                    mOldTemplate = (ValueTemplateReference)info.GetValue(nameof(Template), typeof(ValueTemplateReference));
                else if (SerCheck.HasValue(info, nameof(Template), typeof(string)))
                    Template = (string)info.GetValue(nameof(Template), typeof(string));
                if (SerCheck.HasValue(info, "Icon", typeof(ImageReference)))
                    mOldImage = (ImageReference)info.GetValue("Icon", typeof(ImageReference));
                else if (SerCheck.HasValue(info, nameof(Image), typeof(string)))
                    Image = (string)info.GetValue(nameof(Image), typeof(string));
                TextTrue = (string)SerCheck.GetValue(info, nameof(TextTrue), typeof(string));
                TextFalse = (string)SerCheck.GetValue(info, nameof(TextFalse), typeof(string));
                Unit = (string)SerCheck.GetValue(info, nameof(Unit), typeof(string));
                MinValue = (double)SerCheck.GetValue(info, nameof(MinValue), typeof(double));
                MaxValue = (double)SerCheck.GetValue(info, nameof(MaxValue), typeof(double));
                DecimalPlaces = (int)SerCheck.GetValue(info, nameof(DecimalPlaces), typeof(int));
                if (SerCheck.HasValue(info, nameof(Descriptions), typeof(List<string>)))
                {
                    var descriptionStrings = (List<string>)info.GetValue(nameof(Descriptions), typeof(List<string>));
                    Descriptions = new List<EnumItem>();
                    var count = 0;
                    foreach (var str in descriptionStrings)
                    {
                        Descriptions.Add(new EnumItem(count, str));
                        count++;
                    }
                }
                if (SerCheck.HasValue(info, nameof(Descriptions), typeof(List<EnumItem>)))
                {
                    Descriptions = (List<EnumItem>)info.GetValue(nameof(Descriptions), typeof(List<EnumItem>));
                    if (Value is NORSAVANEnum norsavanEnum)
                        norsavanEnum.StatusValues = Descriptions;
                }
                if (Descriptions == null)
                    Descriptions = new List<EnumItem>();
            }
            catch (Exception)
            {
                // ignored
            }

        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("NodeValueInfo+<Name>k__BackingField", Name);
            info.AddValue("NodeValueInfo+<ValueType>k__BackingField", Type);
            info.AddValue("<Value>k__BackingField", Value);
            info.AddValue("<LastChange>k__BackingField", LastChange);
            info.AddValue(nameof(Template), Template);
            info.AddValue(nameof(Image), Image);
            info.AddValue(nameof(TextTrue), TextTrue);
            info.AddValue(nameof(TextFalse), TextFalse);
            info.AddValue(nameof(Unit), Unit);
            info.AddValue(nameof(MinValue), MinValue);
            info.AddValue(nameof(MaxValue), MaxValue);
            info.AddValue(nameof(DecimalPlaces), DecimalPlaces);
            info.AddValue(nameof(Controls), Controls);
            info.AddValue(nameof(UnitDescription), UnitDescription);
            info.AddValue(nameof(Descriptions), Descriptions);
        }

        #endregion

        /// <summary>
        /// Overwrites a NodeValueData in this NodeValue object with the data from another NodeValue Info
        /// </summary>
        /// <param name="vd">This NodeValue to overwrite with</param>
        public void Overwrite(NodeValueData vd)
        {
            if (vd == null)
                return;
            mOldTemplate = vd.mOldTemplate;
            mOldImage = vd.mOldImage;
            Image = vd.Image;
            Template = vd.Template;
            TextTrue = vd.TextTrue;
            TextFalse = vd.TextFalse;
            Unit = vd.Unit;
            MinValue = vd.MinValue;
            MaxValue = vd.MaxValue;
            DecimalPlaces = vd.DecimalPlaces;
            Descriptions = vd.Descriptions;
            if (vd.Value != null)
            {
                SetValueViaPropertyInfo(vd.Value);
                ValueChanged(vd.Value);
            }
            else
            {
                UpdateValueFromPropertyInfo();
                if (Value == null)
                {
                    Value = Reflector.CreateInstance(ValueType);
                }

            }
        }

        public override string ToString()
        {
            if (Value != null)
            {
                switch (Value)
                {
                    case bool b:
                        {
                            if (b && !string.IsNullOrEmpty(TextTrue))
                                return TextTrue;
                            if (!b && !string.IsNullOrEmpty(TextFalse))
                                return TextFalse;
                            return b.ToString();
                        }
                    default:
                        {
                            if (string.IsNullOrEmpty(Unit))
                                return Value.ToString();
                            return Value + " " + Unit;
                        }
                }
            }
            return "unknown";
        }

        #region Properties

        /// <summary>
        /// Gets or sets the value of this NodeValueData, this value is synced to the node property "Path.NodeName.Name.Value".
        /// Use <c>host.NodeObject.WriteObject(Name, value);</c> to trigger a change in  value. 
        /// </summary>
        [Obsolete("This variable should only be accessed in Config, it is slowly being phased out of Server as it holds duplicate values of the ones in drivers etc."), Browsable(false), JsonConverter(typeof(TypePreservingConverter))]
        public object Value { get; set; }

        
        /// <summary>
        /// A reference to the template to be used when visualising this object
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// The path in the background UI file
        /// </summary>
        [Browsable(false)]public string TemplatePath => GetTemplatePath();

       
        /// <summary>
        /// Does the background UI file have a template matching this object
        /// </summary>
        public bool HasTemplate()
        {
            return !string.IsNullOrEmpty(GetDefaultTemplatePath(Type));
        }

        /// <summary>
        /// The path to the URL of the template to use in the background UI file
        /// </summary>
        public string GetTemplatePath()
        {
            var path = "General\\Templates\\Controls\\" + GetDefaultTemplatePath(Type);
            if (!string.IsNullOrEmpty(Template))
                path = path + "\\" + Template;
            return path;
        }

        /// <summary>
        /// A reference to the image to use when visualising this object
        /// </summary>
        [Browsable(false)] public string Image { get; set; }

        /// <summary>
        /// Text to be used for a true value
        /// </summary>
        [Browsable(true)] public string TextTrue { get; set; }

        /// <summary>
        /// Text to be used for a false value
        /// </summary>
        [Browsable(true)] public string TextFalse { get; set; }

        /// <summary>
        /// A Unit to describe the value
        /// </summary>
        [Browsable(true)] public string Unit { get; set; }

        /// <summary>
        /// If Controls allow it, the minimum value. This may be used to inform value setter UI's
        /// </summary>
        [Browsable(true)] public double MinValue { get; set; }

        /// <summary>
        /// If Controls allow it, the maximum value. This may be used to inform value setter UI's
        /// </summary>
        [Browsable(true)] public double MaxValue { get; set; }

        public bool HasMinMax()
        {
            return !(Math.Abs(MinValue) < double.Epsilon) || !(Math.Abs(MaxValue) < double.Epsilon);
        }

        /// <summary>
        /// The number of decimal places used when displaying the value
        /// </summary>
        [Browsable(true)] public int DecimalPlaces { get; set; }

        /// <summary>
        /// A list of enum descriptions to describe enum values as strings
        /// </summary>
        public List<EnumItem> Descriptions { get => _descriptions; set => _descriptions = value ?? new List<EnumItem>(); }

        /// <summary>
        /// A combined text description of NodeValueData properties [Min-Max], [False-True]
        /// </summary>
        public string UnitDescription => GetDescription();

        /// <summary>
        /// The Date of the last Value this object was updated with.
        /// </summary>
        public DateTime LastChange { get; set; }

        /// <summary>
        ///     [Depricated] A setting on the element to enable editing when user can't change value
        /// </summary>
        public bool UnitEdit { get; set; }

        #endregion

        #region functions

        public void Init(NodeHost host)
        {
            Host = host;
            if (LastChange == DateTime.MinValue)
                LastChange = DateTime.Now;
            if (Value is NORSAVANEnum norsavanEnum)
            {
                if (norsavanEnum.StatusValues.Count == 0 && Descriptions.Count > 0)
                    norsavanEnum.StatusValues = Descriptions;
                else if (Descriptions.Count == 0 && norsavanEnum.StatusValues.Count > 0)
                    Descriptions = norsavanEnum.StatusValues;
            }
            if (mOldTemplate is not null)
            {
                if (!string.IsNullOrEmpty(mOldTemplate?.ObjectName))
                    Template = mOldTemplate?.ObjectName;
            }

            if (mOldImage is not null)
            {
                if (!string.IsNullOrEmpty(mOldImage?.ObjectName))
                    Image = mOldImage?.ObjectName;
            }

            if (Template == null)
            {
                if (!string.IsNullOrEmpty(Attribute.Template))
                    Template = Attribute.Template;
                else
                    Template = "";
            }
        }

        /// <summary>
        /// Updates Property.Value for this NodeValueData. Uses the PropertyInfo associated with this NodeValueData.
        /// </summary>
        /// <param name="value">The value to assign to this NodeValueData</param>
        public void SetValueViaPropertyInfo(object value)
        {
            try
            {
                if (_nodeObject is{} obj)
                {
                    var targetType = Nullable.GetUnderlyingType(ValueType) ?? ValueType;

                    Type[] numericTypes = IntegerTypes.Concat(DoubleTypes).ToArray();

                    if (value is not null && numericTypes.Contains(value.GetType())
                        && numericTypes.Contains(targetType))
                    {
                        value = Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                    }

                    if (PropertyInfo.CanWrite)
                    {
                        if (targetType == value?.GetType() || value == null)
                            PropertyInfo.SetValue(obj, value);
                        else
                            throw new Exception($"Unable to SetValueViaPropertyInfo for {Name} in node {_nodeObject}");
                    }
                }

            }
            catch(Exception ex)
            {
                if (Host?.NodeObject is { } node)
                    node.WriteDebug(DebugLogSourceType.Exception, ex.ToString());
                else
                    Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Gets a value from the property information for this NodeValueData object.
        /// </summary>
        /// <exception cref="NullReferenceException">Thrown if a node or property info is not currently assigned to this NodeValueData</exception>
        /// <exception cref="KeyNotFoundException">Thrown if the property is not readable</exception>
        public object GetValueViaPropertyInfo()
        {

            if (_nodeObject == null)
                throw new NullReferenceException($"{nameof(_nodeObject)} is null for {Name} in node {_nodeObject}");
            if (PropertyInfo == null)
                throw new NullReferenceException($"{nameof(PropertyInfo)} is null for {Name} in node {_nodeObject}");
            if (!PropertyInfo.CanRead)
                throw new KeyNotFoundException($"Unable to GetValueViaPropertyInfo for {Name} in node {_nodeObject}");
            
            return PropertyInfo.GetValue(_nodeObject);

        }

        /// <summary>
        /// Updates the Value field from the PropertyInfo object. The property must be readable and the _nodeObject asigned.
        /// </summary>
        public void UpdateValueFromPropertyInfo()
        {
            try
            {
                if (_nodeObject != null)
                {
                    Value = PropertyInfo?.GetValue(_nodeObject);
                }
            }
            catch (Exception)
            {
                var str = $"Error getting value {Name} from node {_nodeObject}";
                if (NORSAVANServerInstance.Server != null)
                {
                    NORSAVANServerInstance.Server.Debug(str);
                }
            }
        }


        /// <summary>
        /// Registers/adds a ValueReference to the object
        /// </summary>
        /// <param name="reference">The ValueReference to add to the list of used references</param>
        public void RegisterUsage(ValueReference reference)
        {
            lock (_usagesLock)
            {
                if (!Usages.Contains(reference))
                {
                    Usages.Add(reference);
                }
            }
        }

        /// <summary>
        /// Clears/removes a ValueReference from the list of known users
        /// </summary>
        /// <param name="reference">The ValueReference to remove from the list of used; references</param>
        public void ClearUsage(ValueReference reference)
        {
            lock (_usagesLock)
            {
                Usages.Remove(reference);
            }
        }

        /// <summary>
        /// Checks to see if this object is a target in a reference, if it is it calls the appropiate function in the ValueReference object
        /// </summary>
        /// <param name="value">The changed value</param>
        public void ObjectValueChanged(object value)
        {
            ValueReference[] usagesSnapshot;
            lock (_usagesLock)
            {
                if (Usages.Count <= 0)
                    return;
                usagesSnapshot = Usages.ToArray();
            }

            if (!ValuePropagationPath.TryEnter(this))
                return;

            try
            {
                foreach (var item in usagesSnapshot)
                {
                    item.ObjectValueChanged(Host.Path, Name, value);
                }
            }
            catch (Exception ex)
            {
                Host.Exception("ForcePropertyChange Error References. ", ex);
            }
            finally
            {
                ValuePropagationPath.Leave(this);
            }
        }

        public void SetDefaultSettings()
        {
            if(!string.IsNullOrEmpty(Attribute.Template))
                Template = Attribute.Template;
            else
                Template = "";
            Image = "";
            TextTrue = "";
            TextFalse = "";
            Unit = "";
            MinValue = 0;
            MaxValue = 0;
        }

       
        /// <summary>
        /// Gets the path of the image to use when visualising this object
        /// </summary>
        /// <returns></returns>
        public string GetImage()
        {
            if (!string.IsNullOrEmpty(Image))
            {
                return "General\\Files\\Images\\" + Image;
            }
            var _ctrl = (IValueDataImage) GetControl(Host);
            if (_ctrl != null)
                return "General\\Files\\Images\\" + _ctrl.Image.ObjectName;
            return "";
        }

        /// <summary>
        /// Gets a description of the Template. List Boxes may bind this function to <c>ToString</c> to curate lists of templates
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            var _ctrl = (IValueDataImage)GetControl(Host);
            if (_ctrl is { } iValueData)
            {
                switch (iValueData)
                {
                    case IValueDataDouble _dbl:
                    {
                        var _str = "";
                        if (!string.IsNullOrEmpty(_dbl.Unit))
                            _str = _dbl.Unit;
                        if (!string.IsNullOrEmpty(Unit))
                            _str = Unit;

                        var _range = "";
                        if (!(Math.Abs(MinValue) < double.Epsilon) || !(Math.Abs(MaxValue) < double.Epsilon))
                            _range = " [" + MinValue + "," + MaxValue + "]";
                        else if (!(Math.Abs(_dbl.MinValue) < double.Epsilon) || !(Math.Abs(_dbl.MaxValue) < double.Epsilon))
                            _range = " [" + _dbl.MinValue + "," + _dbl.MaxValue + "]";

                        var _decimalPlace = "";
                        if (DecimalPlaces != 1)
                            _decimalPlace = " (." + DecimalPlaces + ")";
                        else if (_dbl.DecimalPlaces != 1)
                            _decimalPlace = " (." + _dbl.DecimalPlaces + ")";

                        return _str + _range + _decimalPlace;
                    }
                    case IValueDataInteger _int:
                    {
                        var _str = "";
                        if (!string.IsNullOrEmpty(_int.Unit))
                            _str = _int.Unit; 
                        if (!string.IsNullOrEmpty(Unit))
                            _str = Unit;

                        var _range = "";
                        if (!(Math.Abs(MinValue) < double.Epsilon) || !(Math.Abs(MaxValue) < double.Epsilon))
                            _range = " [" + MinValue + "," + MaxValue + "]";
                        else if (_int.MinValue != 0 || _int.MaxValue != 0)
                            _range = " [" + _int.MinValue + "," + _int.MaxValue + "]";

                        return _str + _range;
                    }
                    case IValueDataBoolean _bool:
                    {
                        if (!string.IsNullOrEmpty(TextTrue) || !string.IsNullOrEmpty(TextFalse))
                            return "[" + TextFalse + "," + TextTrue + "]";
                        if (!string.IsNullOrEmpty(_bool.TextTrue) || !string.IsNullOrEmpty(_bool.TextFalse))
                            return "[" + _bool.TextFalse + "," + _bool.TextTrue + "]";
                        break;
                    }
                }
            }
            else if (Controls == "NORSAVANTheme.Controls.Mode, NORSAVANTheme")
            {
                if (Descriptions.Count > 0)
                {
                    // make an ordered list of descriptions [Off,Heat,Run]
                    var _str = Descriptions.Aggregate("[", (current, desc) => current + desc + ",");
                    _str = _str.Substring(0, _str.LastIndexOf(','));
                    _str = _str + "]";
                    return _str;
                }
                return "";
            }

            return "";
        }

        /// <summary>
        /// Uses the value key and name to load and update the current node value
        /// </summary>
        /// <param name="key">The key to look up asociated value fields - either 'value' for the value, or a setter e.g. 'Unit', 'decimalplaces', etc</param>
        /// <param name="name">The name of the Node used to Call SetValue</param>
        /// <param name="value">The value of the key that is being updated</param>
        public void UpdateValue(string key, string name, object value)
        {
            if (key == "Value")
            {
                Host.SetValue(name, value);
            }
            else
            {
                Host.SetValueSetting(name, key, value);
            }
            var _newValueData = Host.GetValueData(name);
            Image = _newValueData.Image;
            Template = _newValueData.Template;
            TextTrue = _newValueData.TextTrue;
            TextFalse = _newValueData.TextFalse;
            Unit = _newValueData.Unit;
            MinValue = _newValueData.MinValue;
            MaxValue = _newValueData.MaxValue;
            DecimalPlaces = _newValueData.DecimalPlaces;
            Descriptions = _newValueData.Descriptions;
        }

        /// <summary>
        /// Checks if a value is an Integer or other numerical value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumber(object value)
        {
            return value is sbyte
                   || value is byte
                   || value is short
                   || value is ushort
                   || value is int
                   || value is uint
                   || value is long
                   || value is ulong
                   || value is float
                   || value is double
                   || value is decimal;
        }

        /// <summary>
        /// Sets a List of EnumItem's that will be used when visualising this value
        /// </summary>
        /// <param name="value">A list of enum descriptions to describe enum values</param>
        public void SetEnum(List<EnumItem> value)
        {
            Descriptions = value;
            if (Value is NORSAVANEnum enumValue)
            {
                enumValue.Mode = enumValue.Mode; // hacky hack - just to kick it
                enumValue.StatusValues = Descriptions;
                SetValueViaPropertyInfo(enumValue);
                Descriptions = value;
            }
        }

        /// <summary>
        /// Changes the Background Ui Control for visualising this object to one in a specific Folder. This behaviour is generally only for setting UI elements like templates in a Node Editor.
        /// Opens a ThemeEditor right click menu to select a specific Template from a specific theme.
        /// </summary>
        /// <param name="value">The Name of the Template to use in the Background UI file</param> 
        public void SetTemplate(string value)
        {
            Template = value;
            Image = "";
            TextTrue = "";
            TextFalse = "";
            Unit = "";
            DecimalPlaces = 1;
            MinValue = 0;
            MaxValue = 0;
        }

        public void ValueChanged(object obj)
        {
            lock (mLock)
            {
                LastChange = DateTime.Now;
                Value = obj;
            }
        }

        internal void ClockSentBackInTime(DateTime currentTime)
        {
            lock (mLock)
                if (LastChange > currentTime)
                    LastChange = currentTime;
        }

        public bool WasChanged(DateTime lastCheckTime)
        {
            lock (mLock)
            {
                if (LastChange > lastCheckTime)
                    return true;
            }
            return false;
        }

        private static bool TryGetControlLimits(IThemeControl control, out double min, out double max)
        {
            switch (control)
            {
                case IValueDataDouble dbl when !(Math.Abs(dbl.MinValue) < double.Epsilon) || !(Math.Abs(dbl.MaxValue) < double.Epsilon):
                    min = dbl.MinValue;
                    max = dbl.MaxValue;
                    return true;
                case IValueDataInteger i when i.MinValue != 0 || i.MaxValue != 0:
                    min = i.MinValue;
                    max = i.MaxValue;
                    return true;
            }

            min = 0;
            max = 0;
            return false;
        }

        /// <summary>
        /// Gets the Background UI file control that corresponds to this object, if the background UI file has no corresponding control, returns null
        /// </summary>
        /// <returns></returns>
        public IThemeControl GetControl(NodeHost host)
        {
            if (HasTemplate())
            {
                var _h = host?.BuildingNode?.GetNode(TemplatePath, true);
                return _h?.GetControl();
            }
            return null;
        }

        /// <summary>
        /// Gets the path to a template that is named like the NodeValue Type (e.g. bool,double,int)
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetDefaultTemplatePath(string type)
        {
            if (ValueType == typeof(bool) || ValueType == typeof(bool?))
                return "Boolean";
            if (IntegerTypes.Contains(ValueType))
                return "Integer";
            return DoubleTypes.Contains(ValueType) ? "Double" : "";
        }

        /// <summary>
        /// Gets a Tree-List of Child nodes below the node that supports this object's attribute - e.g. General\\Templates\\Controls\\Boolean
        /// </summary>
        /// <param name="host">the reference to containing NodeHost to be used when discovering Child NodeHosts</param>
        /// <returns></returns>
        public List<string> GetTemplateList(NodeHost host)
        {
            var values = new List<string>();
            if (HasTemplate())
            {
                var _tmp = "General\\Templates\\Controls\\" + GetDefaultTemplatePath(Type);
                var _node = host.BuildingNode.GetNode(_tmp, true);
                if (_node != null)
                {
                    values.Add("");
                    foreach (var item in _node.GetChildren())
                    {
                        values.Add(item.Name);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Gets preferences from the Node Template and gives _ui (ThemeEditor) an updated interface
        /// </summary>
        /// <param name="ui">The Control to cast setters from</param>
        /// <param name="image"></param>
        public void SetTemplateToControl(IThemeControl ui, bool image)
        {
            IThemeControl matchedControl = null;
            if (!string.IsNullOrEmpty(Template) || image)
            {
                var _ctrl = GetControl(ui.Host);
                if (_ctrl is IValueDataControl)
                {
                    try
                    {
                        ((IValueDataControl)ui).SetTemplate(_ctrl, image);
                        matchedControl = _ctrl;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            var min = MinValue;
            var max = MaxValue;
            var hasMinMax = HasMinMax();
            if (!hasMinMax && Host?.NodeObject is IValueLimitsProvider limitsProvider
                && limitsProvider.TryGetValueLimits(Name, out var providerMin, out var providerMax))
            {
                min = providerMin;
                max = providerMax;
                if (TryGetControlLimits(matchedControl, out var controlMin, out var controlMax))
                {
                    min = Math.Max(min, controlMin);
                    max = Math.Min(max, controlMax);
                }

                hasMinMax = min <= max;
            }

            if (ui is IValueDataDouble _dbl)
            {
                if (!string.IsNullOrEmpty(Unit))
                    _dbl.Unit = Unit;
                _dbl.DecimalPlaces = DecimalPlaces;
                if (hasMinMax)
                {
                    _dbl.MinValue = min;
                    _dbl.MaxValue = max;
                }
            }

            if (ui is IValueDataInteger _int)
            {
                if (!string.IsNullOrEmpty(Unit))
                    _int.Unit = Unit;
                if (hasMinMax)
                {
                    _int.MinValue = (int)min;
                    _int.MaxValue = (int)max;
                }
            }
            if (ui is IValueDataBoolean _bool)
            {
                if (!string.IsNullOrEmpty(TextTrue))
                    _bool.TextTrue = TextTrue;
                if (!string.IsNullOrEmpty(TextFalse))
                    _bool.TextFalse = TextFalse;
            }
            if (image)
                if (ui is IValueDataImage && !string.IsNullOrEmpty(Image))
                    ((IValueDataImage)ui).Image = new ImageReference(Image);

        }

        #endregion

        public void Serialize(Utf8JsonWriter obj, JsonSerializerOptions options)
        {
            obj.WritePropertyName(Name);
            obj.WriteStartObject(); //Image, Template, TextTrue, TextFalse, Unit, MinValue, MaxValue, DecimalPlaces
            NorsavanSerializer.WriteValue(obj, "Image", Image, options);
            NorsavanSerializer.WriteValue(obj,"Template",Template,options);
            NorsavanSerializer.WriteValue(obj,"TextTrue",TextTrue,options);
            NorsavanSerializer.WriteValue(obj,"TextFalse",TextFalse,options);
            NorsavanSerializer.WriteValue(obj,"Unit",Unit,options);
            NorsavanSerializer.WriteValue(obj,"MinValue",MinValue,options);
            NorsavanSerializer.WriteValue(obj,"MaxValue",MaxValue,options);
            NorsavanSerializer.WriteValue(obj,"DecimalPlaces",DecimalPlaces,options);
            NorsavanSerializer.WriteValue(obj, "Descriptions", Descriptions, options);
            obj.WriteEndObject();
        }


        private void DeserializeBareValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            if (ValueType is null)
            {
                reader.Skip();
                return;
            }

            var value = NorsavanSerializer.ReadValue(ValueType, ref reader, options);
            if (value != null)
            {
                SetValueViaPropertyInfo(value);
            }
        }

        public void Deserialize(ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                DeserializeBareValue(ref reader, options);
                return;
            }

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                    break;
                if (reader.TokenType != JsonTokenType.PropertyName)
                    throw new JsonException("Expected property name");
                var propertyName = reader.GetString();
                reader.Read();
                switch (propertyName)
                {
                    case "Image":
                        Image = (string)NorsavanSerializer.ReadValue(typeof(string), ref reader, options);
                        break;
                    case "Template":
                        Template = (string)NorsavanSerializer.ReadValue(typeof(string), ref reader, options);
                        break;
                    case "TextTrue":
                        TextTrue = (string)NorsavanSerializer.ReadValue(typeof(string), ref reader, options);
                        break;
                    case "TextFalse":
                        TextFalse = (string)NorsavanSerializer.ReadValue(typeof(string), ref reader, options);
                        break;
                    case "Unit":
                        Unit = (string)NorsavanSerializer.ReadValue(typeof(string), ref reader, options);
                        break;
                    case "MinValue":
                        MinValue = Convert.ToDouble(NorsavanSerializer.ReadValue(typeof(double), ref reader, options));
                        break;
                    case "MaxValue":
                        MaxValue = Convert.ToDouble(NorsavanSerializer.ReadValue(typeof(double), ref reader, options));
                        break;
                    case "DecimalPlaces":
                        DecimalPlaces = (int)NorsavanSerializer.ReadValue(typeof(int), ref reader, options);
                        break;
                    case "Descriptions":
                        Descriptions = (List<EnumItem>)NorsavanSerializer.ReadValue(typeof(List<EnumItem>), ref reader, options);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
        }

    }
}
