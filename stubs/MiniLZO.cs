// Stand-in for MiniLZO, the C# port of miniLZO that Compression.cs calls (outside code, not in this
// repository). It hands the work on to Debian's liblzo2 (package liblzo2-2): LZO1X-1 compression and
// safe decompression. Decompress is given no length, so Compress puts the original length (4 bytes)
// in front of the compressed bytes.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BelroTia
{
    internal static class MiniLZO
    {
        private const String LZO_LIBRARY = "liblzo2.so.2";

        [DllImport(LZO_LIBRARY)]
        private static extern int lzo1x_1_compress(byte[] src, UIntPtr src_len, byte[] dst, ref UIntPtr dst_len, byte[] wrkmem);

        [DllImport(LZO_LIBRARY)]
        private static extern int lzo1x_decompress_safe(byte[] src, UIntPtr src_len, byte[] dst, ref UIntPtr dst_len, IntPtr wrkmem);

        public static byte[] Compress(byte[] src)
        {
            byte[] compressed = new byte[src.Length + src.Length / 16 + 64 + 3];
            UIntPtr compressedLength = new UIntPtr((uint)compressed.Length);
            int result = lzo1x_1_compress(src, new UIntPtr((uint)src.Length), compressed, ref compressedLength, new byte[16384 * IntPtr.Size]);
            if (result != 0)
            {
                throw new InvalidOperationException("MiniLZO: compression failed (" + result + ")");
            }
            byte[] dst = new byte[4 + (int)compressedLength.ToUInt32()];
            BitConverter.GetBytes(src.Length).CopyTo(dst, 0);
            Buffer.BlockCopy(compressed, 0, dst, 4, dst.Length - 4);
            return dst;
        }

        public static byte[] Decompress(byte[] src)
        {
            int length = BitConverter.ToInt32(src, 0);
            byte[] compressed = new byte[src.Length - 4];
            Buffer.BlockCopy(src, 4, compressed, 0, compressed.Length);
            byte[] dst = new byte[length];
            UIntPtr dstLength = new UIntPtr((uint)length);
            int result = lzo1x_decompress_safe(compressed, new UIntPtr((uint)compressed.Length), dst, ref dstLength, IntPtr.Zero);
            if (result != 0 || dstLength.ToUInt32() != (uint)length)
            {
                throw new InvalidDataException("MiniLZO: corrupt data (" + result + ")");
            }
            return dst;
        }
    }
}
