/*
 * Bundles the listener, socket, network stream, writer and reader of one connection so they travel
 * as one value, as in SrvrFileConn's nested channels dictionary; the parameterless constructor
 * leaves every field null.
 */
using System.Net.Sockets;
using System.IO;

namespace LilyPad
{
    public class commObjects
    {
        public TcpListener server;
        public Socket sock;
        public NetworkStream netStream;
        public StreamWriter streamWriter;
        public StreamReader streamReader;

        public commObjects()
        {
            server = null;
            sock = null;
            netStream = null;
            streamWriter = null;
            streamReader = null;
        }

        public commObjects(TcpListener server, Socket sock, NetworkStream netStream, StreamWriter streamWriter, StreamReader streamReader)
        {
            this.server = server;
            this.sock = sock;
            this.netStream = netStream;
            this.streamWriter = streamWriter;
            this.streamReader = streamReader;
        }
    }
}
