/*
 * Holds a volatile flag that Cancel sets, visible across threads.
 */
namespace dds240O
{
	internal class CancelFlag
	{
		private volatile bool cancelled = false;


		public void Cancel()
		{
			cancelled = true;
		}
	}
}
