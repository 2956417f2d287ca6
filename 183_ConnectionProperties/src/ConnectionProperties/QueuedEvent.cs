namespace ConnectionProperties
{

	/// <summary>
	/// The Event Specifier.
	/// </summary>
	internal sealed class QueuedEvent
	{
		/// <summary>
		/// Event script.
		/// </summary>
		public string Name = "";

		/// <summary>
		/// Context (Custom scope that the watched item is visible).
		/// </summary>
		public AttributeItem Data;

		/// <summary>
		/// Previous value
		/// </summary>
		public AttributeItem Metadata;

		/// <summary>
		/// Current value.
		/// </summary>
		public AttributeItem Options;

		/// <summary>
		/// The source element that generats this event.
		/// </summary>
		public ILinkVisitor Source;

		/// <summary>
		/// Thread.
		/// </summary>
		public EventContext Context = null;

		/// <summary>
		/// Construct an EventSpec.
		/// </summary>
		/// <param name="code"> </param>
		/// <param name="item"> </param>
		/// <param name="element"> </param>
		/// <param name="previous"> </param>
		/// <param name="current"> </param>
		public QueuedEvent(string code, AttributeItem item, ILinkVisitor element, AttributeItem previous, AttributeItem current)
		{
			// Context stays null with this constructor, so the event runs without a custom scope.
			this.Data = item;
			this.Name = code;
			this.Source = element;
			this.Metadata = previous;
			this.Options = current;
		}
		/// <summary>
		/// Construct an EventSpec.
		/// </summary>
		/// <param name="code"> </param>
		/// <param name="item"> </param>
		/// <param name="element"> </param>
		/// <param name="previous"> </param>
		/// <param name="current"> </param>
		/// <param name="thread"> </param>
		public QueuedEvent(string code, AttributeItem item, ILinkVisitor element, AttributeItem previous, AttributeItem current, EventContext thread)
		{
			// Data is the item passed to the script. Metadata and Options are the previous and
			// current values, and each is wrapped only when non-null at dispatch.
			this.Data = item;
			this.Name = code;
			this.Source = element;
			this.Metadata = previous;
			this.Options = current;
			this.Context = thread;
		}
	}

}
