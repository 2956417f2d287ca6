/*
 * Splitter that ignores its input and always returns an empty array.
 */
namespace QueryEngine
{
	internal class EmptyNameResolver : ISplitter
	{
		public string[] Split(string value, string separator, string quote)
		{
			string[] result = new string[0];
			return result;
		}
        public EmptyNameResolver()
        {
        }
    }
}
