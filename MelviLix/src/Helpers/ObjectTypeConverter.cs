/*
 * Serialization binder that resolves each stored type name normally but swaps one configured type
 * for another, so data written as mOldType deserializes as mNewType.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    public class ObjectTypeConverter : SerializationBinder
    {
        private Type mOldType;
        private Type mNewType;
        public ObjectTypeConverter(Type oldType, Type newType)
        {
            mOldType = oldType;
            mNewType = newType;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {

            // Type.GetType yields null for a name it cannot resolve, and that null is returned as
            // is.
            Type resultType = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            if (resultType == mOldType)
            {
                return mNewType;
            }
            return resultType;
        }
    }

}
