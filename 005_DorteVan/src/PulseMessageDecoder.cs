/*
 * Turns incoming chat traffic into MessageData objects and applies live text edits. Three decoders
 * parse an XML stanza through ApplicationXMLReader. DecodeDataMessage reads an edit carried as
 * JSON inside data elements, DecodeMessage reads a chat message with its sender tag, body,
 * attachment and typing state, and DecodeIQMessage reads a system notice. DecodeIQJsonMessage
 * instead parses a JSON file-share reply into DataSet tables and fills the caller's MessageData
 * with a ready HTML body. ApplyChangeSet applies the edit fields that DecodeDataMessage fills to a
 * text. Each decoder catches and logs its own errors, so a failure shows up as a partly filled
 * result or null, not as an exception.
 */
using System;
using System.Linq;
using DorteVan.Data;
using DorteVan.XML;
using System.Xml.Linq;
using System.Xml;
using System.Net;
using Newtonsoft.Json;
using SeldaTra;
using System.Data;



namespace DorteVan
{
    /// <summary>
    /// Holds no fields of its own; each method works only on its arguments and returns its result.
    /// </summary>
    public static class PulseMessageDecoder
    {
        /// <summary>
        /// Live text: "a" inserts the changeset at "from", "d" removes from "to" up to "from",
        /// "r" replaces "delete" characters at "from" by the changeset.
        /// </summary>
        public static string ApplyChangeSet(string text, MessageData message)
        {
            // A null text or changeset is treated as empty, so every branch below works on real
            // strings.
            text = text ?? string.Empty;
            string changeSet = message.hyper_changeSet ?? string.Empty;
            switch (message.hyper_action)
            {
                case "a":
                    {
                        // from is clamped to 0..length. With text "hello", from 2 and changeset
                        // "XY" the result is "heXYllo", and from 99 appends at the end.
                        int at = Math.Max(0, Math.Min(message.hyper_from_offset, text.Length));
                        return text.Insert(at, changeSet);
                    }
                case "d":
                    {
                        // start comes from to and end comes from from, each clamped to the text.
                        // end is at least start, so when from is below to nothing is removed. With
                        // "hello", to 1 and from 3, two characters go and "hlo" is left.
                        int start = Math.Max(0, Math.Min(message.hyper_to_offset, text.Length));
                        int end = Math.Max(start, Math.Min(message.hyper_from_offset, text.Length));
                        return text.Remove(start, end - start);
                    }
                case "r":
                    {
                        int at = Math.Max(0, Math.Min(message.hyper_from_offset, text.Length));
                        // The delete count is cut to what remains after at, so Remove never runs
                        // past the end. With "hello", from 1, delete 3 and changeset "a" the
                        // result is "hao"; a delete of 0 makes this a plain insert.
                        int count = Math.Max(0, Math.Min(message.hyper_delete_offset, text.Length - at));
                        return text.Remove(at, count).Insert(at, changeSet);
                    }
                default:
                    // An unknown or null action leaves the text unchanged.
                    return text;
            }
        }

        /// <summary>
        /// Decodes a live-edit stanza: the addressing attributes come from the root element, then
        /// the edit fields come from JSON text inside each data element. It returns a new
        /// MessageData even on failure, holding whatever was read before the error.
        /// </summary>
        public static MessageData DecodeDataMessage(string message)
        {
            MessageData currentMessage = new MessageData();
            try
            {
                ApplicationXMLReader xmlReader = new ApplicationXMLReader(message);
                if (xmlReader != null)
                {
                    currentMessage.to = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "to");
                    currentMessage.from = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "from");
                    currentMessage.jid = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "jid");

