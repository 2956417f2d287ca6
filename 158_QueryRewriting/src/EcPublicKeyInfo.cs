using System;

namespace QueryRewriting
{
	/// <summary>
	/// A class writing an elliptic curve public key as a SubjectPublicKeyInfo:
	/// the id-ecPublicKey algorithm with its parameter object identifier,
	/// followed by the key as a bit string.
	/// </summary>
	internal sealed class EcPublicKeyInfo : Asn1Object
	{
		#region Public Data
		internal string ParamOid;
		internal byte[] ParamBytes;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public EcPublicKeyInfo()
		{
			fqj = 0x30;
		}
		#endregion

		/// <summary>
		/// Written as SEQUENCE { SEQUENCE { algorithm OID, parameter OID }, BIT STRING key }; fqj
		/// is not used here.
		/// </summary>
		public override void Encode(ExtensionBuilder writer)
		{
			ExtensionBuilder builder = new ExtensionBuilder();
			builder.VKZ();

			/* EC Public Key Algorithm Object Identifier */
			builder.VUT("1.2.840.10045.2.1");

			/* Parameter Object Identifier */
			builder.VUT(this.ParamOid);

			ExtensionBuilder info = new ExtensionBuilder();
			info.VKZ();

			info.VOm(builder.VdK());

			/* Public key -- Encoded as a bit string
			*/
			info.RU(this.ParamBytes, 3);

			writer.VOm(info.VdK());
		}
	}
}
