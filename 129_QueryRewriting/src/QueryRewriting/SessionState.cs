/*
 * Keeps one session's counters and settings plus two lists, one of Entry objects and one of
 * Channel objects. The constructor calls Reset, which sets the starting values and empties both
 * lists. AdvanceChannels and StepPosition move counters by one per call, and AdvanceChannels also
 * notifies every channel once timeout is at or below zero. RegisterEntry passes a value from
 * NextCounter to each entry before storing it, and the Find methods search their lists in order.
 */
using System.Windows.Forms;

namespace QueryRewriting
{
	internal sealed class SessionState : ArmorStreamBase
	{
		private long revision = -1L;

		private long remaining = -1L;

		private long timeout = -1L;

		private long marker = -1L;

		private string label = "";

		private long position = -1L;

		private long elapsed = -1L;

		private long limit = -1L;

		private int flags = -1;

		private int mode = -1;

		private int state = -1;

		private EntryList entries = new EntryList();

		private EntryList channels = new EntryList();

		/// <summary>
		/// Source for NextCounter; Reset sets it back to zero.
		/// </summary>
		private long counter = 0L;

		public SessionState()
		{
			Reset();
		}

		public long GetRevision()
		{
			return revision;
		}

		public string GetLabel()
		{
			return label;
		}

		public long GetRemaining()
		{
			return remaining;
		}

		public int GetState()
		{
			return state;
		}

		public long GetPosition()
		{
			return position;
		}

		public long GetElapsed()
		{
			return elapsed;
		}

		public long GetLimit()
		{
			return limit;
		}

		public long GetTimeout()
		{
			return timeout;
		}

		public int GetFlags()
		{
			return flags;
		}

		public int GetMode()
		{
			return mode;
		}

		public void SetRevision(long value)
		{
			revision = value;
		}

		public void SetLabel(string value)
		{
			label = value;
		}

		public void SetRemaining(long value)
		{
			remaining = value;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void SetPosition(long value)
		{
			position = value;
		}

		public void SetLimit(long value)
		{
			limit = value;
		}

		public void SetTimeout(long value)
		{
			timeout = value;
		}

		public void SetMarker(long value)
		{
			marker = value;
		}

		public void SetFlags(int value)
		{
			flags = value;
		}

		public void SetMode(int value)
		{
			mode = value;
		}

		/// <summary>
		/// Copies the scalar fields only; counter and both lists stay as they were in this
		/// instance. A null argument throws NullReferenceException.
		/// </summary>
		public void CopyFrom(SessionState value)
		{
			revision = value.revision;
			remaining = value.remaining;
			timeout = value.timeout;
			marker = value.marker;
			label = value.label;
			position = value.position;
			elapsed = value.elapsed;
			limit = value.limit;
			flags = value.flags;
			mode = value.mode;
			state = value.state;
		}

		/// <summary>
		/// Timeout restarts at -1, so the first AdvanceChannels after Reset drops it to -2 and
		/// already calls pC on each channel, unless SetTimeout gave a positive value first.
		/// </summary>
		public void Reset()
		{
			revision = 2014L;
			remaining = 2014L;
			timeout = -1L;
			marker = -1L;
			label = "";
			position = 0L;
			elapsed = 0L;
			limit = 262144L;
			flags = -1;
			mode = -1;
			state = -1;
			counter = 0L;
			entries.Clear();
			channels.Clear();
		}

		public void AdvanceChannels()
		{
			timeout--;
			remaining--;
			elapsed++;
			// Example: with timeout 2, the first call leaves 1 and does nothing; the second leaves
			// 0 and fires. Each later call fires too, because timeout keeps falling.
			if (timeout <= 0L)
			{
				for (int index = 0; index < channels.Count; index++)
				{
					((Channel)channels[index]).pC(1);
				}
			}
		}

		public void StepPosition()
		{
			revision--;
			position++;
		}

		public long NextCounter()
		{
			long result = counter;
			// At long.MaxValue the counter wraps to zero instead of overflowing to a negative
			// value.
			if (counter < 9223372036854775807L)
			{
				counter++;
			}
			else
			{
				counter = 0L;
			}
			return result;
		}

		public void RegisterEntry(Entry value)
		{
			value.gc(NextCounter());
			entries.Add(value);
		}

		public void RemoveEntry(long value)
		{
			// An unknown id is ignored. Only the first entry whose u() matches is removed.
			Entry entry = FindEntry(value);
			if (entry == null)
			{
				return;
			}
			entries.Remove(entry);
		}

		public Entry FindEntry(long value)
		{
			for (int index = 0; index < entries.Count; index++)
			{
				Entry entry = (Entry)entries[index];
				if (entry.u() == value)
				{
					return entry;
				}
			}
			return null;
		}

		public void AddChannel(Channel value)
		{
			channels.Add(value);
		}

		public void RemoveChannel(Channel value)
		{
			channels.Remove(value);
		}

		public int GetChannelCount()
		{
			return channels.Count;
		}

		public Channel GetChannel(int value)
		{
			return (Channel)channels[value];
		}

		/// <summary>
		/// Linear search by r(). Returns the first match, or null if none matches.
		/// </summary>
		public Channel FindChannel(long value)
		{
			for (int index = 0; index < channels.Count; index++)
			{
				Channel channel = (Channel)channels[index];
				if (channel.r() == value)
				{
					return channel;
				}
			}
			return null;
		}
	}
}
