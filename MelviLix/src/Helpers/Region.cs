/*
 * Wraps a culture name and its human-readable display name as a node whose two settings are
 * persisted, while the CultureInfo itself is rebuilt from Name on demand. Init and SetRegion fill
 * DisplayName from the culture and fall back to the raw name when no CultureInfo can be created
 * for it. GetRegions builds a list of every specific culture, sorted by display name.
 */
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Represents a culture (locale) and its users interface language settings.
    /// </summary>
    [Serializable]
    [Obsolete("Used in binary deserialization")]
    public class Region : NodeBase
    {
        public Region()
        {
        }

        /// <summary>
        /// Name must be set before Init, because Init looks the culture up by Name.
        /// </summary>
        public Region(string name)
        {
            Name = name;
            Init();
        }

        public Region(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt)
        {


        }

        public override string ToString()
        {
            return DisplayName;
        }


        private string _name;
        private string _displayName;

        /// <summary>
        /// Gets the name of the culture.
        /// </summary>
        [NodeSetting]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Culture is derived from Name, so its change is raised as well for anything bound
                // to it.
                OnPropertyChanged(nameof(Culture));
                OnPropertyChanged(nameof(Name));
            }
        }


        [NodeSetting]
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        [JsonIgnore]
        public System.Globalization.CultureInfo Culture
        {
            get
            {
                // A new CultureInfo is created on every read; an unknown name makes the
                // constructor throw here, unlike Init.
                if (Name != null)
                    return new System.Globalization.CultureInfo(Name);

                else
                    return null;
            }
        }


        public void Init()
        {
            try
            {
                DisplayName = new System.Globalization.CultureInfo(Name).DisplayName;
            }
            catch (Exception)
            {
                // An unknown or null name leaves DisplayName equal to Name, so ToString still has
                // something to show.
                DisplayName = Name;
            }
        }


        /// <summary>
        /// Uses no instance state; entries take DisplayName straight from the system culture rather
        /// than going through Init.
        /// </summary>
        public System.Collections.Generic.List<Region> GetRegions()
        {
            return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .ToList()
                .Select(x => new Region
                {
                    Name = x.Name,
                    DisplayName = x.DisplayName
                })
                .OrderBy(x => x.DisplayName)
                .ToList();
        }

        /// <summary>
        /// Repeats the Init lookup for an existing instance, including the fallback to the raw
        /// name.
        /// </summary>
        public void SetRegion(string name)
        {
            Name = name;

            try
            {
                DisplayName = new System.Globalization.CultureInfo(Name).DisplayName;
            }
            catch (Exception)
            {
                DisplayName = Name;
            }
        }
    }
}
