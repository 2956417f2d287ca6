/*
 * Keeps a list of RelativeDistinguishedName entries. CreateElement makes each new element one, and
 * Encode writes the entries in list order. Encode throws error 222 if any entry is of another
 * type.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class representing the ASN.1 RDNSequence type
	/// </summary>
	internal sealed class RdnSequence : Asn1ItemList
	{
		public RdnSequence()
		{
			fqj = 0x31;
		}

		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();

			for(int index = 0; index < fql.Count; index++)
			{
				if(!(fql[index] is RelativeDistinguishedName))
				{
					throw new As4Exception(
						222,
						"Type validation error in RDNSequence.");
				}

				((RelativeDistinguishedName)fql[index]).Encode(builder);
			}

			// VOS with 0x31 is applied only after all entries are in the builder.
			builder.VOS(fqj);

			writer.VOm(builder.VdK());
		}

		protected internal override Asn1Object CreateElement()
		{
			Asn1Object element = new RelativeDistinguishedName();
			return element;
		}
	}
}
