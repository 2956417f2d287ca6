/*
 * Holds one instance's string values and string-array rows, with static, string-keyed collections
 * of the same two shapes.
 */
using System.Collections.Generic;

namespace fn240G {
	internal partial class iA {
		private static MFw<string, MFw<string, string>> sharedMaps;
		private static MFw<string, List<string[]>> sharedRows;
		private MFw<string, string> values = new MFw<string, string>();
		private List<string[]> rows = new iTH<string[]>();
		/// <summary>
		/// Only code inside this class can create instances.
		/// </summary>
		private iA() { }
	}
}
