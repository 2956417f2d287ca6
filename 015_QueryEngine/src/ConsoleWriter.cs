/*
 * Prints each non-null message as one console line; reset and release need no work for the
 * console.
 */
using System;

namespace QueryEngine
{
    

internal sealed class ConsoleWriter : LogWriterBase
{
	public ConsoleWriter(string name, NodeList nodes) : base(name, nodes)
	{
	}

        protected internal override void WriteMessage(string message, bool option)
		{
			object o = LogWriterBase.O;
			checked
			{
				// Locking the static object reached through LogWriterBase serializes writes, so
				// concurrent messages do not interleave.
				lock (o)
				{
					bool flag = message != null;
					if (flag)
					{
						Console.WriteLine(message);
					}
				}
			}
		}

		protected internal override void ResetState()
		{
		}

		protected internal override void ReleaseResources()
		{
		}
	}
}
