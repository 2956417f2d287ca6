/*
 * Holds SignerInfo children in a container whose k is 49, rather than the 48 used by the other
 * list containers. CreateChild returns a new SignerInfo. Encode throws Asn1Exception 222 at the
 * first child of another type.
 */
using System;

namespace Aggregates{
	internal sealed class SignerInfoList : ConstructedElement{
		public SignerInfoList () {
			k = 49;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children [index] is SignerInfo))
					throw new Asn1Exception (222, "Type validation error in SignerInfos.");
				((SignerInfo) this.children[index]).Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}

		protected internal override Asn1Element CreateChild() {
			Asn1Element child = new SignerInfo ();
			return child;
		}
	}
}