                    // Every data element overwrites the same fields, so when there are several the
                    // last one wins.
                    foreach (XElement element in xmlReader.xmlDocument.Descendants("data"))
                    {
                        if (element.Value != null)
                        {
                            string jsonText = element.Value.ToString();
                            // The element text is JSON. It is converted to an XML node tree under
                            // an element named root, so each field can be found by name with
                            // SelectSingleNode.
                            var xmldoc = JsonConvert.DeserializeXmlNode(jsonText, "root");
                            XmlElement rootelm = xmldoc.DocumentElement;
                            // type, changeset, from, to and rev are required. SelectSingleNode
                            // returns null for a missing one, InnerText then throws, and the catch
                            // below keeps the fields read so far.
                            XmlNode tempnode = rootelm.SelectSingleNode("type");
                            currentMessage.hyper_action = tempnode.InnerText;
                            tempnode = rootelm.SelectSingleNode("changeset");
                            currentMessage.hyper_changeSet = Helper.GetSpecialCharactersFromString(tempnode.InnerText);

                            tempnode = rootelm.SelectSingleNode("from");
                            string fromval = tempnode.InnerText;
                            // The offsets and the revision go through Convert.ToInt16. Non-numeric
                            // text or values outside -32768..32767 throw and end the decode in the
                            // catch.
                            currentMessage.hyper_from_offset = Convert.ToInt16(fromval);

                            tempnode = rootelm.SelectSingleNode("to");
                            string toval = tempnode.InnerText;
                            currentMessage.hyper_to_offset = Convert.ToInt16(toval);
                            tempnode = rootelm.SelectSingleNode("rev");
                            string revval = tempnode.InnerText;
                            currentMessage.hyper_revision = Convert.ToInt16(revval);

                            // delete is optional. Without it, hyper_delete_offset keeps its
                            // default, which the r action of ApplyChangeSet uses as its count.
                            tempnode = rootelm.SelectSingleNode("delete");
                            if (tempnode != null)
                            {
                                string deleteval = tempnode.InnerText;
                                currentMessage.hyper_delete_offset = Convert.ToInt16(deleteval);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Errors are only logged; the caller still gets the partly filled message.
                Helper.WriteToLogFile("PulseDataDecoder.cs - DecodeMessage - " + e.Message, LoggingLevel.ERROR, null, false);
            }
            return currentMessage;
        }

        /// <summary>
        /// Decodes a chat message stanza. Addressing and acknowledgement attributes come from the
        /// root element, sender details from mstag, text from body and file details from
        /// attachments; typing state is read when the body is empty. It never returns null.
        /// </summary>
        public static MessageData DecodeMessage(string message)
        {
            MessageData currentMessage = new MessageData();
            try
            {
                ApplicationXMLReader xmlReader = new ApplicationXMLReader(message);
                if (xmlReader != null)
                {
                    currentMessage.to = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "to");
                    currentMessage.from = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "from");
                    currentMessage.otherUserId = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "otherUserId");
                    currentMessage.type = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "type");
                    currentMessage.id = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "id");
                    currentMessage.is_ack_required = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "is_ack_required");
                    currentMessage.ack_type = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "ack_type");
                    currentMessage.is_acked = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "is_acked");
                    currentMessage.conversation_members_count = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "conversation_members_count");
                    currentMessage.workflow_participants_count = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "workflow_participants_count");

                    // Each mstag element overwrites the sender fields, so the last one in the
                    // document wins.
                    foreach (XElement element in xmlReader.xmlDocument.Descendants("mstag"))
                    {
                        
                        if (xmlReader.ReteriveAttributeValue(element, "userName") != null)
                        {
                            // userName is percent-decoded with Uri.UnescapeDataString before
                            // special characters are restored. It is set only when the attribute
                            // value is not null; otherwise the default remains.
                            currentMessage.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(xmlReader.ReteriveAttributeValue(element, "userName"))));
                        }
                        currentMessage.msgID = xmlReader.ReteriveAttributeValue(element, "msgID");
                        currentMessage.guid = xmlReader.ReteriveAttributeValue(element, "guid");
                        currentMessage.platform = xmlReader.ReteriveAttributeValue(element, "platform");
                        currentMessage.convName = Helper.GetSpecialCharactersFromString(xmlReader.ReteriveAttributeValue(element, "convName"));
                        currentMessage.userImage = xmlReader.ReteriveAttributeValue(element, "userImage");
                        currentMessage.groupImage = xmlReader.ReteriveAttributeValue(element, "convImage");
                    }

                    // If there are several body elements anywhere in the document, the text of the
                    // last one is kept.
                    foreach (XElement element in xmlReader.xmlDocument.Descendants("body"))
                    {
                        currentMessage.body = Helper.GetSpecialCharactersFromString(element.Value);
                    }

                    foreach (XElement attach in xmlReader.xmlDocument.Descendants("attachments"))
                    {
                        // The inner loop visits every attachment element in the whole document,
                        // not only those under attach. The fields therefore hold the last
                        // attachment's values and are rewritten once per attachments element.
                        foreach (XElement element in xmlReader.xmlDocument.Descendants("attachment"))
                        {
                            currentMessage.attachmentId = xmlReader.ReteriveAttributeValue(element, "id");
                            currentMessage.attachmentName = xmlReader.ReteriveAttributeValue(element, "fileName");
                            currentMessage.download_url = xmlReader.ReteriveAttributeValue(element, "shortUrl");
                            currentMessage.contentType = xmlReader.ReteriveAttributeValue(element, "contentType");
                            currentMessage.mlink = xmlReader.ReteriveAttributeValue(element, "mlink");
                            currentMessage.size = xmlReader.ReteriveAttributeValue(element, "size");
                            currentMessage.videoURLMobile = xmlReader.ReteriveAttributeValue(element, "videoURLMobile");
                            // Both preview sizes are read from the same previewURL2 attribute.
                            currentMessage.preview_small = xmlReader.ReteriveAttributeValue(element, "previewURL2");
                            currentMessage.preview_medium = xmlReader.ReteriveAttributeValue(element, "previewURL2");

                        }
                    }


                    // Typing state is checked only when the body is exactly the empty string. The
                    // raw text is searched for the start of a composing, inactive or paused
                    // element, and only the first match, in that order, sets a flag.
                    if(currentMessage.body == String.Empty)
                    {
                        if (message.Contains("<composing "))
                        {
                            currentMessage.isCompose = true;
                        }
                        else if (message.Contains("<inactive "))
                        {
                            currentMessage.isInactive = true;
                        }
                        else if (message.Contains("<paused "))
                        {
                            currentMessage.isPaused = true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Logs the message with its stack trace; the partly filled message is still
                // returned.
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeMessage - " + e.Message +" :: "+e.StackTrace, LoggingLevel.ERROR, null, false);
            }
            return currentMessage;
        }


        /// <summary>
        /// Decodes a system notice. It reads the root's to attribute, then sender, file, membership
        /// and acknowledgement details from each system element, and the text from desc elements.
        /// Later system or desc elements overwrite earlier ones.
        /// </summary>
        public static MessageData DecodeIQMessage(string message)
        {
            MessageData currentMessage = new MessageData();
            try
            {
                ApplicationXMLReader xmlReader = new ApplicationXMLReader(message);
                if (xmlReader != null)
                {
                    currentMessage.to = xmlReader.ReteriveAttributeValue(xmlReader.xmlDocument.Root, "to");
                    foreach (XElement element in xmlReader.xmlDocument.Descendants("system"))
                    {
                        // subType is used below with ToUpper. When it is null that call throws,
                        // the catch logs the error, and the fields read up to that point are kept.
                        currentMessage.subType = xmlReader.ReteriveAttributeValue(element, "msgSubType");
                        {
                            // In this stanza the sender comes from the system element's userId
                            // attribute, not from the root's from attribute.
                            currentMessage.from = xmlReader.ReteriveAttributeValue(element, "userId");
                            if (xmlReader.ReteriveAttributeValue(element, "userName") != null)
                            {
                                currentMessage.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(xmlReader.ReteriveAttributeValue(element, "userName"))));
                            }
                            currentMessage.isRealUser = xmlReader.ReteriveAttributeValue(element, "isRealUser");
                            currentMessage.contentId = xmlReader.ReteriveAttributeValue(element, "contentId");
                            currentMessage.type = xmlReader.ReteriveAttributeValue(element, "type");
                            currentMessage.msgID = xmlReader.ReteriveAttributeValue(element, "msgID");
                            // preview_small and preview_medium are both taken from the
                            // preview_medium attribute.
                            currentMessage.preview_small = xmlReader.ReteriveAttributeValue(element, "preview_medium");
                            currentMessage.mlink = xmlReader.ReteriveAttributeValue(element, "mlink");
                            currentMessage.attachmentId = xmlReader.ReteriveAttributeValue(element, "attachmentId");
                            currentMessage.otherUserName = xmlReader.ReteriveAttributeValue(element, "otherUserName");
                            currentMessage.download_url = xmlReader.ReteriveAttributeValue(element, "download_url");
                            currentMessage.videoURLMobile = xmlReader.ReteriveAttributeValue(element, "videoURLMobile");
                            currentMessage.otherUserId = xmlReader.ReteriveAttributeValue(element, "otherUserId");
                            currentMessage.contentType = xmlReader.ReteriveAttributeValue(element, "contentType");
                            currentMessage.preview_medium = xmlReader.ReteriveAttributeValue(element, "preview_medium");
                            currentMessage.attachmentName = xmlReader.ReteriveAttributeValue(element, "attachmentName");
                            currentMessage.videoURL = xmlReader.ReteriveAttributeValue(element, "videoURL");
                            currentMessage.convName = Helper.GetSpecialCharactersFromString(xmlReader.ReteriveAttributeValue(element, "convName"));
                            currentMessage.size = xmlReader.ReteriveAttributeValue(element, "size");
                            currentMessage.addedUserIds = xmlReader.ReteriveAttributeValue(element, "addedUserIds");
                            currentMessage.removedUserIds = xmlReader.ReteriveAttributeValue(element, "removedUserIds");
                            // The comparison ignores case because the value is upper-cased first.
                            // mute_end_time is read only for UMC notices.
                            if (currentMessage.subType.ToUpper() == "UMC")
                            {
                                currentMessage.muteEndTime = xmlReader.ReteriveAttributeValue(element, "mute_end_time");
                            }
                            currentMessage.is_ack_required = xmlReader.ReteriveAttributeValue(element, "is_ack_required");
                            currentMessage.ack_type = xmlReader.ReteriveAttributeValue(element, "ack_type");
                            currentMessage.is_acked = xmlReader.ReteriveAttributeValue(element, "is_acked");
                            currentMessage.conversation_members_count = xmlReader.ReteriveAttributeValue(element, "conversation_members_count");
                            currentMessage.workflow_participants_count = xmlReader.ReteriveAttributeValue(element, "workflow_participants_count");
                            // For EIM notices the sender name and image come from
                            // externalSenderName and externalImageUrl, replacing the userName read
                            // above. An empty image URL falls back to an image bundled as an
                            // application resource.
                            if(currentMessage.subType.ToUpper() == "EIM")
                            {
                                currentMessage.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(xmlReader.ReteriveAttributeValue(element, "externalSenderName"))));
                                currentMessage.groupImage = xmlReader.ReteriveAttributeValue(element, "externalImageUrl");
                                if (string.IsNullOrEmpty(currentMessage.groupImage))
                                {
                                    currentMessage.groupImage = "pack://application:,,,/Resources/UserControl/s.png";
                                }
                            }
                        }
                    }

                    // The body is the text of the last desc element in the document.
                    foreach (XElement element in xmlReader.xmlDocument.Descendants("desc"))
                    {
                        currentMessage.body = Helper.GetSpecialCharactersFromString(element.Value);
                    }
                }
            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeMessage - " + e.Message + " :: " + e.StackTrace, LoggingLevel.ERROR, null, false);
            }
            return currentMessage;
        }

        /// <summary>
        /// Decodes a JSON file-share reply into the caller's data object and returns that same
        /// object. On success it fills addressing, file fields and an HTML body. A reply without
        /// SUCCESS true returns null, with any upload error text in Errorinfo. An exception also
        /// returns null, with Errorinfo empty. Errorinfo is set on every path.
        /// </summary>
        public static MessageData DecodeIQJsonMessage(string message, MainFrame Mainframecontrol, MessageData data, out string Errorinfo)
        {
            try
            {

                // Mainframecontrol.CurrentSite is dereferenced here, so a null control throws into
                // the catch and the method returns null.
                FenroDorJsonConnector connector = new FenroDorJsonConnector(Mainframecontrol.CurrentSite.URL);

                Errorinfo = String.Empty;
                {
                    // Row 0 of the info table is read for reply-level fields (SUCCESS, CONTENT_ID,
                    // IMG_URL, msgID) and row 1 for the sender and file fields. With fewer than
                    // two rows, the first row-1 read throws and the catch returns null.
                    DataSet getresult = FenroDorJsonConnector.GetDataSetFromJSON(message, "info");
                    // Success requires the text of row 0's SUCCESS to equal "true" exactly; the
                    // comparison is case-sensitive.
                    if (getresult != null && getresult.Tables.Contains("info") && Convert.ToString(getresult.Tables["info"].Rows[0]["SUCCESS"]) == "true")
                    {
                        // The conversation id comes from convid when that column exists, else from
                        // conversationId. With neither column, data.to keeps the value it came in
                        // with.
                        if (getresult.Tables["info"].Columns.Contains("convid")) //Oppfile
                        {
                            data.to = Convert.ToString(getresult.Tables["info"].Rows[1]["convid"]);
                        }
                        else if(getresult.Tables["info"].Columns.Contains("conversationId")) //ChatPageFile  Friend chat
                        {
                            data.to = Convert.ToString(getresult.Tables["info"].Rows[1]["conversationId"]);
                        }

                        // Every decoded file share is marked with subType UFO.
                        data.subType = "UFO";
                        data.from = Convert.ToString(getresult.Tables["info"].Rows[1]["userId"]);
                        if (getresult.Tables["info"].Columns.Contains("editorname") && getresult.Tables["info"].Rows[1]["editorname"] != null)
                        {
                            data.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(getresult.Tables["info"].Rows[1]["editorname"])));
                        }
                        
                        data.contentId = Convert.ToString(getresult.Tables["info"].Rows[0]["CONTENT_ID"]);
                        
                        if(getresult.Tables["info"].Columns.Contains("type")) //chatpagefile
                            data.type = Convert.ToString(getresult.Tables["info"].Rows[1]["type"]);

                        // With more than three property rows the creation date is read from row 3,
                        // otherwise from row 0; a msgID column in info takes precedence in both.
                        if (getresult.Tables["allProperties"].Rows.Count > 3)
                        {
                            data.msgID = Convert.ToString(getresult.Tables["info"].Columns.Contains("msgID") ? getresult.Tables["info"].Rows[0]["msgID"] : getresult.Tables["allProperties"].Rows[3]["creationdate"]); // True Oppfile
                        }
                        else if (getresult.Tables["allProperties"].Rows.Count > 0)
                        {
                            data.msgID = Convert.ToString(getresult.Tables["info"].Columns.Contains("msgID") ? getresult.Tables["info"].Rows[0]["msgID"] : getresult.Tables["allProperties"].Rows[0]["creationdate"]); //ChatPage
                        }

                        // preview_small and preview_medium both come from previewURL2. The
                        // download URL comes from row 0's IMG_URL, not from the file row.
                        data.preview_small = Convert.ToString(getresult.Tables["info"].Rows[1]["previewURL2"]);

                        data.mlink = Convert.ToString(getresult.Tables["info"].Rows[1]["mlink"]);
                        data.attachmentId = Convert.ToString(getresult.Tables["info"].Rows[1]["id"]);
                        data.download_url = Convert.ToString(getresult.Tables["info"].Rows[0]["IMG_URL"]);

                        data.videoURLMobile = Convert.ToString(getresult.Tables["info"].Rows[1]["videoURLMobile"]);

                        data.contentType = Convert.ToString(getresult.Tables["info"].Rows[1]["contentType"]);
                        data.preview_medium = Convert.ToString(getresult.Tables["info"].Rows[1]["previewURL2"]);
                        // The file name is percent-decoded and has its special characters
                        // restored, the same way as the user name.
                        data.attachmentName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(getresult.Tables["info"].Rows[1]["filename"])));
                        data.videoURL = Convert.ToString(getresult.Tables["info"].Rows[1]["videoURL"]);

                        data.size = Convert.ToString(getresult.Tables["info"].Rows[1]["size"]);
                            // The body is ready HTML. The user name, file name and download URL
                            // are HTML-encoded before being placed in the text and in the link's
                            // href, so quotes and angle brackets in them are escaped.
                            data.body = string.Format("{0} wants to share a file ({1}). <a target='_blank' href=\"{2}\"> Click here</a> to download", WebUtility.HtmlEncode(data.userName), WebUtility.HtmlEncode(data.attachmentName), WebUtility.HtmlEncode(data.download_url));
                        }

                    //handling error for upload
                    else
                    {
                        // On failure the same JSON is parsed again for an info_upload table. Its
                        // info text, when present and non-empty, becomes the error returned to the
                        // caller.
                        getresult = FenroDorJsonConnector.GetDataSetFromJSON(message, "info_upload");
                        if (getresult != null && getresult.Tables.Contains("info_upload") && getresult.Tables["info_upload"].Columns.Contains("info") && getresult.Tables["info_upload"].Rows[0]["info"] != null && Convert.ToString(getresult.Tables["info_upload"].Rows[0]["info"]) != String.Empty)
                        {
                            Errorinfo = Convert.ToString(getresult.Tables["info_upload"].Rows[0]["info"]);
                        }
                        // Failure always returns null, whether or not error text was found.
                        return null;
                    }
                }

            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("PulseMessageDecoder.cs - DecodeIQJsonMessage - " + e.Message + " :: " + e.StackTrace, LoggingLevel.ERROR, null, false);
                // Errorinfo must be assigned before leaving through the catch, since it is an out
                // parameter.
                Errorinfo = String.Empty;
                return null;
            }

            return data;
        }

    }
}
