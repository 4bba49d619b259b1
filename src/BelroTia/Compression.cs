using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

using System.Security.Cryptography;
using System.Text;

namespace BelroTia
{
    /// <summary>
    /// Contains utilities to compress and decompress binary data and text
    /// using GZIP or MiniLZO. Two concatenated embedded buffers are supported for encoded blobs.
    /// 
    /// Notes: 
    /// 
    ///     (1) Blobs of 6 bytes or more start with a marker byte: 0 for uncompressed data, 1 for GZIP followed by a
    ///     32 bit integer indicating the length of the uncompressed data, 2 for MiniLZO.
    ///     
    /// </summary>
    public class MATCompression
    {

        #region Buffer Merge/Split Utilities

        /// <summary>
        /// Join two buffers together. The first four bytes contains the integer length of the first buffer or 0. Put any reasonable checks outside this routine.
        /// </summary>
        /// <param name="buffer1"></param>
        /// <param name="buffer2"></param>
        /// <returns></returns>
        public static byte[] JoinBuffers(byte[] buffer1, byte[] buffer2)
        {
            // The layout is [4-byte length of buffer1][buffer1][buffer2]. BitConverter writes the
            // length in machine byte order. For example, 3 and 2 bytes give 4 + 3 + 2 = 9 bytes.
            MemoryStream ms = new MemoryStream();
            if (buffer1 != null)
            {
                ms.Write(System.BitConverter.GetBytes(buffer1.Length), 0, 4);
                ms.Write(buffer1, 0, buffer1.Length);
            }
            else
            {
                // A null buffer1 is written as length 0, so SplitBuffers returns null for both a
                // null and an empty first buffer.
                ms.Write(System.BitConverter.GetBytes(0), 0, 4);
            }
            if (buffer2 != null)
            {
                ms.Write(buffer2, 0, buffer2.Length);
            }
            return ms.ToArray();
        }



        /// <summary>
        /// Split a joined buffer. If buffers are null or there is an error, the flag is sent to false
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="buffer1"></param>
        /// <param name="buffer2"></param>
        /// <returns></returns>
        public static bool SplitBuffers(byte[] buffer, out byte[] buffer1, out byte[] buffer2)
        {
            buffer1 = null;
            buffer2 = null;
            if (buffer == null)
            {
                return false;
            }
            // Fewer than 4 bytes cannot hold the length prefix.
            if (buffer.Length < 4)
            {
                return false;
            }
            int len1 = System.BitConverter.ToInt32(buffer, 0);
            if (len1 > (buffer.Length - 4)) //sanity
            {
                return false;
            }

            MemoryStream ms = new MemoryStream();
            ms.Write(buffer, 4, buffer.Length - 4);
            ms.Position = 0;

            // A zero length leaves buffer1 null instead of an empty array.
            if (len1 > 0)
            {
                buffer1 = new byte[len1];
                ms.Read(buffer1, 0, len1);
            }
            // Whatever follows the first buffer is buffer2. When nothing follows, buffer2 stays
            // null.
            if ((buffer.Length - 4 - len1) > 0)
            {
                buffer2 = new byte[buffer.Length - 4 - len1];
                ms.Read(buffer2, 0, buffer.Length - 4 - len1);
            }
            return true;
        }

        #endregion Buffer Merge/Split Utilities

        #region Data Type Conversions

        /// <summary>
        /// Get Binary Data from Text String
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] Text2Binary(string str)
        {
            // Null text gives null, which Compress passes through as null.
            if (str == null)
            {
                return null;
            }
            return System.Text.Encoding.UTF8.GetBytes(str);
        }


        /// <summary>
        /// Get Text String from Binary Data
        /// </summary>
        /// <param name="dBytes"></param>
        /// <returns></returns>
        public static string Binary2Text(byte[] dBytes)
        {
            if (dBytes == null)
            {
                return null;
            }
            return System.Text.Encoding.UTF8.GetString(dBytes);
        }
        #endregion Data Type Conversions

