/*
 * Holds two strings and two flags, fixed in the constructor and exposed as the readonly fields I,
 * J, R and l.
 */
using dbo220V;

namespace dbo220V
{
	internal sealed class SelectedColumn
	{
		public readonly string I;

		public readonly string J;

		public readonly bool R;

		public readonly bool l;

		public SelectedColumn(string firstText, string secondText, bool firstFlag, bool secondFlag)
		{
			I = firstText;
			J = secondText;
			R = firstFlag;
			l = secondFlag;
		}
	}
}
