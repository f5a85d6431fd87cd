/// <summary>
/// Holds the literal/length and distance tree roots that decode one compressed block together.
/// </summary>
internal sealed class HuffmanTablePair
{
    internal HuffmanNode LitLenRoot;
    internal HuffmanNode DistRoot;
}
