/*
 * Extension methods that turn any object into an XML string with XmlSerializer and read such a
 * string back into the requested type.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public static class Helper 
{
    public static string Serialize<T>(this T toSerialize)
    {
        XmlSerializer xml = new XmlSerializer(typeof(T));
        StringWriter writer = new StringWriter();
        xml.Serialize(writer, toSerialize);
        return writer.ToString();
    }

    public static T Deserialize<T>(this string toDeserialize)
    {
        XmlSerializer xml = new XmlSerializer(typeof(T));
        StringReader reader = new StringReader(toDeserialize);
        // DtdProcessing.Prohibit makes the reader throw on any DTD, and the null resolver keeps it
        // from loading external resources.
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        return (T)xml.Deserialize(XmlReader.Create(reader, settings));
    }
}
