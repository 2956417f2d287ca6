/*
 * Writes each non-null log message as a console line while holding the static LogTarget.e lock, so
 * console output cannot interleave with other writers that lock on it. Opening and closing do
 * nothing.
 */
using System;

namespace Archiving
{
	internal sealed class ConsoleTarget : LogTarget
	{
		public ConsoleTarget(string logId, string location, CookieCollection parameters) : base(logId, location, parameters)
		{
		}

		protected internal override void Write(int level, string message, bool flush)
		{
			bool flag = false;
			object obj = null;
			try
			{
				System.Threading.Monitor.Enter(obj = LogTarget.e, ref flag);
				bool flag2 = message != null;
				if (flag2)
				{
					Console.WriteLine(message);
				}
			}
			finally
			{
				bool flag2 = !flag;
				if (!flag2)
				{
					System.Threading.Monitor.Exit(obj);
				}
			}
		}

		protected internal override void Close()
		{
		}

		protected internal override void Open()
		{
		}
	}
}
