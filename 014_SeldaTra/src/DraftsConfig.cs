/*
 * Holds a RecentFiles object, which the constructor creates so that a new instance never starts
 * with it null.
 */
using System.Xml.Serialization;

namespace SeldaTra
{
    public class DraftsConfig
    {


        public DraftsConfig()
        {
            this.RecentFiles = new RecentFiles();
        }

        #region Methods

        public RecentFiles RecentFiles { get; set; }

        #endregion
    }

}
