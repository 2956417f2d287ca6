/*
 * Log accepts a message and returns without doing anything with it.
 */
using System.Security.Principal;

namespace TorreDex
{
	internal static class ODBCLogger
	{
		public static void Log(string msg)
		{
        }
    }
}
