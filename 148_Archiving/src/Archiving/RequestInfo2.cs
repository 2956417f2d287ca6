/*
 * Holds four text fields and an integer rank, with no behavior.
 */
namespace Archiving
{
	internal class RequestInfo2
	{
		public string Message;

		public string Description;

		public string Location;

		public string Category;

		public int Rank;
	}
}
