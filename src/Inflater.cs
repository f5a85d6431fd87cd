/*
 * Decompresses a stream of blocks that are stored, fixed-Huffman or dynamic-Huffman coded with
 * LZ77 back-references. InflateEngine pulls bits through BitReader, reads each block header, then
 * either copies stored bytes or decodes literal/length and distance symbols through the trees in a
 * HuffmanTablePair. Every output byte is also written to SlidingWindow, so back-references can be
 * resolved from it, including ones split across Read calls. CopyStream drives an engine until Read
 * returns 0, and Skip and Drain discard output through the same Read loop.
 */
using System;
using System.IO;

internal sealed class Inflater
{
    /// <summary>
    /// Decompresses all of input into output in 4096-byte pieces; the loop stops when Read returns
    /// 0, which happens once the final block is used up.
    /// </summary>
    public static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        InflateEngine engine = new InflateEngine(input);
        int read;
        while ((read = engine.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }

    /// <summary>
    /// Pull-style decoder that keeps block and pending-copy state between Read calls, so output can
    /// be taken in pieces of any size.
    /// </summary>
    public sealed class InflateEngine
    {
        /// <summary>
        /// Values of the 4-bit block-type field read after the last-block bit.
        /// </summary>
        private const int StoredBlock = 7;
        private const int FixedBlock = 14;
        private const int DynamicBlock = 10;
        /// <summary>
        /// The 16-bit stored-block length field is XORed with this key to give the byte count.
        /// </summary>
        private const int StoredLengthKey = 30219;
        /// <summary>
        /// Literal/length symbol that ends a Huffman-coded block; smaller symbols are literal
        /// bytes, and 257 to 285 are match lengths.
        /// </summary>
        private const int EndOfBlockSymbol = 256;

        private BitReader reader;
        private HuffmanTablePair tables;
        private bool lastBlock;
        /// <summary>
        /// Bytes still to be copied from the current stored block.
        /// </summary>
        private int storedRemaining;
        private bool finished;
        /// <summary>
        /// Bytes of a back-reference not yet emitted because the caller's buffer filled; the next
        /// InflateBlock resumes them first.
        /// </summary>
        private int copyLength;
        /// <summary>
        /// Set once the end-of-block symbol is decoded, so the next InflateBlock returns 0 and Read
        /// fetches a new header.
        /// </summary>
        private bool endOfBlock;
        /// <summary>
        /// History of the output bytes, which CopyMatch reads back to resolve back-references.
        /// </summary>
        private SlidingWindow window = new SlidingWindow(32769);
        /// <summary>
        /// -1 means no block is open, so Read must read a header first.
        /// </summary>
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateEngine(Stream input)
        {
            this.reader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes, moving from block to block. Returns fewer than count only when
        /// the last block has been fully read.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || this.finished)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                while (this.blockType < 0 && !this.finished)
                {
                    // ReadBlockHeader returns false once the block marked last has already been
                    // read, which ends the stream.
                    this.finished = !this.ReadBlockHeader();
                }
                if (this.finished)
                {
                    break;
                }
                int read = this.InflateBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    // A result of 0 means the open block is exhausted, so the next pass reads a
                    // new header.
                    this.blockType = -1;
                }
            }
            return total;
        }

        private bool ReadBlockHeader()
        {
            if (this.lastBlock)
            {
                return false;
            }
            // The first bit marks the final block, and the next four select its type.
            this.lastBlock = this.reader.ReadBits(1) > 0;
            this.blockType = this.reader.ReadBits(4);
            if (this.blockType == StoredBlock)
            {
                // Stored data starts on a byte boundary, after a 16-bit length.
                this.reader.AlignToByte();
                int length = this.reader.ReadBits(16) ^ StoredLengthKey;
                this.storedRemaining = length;
                this.tables = null;
                this.endOfBlock = true;
            }
            else if (this.blockType == FixedBlock)
            {
                this.tables = HuffmanTables.Fixed;
                this.storedRemaining = 0;
                this.endOfBlock = false;
            }
            else if (this.blockType == DynamicBlock)
            {
                HuffmanCode[] litLenCodes;
                HuffmanCode[] distCodes;
                this.ReadDynamicTables(this.reader, out litLenCodes, out distCodes);
                this.storedRemaining = 0;
                // Dynamic blocks send their own code lengths, so the trees are rebuilt for each
                // one.
                this.tables = HuffmanTables.CreateTables(litLenCodes, distCodes);
                this.endOfBlock = false;
            }
            return true;
        }

