/*
 * Holds one person or group entry in an invite list, with its contact fields and a picture, and
 * tells bound views when the picture is replaced.
 */
namespace DorteVan.WPFWindow
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media.Imaging;

    public class Invitecolleagueslist : INotifyPropertyChanged, IDisposable
    {
        private BitmapImage _imageBitmap;
        
        public bool IsGroup { get; set; }

        public string ID { get; set; }

        public string ImageFilePath { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Email Id
        /// </summary>
        public string EmailId { get; set; }
        /// <summary>
        /// Invite To ID
        /// </summary>
        public string InviteTypeID { get; set; }
        /// <summary>
        /// Invite To Domain
        /// </summary>
        public string InviteDomainType { get; set; }

        public BitmapImage Imagebitmap
        {
            get
            {
                return this._imageBitmap;
            }

            set
            {
                this._imageBitmap = value;
                // Only this setter raises a change notification, so later edits to the plain
                // auto-properties reach bound views only on rebind.
                this.NotifyPropertyChanged("Imagebitmap");
            }
        }

        public string ImageEmailType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            // The check skips raising when nothing has subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public void Dispose()
        {
            // Drops the bitmap reference without notifying, so a bound view keeps its old picture.
            this._imageBitmap = null;
        }

    }

}
