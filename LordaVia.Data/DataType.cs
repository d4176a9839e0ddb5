/*
 * Enumerates data value kinds as explicit int codes from one, so zero names no member.
 */
using System;

namespace LordaVia.Data
{
    public enum DataType : int
    {
        BigInt = 1,
        Binary = 2,
        Boolean = 3,
        DateTime = 4,
        Decimal = 5,
        Double = 6,
        Float = 7,
        String = 8,
        Int = 9
    }
}
