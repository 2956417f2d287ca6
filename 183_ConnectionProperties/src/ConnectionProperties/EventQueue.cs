namespace ConnectionProperties
{

	/// <summary>
	/// The Event Manager.
	/// </summary>
	internal sealed class EventQueue
	{
		/// <summary>
		/// The scope that is locked to this object.
		/// </summary>
		public ScriptEngine Engine = null;

		/// <summary>
		/// An instance of EventExecutor that will execute events.
		/// </summary>
		private EventDispatcher dispatcher = null;

		/// <summary>
		/// Constructs EventManager.
		/// </summary>
		public EventQueue(ScriptEngine engine)
		{
			this.Engine = engine;
			// The buffer field initializer runs before this body, so the dispatcher shares the
			// same list instance that Enqueue and Stop lock on.
			dispatcher = new EventDispatcher(engine, buffer);
		}

		/// <summary>
		/// Stops the event execution thread.
		/// </summary>
		public void Stop()
		{
			bool monitorTaken = false;
			ItemList2<QueuedEvent> monitor = default;
			try
			{
				// The flag is set under the buffer lock. The loop sees it on its next pass, and an
				// event already running still finishes.
				System.Threading.Monitor.Enter(monitor = this.buffer, ref monitorTaken);
				dispatcher.StopRequested = true;
			}
			finally
			{
				if (monitorTaken)
				{
					System.Threading.Monitor.Exit(monitor);
				}
			}
		}

		/// <summary>
		/// Adds an event.
		/// </summary>
		/// <param name="code"> </param>
		/// <param name="item"> </param>
		/// <param name="element"> </param>
		public void Enqueue(string code, AttributeItem item, ILinkVisitor element)
		{
			EnqueueWithOptions(code, item, element, null, null);
		}

		/// <summary>
		/// Adds an event.
		/// </summary>
		/// <param name="code"> </param>
		/// <param name="item"> </param>
		/// <param name="element"> </param>
		/// <param name="previous"> </param>
		/// <param name="current"> </param>
		public void EnqueueWithOptions(string code, AttributeItem item, ILinkVisitor element, AttributeItem previous, AttributeItem current)
		{
			EnqueueWithContext(code, item, element, previous, current, null);
		}
		public void EnqueueWithContext(string code, AttributeItem item, ILinkVisitor element, AttributeItem previous, AttributeItem current, EventContext thread)
		{
			// When AttributeNames.s() holds, events are dropped silently.
			if (AttributeNames.s())
			{
				return;
			}
			try
			{
				// Events with a null or empty name, or queued with no engine, are dropped without
				// error.
				if (code == null || code.Length < 1 || this.Engine == null)
				{
					return;
				}

				QueuedEvent eventSpec = new QueuedEvent(code, item, element, previous, current, thread);

				//Add the event to the buffer.
				bool monitorTaken = false;
				ItemList2<QueuedEvent> monitor = default;
				try
				{
					System.Threading.Monitor.Enter(monitor = this.buffer, ref monitorTaken);
					this.buffer.Add(eventSpec);
					// The worker starts lazily and is restarted if the previous one exited or is
					// exiting after going idle. It is a background thread, so it does not keep the
					// process alive.
					if (this.workerThread == null || !this.workerThread.IsAlive || dispatcher.Exiting)
					{
						dispatcher.Exiting = false;
						this.workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(dispatcher.DispatchLoop));
						this.workerThread.IsBackground = true;
						this.workerThread.Start();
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
			}
			catch (System.Exception e)
			{
				// Enqueue failures become an error event, except for the error event itself, so
				// reporting cannot recurse.
				if (!PropertyNameValidator.aE(ScriptEngine.S) && !code.ToLower().Equals(ScriptEngine.S.ToLower()))
				{
					AttributeItem errorItem = new AttributeItem();
					errorItem.SetAttribute("message", "Exception caused when trying to execute the event " + code + ".\n" + MelmeTroException.GetMessage(e));
					errorItem.SetAttribute("script", code);
					errorItem.SetAttribute("type", "error");
					errorItem.SetAttribute("timestamp", ClockHelper.U());
					Enqueue(ScriptEngine.S, errorItem, element);
				}
			}
		}

		/// <summary>
		/// Buffer for EventSpec.
		/// </summary>
		private readonly ItemList2<QueuedEvent> buffer = new ItemList2<QueuedEvent>();

		/// <summary>
		/// Event execution thread.
		/// </summary>
		private System.Threading.Thread workerThread = null;
	}

}
