/*
 * Holds only a private empty string array and an empty constructor.
 */
namespace Archiving
{
    using Archiving;

    internal class ParserDefaults
    {
        public ParserDefaults()
        {
        }

        static string[] emptyValues = new string[0];
    }
}
