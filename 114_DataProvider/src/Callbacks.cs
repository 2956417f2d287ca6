/*
 * Records a start, length and context as a new entry in a log buffer, calling Overflow once the
 * count reaches 100.
 */
using System;
namespace DataProvider
{
	
	internal partial class Callbacks
	{
		private static void Append(Callbacks.LogBuffer au, int aw, int ay, Callbacks.LogContext be)
		{
			Callbacks.LogEntry bm = new Callbacks.LogEntry();
			// Count is raised before storing, so stored entries land at indices 1 through 99.
			au.Count++;
			bool bu = au.Count < 100;
			if (bu)
			{
				au.Entries[au.Count] = bm;
				bm.Start = aw;
				bm.Length = ay;
				bm.Context = be;
			}
			else
			{
				Callbacks.Overflow(au, be);
			}
		}
	}
}
