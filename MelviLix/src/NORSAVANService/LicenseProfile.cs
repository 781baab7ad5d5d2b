namespace MelviLix.NORSAVANService
{
    using System;
    using System.Dynamic;
    using System.Xml.Serialization;
    using MelviLix.Data;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum LicenseProfile {
        
        /// <remarks/>
        Demo,
        
        /// <remarks/>
        Small,
        
        /// <remarks/>
        Basic,
        
        /// <remarks/>
        Medium,
        
        /// <remarks/>
        Large,
        
        /// <remarks/>
        Unlimited,
    }
}
