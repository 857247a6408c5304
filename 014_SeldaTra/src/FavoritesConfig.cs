/*
 * Holds a Favorites object, which the constructor creates so that a new instance never starts with
 * it null.
 */
using System.Xml.Serialization;

namespace SeldaTra
{
    public class FavoritesConfig
    {

        public FavoritesConfig()
        {
            this.Favorites = new Favorites();
        }
        
        #region Methods

        public Favorites Favorites { get; set; }

        #endregion
    }

}
