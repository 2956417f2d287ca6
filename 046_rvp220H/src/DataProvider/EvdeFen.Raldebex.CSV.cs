/*
 * Declares CsvEntry, a sealed subclass whose constructor only forwards both arguments unchanged to
 * SYO.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using rvp220Y;

namespace DataProvider
{
	internal sealed class CsvEntry : SYO
	{
		public CsvEntry(string value, StR options) : base(value, options)
		{
		}
	}
}
