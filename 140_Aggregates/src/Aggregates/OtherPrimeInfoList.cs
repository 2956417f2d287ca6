/*
 * Holds OtherPrimeInfo children in a sequence container; CreateChild returns a new OtherPrimeInfo.
 * Encode writes the children in list order into a nested writer and throws Asn1Exception 222 at
 * the first child of another type.
 */
using System;

namespace Aggregates{
	/**
		*<pre>
		* OtherPrimeInfos ::= SEQUENCE SIZE(1..MAX) OF OtherPrimeInfo
		*</pre>
		*/
	internal sealed class OtherPrimeInfoList : ConstructedElement{
		public OtherPrimeInfoList () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children [index] is OtherPrimeInfo))
					throw new Asn1Exception (222, "Type validation error in OtherPrimeInfos.");
				((Asn1OtherPrimeBase) this.children[index]).Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override Asn1Element CreateChild() {
			Asn1Element child = new OtherPrimeInfo ();
			return child;
		}
	}
}
