/*
 * Sends HTTP requests to a server and turns the replies into strings, streams or upload results
 * for a connector object. Each public call builds a new HttpWebRequest to RequestURL, applies the
 * proxy from Helper.CreateProxyFromSettings, attaches any cookie string through SetCookie, writes
 * a body for non-GET methods, and then reads the reply. The string GetResponse also captures the
 * session cookie through ReadCookie, inflates gzip bodies with DecompressStream, reports login
 * redirects, and copies the status text into the connector's errorMessage. On web failures, the
 * server's error body goes into the response out or ref parameter before the exception is
 * rethrown, so callers can read that text in their own catch blocks.
 */
using SeldaTra;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace JSONConnector
{
    /// <summary>
    /// Handles all Requests to Server
    /// </summary>
    public class SoldaFen
    {
        #region Attributes

        /// <summary>
        /// Compared with the caller's method string to decide whether a body and ContentLength are
        /// sent. The comparison is case-sensitive, so "get" is treated as a method that carries a
        /// body.
        /// </summary>
        private const string GET_METHOD = "GET";

        /// <summary>
        /// Used by HttpUploadFile, which sends its multipart body as a POST.
        /// </summary>
        private const string POST_METHOD = "POST";

        /// <summary>
        /// Name of the response header that ReadCookie searches for the session cookie.
        /// </summary>
        private const string COOKIE_HEADER = "Set-Cookie";

        private static string lstrWindowsSetting = "WindowsSetting";

        private static string lstrManualSetting = "ManualSetting";

        /// <summary>
        /// Used as the domain of every cookie SetCookie adds. If it cannot be parsed as a Uri,
        /// SetCookie's catch leaves the request without cookies.
        /// </summary>
        private string mstrServerURL;

        /// <summary>
        /// Full address each request is sent to. The string GetResponse also checks how it ends to
        /// apply login and content-type rules.
        /// </summary>
        private string mstrRequestURL;

        /// <summary>
        /// Optional. When set, the string GetResponse writes the latest status description or
        /// exception message into its errorMessage.
        /// </summary>
        public FenroDorJsonConnector mobjConnector;
        #endregion

        #region Native Code
        /// <summary>
        /// Native WinINet check that HttpUploadFile calls after a failure. A false result replaces
        /// the caught error with a generic network-error WebException.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to construct SoldaFen object with ServerURL and RequestURL 
        /// </summary>
        /// <param name="pstrServerURL">Server URL where the request will be made</param>
        /// <param name="pstrRequestURL">RequestURL to Server</param>
        public SoldaFen(string pstrServerURL, string pstrRequestURL, FenroDorJsonConnector mobjConnector)
        {
            // Only stores the addresses and connector, with no checks. Nothing is sent until a
            // request method is called.
            this.ServerURL = pstrServerURL;
            this.RequestURL = pstrRequestURL;
            this.mobjConnector = mobjConnector;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and Sets Server URL to which the request will be made
        /// </summary>
        public string ServerURL
        {
            get
            {
                return this.mstrServerURL;
            }
            set
            {
                this.mstrServerURL = value;
            }
        }

        /// <summary>
        /// Gets and Sets Request URL to Server
        /// </summary>
        public string RequestURL
        {
            get
            {
                return this.mstrRequestURL;
            }
            set
            {
                this.mstrRequestURL = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Registers the SSL Certificate validation callback for the web calls.
        /// Only certificates without policy errors are accepted.
        /// </summary>
        private static void SetCertificateValidationCallback()
        {
            // Adds a handler to the process-wide ServicePointManager callback, so it covers every
            // HttpWebRequest in the application and not just this one. Each call appends another
            // handler with +=. The handler accepts a server certificate only when no SSL policy
            // errors are reported.
            ServicePointManager.ServerCertificateValidationCallback += delegate (
                                    object sender,
                                    X509Certificate certificate,
                                    X509Chain chain,
                                    SslPolicyErrors sslPolicyErrors)
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }

        /// <summary>
        /// Makes Service call to Server 
        /// </summary>
        /// <param name="pstrRequestMethod">Request Method - GET / POST</param>
        /// <param name="pstrRequestText">Request Method</param>
        /// <param name="pstrResponse">string out param, returns the response from the server</param>
        public void GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, out bool isError)
        {
            // Both outputs are set first so they have defined values even when the request fails
            // before any other assignment.
            pstrResponse = string.Empty;
            isError = false;
            try
            {
                // This overload sets only the method and proxy: no body is written and no cookie
                // or content type is applied.
                HttpWebRequest lobjWebRequest = (HttpWebRequest)WebRequest.Create(this.mstrRequestURL);
                lobjWebRequest.Proxy = Helper.CreateProxyFromSettings();
                lobjWebRequest.Method = pstrRequestMethod;
                // GetResponse throws for error statuses and connection failures. Those reach the
                // bare catch, which only sets isError and leaves pstrResponse empty.
                HttpWebResponse lobjWebResponse = (HttpWebResponse)lobjWebRequest.GetResponse();

                if (lobjWebResponse != null)
                {
                    StreamReader lobjStreamReader = new StreamReader(lobjWebResponse.GetResponseStream());
                    pstrResponse = lobjStreamReader.ReadToEnd();
                }
            }
            catch
            {
                isError = true;
            }
        }

        /// <summary>
        /// Makes Service call to Server
        /// </summary>
        /// <param name="pstrRequestMethod">Request Method - GET / POST</param>
        /// <param name="pstrRequestText">Request Method</param>
        /// <param name="pstrResponse">string out param, returns the response from the server</param>
        /// <param name="pstrContentType">content type being send as per the API.</param>
        /// <returns>Response in the form of JSON</returns>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie, out string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            // Holds the value to return. It stays empty when no response is received.
            string lstrResponse = string.Empty;
            HttpWebRequest lobjWebRequest;
            StreamWriter lobjStreamWriter = null;
            HttpWebResponse lobjWebResponse = null;
            lobjWebRequest = (HttpWebRequest)WebRequest.Create(this.RequestURL);

            lobjWebRequest.Method = pstrRequestMethod;
            lobjWebRequest.Proxy = Helper.CreateProxyFromSettings();
            // ContentLength is the UTF-8 byte count because the StreamWriter below writes UTF-8.
            // For example, "é=1" is 3 characters but 4 bytes. GET requests carry no body, so no
            // length is set.
            if (pstrRequestMethod != GET_METHOD)
                lobjWebRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
            //To support file uploads
            if (pstrContentType != string.Empty && this.RequestURL.Contains("/api/") && !this.RequestURL.Contains(".xml"))
            {
                // On an /api/ address that is not .xml, any non-empty content type is replaced
                // with JSON. Only an empty content type, a non-API address or a .xml address sends
                // pstrContentType as given.
                lobjWebRequest.ContentType = "application/json";
            }
            else
            {
                lobjWebRequest.ContentType = pstrContentType;
            }
            // Marks a login call, so the cookie built below is sent but not handed back to the
            // caller.
            bool isNotificationCookieNotFound=false;
            // Both login endpoints get an extra user_link_id cookie holding the computer's unique
            // id. It is appended with ';' when a cookie already exists, so "a=1" becomes
            // "a=1;user_link_id=" plus the id.
            if (this.RequestURL.EndsWith("/api/login.json") || this.RequestURL.EndsWith("/api/post_login.json"))
            {
                if (pstrCookie == string.Empty)
                    pstrCookie = "user_link_id=" + Constants.SYNC_COMPUTER_UNIQUE_ID;
                else
                    pstrCookie = pstrCookie + ";user_link_id=" + SeldaTra.Constants.SYNC_COMPUTER_UNIQUE_ID;
                isNotificationCookieNotFound = true;
            }
            // SetCookie is skipped for an empty cookie, so the request then has no cookie
            // container.
            if (pstrCookie != string.Empty)
            {
                SetCookie(lobjWebRequest, pstrCookie);
            }
            // Clearing the ref cookie after it is attached means the empty check before ReadCookie
            // passes, so the session cookie from the login response is returned to the caller
            // instead.
            if (isNotificationCookieNotFound)
                pstrCookie = string.Empty;
            // Forces HTTP/1.0 for this request instead of the default HTTP/1.1.
            lobjWebRequest.ProtocolVersion = HttpVersion.Version10;
            //Validating the SSL Certificate
            SetCertificateValidationCallback();
            //setting the encoding as gzip for better performance
            lobjWebRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            // Only non-GET methods write the request text as the body.
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    // GetRequestStream opens the connection, so DNS, connect and TLS failures
                    // surface here as WebException.
                    lobjStreamWriter = new StreamWriter(lobjWebRequest.GetRequestStream());
                    if (lobjStreamWriter != null)
                    {
                        lobjStreamWriter.Write(pstrRequestText);
                    }
                }
                catch (WebException webEx)
                {
                    // The server's error body, if any, is copied into pstrResponse before
                    // rethrowing. Without a response, the full exception text is used.
                    if (webEx.Response != null)
                    {
                        var resp = new StreamReader(webEx.Response.GetResponseStream());
                        pstrResponse = resp.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = webEx.ToString();
                    }
                    throw;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Flush and Close push the buffered text onto the request stream. This must
                    // finish before GetResponse below, or the body would not be complete.
                    if (lobjStreamWriter != null)
                    {
                        lobjStreamWriter.Flush();
                        lobjStreamWriter.Close();
                    }
                }
            }

            try
            {
                // Redirects are not followed, so the login endpoint's 302 or 301 comes back to
                // this method and can be reported to the caller.
                lobjWebRequest.AllowAutoRedirect = false;
                // Throws WebException for 4xx and 5xx statuses and for connection failures. With
                // auto-redirect off, a 3xx status is returned as a normal response.
                lobjWebResponse = (HttpWebResponse)lobjWebRequest.GetResponse();

                if (lobjWebRequest != null && lobjWebRequest.HaveResponse && lobjWebResponse != null)
                {
                    bool lblnIsRedirected = false;
                    // Only the first login endpoint reports redirects. Other addresses, post_login
                    // included, read the body even on a 3xx.
                    if (this.RequestURL.EndsWith("/api/login.json"))
                    {
                        if (lobjWebResponse.StatusCode == HttpStatusCode.Found ||
                               lobjWebResponse.StatusCode == HttpStatusCode.MovedPermanently)
                        {
                            WebHeaderCollection whcHeaders = lobjWebResponse.Headers;

                            string lstrHeaderText = "";
                            lstrHeaderText = whcHeaders["Location"];
                            lstrHeaderText = lstrHeaderText.Trim();
                            // A redirect is returned as "Redirect‡" followed by the trimmed
                            // Location value, so the caller can split on the ‡ marker. The body
                            // and cookie are not read in this case.
                            lstrResponse = "Redirect‡" + lstrHeaderText;
                            lblnIsRedirected = true;
                        }
                    }
                    if (!lblnIsRedirected)
                    {
                        // The session cookie is read only when the caller passed none, or after a
                        // login call cleared it above.
                        if (pstrCookie == string.Empty)
                        {
                            pstrCookie = ReadCookie(lobjWebResponse);
                        }
                        // ContentEncoding is compared exactly with "gzip". Any other value is read
                        // as plain text in the else branch.
                        if (lobjWebResponse.ContentEncoding == "gzip")
                        {
                            lstrResponse = DecompressStream(lobjWebResponse.GetResponseStream());
                        }
                        else
                        {
                            var responseStream = lobjWebResponse.GetResponseStream();
                            var responseStreamReader = new StreamReader(responseStream);
                            lstrResponse = responseStreamReader.ReadToEnd();
                            responseStream.Close();
                            responseStreamReader.Close();
                        }
                    }
                    // An empty or whitespace body falls back to the status description, for
                    // example "OK" for a 200 response with no content.
                    if (lstrResponse == null || lstrResponse.Trim() == string.Empty)
                        lstrResponse = lobjWebResponse.StatusDescription;
                }
                // The connector's errorMessage gets the status description on success as well, so
                // it always reflects the last response received.
                if (mobjConnector != null)
                {
                    mobjConnector.errorMessage = lobjWebResponse.StatusDescription;
                }
            }
            catch (System.Net.WebException webEx)
            {
                // The error body, or the exception text when there is no response, is copied into
                // pstrResponse for the caller's catch block.
                if (webEx.Response != null)
                {
                    var resp = new StreamReader(webEx.Response.GetResponseStream());
                    pstrResponse = resp.ReadToEnd();
                }
                else
                {
                    pstrResponse = webEx.ToString();
                }
                if (mobjConnector != null)
                {
                    // The connector keeps the exception message, and the rethrow lets the caller
                    // inspect the status and response.
                    mobjConnector.errorMessage = webEx.Message;
                }
                throw;
            }
            // pstrResponse carries text only on failure paths, which rethrow before reaching this
            // line. It is cleared on success.
            pstrResponse = string.Empty;
            return lstrResponse;

        }

        /// <summary>
        /// Decompresses the ResponseStream and returns the output string
        /// </summary>
        /// <param name="pobjResponseStream">Response Stream</param>
        /// <returns>response in the form of a string</returns>
        private string DecompressStream(Stream pobjResponseStream)
        {
            // Chunk size for copying decompressed data.
            const int lintBytes = 4096;
            var lstrResponse = string.Empty;
            try
            {
                // The GZipStream reads from the network stream. The finally closes that stream
                // too, so it is released even if construction or reading throws.
                using (var lobjGZipStream = new System.IO.Compression.GZipStream(pobjResponseStream, System.IO.Compression.CompressionMode.Decompress))
                {
                    var lobjBuffer = new byte[lintBytes];
                    using (var lobjMemoryStream = new MemoryStream())
                    {
                        var lintCount = 0;
                        do
                        {
                            // Read returns 0 only at the end of the decompressed data, so the loop
                            // copies chunks of at most 4096 bytes until then. For example, a
                            // 10,000-byte body might arrive as 4096, 4096 and 1808 bytes, followed
                            // by a final 0.
                            lintCount = lobjGZipStream.Read(lobjBuffer, 0, lintBytes);
                            if (lintCount > 0)
                            {
                                lobjMemoryStream.Write(lobjBuffer, 0, lintCount);
                            }
                        }
                        while (lintCount > 0);
                        // Bytes are decoded as UTF-8 only after the whole body is gathered, so a
                        // multi-byte character split across two chunks still decodes correctly.
                        lstrResponse = Encoding.UTF8.GetString(lobjMemoryStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the error is logged and the method returns an empty string,
                // because lstrResponse is assigned only after a successful read.
                Helper.WriteToLogFile("DecompressStream Ex_::" + ex.Message, LoggingLevel.MED);
            }
            finally
            {
                pobjResponseStream.Close();
            }
            return lstrResponse;
        }

        /// <summary>
        /// Wrapper method for GetResponseStream
        /// </summary>
        /// <param name="pstrRequestMethod"></param>
        /// <param name="pstrRequestText"></param>
        /// <param name="pstrCookie"></param>
        /// <param name="pintStatus"></param>
        /// <param name="pstrResponse"></param>
        /// <param name="plngContentLength"></param>
        /// <returns></returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            // The version output of the full overload is discarded. Callers of this overload need
            // only the status, response text and length.
            int lintCurrentVersion;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out lintCurrentVersion, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Makes Service call to Server
        /// </summary>
        /// <param name="pstrRequestMethod">Request Method - GET / POST</param>
        /// <param name="pstrRequestText">Request Method</param>
        /// <param name="pstrCookie">Cookie returned from server</param>
        /// <param name="pintStatus">int out param, returns the status of the file</param>
        /// <param name="pstrResponse">string out param, returns the response from the server</param>
        /// <returns>FileStream</returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngtContentLength)
        {
            string lstrResponse = string.Empty;
            HttpWebRequest lobjWebRequest;
            StreamWriter lobjStreamWriter = null;
            lobjWebRequest = (HttpWebRequest)HttpWebRequest.Create(this.RequestURL);

            lobjWebRequest.Method = pstrRequestMethod;
            // Length is the UTF-8 byte count, which matches the bytes the StreamWriter writes.
            if (pstrRequestMethod != GET_METHOD)
                lobjWebRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
            HttpWebResponse lobjWebResponse;
            // Timestamps around GetResponse, used only for the elapsed-time log entry.
            DateTime starttime = new DateTime(), endtime = new DateTime();
            lobjWebRequest.Proxy = Helper.CreateProxyFromSettings();
            // Timeout is set to the largest int, so long downloads are not cut off by the default
            // 100-second limit.
            lobjWebRequest.Timeout = Int32.MaxValue;
            if (pstrCookie != string.Empty)
            {
                SetCookie(lobjWebRequest, pstrCookie);
            }
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    lobjStreamWriter = new StreamWriter(lobjWebRequest.GetRequestStream());
                    if (lobjStreamWriter != null)
                    {
                        lobjStreamWriter.Write(pstrRequestText);

                    }
                }
                catch (WebException webEx)
                {
                    // A status and version of -1 mark a failure for the caller before the
                    // exception is rethrown.
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    if (webEx.Response != null)
                    {
                        var resp = new StreamReader(webEx.Response.GetResponseStream());
                        pstrResponse = resp.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = webEx.ToString();
                    }
                    plngtContentLength = 0;
                    throw;
                }
                catch (Exception)
                {
                    // Other exceptions stop the body write but not the method. The length is
                    // zeroed and execution continues to GetResponse below, where the out values
                    // are assigned again.
                    plngtContentLength = 0;
                }
                finally
                {
                    if (lobjStreamWriter != null)
                    {
                        lobjStreamWriter.Flush();
                        lobjStreamWriter.Close();
                    }
                }
            }

            try
            {
                if (lobjWebRequest != null)
                {
                    starttime = DateTime.Now;
                    lobjWebResponse = (HttpWebResponse)lobjWebRequest.GetResponse();
                    endtime = DateTime.Now;

                    // Logs the elapsed TimeSpan as text, for example "00:00:01.2500000".
                    Helper.WriteToLogFile("Time Difference := " + Convert.ToString(endtime - starttime), LoggingLevel.MED, null, false);
                    if (lobjWebRequest.HaveResponse && lobjWebResponse != null)
                    {
                        // Status 0 means 200 OK. Redirects are followed by default here, so a 3xx
                        // ends at its target. Other success codes, such as 206, give status 1 and
                        // version 0.
                        if (lobjWebResponse.StatusCode == HttpStatusCode.OK)
                        {
                            pintStatus = 0;
                            pintCurrentVersion = -1;
                            // The version is taken from the final response address, which can
                            // differ from RequestURL after redirects. Splitting on '?' and '&'
                            // separates the path and each query pair. For example,
                            // "f?id=7&file_version_no=12" yields "file_version_no=12" and a
                            // version of 12.
                            string[] lstrContainVersion = lobjWebResponse.ResponseUri.ToString().Trim().Split('?', '&');
                            for (int i = 0; i < lstrContainVersion.Length; i++)
                            {
                                if (lstrContainVersion[i].Contains("file_version_no="))
                                {
                                    // A non-numeric value makes Convert.ToInt32 throw. The general
                                    // catch below turns that into a null stream with status -1.
                                    pintCurrentVersion = Convert.ToInt32(lstrContainVersion[i].Replace("file_version_no=", ""));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            pintStatus = 1;
                            pintCurrentVersion = 0;
                        }
                        // ContentLength is -1 when the response has no Content-Length header.
                        plngtContentLength = lobjWebResponse.ContentLength;
                        pstrResponse = string.Empty;
                        // The open response stream is returned unread. The caller owns it, and
                        // closing it releases the connection.
                        return lobjWebResponse.GetResponseStream();
                    }
                }

            }
            catch (WebException ex)
            {
                // Same failure values as the write step: -1 for status and version, the error body
                // or exception text in pstrResponse, and 0 length, then a rethrow.
                pintStatus = -1;
                pintCurrentVersion = -1;
                if (ex.Response != null)
                {
                    var resp = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = resp.ReadToEnd();
                }
                else
                {
                    pstrResponse = ex.ToString();
                }
                plngtContentLength = 0;
                throw;
            }
            catch (Exception ex)
            {
                // Non-web errors are not rethrown. The message goes into pstrResponse and null is
                // returned.
                pintStatus = -1;
                pintCurrentVersion = -1;
                pstrResponse = ex.Message;
                plngtContentLength = 0;
                return null;
            }
            // Reached only when GetResponse returns without a usable response and without an
            // exception. The failure values are returned with a null stream.
            pintCurrentVersion = -1;
            pintStatus = -1;
            plngtContentLength = 0;
            return null;
        }

        /// <summary>
        /// This function uploads any file through POST method to a specified web
        /// address. Used for uploading files to webserver
        /// </summary>
        /// <param name="file">Path of the file to be uploaded</param>
        /// <param name="paramName">Parameter name for that file at the server 
        /// side. For .NET uses, enter ‘file’</param>
        /// <param name="contentType">MIME Content-Type of the file, examples 
        /// are
        /// image/jpeg or application/octet-stream</param>
        /// <param name="cookie">Set-Cookie: string returned from an ASP.NET login 
        /// page</param>
        /// <param name="pobjBackgroundWorker"></param>
        /// <returns>Text returned from Web Server</returns>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie
            , ref string pstrResponse, ref System.ComponentModel.BackgroundWorker pobjBackgroundWorker)
        {

            FileStream objFileStream = null;
            Stream lobjRequestStream = null;
            HttpWebRequest lobjRequest = null;
            WebResponse lobjHttpWebResponse = null;
            string lstrResponse = string.Empty;
            // Starts true and changes only in the catch blocks, from the result of
            // InternetCheckConnection.
            bool lblnisConnected = true;
            long llngTotalBytes = 0;
            long llngFileSize = 0;
            // Passed as the user state of each progress report. Index 0 holds the total request
            // length and index 1 the file bytes sent so far.
            long[] arLongSize = new long[2];

            try
            {
                // set up the content to be sent
                long payloadSize = 0;

                // The boundary ends with the current tick count in hexadecimal, so it changes from
                // one upload to the next.
                String boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                //Boundary - Indicates	end-of-request entity.
                byte[] boundarybytesstart = Encoding.ASCII.GetBytes("\r\n--"
                + boundary + "\r\n");

                //encoding = whan remote parses this stream it knows what encoding the data type is.
                string newkey = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                // Builds a fixed text form field that is sent before the file part.
                string keyfinal = string.Format(newkey, "abc", "abc-val");
                byte[] src2 = System.Text.Encoding.UTF8.GetBytes(keyfinal);

                string header =
                   "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                   "Content-Type: {2}\r\n\r\n";

                // Part headers for the file, naming the form field, the file name the server sees
                // and the MIME type.
                string formitem = string.Format(header, paramName, pstrHeaderFileName, contentType);

                byte[] headerBytes = Encoding.UTF8.GetBytes(formitem);
                // The closing boundary has a trailing "--", which ends the multipart body.
                byte[] boundarybytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

                //Length of the file
                objFileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
                //Setting the total number of bytes to be uploaded
                payloadSize += boundarybytesstart.Length;
                // The total must equal the bytes written below, in the same order: opening
                // boundary, text field, second boundary, file headers, file bytes and closing
                // boundary. For example, 60-byte boundaries, a 60-byte field, 120-byte headers, a
                // 1,000-byte file and a 64-byte trailer give 60+60+60+120+1000+64 = 1,364.
                payloadSize += src2.Length;
                payloadSize += boundarybytesstart.Length;
                payloadSize += headerBytes.Length;
                payloadSize += objFileStream.Length;
                payloadSize += boundarybytes.Length;
                lobjRequest = (HttpWebRequest)WebRequest.Create(this.mstrRequestURL);
                //not really needed, but good sitizing
                lobjRequest.AllowWriteStreamBuffering = false;

                // set up the request
                lobjRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // With write buffering off, the body streams straight to the server, so the
                // declared length must match the bytes actually written.
                lobjRequest.ContentLength = payloadSize;
                lobjRequest.Method = POST_METHOD;
                lobjRequest.KeepAlive = true;
                lobjRequest.Proxy = Helper.CreateProxyFromSettings();
                // Timeout is set to the largest int, so large uploads are not cut off by the
                // default limit.
                lobjRequest.Timeout = Int32.MaxValue;
                //if a cookic is present, append the cookie to the request header.
                if (pstrCookie != string.Empty)
                {
                    SetCookie(lobjRequest, pstrCookie);
                }
                // get stream for the request
                lobjRequestStream = lobjRequest.GetRequestStream();
                // Each write may block for a long time on a slow link without hitting a write
                // timeout.
                lobjRequestStream.WriteTimeout = System.Int32.MaxValue;
                // write to the request
                lobjRequestStream.Write(boundarybytesstart, 0, boundarybytesstart.Length);
                lobjRequestStream.Write(src2, 0, src2.Length);
                lobjRequestStream.Write(boundarybytesstart, 0, boundarybytesstart.Length);
                lobjRequestStream.Write(headerBytes, 0, headerBytes.Length);

                int lintBytesRead = 0;
                // The file is copied in packets of the configured upload size.
                byte[] buffer = new byte[Constants.UPLOAD_PACKET_SIZE];

                // Progress is measured against the whole request length, not the file size, so the
                // percentage stays below 100 until the final report after the loop. For example,
                // 1,000 of 1,364 bytes reports 73.
                llngFileSize = lobjRequest.ContentLength;
                arLongSize[0] = llngFileSize;

                // Read returns 0 only at the end of the file, so every byte is copied before the
                // closing boundary is written.
                while ((lintBytesRead = objFileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    llngTotalBytes += lintBytesRead;
                    lobjRequestStream.Write(buffer, 0, lintBytesRead);

                    // Keeps the reported count from going past the total length.
                    if (llngTotalBytes > llngFileSize)
                        llngTotalBytes = llngFileSize;

                    //Implementation for Upload Form

                    arLongSize[1] = llngTotalBytes;
                    if (pobjBackgroundWorker != null)
                    {
                        if (pobjBackgroundWorker.CancellationPending != true)
                        {
                            if (pobjBackgroundWorker.WorkerReportsProgress == true)
                            {
                                // 100 * bytes is computed as a long before dividing. For example,
                                // 500 of 1,364 gives 50000 / 1364 = 36.
                                pobjBackgroundWorker.ReportProgress(Convert.ToInt32(((100 * llngTotalBytes) / llngFileSize)), arLongSize);
                            }
                        }
                        else
                        {
                            // On cancellation the file is closed and nulled, so the finally block
                            // does not close it again.
                            if (objFileStream != null)
                            {
                                objFileStream.Close();
                                objFileStream = null;
                            }
                            // The general catch below copies this message into pstrResponse before
                            // rethrowing.
                            throw new Exception("Operation Cancelled");
                        }
                    }
                }

                // A final 100% report is sent only when the upload was not cancelled.
                if (pobjBackgroundWorker != null && pobjBackgroundWorker.CancellationPending != true)
                {
                    if (pobjBackgroundWorker.WorkerReportsProgress == true)
                    {
                        pobjBackgroundWorker.ReportProgress(100, arLongSize);
                    }
                }
                objFileStream.Close();

                if (lblnisConnected)
                {
                    // Writes the closing boundary, then closes the request stream, which completes
                    // the body the server is waiting for.
                    lobjRequestStream.Write(boundarybytes, 0, boundarybytes.Length);
                    lobjRequestStream.Close();
                }
                else
                {
                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), System.Net.WebExceptionStatus.NameResolutionFailure, null);
                }
            }
            catch (System.Net.WebException ex)
            {
                // The server's error body, or the WebException status name such as "Timeout", is
                // placed in pstrResponse for the wrapper to check.
                if (ex.Response != null)
                {
                    var resp = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = resp.ReadToEnd();
                }
                else
                {
                    pstrResponse = ex.Status.ToString();
                }
                //Checks the Network connectivity
                lblnisConnected = InternetCheckConnection(mstrRequestURL, 1, 0);
                if (!lblnisConnected)
                {
                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                else
                {
                    throw;
                }
            }
            catch (System.Exception ex)
            {
                // The exception message, such as "Operation Cancelled", is placed in pstrResponse
                // before the connectivity check.
                pstrResponse = ex.Message.ToString();
                lblnisConnected = InternetCheckConnection(mstrRequestURL, 1, 0);
                if (!lblnisConnected)
                {
                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Closes the file on every exit path, including early failures before the copy
                // loop.
                if (objFileStream != null)
                {
                    objFileStream.Close();
                }
                //Flushes the data in RequestStream
                if (lobjRequestStream != null)
                {
                    lobjRequestStream.Flush();
                    lobjRequestStream.Close();
                }

            }


            try
            {
                // get the response
                lobjHttpWebResponse = (HttpWebResponse)lobjRequest.GetResponse();

                if (lobjRequest != null && lobjRequest.HaveResponse && lobjHttpWebResponse != null)
                {
                    // The whole reply body is read as the text this method returns.
                    using (var sr = new StreamReader(lobjHttpWebResponse.GetResponseStream()))
                    {
                        lstrResponse = sr.ReadToEnd();
                        sr.Close();
                    }

                }
            }
            catch (System.Net.WebException ex)
            {
                // Failures while waiting for the reply copy the error body or status name into
                // pstrResponse before rethrowing.
                if (ex.Response != null)
                {
                    var resp = new StreamReader(ex.Response.GetResponseStream());
                    pstrResponse = resp.ReadToEnd();
                }
                else
                {
                    pstrResponse = ex.Status.ToString();
                }
                throw;
            }
            catch (Exception)
            {
                // Same reachability check as the send step: an unreachable server turns the error
                // into a generic network WebException.
                lblnisConnected = InternetCheckConnection(mstrRequestURL, 1, 0);
                if (!lblnisConnected)
                {
                    throw new System.Net.WebException("Network Error", new System.Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Closes the response on every path so its connection is released.
                if (lobjHttpWebResponse != null)
                {
                    lobjHttpWebResponse.Close();
                    lobjHttpWebResponse = null;
                }
                lobjRequest = null;
            }

            // Returns the server's reply text. It stays empty if no response body was read.
            return lstrResponse;
        }


        /// <summary>
        /// Sets Cookie
        /// </summary>
        /// <param name="pobjRequest">Request to which the cookie will be added</param>
        /// <param name="pstrCookie">Cookie string in the form name=value, separated by ';'</param>
        private void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
            // Each name=value pair split on ';' becomes a cookie scoped to ServerURL, and the
            // container sends cookies only to hosts that match it. For example,
            // "a=1;user_link_id=9" adds a=1 and user_link_id=9. Each pair is split at its first
            // '=', so values may contain '='.
            try
            {
                CookieContainer lobjCookieContainer = new CookieContainer();
                // A pair with no '=' makes IndexOf return -1 and Substring throw. The empty catch
                // then leaves the request without any cookie container.
                if (pstrCookie.Contains(";"))
                {
                    string[] arrCookies = pstrCookie.Split(';');
                    for (int i = 0; i <= arrCookies.Length - 1; i++)
                    {
                        string lstrCookie = arrCookies[i];

                        lobjCookieContainer.Add(new Uri(this.ServerURL), new Cookie(lstrCookie.Substring(0, lstrCookie.IndexOf("=")), lstrCookie.Substring(lstrCookie.IndexOf("=") + 1)));
                    }
                }
                else
                {
                    lobjCookieContainer.Add(new Uri(this.ServerURL), new Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")), pstrCookie.Substring(pstrCookie.IndexOf("=") + 1)));
                }
                // The container is assigned only after every pair has been added without error.
                pobjRequest.CookieContainer = lobjCookieContainer;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the Cookie from the response
        /// </summary>
        /// <param name="pobjResponse">Response from the server</param>
        /// <returns>Cookie from the response</returns>
        private string ReadCookie(HttpWebResponse pobjResponse)
        {
            // Searches the Set-Cookie header for the pair containing "_felix_session_id=" and
            // returns it from that name onward, trimmed. For example, "path=/,
            // _felix_session_id=abc" gives "_felix_session_id=abc". A missing header makes Trim
            // throw, and the catch returns an empty string.
            try
            {
                var lstrCookie = string.Empty;
                string[] arrCookies = pobjResponse.Headers[COOKIE_HEADER].Trim().Split(';');
                foreach (var cookies in arrCookies)
                {
                    if (cookies.Contains("_felix_session_id="))
                    {
                        lstrCookie = cookies.Substring(cookies.IndexOf("_felix_session_id")).Trim();
                        break;
                    }
                }
                // Empty when no pair contains the session name.
                return lstrCookie;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
