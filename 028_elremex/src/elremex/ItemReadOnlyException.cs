namespace elremex
{

	/// <summary>
	/// This type of error is thrown when an item cannot be modified. 
	/// </summary>
	internal sealed class ItemReadOnlyException : CodedException
	{
		/// <summary>
		/// Default constructor. 
		/// </summary>
		internal ItemReadOnlyException() : base("rsb:item", "This item cannot be modified.")
		{
		}
	}
}
