/*
 * Holds GeneralName children in a sequence container; CreateChild returns a new GeneralName.
 * Encode writes each child in list order into a nested writer and throws Asn1Exception 222 at the
 * first child of another type.
 */
using System;


namespace Aggregates{
	/**
		*<pre>
		* GeneralNames ::= SEQUENCE SIZE (1..MAX) OF GeneralName
		*</pre>
		*/
	internal sealed class GeneralNameList : ConstructedElement{
		public GeneralNameList () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children [index] is GeneralName))
					throw new Asn1Exception (222, "Type validation error in Extensions.");
				((GeneralName) this.children[index]).Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		protected internal override Asn1Element CreateChild() {
			Asn1Element child = new GeneralName ();
			return child;
		}

	}
}
