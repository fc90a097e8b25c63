// Stand-in for NDde: the local channel that carries a DDE conversation (DDE itself is a Windows
// message protocol). Frames are kind, item and data; the port is a fixed hash of service|topic.
using System;
using System.IO;

namespace NDde
{
    public static class DdeChannel
    {
        public static int Port(string stringService_in, string stringTopic_in)
        {
            uint l_uintHash = 2166136261;
            foreach (char c in stringService_in + "|" + stringTopic_in) l_uintHash = unchecked((l_uintHash ^ c) * 16777619);
            return 20000 + (int)(l_uintHash % 40000);
        }

        public static void Write(BinaryWriter BinaryWriter_in, string stringKind_in, string stringItem_in, byte[] Data_in)
        {
            BinaryWriter_in.Write(stringKind_in);
            BinaryWriter_in.Write(stringItem_in);
            BinaryWriter_in.Write(Data_in.Length);
            BinaryWriter_in.Write(Data_in);
            BinaryWriter_in.Flush();
        }

        public static bool Read(BinaryReader BinaryReader_in, out string stringKind_out, out string stringItem_out, out byte[] Data_out)
        {
            stringKind_out = stringItem_out = null; Data_out = null;
            try { stringKind_out = BinaryReader_in.ReadString(); }
            catch (EndOfStreamException) { return false; }
            stringItem_out = BinaryReader_in.ReadString();
            Data_out = BinaryReader_in.ReadBytes(BinaryReader_in.ReadInt32());
            return true;
        }
    }
}
