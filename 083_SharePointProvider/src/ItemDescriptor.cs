/*
 * Defines a sealed exception type that carries a numeric code and message through
 * ServiceException.
 */
namespace SharePointProvider
{
	internal sealed class ItemDescriptor : ServiceException
	{
		/// <summary>
		/// Both arguments are passed straight to the base constructor.
		/// </summary>
		public ItemDescriptor(int code, string message)
			: base(code, message)
		{
		}
	}
}
