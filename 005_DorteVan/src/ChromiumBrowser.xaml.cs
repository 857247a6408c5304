/*
 * Shows a web page in a borderless popup window placed beside an owner rectangle, sized to the
 * page content, with an arrow image on the side facing the owner. ShowBrowser stores the link, the
 * two callbacks and the owner rectangle; on the first call it builds the CefSharp WebView, and on
 * later calls it reloads the existing one. The load-completed handler sizes the window to the
 * content, positions it with PositionEdge and fires the loaded callback. After that,
 * OnBeforeBrowse hands any navigation to another URL to the navigation callback instead of
 * following it. Closing is turned into hiding so one window instance can be shown again, and
 * losing focus closes it unless a load is under way.
 */
using CefSharp;
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorteVan.Resources;
using CefSharp.Wpf;

namespace DorteVan
{
    public partial class ChromiumBrowser : System.Windows.Window, IRequestHandler
    {
        /// <summary>
        /// Invoked once the page has been sized, positioned and shown.
        /// </summary>
        public delegate void LoadedDelegate();
        /// <summary>
        /// Receives the URL the user tried to open from the page, or an empty string when the
        /// window closes.
        /// </summary>
        public delegate void NavigationDelegate(string Url);

        /// <summary>
        /// Created on the first ShowBrowser call and kept for every later show.
        /// </summary>
        public CefSharp.Wpf.WebView webView;
        /// <summary>
        /// The link being shown; OnBeforeBrowse compares request URLs against it to tell the page's
        /// own load from a click elsewhere.
        /// </summary>
        string mlink;
        NavigationDelegate navigationDelegate;
        LoadedDelegate loadedDelegate;
        /// <summary>
        /// Owner rectangle, with -1 meaning not supplied; PositionEdge does nothing while
        /// ownerWidth is -1.
        /// </summary>
        public double ownerTop = -1;
        public double ownerLeft = -1;
        public double ownerHeight = -1;
        public double ownerWidth = -1;
        bool isInitialized = false;
        /// <summary>
        /// True only after a sized load; it switches on navigation interception in OnBeforeBrowse.
        /// </summary>
        public bool isLoaded = false;
        /// <summary>
        /// True while a load is pending, so a deactivation during that time does not close the
        /// window.
        /// </summary>
        public bool isLoadedinProcess = false;
        /// <summary>
        /// False until the first completion after creating the WebView; that completion only
        /// applies zoom, and the next one does the sizing.
        /// </summary>
        bool isNavigated;
        public ChromiumBrowser()
        {
            InitializeComponent();
            this.Topmost = true;
            // Parked far off-screen until PositionEdge moves it next to the owner.
            this.Top = -10000;
            this.Left = -10000;
            this.Deactivated += ChromiumBrowser_Deactivated;
            this.Closing += ChromiumBrowser_Closing;
        }

        public void ChromiumBrowser_Deactivated(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("ChromiumBrowser_Deactivated -" + isLoadedinProcess, LoggingLevel.LoggingLevel_3);
            
            // Clicking away while the page is still loading would otherwise hide the window and
            // stop the load.
            if (!isLoadedinProcess)
            {
                this.Close();
            }
        }

        void ChromiumBrowser_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("ChromiumBrowser_Closing -", LoggingLevel.LoggingLevel_3);

                isInitialized = false;
                isLoadedinProcess = false;
                // A closed WPF Window cannot be shown again, so the close is cancelled and the
                // window is hidden for reuse.
                e.Cancel = true;
                this.Hide();

                if (webView != null)
                {
                    webView.Stop();
                    isNavigated = false;
                }

                if (navigationDelegate != null)
                {
                    // An empty URL tells the caller the popup has gone away.
                    navigationDelegate(string.Empty);
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("chromiumbrowser- ChromiumBrowser_Closing -" + exc.Message, LoggingLevel.LoggingLevel_1, null, true);
            }
         }

