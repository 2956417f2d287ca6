/*
 * Wraps one private ReaderWriterLock, created when an instance is constructed.
 */
using System.Threading;

namespace App.Labels
{
	class LockHolder
	{
		private ReaderWriterLock lockObject=new ReaderWriterLock();

		public LockHolder()
		{
			lockObject=new ReaderWriterLock();
		}
	}
}
