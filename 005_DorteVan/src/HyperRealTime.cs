/*
 * Drains a shared queue of text-edit events on a background worker and turns each one into an
 * XML-wrapped JSON changeset that is sent through ChatEngine. Items are queued elsewhere as
 * three-element lists: the change args, the current message text and the conversation data. DoWork
 * dequeues one item at a time under a lock on that queue, so producers must lock the same object.
 * Each built message takes the next value of the screen's shared revisionCount. The loop ends as
 * soon as it finds the queue empty.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
namespace DorteVan
{
    public class HyperRealTime
    {
        /// <summary>
        /// The screen owns the queue, the revision counter, the acknowledgement flag and the
        /// current site used in every message.
        /// </summary>
        private ChatScreen chatScreen;

        public HyperRealTime(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
       
        /// <summary>
        /// Runs until a dequeue finds the queue empty. Any exception in the loop, such as a
        /// malformed item, is logged by the outer catch and ends the run, leaving any later items
        /// in the queue.
        /// </summary>
        public void DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    while (true)
                    {
                        object obj = null;

                        Helper.WriteToLogFileForLock("Waiting For Lock to Acquire bwHyperRealtime_DoWork hyperRealtimeQueue", LoggingLevel.Minimum);
                        // Only the dequeue is held under the lock, so building and sending the
                        // message do not block producers.
                        lock (chatScreen.hyperRealtimeQueue)
                        {
                            try
                            {
                                Helper.WriteToLogFileForLock("Lock  bwHyperRealtime_DoWork hyperRealtimeQueue", LoggingLevel.Minimum);
                                if (chatScreen.hyperRealtimeQueue.Count > 0)
                                    obj = chatScreen.hyperRealtimeQueue.Dequeue();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("bwHyperRealtime_DoWork ex=Lock" + ex.Message, LoggingLevel.Error);
                            }
                            finally
                            {
                                Helper.WriteToLogFileForLock("Released Lock bwHyperRealtime_DoWork hyperRealtimeQueue", LoggingLevel.Minimum);
                            }
                        }

                        // An empty queue ends the worker instead of waiting for more items.
                        if (obj == null)
                            break;


                        // Position matters: index 0 holds the change args, 1 the text and 2 the
                        // conversation. A wrong type becomes null and throws below.
                        List<object> list = obj as List<object>;
                        TextChangedEventArgs textChangedArgs = list[0] as TextChangedEventArgs;
                        string txt_MessageText = list[1] as string;
                        ConversationData conversationData = list[2] as ConversationData;

                        // Only the first change is used; any others in the same event are ignored.
                        TextChange textChange = textChangedArgs.Changes.ElementAt(0);
                        string text = txt_MessageText;
                        // When the text begins with CRLF, every line feed becomes a space, which
                        // keeps the length so the offsets still line up.
                        if (text.StartsWith("\r\n"))
                            text = text.Replace('\n', ' ');

                        string message = string.Empty;

                        if (text != string.Empty)
                        {
                            // Cuts the inserted segment out of the full text; for example, offset
                            // 5 and added length 2 on "hello!!" gives "!!". A deletion at offset 0
                            // keeps the whole text, which goes unused because delete messages send
                            // an empty changeset.
                            if (textChange.Offset > 0 || textChange.AddedLength > 0)
                            {
                                text = Helper.escapeSpecialXMLCharacter(text.Substring(textChange.Offset, textChange.AddedLength));
                                // Backslashes are doubled after XML escaping so they survive
                                // inside the JSON string.
                                text = text.Replace("\\", "\\\\");
                            }
                        }

                        //Append
                        if (textChange.AddedLength > 0 && textChange.RemovedLength == 0)
                        {
                            // For an append, 2 characters added at offset 5 give from 5 and to 7.
                            // revisionCount++ uses the current value and then increments it.
                            message = "<data to=\"" + conversationData.id + "\" from=\"" + chatScreen.MainFrameControl.CurrentSite.UserPrimaryID + "\" jid=\"" + Constants.SESSION_ID + "\"><body>{\"type\":\"a\",\"rev\":\"" + (chatScreen.revisionCount++) + "\",\"changeset\":\"" + text + "\",\"from\":\"" + textChange.Offset + "\",\"to\":\"" + (textChange.Offset + textChange.AddedLength) + "\"}</body></data>";
                        }
                        //RemoveText
                        else if (textChange.RemovedLength > 0 && textChange.AddedLength == 0)
                        {
                            // A delete reverses the range: 3 characters removed at offset 4 give
                            // from 7 and to 4.
                            message = "<data to=\"" + conversationData.id + "\" from=\"" + chatScreen.MainFrameControl.CurrentSite.UserPrimaryID + "\" jid=\"" + Constants.SESSION_ID + "\"><body>{\"type\":\"d\",\"rev\":\"" + (chatScreen.revisionCount++) + "\",\"changeset\":\"" + string.Empty + "\",\"from\":\"" + (textChange.Offset + textChange.RemovedLength) + "\",\"to\":\"" + textChange.Offset + "\"}</body></data>";
                        }
                        //Replace text
                        else if (textChange.RemovedLength > 0 && textChange.AddedLength > 0)
                        {
                            // For a replace, offset 2 with 3 added and 1 removed gives from 2, to
                            // 5 and delete 1.
                            int toPosition = textChange.Offset + textChange.AddedLength;
                            message = "<data to=\"" + conversationData.id + "\" from=\"" + chatScreen.MainFrameControl.CurrentSite.UserPrimaryID + "\" jid=\"" + Constants.SESSION_ID + "\"><body>{\"type\":\"r\",\"rev\":\"" + (chatScreen.revisionCount++) + "\",\"changeset\":\"" + text + "\",\"from\":\"" + textChange.Offset + "\",\"to\":\"" + toPosition + "\",\"delete\":\"" + textChange.RemovedLength + "\"}</body></data>";
                        }
                        // A change with no added and no removed characters builds no message.
                        if (message != string.Empty)
                        {
                            // When acknowledgement is required ("true" or "Y", in any case), the
                            // message is skipped, although its revision number has already been
                            // taken.
                            if (!string.IsNullOrEmpty(chatScreen.IsAcknowledgementRequired))
                            {
                                if (chatScreen.IsAcknowledgementRequired.ToUpper().Equals(Boolean.TrueString.ToUpper())) continue;
                                if (chatScreen.IsAcknowledgementRequired.ToUpper().Equals("Y".ToUpper())) continue;
                            }
                            ChatEngine.SendChatMessage(message);
                        }
                            
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace; the worker then returns.
                Helper.WriteToLogFile("ChatScreen.cs DoWork ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
        }
    }
}
