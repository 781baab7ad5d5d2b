/*
 * A serialization surrogate that writes no data for its object, and whose SetObjectData returns
 * null without reading the stored info.
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    using Object = System.Object;
    public class GregorianCalendarSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
        {
        }

        public Object SetObjectData(Object obj, SerializationInfo info,StreamingContext context, ISurrogateSelector selector)
        {
           return null;
        }
    }
}
