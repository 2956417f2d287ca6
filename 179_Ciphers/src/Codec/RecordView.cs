/*
 * Wraps a strictly positive BitReader, reporting its bit length as the size and its value as the
 * scope; Credential uses that scope as the upper bound for its coefficients. Equality and hashing
 * depend only on the wrapped value.
 */
using System;

namespace Codec
{
	internal sealed class RecordView : ISizedSource
	{
		private BlockDecryptor.ChainState state;

		public RecordView(BitReader modulus)
		{
			this.state = new BlockDecryptor.ChainState();
			bool valid;
			this.state.Value = null as BitReader;
			valid = !(modulus == null);
			if (!valid)
			{
				throw new NullReferenceException(ErrorFormatter.Decode(2, 1143080601, null, 8));
			}
			// Zero and negative values are rejected, so GetSize always works on a positive number.
			valid = modulus.Signum() == 1;
			if (!valid)
			{
				throw new ArgumentException(ErrorFormatter.Decode(2, 1143080583, null, 2));
			}
			this.state.Value = modulus;
		}

		public int GetSize()
		{
			return this.state.Value.BitLength();
		}

		public BitReader GetScope()
		{
			return this.state.Value as BitReader;
		}

		public override bool Equals(object o)
		{
			if (o == null)
			{
				return false;
			}
			if ((this == o))
			{
				return true;
			}
			if (this.GetType() != o.GetType())
			{
				return false;
			}
			return this.state.Value.Equals(((RecordView)o).state.Value);
		}

		public override int GetHashCode()
		{
			return StreamProcessor.ComputeHash<object>(this.state.Value, '\u0325', 786);
		}

		static RecordView()
		{
			PacketCodec.Initialize();
		}

		/// <summary>
		/// A plain holder of index, text and optional expiry fields with no logic of its own.
		/// </summary>
		internal sealed class Record
		{
			internal int FirstIndex;
			internal int LastIndex;
			internal string Text;
			internal string Prefix;
			internal string Suffix;
			internal System.Nullable<System.DateTime> Expiry;
			internal Record()
			{
			}
		}
	}
}
