// Stand-in for NDde's DDE client (NDde.Client). A conversation runs over a TCP socket on this
// machine's loopback address; the port is found from the service and topic (DdeChannel), and
// the partner is NDde.Server.DdeServer of this stand-in.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NDde.Client
{
    public class DdeAdviseEventArgs : EventArgs
    {
        public DdeAdviseEventArgs(string item, byte[] data) { Item = item; Data = data; }
        public string Item { get; private set; }
        public byte[] Data { get; private set; }
    }

    public class DdeDisconnectedEventArgs : EventArgs
    {
    }

    public class DdeClient
    {
        string m_stringService, m_stringTopic;
        TcpClient m_TcpClient;
        BinaryWriter m_BinaryWriter;
        BlockingCollection<byte[]> m_Replies = new BlockingCollection<byte[]>();
        // DDE calls back on the thread that made the client (through its message loop).
        SynchronizationContext m_SynchronizationContext = SynchronizationContext.Current;

        public event EventHandler<DdeAdviseEventArgs> Advise;
        public event EventHandler<DdeDisconnectedEventArgs> Disconnected;

        public DdeClient(string service, string topic)
        {
            m_stringService = service;
            m_stringTopic = topic;
        }

        public void Connect()
        {
            m_TcpClient = new TcpClient();
            m_TcpClient.Connect(IPAddress.Loopback, DdeChannel.Port(m_stringService, m_stringTopic));
            m_BinaryWriter = new BinaryWriter(m_TcpClient.GetStream());
            BinaryReader l_BinaryReader = new BinaryReader(m_TcpClient.GetStream());
            new Thread(() => Receive(l_BinaryReader)) { IsBackground = true }.Start();
            Call("CONNECT", m_stringTopic, 10000);
        }

        public string Request(string item, int timeout)
        {
            return Encoding.UTF8.GetString(Call("REQUEST", item, timeout));
        }

        /// <summary>
        /// The format and hot arguments are ignored in this stub, and every advise frame carries
        /// its data to the Advise event.
        /// </summary>
        public void StartAdvise(string item, int format, bool hot, int timeout)
        {
            Call("ADVISE", item, timeout);
        }

        byte[] Call(string stringKind, string stringItem, int timeout)
        {
            DdeChannel.Write(m_BinaryWriter, stringKind, stringItem, new byte[0]);
            byte[] l_Reply;
            // A missed answer, a refused call or an ended conversation all throw TimeoutException
            // here, where NDde reports failed calls with DdeException; Connect also lets a
            // SocketException through when no server listens on the port.
            if (!m_Replies.TryTake(out l_Reply, timeout) || l_Reply == null)
                throw new TimeoutException(String.Format("DDE {0} {1} got no answer from {2}|{3}.", stringKind, stringItem, m_stringService, m_stringTopic));
            return l_Reply;
        }

        // Replies go to the waiting call, advises to the Advise event; the end of the socket is
        // the end of the conversation.
        void Receive(BinaryReader BinaryReader_in)
        {
            try
            {
                string l_stringKind, l_stringItem; byte[] l_Data;
                while (DdeChannel.Read(BinaryReader_in, out l_stringKind, out l_stringItem, out l_Data))
                {
                    if (l_stringKind == "ADVISE")
                    {
                        DdeAdviseEventArgs l_Args = new DdeAdviseEventArgs(l_stringItem, l_Data);
                        Raise(() => { EventHandler<DdeAdviseEventArgs> l_Advise = Advise; if (l_Advise != null) l_Advise(this, l_Args); });
                    }
                    else m_Replies.Add(l_stringKind == "OK" ? l_Data : null);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            m_Replies.Add(null);
            Raise(() => { EventHandler<DdeDisconnectedEventArgs> l_Disconnected = Disconnected; if (l_Disconnected != null) l_Disconnected(this, new DdeDisconnectedEventArgs()); });
        }

        void Raise(Action Action_in)
        {
            if (m_SynchronizationContext == null) Action_in();
            else m_SynchronizationContext.Post(o => Action_in(), null);
        }
    }
}
