using System;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// One picture for ImageThumbnail to fetch: whose picture, from where, the Image it goes into,
    /// the control or profile window that shows it, and what went wrong fetching it.
    /// </summary>
    public class ImageThumbnailList
    {
        public Image ImageControl { get; set; }
        public string ImageFilePath { get; set; }
        public string SenderUserId { get; set; }
        public string SenderUserProfileImageURL { get; set; }
        public Exception imageException { get; set; }
        public ProfileWindow profile { get; set; }
        public object userControl { get; set; }
    }
}
