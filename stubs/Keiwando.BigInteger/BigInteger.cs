// Stand-in for Keiwando's BigInteger library (third-party), written for this project: an arbitrary-size integer
// that is a CLASS (the game compares it with null) and hands its arithmetic on to System.Numerics.BigInteger.
// Values are immutable; == and != compare by value and accept null operands.
using System;
using System.Globalization;
using Num = System.Numerics.BigInteger;

namespace Keiwando.BigInteger
{
    public class BigInteger : IComparable, IComparable<BigInteger>, IEquatable<BigInteger>
    {
        private readonly Num value;

        public BigInteger() : this(Num.Zero) { }

        /// <summary>Decimal digits, optionally signed ("-123"); anything else throws FormatException.</summary>
        public BigInteger(string _digits)
        {
            if (!Num.TryParse((_digits ?? "").Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
                throw new FormatException("Not a decimal integer: '" + _digits + "'");
        }

        private BigInteger(Num _value)
        {
            value = _value;
        }

        #region Conversions
        public static implicit operator BigInteger(int _value) { return new BigInteger(new Num(_value)); }
        public static implicit operator BigInteger(long _value) { return new BigInteger(new Num(_value)); }
        public static explicit operator int(BigInteger _value) { return (int)_value.value; }
        #endregion

        #region Arithmetic
        public static BigInteger operator +(BigInteger _a, BigInteger _b) { return new BigInteger(_a.value + _b.value); }
        public static BigInteger operator -(BigInteger _a, BigInteger _b) { return new BigInteger(_a.value - _b.value); }
        public static BigInteger operator *(BigInteger _a, BigInteger _b) { return new BigInteger(_a.value * _b.value); }
        /// <summary>Truncates toward zero; throws DivideByZeroException on 0.</summary>
        public static BigInteger operator /(BigInteger _a, BigInteger _b) { return new BigInteger(_a.value / _b.value); }
        public static BigInteger operator %(BigInteger _a, BigInteger _b) { return new BigInteger(_a.value % _b.value); }

        public static BigInteger Divide(BigInteger _a, BigInteger _b) { return _a / _b; }
        #endregion

        #region Comparison
        public static bool operator <(BigInteger _a, BigInteger _b) { return _a.value < _b.value; }
        public static bool operator >(BigInteger _a, BigInteger _b) { return _a.value > _b.value; }
        public static bool operator <=(BigInteger _a, BigInteger _b) { return _a.value <= _b.value; }
        public static bool operator >=(BigInteger _a, BigInteger _b) { return _a.value >= _b.value; }

        public static bool operator ==(BigInteger _a, BigInteger _b)
        {
            if (ReferenceEquals(_a, _b)) return true;
            if (ReferenceEquals(_a, null) || ReferenceEquals(_b, null)) return false;
            return _a.value == _b.value;
        }

        public static bool operator !=(BigInteger _a, BigInteger _b) { return !(_a == _b); }

        public int CompareTo(BigInteger _other)
        {
            return ReferenceEquals(_other, null) ? 1 : value.CompareTo(_other.value);
        }

        public int CompareTo(object _other)
        {
            if (_other == null) return 1;
            if (_other is BigInteger b) return CompareTo(b);
            throw new ArgumentException("Not a BigInteger", nameof(_other));
        }

        public bool Equals(BigInteger _other) { return this == _other; }
        public override bool Equals(object _other) { return _other is BigInteger b && value == b.value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        #endregion

        /// <summary>Decimal digits with a leading '-' when negative.</summary>
        public override string ToString()
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
