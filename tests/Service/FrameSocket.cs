/*
 * Wraps a loopback TCP connection in a background reader that splits incoming UTF-8 text at each
 * '\0' and queues the pieces, so a test can wait for frames one at a time. Connect and Accept both
 * end in the private constructor, which starts the reader thread at once. Next and
 * NextStartingWith take from the shared queue, and WaitClosed waits on the event the reader sets
 * when its loop ends. Send writes text exactly as given, so callers add the terminator themselves.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FenroDor.Tests.Service
{
    /// <summary>
    /// A loopback TCP peer speaking the service's framing ('\0'-terminated UTF-8 text): a local
    /// client, or (through Listen) the upstream push server.
    /// </summary>
    internal sealed class FrameSocket : IDisposable
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        /// <summary>
        /// Only the reader thread adds to it and only Next takes from it; TryTake with a timeout
        /// lets the test thread wait without polling.
        /// </summary>
        private readonly BlockingCollection<string> frames = new BlockingCollection<string>();
        /// <summary>
        /// Set once the read loop stops, whether the peer closed (Read returned 0) or the read
        /// threw.
        /// </summary>
        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();

        private FrameSocket(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        public static FrameSocket Connect(int port)
        {
            var tcp = new TcpClient();
            tcp.Connect(IPAddress.Loopback, port);
            return new FrameSocket(tcp);
        }

        public static FrameSocket Accept(TcpListener listener)
        {
            var accept = listener.AcceptTcpClientAsync();
            // Waits at most ten seconds for a peer, so a peer that never connects makes the test
            // fail with a TimeoutException instead of hanging.
            if (!accept.Wait(TimeSpan.FromSeconds(10)))
                throw new TimeoutException("no connection");
            return new FrameSocket(accept.Result);
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port; it is read back and the
            // listener released so the caller can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Send(string text)
        {
            // No terminator is added: sending "a" and then "b\0" yields the single frame "ab".
            byte[] data = Encoding.UTF8.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>The next frame (without its '\0'), or null after the timeout.</summary>
        public string Next(int milliseconds = 5000)
        {
            string frame;
            return frames.TryTake(out frame, milliseconds) ? frame : null;
        }

        /// <summary>Skips frames until one starts with prefix; null after the timeout.</summary>
        public string NextStartingWith(string prefix, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                // Each wait gets only the time left, at least 1 ms; frames that do not match are
                // taken off the queue and lost.
                string frame = Next((int)Math.Max(1, (end - DateTime.Now).TotalMilliseconds));
                if (frame != null && frame.StartsWith(prefix))
                    return frame;
            }
            return null;
        }

        private void ReadLoop()
        {
            // The Decoder keeps an unfinished multi-byte sequence between reads, so the two bytes
            // of 'é' split across two Reads come out as one character.
            var decoder = Encoding.UTF8.GetDecoder();
            var text = new StringBuilder();
            var buffer = new byte[4096];
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var chars = new char[decoder.GetCharCount(buffer, 0, read)];
                    decoder.GetChars(buffer, 0, read, chars, 0);
                    text.Append(chars);
                    int end;
                    // For example, the text "ab\0c\0d" queues "ab" and "c" and keeps "d" until a
                    // later read brings its '\0'.
                    while ((end = text.ToString().IndexOf('\0')) >= 0)
                    {
                        frames.Add(text.ToString(0, end));
                        text.Remove(0, end + 1);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached both on a clean close and after the swallowed exception, so WaitClosed
            // returns true either way.
            closed.Set();
        }

        /// <summary>True once the other side has closed the connection.</summary>
        public bool WaitClosed(int milliseconds = 5000)
        {
            return closed.Wait(milliseconds);
        }

        public void Dispose()
        {
            // Closing the client makes the pending Read fail, which ends the read loop.
            client.Close();
        }
    }
}
