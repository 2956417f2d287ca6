/*
 * Prints each non-null entry as a console line under the shared sink lock, so concurrent writers
 * don't interleave. Start and stop do nothing.
 */
using System;
namespace QueryRewriting
{
	internal sealed class ConsoleTarget : BatchingLogSink
	{
		public ConsoleTarget(string fileName, string prefix, RowValues providerFS) : base(fileName, prefix, providerFS)
		{
		}

		protected internal override void WriteEntry(int type, string s, bool flush)
		{
			lock (BatchingLogSink.SyncRoot)
			{
				if (s != null)
				{
					Console.WriteLine(s);
				}
			}
		}

		protected internal override void OnStop()
		{
		}

		protected internal override void OnStart()
		{
		}
	}
}
