/// <summary>
/// One symbol's canonical code: its code bits and its code length (0 means unused).
/// </summary>
internal struct HuffmanCode
{
    internal int Code;
    internal int Length;
}

/// <summary>
/// Deflate's standard tables and canonical Huffman codes (RFC 1951, section 3.2), as Inflater
/// uses them.
/// </summary>
internal static class HuffmanTables
{
    /// <summary>Order in which the code-length code lengths arrive.</summary>
    internal static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    /// <summary>Base lengths of the length symbols 257 to 285.</summary>
    private static readonly int[] LengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };

    private static readonly int[] LengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };

    /// <summary>Base distances of the distance symbols 0 to 29.</summary>
    internal static readonly int[] DistanceBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };

    /// <summary>Extra bits of the distance symbols 0 to 29.</summary>
    internal static readonly int[] DistanceExtra = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };

    /// <summary>The fixed literal/length and distance trees.</summary>
    internal static readonly HuffmanTablePair Fixed = CreateFixed();

    private static HuffmanTablePair CreateFixed()
    {
        int[] litLen = new int[288];
        for (int i = 0; i < 288; i++)
            litLen[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        int[] dist = new int[30];
        for (int i = 0; i < 30; i++)
            dist[i] = 5;
        return CreateTables(CreateCodes(litLen), CreateCodes(dist));
    }

    /// <summary>Builds both trees of a block.</summary>
    internal static HuffmanTablePair CreateTables(HuffmanCode[] litLenCodes, HuffmanCode[] distCodes)
    {
        HuffmanTablePair pair = new HuffmanTablePair();
        pair.LitLenRoot = BuildTree(litLenCodes);
        pair.DistRoot = BuildTree(distCodes);
        return pair;
    }

    /// <summary>Base length and extra bits of a length symbol (257 to 285).</summary>
    internal static void GetLengthBase(int symbol, out int baseLength, out int extraBits)
    {
        baseLength = LengthBase[symbol - 257];
        extraBits = LengthExtra[symbol - 257];
    }

    /// <summary>Canonical codes for the given code lengths.</summary>
    internal static HuffmanCode[] CreateCodes(int[] lengths)
    {
        HuffmanCode[] codes = new HuffmanCode[lengths.Length];
        for (int i = 0; i < lengths.Length; i++)
            codes[i].Length = lengths[i];
        AssignCodes(codes);
        return codes;
    }

    /// <summary>Assigns the canonical code bits from the lengths already set.</summary>
    internal static void AssignCodes(HuffmanCode[] codes)
    {
        int[] lengthCount = new int[16];
        foreach (HuffmanCode code in codes)
            lengthCount[code.Length]++;
        lengthCount[0] = 0;
        int[] nextCode = new int[16];
        int next = 0;
        for (int bits = 1; bits < 16; bits++)
        {
            next = (next + lengthCount[bits - 1]) << 1;
            nextCode[bits] = next;
        }
        for (int i = 0; i < codes.Length; i++)
        {
            if (codes[i].Length != 0)
                codes[i].Code = nextCode[codes[i].Length]++;
        }
    }

    /// <summary>
    /// Builds the decoding tree: the code bits are read most significant first, 0 going Left and
    /// 1 going Right.
    /// </summary>
    internal static HuffmanNode BuildTree(HuffmanCode[] codes)
    {
        HuffmanNode root = new HuffmanNode();
        for (int symbol = 0; symbol < codes.Length; symbol++)
        {
            int length = codes[symbol].Length;
            if (length == 0)
                continue;
            HuffmanNode node = root;
            for (int bit = length - 1; bit >= 0; bit--)
            {
                bool one = ((codes[symbol].Code >> bit) & 1) != 0;
                HuffmanNode child = one ? node.Right : node.Left;
                if (child == null)
                {
                    child = new HuffmanNode();
                    if (one)
                        node.Right = child;
                    else
                        node.Left = child;
                }
                node = child;
            }
            node.IsLeaf = true;
            node.Symbol = (ushort)symbol;
        }
        return root;
    }
}
