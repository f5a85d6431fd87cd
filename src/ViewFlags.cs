/*
 * Flags enum where Flag0 is zero and Flag1 to Flag7 are single bits from 1 to 64.
 */
using System;

[Flags]
internal enum ViewFlags
{
    Flag0 = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag3 = 4,
    Flag4 = 8,
    Flag5 = 16,
    Flag6 = 32,
    Flag7 = 64
}
