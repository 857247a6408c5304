/*
 * Turns an acknowledgement XML string into an AckData. The attributes toUserId, id, type,
 * uniqueId, message_id and conversation_id are read from the root element, and jid is read from
 * mstag elements anywhere below it. With several mstag elements, the jid of the last one is kept.
 * Any exception while parsing or reading is logged at Error level, and the AckData is returned
 * with whatever fields were already filled, so the method never returns null.
 */
using DorteVan.Data;
using DorteVan.XML;
using SeldaTra;
using System;
using System.Xml.Linq;

namespace DorteVan
{
    public static class PulseAckDecoder
    {
        public static AckData DecodeAck(string response)
        {
            AckData ackData = new AckData();

            try
            {
                ApplicationXMLReader reader = new ApplicationXMLReader(response);

                if (reader != null)
                {
                    ackData.toUserId = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "toUserId");
                    ackData.id = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "id");
                    ackData.type = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "type");
                    ackData.uniqueId = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "uniqueId");
                    ackData.message_id = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "message_id");
                    ackData.conversation_id = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "conversation_id");

                    foreach (XElement el in reader.xmlDocument.Descendants("mstag"))
                    {
                        ackData.jid = reader.ReteriveAttributeValue(el, "jid");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PulseAckDecoder.cs - DecodeAck - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, false);
            }

            return ackData;
        }
    }
}
