namespace QueryRewriting
{
	/// <summary>
	/// An algorithm identifier with default contents.
	/// </summary>
	internal sealed class NullAlgorithmIdentifier : AlgorithmIdentifier
	{
		#region Constructors
		/// <summary>
		/// Adds nothing to AlgorithmIdentifier; its contents are the base defaults.
		/// </summary>
		public NullAlgorithmIdentifier()
		{
		}
		#endregion
	}
}
