/*
 * Flags enum with None and two combinable bits, Flag1 and Flag2.
 */
using System;

[Flags]
internal enum ListOptions
{
    None = 0,
    Flag1 = 1,
    Flag2 = 2
}