        public void ShowBrowser(string mlink, LoadedDelegate loadedDelegate, NavigationDelegate navigationDelegate,double ownerTop=-1, double ownerLeft= -1, double ownerWidth= -1, double ownerHeight= -1)
        {
            try
            {
                Helper.WriteToLogFile("ShowBrowser 1 -" + mlink, LoggingLevel.LoggingLevel_3);

                // Set before any work so a deactivation during setup does not close the window.
                isLoadedinProcess = true;
                isInitialized = false;
                isLoaded = false;
                isNavigated = false;

                this.ownerHeight = ownerHeight;
                // Only left and top pass through the DIP helper; width and height are stored as
                // given, as in ResetCoOrdinates.
                this.ownerLeft = Helper.GetDIPDependentVertical(ownerLeft);
                this.ownerTop = Helper.GetDIPDependentVertical(ownerTop);
                this.ownerWidth = ownerWidth;

                this.mlink = mlink;
                this.loadedDelegate = loadedDelegate;
                this.navigationDelegate = navigationDelegate;


                // An empty LayoutRoot means no WebView exists yet, so one is built and added;
                // otherwise the existing one is reused.
                if (this.LayoutRoot.Children.Count == 0)
                {
                    var browserSettings = new CefSharp.BrowserSettings()
                    {
                        ApplicationCacheDisabled = true,
                        WebSecurityDisabled = false,
                        PageCacheDisabled = true,
                        HistoryDisabled = true,
                    };

                    webView = new CefSharp.Wpf.WebView(mlink, browserSettings);
                    webView.RequestHandler = this;
                    // Setting Topmost to true and then false brings the window to the front
                    // without leaving it always on top.
                    webView.MouseEnter += (s, e) =>
                    {
                        this.Activate();
                        this.Topmost = true;
                        this.Topmost = false;
                        Focus();
                    };
                    webView.Loaded += webView_Loaded;
                    webView.LoadCompleted += webView_LoadCompleted;
                    webView.PropertyChanged += webView_PropertyChanged;
                    LayoutRoot.Children.Add(webView);
                }
                else
                {
                    // If the reused view is not initialized yet, nothing loads here. The
                    // IsBrowserInitialized handler loads the updated mlink later.
                    if (webView.IsInitialized)
                    {
                        Helper.WriteToLogFile("webView.Load 3 -" + mlink, LoggingLevel.LoggingLevel_3);
                        // Set before Load so that the single completion which follows does the
                        // sizing.
                        isNavigated = true;
                        webView.Load(mlink);
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("chromiumbrowser- ShowBrowser -" + exc.Message, LoggingLevel.LoggingLevel_1, null, true);
            }
            
        }
        void webView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        void webView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsBrowserInitialized":
                    if (webView.IsBrowserInitialized)
                    {
                        this.isLoadedinProcess = true;
                        Helper.WriteToLogFile("webView.Load 1 -" + mlink, LoggingLevel.LoggingLevel_3);
                        // Reads mlink at the time of the event, so it loads the most recent link
                        // given to ShowBrowser.
                        webView.Load(mlink);
                    }
                    break;
            }
        }

        void webView_LoadCompleted(object sender, LoadCompletedEventArgs url)
        {
            Helper.WriteToLogFile("webView_LoadCompleted -", LoggingLevel.LoggingLevel_3);

            // After a fresh WebView, the first completion takes the else branch and only sets
            // zoom. A reload started from ShowBrowser arrives with isNavigated already true.
            if (isNavigated)
            {
                // Dispatcher.Invoke runs the sizing on the window's UI thread, which WPF
                // properties require. Because it is synchronous, isLoadedinProcess is cleared only
                // after it finishes.
                Dispatcher.Invoke(new Action(() =>
                {
                    this.Height = LayoutRoot.Height = webView.Height = Helper.GetDIPDependentVertical(webView.ContentsHeight);
                    this.Width = LayoutRoot.Width = webView.Width = Helper.GetDIPDependentVertical(webView.ContentsWidth);
                    // Example: content 400 wide gives a window 415 wide.
                    this.Width += 15;
                    // Must follow the sizing, because PositionEdge uses this.Width and
                    // this.Height.
                    PositionEdge();

                    if (loadedDelegate != null)
                    {
                        loadedDelegate();
                    }

                    isLoaded = true;
                    Helper.WriteToLogFile("webView_LoadCompleted UpdateLayout-", LoggingLevel.LoggingLevel_3);

                    webView.UpdateLayout();
                    UpdateLayout();
                    this.Activate();
                    this.Topmost = true;
                    this.Topmost = false;
                    Focus();
                }));
            }
            else
            {
                isNavigated = true;
                webView.ZoomLevel = Helper.GetZoomLevel();
            }
            // Reached on both branches, which ends the deactivation guard.
            this.isLoadedinProcess = false;
        }
     

