/*
 * Holds ObjectIdentifierElement children in a sequence container; CreateChild returns a new one.
 * Encode writes the children in list order into a nested writer and then appends its bytes to the
 * caller's writer. A child of any other type throws Asn1Exception 222 before anything is appended.
 */
using System;

namespace Aggregates{
	/**
		* ExtKeyUsageSyntax ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
		*<pre>
		* ExtKeyUsageSyntax ::= SEQUENCE SIZE (1..MAX) OF KeyPurposeId
		*</pre>
		*/
	internal sealed class KeyPurposeList : ConstructedElement{
		public KeyPurposeList () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children [index] is ObjectIdentifierElement))
					throw new Asn1Exception (222, "Type validation error in ExtKeyUsage.");
				((ObjectIdentifierElement) this.children[index]).Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override Asn1Element CreateChild() {
			Asn1Element child = new ObjectIdentifierElement ();
			return child;
		}
	}
}
