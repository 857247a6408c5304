/*
 * Holds one public static list of conversation strings that any code in the program can read or
 * change.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using DorteVan.Data;


namespace DorteVan
{
   public static class ChatManager
    {
        /// <summary>
        /// Contains the ConversationList
        /// </summary>
        public static List<string> conversationList = new List<String>();
    }
}