        /// <summary>
        /// Repositions an already loaded popup for a new owner rectangle without reloading the
        /// page.
        /// </summary>
        public void ResetCoOrdinates(double ownerTop = -1, double ownerLeft = -1, double ownerWidth = -1, double ownerHeight = -1)
        {
            Helper.WriteToLogFile("ResetCoOrdinates UpdateLayout-", LoggingLevel.LoggingLevel_3);

            this.ownerHeight = ownerHeight;
            this.ownerLeft = Helper.GetDIPDependentVertical(ownerLeft);
            this.ownerTop = Helper.GetDIPDependentVertical(ownerTop);
            this.ownerWidth = ownerWidth;
            PositionEdge();
            UpdateLayout();
        }
        
        /// <summary>
        /// Collapses the window to zero size, parks it off-screen, hides both arrows and stops the
        /// page, while keeping the WebView for reuse.
        /// </summary>
        public void Reset()
        {
            if(webView != null)
            {
                Helper.WriteToLogFile("ChromiumBrowser Reset -", LoggingLevel.LoggingLevel_3);

                this.Height = LayoutRoot.Height = webView.Height = 0;
                this.Width = LayoutRoot.Width = webView.Width = 0;
                Top = -10000;
                Left = -10000;
                isLoadedinProcess = false;
                ArrowImage.Visibility = ArrowImageLeft.Visibility = System.Windows.Visibility.Hidden;
                webView.Stop();
            }
        }

        /// <summary>
        /// Picks the side by comparing the owner's centre with half of the work area. Example: with
        /// the work area right edge at 1920, an owner with left 1500 and width 100 has its centre
        /// at 1550, which is more than 960. The popup then goes to the owner's left at 1500 − Width
        /// + 3. Otherwise it starts 5 pixels inside the owner's right edge.
        /// </summary>
        private void PositionEdge()
        {
            if(ownerWidth != -1)
            {
                Helper.WriteToLogFile("ChromiumBrowser PositionEdge -", LoggingLevel.LoggingLevel_3);

                double halfScreenWidth = SystemParameters.WorkArea.Right / 2;
                double halfScreenHeight = SystemParameters.WorkArea.Bottom / 2;
                bool isUp = false, isRight = false;
                if ((ownerLeft + ownerWidth / 2) > halfScreenWidth)
                {
                    isRight = true;
                    ArrowImageLeft.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    ArrowImage.Visibility = System.Windows.Visibility.Hidden;
                }

                // An owner in the lower half makes the popup's bottom line up with the owner's
                // bottom, with the arrows anchored at the bottom.
                if (ownerTop > halfScreenHeight)
                {
                    isUp = true;
                    ArrowImage.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    ArrowImageLeft.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                }
                else
                {
                    ArrowImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    ArrowImageLeft.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                }

                double top = ownerTop;
                if (isUp)
                {
                    top = ownerTop - this.Height + ownerHeight;
                }

                double left = ownerLeft + ownerWidth;
                if (isRight)
                {
                    left = ownerLeft - this.Width + 3;
                }
                else
                {
                    left = left - 5;
                }

                this.Left = left;
                this.Top = top;

                // Pulls the window up so it stays inside the work area. Example: Top 700 and
                // Height 500 with the bottom at 1040 give Top 540.
                if (Top + this.Height > SystemParameters.WorkArea.Bottom)
                {
                    Top = Top - (Top + this.Height - SystemParameters.WorkArea.Bottom);
                }
            }
        }


        /// <summary>
        /// Before the first sized load, and for mlink itself, the result is false and browsing
        /// proceeds. Afterwards, other URLs go to the callback, and the true result cancels the
        /// browse in the popup.
        /// </summary>
        bool IRequestHandler.OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType naigationvType, bool isRedirect)
        {
            if (isLoaded && request.Url != mlink)
            {
                if (navigationDelegate != null)
                {
                    Helper.WriteToLogFile("ChromiumBrowser OnBeforeBrowse -", LoggingLevel.LoggingLevel_3);

                    navigationDelegate(request.Url);
                }
                return true;
            }
            else
            {
                return false;
            }

        }

        bool IRequestHandler.OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse)
        {
            return false;
        }

        void IRequestHandler.OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, System.Net.WebHeaderCollection headers)
        {

        }

        bool IRequestHandler.GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler)
        {
            return true;
        }

        /// <summary>
        /// Returns false without filling in username or password.
        /// </summary>
        bool IRequestHandler.GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password)
        {
            return false;
        }

        /// <summary>
        /// Goes through Closing, so the window hides and the navigation callback gets an empty
        /// string.
        /// </summary>
        private void CloseImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Helper.WriteToLogFile("ChromiumBrowser CloseImage_MouseLeftButtonUp -", LoggingLevel.LoggingLevel_3);

            this.Close();
        }
    }
}
