/*
 * Gives each instance its own private ReaderWriterLock, created during construction.
 */
using System.Threading;

namespace SharePointProvider
{
		internal class ResourceLock
		{
				private ReaderWriterLock readerWriterLock = new ReaderWriterLock();
				public ResourceLock(){readerWriterLock = new ReaderWriterLock();}
		}
}
