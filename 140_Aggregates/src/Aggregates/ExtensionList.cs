/*
 * Holds Extension children in a sequence container; CreateChild returns a new Extension. Encode
 * writes the children in list order into a nested writer. A child of any other type throws
 * Asn1Exception 222 before H runs or anything is appended.
 */
using System;


namespace Aggregates{
	/**
		* the Extensions object.
		*<pre>
		* Extensions          ::=   SEQUENCE SIZE (1..MAX) OF Extension
		*</pre>
		*/
	internal sealed class ExtensionList : ConstructedElement{
		public ExtensionList () {
			k = 48;
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			for (int index = 0; index < this.children.Count; index++) {
				if (!(this.children [index] is Extension))
					throw new Asn1Exception (222, "Type validation error in Extensions.");
				((Extension) this.children[index]).Encode (inner);
			}
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override Asn1Element CreateChild() {
			Asn1Element child = new Extension ();
			return child;
		}

	}
}
