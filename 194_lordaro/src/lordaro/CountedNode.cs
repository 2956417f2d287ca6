/*
 * Holds a count that starts at one and builds its string by passing itself and that count to a dK.
 */
using System.Security;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.IO.Ports;
using System.Net.NetworkInformation;

namespace lordaro
{
	internal class CountedNode : dQ
	{
		internal int Count = 1;

		internal CountedNode()
		{
		}

		public override string ToString()
		{
			// Count is read on each call, so any change to it shows in the next string returned.
			dK formatter = new dK(this, Count);
			string text = formatter.ToString();
			return text;
		}
	}
}
