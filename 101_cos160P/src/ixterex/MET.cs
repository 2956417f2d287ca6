/*
 * Pushes a position, length and item record onto a stack held in J, passing the item to Ew once B
 * reaches 100.
 */
using System.Windows.Forms;
using System.Data.Odbc;
using Microsoft.VisualBasic;
using System.Security.Cryptography;


namespace ixterex {
	internal partial class MET {
		private static void Sh(Wa stack, int position, int length, WT item) {
			WK entry = new WK();
			stack.B += 1;
			// B is raised before this check, so index 99 is the last slot written and Ew gets the
			// item from then on.
			if (stack.B < 100) {
				stack.J[stack.B] = entry;
				entry.t = position;
				entry.v = length;
				entry.bth = item;
			} else {
				Ew(stack, item);
			}
		}

	}
}
