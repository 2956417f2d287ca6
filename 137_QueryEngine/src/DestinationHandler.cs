namespace QueryEngine {
	/// <summary>
	/// Delegate type for a callback that receives a Destination.
	/// </summary>
	internal delegate void DestinationHandler(Destination destination);
}
