/*
 * Holds a sized source, two BitReader values and an optional byte array, validated once in the
 * constructor and read back through getters. When the source is a RecordView, each BitReader is
 * range-checked against that view's scope before any field is set. Equals and GetHashCode cover
 * all four parts, comparing the byte arrays element by element.
 */
using System;

namespace Codec
{
	internal sealed class Credential
	{
		private MelmeTro.core.j2cs.DotNetInputStream.Ⴃ state;

		public Credential(ISizedSource source, BitReader first, BitReader second, byte[] seed)
		{
			state = new MelmeTro.core.j2cs.DotNetInputStream.Ⴃ();
			bool valid;
			state.Ⴗ = null as ISizedSource;
			state.Ⴍ = null as BitReader;
			state.Ⴐ = null as BitReader;
			state.tw = null as byte[];
			valid = !(source == null);
			if (!valid)
			{
				throw new NullReferenceException(CollectionVisitor.DecodeString(1539194058, 0, 7, '\u00E9'));
			}
			valid = !(first == null);
			if (!valid)
			{
				throw new NullReferenceException(AssemblyLoader.DecodeString(127051268, 0, null));
			}
			valid = !(second == null);
			if (!valid)
			{
				throw new NullReferenceException(NodeWriter.DecryptString(typeof(ExtendedMainForm), 1, 2032564860, '\u00FE'));
			}
			CheckCoefficient(source, first, ErrorFormatter.Decode(5, 1143080725, null, 6));
			CheckCoefficient(source, second, NumberHelper.Decode(8, 0, 1108397380));
			state.Ⴗ = source;
			state.Ⴍ = first;
			state.Ⴐ = second;
			// A null seed stays null, and GetToken then returns null.
			if (seed != null)
			{
				state.tw = DataConverter.CopyBytes(seed);
			}
		}

		public ISizedSource GetSource()
		{
			return state.Ⴗ as ISizedSource;
		}

		public BitReader GetScope()
		{
			return state.Ⴍ as BitReader;
		}

		public BitReader GetOwner()
		{
			return (BitReader)state.Ⴐ;
		}

		public byte[] GetToken()
		{
			return (state.tw == null) ? null : DataConverter.CopyBytes(state.tw);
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
			Credential that = (Credential)o;
			// Object.Equals tolerates a null source, while the readers are called directly because
			// the constructor rejects null for them.
			return System.Object.Equals(state.Ⴗ, that.state.Ⴗ) && (state.Ⴍ.Equals(that.state.Ⴍ)) && state.Ⴐ.Equals(that.state.Ⴐ) && SameBytes(state.tw, that.state.tw);
		}

		public override int GetHashCode()
		{
			int result;
			// Different shifts weigh the parts differently: hashes 1, 1, 1 and a seed of length 3
			// give 64 + 16 + 4 + 3 = 87.
			result = (StreamProcessor.ComputeHash<object>(state.Ⴗ, '\u02C9', 766) << 6)
				+ (StreamProcessor.ComputeHash<object>(state.Ⴍ, '\u0092', 165) << 4)
				+ (StreamProcessor.ComputeHash<object>(state.Ⴐ, '\u010E', 313) << 2)
				+ (state.tw == null ? 0 : state.tw.Length);
			return result;
		}

		private static bool SameBytes(byte[] first, byte[] second)
		{
			// Two nulls count as equal; null against an empty array does not.
			if (first == null || second == null)
			{
				return first == second;
			}
			if (first.Length != second.Length)
			{
				return false;
			}
			for (int i = 0; i < first.Length; i++)
			{
				if (first[i] != second[i])
				{
					return false;
				}
			}
			return true;
		}

		private static void CheckCoefficient(ISizedSource source, BitReader coefficient, string name)
		{
			object modulus;
			if ((object)source is RecordView)
			{
				modulus = ((RecordView)(object)source).GetScope();
				// Anything but a result of exactly 1 throws, and the sign check then rejects
				// negatives; other source types skip both checks.
				if ((modulus as BitReader).CompareTo(coefficient) != 1)
				{
					throw new ArgumentException(StreamWriter.JoinStrings<string, string>(name, BlockTransformer.DecodeString(208581616, null, 27, 5), 765, 671));
				}
				if (coefficient.Signum() < 0)
				{
					throw new ArgumentException(StreamWriter.JoinStrings<string, string>(name, ErrorFormatter.Decode(4, 1143080952, name, 0), 562, 592));
				}
			}
		}

		static Credential()
		{
			// Runs PacketCodec.Initialize before the type is first used.
			PacketCodec.Initialize();
		}

		internal static int FindLastIndex<T0, T1>(T1 text, T0 value, short key1, char key2) where T0 : class where T1 : class
		{
			// The casts make non-string arguments throw InvalidCastException; this LastIndexOf
			// overload compares culture-sensitively.
			return ((string)(object)text).LastIndexOf((string)(object)value);
		}
	}
}
