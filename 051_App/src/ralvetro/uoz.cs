/*
 * Reports a message with its arguments. O prints it to the console when debugOutput is set and
 * forwards it to listener when one is assigned, and i renders an argument array as text.
 */
using System;

namespace ralvetro
{
	internal class Uoz
	{
		private static bool debugOutput = false;

		private static UQh listener;

		public static void O(string message, object[] args)
		{
			if (Uoz.debugOutput)
			{
				Console.Out.WriteLine(string.Format("%1$-30s, %2$s", message, Uoz.i(args)));
			}
			if (Uoz.listener != null)
			{
				Uoz.listener.c(message, args);
			}
		}

		/// <summary>
		/// Gives "null" for a null array and "[]" for an empty one. Otherwise it gives the elements
		/// in brackets separated by ", ", so three elements come out as "[x, y, z]", each appended
		/// by fV.
		/// </summary>
		public static string i(object[] values)
		{
			string result;
			if (values == null)
			{
				result = "null";
			}
			else
			{
				int lastIndex = values.Length - 1;
				if (lastIndex == -1)
				{
					result = "[]";
				}
				else
				{
					mXR build = new mXR();
					build.fV('[');
					for (int index = 0; index <= lastIndex; index++)
					{
						build.fV(values[index]);
						if (index == lastIndex)
						{
							result = build.fV(']').ToString();
							return result;
						}
						build.fV(", ");
					}
					result = null;
				}
			}
			return result;
		}
	}
}
