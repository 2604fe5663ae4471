// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt and ObscuredLong: numbers kept in memory XOR-ed with a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int key, hidden; // default (0, 0) is 0

		/// <summary>
		/// Only masks the value with a fresh random key, unlike the toolkit, which also keeps a
		/// plain decoy copy so its cheating detector can spot edits.
		/// </summary>
		ObscuredInt(int value)
		{
			key = Random.Shared.Next();
			hidden = value ^ key;
		}

		int Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++(ObscuredInt a) { return a.Value + 1; }
		public static ObscuredInt operator --(ObscuredInt a) { return a.Value - 1; }

		public override bool Equals(object obj) { return obj is ObscuredInt o ? o.Value == Value : obj is int i && i == Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	public struct ObscuredLong
	{
		readonly long key, hidden;

		ObscuredLong(long value)
		{
			key = Random.Shared.NextInt64();
			hidden = value ^ key;
		}

		long Value { get { return hidden ^ key; } }

		public static implicit operator ObscuredLong(long value) { return new ObscuredLong(value); }
		public static implicit operator long(ObscuredLong value) { return value.Value; }

		public override bool Equals(object obj) { return obj is ObscuredLong o ? o.Value == Value : obj is long l && l == Value; }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}
}
