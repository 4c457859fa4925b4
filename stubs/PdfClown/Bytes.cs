// Stand-in for PDF Clown's org.pdfclown.bytes.IBuffer: a byte buffer. Not the real library.
namespace org.pdfclown.bytes
{
    public interface IBuffer
    {
        byte[] ToByteArray();
    }

    internal sealed class ByteBuffer : IBuffer
    {
        private readonly byte[] data;

        internal ByteBuffer(byte[] data) { this.data = data ?? new byte[0]; }

        public byte[] ToByteArray() => (byte[])data.Clone();
    }
}
