/*
 * Derives from TST and adds nothing; each constructor only calls a TST constructor.
 */
using CHJVBD384k;
using CHJVBD419k;
using System.Windows.Forms;

namespace rgo150m
{
	class TSB : TST
	{
		/// <summary>
		/// Supplies 0 as the single argument to TST.
		/// </summary>
		public TSB() : base(0)
		{
		}
		
		public TSB(int code, string message) : base(code, message)
		{
		}

		public TSB(string text) : base(text)
		{
		}
	}
}
