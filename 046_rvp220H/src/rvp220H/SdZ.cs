using CDC = System.Data.CData.Common.CDataCommon;
using System;
using System.Text;
namespace rvp220H{
/// <summary>
/// Prints debug information.
/// </summary>
internal class SdZ{
	/// <summary>
	/// printToConsole switches the printout in console on and off.
	/// </summary>
	private static bool printToConsole = false;

	/// <summary>
	/// monitor receives the debug information when set.
	/// </summary>
	private static SKa monitor = null;
	/// <summary>
	/// Prints the debug information and passes it to the monitor.
	/// </summary>
	public static void b(string pszRemain, /*params*/ object[] adpParams){
		// Pads the message to 30 characters, left-aligned, so the parameter lists line up on the
		// console.
		if (printToConsole){
			System.Console.Out.WriteLine(String.Format("{0,-30}, {1}", pszRemain, m(adpParams)));
		}

		// The monitor gets the raw parameters, not the formatted text.
		if (monitor != null){
			monitor.j(pszRemain, adpParams);
		}
	}
	/// <summary>
	/// Formats the parameters as a list.
	/// </summary>
	public static string m(object[] adpParams){
		if (adpParams == null){
			return "null";
		}

		int i;
		int j = adpParams.Length - 1;
		if (j == -1){
			return "[]";
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append('[');
		// The loop has no bound of its own. It exits at the last index j, which is safe because
		// the empty case returned above.
		for (i = 0; ; i++){
			stringBuilder.Append(adpParams[i]);
			if (i == j){
				return stringBuilder.Append(']').ToString();
			}
			stringBuilder.Append(", ");
		}
	}
}

}
