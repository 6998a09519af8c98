// Stand-in for Windows.Storage.Streams (WinRT): IBuffer and the DataWriter/DataReader pair that
// turn byte arrays into buffers and back.
using System;
using System.Collections.Generic;

namespace Windows.Storage.Streams
{
    public partial interface IBuffer
    {
        uint Length { get; }
    }

    public partial class Buffer : IBuffer
    {
        internal readonly byte[] Bytes;

        internal Buffer(byte[] bytes)
        {
            Bytes = (byte[])bytes.Clone();
            Length = (uint)bytes.Length;
        }

        public uint Length { get; private set; }

        internal byte[] ToArray()
        {
            var copy = new byte[Length];
            Array.Copy(Bytes, copy, Length);
            return copy;
        }
    }

    public partial class DataWriter
    {
        private readonly List<byte> bytes = new List<byte>();

        public void WriteBytes(byte[] value) => bytes.AddRange(value);

        public IBuffer DetachBuffer()
        {
            var buffer = new Buffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }
    }

    public partial class DataReader
    {
        private readonly byte[] bytes;
        private int position;

        private DataReader(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// WinRT's FromBuffer takes any IBuffer, but this stub casts to its own Buffer, so any
        /// other IBuffer throws InvalidCastException.
        /// </summary>
        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(((Buffer)buffer).ToArray());

        public uint UnconsumedBufferLength => (uint)(bytes.Length - position);

        public void ReadBytes(byte[] value)
        {
            if (value.Length > UnconsumedBufferLength)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }
            Array.Copy(bytes, position, value, 0, value.Length);
            position += value.Length;
        }
    }
}
