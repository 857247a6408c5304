// Stand-in for CefSharp.Wpf.WebView (CefSharp 1.x). A plain control with no renderer: it keeps the address
// it is given and shows nothing; the browser never becomes initialised, so LoadCompleted is never raised.
using System.ComponentModel;
using System.Windows.Controls;

namespace CefSharp.Wpf
{
    public class WebView : ContentControl, IWebBrowser, INotifyPropertyChanged
    {
        public WebView()
        {
        }

        public WebView(string address, BrowserSettings settings)
        {
            Address = address;
            BrowserSettings = settings;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event LoadCompletedEventHandler LoadCompleted;

        public string Address { get; private set; }
        public BrowserSettings BrowserSettings { get; private set; }
        public IRequestHandler RequestHandler { get; set; }
        public bool IsBrowserInitialized { get { return false; } }
        public int ContentsWidth { get { return 0; } }
        public int ContentsHeight { get { return 0; } }
        public double ZoomLevel { get; set; }

        public void Load(string url)
        {
            Address = url;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Address"));
            }
        }

        public void Stop()
        {
        }
    }
}
