/*
 * Returns the array that ne builds from index 0. There is no constructor setting a number or
 * format.
 */
namespace Compression
{
	internal sealed class StringListSection : AmqpValue
	{
		public string[] GetValues()
		{
			string[] array = ne(e(0));
			return array;
		}
	}
}
