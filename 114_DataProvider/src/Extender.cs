/*
 * Serializes replication work per operation name through a process-wide table of entries guarded
 * by one static monitor. ReplicateLockFactory.Create returns a MonitorReplicateLock for
 * LIVE_AGGREGATE, throws for LIVE_AGGREGATE_WITH_HISTORY and returns null for any other mode.
 * Acquire finds or creates the entry for the name under SyncLock and claims it at once if it is
 * free; otherwise it leaves SyncLock and waits on the entry's own monitor until Release marks it
 * free and pulses. Entries are never removed, so each name that is used keeps its entry for the
 * life of the process.
 */
namespace DataProvider
{
	/// <summary>
	/// A lock that serializes the replication work of one operation.
	/// </summary>
	internal abstract class ReplicateLock
	{
		internal static byte[] ReplicateBuffer;

		/// <summary>
		/// Takes the lock of the operation, waiting up to the given time while it is held.
		/// </summary>
		public abstract void Acquire(int timeout_milliseconds);

		/// <summary>
		/// Frees the lock of the operation.
		/// </summary>
		public abstract void Release();
	}

	/// <summary>
	/// A replication lock built on monitors, with one entry per operation name.
	/// </summary>
	internal sealed class MonitorReplicateLock : ReplicateLock
	{
		private static readonly object SyncLock = new object();
		private static readonly TypedHashtable<System.String, KeyLockEntry> Entries = new TypedHashtable<System.String, KeyLockEntry>();
		private System.String _operationName;

		public MonitorReplicateLock(System.String operationName)
		{
			_operationName = operationName;
		}

		public override void Acquire(int timeout_milliseconds)
		{
			KeyLockEntry mutexInstance;
			System.Object tmpCachedSyncLock, tmpInstanceLock;
			System.Threading.Monitor.Enter(tmpCachedSyncLock = MonitorReplicateLock.SyncLock);
			bool shouldWaitOnReplicationCompletion;
			try
			{
				// True here means no entry exists yet for the name; the same variable is reused
				// below to hold isFree.
				shouldWaitOnReplicationCompletion = Entries.ContainsKey(_operationName) == false;
				if (shouldWaitOnReplicationCompletion == false)
				{
					mutexInstance = Entries.Lookup(_operationName);
				}
				else
				{
					mutexInstance = new KeyLockEntry();
					Entries.Replace(_operationName, mutexInstance);
				}

				// Fast path: the entry's monitor is taken while SyncLock is still held, the same
				// order Release uses, so claiming a free entry cannot interleave with a release of
				// it.
				lock (mutexInstance)
				{
					shouldWaitOnReplicationCompletion = mutexInstance.isFree;
					if (shouldWaitOnReplicationCompletion == true)
					{
						mutexInstance.isFree = false;
						return;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tmpCachedSyncLock);
			}

			// SyncLock is released before waiting. isFree is checked again under the entry lock,
			// so a Release in that gap is not missed.
			System.Threading.Monitor.Enter(tmpInstanceLock = mutexInstance);
			try
			{
				try
				{
					while (!mutexInstance.isFree)
					{
						// Monitor.Wait gives up the entry's monitor while waiting and takes it
						// back before returning; a false result means the timeout passed, which
						// ends the loop.
						if (!Wait(mutexInstance, timeout_milliseconds)) break;
					}
					mutexInstance.isFree = false;
				}
				catch (System.Exception)
				{
					// Any exception raised while waiting, such as an interrupt of the waiting
					// thread, is reported as ReplicateBusyException.
					throw new ReplicateBusyException("Replicate is busy.");
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tmpInstanceLock);
			}
		}

		public override void Release()
		{
			KeyLockEntry mutexInstance;
			System.Object tmpCachedSyncLock;
			System.Threading.Monitor.Enter(tmpCachedSyncLock = MonitorReplicateLock.SyncLock);
			try
			{
				System.String cacheKey = _operationName;
				// Releasing a name that has no entry does nothing.
				bool shouldWaitOnReplicationCompletion = Entries.ContainsKey(cacheKey) == true;
				if (shouldWaitOnReplicationCompletion == true)
				{
					mutexInstance = Entries.Lookup(_operationName);
					System.Object tmpState;
					System.Threading.Monitor.Enter(tmpState = mutexInstance);
					try
					{
						mutexInstance.isFree = true;
						// Pulse wakes at most one waiter, which then checks isFree again in its
						// loop.
						Pulse(mutexInstance);
					}
					finally
					{
						System.Threading.Monitor.Exit(tmpState);
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(tmpCachedSyncLock);
			}
		}

		private static bool Wait(System.Object @this, int @base)
		{
			return System.Threading.Monitor.Wait(@this, @base);
		}

		private static void Pulse(System.Object @this)
		{
			System.Threading.Monitor.Pulse(@this);
		}

		internal sealed class KeyLockEntry
		{
			public System.Object Gate = new System.Object();
			public bool isFree = true;
		}
	}

	internal sealed class ReplicateLockFactory
	{
		internal static ReplicateLock Create(System.String operationName, ReplicateMode replicateType)
		{
			ReplicateLock returned;
			ReplicateMode sqlObjectTypeHandledByThisCommand = replicateType;
			switch (sqlObjectTypeHandledByThisCommand)
			{
			case ReplicateMode.LIVE_AGGREGATE:
				returned = new MonitorReplicateLock(operationName);
				break;
			case ReplicateMode.LIVE_AGGREGATE_WITH_HISTORY:
				throw new DataAccessException("NotImplemented", "This feature is not yet implemented.");

			default:
				returned = null;
				break;
			}
			return returned;
		}
	}

	internal sealed class ReplicateBusyException : System.Exception
	{
		public ReplicateBusyException(System.String aMessage) : base(aMessage)
		{

		}
	}
}
