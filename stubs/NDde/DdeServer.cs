// Stand-in for NDde's DDE server (NDde.Server), as the dashboard uses it: it serves one topic of
// a service on the loopback port DdeChannel finds for them, answers requests through OnRequest,
// pushes advise data to the conversations that started an advise loop on the item, and ends
// the conversations on Disconnect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NDde.Server
{
    public abstract class DdeServer
    {
        string m_stringTopic;
        TcpListener m_TcpListener;
        // Conversation writer -> item of its advise loop (null until it starts one).
        Dictionary<BinaryWriter, string> m_Conversations = new Dictionary<BinaryWriter, string>();

        protected DdeServer(string service, string topic)
        {
            m_stringTopic = topic;
            m_TcpListener = new TcpListener(IPAddress.Loopback, DdeChannel.Port(service, topic));
        }

        protected abstract string OnRequest(string item);
        protected virtual void OnStartAdvise(string item) { }

        public void Register()
        {
            m_TcpListener.Start();
            new Thread(() => { try { while (true) { TcpClient c = m_TcpListener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } } catch (SocketException) { } }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient TcpClient_in)
        {
            BinaryReader l_BinaryReader = new BinaryReader(TcpClient_in.GetStream());
            BinaryWriter l_BinaryWriter = new BinaryWriter(TcpClient_in.GetStream());
            string l_stringKind, l_stringItem; byte[] l_Data;
            try
            {
                while (DdeChannel.Read(l_BinaryReader, out l_stringKind, out l_stringItem, out l_Data))
                {
                    byte[] l_Reply = new byte[0];
                    if (l_stringKind == "CONNECT" && l_stringItem != m_stringTopic) break;
                    if (l_stringKind == "REQUEST") l_Reply = Encoding.UTF8.GetBytes(OnRequest(l_stringItem));
                    lock (m_Conversations)
                    {
                        if (l_stringKind == "CONNECT" || l_stringKind == "ADVISE") m_Conversations[l_BinaryWriter] = l_stringKind == "ADVISE" ? l_stringItem : null;
                        DdeChannel.Write(l_BinaryWriter, "OK", l_stringItem, l_Reply);
                    }
                    if (l_stringKind == "ADVISE") OnStartAdvise(l_stringItem);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            lock (m_Conversations) m_Conversations.Remove(l_BinaryWriter);
            TcpClient_in.Close();
        }

        public void Advise(string item, byte[] data)
        {
            lock (m_Conversations)
                foreach (KeyValuePair<BinaryWriter, string> l_Conversation in m_Conversations)
                    if (l_Conversation.Value == item) DdeChannel.Write(l_Conversation.Key, "ADVISE", item, data);
        }

        public void Disconnect()
        {
            lock (m_Conversations)
            {
                foreach (BinaryWriter l_BinaryWriter in m_Conversations.Keys) l_BinaryWriter.BaseStream.Close();
                m_Conversations.Clear();
            }
        }
    }
}
