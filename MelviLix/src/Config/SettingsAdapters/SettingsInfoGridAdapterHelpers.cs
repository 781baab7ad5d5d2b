/*
 * Static helpers for property-grid type editors and converters: given an ITypeDescriptorContext,
 * they work out which settings adapter or adapters are being edited and return its host, config,
 * target objects, panel or allowed object-reference types. Each method tests context.Instance
 * against adapter types in a fixed order. An array type means several adapters are selected at
 * once. The lookups that return a single value take it from element 0, while GetObjectsFromContext
 * collects one object per adapter. No state is kept between calls.
 */
using MelviLix.Interfaces;
using MelviLix.Node.Common;
using MelviLix.Object.Attributes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace MelviLix.Config.SettingsAdapters
{
    public static class SettingsInfoGridAdapterHelpers
    {
        /// <summary>
        /// Returns null when context is null or Instance matches none of the five checks. For an
        /// array, the first adapter's Host is used, so an empty array would throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static NodeHost GetHostFromContext(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                GenericSettingsInfoGridAdapter genericThemeSettingAdapterSingle = context.Instance as GenericSettingsInfoGridAdapter;
                if (genericThemeSettingAdapterSingle != null)
                    return genericThemeSettingAdapterSingle.Host;

                // The as-cast to an array type succeeds only when the grid hands over the whole
                // selection as that exact array type, not a single adapter.
                SettingsInfoGridAdapter[] themeSettingAdapter = context.Instance as SettingsInfoGridAdapter[];
                if (themeSettingAdapter != null)
                    return themeSettingAdapter[0].Host;

                SettingsInfoGridAdapter themeSettingAdapterSingle = context.Instance as SettingsInfoGridAdapter;
                if (themeSettingAdapterSingle != null)
                    return themeSettingAdapterSingle.Host;

                ControlSettingsInfoGridAdapter[] themeSettingControlAdapter = context.Instance as ControlSettingsInfoGridAdapter[];
                if (themeSettingControlAdapter != null)
                    return themeSettingControlAdapter[0].Host;

                ControlSettingsInfoGridAdapter themeSettingControlAdapterSingle = context.Instance as ControlSettingsInfoGridAdapter;
                if (themeSettingControlAdapterSingle != null)
                    return themeSettingControlAdapterSingle.Host;
            }
            return null;
        }

        /// <summary>
        /// Uses the same order as GetHostFromContext, except that GenericSettingsInfoGridAdapter is
        /// never tested, so a generic adapter falls through to the form fallback below.
        /// </summary>
        public static IConfig GetIConfigFromContext(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                SettingsInfoGridAdapter[] themeSettingAdapter = context.Instance as SettingsInfoGridAdapter[];
                if (themeSettingAdapter != null)
                    return themeSettingAdapter[0].Config;

                SettingsInfoGridAdapter themeSettingAdapterSingle = context.Instance as SettingsInfoGridAdapter;
                if (themeSettingAdapterSingle != null)
                    return themeSettingAdapterSingle.Config;

                ControlSettingsInfoGridAdapter[] themeSettingControlAdapter = context.Instance as ControlSettingsInfoGridAdapter[];
                if (themeSettingControlAdapter != null)
                    return themeSettingControlAdapter[0].Config;

                ControlSettingsInfoGridAdapter themeSettingControlAdapterSingle = context.Instance as ControlSettingsInfoGridAdapter;
                if (themeSettingControlAdapterSingle != null)
                    return themeSettingControlAdapterSingle.Config;
            }
            // Reached when context is null or nothing matched. If the first open form does not
            // implement IConfigMain, the cast throws InvalidCastException.
            return ((IConfigMain)Application.OpenForms[0]).IConfigPanel; //use top level form
        }

        /// <summary>
        /// Reads context.Instance without a null check, so context must be non-null. Returns an
        /// empty list when no adapter type matches.
        /// </summary>
        public static List<object> GetObjectsFromContext(ITypeDescriptorContext context)
        {
            List<object> config = new List<object>();
            SettingsInfoGridAdapter[] themeSettingAdapter = context.Instance as SettingsInfoGridAdapter[];
            if (themeSettingAdapter != null)
            {
                // Each adapter adds its ThemePanel if it has one, otherwise its Host. For example,
                // two selected adapters, the first with a panel and the second without, give
                // [panel, host].
                foreach(SettingsInfoGridAdapter setting in themeSettingAdapter)
                {
                    if(setting.ThemePanel != null)
                        config.Add(setting.ThemePanel);
                    else
                        config.Add(setting.Host);
                }
            }
            SettingsInfoGridAdapter themeSettingAdapterSingle = context.Instance as SettingsInfoGridAdapter;
            if (themeSettingAdapterSingle != null)
            {
                if(themeSettingAdapterSingle.ThemePanel != null)
                    config.Add(themeSettingAdapterSingle.ThemePanel);
                else
                    config.Add(themeSettingAdapterSingle.Host);
            }

            ControlSettingsInfoGridAdapter[] themeSettingControlAdapter = context.Instance as ControlSettingsInfoGridAdapter[];
            if (themeSettingControlAdapter != null)
            {
                foreach (ControlSettingsInfoGridAdapter setting in themeSettingControlAdapter)
                {
                    // Control adapters always add their Object, with no panel or host fallback.
                    config.Add(setting.Object);
                }
            }
            ControlSettingsInfoGridAdapter themeSettingControlAdapterSingle = context.Instance as ControlSettingsInfoGridAdapter;
            if (themeSettingControlAdapterSingle != null)
            {
                config.Add(themeSettingControlAdapterSingle.Object);
            }
            return config;
        }

        /// <summary>
        /// Only control adapters carry the panel looked up here, and other instances yield null.
        /// Context must be non-null.
        /// </summary>
        public static IThemePanel GetPanelFromContext(ITypeDescriptorContext context)
        {
            ControlSettingsInfoGridAdapter[] themeSettingControlAdapter = context.Instance as ControlSettingsInfoGridAdapter[];
            if (themeSettingControlAdapter != null)
                return themeSettingControlAdapter[0].ThemePanel;

            ControlSettingsInfoGridAdapter themeSettingControlAdapterSingle = context.Instance as ControlSettingsInfoGridAdapter;
            if (themeSettingControlAdapterSingle != null)
                return themeSettingControlAdapterSingle.ThemePanel;

            return null;
        }

        /// <summary>
        /// Finds the setting whose Name equals the name of the grid property being edited and
        /// returns its ObjectReferenceTypes. The loops never break, so if names repeat the last
        /// match wins. Arrays are not tested, so a multi-selection, or no matching name, returns
        /// null.
        /// </summary>
        public static List<string> GetObjectReferenceTypes(ITypeDescriptorContext context)
        {
            List<string> types = null;
            PropertyDescriptor descriptor = context.PropertyDescriptor;
            SettingsInfoGridAdapter themeSettingAdapterSingle = context.Instance as SettingsInfoGridAdapter;
            if (themeSettingAdapterSingle != null)
            {
                foreach (MelviLix.Node.Attributes.NodeSettingData setting in themeSettingAdapterSingle.SettingList)
                {
                    if (setting.Name == descriptor.Name)
                        types = setting.ObjectReferenceTypes;
                }
            }
            GenericSettingsInfoGridAdapter genericThemeSettingAdapterSingle = context.Instance as GenericSettingsInfoGridAdapter;
            if (genericThemeSettingAdapterSingle != null)
            {
                // Generic adapters keep SettingData entries rather than NodeSettingData, but they
                // are matched by name in the same way.
                foreach (SettingData setting in genericThemeSettingAdapterSingle.SettingList)
                {
                    if (setting.Name == descriptor.Name)
                        types = setting.ObjectReferenceTypes;
                }
            }

            return types;
        }
    }
}
