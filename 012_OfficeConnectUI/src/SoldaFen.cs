/*
 * Sends HTTP requests to a single configured request URL and returns the server's reply as text or
 * as a raw stream, or uploads a local file as a multipart form post. Each public operation builds
 * its own HttpWebRequest with the proxy from Helper, writes any non-GET body as UTF-8 text, then
 * reads the response. Within this class RequestURL is the target of every request, while ServerURL
 * serves only as the domain of the session cookie that SetCookie attaches; the text GetResponse
 * can capture that cookie from Set-Cookie through ReadCookie. Failures come back through out or
 * ref response strings, status codes and rethrown WebExceptions, which SoldaFenWrapper turns into
 * retries and message boxes.
 */
using System;
using System.Data;
using System.Net;
using System.IO;
using System.Windows;
using System.Linq;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.ComponentModel;
using System.IO.Compression;
using System.Collections.Generic;

using SeldaTra;
using System.Runtime.InteropServices;

namespace OfficeConnectUI
{
    public class SoldaFen
    {
        /// <summary>
        /// Every request method compares the method string against this exact value to decide
        /// whether a body and Content-Length are sent, so "get" in lower case would be treated as a
        /// body-carrying method.
        /// </summary>
        const string GET_METHOD = "GET";
        const string POST_METHOD = "POST";
        /// <summary>
        /// Response header that ReadCookie searches for the session cookie.
        /// </summary>
        const string COOKIE_HEADER = "Set-Cookie";

        /// <summary>
        /// Used only by SetCookie, where it is parsed as the Uri the cookie belongs to; it must
        /// therefore be an absolute URL whenever a cookie is sent.
        /// </summary>
        private string mstrServerURL;
        private string mstrRequestURL;

        /// <summary>
        /// Win32 call made once per file chunk in HttpUploadFile; a false result stops the upload
        /// loop.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);



        /// <summary>
        /// No validation happens here; a malformed ServerURL only surfaces later, when SetCookie's
        /// Uri constructor fails inside its own catch.
        /// </summary>
        public SoldaFen(string pstrServerURL, string pstrRequestURL)
        {
            ServerURL = pstrServerURL;

            RequestURL = pstrRequestURL;
        }

        public string ServerURL
        {
            get
            {
                return mstrServerURL;
            }
            set
            {
                mstrServerURL = value;
            }
        }

        public string RequestURL
        {
            get
            {
                return mstrRequestURL;
            }
            set
            {
                mstrRequestURL = value;
            }
        }

        /// <summary>
        /// Adds a handler to the process-wide ServicePointManager callback, so it affects every
        /// HTTPS request in the AppDomain, not just this instance; the handler accepts a
        /// certificate only when the platform reported no policy errors.
        /// </summary>
        private static void SetCertificateValidationCallback()
        {
            ServicePointManager.ServerCertificateValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }

