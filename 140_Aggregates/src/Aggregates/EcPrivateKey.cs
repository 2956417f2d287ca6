/*
 * Writes an elliptic-curve private key from CurveOid, PrivateKeyBytes and optional PublicKeyBytes
 * through one nested writer.
 */
namespace Aggregates{
	internal sealed class EcPrivateKey : Asn1Element{
		internal string CurveOid;
		internal byte[] PrivateKeyBytes;
		internal byte[] PublicKeyBytes;
		public EcPrivateKey () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			// A null or empty PublicKeyBytes counts as absent. In that case the version written is
			// 0 and the 129 block is left out; otherwise the version is 1.
			bool hasPublicKey = PublicKeyBytes != null && PublicKeyBytes.Length > 0;
			int version = (hasPublicKey? 1 : 0);
			Asn1Writer inner = new Asn1Writer ();
			inner.nc ();
			inner.W (version);
			inner.nc ();
			inner.c (CurveOid);
			inner.RM ();
			inner.nF (4);
			inner.W (this.PrivateKeyBytes, 4);
			inner.nP ();
			if (hasPublicKey) {
				inner.W (this.PublicKeyBytes, 129);
			}
			inner.RM ();
			writer.a (inner.nu());
		}
	}
}
