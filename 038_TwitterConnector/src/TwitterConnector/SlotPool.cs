/*
 * Hands out the indexes of a fixed-size array of flags, blocking callers while every flag is set.
 * Acquire sets the first free flag and Release clears one and wakes all waiters.
 */
using System.Threading;

namespace TwitterConnector {
	internal sealed class SlotPool {
		private bool[] slots = null;
		/// <summary>
		/// Static, so one lock and one wait queue are shared by every SlotPool, and PulseAll wakes
		/// waiters from all pools.
		/// </summary>
		private static object syncRoot = new object();
		public SlotPool(int size) {
			this.slots = new bool[size];
		}
		public int Acquire() {
				int slot = -1;
				bool lockTaken = false;
				object lockObject = null;
					try {
						System.Threading.Monitor.Enter(lockObject = SlotPool.syncRoot, ref lockTaken);
						while (!HasFreeSlot()) {
							if (slot < 0) {
								// No page is immediately available... make sure not to lock this thread up indefinitely.
                                if (!System.Threading.Monitor.Wait(SlotPool.syncRoot, 120000)) {
                                    break;
                                }
                            }
						}
                        // The first free index wins; for example, with flags true, false, false it
                        // returns 1.
                        slot = FindFreeSlot();
                        this.slots[slot] = true;
					}
					finally {
						if (lockTaken) {
							System.Threading.Monitor.Exit(lockObject);
						}
				}
			
			return slot;
		}

		public void Release(int slot) {
					bool lockTaken = false;
					object lockObject = null;
				try {
						System.Threading.Monitor.Enter(lockObject = SlotPool.syncRoot, ref lockTaken);
						// The index wraps modulo the array length; for example, slot 7 in a pool
						// of 5 clears flag 2.
						int index = slot % this.slots.Length;
						this.slots[index] = false;
						System.Threading.Monitor.PulseAll(SlotPool.syncRoot);
				} finally {
						if (lockTaken) {
							System.Threading.Monitor.Exit(lockObject);
						}
				}
		}

		private int FindFreeSlot() {
				int slot = -1;
				int index = 0;
				while (index < this.slots.Length) {
								bool taken = this.slots[index];
								if (!taken) {
									slot = index;
									break;
								}
								index++;

				}
				return slot;
		}

		private bool HasFreeSlot() {
				int index = 0;
				while (index < this.slots.Length) {
					if (!this.slots[index]) {
						{
							return true;
						}
					}
					index++;
				}
				return false;
		}
	}
}