        /// <summary>
        /// Error-tolerant variant: it never throws to the caller, sends no cookie and decodes no
        /// gzip, and on any failure sets isError and puts the exception message in pstrResponse.
        /// </summary>
        public void GetResponse(string pstrRequestMethod, string pstrRequestText, out string pstrResponse, out bool isError, Dictionary<string, string> headers = null)
        {
            pstrResponse = string.Empty;
            StreamWriter lobjWriter = null;
            isError = false;
            try
            {
                HttpWebRequest lobjRequest = (HttpWebRequest)WebRequest.Create(mstrRequestURL);
				lobjRequest.Proxy = Helper.CreateProxyFromSettings();
                lobjRequest.Method = pstrRequestMethod;
                // Content-Length is the UTF-8 byte count, which matches what the StreamWriter
                // below writes; for example "a=é" is 3 characters but 4 bytes, so using the string
                // length would cut the body short.
                if (pstrRequestMethod != GET_METHOD)
                    lobjRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
                lobjRequest.ContentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (string key in headers.Keys)
                    {
                        // A header that HttpWebRequest refuses to take through the Headers
                        // collection throws here and ends in the outer catch with isError set.
                        lobjRequest.Headers.Add(key, headers[key]);
                    }
                }
                if (pstrRequestMethod != GET_METHOD)
                {
                    try
                    {
                        // Opening the request stream starts the connection, so DNS or connect
                        // failures can surface here as WebException.
                        lobjWriter = new StreamWriter(lobjRequest.GetRequestStream());
                        if (lobjWriter != null)
                        {
                            lobjWriter.Write(pstrRequestText);
                        }
                    }
                    catch (WebException lobjWebException)
                    {
                        if (lobjWebException.Response != null)
                        {
                            StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                            pstrResponse = reader.ReadToEnd();
                        }
                        else
                        {
                            pstrResponse = lobjWebException.ToString();
                        }
                        // The rethrow lands in the outer catch, which overwrites the error body
                        // read just above with the exception message.
                        throw;
                    }
                    catch (Exception)
                    {
                    }

                    finally
                    {
                        // Flush and Close complete the body; this has to happen before
                        // GetResponse, which waits for the full Content-Length.
                        if (lobjWriter != null)
                        {
                            lobjWriter.Flush();
                            lobjWriter.Close();
                        }
                    }
                }

                // HttpWebRequest raises WebException for 4xx and 5xx statuses, so reaching the
                // next line means a success or redirect-followed status.
                HttpWebResponse lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                if (lobjResponse != null)
                {
                    StreamReader reader = new StreamReader(lobjResponse.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
            }
            catch (Exception lobjException)
            {
                // Only the message survives; any server error body is lost at this point.
                pstrResponse = lobjException.Message;
                isError = true;

            }
        }

        /// <summary>
        /// Returns the decoded body on success, with pstrResponse left empty; pstrResponse carries
        /// the server's error body or the exception text only when a WebException escapes to the
        /// caller. The cookie is both input and, when passed empty, output.
        /// </summary>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie, out string pstrResponse, string pstrContentType = "application/x-www-form-urlencoded")
        {
            Helper.WriteToLogFile("SoldaFen.cs-  GetResponse start", LoggingLevel.Trace);

            string lstrReturnValue = string.Empty;

            HttpWebRequest lobjRequest;
			StreamWriter lobjWriter = null;

            lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);
            lobjRequest.Method = pstrRequestMethod;
			lobjRequest.Proxy = Helper.CreateProxyFromSettings();
            if (pstrRequestMethod != GET_METHOD)
                lobjRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
            lobjRequest.ContentType = pstrContentType;

            // An empty cookie sends no Cookie header; SetCookie expects the "name=value" form that
            // ReadCookie produces.
            if (pstrCookie != string.Empty)
            {
                SetCookie(lobjRequest, pstrCookie);
            }
            SetCertificateValidationCallback();
            // Compression is requested, but only an exact "gzip" Content-Encoding is decoded
            // below.
            lobjRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    lobjWriter = new StreamWriter(lobjRequest.GetRequestStream());
                    if (lobjWriter != null)
                    {
                        lobjWriter.Write(pstrRequestText);
                    }
                }
                catch (WebException lobjWebException)
                {
                    if (lobjWebException.Response != null)
                    {
                        StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                        pstrResponse = reader.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = lobjWebException.ToString();
                    }
                    // Unlike the error-tolerant overload, this rethrow reaches the caller with
                    // pstrResponse already filled.
                    throw;
                }
                catch (Exception)
                {
                }

