/*
 * Name lookup that returns a new empty array for any arguments.
 */
namespace DataProvider
{
    internal class EmptyNameResolver : ITextLookup
    {
        public string[] ListNames(string a, string c, string d)
        {
            return new string[0];
        }
    }
}
