/*
 * Copies the listed query options from one item to another, skipping empty values. "order" maps
 * OrderBy to Order. "limit" maps Limit to MaxOutputItems and, only then, Offset to OutputOffset.
 * Any other name is copied under the same name.
 */
using MelmeTro;

namespace dxo150V {
	internal class Eoj {
		public static void N(EBS source, EBS target, string[] names) {
			string value;
			foreach (string name in names) {
				if (Emi.X(name, "order")) {
					if (!EXS.Ul(source.GetAttr("OrderBy"))) {
						target.SetAttr("Order", source.GetAttr("OrderBy"));
					}
				} else if (Emi.X(name, "limit")) {
					if (!EXS.Ul(source.GetAttr("Limit"))) {
						target.SetAttr("MaxOutputItems", EXS.jj(source.GetAttr("Limit"), ""));
						target.SetAttr("OutputOffset", EXS.jj(source.GetAttr("Offset"), ""));
					}
				} else {
					value = source.GetAttr(name);
					if (!EXS.Ul(value)) {
						target.SetAttr(name, value);
					}
				}
			}
		}
	}
}
