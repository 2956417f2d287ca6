namespace obdevan
{
	/// <summary>
	/// Tracks slot states for one connection; the list only grows, and a slot's number is its
	/// index.
	/// </summary>
	internal sealed class IteratorSlotTable
	{
		private static int InUse = 1;

		private static int Collected = 2;

		private static int Free = 3;

		private geN<int> states = null;

		private object sync = new object();

		public IteratorSlotTable()
		{
			states = new geN<int>();
		}

		public geN<string> e()
		{
			lock (sync)
			{
				geN<string> freeSlots = new geN<string>();
				for (int i = 0; i < states.DE(); i++)
				{
					if (states.oH(i) == Free)
					{
						freeSlots.Add(Lc.vm(i));
						states.u(i, Collected);
					}
				}
				return freeSlots;
			}
		}

		public int Acquire()
		{
			lock (sync)
			{
				int num = -1;
				for (int i = 0; i < states.DE(); i++)
				{
					if (states.oH(i) == Free)
					{
						num = i;
						break;
					}
				}
				if (num < 0)
				{
					// With no Free slot a new one is appended, so slot numbers stay dense from 0.
					states.Add(InUse);
					num = states.DE() - 1;
				}
				else
				{
					states.u(num, InUse);
				}
				return num;
			}
		}

		public void Release(int slotIndex)
		{
			lock (sync)
			{
				// An index outside the table means a slot from another table.
				if (slotIndex < 0 || slotIndex >= states.DE())
				{
					throw aR.e("MIRORELIterator", "Should not happen.");
				}
				states.u(slotIndex, Free);
			}
		}

		public void RestoreCollected()
		{
			lock (sync)
			{
				for (int i = 0; i < states.DE(); i++)
				{
					if (states.oH(i) == Collected)
					{
						states.u(i, Free);
					}
				}
			}
		}

		public void Reset()
		{
			lock (sync)
			{
				// Slots still in use keep their numbers until released, so a later Release of an
				// old number cannot free a slot handed out after the reset.
				geN<int> old = states;
				int last = -1;
				for (int i = 0; i < old.DE(); i++)
				{
					if (old.oH(i) == InUse)
					{
						last = i;
					}
				}
				states = new geN<int>();
				for (int i = 0; i <= last; i++)
				{
					states.Add(old.oH(i) == InUse ? InUse : Free);
				}
			}
		}
	}
}
