/*
 * Holds the name, address and enabled flag of a KNX interface as a serializable settings object.
 * It also defines a modal property-grid editor that opens a dialog for these settings.
 * GetAddressRange derives the next address block from the stored address.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Config.SettingsAdapters;
using MelviLix.Node.Common;
using MelviLix.Object;
using MelviLix.Object.Attributes;

namespace MelviLix.Helpers.Hardware
{
    [Serializable]
    [MelviLix.Object.Attributes.Editor(typeof(JigsawKNXSettingsEditor))]
    public class JigsawKNXSettings : GenericObject
    {
        [SettingInfo(DisplayName = "Physical Name")]
        public string PhysicalName { get; set; } = "";

        [SettingInfo(DisplayName = "Physical Address")]
        public string PhysicalAddress { get; set; } = "";

        public JigsawKNXSettings() { }

        /// <summary>
        /// Serialization constructor that passes the serialization data to the base constructor and
        /// sets nothing itself.
        /// </summary>
        public JigsawKNXSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }

        [SettingInfo(DisplayName = "Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Shows "[Empty]" unless a name is set; when a name is set, the address is appended even
        /// if it is blank.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(PhysicalName))
            {
                return PhysicalName + " " + PhysicalAddress;
            }
            return "[Empty]";
        }

        /// <summary>
        /// Returns the address one after the stored one, with a group size of 8; for example,
        /// "1.1.10" gives "1.1.11:8".
        /// </summary>
        public string GetAddressRange()
        {
            if (!string.IsNullOrEmpty(PhysicalAddress))
            {
                string[] addressElements = PhysicalAddress.Split('.');
                int thirdElement;
                if (addressElements.Length == 3 && int.TryParse(addressElements[2], out thirdElement))
                {
                    int group = 8;
                    // A third part of 248 or more falls through to the fixed default, as malformed
                    // or empty addresses do.
                    if (thirdElement < 248)
                    {
                        int nextRange = thirdElement + 1;
                        return addressElements[0] + "." + addressElements[1] + "." + nextRange + ":" + group;
                    }
                }
            }
            return "0.0.2:8";
        }
    }
    public class JigsawKNXSettingsEditor : UITypeEditor
    {
        public NodeHost Host;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }


        /// <summary>
        /// Returns the value unchanged when there is no context; otherwise it resolves the host
        /// from the context before opening the form.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // Exit if Context is Null
            if (context == null) return value;

            // Set Host
            Host = SettingsInfoGridAdapterHelpers.GetHostFromContext(context);

            // Blocks until the dialog closes; the form is built from Host, so Host must be set
            // first.
            LoadForm(value);

            PropertyDescriptor propdesc = context.PropertyDescriptor;
            // Writes the incoming value back unchanged under the edited property's name.
            Host.SetSetting(propdesc.Name, value);

            return value;
        }

        public void LoadForm(object obj)
        {
            var test = new JigsawKNXSettingsForm(Host);
            test.ShowDialog();
        }
    }
}
