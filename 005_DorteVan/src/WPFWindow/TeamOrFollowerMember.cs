/*
 * Holds display data for one team or follower entry: identity, names, mention text, images, a menu
 * item and several visibility and colour settings kept as strings. The constructor starts the
 * server-search state hidden and the auto-search control shown, and Dispose only drops the image
 * and menu references.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DorteVan.WPFWindow
{
    public class TeamOrFollowerMember : IDisposable
    {
        /// <summary>
        /// Starts with the server search and its progress bar collapsed and the auto-search control
        /// visible, using the text names of WPF Visibility values.
        /// </summary>
        public TeamOrFollowerMember()
        {
            this.SearchonServerVisibility = "Collapsed";
            this.AutoSearchControl = "Visible";
            this.PogressBarSearchOnServerVisibility = "Collapsed";
        }
        public string ID { get; set; }
        public string ImageFilePath { get; set; }
        public string Name { get; set; }
        public string NameandEmail { get; set; }
        public string TeamType { get; set; }
        public bool ISguestUserPresent { get; set; }
        public MenuItem MenuItem { get; set; }
        public BitmapImage Imagebitmap { get; set; }
        public string Conversation_ID { get; set; }
        public string HasDefaultPhoto { get; set; }
        public string gridProfileImageVisibility { get; set; }
        public string gridProfilePlaceHolderVisibility { get; set; }
        public string profileName { get; set; }
        public string borderPlaceHolderColor { get; set; }
        public string SearchonServerVisibility { get; set; }
        public string AutoSearchControl { get; set; }
        public string PogressBarSearchOnServerVisibility { get; set; }

        /// <summary>
        /// Only clears the bitmap and menu item references; the other properties, including
        /// ChatImage, keep their values.
        /// </summary>
        public void Dispose()
        {
            Imagebitmap = null;
            MenuItem = null;
        }

        public string UserMention { get; set; }
        public string HumanMention { get; set; }
        public string GridProfilePlaceHolderColor { get; set; }
        public string ProfileNameForPlaceholder { get; set; }
        public BitmapImage ChatImage { get; set; }
        public string UserPresenceImagePath { get; set; }
        public string CustomStatus { get; set; }
        public string userType { get; set; }
    }
}
