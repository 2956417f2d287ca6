/*
 * Fetches rows through a reader while limiting how many readers run at once for each connection
 * and scope. oL takes a slot. It first waits on a shared semaphore keyed by the _userconnection
 * value plus the scope, then takes a slot number from that connection's IteratorSlotTable and
 * passes it in the inputs as iterator@key. ok drains the reader into a list and frees the slot in
 * finally, while oL frees it itself only if it throws. CloseConnection and CloseScope drop
 * semaphores and reset or restore the slot tables.
 */
using System;

namespace obdevan
{
	internal sealed class IteratorPageResult : gTL
	{
		/// <summary>
		/// Slot tables are keyed by the _userconnection value alone, so every scope of one
		/// connection draws numbers from the same table.
		/// </summary>
		private static UTF<string, IteratorSlotTable> slotTables = new UTF<string, IteratorSlotTable>();

		/// <summary>
		/// Semaphores are keyed by the connection value, ":" and the scope, so each scope has its
		/// own limit.
		/// </summary>
		private static UTF<string, System.Threading.Semaphore> semaphores = new UTF<string, System.Threading.Semaphore>();

		private gOq handler = null;

		private UKd reader = null;

		private string scopeKey;

		private int slot;

		private System.Threading.Semaphore slotSemaphore;

		public IteratorPageResult(Kb owner, Uqm context, object source, UJY inputs, gap scope, gOq resultHandler)
			: base(owner, context, source, inputs)
		{
			handler = resultHandler;
			if (scope != null)
			{
				scopeKey = scope.x();
			}
			else
			{
				// A null scope maps to an empty key, so such readers share the semaphore under
				// "conn:".
				scopeKey = "";
			}
		}

		public override void oL()
		{
			slot = AcquireSlot(l, scopeKey, out slotSemaphore);
			try
			{
			KW query = null;
			UJY queryInputs = null;
			if (c is string)
			{
				query = O.O((string)c);
			}
			if (query != null || c is ce)
			{
				queryInputs = bpz;
				if (queryInputs == null)
				{
					queryInputs = new UJY();
				}
				// The slot number goes in as text, e.g. slot 2 gives "2", and it is added only
				// when a reader will be built.
				queryInputs.p("iterator@key", slot.ToString());
			}
			if (c is ce)
			{
				reader = O.WY(bpy, (ce)c, queryInputs, handler);
			}
			else if (query != null)
			{
				reader = O.WW(bpy, query, queryInputs, handler);
			}
			if (reader != null)
			{
				reader.J(K().Yq(gKb.IteratorTimeout, 5000));
				reader.K(1);
				reader.e(-1);
				if (handler is gOm)
				{
					reader.l((gOm)handler);
				}
			}
			}
			catch
			{
				// Building the reader failed, so the slot and its semaphore count are freed here
				// rather than left held.
				ReleaseSlot(l, scopeKey, slot, slotSemaphore);
				throw;
			}
		}

		public override geN<UKX> ok()
		{
			try
			{
				geN<UKX> rows = new geN<UKX>();
				if (reader == null)
				{
					return rows;
				}
				while (!reader.y() && reader.Q(-1))
				{
					rows.Add(reader.O());
				}
				return rows;
			}
			finally
			{
				// Runs even when reading fails, so every oL that returned normally is paired with
				// one release here.
				ReleaseSlot(l, scopeKey, slot, slotSemaphore);
			}
		}

		/// <summary>
		/// Returns the numbers of the slots now free and marks them Collected, so Acquire skips
		/// them until CloseScope restores them. An unknown connection gives an empty list.
		/// </summary>
		public static geN<string> CollectFreeSlots(pN connection)
		{
			string key = connection.gP("_userconnection");
			if (Lc.hh(key))
			{
				throw aR.e("CoreException", "Unknown connection: _userconnection is not defined");
			}
			lock (slotTables)
			{
				if (slotTables.ContainsKey(key))
				{
					return slotTables.Nk(key).e();
				}
				return new geN<string>();
			}
		}

		private static int GetMaxThreads(pN connection)
		{
			int result = 5;
			string text = connection.gP("MaxThreads");
			try
			{
				result = Lc.MY(text, 5);
				return result;
			}
			catch (Om)
			{
				// Returns 5 when parsing throws Om.
				return 5;
			}
		}

