/*
 * Builds an XML string in memory through a sequence of start, attribute, value and end calls on
 * one XmlWriter, with indentation on and the XML declaration left out. Call CloseDocument before
 * GetXML: the writer buffers its output, and only the flush there ensures the StringBuilder holds
 * all of it.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace DorteVan.XML
{
    public class ApplicationXMLWriter
    {
        XmlWriter writer;
        StringBuilder stream;
        public ApplicationXMLWriter()
        {
            stream = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            writer = XmlWriter.Create(stream, settings);
            // WriteStartDocument puts the writer in document mode, which allows only one root
            // element.
            writer.WriteStartDocument();
        }
        ~ApplicationXMLWriter()
        {
            // Closes the writer when the object is garbage-collected.
            writer.Close();
        }

        /* Functions Starts. */
        public void AddXMLElementnValue(string xmlElementName, string xmlElementValue)
        {
            StartXMLElement(xmlElementName);
            AddXMLValue(xmlElementValue);
            EndXMLElement();
        }
        public void StartXMLElement(string xmlElementName)
        {
            writer.WriteStartElement(xmlElementName);
        }
        /// <summary>
        /// Attributes must be added right after StartXMLElement, before any value or child element,
        /// or the writer throws.
        /// </summary>
        public void AddXMLAttribute(string xmlAttributeName, string xmlAttributeValue)
        {
            writer.WriteAttributeString(xmlAttributeName, xmlAttributeValue);
        }
        public void AddXMLValue(string xmlValue)
        {
            // WriteValue escapes characters such as < and &; for example,
            // AddXMLElementnValue("body", "a<b") writes <body>a&lt;b</body>.
            writer.WriteValue(xmlValue);
        }
        public void EndXMLElement()
        {
            writer.WriteEndElement();
        }
        public void CloseDocument()
        {
            // Closes any elements still open, then flushes into the StringBuilder.
            writer.WriteEndDocument();
            writer.Flush();
        }
        public string GetXML()
        {
            string xmlData = null;
            xmlData = stream.ToString();
            return xmlData;
        }
        /*Functions ends.*/
    }

}
