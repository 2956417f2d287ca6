/*
 * With seconds 5, IsExpired is true once Clock.r() minus StartTicks reaches 5000; a negative limit
 * never expires.
 */
namespace DataProvider
{
	internal sealed class ExpiringEntry
	{
        public object Payload;
		public long StartTicks;

		public bool IsExpired(int seconds)
		{
		    if (seconds < 0) {
                return false;
			} else {
				long rTime = Clock.r() - StartTicks;
				
				return rTime >= (seconds * 1000);
			}
		}
	}
}
