using System;
using System.Collections.Generic;

namespace MelviLix.Helpers.Namespace
{
    /// <summary>
    /// class that contains information about a control
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class)]
    public class ControlInfo : Attribute
    {
        /// <summary>
        /// formated display name
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// flags the control as obsolete. if true, the control should not be used in new projects
        /// </summary>
        public bool Obsolete { get; set; }
        /// <summary>
        /// any additional information
        /// </summary>
        public string Info { get; set; }
        /// <summary>
        /// control description. may contain the function etc.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Svg icon
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// semi-colon separated list of parents (class name)
        /// </summary>
        public string Parents { get; set; }
        /// <summary>
        /// If true, the control is not released and in a development phase
        /// </summary>
        public bool InDevelopment { get; set; }
        /// <summary>
        /// initializes a new instance of the ControlInfo class
        /// </summary>
        public ControlInfo()
        { }

        /// <summary>
        /// copy constructor
        /// </summary>
        protected ControlInfo(ControlInfo car)
        {
            this.DisplayName = car.DisplayName;
            this.Obsolete = car.Obsolete;
            this.Info = car.Info;
            this.Description = car.Description;
            this.Icon = car.Icon;
            this.Parents = car.Parents;
            this.InDevelopment = car.InDevelopment;
            this.MultipleObjectControl = car.MultipleObjectControl;
            this.HasTemplates = car.HasTemplates;
        }

        /// <summary>
        /// list of parents (class name), trimmed
        /// </summary>
        public List<string> NodeParents
        {
            get
            {
                List<string> result = new List<string>();
                if (!string.IsNullOrEmpty(Parents))
                    foreach (var p in Parents.Split(';'))
                        result.Add(p.Trim());

                return result;
            }
        }
        /// <summary>
        /// if true, more than one control can be instantiated
        /// </summary>
        public bool MultipleObjectControl { get; set; } 
        /// <summary>
        /// True if a control has templates
        /// </summary>
        public bool HasTemplates { get; set; }
    }
}
