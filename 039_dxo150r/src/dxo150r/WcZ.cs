/*
 * Copies query options named in aoOther from ioEx to ioLite.
 */
using System.Windows.Forms;
using MelmeTro;
using evdefen.data.xeroado.oauth;

namespace dxo150r {
//START CLASS DEF
/// <summary>
/// Utility methods.
/// </summary>
internal class WcZ {

	public static void R(WBW ioEx, WBW ioLite, string[] aoOther) {
		foreach (string srcItem in aoOther) {
			if (WvA.m(srcItem, "order")) {
				if (!WdW.UJ(ioEx.nr("OrderBy"))) {
					ioLite.rw("Order", ioEx.nr("OrderBy"));
				}
			} else if (WvA.m(srcItem, "limit")) {
				// Offset is forwarded only together with Limit. Both values pass through WdW.cc
				// with "" before they are written.
				if (!WdW.UJ(ioEx.nr("Limit"))) {
					ioLite.rw("MaxOutputItems", WdW.cc(ioEx.nr("Limit"), ""));
					ioLite.rw("OutputOffset", WdW.cc(ioEx.nr("Offset"), ""));
				}
			} else {
				// Any other name is copied under the same key.
				string value = ioEx.nr(srcItem);
				if (!WdW.UJ(value)) {
					ioLite.rw(srcItem, value);
				}
			}
		}
	}
}
//END CLASS DEF
}