        /// <summary>
        /// Writes decoded bytes into buffer and returns how many it wrote; 0 means the block has
        /// nothing left.
        /// </summary>
        private int InflateBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (this.blockType == StoredBlock)
            {
                if (this.storedRemaining > 0)
                {
                    // Stored bytes also go into the window so later blocks can refer back to them.
                    // Only the bytes the stream actually delivered are counted.
                    int chunk = this.reader.ReadBytes(buffer, offset, Math.Min(count, this.storedRemaining));
                    this.window.Write(buffer, offset, chunk);
                    this.storedRemaining -= chunk;
                    offset += chunk;
                    count -= chunk;
                }
            }
            else if (!this.endOfBlock)
            {
                // Finishes a back-reference cut short by the previous call before any new symbols
                // are decoded.
                if (this.copyLength > 0)
                {
                    this.CopyMatch(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(this.reader, this.tables.LitLenRoot);
                    this.endOfBlock = symbol == EndOfBlockSymbol;
                    if (this.endOfBlock)
                    {
                        break;
                    }
                    if (symbol < EndOfBlockSymbol)
                    {
                        buffer[offset++] = (byte)symbol;
                        this.window.WriteByte((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        int length = DecodeLength(this.reader, symbol);
                        int distance = DecodeDistance(this.reader, this.tables.DistRoot);
                        this.copyLength = length;
                        this.copyDistance = distance;
                        this.CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }
            return offset - start;
        }

        /// <summary>
        /// Emits up to count bytes of the pending match and also writes them to the window. When
        /// length exceeds distance, the match overlaps its own output, so the distance-long chunk
        /// is repeated: distance 3 and length 7 after "xyz" give xyzxyzx.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(this.copyLength, count);
            // At most distance bytes are fetched, because bytes past that point are not yet in the
            // window.
            byte[] chunk = this.window.GetLastBytes(this.copyDistance, Math.Min(length, this.copyDistance));
            count -= length;
            this.copyLength -= length;
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                this.window.Write(chunk, 0, chunk.Length);
            }
            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            this.window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Discards count output bytes; returns false if the stream ended first.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = this.Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Reads and discards output until the last block is done.
        /// </summary>
        public void Drain()
        {
            byte[] buffer = new byte[1024];
            while (this.Read(buffer, 0, 1024) > 0)
            {
            }
        }

        /// <summary>
        /// Walks from the root one bit at a time until it reaches a leaf.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (node != null && !node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            return node.Symbol;
        }

        /// <summary>
        /// GetLengthBase maps the length symbol to a base value and a count of extra bits, which
        /// are added to that base.
        /// </summary>
        private static int DecodeLength(BitReader reader, int symbol)
        {
            int baseLength;
            int extraBits;
            HuffmanTables.GetLengthBase(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        /// <summary>
        /// The distance symbol indexes DistanceBase and DistanceExtra; any extra bits are added to
        /// the base.
        /// </summary>
        private static int DecodeDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = HuffmanTables.DistanceBase[symbol];
            int extraBits = HuffmanTables.DistanceExtra[symbol];
            if (extraBits <= 0)
            {
                return baseDistance;
            }
            return baseDistance + reader.ReadBits(extraBits);
        }

        private void ReadDynamicTables(BitReader reader, out HuffmanCode[] litLenCodes, out HuffmanCode[] distCodes)
        {
            // Counts of literal/length codes (257 to 288), distance codes (1 to 32) and
            // code-length codes (4 to 19).
            int litLenCount = reader.ReadBits(5) + 257;
            int distCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = HuffmanTables.CodeLengthOrder;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                // Code-length code lengths arrive in the order held in HuffmanTables.CodeLengthOrder. Any that
                // are not sent stay 0.
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }
            HuffmanCode[] codeLengthCodes = HuffmanTables.CreateCodes(codeLengthLengths);
            HuffmanNode codeLengthTree = HuffmanTables.BuildTree(codeLengthCodes);
            // The lengths of both alphabets are read as one sequence, so a repeat run can cross
            // from the literal/length part into the distance part.
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, litLenCount + distCount);
            litLenCodes = new HuffmanCode[litLenCount];
            for (int i = 0; i < litLenCount; i++)
            {
                litLenCodes[i].Length = lengths[i];
            }
            HuffmanTables.AssignCodes(litLenCodes);
            distCodes = new HuffmanCode[distCount];
            for (int i = 0; i < distCount; i++)
            {
                distCodes[i].Length = lengths[i + litLenCount];
            }
            HuffmanTables.AssignCodes(distCodes);
        }

        /// <summary>
        /// Decodes count code lengths with the code-length tree: 0 to 15 are lengths, 16 repeats
        /// the previous one 3 to 6 times, 17 gives 3 to 10 zeros and 18 gives 11 to 138 zeros.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            int i = 0;
            while (i < count)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[i] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    for (int j = 0; j < repeat; j++)
                    {
                        lengths[i + j] = lengths[i - 1];
                    }
                    // Minus one because the i++ below moves past the last entry written.
                    i += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    // Zero runs only advance i, relying on the new array already holding zeros.
                    i += zeros - 1;
                }
                else if (symbol == 18)
                {
                    // Example: extra bits of 20 give 31 zeros.
                    int zeros = reader.ReadBits(7) + 11;
                    i += zeros - 1;
                }
                i++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least-significant first from a byte stream, loading whole bytes only as they are
    /// needed.
    /// </summary>
    private sealed class BitReader
    {
        /// <summary>
        /// Loaded bits: bitCount of them are loaded in all, and bitOffset of those are already
        /// consumed.
        /// </summary>
        private uint bitBuffer;
        private int bitOffset;
        private int bitCount;
        private Stream stream;
        /// <summary>
        /// Running count of bits consumed, including those skipped by AlignToByte and the bytes
        /// taken by ReadBytes.
        /// </summary>
        internal long position;