                finally
                {
                    if (lobjWriter != null)
                    {
                        lobjWriter.Flush();
                        lobjWriter.Close();
                    }
                }
            }
            HttpWebResponse lobjResponse;
            try
            {
                lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                if (lobjRequest != null && lobjRequest.HaveResponse && lobjResponse != null)
                {
                    // The cookie is captured only when the caller had none, so an existing session
                    // cookie is never replaced by one from a later response.
                    if (pstrCookie == string.Empty)
                    {
                        pstrCookie = ReadCookie(lobjResponse);
                    }
                    Boolean isGZip = false;
                    if (lobjResponse.Headers.AllKeys.Contains("Content-Encoding"))
                    {
                        string contentEncoding = lobjResponse.Headers[HttpResponseHeader.ContentEncoding];
                        // Any other encoding value, including "deflate", falls through to plain
                        // text reading.
                        if (contentEncoding == "gzip")
                        {
                            isGZip = true;
                        }
                    }
                    if (isGZip)
                    {
                        lstrReturnValue = DecompressStream(lobjResponse.GetResponseStream());
                    }
                    else
                    {
                        StreamReader reader = new StreamReader(lobjResponse.GetResponseStream());
                        lstrReturnValue = reader.ReadToEnd();
                    }
                    // An empty or whitespace-only body is replaced by the HTTP status description,
                    // so the caller still gets non-empty text, for example "OK".
                    if (lstrReturnValue.Trim() == string.Empty)//when IIS is down
                    {
                        lstrReturnValue = lobjResponse.StatusDescription;
                    }
                    // Closing the response frees the connection for KeepAlive reuse.
                    lobjResponse.Close();
                }
            }
            catch (WebException lobjWebException)
            {
                // For HTTP error statuses the server's body, such as a JSON error, is handed back
                // before rethrowing; without a response the full exception text is used.
                if (lobjWebException.Response != null)
                {
                    StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
                else
                {
                    pstrResponse = lobjWebException.ToString();
                }
                throw;
            }
            // Reached only on success, so callers can treat a non-empty pstrResponse as the error
            // marker.
            pstrResponse = string.Empty;
            Helper.WriteToLogFile("SoldaFen.cs-  GetResponse start", LoggingLevel.Trace);
            return lstrReturnValue;
        }

