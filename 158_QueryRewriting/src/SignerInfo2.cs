/*
 * Decodes a SignerIdentifier2, an algorithm identifier and an AsnEncoder value in that fixed
 * order, and writes them back in the same order. Each child is decoded only after the one before
 * it has O set. The offset where the first incomplete child stopped is returned.
 */
namespace QueryRewriting
{
	/// <summary>
	/// A sequence of a signer identifier, a digest algorithm and a signature.
	/// </summary>
	internal sealed class SignerInfo2 : Asn1Object
	{
		#region Private Data
		internal SignerIdentifier2 Identifier = new SignerIdentifier2();
		/// <summary>
		/// NullAlgorithmIdentifier adds nothing to AlgorithmIdentifier, so this decodes as a plain
		/// algorithm identifier.
		/// </summary>
		internal NullAlgorithmIdentifier DigestAlgorithm = new NullAlgorithmIdentifier();
		internal AsnEncoder Signature = new AsnEncoder();
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public SignerInfo2()
		{
			fqj = 0x30;
		}
		#endregion

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();

			Identifier.Encode(builder);
			this.DigestAlgorithm.Encode(builder);
			Signature.Encode(builder);
			builder.VOS(fqj);

			writer.VOm(builder.VdK());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = Identifier.Decode(data, offset);
			if(!Identifier.O)
			{
				return offset;
			}

			offset = this.DigestAlgorithm.Decode(data, offset);
			if(!this.DigestAlgorithm.O)
			{
				return offset;
			}

			offset = Signature.Decode(data, offset);
			if(!Signature.O)
			{
				return offset;
			}

			// Y runs only once all three children have O set.
			offset = this.Y(data, offset);

			return offset;
		}
	}
}
