/*
 * Data-access exception built from a single message string.
 */
namespace DataProvider 
{
	internal class CommandException : DataAccessException 
	{
        public CommandException(string b) : base("", b) 
		{
		}
	}
}
