/*
 * Holds four distinct tvj instances, created at construction so none starts null.
 */
namespace ue200O
{
	internal sealed class HelperGroup
	{
		public tvj First = new tvj();

		public tvj Second = new tvj();

		public tvj Third = new tvj();

		public tvj Fourth = new tvj();
	}
}
