/*
 * Decodes and encodes a pair made of an object identifier and a value whose type depends on that
 * identifier, wrapped in an element tagged 0x30. DecodeTail reads Inner first, picks the decoder
 * for Outer from Inner's Oid, and then passes the remaining input to DecodeGroup. WriteTo emits
 * Inner and then Outer into a nested codec before tagging it.
 */
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Codec
{
	internal sealed class CompositeFrame : Base64Decoder
	{
		public override void WriteTo(BerCodec codec)
		{
			BerCodec content = new BerCodec();
			this.Inner.WriteTo(content);
			Outer.WriteTo(content);
			content.WriteTag(outputOffset);
			codec.WriteRaw(content.ReadHeader());
		}

		internal ObjectIdentifierValue Inner = new ObjectIdentifierValue();
		internal WinFormsServiceAdapter Outer = new WinFormsServiceAdapter(160);

		public CompositeFrame()
		{
			outputOffset = 0x30;
		}

		protected internal override int DecodeTail(byte[] data, int offset)
		{
			offset = this.Inner.DecodeBytes(data, offset);
			if (!this.Inner.isComplete)
			{
				// Inner is still incomplete, so the offset reached so far is returned and Outer is
				// not attempted.
				return offset;
			}

			if (EqualityChecker.AreEqual<string, string>(this.Inner.Oid,
				    ConfigSetting.Ⴅ(0, 233227074, typeof(ServiceNameReader)), 945, 969))
			{
				offset = Outer.ReadChained(data, offset, new PathValue());
				if (!Outer.isComplete)
				{
					return offset;
				}
			}
			else if (EqualityChecker.AreEqual<string, string>(this.Inner.Oid,
				         BlockTransformer.DecodeString(208582138, null, 4, 4), 406, 494))
			{
				offset = Outer.ReadChained(data, offset, new RawBytesValue());
				if (!Outer.isComplete)
				{
					return offset;
				}
			}
			else
			{
				// An identifier that matches neither known string cannot be decoded and raises
				// error 224, which names the Oid.
				throw new DecodeException(224, StreamWriter.JoinStrings<string, string>(
					ConstantLookup.GetString(2, 824803958, 27), this.Inner.Oid, 827, 857));
			}

			offset = DecodeGroup(data, offset);
			return offset;
		}

		static CompositeFrame()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static string JoinToString(object[] parts, int key, short salt)
		{
			if ((key ^ salt) - 75 == 0)
			{
				return string.Concat(parts);
			}

			return null;
		}

		internal static int GetErrorCode<TException>(
			TException error, char key, int salt)
			where TException : System.Runtime.InteropServices.ExternalException
		{
			// Returns ErrorCode only when key XOR salt is 117; otherwise it returns salt itself.
			if ((key ^ salt) - 117 == 0)
			{
				return error.ErrorCode;
			}

			return salt;
		}
	}
}
