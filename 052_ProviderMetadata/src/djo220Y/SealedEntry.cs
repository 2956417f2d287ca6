/*
 * A sealed OTu subtype that only forwards its name and owner to the base.
 */
using System.Data.Common;
using System.Xml.Serialization;

namespace djo220Y {
	internal sealed class SealedEntry : OTu {
		public SealedEntry(string name, Osd owner)
			: base(name, owner) {

		}
	}
}