        #region Compression and Decompression Utilities
        /// <summary>
        /// Compress binary data. The output can be re-constituted by the decompression
        /// algorithm. A marker is added to guarantee losless encoding even if the
        /// inputs are incompressible.
        /// </summary>
        /// <param name="binaryData"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] binaryData)
        {
            if (binaryData == null)
            {
                return null;
            }
            // Inputs under 6 bytes are returned unmarked. Decompress returns any blob under 6
            // bytes unchanged, so no marker is needed for them. For example, 5 bytes in give the
            // same 5 bytes out.
            if (binaryData.Length < 6)
            {
                byte[] binCopy = new byte[binaryData.Length];
                binaryData.CopyTo(binCopy, 0);
                return binCopy;
            }

            // For 6 to 49 bytes, a 0 marker is put before the raw data, for example 10 bytes
            // become 11. Every marked blob is therefore at least 7 bytes long and never looks like
            // an unmarked short one.
            if (binaryData.Length < 50)
            {
                byte[] binCopy = new byte[binaryData.Length + 1];
                binCopy[0] = System.Convert.ToByte(0);
                binaryData.CopyTo(binCopy, 1);
                return binCopy;
            }

            MemoryStream ms = new MemoryStream();

            // Inputs over 1000 bytes use GZip with a 5-byte header (marker 1, then the 4-byte
            // uncompressed length). Inputs of 50 to 1000 bytes use MiniLZO with marker 2.
            if (binaryData.Length > 1000)
            {
                ms.WriteByte(System.Convert.ToByte(1)); //GZip encoded, uncompressed length present                
                ms.Write(System.BitConverter.GetBytes(binaryData.Length), 0, 4); //write the uncompressed data length            
                // leaveOpen is true so that closing the GZip stream, which flushes its last block,
                // does not close ms before ToArray.
                GZipStream gzs = new GZipStream(ms, CompressionMode.Compress, true);
                gzs.Write(binaryData, 0, binaryData.Length);
                gzs.Close();
            }
            else
            {
                ms.WriteByte(System.Convert.ToByte(2)); //MiniLZO              
                byte[] comp = MiniLZO.Compress(binaryData);
                ms.Write(comp, 0, comp.Length);
            }

            return ms.ToArray();
        }


        /// <summary>
        /// Compress a block of text.
        /// </summary>
        /// <param name="textData"></param>
        /// <returns></returns>
        public static byte[] Compress(string textData)
        {
            return Compress(Text2Binary(textData));
        }


        /// <summary>
        /// Compress two binary buffers
        /// </summary>
        /// <param name="binaryData_1"></param>
        /// <param name="binaryData_2"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] binaryData_1, byte[] binaryData_2)
        {
            // A null first buffer still yields a 4-byte zero prefix, so the joined result always
            // has a marker or is at least 4 bytes long.
            return Compress(JoinBuffers(binaryData_1, binaryData_2));
        }


        /// <summary>
        /// Join two blocks of text. The first four bytes hold the byte length of the first block of text.
        /// </summary>
        /// <param name="textData_1"></param>
        /// <param name="textData_2"></param>
        /// <returns></returns>
        public static byte[] Compress(string textData_1, string textData_2)
        {
            return Compress(Text2Binary(textData_1), Text2Binary(textData_2));
        }


        /// <summary>
        /// Join binary data with textdata
        /// </summary>
        /// <param name="textData"></param>
        /// <param name="binaryData"></param>
        /// <returns></returns>
        public static byte[] Compress(string textData, byte[] binaryData)
        {
            return Compress(Text2Binary(textData), binaryData);
        }


