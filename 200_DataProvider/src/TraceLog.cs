/*
 * Static trace output: Log prints a message to the console when echoToConsole is set and passes
 * it, with its raw arguments, to the sink when one is present.
 */
using System;
namespace DataProvider
{
	internal class TraceLog
	{
		public static void Log(string message, object[] args)
		{
			if (TraceLog.echoToConsole)
			{
				System.Console.Out.WriteLine(string.Format("%1$-30s, %2$s", message, TraceLog.FormatArguments(args)));
			}
			if (TraceLog.sink != null)
			{
				TraceLog.sink.Write(message, args);
			}
		}

		/// <summary>
		/// A null array gives "null", an empty one "[]", and {1, "x"} gives "[1, x]".
		/// </summary>
		public static string FormatArguments(object[] args)
		{
			string text;
			if (args == null)
			{
				text = "null";
			}
			else
			{
				int last = args.Length - 1;
				if (last == -1)
				{
					text = "[]";
				}
				else
				{
					SqlBuilder builder = new SqlBuilder();
					builder.Append('[');
					for (int i = 0; ; i++)
					{
						builder.Append(args[i]);
						if (i != last)
						{
							builder.Append(", ");
						}
						else
						{
							text = builder.Append(']').ToString();
							break;
						}
					}
				}
			}
			return text;
		}

		private static bool echoToConsole = false;

		private static ICommandSink sink;
	}
}