        /// <summary>
        /// Reads the gzip stream in 4096-byte chunks into memory and decodes the whole payload as
        /// UTF-8; on any decode failure it returns an empty string, which GetResponse then replaces
        /// with the status description.
        /// </summary>
        private string DecompressStream(Stream pobjResponseStream)
        {
            string lstrReturnValue = string.Empty;
            try
            {
                using (GZipStream decompressedStream = new GZipStream(pobjResponseStream, CompressionMode.Decompress))
                {
                    byte[] buffer = new byte[4096];
                    using (MemoryStream writer = new MemoryStream())
                    {
                        int bytesRead = 0;
                        do
                        {
                            bytesRead = decompressedStream.Read(buffer, 0, 4096);
                            if (bytesRead > 0)
                            {
                                writer.Write(buffer, 0, bytesRead);
                            }
                        } while (bytesRead > 0);
                        // Decoding is fixed to UTF-8 regardless of any charset the response
                        // declares.
                        lstrReturnValue = Encoding.UTF8.GetString(writer.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The response stream is closed whether decompression succeeded or not.
                pobjResponseStream.Close();
            }
            return lstrReturnValue;
        }

        /// <summary>
        /// Convenience overload that discards the version number.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int j;
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out j, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Returns the open response body stream for streaming downloads. pintStatus is 0 for HTTP
        /// 200, 1 for any other status that did not raise, and -1 on failure; pintCurrentVersion is
        /// -1 when no version is found, and 0 for non-200 responses.
        /// </summary>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngtContentLength)
        {
            string lstrReturnValue = string.Empty;
            HttpWebRequest lobjRequest;
            StreamWriter lobjWriter = null;

            lobjRequest = (HttpWebRequest)WebRequest.Create(RequestURL);
            lobjRequest.Method = pstrRequestMethod;
            // As in GetResponse, this is the UTF-8 byte count, set only when a body is sent.
            if (pstrRequestMethod != GET_METHOD)
                lobjRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
			lobjRequest.Proxy = Helper.CreateProxyFromSettings();
            // With the timeout at Int32.MaxValue, a slow transfer is never cut off by a timeout;
            // cancellation has to come from an abort elsewhere.
            lobjRequest.Timeout = Int32.MaxValue;

            if (pstrCookie != string.Empty)
            {
                SetCookie(lobjRequest, pstrCookie);
            }
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    lobjWriter = new StreamWriter(lobjRequest.GetRequestStream());

                    if (lobjWriter != null)
                    {
                        lobjWriter.Write(pstrRequestText);
                    }
                }

                catch (WebException lobjWebException)
                {
                    // The out values are set before the rethrow because they are visible to a
                    // caller that catches the exception.
                    pintStatus = -1;
                    pintCurrentVersion = -1;

                    if (lobjWebException.Response != null)
                    {
                        StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                        pstrResponse = reader.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = lobjWebException.ToString();
                    }
                    plngtContentLength = 0;
                    throw;
                }
                catch (Exception)
                {
                    // Any other write failure is ignored and the code still goes on to request the
                    // response.
                    plngtContentLength = 0;
                }
                finally
                {
                    if (lobjWriter != null)
                    {
                        lobjWriter.Flush();
                        lobjWriter.Close();
                    }
                }
            }
            try
            {
                if (lobjRequest != null)
                {
                    HttpWebResponse lobjResponse = (HttpWebResponse)lobjRequest.GetResponse();
                    if (lobjRequest.HaveResponse && lobjResponse != null)
                    {
                        if (lobjResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            pintStatus = 0;
                            pintCurrentVersion = -1;

                            if (lobjResponse.Headers.AllKeys.Contains("file_version_no"))
                            {
                                string lstrCurrentVersion = lobjResponse.Headers["file_version_no"];

                                // Only the text before the first comma is kept, so "12,13" gives
                                // 12.
                                if (lstrCurrentVersion.Contains(","))
                                    lstrCurrentVersion = lstrCurrentVersion.Substring(0, lstrCurrentVersion.IndexOf(","));

                                // A non-numeric value throws FormatException, which the general
                                // catch below turns into status -1 and a null stream.
                                pintCurrentVersion = Convert.ToInt32(lstrCurrentVersion);
                            }
                            else
                            {
                                // When the header is absent, the version is looked for among the
                                // '?'- and '&'-separated parts of the final (post-redirect) response URI.
                                // For example "...&file_version_no=7&x=1" gives 7.
                                string[] strArr = lobjResponse.ResponseUri.ToString().Trim().Split('?', '&');
                                for (int i = 0; i < strArr.Length; i++)
                                {
                                    if (strArr[i].ToString().Contains("file_version_no="))
                                    {
                                        pintCurrentVersion = Convert.ToInt32(strArr[i].ToString().Replace("file_version_no=", ""));
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            pintStatus = 1;
                            pintCurrentVersion = 0;
                        }
                        // HttpWebResponse reports -1 when the server sent no Content-Length.
                        plngtContentLength = lobjResponse.ContentLength;
                        pstrResponse = string.Empty;
                        // The response is left open; the caller owns the returned stream and must
                        // close it to release the connection.
                        return lobjResponse.GetResponseStream();
                    }
                }
            }
            catch (WebException lobjWebException)
            {
                pintStatus = -1;
                pintCurrentVersion = -1;

                if (lobjWebException.Response != null)
                {
                    StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
                else
                {
                    pstrResponse = lobjWebException.ToString();
                }
                plngtContentLength = 0;
                throw;
            }
            catch (Exception lobjException)
            {
                pintStatus = -1;
                pintCurrentVersion = -1;
                pstrResponse = lobjException.Message;
                plngtContentLength = 0;
                return null;
            }
            // Reached only if HaveResponse was false or the cast gave null, and treated like a
            // failure.
            pintCurrentVersion = -1;
            pintStatus = -1;
            plngtContentLength = 0;
            return null;
        }

        /// <summary>
        /// Probes the URL with an empty POST, a 5-second timeout, the current Windows credentials
        /// and the session cookie; any exception, including an HTTP error status, gives false.
        /// </summary>
        private bool VerifyWebConnection(string url, string cookie)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                request.Credentials = CredentialCache.DefaultNetworkCredentials;
                request.Method = POST_METHOD;
                request.ContentLength = 0;

                SetCookie(request, cookie);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Posts one dummy form field and then the file as multipart/form-data, reporting progress
        /// through the BackgroundWorker, and returns the server's reply text. pstrResponse receives
        /// an error description; web errors are rethrown, while cancellation and other errors are
        /// not.
        /// </summary>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie, ref string pstrResponse, ref BackgroundWorker pobjBackgroundWorker)
        {
            FileStream lobjFileStream = null;
            Stream lobjStream = null;
            HttpWebRequest lobjRequest = null;
            WebResponse lobjWebResponse = null;
            String lstrResponseText = String.Empty;
            Boolean blnConnected = true;
            long lngTempProgressBytes = 0;
            long lngTotalFileSize = 0;
            long[] larrRecord = new long[2];
            try
            {
                long contentLength = 0;
                // The boundary is the current tick count in hex after a run of dashes, unique per
                // call and unlikely to appear inside the file.
                string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

                // The first boundary
                byte[] LeadingBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

                // The last boundary
                byte[] TrailingBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

                // The name and filename
                string ContentText = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                // The first part is a fixed field named "abc" with value "abc-val", written before
                // the file part.
                string Text = string.Format(ContentText, "abc", "abc-val");
                byte[] NameBytes = Encoding.UTF8.GetBytes(Text);

                // The file data.
                string ContentHeader = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string Header = string.Format(ContentHeader, paramName, pstrHeaderFileName, contentType);
                byte[] HeaderBytes = Encoding.UTF8.GetBytes(Header);

                lobjFileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                // Calculate the total size of the Content-Length: header.
                contentLength += LeadingBoundaryBytes.Length;
                contentLength += NameBytes.Length;
                // The leading boundary is counted twice because it is written twice, once before
                // each part; the additions must follow the exact write order, or the declared
                // length will not match the bytes sent.
                contentLength += LeadingBoundaryBytes.Length;
                contentLength += HeaderBytes.Length;
                contentLength += lobjFileStream.Length;
                contentLength += TrailingBoundaryBytes.Length;

                lobjRequest = (HttpWebRequest)HttpWebRequest.Create(mstrRequestURL);
                lobjRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // Declaring the length up front lets the body stream without buffering; the
                // request completes only when exactly this many bytes have been written.
                lobjRequest.ContentLength = contentLength;
                lobjRequest.Method = POST_METHOD;
                lobjRequest.KeepAlive = true;
				lobjRequest.Proxy = Helper.CreateProxyFromSettings();
                lobjRequest.Timeout = Int32.MaxValue;

                if (pstrCookie != string.Empty)
                {
                    SetCookie(lobjRequest, pstrCookie);
                }
                lobjStream = lobjRequest.GetRequestStream();
                lobjStream.WriteTimeout = System.Int32.MaxValue;
                // Write the special encapsulation boundary
                lobjStream.Write(LeadingBoundaryBytes, 0, LeadingBoundaryBytes.Length);
                //  Write the name form field
                lobjStream.Write(NameBytes, 0, NameBytes.Length);

                // Write both a "--" before the boundary and an extra
                // crlf to create a blank line after the form data
                lobjStream.Write(LeadingBoundaryBytes, 0, LeadingBoundaryBytes.Length);

                lobjStream.Write(HeaderBytes, 0, HeaderBytes.Length);

                int intBytesRead = 0;

                // The read buffer's length comes from the upload packet size constant.
                byte[] buffer = new byte[Constants.UPLOAD_PACKET_SIZE];

                // The progress total is the full body size, not the file size, so headers and
                // boundaries count too: with a 1000-byte file and 200 bytes of framing, the total
                // is 1200 and the last chunk reports 1000 * 100 / 1200 = 83 percent.
                lngTotalFileSize = lobjRequest.ContentLength;
                larrRecord[0] = lngTotalFileSize;

                while ((intBytesRead = lobjFileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    if (pobjBackgroundWorker.CancellationPending == false)
                    {
                        // The connectivity check runs before every chunk, so a lost connection
                        // stops the upload within one packet.
                        blnConnected = InternetCheckConnection(mstrRequestURL, 1, 0);
                        if (blnConnected == false)
                            break;
                        lngTempProgressBytes += intBytesRead;
                        lobjStream.Write(buffer, 0, intBytesRead);

                        lobjStream.Flush();

                        // The clamp keeps the reported bytes from exceeding the total, so the
                        // percentage never goes above 100.
                        if (lngTempProgressBytes > lngTotalFileSize)
                        {
                            lngTempProgressBytes = lngTotalFileSize;
                        }
                        larrRecord[1] = lngTempProgressBytes;

                        if (pobjBackgroundWorker.WorkerReportsProgress)
                        {
                            // The percentage is computed in long arithmetic before converting, so
                            // 100 * 600 / 1200 gives 50; larrRecord passes the total and the bytes
                            // sent as user state.
                            pobjBackgroundWorker.ReportProgress(Convert.ToInt32(100 * lngTempProgressBytes / lngTotalFileSize), larrRecord);
                        }
                    }
                    else
                    {
                        // This exception is caught by the general catch below, which stores
                        // "Operation Cancelled" in pstrResponse without rethrowing, after which
                        // execution still continues to the response read.
                        throw new Exception("Operation Cancelled");
                    }
                }
                lobjFileStream.Close();
                if (blnConnected == true)
                {
                    //Write out the trailing boundary
                    lobjStream.Write(TrailingBoundaryBytes, 0, TrailingBoundaryBytes.Length);
                    // Closing the request stream after the trailing boundary completes the
                    // declared Content-Length.
                    lobjStream.Close();
                }
                else
                {
                    // The status NameResolutionFailure makes the WebException handler below put
                    // "NameResolutionFailure" in pstrResponse before rethrowing.
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }
            }
            catch (WebException lobjWebException)
            {
                if (lobjWebException.Response != null)
                {
                    StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
                else
                {
                    // Without a server response, the status name (for example "Timeout") is stored
                    // rather than the message, and SoldaFenWrapper compares against such names.
                    pstrResponse = lobjWebException.Status.ToString();
                }
                throw;
            }
            catch (Exception lobjException)
            {
                pstrResponse = lobjException.Message.ToString();
            }
            finally
            {
                if (lobjFileStream != null)
                {
                    lobjFileStream.Close();
                }
                if (lobjStream != null)
                {
                    lobjStream.Flush();
                    lobjStream.Close();
                }
            }
            try
            {
                // The response is requested only after the body stream has been closed in the
                // finally block above.
                lobjWebResponse = (HttpWebResponse)lobjRequest.GetResponse();

                if (lobjRequest != null && lobjRequest.HaveResponse && lobjWebResponse != null)
                {
                    using (StreamReader reader = new StreamReader(lobjWebResponse.GetResponseStream()))
                    {
                        lstrResponseText = reader.ReadToEnd();
                        reader.Close();
                    }
                }
            }
            catch (WebException lobjWebException)
            {
                if (lobjWebException.Response != null)
                {
                    StreamReader reader = new StreamReader(lobjWebException.Response.GetResponseStream());
                    pstrResponse = reader.ReadToEnd();
                }
                else
                {
                    // As in the upload phase, the status name rather than the message is stored
                    // before rethrowing.
                    pstrResponse = lobjWebException.Status.ToString();
                }
                throw;
            }
            catch (Exception)
            {


            }
            finally
            {
                if (lobjWebResponse != null)
                {
                    lobjWebResponse.Close();
                    lobjWebResponse = null;
                }
                lobjRequest = null;
            }
            // Empty when the response read failed with a non-web exception.
            return lstrResponseText;
        }

        /// <summary>
        /// Splits the cookie at the first "=", so "sid=a=b" becomes name "sid" and value "a=b", and
        /// scopes it to ServerURL. A string without "=" or an unparsable ServerURL throws inside
        /// the try, and the request goes out with no cookie.
        /// </summary>
        private void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                cookieContainer.Add(new Uri(ServerURL), new Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")), pstrCookie.Substring(pstrCookie.IndexOf("=") + 1)));
                pobjRequest.CookieContainer = cookieContainer;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the "_felix_session_id=..." segment of the Set-Cookie header, for example "x=1;
        /// _felix_session_id=abc; path=/" gives "_felix_session_id=abc". It returns empty when no
        /// segment matches, or when the header is missing and the Trim call throws.
        /// </summary>
        private string ReadCookie(HttpWebResponse pobjResponse)
        {
            try
            {
                string lstrCookieValue = string.Empty;
                string[] lstrCookies = pobjResponse.Headers[COOKIE_HEADER].Trim().Split(';');
                foreach (var lstrCookie in lstrCookies)
                {
                    if (lstrCookie.Contains("_felix_session_id="))
                    {
                        lstrCookieValue = lstrCookie.Substring(lstrCookie.IndexOf("_felix_session_id")).Trim();
                        break;
                    }
                }
                return lstrCookieValue;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
