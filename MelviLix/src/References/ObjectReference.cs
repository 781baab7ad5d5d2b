/*
 * Reference to a named object, optionally narrowed to a property, a function and a property type
 * name, with binary serialization under fixed keys. The plain constructors set the three strings
 * declared here to empty. The serialization constructor and GetObjectData must agree on the keys
 * ObjectName, PropertyName, FunctionName and mPropertyType.
 */
using System;
using System.Runtime.Serialization;
using MelviLix.Object.Attributes;
using MelviLix.References.Common;

namespace MelviLix.References
{
    [Serializable]
    [Editor("General.TypeEditors.ObjectReferenceTypeEditor")]
    public class ObjectReference : ReferenceBase, ISerializable 
    {
        [SettingInfo] public string PropertyName { get; set; }
        [SettingInfo] public string FunctionName { get; set; }
        [SettingInfo] public string PropertyTypeName { get; set; }

        public ObjectReference()
        {
            ObjectName = string.Empty;
            PropertyName = string.Empty;
            FunctionName = string.Empty;
            PropertyTypeName = string.Empty;
        }
        public ObjectReference(string path)
        {
            ObjectName = path;
            PropertyName = string.Empty;
            FunctionName = string.Empty;
            PropertyTypeName = string.Empty;
        }
        protected ObjectReference(ObjectReference value)
        {
            ObjectName = value.ObjectName;
            PropertyName = value.PropertyName;
            FunctionName = value.FunctionName;
            PropertyTypeName = value.PropertyTypeName;
        }

        // ISerializable Members
        public ObjectReference(SerializationInfo info, StreamingContext ctxt)
        {
            // Reads happen in order, so if one fails, the fields read before it keep their values
            // and the later ones stay null.
            try
            {
                ObjectName = (string)info.GetValue("ObjectName", typeof(string));
                PropertyName = (string)info.GetValue("PropertyName", typeof(string));
                FunctionName = (string)info.GetValue("FunctionName", typeof(string));
                PropertyTypeName = (string)info.GetValue("mPropertyType", typeof(string));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deserializing ObjectReference: " + ex.Message);
                // Fallback for data where mPropertyType holds a Type object: its ToString result
                // becomes PropertyTypeName, and if that also fails, the error is ignored.
                try
                {
                    PropertyTypeName = ((Type)info.GetValue("mPropertyType", typeof(Type))).ToString();
                }
                catch (Exception ex2)
                {
                }
            }


        }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("ObjectName", ObjectName);
            info.AddValue("PropertyName", PropertyName);
            info.AddValue("FunctionName", FunctionName);
            // PropertyTypeName is stored under mPropertyType, the key the serialization
            // constructor reads back.
            info.AddValue("mPropertyType", PropertyTypeName);
        }



    }
}
