/*
 * Holds the data for one team or follower entry in the chat screen. Plain get/set properties carry
 * identifiers, display text, visibility and color strings, an image and a menu item. Disposal only
 * clears the image and menu item references.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DorteVan
{
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        public class TeamOrFollowersList : IDisposable
        {
            public string borderPlaceHolderColor { get; set; }
            public string Conversation_ID { get; set;} 
            public string gridProfileImageVisibility { get; set; }
            public string gridProfilePlaceHolderVisibility { get; set; }
            public string hasDefaultPhoto { get; set; }
            public string ID { get; set;}
            public System.Windows.Media.Imaging.BitmapImage Imagebitmap { get; set;}
            public string ImageFilePath { get; set; }
            public bool ISguestUserPresent { get; set; }
            public System.Windows.Controls.MenuItem MenuItem {get; set; }
            public string Name { get; set; } 
            public string NameandEmail { get; set; } 
            public string profileName { get; set; } 
            public string TeamType { get; set; } 

            #region IDisposable Support
            /// <summary>
            /// Only drops the two object references and leaves every string property as it is.
            /// Calling it again repeats the same null assignments with no further effect.
            /// </summary>
            public void Dispose()
            {
                Imagebitmap = null;
                MenuItem = null;
            }
            #endregion

            /// <summary>
            /// Runs Dispose when the garbage collector finalizes the object, which repeats the same
            /// two null assignments.
            /// </summary>
            ~TeamOrFollowersList()
            {
                Dispose();
            }
        }
    }
}
