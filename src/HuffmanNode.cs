/// <summary>
/// Node of a binary decode tree: DecodeSymbol goes to Right on a 1 bit and Left on a 0 bit, and
/// leaves carry Symbol.
/// </summary>
internal sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;
}
