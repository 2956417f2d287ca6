/*
 * Hands pages of rows from a writer to a reader through a fixed ring of slots, each guarded by its
 * own monitor. Page n goes to slot n % pageCount in turn n / pageCount. A writer waits until the
 * slot reaches that turn and its gate reads 0, then stores the page and sets the gate to 1. The
 * reader never waits: it returns null until the expected slot holds its turn's page, then takes
 * the page, moves the slot to the next turn, resets the gate and wakes any waiting writers.
 */
namespace QueryEngine
{
	using System.Threading;

	internal class PageBuffer : ICloseable, IRowSetter
	{
		public PageBuffer(int pageCount, int mode, ConnectionBase connection)
		{
			this.mode = mode;
			this.pageCount = pageCount;
			this.connection = connection;

			this.readCounter = new yrz(0);
			this.writeCounter = new yrz(0);
			this.slots = new PageSlot[this.pageCount];

			for (int i = 0; i < this.pageCount; i++)
			{
				this.slots[i] = new PageSlot(0);
			}
		}

		public void SetRows(int pageIndex, Off<IEntry> rows)
		{
			if (this.mode == 2)
			{
				// In mode 2 the caller's index is ignored and replaced by the value of
				// writeCounter.y().
				pageIndex = this.writeCounter.y();
			}

			this.Push(pageIndex, rows);
		}

		public Off<IEntry> FetchPage(long startTicks)
		{
			Off<IEntry> result = this.Read(startTicks);
			return result;
		}

		public void Close()
		{
			this.slots = null;
		}

		public int GetReadIndex()
		{
			int result = this.readCounter.M();
			return result;
		}

		private Off<IEntry> Read(long startTicks)
		{
			PageSlot lockObject = null;

			Off<IEntry> page = null;
			int readIndex = this.readCounter.M();
			// With 4 slots, read index 9 maps to slot 1, turn 2.
			int slotIndex = readIndex % this.pageCount;
			int turn = readIndex / this.pageCount;

			var slot = this.slots[slotIndex];
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = slot, ref lockTaken);
				if (slot.Gate.M() != 1 || slot.Turn != turn)
				{
					return null;
				}
				page = slot.Page;
				// Advancing the turn is what lets the writer of the next lap (page index +
				// pageCount) get past its wait.
				slot.Turn = turn + 1;
				this.readCounter.y();
				slot.Gate.e(0); // free
				this.Notify(slot);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			if (page != null)
			{
				var now = Clock.F();
				var log = new TextBuilder();

				log.Ys("[Read] ").Ys("page [").Ys(readIndex).Ys(" ").Ys(slotIndex).Ys("/").Ys(turn).Ys("], rows[").Ys(slot.Page.S()).Ys("], time [").Ys(now - startTicks).Ys("].");

				if ((connection != null))
				{
					connection.LogErrorText(log.ToString(), 2);
				}
			}
			return page;
		}


		private void Push(int pageIndex, Off<IEntry> rows)
		{
			PageSlot lockObject = null;

			int slotIndex = pageIndex % this.pageCount;
			int turn = pageIndex / this.pageCount;

			TextBuilder log = new TextBuilder();

			log.Ys("[Download ] prepare push page [").Ys(pageIndex).Ys(", ").Ys(slotIndex).Ys("/").Ys(turn).Ys("], rows [").Ys(rows.S()).Ys("].");

			if (connection != null)
			{
				connection.LogErrorText(log.ToString(), 2);
			}

			var slot = slots[slotIndex];
			var startTicks = Clock.F();
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = slot, ref lockTaken);
				// Monitor.Wait releases the slot lock so Read can enter. The 20 ms timeout makes
				// the loop recheck even without a pulse, and Wait swallows an interrupt, so the
				// check simply repeats.
				while (turn != slot.Turn || slot.Gate.M() != 0)
				{
					this.Wait(slot, 20);
				}
				slot.Page = rows;
				slot.Gate.e(1); // read
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}

			var now = Clock.F();

			log = new TextBuilder();

			log.Ys("[Download ] push page [").Ys(pageIndex).Ys(", ").Ys(slotIndex).Ys("/").Ys(turn).Ys("] rows [").Ys(rows.S()).Ys("] time [").Ys(now - startTicks).Ys("].");

			if ((connection != null))
			{
				connection.LogErrorText(log.ToString(), 2);
			}
		}

		private void Wait(object monitor, int timeout)
		{
			try
			{
				Monitor.Wait(monitor, timeout);
			}
			catch (ThreadInterruptedException)
			{
			}
		}

		private void Notify(object monitor)
		{
			Monitor.PulseAll(monitor);
		}

		private int mode;
		private int pageCount; // buffer page count  
		private ConnectionBase connection;

		private yrz readCounter;
		private yrz writeCounter;

		// buffer pages
		private PageSlot[] slots;
	}

	internal sealed class PageSlot
	{
		public int Turn;
		public yrz Gate;
		public Off<IEntry> Page;

		/// <summary>
		/// Every slot starts free, with gate 0, at turn 0.
		/// </summary>
		public PageSlot(int gate)
		{
			this.Turn = 0;
			this.Gate = new yrz(gate);
		}
	}
}
