/*
 * A mutable pair of public integer fields, X and Y.
 */
namespace QuickBooksAdapter
{
	internal sealed class Coordinate
	{
		public int X;

		public int Y;

		public Coordinate(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}
	}
}