        /// <summary>
        /// Decompress a blob into a single byte array.
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static bool Decompress(byte[] gzBuffer, out byte[] buffer)
        {
            buffer = null;
            if (gzBuffer == null)
            {
                return false;
            }
            // An empty blob counts as a failure.
            if (gzBuffer.Length < 1)
            {
                return false;
            }
            // Blobs under 6 bytes carry no marker and are copied unchanged, matching Compress.
            if (gzBuffer.Length < 6)
            {
                buffer = new Byte[gzBuffer.Length];
                gzBuffer.CopyTo(buffer, 0);
                return true;
            }

            byte id = gzBuffer[0];
            if (id == 0)
            {
                buffer = new Byte[gzBuffer.Length - 1];
                System.Buffer.BlockCopy(gzBuffer, 1, buffer, 0, gzBuffer.Length - 1);
                return true;
            }

            if (id == 1) //GZip
            {
                // The uncompressed length comes from bytes 1 to 4, in machine byte order, as
                // Compress wrote it.
                int uncompressed_len = System.BitConverter.ToInt32(gzBuffer, 1);
                // A zero or negative length is rejected before any output is allocated.
                if (uncompressed_len <= 0)
                {
                    return false;
                }

                MemoryStream ms = new MemoryStream();
                ms.Write(gzBuffer, 5, gzBuffer.Length - 5);
                ms.Position = 0;
                GZipStream gzs = new GZipStream(ms, CompressionMode.Decompress);
                MemoryStream output = new MemoryStream();
                byte[] chunk = new byte[81920];
                int remaining = uncompressed_len;
                int read;
                // At most uncompressed_len bytes are read, in chunks of up to 81920. Any bytes the
                // stream holds beyond that length are ignored.
                while (remaining > 0 && (read = gzs.Read(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
                {
                    output.Write(chunk, 0, read);
                    remaining -= read;
                }
                // If the stream ended before the stated length was reached, the whole decode fails
                // and buffer stays null.
                if (remaining > 0)
                {
                    return false;
                }
                buffer = output.ToArray();
                return true;
            }

            if (id == 2)
            {
                // MiniLZO gets everything after the marker byte.
                byte[] data = new byte[gzBuffer.Length - 1];
                System.Buffer.BlockCopy(gzBuffer, 1, data, 0, gzBuffer.Length - 1);
                buffer = MiniLZO.Decompress(data);
                return true;
            }
            // An unknown marker is a failure.
            return false;
        }


        /// <summary>
        /// Decompress a blob into a block of text.
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <param name="textData"></param>
        /// <returns></returns>
        public static bool Decompress(byte[] gzBuffer, out string textData)
        {
            textData = null;
            byte[] buffer;
            if (!Decompress(gzBuffer, out buffer))
            {
                return false;
            }
            // UTF-8 decoding, the reverse of Text2Binary.
            textData = Binary2Text(buffer);
            return true;
        }


        /// <summary>
        /// Decompress a blob that holds two byte arrays. An integer length prefix separates the binary data
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <param name="binaryData_1"></param>
        /// <param name="binaryData_2"></param>
        /// <returns></returns>
        public static bool Decompress(byte[] gzBuffer, out byte[] binaryData_1, out byte[] binaryData_2)
        {
            binaryData_1 = null;
            binaryData_2 = null;
            byte[] buffer;
            if (!Decompress(gzBuffer, out buffer))
            {
                return false;
            }
            // The blob must hold a JoinBuffers layout. A decoded buffer under 4 bytes, or one
            // whose prefix exceeds the data, fails here.
            return SplitBuffers(buffer, out binaryData_1, out binaryData_2);
        }


        /// <summary>
        /// Decompress a blob that holds two blocks of text. An integer length prefix separates the data
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <param name="textData_1"></param>
        /// <param name="textData_2"></param>
        /// <returns></returns>
        public static bool Decompress(byte[] gzBuffer, out string textData_1, out string textData_2)
        {
            textData_1 = null;
            textData_2 = null;
            byte[] buffer1, buffer2;
            if (!Decompress(gzBuffer, out buffer1, out buffer2))
            {
                return false;
            }
            // A missing part comes back as a null string.
            textData_1 = Binary2Text(buffer1);
            textData_2 = Binary2Text(buffer2);
            return true;
        }

        /// <summary>
        /// Decompress a blob that holds text and binary data. An integer length prefix separates the data
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <param name="textData"></param>
        /// <param name="binaryData"></param>
        /// <returns></returns>
        public static bool Decompress(byte[] gzBuffer, out string textData, out byte[] binaryData)
        {
            textData = null;
            binaryData = null;
            byte[] buffer;
            // The first part is decoded as UTF-8 text and the second stays binary, mirroring
            // Compress(string, byte[]).
            if (!Decompress(gzBuffer, out buffer, out binaryData))
            {
                return false;
            }
            textData = Binary2Text(buffer);
            return true;
        }

        /// <summary>
        /// Decompress a blob and return null on error.
        /// </summary>
        /// <param name="gzBuffer"></param>
        /// <returns></returns>
        public static String DecompressString(byte[] gzBuffer)
        {
            // Null is returned both for a failed decode and for a null blob.
            String gzString;
            if (Decompress(gzBuffer, out gzString) == true)
            {
                return gzString;
            }
            else
            {
                return null;
            }
        }
        #endregion Compression and Decompression Utilities
    }
}
