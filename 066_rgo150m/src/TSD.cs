/*
 * Derives from TST, exposing only a code-and-message constructor that forwards both values
 * unchanged to TST.
 */
using CHJVBD384k;
using System.Windows.Forms;

namespace rgo150m
{
	class TSD : TST
	{
		public TSD(int code, string message): base(code, message)
		{
		}
	}
}
