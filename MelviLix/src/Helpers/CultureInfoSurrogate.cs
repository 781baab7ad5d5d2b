/*
 * Serializes a CultureInfo as its name and display name, and on deserialization builds a new
 * CultureInfo from the first entry named "m_name" or "Name". SetObjectData ignores the incoming
 * object and returns the new culture instead.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    using Object = System.Object;
    public class CultureInfoSurrogate : ISerializationSurrogate
    {
      
        public void GetObjectData(Object obj, SerializationInfo info, StreamingContext context)
        {
            CultureInfo DF = (CultureInfo)obj;
            info.AddValue("Name", DF.Name);
            info.AddValue("DisplayName", DF.DisplayName);
        }

        // Used by the formatter to set the object's properties from the
        // read-in SerializationInfo values
        public Object SetObjectData(Object obj, SerializationInfo info,
           StreamingContext context, ISurrogateSelector selector)
        {
            string name = "";
            SerializationInfoEnumerator enu = info.GetEnumerator();
            while (enu.MoveNext())
            {
                SerializationEntry ent = enu.Current;
                // Either key is accepted, and the loop stops at the first one that matches.
                if (ent.Name == "m_name" || ent.Name == "Name")
                {
                    if (ent.Value != null)
                    {
                        // The value "no" is replaced with "nb" before the culture is built.
                        if (ent.Value.ToString() == "no")
                        {
                            name = "nb";
                            break;
                        }
                        else
                        {
                            name = ent.Value.ToString();
                            break;
                        }
                    }
                    // If the matching entry's value is null, the search ends and name stays empty.
                    break;
                }
            }

            // If no entry matched, name is still empty when the culture is constructed.
            CultureInfo culture = new CultureInfo(name);
            return culture;
        }
    }
}
