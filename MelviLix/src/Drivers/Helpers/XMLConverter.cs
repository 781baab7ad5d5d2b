/*
 * Wraps XmlSerializer in both directions. DeserializeXMLToObject parses a string into T with a
 * serializer cached per type and root in XmlSerializers; it logs failures to the host device and
 * returns default. SerializeObjectToXML writes any object to a string through a writer that
 * reports UTF-8, so the XML declaration says utf-8 instead of the UTF-16 a plain StringWriter
 * reports.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MelviLix.Log.Data;
using MelviLix.Node.Common;

namespace MelviLix.Drivers.Helpers;

public class XMLConverter(NodeBaseDevice host)
{
    
    /// <summary>
    /// root replaces the expected root element name; null or empty uses the type's own mapping.
    /// Returns default(T) for empty input or any deserialization error.
    /// </summary>
    public T DeserializeXMLToObject<T>(string xml, string root=null)
    {
        T xmlObject = default(T);

        if (string.IsNullOrEmpty(xml))
        {
            return xmlObject;
        }

        try
        {
            // With no root this stays null, so the serializer follows the type's own XML
            // attributes.
            XmlRootAttribute xmlRootAttribute = default(XmlRootAttribute);
            if (!string.IsNullOrEmpty(root))
            {
                xmlRootAttribute = new XmlRootAttribute(root);
            }
            // Caching matters because XmlSerializer instances built with a root attribute generate
            // a new assembly on each construction.
            XmlSerializer serializer = XmlSerializers.GetSerializer<T>(xmlRootAttribute);
            using (TextReader reader = new StringReader(xml))
            {
                xmlObject = (T)serializer.Deserialize(reader);
            }
        }
        catch (Exception e)
        {
            host.WriteDebug(DebugLogSourceType.Exception, "DeserializeXMLToObject exception.", e.ToString());
        }

        return xmlObject;
    }

    public static string SerializeObjectToXML(object xmlObject)
    {
        // Built from the runtime type of the object and not cached.
        XmlSerializer xmlSerializer = new XmlSerializer(xmlObject.GetType());
        using (Utf8StringWriter textWriter = new Utf8StringWriter())
        {
            using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
            {
                xmlSerializer.Serialize(xmlWriter, xmlObject);
                return textWriter.ToString();
            }
        }
    }
}

public sealed class Utf8StringWriter : StringWriter
{
    /// <summary>
    /// The reported encoding only changes the XML declaration; the string itself stays UTF-16 in
    /// memory.
    /// </summary>
    public override Encoding Encoding => Encoding.UTF8;
}

public static class XmlSerializers
{
    private static readonly object Lock = new object();
    private static readonly System.Collections.Generic.Dictionary<(Type, string, string), XmlSerializer> Serializers = new System.Collections.Generic.Dictionary<(Type, string, string), XmlSerializer>();

    public static XmlSerializer GetSerializer<T>(XmlRootAttribute rootAttribute)
    {
        // The lock serializes access because Dictionary does not support concurrent writes.
        lock (Lock)
        {
            // The key holds the element name and namespace, so the same T with different roots
            // gets separate serializers; a null root maps to (T, null, null).
            var key = (typeof(T), rootAttribute?.ElementName, rootAttribute?.Namespace);
            if (!Serializers.TryGetValue(key, out var serializer))
            {
                serializer = new XmlSerializer(typeof(T), rootAttribute);
                Serializers.Add(key, serializer);
            }
            return serializer;
        }
    }
}
