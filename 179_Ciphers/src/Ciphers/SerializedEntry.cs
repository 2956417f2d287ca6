/*
 * Holds eight big-integer components, checks that enough of them are present, and turns them into
 * loader results: Payload yields SourceInfo and Signature yields Metadata. Subclasses fill the
 * fields and then call Initialize. ComputeLength reports Header's bit length, or 0 before Header
 * is set. The static helpers act only when two of their arguments XOR to a fixed value.
 */
using System;
using System.Security;
using System.Windows.Forms;

namespace Ciphers
{
	internal abstract class SerializedEntry : ObjectBase
	{
		protected internal BigNumber Header = null;
		protected internal BigNumber Payload = null;
		protected internal BigNumber Signature = null;
		protected internal BigNumber Checksum = null;
		protected internal BigNumber Trailer = null;
		protected internal BigNumber Content = null;
		protected internal BigNumber Extra = null;
		protected internal BigNumber Tail = null;

		protected internal SerializedEntry()
		{
			Flags = 1;
		}

		protected internal void Initialize(string b)
		{
			if (Header == null)
			{
				throw new TextCodecException(280, EncodedRecord.DecodeString(null, 2130591699, 7, 7) as string);
			}
			if (Payload == null && Signature == null)
			{
				throw new TextCodecException(280, StringTable2.DecodeString(1617507722, typeof(UiHelper), 5) as string);
			}
			try
			{
				ContentLoader loader = ResolveBinding(Program.DecryptString(620697668, typeof(SchemeBlob), 2, null), b);
				if (Payload != null)
				{
					SourceInfo = loader.Parse(new CertificateSlot(Header, Payload));
				}
				if (Signature != null)
				{
					// If Payload, Checksum or Trailer is missing, the short adapter gets only
					// Header and Signature; otherwise any missing derived values are computed
					// first.
					if (Payload == null || Checksum == null || Trailer == null)
					{
						Metadata = loader.Transform(new CryptoAdapter(Header, Signature));
					}
					else
					{
						if (Content == null)
						{
							// Example: Signature 7, Checksum 5, Trailer 3 gives Content = 7 mod 4
							// = 3, Extra = 7 mod 2 = 1, and Tail = 2 because 3·2 = 6 ≡ 1 mod 5.
							Content = Signature.Mod(Checksum.Subtract(BigNumber.One));
						}
						if (Extra == null)
						{
							Extra = Signature.Mod(Trailer.Subtract(BigNumber.One));
						}
						if (Tail == null)
						{
							Tail = Trailer.ModInverse(Checksum);
						}
						Metadata = loader.Transform(new StreamCryptoAdapter(Header, Payload, Signature, Checksum, Trailer, Content, Extra, Tail));
					}
				}
			}
			catch (Exception)
			{
				// Every failure from the loader calls or the derivation surfaces as the same code
				// 280 exception with one message.
				throw new TextCodecException(280, ContextHolder.DecodeString(110437753, 7, typeof(ItemInfo)));
			}
		}

		public override int ComputeLength()
		{
			return Header == null ? 0 : Header.BitLength();
		}

		[SecuritySafeCritical]
		internal static bool IsDifferentType<T0, T1>(T1 b, T0 c, char e, int h) where T0 : Type where T1 : Type
		{
			if ((h ^ e) - 57 != 0)
			{
				return true;
			}
			return (Type)b != (Type)c;
		}

		[SecuritySafeCritical]
		internal static object InvokeDelegate<T0, T1>(T0 b, T1 c, char e, short h) where T0 : Control where T1 : Delegate
		{
			if ((h ^ e) - 16 != 0)
			{
				return null;
			}
			return b.Invoke(c);
		}

		[SecuritySafeCritical]
		internal static void SetControlVisible<T0>(T0 b, bool c, char e, char h) where T0 : Control
		{
			if ((e ^ h) - 6 == 0)
			{
				b.Visible = c;
			}
		}
	}
}
