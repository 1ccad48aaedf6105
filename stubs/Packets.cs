// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net PacketWriter and PacketReader: a BinaryWriter
// and a BinaryReader over a MemoryStream, with Vector3 and Quaternion.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Builds a packet. SendData sends its content and clears it.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        MemoryStream Memory
        {
            get { return (MemoryStream)BaseStream; }
        }

        public void Write(Vector3 value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
        }

        public void Write(Quaternion value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
            Write(value.W);
        }

        /// <summary>
        /// Takes the written bytes and empties the writer.
        /// </summary>
        internal byte[] TakeBytes()
        {
            Flush();
            byte[] bytes = Memory.ToArray();
            Memory.SetLength(0);
            Memory.Position = 0;
            return bytes;
        }
    }

    /// <summary>
    /// Reads a received packet. ReceiveData replaces its content with the next packet.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        MemoryStream Memory
        {
            get { return (MemoryStream)BaseStream; }
        }

        public int Length
        {
            get { return (int)Memory.Length; }
        }

        public int Position
        {
            get { return (int)Memory.Position; }
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
        }

        public Quaternion ReadQuaternion()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            float w = ReadSingle();
            return new Quaternion(x, y, z, w);
        }

        /// <summary>
        /// Replaces the content with a packet and rewinds.
        /// </summary>
        internal void SetBytes(byte[] bytes)
        {
            Memory.SetLength(0);
            Memory.Position = 0;
            Memory.Write(bytes, 0, bytes.Length);
            Memory.Position = 0;
        }
    }
}
