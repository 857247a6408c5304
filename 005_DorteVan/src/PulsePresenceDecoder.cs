/*
 * Builds a PresenceData from a presence XML string. The from attribute comes from the root
 * element. userName, isRealUser, userImage and platform come from mstag elements, while status,
 * show and active_at come from the text of elements with those names, all searched at any depth.
 * If parsing or reading throws, the error is logged at Error level and the partly filled object is
 * still returned, never null.
 */
using DorteVan.Data;
using DorteVan.XML;
using SeldaTra;
using System;
using System.Linq;
using System.Xml.Linq;

namespace DorteVan
{
    public static class PulsePresenceDecoder
    {
        /// <summary>
        /// Decode and build the presence object with pulse information.
        /// </summary>
        /// <param name="message">Pulse presence message</param>
        /// <returns>Returns a Presence data object</returns>
        public static PresenceData DecodePresence(string message)
        {
            PresenceData presence = new PresenceData();

            try
            {
                ApplicationXMLReader reader = new ApplicationXMLReader(message);

                if (reader != null)
                {
                    presence.from = reader.ReteriveAttributeValue(reader.xmlDocument.Root, "from");

                    // Each loop overwrites its fields on every match, so with repeated elements
                    // the last in document order wins; with none, the fields keep whatever
                    // PresenceData's constructor left there.
                    foreach (XElement el in reader.xmlDocument.Descendants("mstag"))
                    {
                        presence.userName = reader.ReteriveAttributeValue(el, "userName");
                        presence.isRealUser = reader.ReteriveAttributeValue(el, "isRealUser");
                        presence.userImage = reader.ReteriveAttributeValue(el, "userImage");

                        presence.platform = reader.ReteriveAttributeValue(el, "platform");
                    }

                    foreach (XElement el in reader.xmlDocument.Descendants("status"))
                    {
                        // XElement.Value is the concatenated text of the element and all its
                        // descendants.
                        presence.status = el.Value;
                    }

                    foreach (XElement el in reader.xmlDocument.Descendants("show"))
                    {
                        presence.show = el.Value;
                    }

                    foreach (XElement el in reader.xmlDocument.Descendants("active_at"))
                    {
                        presence.activeAt = el.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PulsePresenceDecoder.cs - DecodePresence - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, false);
            }

            return presence;
        }
    }
}
