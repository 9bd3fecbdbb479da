// Stand-in for the maker's runtime data protection plugin (Zenmetor.RuntimeDataProtection): a value
// kept obscured in memory (XOR with a random key of its own), so a memory scanner does not find it;
// it converts from and to its plain value.
using System;

namespace Zenmetor.RuntimeDataProtection
{
	public sealed class Encrypted<T>
	{
		private static readonly Random _keys = new Random();
		private readonly long _key;
		private readonly long _obscured;

		public Encrypted(T value)
		{
			lock (_keys) _key = ((long)_keys.Next() << 32) ^ _keys.Next();
			_obscured = ToBits(value) ^ _key;
		}

		public static implicit operator Encrypted<T>(T value)
		{
			return new Encrypted<T>(value);
		}

		public static implicit operator T(Encrypted<T> encrypted)
		{
			return encrypted == null ? default(T) : FromBits(encrypted._obscured ^ encrypted._key);
		}

		public override string ToString()
		{
			return ((T)this).ToString();
		}

		// The value's bits as a long: the kinds of value the game protects.
		private static long ToBits(T value)
		{
			object v = value;
			if (v is int) return (int)v;
			if (v is long) return (long)v;
			if (v is float) return BitConverter.SingleToInt32Bits((float)v);
			if (v is double) return BitConverter.DoubleToInt64Bits((double)v);
			if (v is bool) return (bool)v ? 1 : 0;
			throw new ArgumentException("Encrypted<T> keeps int, long, float, double or bool values, not " + typeof(T).Name);
		}

		private static T FromBits(long bits)
		{
			Type t = typeof(T);
			object v;
			if (t == typeof(int)) v = (int)bits;
			else if (t == typeof(long)) v = bits;
			else if (t == typeof(float)) v = BitConverter.Int32BitsToSingle((int)bits);
			else if (t == typeof(double)) v = BitConverter.Int64BitsToDouble(bits);
			else v = bits != 0;
			return (T)v;
		}
	}
}
