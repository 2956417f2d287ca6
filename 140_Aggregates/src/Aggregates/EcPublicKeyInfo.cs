/*
 * Encodes an EC key from Parameters with three writers. The first holds the fixed OID and
 * Parameters.k(), and the second holds the key data. The outer writer combines 0, the first
 * writer's bytes and the second written with 4.
 */
namespace Aggregates{
	internal sealed class EcPublicKeyInfo : Asn1Element{
		internal EcAlgorithmParams Parameters;
		public EcPublicKeyInfo () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer algorithm = new Asn1Writer ();
			algorithm.nk ();
			algorithm.c ("1.2.840.10045.2.1");
			algorithm.c (this.Parameters.k ());
			Asn1Writer key = new Asn1Writer ();
			key.nk ();
			key.W (1);
			key.W (this.Parameters.fqy, 4);
			// The 161 block is added only when Parameters.v and Parameters.n are both non-null and
			// non-empty.
			if (Parameters.v != null && Parameters.n != null && Parameters.v.Length > 0 && Parameters.n.Length > 0) {
				byte[] publicKey = Parameters.M (false);
				Asn1Writer tagged = new Asn1Writer ();
				tagged.nF (161);
				tagged.Q (publicKey, 3);
				tagged.nP ();
				key.nD (tagged);
			}
			Asn1Writer outer = new Asn1Writer ();
			outer.nk ();
			outer.W (0);
			outer.a (algorithm.nu());
			outer.W (key.na (), 4);
			writer.a (outer.nu());
		}
	}
}
