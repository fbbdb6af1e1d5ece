///////////////////////////////////////////////////////////////
//  BitData.cs                                               //
//  Stand-in for the debug layer's bit-data library, which   //
//  can't be had here: only the members that src/ calls.     //
///////////////////////////////////////////////////////////////

using System;
using System.Globalization;
using System.Numerics;

namespace Intel.DAL.Common.BinaryUtilities
{
    /// <summary>
    /// Holds an unsigned value and reads its low 32 or 64 bits.
    /// </summary>
    [Serializable]
    public class DataStore
    {
        protected BigInteger _value;

        public uint ToUInt32()
        {
            return (uint)(_value & uint.MaxValue);
        }

        public ulong ToUInt64()
        {
            return (ulong)(_value & ulong.MaxValue);
        }
    }

    /// <summary>
    /// An unsigned value of BitSize bits. Text is "0x" hex, four bits a digit, or decimal, as wide
    /// as its value; a value wider than BitSize keeps its low bits.
    /// </summary>
    [Serializable]
    public class BitData : DataStore
    {
        public int BitSize { get; private set; }

        public BitData(string text)
        {
            BitSize = 1;
            if (text.ToLower().StartsWith("0x"))
            {
                BitSize = Math.Max(1, 4 * (text.Length - 2));
                _value = BigInteger.Parse("0" + text.Substring(2), NumberStyles.AllowHexSpecifier);
            }
            else
            {
                _value = BigInteger.Parse(text, NumberStyles.None);
                while (_value >> BitSize != 0)
                    BitSize++;
            }
        }

        public BitData(int bitSize) : this(bitSize, 0UL)
        {
        }

        public BitData(int bitSize, ulong value) : this(bitSize, value.ToString())
        {
        }

        public BitData(int bitSize, string text) : this(text)
        {
            BitSize = bitSize;
            _value &= (BigInteger.One << bitSize) - 1;
        }

        /// <summary>
        /// "0x" and one hex digit for every four bits, for example "0x0a" for 5 bits holding 10.
        /// </summary>
        public string ToHex()
        {
            string strDigits = _value.ToString("x").TrimStart('0');
            return "0x" + strDigits.PadLeft(Math.Max(1, (BitSize + 3) / 4), '0');
        }

        public override string ToString()
        {
            return ToHex();
        }
    }
}
