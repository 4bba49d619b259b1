/*
 * Round-trips byte arrays, a string and a pair of strings through MATCompression and checks the
 * marker byte each input length gets. It also checks that repetitive data at least halves in the
 * compressing bands, and that Decompress returns false, and DecompressString null, for null, empty
 * or unrecognised input.
 */
using System;
using System.Linq;
using BelroTia;
using Xunit;

namespace MATCommunicationClientLibrary.Tests
{
    public class CompressionTests
    {
        // Each size band takes its own path: as it is, marker 0 (plain), marker 2 (MiniLZO), marker 1 (GZip).
        [Theory]
        [InlineData(5, -1)]
        [InlineData(49, 0)]
        [InlineData(600, 2)]
        [InlineData(5000, 1)]
        public void BytesRoundTripThroughTheirSizeBand(int length, int marker)
        {
            // i % 7 * 31 cycles through 0, 31, 62, 93, 124, 155, 186, a seven-byte period that a
            // compressor can shrink well.
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i % 7 * 31)).ToArray();

            byte[] blob = MATCompression.Compress(data);

            // A marker of -1 means the blob must equal the input byte for byte, with no marker
            // added.
            if (marker < 0)
            {
                Assert.Equal(data, blob);
            }
            else
            {
                Assert.Equal(marker, blob[0]);
            }
            // Only markers above 0 are held to shrinking; marker 0 is only checked for its first
            // byte and the round trip.
            if (marker > 0)
            {
                Assert.True(blob.Length < data.Length / 2, "repetitive data must shrink");
            }
            byte[] back;
            Assert.True(MATCompression.Decompress(blob, out back));
            Assert.Equal(data, back);
        }

        [Fact]
        public void TextRoundTrips()
        {
            string text = "<MATUSER id=\"1\" name=\"alice\" description=\"" + new string('x', 300) + "\" />";

            Assert.Equal(text, MATCompression.DecompressString(MATCompression.Compress(text)));
        }

        [Fact]
        public void TwoTextsJoinAndSplitBack()
        {
            string first = "nickname", second = new string('d', 2000);
            string backFirst, backSecond;

            Assert.True(MATCompression.Decompress(MATCompression.Compress(first, second), out backFirst, out backSecond));

            Assert.Equal(first, backFirst);
            Assert.Equal(second, backSecond);
        }

        [Fact]
        public void DecompressRefusesNullEmptyAndUnknownMarker()
        {
            byte[] buffer;

            Assert.False(MATCompression.Decompress((byte[])null, out buffer));
            Assert.False(MATCompression.Decompress(new byte[0], out buffer));
            // A first byte of 7 matches none of the markers the theory expects, and the decoder is
            // expected to reject it rather than guess.
            Assert.False(MATCompression.Decompress(new byte[] { 7, 1, 2, 3, 4, 5, 6 }, out buffer));
            Assert.Null(MATCompression.DecompressString(new byte[] { 7, 1, 2, 3, 4, 5, 6 }));
        }
    }
}
