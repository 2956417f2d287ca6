/*
 * Reports a named trace point with its arguments, writing a line to the console when
 * consoleEnabled is true and passing both to the listener when one is set.
 */
using System;

namespace QueryEngine {
	internal class DebugTrace {
		private static bool consoleEnabled = false;
		private static TraceListener listener = null;
		public static void Trace(string  name, object[]  args) {
			if (consoleEnabled) {
				System.Console.Out.WriteLine(string.Format("%1$-30s, %2$s", name, FormatArguments(args)));
			}
			if (listener != null) {
				listener.e(name, args);
			}
		}
		
		public static string FormatArguments(object[]  args) {


			if (args == null) {
				return "null";
			}

			var last = args.Length - 1;
			if (last == -1) {
				return "[]";
			}
			TextBuilder sb = new TextBuilder();
			sb.NV('[');
			// The loop has no exit condition and ends only through the return at index == last, so
			// ", " is added between elements and never after the last one.
			for(var index = 0; ; index++ ) {
				sb.NV(args[index]);
				if (index == last) {
					return sb.NV(']').ToString();
				}
				sb.NV(", ");
			}
		}
	}
}
