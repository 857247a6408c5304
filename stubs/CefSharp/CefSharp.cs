// Stand-in for the CefSharp 1.x API (the Chromium renderer cannot be had here). Only the members that
// DorteVan calls; there is no browser engine behind them, so a WebView shows nothing and loads nothing.
using System;
using System.Net;

namespace CefSharp
{
    public enum LogSeverity
    {
        Disable
    }

    public class Settings
    {
        public LogSeverity LogSeverity { get; set; }
    }

    public class BrowserSettings
    {
        public bool ApplicationCacheDisabled { get; set; }
        public bool HistoryDisabled { get; set; }
        public bool PageCacheDisabled { get; set; }
        public bool WebSecurityDisabled { get; set; }
    }

    /// <summary>Process-wide start and stop of the (absent) engine.</summary>
    public static class CEF
    {
        public static bool Initialize(Settings settings)
        {
            // This always gives true with nothing started, whereas CefSharp's Initialize starts
            // the Chromium engine and reports whether that worked.
            return true;
        }

        /// <summary>
        /// This does nothing, whereas CefSharp's Shutdown stops the Chromium engine.
        /// </summary>
        public static void Shutdown()
        {
        }
    }

    public enum NavigationType
    {
        LinkClicked,
        FormSubmitted,
        BackForward,
        Reload,
        FormResubmitted,
        Other
    }

    public interface IRequest
    {
        string Url { get; set; }
        string Method { get; }
    }

    public interface IRequestResponse
    {
        IRequest Request { get; }
        void Cancel();
        void Redirect(string url);
    }

    public interface IDownloadHandler
    {
        bool ReceivedData(byte[] data);
        void Complete();
    }

    public interface IWebBrowser
    {
        string Address { get; }
        bool IsBrowserInitialized { get; }
        void Load(string url);
        void Stop();
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser browser, IRequest request, NavigationType naigationvType, bool isRedirect);
        bool OnBeforeResourceLoad(IWebBrowser browser, IRequestResponse requestResponse);
        void OnResourceResponse(IWebBrowser browser, string url, int status, string statusText, string mimeType, WebHeaderCollection headers);
        bool GetDownloadHandler(IWebBrowser browser, string mimeType, string fileName, long contentLength, ref IDownloadHandler handler);
        bool GetAuthCredentials(IWebBrowser browser, bool isProxy, string host, int port, string realm, string scheme, ref string username, ref string password);
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public LoadCompletedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }

    public delegate void LoadCompletedEventHandler(object sender, LoadCompletedEventArgs url);
}
