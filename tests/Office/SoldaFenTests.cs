/*
 * Drives SoldaFen.GetResponse against LoopbackHttpServer and checks both sides of each exchange.
 * On the server side it checks the path and query the request reached and the Cookie header it
 * carried. On the caller side it checks the session cookie the ref string ends up holding, and
 * that a gzip-encoded body comes back as plain text.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using OfficeConnectUI;
using Xunit;

namespace FenroDor.Tests.Office
{
    public class SoldaFenTests
    {
        [Fact]
        public void GetResponse_SendsTheSessionCookieToTheRequestUrl()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) => LoopbackHttpServer.Write(response, "{\"ok\":1}")))
            {
                string cookie = "_felix_session_id=abc123";
                string response;
                // SoldaFen takes the site URL and the full request URL, and the body is the return
                // value. The cookie passed by ref must come back unchanged when the server sets
                // none.
                string body = new SoldaFen(server.Url, server.Url + "/api/files/7.json?x=1").GetResponse("GET", string.Empty, ref cookie, out response);

                Assert.Equal("{\"ok\":1}", body);
                Assert.Equal("/api/files/7.json?x=1", server.Requests[0].PathAndQuery);
                Assert.Equal("_felix_session_id=abc123", server.Requests[0].Cookie);
                Assert.Equal("_felix_session_id=abc123", cookie);
            }
        }

        [Fact]
        public void GetResponse_WithoutCookie_TakesTheSessionCookieTheServerSets()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) =>
            {
                // The Set-Cookie value has another cookie first and a path attribute after, so
                // GetResponse must pick out just the session pair to match the asserted value.
                response.Headers.Add("Set-Cookie", "theme=dark; _felix_session_id=s-42; path=/");
                LoopbackHttpServer.Write(response, "{}");
            }))
            {
                string cookie = string.Empty;
                string response;
                new SoldaFen(server.Url, server.Url + "/api/post_login.json").GetResponse("POST", string.Empty, ref cookie, out response);

                // With an empty cookie string, no Cookie header is sent at all.
                Assert.Null(server.Requests[0].Cookie);
                Assert.Equal("_felix_session_id=s-42", cookie);
            }
        }

        [Fact]
        public void GetResponse_UnpacksAGzipBody()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer((request, response) =>
            {
                MemoryStream packed = new MemoryStream();
                // leaveOpen true keeps packed usable after the gzip stream is disposed, and
                // disposing writes the gzip footer before Length is read.
                using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress, true))
                {
                    byte[] text = Encoding.UTF8.GetBytes("{\"files\":[]}");
                    gzip.Write(text, 0, text.Length);
                }
                // Only this header marks the body as gzip; the assert needs it unpacked back to
                // the JSON text.
                response.Headers.Add("Content-Encoding", "gzip");
                response.ContentLength64 = packed.Length;
                response.OutputStream.Write(packed.ToArray(), 0, (int)packed.Length);
            }))
            {
                string cookie = "_felix_session_id=a";
                string response;
                string body = new SoldaFen(server.Url, server.Url + "/api/folders.json").GetResponse("GET", string.Empty, ref cookie, out response);

                Assert.Equal("{\"files\":[]}", body);
            }
        }
    }
}
