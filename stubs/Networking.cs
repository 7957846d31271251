// Stands in for UnityEngine.Networking (UNet messages): packed 7-bit varint writer and reader.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class MsgType
    {
        public const short Highest = 47;
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkWriter
    {
        readonly List<byte> bytes = new List<byte>();

        /// <summary>
        /// Writes a 7-bit continuation varint here; UNet's packed encoding uses a different byte
        /// scheme, so output bytes differ from Unity's.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            for (; value >= 0x80; value >>= 7) bytes.Add((byte)(value | 0x80));
            bytes.Add((byte)value);
        }

        public byte[] ToArray() => bytes.ToArray();
    }

    public class NetworkReader
    {
        readonly byte[] bytes;
        int pos;

        public NetworkReader(byte[] buffer) { bytes = buffer; }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = bytes[pos++];
                value |= (uint)(b & 0x7f) << shift;
                if (b < 0x80) return value;
            }
        }
    }
}
