/*
 * Wraps an XDocument parsed from an in-memory string and looks up attributes with an empty-string
 * default. A static helper turns an XML file into a dictionary from element name to text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace DorteVan.XML
{
    public class ApplicationXMLReader
    {
        public XDocument xmlDocument { get; set; }
        public ApplicationXMLReader(string data)
        {
            // The string is encoded as UTF-8 bytes and parsed from a stream; malformed XML throws
            // here.
            XmlReader reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(data)));
            xmlDocument = XDocument.Load(reader);
        }

        public string ReteriveAttributeValue(XElement xmlElement, string attributeName)
        {
            // Returns "" when the element is null or lacks the attribute, so callers never get
            // null.
            string attributeValue = "";
            if (xmlElement != null)
            {
                XAttribute attributeResult = xmlElement.Attribute(attributeName);
                if (attributeResult != null)
                {
                    attributeValue = attributeResult.Value;
                }
            }
            return attributeValue;
        }

        public static Dictionary<string, string> ReteriveDictionaryFromXML(string filePath)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            XmlReader reader = XmlReader.Create(filePath);
            XDocument localedoc = XDocument.Load(reader);

            // Descendants visits every nested element, not only the root's children. A parent's
            // Value is the joined text of its children, and a repeated element name makes Add
            // throw.
            foreach (var descendant in localedoc.Root.Descendants())
            {
                dict.Add(descendant.Name.ToString(), descendant.Value);
            }

            return dict;
        }
    }
}
