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
    public enum LicenseStatus {
        
        /// <remarks/>
        Unregistered,
        
        /// <remarks/>
        Valid,
        
        /// <remarks/>
        Exceeded,
        
        /// <remarks/>
        WrongID,
        
        /// <remarks/>
        SignatureError,
        
        /// <remarks/>
        Revoked,
        
        /// <remarks/>
        Expired,
        
        /// <remarks/>
        Demo,
    }
}