        internal BitReader(Stream stream)
        {
            this.stream = stream;
        }

        internal int ReadBits(int count)
        {
            this.position += count;
            // Bits still missing after using what is buffered; each stream byte supplies 8.
            int needed = count - (this.bitCount - this.bitOffset);
            while (needed > 0)
            {
                // New bytes go above the bits already loaded. At end of stream ReadByte gives -1,
                // and the checked cast throws OverflowException.
                this.bitBuffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
                this.bitCount += 8;
                needed -= 8;
            }
            // Shifts to the first unread bit and masks to count bits. Example: buffer 0b10110100
            // with offset 2 and count 3 gives 0b101.
            int result = (int)(this.bitBuffer >> this.bitOffset) & ((1 << count) - 1);
            this.bitOffset += count;
            // When everything loaded is used, the buffer resets; otherwise consumed bits are
            // shifted out so bitOffset stays below 8, which keeps a 16-bit read within the 32-bit
            // buffer.
            if (this.bitCount == this.bitOffset)
            {
                this.bitOffset = this.bitCount = 0;
                this.bitBuffer = 0u;
            }
            else if (this.bitOffset >= 8)
            {
                this.bitBuffer >>= this.bitOffset;
                this.bitCount -= this.bitOffset;
                this.bitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Drops the unread buffered bits. ReadBits loads bytes only until a request is met, so
        /// fewer than 8 remain and only the rest of the current byte is skipped.
        /// </summary>
        internal void AlignToByte()
        {
            if (this.bitCount != this.bitOffset)
            {
                this.position += this.bitCount - this.bitOffset;
            }
            this.bitCount = this.bitOffset = 0;
            this.bitBuffer = 0u;
        }

        /// <summary>
        /// Reads straight from the stream, so the bit buffer must be empty, as it is after
        /// AlignToByte followed by ReadBits(16). Stream.Read may return fewer than count bytes, so
        /// it returns how many it read.
        /// </summary>
        internal int ReadBytes(byte[] buffer, int offset, int count)
        {
            int read = this.stream.Read(buffer, offset, count);
            this.position += read << 3;
            return read;
        }
    }

    /// <summary>
    /// Fixed-size ring buffer of the most recent output bytes; writePos is where the next byte
    /// goes.
    /// </summary>
    private sealed class SlidingWindow
    {
        private byte[] buffer;
        private int writePos;
        internal int size;
        internal long totalWritten;

        internal SlidingWindow(int size)
        {
            this.size = size;
            this.buffer = new byte[size];
        }

        internal void WriteByte(byte value)
        {
            this.buffer[this.writePos++] = value;
            if (this.writePos >= this.size)
            {
                this.writePos = 0;
            }
            this.totalWritten++;
        }

        /// <summary>
        /// Copies a span into the ring, wrapping at the end.
        /// </summary>
        internal void Write(byte[] data, int offset, int count)
        {
            this.totalWritten += count;
            // A span at least as large as the window replaces all of it with its last size bytes
            // and restarts at 0.
            if (count >= this.size)
            {
                Array.Copy(data, offset + count - this.size, this.buffer, 0, this.size);
                this.writePos = 0;
                return;
            }
            // Example with size 10, writePos 8 and count 5: 2 bytes go to 8 and 9, 3 go to 0 to 2,
            // and writePos becomes 3.
            if (this.writePos + count > this.size)
            {
                int firstPart = this.size - this.writePos;
                int secondPart = this.writePos + count - this.size;
                Array.Copy(data, offset, this.buffer, this.writePos, firstPart);
                Array.Copy(data, offset + firstPart, this.buffer, 0, secondPart);
                this.writePos = secondPart;
                return;
            }
            Array.Copy(data, offset, this.buffer, this.writePos, count);
            this.writePos += count;
            if (this.writePos == this.size)
            {
                this.writePos = 0;
            }
        }

        /// <summary>
        /// Returns length bytes starting distance bytes before writePos. CopyMatch keeps length no
        /// greater than distance, so the slice ends at or before writePos.
        /// </summary>
        internal byte[] GetLastBytes(int distance, int length)
        {
            byte[] result = new byte[length];
            // The start lies before the wrap point, so the tail of the array is taken, then
            // copying continues from 0 if needed. Example: size 10, writePos 2, distance 5 and
            // length 4 copy indices 7 to 9, then index 0.
            if (this.writePos < distance)
            {
                int wrapped = distance - this.writePos;
                if (wrapped < length)
                {
                    Array.Copy(this.buffer, this.size - wrapped, result, 0, wrapped);
                    Array.Copy(this.buffer, 0, result, wrapped, length - wrapped);
                }
                else
                {
                    Array.Copy(this.buffer, this.size - wrapped, result, 0, length);
                }
            }
            else
            {
                Array.Copy(this.buffer, this.writePos - distance, result, 0, length);
            }
            return result;
        }
    }
}
