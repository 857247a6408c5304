/*
 * Shows a feed URL in an embedded CefSharp WebView, sizes the window to the loaded page, and opens
 * any later link in the system's default handler before closing. Window_Loaded builds the view,
 * subscribes to its events and registers this window as its request handler. When the browser
 * reports that it is initialized, the URL is loaded. LoadCompleted resizes the window on the
 * dispatcher and sets isLoaded. From then on, OnBeforeBrowse cancels navigation to any other URL
 * and passes that URL to BrowserNavigationDelegate, which launches only absolute http or https
 * URLs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CefSharp;
using CefSharp.Wpf;
using System.Net;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for CommentScreen.xaml
    /// </summary>
    public partial class CommentScreen : Window, IRequestHandler
    {
        private string feedURL = string.Empty;
        CefSharp.Wpf.WebView webView;
        private MainFrame mainFrame;
        /// <summary>
        /// Stays false until the first LoadCompleted has been handled. Until then, OnBeforeBrowse
        /// lets every navigation proceed, including the initial load.
        /// </summary>
        private bool isLoaded = false;
        public CommentScreen(string feedUrl, MainFrame mainFrame)
        {
            InitializeComponent();
            feedURL = feedUrl;
            this.mainFrame = mainFrame;
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.Cursor = Cursors.Wait;
			// The view is created only while LayoutRoot holds exactly one child, so a repeated
			// Loaded event does not add a second view. Inserting at index 0 keeps the existing
			// child after the view in the children order.
			if (LayoutRoot.Children.Count == 1)
			{
                CefSharp.BrowserSettings browserSettings = new CefSharp.BrowserSettings();
                browserSettings.WebSecurityDisabled = false;
                browserSettings.PageCacheDisabled = false;
                browserSettings.HistoryDisabled = true;

                webView = new CefSharp.Wpf.WebView(feedURL, browserSettings);
                // Makes OnBeforeBrowse and the other IRequestHandler members below receive this
                // view's requests.
                webView.RequestHandler = this;
                webView.LoadCompleted += webView_LoadCompleted;
                webView.PropertyChanged += webView_PropertyChanged;
                LayoutRoot.Children.Insert(0, webView); 
			}

		}

        /// <summary>
        /// Uses the raw content size with no DIP conversion and no padding, unlike
        /// webView_LoadCompleted.
        /// </summary>
        public void BrowserLoaded()
        {
            Shareingpogress.Visibility = Visibility.Hidden;
            this.Width = webView.ContentsWidth;
            this.Height = webView.ContentsHeight;
            this.Cursor = Cursors.Arrow;
        }
		/// <summary>
		/// Event delegate to event webView properety changes
		/// </summary>
		/// <param name="sender">object that has sent the event</param>
		/// <param name="e">propertychangedcallback args</param>
		private void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{

			switch (e.PropertyName)
			{
				case "IsBrowserInitialized":
					// The URL has already been passed to the constructor, so this issues a second
					// load once the underlying browser exists.
					if (webView.IsBrowserInitialized)
					{
                        Helper.WriteToLogFile("webView.Load 2 -" + feedURL, LoggingLevel.DEBUG, null, false);
						webView.Load(feedURL);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Event delegate to event webView LoadCompleted
		/// </summary>
		/// <param name="sender">object that has sent the event</param>
		/// <param name="e">loadcompletd callback args</param>
		private void webView_LoadCompleted(object sender, LoadCompletedEventArgs url)
		{
			// The size, zoom and focus changes are queued on the window's Dispatcher rather than
			// made inside the event handler.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
			    // Both dimensions go through the vertical DIP conversion. The assignment chain
			    // gives the view and the window the same size, and the window is then made 15
			    // units larger in each direction.
			    this.Height = webView.Height = Helper.GetDIPDependentVertical(webView.ContentsHeight);
			    this.Width = webView.Width = Helper.GetDIPDependentVertical(webView.ContentsWidth);
			    this.Width = this.Width + 15;
			    this.Height = this.Height + 15;
			    webView.ZoomLevel = Helper.GetZoomLevel();
			    this.Focus();
			    this.Activate();
			    Shareingpogress.Visibility = Visibility.Hidden;
			    this.Cursor = Cursors.Arrow;
			    // Set last, so redirection to the external handler begins only after the page has
			    // been sized and shown.
			    this.isLoaded = true;
			}));


		}


		#region IRequestHandler members

		bool IRequestHandler.OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType naigationvType, bool isRedirect)
		{
			// Returning true cancels the navigation. This happens only after the first load and
			// only when the URL string differs from feedURL exactly. For example, a clicked link
			// to another page is opened outside and this window closes.
			if (isLoaded && request.Url != feedURL)
			{
                             BrowserNavigationDelegate(request.Url);
                             this.Dispatcher.BeginInvoke(new Action(() =>
                             {
                                  this.Close();
                             }));
				return true;
			}
			return false;


		}
		/// <summary>
		/// Returning false lets every resource request proceed unchanged.
		/// </summary>
		bool IRequestHandler.OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse)
		{
			return false;
		}

		void IRequestHandler.OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, WebHeaderCollection headers)
		{

		}

		bool IRequestHandler.GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler)
		{
			return true;
		}
		/// <summary>
		/// Returning false supplies no credentials for any proxy or server authentication request.
		/// </summary>
		bool IRequestHandler.GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password)
		{
			return false;
		}

		/// <summary>
		/// Launches Url only when it parses as an absolute URI with an http or https scheme. Empty
		/// strings, relative paths and other schemes, such as an ftp URL, are ignored. If the
		/// launch fails, the error is logged and the window stays open.
		/// </summary>
		public void BrowserNavigationDelegate(string Url)
		{
            Uri uri;
            if (Url != string.Empty && Uri.TryCreate(Url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
                // Uses the parsed, normalized form of the URI rather than the raw string that was
                // received.
                string newUrl = uri.AbsoluteUri;
				System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo
				{
					FileName = newUrl
				};
				try
				{
					// Starting a process whose FileName is a URL leaves the choice of application
					// to the shell's handler for that scheme.
					System.Diagnostics.Process.Start(sInfo);
					Close();
				}
				catch (Exception urlEx)
				{
                    Helper.WriteToLogFile("BrowserNavigationDelegate::" + urlEx.Message, LoggingLevel.INFO, null, true);
				}
			}
		}

		#endregion
	}
}
