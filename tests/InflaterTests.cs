using System;
using System.IO;
using Xunit;

public class InflaterTests
{
    /// <summary>A stream that, like a pipe or a socket, hands out at most one byte per Read.</summary>
    private sealed class TrickleStream : MemoryStream
    {
        public TrickleStream(byte[] buffer) : base(buffer)
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return base.Read(buffer, offset, Math.Min(count, 1));
        }
    }

    [Fact]
    public void StoredBlockSurvivesShortReads()
    {
        // Last-block flag 1 and type 7 in the first byte, then the length XORed with 30219.
        int length = 5 ^ 30219;
        var input = new TrickleStream(new byte[] { 0x0F, (byte)length, (byte)(length >> 8), 1, 2, 3, 4, 5 });
        var output = new MemoryStream();
        Inflater.CopyStream(input, output);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, output.ToArray());
    }
}
