/*
 * Wraps HttpWebRequest to send synchronous HTTP calls to one request URL and hand back response
 * text, a raw response stream, or the result of a multipart file upload. The process-wide
 * Constants.COOKIE is the shared session state. Each text request attaches it through SetCookie,
 * and when it is still empty ReadCookie fills it from the Set-Cookie header of a login or relogin
 * response. Later stream and upload calls then send it with their requests. The two login
 * endpoints also get a user_link_id cookie. Errors are copied into the out or ref response text
 * and, where set, into mobjConnector.errorMessage and requestData.strResponse before being
 * rethrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using SeldaTra;
namespace DorteVan
{
    /// <summary>
    /// One instance is bound to a server URL, used as the cookie domain, and a request URL, which
    /// every call targets. Set requestData before calling GetResponseQueue or expecting a session
    /// cookie, because ReadCookie only looks for one when requestData marks a login transaction.
    /// </summary>
    public class SoldaFen
    {
        //define the http methods to be supported for request on the server
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        /// <summary>
        /// Header name ReadCookie reads the session token from on login responses.
        /// </summary>
        private const string COOKIE_HEADER = "Set-Cookie";
        /// <summary>
        /// Receives the status description after a successful text request, or the exception
        /// message after a failed one, so the connector can show the last outcome.
        /// </summary>
        public FenroDorJsonConnector mobjConnector;
        //url to create the HttpWebRequest
        private string mstrServerURL;
        /// <summary>
        /// Endpoint every request method targets; the login checks in GetResponse and
        /// GetResponseQueue test how this string ends.
        /// </summary>
        private string mstrRequestURL;
        private static string lstrWindowsSetting = "WindowsSetting";
        private static string lstrManualSetting = "ManualSetting";

        /// <summary>
        /// Win32 reachability check from wininet, called in HttpUploadFile after a failure to
        /// decide whether to surface the failure as a generic network error.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(
              string url, int flag, int ReservedValue);


        /// <summary>
        /// Carries the transaction type that ReadCookie checks and the strResponse slot that
        /// GetResponseQueue fills with the body or error text.
        /// </summary>
        public RequestData requestData { get; set; }
        
        //Consume mango resource using defined request objects        
        public SoldaFen(string pstrServerURL, string pstrRequestURL, FenroDorJsonConnector mobjConnector)
        {
            // Both URLs are stored as given; nothing is validated until a request is built or
            // SetCookie builds a Uri from ServerURL.
            ServerURL = pstrServerURL;
            RequestURL = pstrRequestURL;
            this.mobjConnector = mobjConnector;
        }

        //define the various properties for the classes

        public string ServerURL
        {
            get { return mstrServerURL; }
            set { mstrServerURL = value; }
        }

        public string RequestURL
        {
            get { return mstrRequestURL; }
            set { mstrRequestURL = value; }
        }

        static System.Net.Security.RemoteCertificateValidationCallback yc;
        /// <summary>
        /// Adds a handler to the static ServicePointManager callback, so it affects every HTTPS
        /// request made in the process, not only this instance's.
        /// </summary>
        private static void SetCertificateValidationCallback()
        {
            ServicePointManager.ServerCertificateValidationCallback += delegate(
            Object sender1,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
            {
                // accept only certificates that pass the standard validation
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };
        }

        
        //use at various places where simple html responses are fetched e.g. popup
        public void GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse,out bool isError)
        {
            // Both outs are set first so the caller gets an empty body and isError false unless
            // the request below fails.
            pstrResponse = string.Empty;
            isError = false;
            try
            {
                // Uses the stored request URL with the caller's method; pstrRequestText is not
                // written, so only a bodiless call is made.
                HttpWebRequest objRequest = (HttpWebRequest)HttpWebRequest.Create(mstrRequestURL);
                objRequest.Proxy = Helper.CreateProxyFromSettings();
                objRequest.Method = pstrRequestMethod;
                // HttpWebRequest raises WebException for error statuses such as 404 or 500, so
                // those cases land in the catch and set isError rather than returning a body.
                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();
                if (objResponse != null)
                {
                    StreamReader reader = new StreamReader(objResponse.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
                
            }
            catch
            {
                // Any failure, from URL parsing to reading the body, is reported only through this
                // flag; pstrResponse stays empty.
                isError = true;
            }
        }
               
        //use at request headers object and populate the respective web method oject and corresponsing response
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            // Holds the body returned on success; on failure the text goes to pstrResponse instead
            // and the exception is rethrown.
            string strResponse = string.Empty;
            HttpWebRequest objRequest = (HttpWebRequest)HttpWebRequest.Create(RequestURL);
            objRequest.KeepAlive = true;
            // Timeout is in milliseconds, so a call that has not started responding within 50
            // seconds fails with a WebException.
            objRequest.Timeout = 50000;
            objRequest.Method = pstrRequestMethod;
            // In the content type choice that follows, "…/api/items.json" with the default type is
            // sent as application/json, while "…/api/feed.xml" or any non-API URL keeps the
            // caller's type. An empty type is kept as empty.
            objRequest.Proxy = Helper.CreateProxyFromSettings();
            //Condition to set the mime type to json if json required.
            if (pstrContentType != string.Empty && RequestURL.Contains("/api/") && !RequestURL.Contains(".xml"))
                objRequest.ContentType = "application/json";
            else
                objRequest.ContentType = pstrContentType;
           
            Stream stre, responseStream;
            bool isLoginPost = false;
            // Starts from the shared session cookie string, which may still be empty before the
            // first login.
            string strCookie = Constants.COOKIE;
            // For both login endpoints the machine id is appended. An empty cookie becomes
            // "user_link_id=<id>", and "a=1" becomes "a=1;user_link_id=<id>", which SetCookie
            // later splits on ';'.
            if (RequestURL.EndsWith("/api/login.json") || RequestURL.EndsWith("/api/post_login.json"))
            {
                if (strCookie == string.Empty)
                    strCookie = "user_link_id=" + Constants.SYNC_COMPUTER_UNIQUE_ID;
                else
                    strCookie = strCookie + ";user_link_id=" + Constants.SYNC_COMPUTER_UNIQUE_ID;
                
                isLoginPost = true;
            }
            // With no session and a non-login URL, no CookieContainer is attached at all.
            if (strCookie != string.Empty)
                SetCookie(objRequest, strCookie);


            if (isLoginPost)
            {
                strCookie = string.Empty;
            }

            // Requests are sent as HTTP/1.0.
            objRequest.ProtocolVersion = HttpVersion.Version10;
            //This call is not asynchronous. It is being used/called synchronously using Http WebRequest object.
            //Since this is a synchronous call, it will hold the thread till the time response comes in.            
            SetCertificateValidationCallback();
            // The server may then compress the body; only a gzip Content-Encoding goes through
            // DecompressStream below, and any other encoding is read as plain text.
            objRequest.Headers.Add("Accept-Encoding", "gzip,deflate");

            // UTF-8 is used both for the bytes written and for the declared length, so multi-byte
            // characters count correctly. For example, "é" is 2 bytes, not 1.
            byte[] strRequest = System.Text.Encoding.UTF8.GetBytes(pstrRequestText);
            if(pstrRequestMethod== POST_METHOD)
                objRequest.ContentLength = (long)System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);

            // Every method except GET gets a body, but only POST gets an explicit ContentLength
            // above.
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    stre = objRequest.GetRequestStream();
                    stre.Write(strRequest, 0, strRequest.Length);
                    stre.Close();
                    stre.Dispose();
                }
                catch (System.Net.WebException objExcep)
                {
                    // A WebException's error body, or the exception text when there is none, is
                    // put in pstrResponse before rethrowing, so the caller can read the server's
                    // message.
                    if (objExcep.Response != null)
                    {
                        using (StreamReader reader = new StreamReader(objExcep.Response.GetResponseStream()))
                        {
                            pstrResponse = reader.ReadToEnd();
                        }
                    }
                    else
                        pstrResponse = objExcep.ToString();
                    
                    throw;
                }
                catch (Exception objException)
                {
                }
            }
            try
            {
                // With redirects not followed, a 301 or 302 from the login endpoint reaches the
                // code below instead of being chased automatically.
                objRequest.AllowAutoRedirect = false;
                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();
                if (objRequest != null && objRequest.HaveResponse && objResponse != null)
                {
                    bool isRedirect = false;
                    // Only the plain login endpoint is checked for a redirect; post_login.json
                    // responses are always read as a body.
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        if(objResponse.StatusCode == HttpStatusCode.Found ||  objResponse.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            WebHeaderCollection LoginRedirectHeaderCollection = objResponse.Headers;
                            string strLoginRedirectURL = "";
                                strLoginRedirectURL = LoginRedirectHeaderCollection["Location"];
                                strLoginRedirectURL = strLoginRedirectURL.Trim();
                                // The result is "Redirect‡" followed by the trimmed Location
                                // header, a marker callers can test for. The body is not read in
                                // this case.
                                strResponse = "Redirect‡" + strLoginRedirectURL;
                            isRedirect = true;
                        }
                    }

                    if (!isRedirect)
                    {
                        // Only the first captured session is kept. Later responses cannot replace
                        // a non-empty Constants.COOKIE, and ReadCookie returns empty unless
                        // requestData marks a login or relogin.
                        if (Constants.COOKIE == string.Empty)
                            Constants.COOKIE = ReadCookie(objResponse);


                        if (objResponse.ContentEncoding == "gzip")
                        {
                            responseStream = objResponse.GetResponseStream();
                            strResponse = DecompressStream(responseStream);
                            responseStream.Close();
                            responseStream.Dispose();
                        }
                        else
                        {
                            using (System.IO.StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
                            {
                                strResponse = objReader.ReadToEnd();
                            }
                        }
                    }
                    // An empty or whitespace body is replaced by the status text, for example
                    // "OK", so callers never get an empty string from a successful call.
                    if (strResponse.Trim() == string.Empty)
                        strResponse = objResponse.StatusDescription;
                }
                // The connector's message is overwritten with the status description even on
                // success, so it always reflects the latest call.
                if (mobjConnector != null)
                {
                    mobjConnector.errorMessage = objResponse.StatusDescription;
                }
                if (objResponse != null)
                {
                    objResponse.Close();
                    objResponse.Dispose();
                }
            }
            catch (System.Net.WebException objExcep)
            {
                // Mirrors the request-write handler: the server's error body, or the exception
                // text, goes to pstrResponse, and the connector gets the exception message before
                // the rethrow.
                if (objExcep.Response != null)
                {
                    using (System.IO.StreamReader objReader = new StreamReader(objExcep.Response.GetResponseStream()))
                    {
                        pstrResponse = objReader.ReadToEnd();
                    }
                }
                else
                    pstrResponse = objExcep.ToString();

                if (mobjConnector != null)
                {
                    mobjConnector.errorMessage = objExcep.Message;
                }
                throw;
            }
            // On success the out text is cleared and the body is delivered only through the return
            // value.
            pstrResponse = string.Empty;
            return strResponse;
        }
        /// <summary>
        /// Same request sequence as GetResponse, with login progress written to the log and every
        /// outcome copied into requestData.strResponse. Here pstrResponse is passed by value, so
        /// the caller reads results from requestData rather than from that argument.
        /// </summary>
        public string GetResponseQueue(string pstrRequestMethod, string pstrRequestText, string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            string strResponse = string.Empty;
            HttpWebRequest objRequest = (HttpWebRequest)HttpWebRequest.Create(RequestURL);
            objRequest.KeepAlive = true;
            objRequest.Timeout = 50000;
            objRequest.Method = pstrRequestMethod;
            objRequest.Proxy = Helper.CreateProxyFromSettings();
            //Condition to set the mime type to json if json required.
            if (pstrContentType != string.Empty && RequestURL.Contains("/api/") && !RequestURL.Contains(".xml"))
                objRequest.ContentType = "application/json";
            else
                objRequest.ContentType = pstrContentType;
           
            Stream stre, responseStream;
            bool isLoginPost = false;
            string strCookie = Constants.COOKIE;
            if (RequestURL.EndsWith("/api/login.json") || RequestURL.EndsWith("/api/post_login.json"))
            {
                if (strCookie == string.Empty)
                    strCookie = "user_link_id=" + Constants.SYNC_COMPUTER_UNIQUE_ID;
                else
                    strCookie = strCookie + ";user_link_id=" + Constants.SYNC_COMPUTER_UNIQUE_ID;

                // Marks the start of a login exchange in the log; matching end or exception
                // entries are written further down for login.json.
                Helper.WriteToLogFile("SoldaFen - Login---start");
                
                isLoginPost = true;
            }
            if (strCookie != string.Empty)
                SetCookie(objRequest, strCookie);
            if (isLoginPost)
            {
                strCookie = string.Empty;
            }
            objRequest.ProtocolVersion = HttpVersion.Version10;
            //This call is not asynchronous. It is being used/called synchronously using Http WebRequest object.
            //Since this is a synchronous call, it will hold the thread till the time response comes in.
            
            SetCertificateValidationCallback();
            objRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            // ContentLength is set before the body bytes are produced; both come from the same
            // UTF-8 encoding, so they agree.
            if (pstrRequestMethod == POST_METHOD)
                objRequest.ContentLength = (long)System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);
            byte[] strRequest = System.Text.Encoding.UTF8.GetBytes(pstrRequestText);
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    stre = objRequest.GetRequestStream();
                    stre.Write(strRequest, 0, strRequest.Length);
                    stre.Close();
                    stre.Dispose();
                }
                catch (System.Net.WebException objExcep)
                {
                    if (objExcep.Response != null)
                    {
                        using (System.IO.StreamReader reader = new StreamReader(objExcep.Response.GetResponseStream()))
                        {
                            pstrResponse = reader.ReadToEnd();
                            // The error text is copied into requestData as soon as it is read,
                            // before the rethrow, so a caller catching the exception can still
                            // inspect it.
                            if(requestData != null) requestData.strResponse=pstrResponse;
                        }
                    }
                    else
                    {
                        pstrResponse = objExcep.ToString();
                        if (requestData != null) requestData.strResponse = pstrResponse;
                    }
                    
                    throw;
                }
                catch (Exception objException)
                {
                }
            }
            try
            {
                objRequest.AllowAutoRedirect = false;
                HttpWebResponse objResponse = (HttpWebResponse)objRequest.GetResponse();
                if (objRequest != null && objRequest.HaveResponse && objResponse != null)
                {
                    bool isRedirect = false;
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        if (objResponse.StatusCode == HttpStatusCode.Found || objResponse.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            WebHeaderCollection LoginRedirectHeaderCollection = objResponse.Headers;
                            string strLoginRedirectURL = "";
                            strLoginRedirectURL = LoginRedirectHeaderCollection["Location"];
                            strLoginRedirectURL = strLoginRedirectURL.Trim();
                            // The redirect marker goes into pstrResponse and, through the
                            // assignment at the end of this block, into requestData.
                            pstrResponse = "Redirect‡" + strLoginRedirectURL;
                            isRedirect = true;
                        }
                    }

                    if (!isRedirect)
                    {
                        if (Constants.COOKIE == string.Empty)
                        {
                            Constants.COOKIE = ReadCookie(objResponse);
                            if (RequestURL.EndsWith("/api/login.json"))
                            {
                                // Logs only whether a session was obtained, never the cookie value
                                // itself.
                                Helper.WriteToLogFile("SoldaFen - Login---Session::" + (Constants.COOKIE != string.Empty ? "received" : "none"));
                            }
                        }


                        if (objResponse.ContentEncoding == "gzip")
                        {
                            responseStream = objResponse.GetResponseStream();
                            pstrResponse = DecompressStream(responseStream);
                            responseStream.Close();
                            responseStream.Dispose();
                            // requestData is updated on each path that produces a body, and again
                            // after the empty-body fallback below.
                            if (requestData != null) requestData.strResponse = pstrResponse;
                            if (RequestURL.EndsWith("/api/login.json"))
                            {
                                Helper.WriteToLogFile("SoldaFen - Login---End");
                            }
                        }
                        else
                        {
                            using (System.IO.StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
                            {
                                pstrResponse = objReader.ReadToEnd();
                                if (requestData != null) requestData.strResponse = pstrResponse;
                            }
                        }
                    }
                    // An empty body becomes the status description, and that final value is what
                    // requestData ends up holding.
                    if (pstrResponse.Trim() == string.Empty)
                        pstrResponse = objResponse.StatusDescription;
                    if (requestData != null) requestData.strResponse = pstrResponse;
                }
                if (mobjConnector != null)
                {
                    mobjConnector.errorMessage = objResponse.StatusDescription;
                }
                if (objResponse != null)
                {
                    objResponse.Close();
                    objResponse.Dispose();
                }
            }
            catch (System.Net.WebException objExcep)
            {
                // Failures at response time store the error body or exception text in requestData,
                // then write separate login log entries for the with-body and without-body cases.
                if (objExcep.Response != null)
                {
                    using (System.IO.StreamReader objReader = new StreamReader(objExcep.Response.GetResponseStream()))
                    {
                        pstrResponse = objReader.ReadToEnd();
                        if (requestData != null) requestData.strResponse = pstrResponse;
                    }
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        Helper.WriteToLogFile("SoldaFen - Login---End--1---Exception ::" + pstrResponse);
                    }
                }
                else
                {
                    pstrResponse = objExcep.ToString();
                    if (requestData != null) requestData.strResponse = pstrResponse;
                    if (RequestURL.EndsWith("/api/login.json"))
                    {
                        Helper.WriteToLogFile("SoldaFen - Login---End--2---Exception ::" + pstrResponse);
                    }
                }
                if (mobjConnector != null)
                {
                    mobjConnector.errorMessage = objExcep.Message;
                }
                // The third log entry records the connector's message, which was just set to the
                // exception message, or that message directly when no connector exists.
                if (RequestURL.EndsWith("/api/login.json"))
                {
                    // Without a connector, the exception message is logged instead.
                    Helper.WriteToLogFile("SoldaFen - Login---End--3---Exception ::" + (mobjConnector != null ? mobjConnector.errorMessage : objExcep.Message));
                }
                throw;
            }
            pstrResponse = string.Empty;
            return strResponse;
        }
        //Read the compressed popup response stream.
        private string DecompressStream(System.IO.Stream pobjResponseStream)
        {
            // Stays empty if decompression fails, so callers receive "" rather than an exception.
            string strResponse = string.Empty;
            try
            {
                // Wraps the response stream; disposing the GZipStream at the end of the using
                // block also closes the underlying response stream.
                using (GZipStream objStream = new GZipStream(pobjResponseStream, CompressionMode.Decompress))
                {
                    // The stream is read in 4096-byte chunks into memory until Read returns 0. A
                    // 10,000-byte payload takes three reads (4096, 4096, 1808) and one final read
                    // of 0.
                    byte[] strBuffer = new byte[4096];

                    using (MemoryStream objInMemoryStream = new MemoryStream())
                    {
                        int intSize = 0;
                        do
                        {
                            intSize = objStream.Read(strBuffer, 0, 4096);
                            if (intSize > 0)
                            {
                                objInMemoryStream.Write(strBuffer, 0, intSize);
                            }
                        }
                        while (intSize > 0);
                        // The whole decompressed buffer is decoded as UTF-8 at once, so a
                        // multi-byte character split across chunk edges is still decoded
                        // correctly.
                        strResponse = System.Text.Encoding.UTF8.GetString(objInMemoryStream.ToArray());
                    }
                }
            }
            catch (Exception objException)
            {
                // Corrupt or non-gzip data is logged at error level and the partial result is
                // discarded.
                Helper.WriteToLogFile("DecompressStream::" + objException.Message, LoggingLevel.LOG_ERROR,null, true);
            }
            finally
            {
                // Closes the caller's stream on every path; the callers' own Close and Dispose
                // calls afterwards are harmless repeats.
                pobjResponseStream.Close();
            }
            return strResponse;
        }
        //use while making a request for webservices
        public System.IO.Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            // Convenience overload that calls the full version and discards the file version
            // number it reports.
            int pintCurrentVersion;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength);
        }
        public System.IO.Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngtContentLength)
        {
            // The out values follow one scheme throughout: status 0 for 200, 1 for another
            // answered status, and -1 for a failure or no response, with the content length
            // reported as 0 on failure.
            string strResponse = string.Empty;
            HttpWebRequest objRequest = null;
            System.IO.StreamWriter streamWriter = null;
            objRequest = (HttpWebRequest)HttpWebRequest.Create(RequestURL);
            objRequest.Method = pstrRequestMethod;
            if (pstrRequestMethod != GET_METHOD)
                objRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(pstrRequestText);
            HttpWebResponse objResponse = null;
            DateTime StartTime = new DateTime(), EndTime = new DateTime();
            objRequest.Proxy = Helper.CreateProxyFromSettings();
            // Timeout is effectively unlimited (int.MaxValue milliseconds, about 24.8 days), so
            // large downloads are not cut off by a timer.
            objRequest.Timeout = int.MaxValue;      
            //Adding a cookie to the request is used for validation of the mango session
            if (Constants.COOKIE != string.Empty)
                SetCookie(objRequest, Constants.COOKIE);
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    // The text is buffered in the writer until the finally block flushes and
                    // closes it, which is when the declared number of bytes is actually sent.
                    streamWriter = new System.IO.StreamWriter(objRequest.GetRequestStream());
                    if (streamWriter != null)
                    {
                        streamWriter.Write(pstrRequestText);
                    }
                }
                catch (System.Net.WebException objExcep)
                {
                    // On a write failure, every out is set to its failure value and the server's
                    // error text is captured before the exception propagates.
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    if (objExcep.Response != null)
                    {
                        StreamReader objStream = new StreamReader(objExcep.Response.GetResponseStream());
                        pstrResponse = objStream.ReadToEnd();
                    }
                    else
                        pstrResponse = objExcep.ToString();
                    plngtContentLength = 0;
                    throw;
                }
                catch (Exception objException)
                {
                    plngtContentLength = 0;
                }
                finally
                {
                    if (streamWriter != null)
                    {
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }
            }
            try
            {
                if (objRequest != null)
                {
                    // The wall-clock time spent waiting for the response is logged with each call.
                    StartTime = DateTime.Now;
                    objResponse = (HttpWebResponse)objRequest.GetResponse();
                    EndTime = DateTime.Now;
                    Helper.WriteToLogFile("Time Difference := " + Convert.ToString(EndTime - StartTime));
                    if (objRequest.HaveResponse && objResponse != null)
                    {
                        if (objResponse.StatusCode == HttpStatusCode.OK)
                        {
                            pintStatus = 0;
                            pintCurrentVersion = -1;// Logic to set the current version
                            string[] lstrResponseParams = objResponse.ResponseUri.ToString().Trim().Split('?', '&');
                            for (int intIndex = 0; intIndex < lstrResponseParams.Length; intIndex++)
                            {
                                if (lstrResponseParams[intIndex].ToString().Contains("file_version_no="))
                                {
                                    // A parameter value that is not numeric makes Convert.ToInt32
                                    // throw, which falls into the general catch below and returns
                                    // null with status -1.
                                    pintCurrentVersion = Convert.ToInt32(lstrResponseParams[intIndex].ToString().Replace("file_version_no=", ""));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A status other than 200 that did not raise an exception still
                            // returns the stream, but with status 1 and version 0.
                            pintStatus = 1;
                            pintCurrentVersion = 0;
                        }
                        // ContentLength is -1 when the server sends no Content-Length header, so
                        // callers should not treat this as an exact size.
                        plngtContentLength = objResponse.ContentLength;
                        pstrResponse = string.Empty;
                        // The stream is returned open, and the response is not closed here; the
                        // caller owns it and must close it to release the connection.
                        return objResponse.GetResponseStream();
                    }
                }
            }
            catch (System.Net.WebException objExcep)
            {
                // HTTP and network failures are rethrown after the outs are set, unlike other
                // exceptions, which return null below.
                pintStatus = -1;
                pintCurrentVersion = -1;
                if (objExcep.Response != null)
                {
                    StreamReader objStream1 = new StreamReader(objExcep.Response.GetResponseStream());
                    pstrResponse = objStream1.ReadToEnd();
                }
                else
                    pstrResponse = objExcep.ToString();
                plngtContentLength = 0;
                throw;
            }
            catch (Exception objException)
            {
                pintStatus = -1;
                pintCurrentVersion = -1;
                pstrResponse = objException.Message;
                plngtContentLength = 0;
                return null;
            }
            // Reached only when no response object came back, and reported as a failure with a
            // null stream.
            pintCurrentVersion = -1;
            pintStatus = -1;
            plngtContentLength = 0;
            return null;
        }
        
        //To add an HTTP cookie to the Http request.
        private void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
         
            // A fresh container is built on every call, so the request carries only the cookies in
            // pstrCookie.
            try
            {
                CookieContainer objCookieContainer = new CookieContainer();
                if (pstrCookie.Contains(";"))
                {
                    // Each ';'-separated pair is split at its first '='. For example,
                    // "sid=ab=c;user_link_id=9" gives the cookie sid with value "ab=c" and the
                    // cookie user_link_id with value "9".
                    string[] lstrParams = pstrCookie.Split(';');
                    for (int intLoopCnt = 0; intLoopCnt <= lstrParams.Length - 1; intLoopCnt++)
                    {
                        string strCookie = lstrParams[intLoopCnt];
                        // Cookies are scoped to ServerURL, not RequestURL, so they are sent only
                        // when the request URL matches that host and path.
                        objCookieContainer.Add(new Uri(ServerURL), new System.Net.Cookie(strCookie.Substring(0, strCookie.IndexOf("=")), strCookie.Substring(strCookie.IndexOf("=") + 1)));
                    }
                }
                else
                {
                    objCookieContainer.Add(new Uri(ServerURL), new System.Net.Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")), pstrCookie.Substring(pstrCookie.IndexOf("=") + 1)));
                }

                // If any pair lacks '=', Substring throws before this line, and the request is
                // sent without cookies because the exception is swallowed.
                pobjRequest.CookieContainer = objCookieContainer;
            }
            catch(Exception objException)
            {

            }
        }
        //to render the response back as handled by the connector return the respective inputstream recieved.
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, ref string pstrResponse, ref System.ComponentModel.BackgroundWorker pobjBackgroundWorker)
        {
            // Declared outside the try blocks so the finally clauses can close whatever was opened
            // before a failure.
            FileStream fileStream = null;
            Stream objRequestStream = null;
            HttpWebRequest objRequest = null;
            WebResponse objResponse = null;
            string lstrResponse = string.Empty;

            // Becomes false only after a failure, when InternetCheckConnection reports that the
            // request URL is unreachable.
            bool connectionStatus = true;
            long index = 0;
            long contentLength = 0;
            // Progress payload for the BackgroundWorker: index 0 holds the total body length and
            // index 1 the file bytes sent so far.
            long[] sender = new long[2];
            try
            {
                //Creating the text that goes shown the top of our post
                long length = 0;
                //generate a boundary
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");


                // Each part separator begins with CRLF followed by "--" and the boundary; the
                // closing separator built below ends with an extra "--".
                byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
                //Since we are attaching a single binary file - we will generate a dummy form value
                //Dummy field generation logic
                string formHeaderTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                // A fixed placeholder text field named "abc" is sent as the first form part,
                // before the file part.
                string formitem = string.Format(formHeaderTemplate, "abc", "abc-val");
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                //Creation of post header

                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string header = string.Format(headerTemplate, paramName, pstrHeaderFileName, contentType);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                //This is the end of the form
                byte[] endBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                //Creation of the post filestream to be attached
                //If file doesn't exist in the specified location - exception gets thrown
                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                //Setting up the entire post length - since we set use the header length initializer
                //for the create request
                length = length + boundarybytes.Length;
                // The length is the exact sum of every byte written to the request stream. For
                // example, 48+35+48+120 header bytes plus a 1,000,000-byte file plus a 50-byte
                // terminator gives 1,000,301.
                length = length + formitembytes.Length;
                length = length + boundarybytes.Length;
                length = length + headerbytes.Length;
                length = length + fileStream.Length;
                length = length + endBytes.Length;


                objRequest = (HttpWebRequest)HttpWebRequest.Create(mstrRequestURL);
                // Disable AllowWriteStreamBuffering so that the file is streamed to the server without buffering it in memory.
                objRequest.AllowWriteStreamBuffering = false;
                //setup the content type and content lenght of our posted structure
                objRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // An exact ContentLength is needed because, with write buffering turned off,
                // HttpWebRequest streams the body directly and will not compute the length itself.
                objRequest.ContentLength = length;
                //The method of interest when writing the file to the server is POST
                objRequest.Method = POST_METHOD;
               
                objRequest.KeepAlive = true;
                objRequest.Proxy = Helper.CreateProxyFromSettings();
                objRequest.Timeout = int.MaxValue;  
                
                //This method adds a cookie to the post reuqest header to allow for authentication
                if (Constants.COOKIE != string.Empty)
                    SetCookie(objRequest, Constants.COOKIE);

                //Creating the request stream type to be sent via an http web request
                objRequestStream = objRequest.GetRequestStream();
                // The write timeout is effectively unlimited, so slow uploads of large files are
                // not aborted mid-stream.
                objRequestStream.WriteTimeout = int.MaxValue;                      
                // Post the created str ucture to the server
                //Post boundary and form data - write it to the request stream.
                objRequestStream.Write(boundarybytes, 0, boundarybytes.Length);
                objRequestStream.Write(formitembytes, 0, formitembytes.Length);
                objRequestStream.Write(boundarybytes, 0, boundarybytes.Length);


                //Post the file headers to the cloud server
                //include the filename and content type of the file being uploaded
                objRequestStream.Write(headerbytes, 0, headerbytes.Length);//info about the file
                //Create a buffer of the upload packet size
                int bytesRead = 0;
                // The chunk size for each read and write, and so how often progress is reported,
                // comes from Constants.UPLOAD_PACKET_SIZE.
                byte[] buffer = new byte[Constants.UPLOAD_PACKET_SIZE];
                // Progress is measured against the whole body length, headers included, while
                // index counts only file bytes. In the 1,000,301-byte example, the last chunk
                // reports 99 percent, and the explicit 100 below completes it.
                contentLength = objRequest.ContentLength;
                sender[0] = contentLength;
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                  

                    index += (long)bytesRead;
                    objRequestStream.Write(buffer, 0, bytesRead);

                    // The cap keeps the reported bytes from ever exceeding the total.
                    if (index > contentLength)
                        index = contentLength;

                    sender[1] = index;

                    if (pobjBackgroundWorker != null)
                    {
                        if (!pobjBackgroundWorker.CancellationPending)
                        {
                            // Progress is reported as an integer percentage using long division.
                            // For example, 100 × 250,000 / 1,000,301 gives 24.
                            if (pobjBackgroundWorker.WorkerReportsProgress)
                                pobjBackgroundWorker.ReportProgress(Convert.ToInt32(100 * index / contentLength), sender);
                        }
                        else
                        {
                            // On cancellation the file is closed and an exception is thrown; the
                            // general catch below then runs the connectivity check before
                            // rethrowing it.
                            if (fileStream != null)
                            {
                                fileStream.Close();
                                fileStream = null;
                            }
                            throw new Exception("Operation Cancelled");
                        }
                    }
                }
                // A final 100 percent is reported only when the upload was not cancelled.
                if (pobjBackgroundWorker != null && !pobjBackgroundWorker.CancellationPending)
                {
                    if (pobjBackgroundWorker.WorkerReportsProgress)
                        pobjBackgroundWorker.ReportProgress(100, sender);
                }
                // Close the file stream
                fileStream.Close();

                // Write the ending boundary to the request stream to end the uplaod stream
                if (connectionStatus)
                {
                    // The closing boundary completes the multipart body; closing the request
                    // stream sends the remaining bytes.
                    objRequestStream.Write(endBytes, 0, endBytes.Length);
                    objRequestStream.Close();
                }
                else
                    throw new System.Net.WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);

            }
            catch (System.Net.WebException objExcep)
            {
                // The error text is the server's response body when there is one, otherwise just
                // the WebException status name, such as "Timeout".
                if (objExcep.Response != null)
                {
                    StreamReader objStream = new StreamReader(objExcep.Response.GetResponseStream());
                    pstrResponse = objStream.ReadToEnd();
                }
                else
                    pstrResponse = objExcep.Status.ToString();
                // When the URL is unreachable, the original error is replaced by a "Network Error"
                // WebException with the NameResolutionFailure status; otherwise the original is
                // rethrown.
                connectionStatus = InternetCheckConnection(mstrRequestURL, 1, 0);
                if (!connectionStatus)
                {
                    throw new System.Net.WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);

                }
                else
                {
                    throw;
                }
            }
            catch (Exception objException)
            {
                // Any other failure, such as a missing file or a cancellation, stores its message
                // in pstrResponse and goes through the same reachability check.
                pstrResponse = objException.Message.ToString();
                connectionStatus = InternetCheckConnection(mstrRequestURL, 1, 0);

                if (!connectionStatus)
                {
                    throw new System.Net.WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);

                }
                else
                {
                    throw;
                }   
            }
            finally
            {
                // Runs after both success and failure, so the file handle and request stream are
                // released before any exception leaves the method.
                if (fileStream != null)
                    fileStream.Close();
                if (objRequestStream != null)
                {
                    objRequestStream.Flush();
                    objRequestStream.Close();
                }
            }
            // The response is requested only after the body was fully written without an
            // exception.
            try
            {
                //Retrieve the response from the server
                objResponse = (HttpWebResponse)objRequest.GetResponse();

                // The server's reply body is the return value; pstrResponse is written only on the
                // error paths.
                if (objRequest != null && objRequest.HaveResponse && objResponse != null)
                {
                    using (System.IO.StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
                    {                       
                        lstrResponse = objReader.ReadToEnd();                       
                        objReader.Close();
                    }
                }
            }
            catch (System.Net.WebException objExcep)
            {
                // Server errors after upload are rethrown as they are, without the reachability
                // check used for the other failures.
                if (objExcep.Response != null)
                {
                    StreamReader objStream = new StreamReader(objExcep.Response.GetResponseStream());
                    pstrResponse = objStream.ReadToEnd();
                }
                else
                    pstrResponse = objExcep.Status.ToString();             

                throw;

            }
            catch (Exception)
            {
                // Non-web failures while reading the reply are also mapped to a "Network Error"
                // WebException when the URL is unreachable.
                connectionStatus = InternetCheckConnection(mstrRequestURL, 1, 0);

                if (!connectionStatus)
                {
                    throw new System.Net.WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // The response is closed whether reading succeeded or failed.
                if (objResponse != null)
                {
                    objResponse.Close();
                    objResponse = null;
                }
                objRequest = null;
            }
            // Empty when the server's reply had no body.
            return lstrResponse;
        }

        private string ReadCookie(HttpWebResponse pobjResponse)
        {
            // An empty result tells the callers to leave Constants.COOKIE empty, so a later login
            // response can still supply it.
            string strCookie = string.Empty;
            string[] lstrGetCookie;
            try
            {
                strCookie = string.Empty;
                if (requestData != null)
                {
                    // Cookies are taken only from login or relogin responses; other transaction
                    // types, or a missing requestData, yield an empty string.
                    if (requestData.transactionType == TransactionType.ETransLogin || requestData.transactionType == TransactionType.ETransReLogin)
                    {
                        // The Set-Cookie value is split on ';' and the first part containing the
                        // session-id name followed by '=' is kept from that name onward. For
                        // example, a part like " x=1, <name>=abc" becomes "<name>=abc".
                        lstrGetCookie = pobjResponse.Headers[COOKIE_HEADER].Trim().Split(';');
                        foreach (string strVar in lstrGetCookie)
                        {
                            if (strVar.Contains("_felix_session_id="))
                            {
                                strCookie = strVar.Substring(strVar.IndexOf("_felix_session_id")).Trim();
                                break;
                            }
                        }
                    }

                }
                

                return strCookie;
            }
            catch (Exception objException)
            {
                // A missing Set-Cookie header makes Trim throw on null, which lands here and
                // yields an empty cookie.
                return string.Empty;
            }
        }
        #region Nullify Variable
        /// <summary>
        /// Only clearing requestData affects the caller's object; assigning null to the parameter
        /// changes the local reference alone.
        /// </summary>
        public void nullifySoldaFenDataObject(SoldaFen pobjRequest)
        {
            pobjRequest.requestData = null;
            pobjRequest = null;
        }
        #endregion
    }
}
