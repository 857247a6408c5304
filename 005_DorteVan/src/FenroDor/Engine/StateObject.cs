using System;
using System.Text;
using System.Net.Sockets;

namespace FenroDor.Engine
{
    public class StateObject
    {
        // Size of receive buffer.
        public const int BufferSize = 1024;
        // The socket the reads come from.
        public Socket WorkSocket;
        // Receive buffer.
        public byte[] Buffer = new byte[BufferSize];
        // Received data string.
        public StringBuilder Sb = new StringBuilder();
        // Keeps a UTF-8 character split across two reads whole.
        public Decoder Decoder = Encoding.UTF8.GetDecoder();
    }
}
