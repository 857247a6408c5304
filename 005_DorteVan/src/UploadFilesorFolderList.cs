/*
 * Holds a record of six text properties and one flag, all publicly settable, with no validation or
 * behavior of its own.
 */
using System;

namespace DorteVan
{
    public class UploadFilesorFolderList
    {
		public string Uploadsrcfilepath { get; set; }
        public string DestiFoldername{ get; set; }
        public string DestifolderId { get; set; }
        public string uploadShortURL { get; set; }
        public string uploadFileID { get; set; }
        public string versionNumber { get; set; }
        public Boolean isOfficeDocument { get; set; }

        /// <summary>
        /// Assigns nothing, so every string property stays null and isOfficeDocument stays false
        /// until a caller sets them.
        /// </summary>
        public UploadFilesorFolderList()
        { 
        }
    }
}