		private static int AcquireSlot(pN connection, string scope, out System.Threading.Semaphore semaphore)
		{
			int num = 0;
			semaphore = null;
			string text = connection.gP("_userconnection");
			if (Lc.hh(text))
			{
				throw aR.e("mirorel:pageresult:acquire page", "Unknown connection: _userconnection is not defined");
			}
			string key = text + ":" + scope;
			lock (semaphores)
			{
				if (!semaphores.ContainsKey(key))
				{
					int maxThreads = GetMaxThreads(connection);
					// The count starts at maxThreads, so at most that many readers hold it at
					// once. The limit is read only when the semaphore is first created.
					semaphore = new System.Threading.Semaphore(maxThreads, maxThreads);
					semaphores.ik(key, semaphore);
				}
				else
				{
					semaphore = semaphores.Nk(key);
				}
			}
			IteratorSlotTable slotTable = null;
			lock (slotTables)
			{
				if (!slotTables.ContainsKey(text))
				{
					slotTable = new IteratorSlotTable();
					slotTables.ik(text, slotTable);
				}
				else
				{
					slotTable = slotTables.Nk(text);
				}
			}
			try
			{
				// Waits up to 120000 ms. A timeout throws, and that exception is itself caught
				// below and wrapped as a failure.
				if (!semaphore.WaitOne(120000))
				{
					throw aR.e("mirorel:iterator", "Timeout when acquiring iterator semaphore.");
				}
			}
			catch (Exception desc)
			{
				throw aR.O("mirorel:iterator", "Failed to acquire iterator semaphore.", desc);
			}
			// The slot is taken only after the wait, giving the lowest Free index or a new index
			// at the end.
			num = slotTable.Acquire();
			return num;
		}

		private static void ReleaseSlot(pN connection, string scope, int slotIndex, System.Threading.Semaphore acquired)
		{
			System.Threading.Semaphore semaphore = null;
			string text = connection.gP("_userconnection");
			string key = text + ":" + scope;
			lock (semaphores)
			{
				// Only the semaphore this reader took is released, never a newer one made after a close.
				if (semaphores.ContainsKey(key) && semaphores.Nk(key) == acquired)
				{
					semaphore = acquired;
				}
			}
			lock (slotTables)
			{
				if (slotTables.ContainsKey(text))
				{
					IteratorSlotTable slotTable = slotTables.Nk(text);
					slotTable.Release(slotIndex);
				}
			}
			// The semaphore may already be removed or replaced by CloseConnection or CloseScope; then only the
			// slot is freed.
			semaphore?.Release(1);
		}

		/// <summary>
		/// Removes every semaphore whose key starts with the connection value and ":". Readers
		/// already holding one keep it, and ReleaseSlot then skips the semaphore release for them.
		/// </summary>
		public static void CloseConnection(pN connection)
		{
			lock (semaphores)
			{
				string value = connection.gP("_userconnection");
				UJe enumerator = semaphores.J();
				while (enumerator.Ek())
				{
					string text = (string)enumerator.EL();
					if (text.StartsWith(value + ":"))
					{
						semaphores.NH(text);
					}
				}
			}
			lock (slotTables)
			{
				string value2 = connection.gP("_userconnection");
				UJe enumerator2 = slotTables.J();
				while (enumerator2.Ek())
				{
					string text2 = (string)enumerator2.EL();
					if (text2 != value2)
					{
						continue;
					}
					IteratorSlotTable slotTable = slotTables.Nk(text2);
					// Reset frees every slot not in use; slots still in use keep their numbers
					// until released.
					slotTable.Reset();
				}
			}
		}

		/// <summary>
		/// Drops only this scope's semaphore, so the next acquire creates a new one with a fresh
		/// MaxThreads count. It also turns Collected slots back to Free for the whole connection.
		/// </summary>
		public static void CloseScope(pN connection, string scope)
		{
			string text = connection.gP("_userconnection");
			string key = text + ":" + scope;
			lock (semaphores)
			{
				if (semaphores.ContainsKey(key))
				{
					semaphores.NH(key);
				}
			}
			lock (slotTables)
			{
				if (slotTables.ContainsKey(text))
				{
					slotTables.Nk(text).RestoreCollected();
				}
			}
		}
	}
}
