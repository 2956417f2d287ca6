namespace QueryRewriting
{
	/// <summary>
	/// Queues status entries and passes them to the owner when flushed.
	/// </summary>
	internal sealed class BatchSender
	{
		private OAuthClient owner = null;

		private object syncRoot = null;

		private int pending = 0;

		private ObjectList2 serialNumbers = new ObjectList2();

		private ObjectList2 statuses = new ObjectList2();

		private ObjectList2 times = new ObjectList2();

		/// <summary>
		/// Initializes a new instance of the <see cref="BatchSender"/> class.
		/// </summary>
		/// <param name="instance">The instance parameter.</param>
		/// <param name="o1">The object parameter.</param>
		internal BatchSender(OAuthClient instance, object o1)
		{
			this.owner = instance;
			this.syncRoot = o1;
		}

		/// <summary>
		/// Passes all queued entries to the owner and clears the queue.
		/// </summary>
		internal void Flush()
		{
			object test = null;
			test = this.syncRoot;
			bool lockTaken = false;

			try
			{
				System.Threading.Monitor.Enter(test, ref lockTaken);
				// Pending is read and cleared under the lock; entries go to the owner only when
				// something was enqueued.
				int previous = this.pending;
				this.pending = 0;

				if (previous == 1)
				{
					for (int i = 0; i < this.statuses.Count; i++)
					{
						// The three lists are filled together in Enqueue, so one index gives one
						// entry's serial number, status and time.
						this.owner.HandleRedirect(this.serialNumbers[i].ToString(), this.statuses[i].ToString(), this.times[i].ToString());
					}

					this.statuses.Clear();
					this.times.Clear();
					this.serialNumbers.Clear();
				}

				// Runs on every flush, even when nothing was queued.
				DictionaryHelper.Y(this.syncRoot);
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(test);
				}
			}
		}

		/// <summary>
		/// Determines whether no entries are queued.
		/// </summary>
		/// <returns>Returns true if nothing is queued else returns false.</returns>
		internal bool IsIdle()
		{
			var result = pending == 0;
			return result;
		}

		/// <summary>
		/// Adds the specified entry.
		/// </summary>
		/// <param name="serialNumber">The serial number parameter.</param>
		/// <param name="status">The status parameter.</param>
		/// <param name="time">The time parameter.</param>
		internal void Enqueue(string serialNumber, string status, string time)
		{
			this.pending = 1;
			this.serialNumbers.Add(serialNumber);
			this.statuses.Add(status);
			this.times.Add(time);
		}
	}
}
