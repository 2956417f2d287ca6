namespace ConnectionProperties
{

	/// <summary>
	/// The Run thread to execute events.
	/// </summary>
	internal sealed class EventDispatcher
	{
		/// <summary>
		/// The scope to execute the event script.
		/// </summary>
		private ScriptEngine engine;

		/// <summary>
		/// A buffer for events.
		/// </summary>
		private ItemList2<QueuedEvent> buffer = null;

		/// <summary>
		/// All executions are completed so stop this thread.
		/// </summary>
		public bool StopRequested = false;

		/// <summary>
		/// The last empty wait ended with nothing queued, so this thread is about to exit.
		/// </summary>
		public bool Exiting = false;

		/// <summary>
		/// Construct a thread to execute events.
		/// </summary>
		/// <param name="manager"> </param>
		/// <param name="buff"> The buffer shared by this thread and
		/// EventManager.
		/// </param>
		public EventDispatcher(ScriptEngine manager, ItemList2<QueuedEvent> buff)
		{
			engine = manager;
			this.buffer = buff;
		}

		/// <summary>
		/// The main action.
		/// </summary>
		public void DispatchLoop()
		{
			ItemList2<QueuedEvent> monitor = default;
			int count = 0;
			// The loop ends after 20 consecutive empty waits. The count resets after each
			// dispatched event, and Enqueue starts a new worker if this one has exited.
			while (!StopRequested && count < 20)
			{
				QueuedEvent eventSpec = null;
				// While the engine is not ready or the feature is off, the loop polls every 500
				// ms. These sleeps do not count toward the 20-wait limit, and an interrupted sleep
				// ends the loop.
				if (engine.a() == null || !FeatureFlags.g(55))
				{
					try
					{
						System.Threading.Thread.Sleep(500);
					} //Wait 0.5 sec.
					catch (System.Exception)
					{
						return;
					}
				}
				else
				{
					bool monitorTaken = false;
					try
					{
						// The oldest event is taken under the buffer lock. It is dispatched after
						// the lock is released, so enqueuers are not blocked while a script runs.
						System.Threading.Monitor.Enter(monitor = this.buffer, ref monitorTaken);
						if (this.buffer.Ap() > 0)
						{
							eventSpec = this.buffer.Ik(0);
							this.buffer.i(0);
						}
						else
						{
							count++;
							ThreadHelper.c(this.buffer, 100);
							if (count >= 20)
							{
								if (this.buffer.Ap() > 0)
								{
									count--;
								}
								else
								{
									Exiting = true;
								}
							}
						}
						ThreadHelper.P(this.buffer);
					}
					finally
					{
						if (monitorTaken)
						{
							System.Threading.Monitor.Exit(monitor);
						}
					}

					if (eventSpec == null)
					{
						continue;
					}
					count = 0;
					DispatchEvent(eventSpec);
				}
			}
		}

		/// <summary>
		/// Run the event script.
		/// </summary>
		/// <param name="event"> </param>
		public void DispatchEvent(QueuedEvent @event)
		{
			ContextHandle context = null;
			AttributeItem ctxtMap;
			QueuedEvent sc = null;
			ItemList2<QueuedEvent> monitor = default;

			try
			{
				// Failures are re-queued as an error event named ScriptEngine.S. They are not
				// re-queued when the failing event is itself that error event, which keeps a
				// failing error handler from looping.
				context = engine.c(null, null, null, @event.Context, 8);
				context.B(@event.Name, @event.Data == null ? null : new Old(@event.Data), @event.Source, @event.Metadata == null ? null : new Old(@event.Metadata), @event.Options == null ? null : new Old(@event.Options));
			}
			catch (System.Exception e)
			{
				if (!PropertyNameValidator.aE(ScriptEngine.S) && !@event.Name.ToLower().Equals(ScriptEngine.S.ToLower()))
				{ //catch an error in the event (not the handler itself.)
					ctxtMap = new AttributeItem();
					ctxtMap.SetAttribute("message", "Exception caused when trying to execute the event " + @event.Name + ".\n" + MelmeTroException.GetMessage(e));
					ctxtMap.SetAttribute("script", @event.Name);
					ctxtMap.SetAttribute("type", "error");
					ctxtMap.SetAttribute("timestamp", ClockHelper.U());
					sc = new QueuedEvent(ScriptEngine.S, ctxtMap, null, null, null);
					bool monitorTaken = false;
					try
					{
						System.Threading.Monitor.Enter(monitor = this.buffer, ref monitorTaken);
						this.buffer.Add(sc);
						ThreadHelper.P(this.buffer);
					}
					finally
					{
						if (monitorTaken)
						{
							System.Threading.Monitor.Exit(monitor);
						}
					}
				}
			}
		}
	}
}
