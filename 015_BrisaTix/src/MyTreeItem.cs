using System;

namespace BrisaTix
{
    /// <summary>
    /// This is for folder id.
    /// </summary>
    public class MyTreeItem
    {
        /// <summary>
        /// Folder ID.
        /// </summary>
        internal String folderID { get; private set; }
        /// <summary>
        /// Folder Name.
        /// </summary>
        internal String folderName { get; private set; }
        /// <summary>
        /// folder path
        /// </summary>
        internal String folderPath { get; private set; }
        /// <summary>
        /// parent id
        /// </summary>
        internal String parentID { get; private set; }
        /// <summary>
        /// child id
        /// </summary>
        internal String RelID { get; private set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pfolderID">Folder ID.</param>
        /// <param name="pfolderName">Folder Name.</param>
        /// <param name="pfolderPath">folder path.</param>
        /// <param name="pparentID">parent id.</param>
        /// <param name="pRelID">child id.</param>
        internal MyTreeItem(String pfolderID, String pfolderName, String pfolderPath
          , String pparentID, String pRelID)
        {
            // Values are stored exactly as passed, with no null or empty checks. The private
            // setters mean the five fields cannot change after construction, so an item is fixed
            // once built. Callers that need a different name, path or parent must create a new
            // item instead of editing this one.
            this.folderID = pfolderID;
            this.folderName = pfolderName;
            this.folderPath = pfolderPath;
            this.parentID = pparentID;
            this.RelID = pRelID;
        }
    }
}
