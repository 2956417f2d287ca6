/*
 * Obsolete type whose two constructors only forward to the StorageClient base constructors.
 */
using System;

namespace Archiving
{
	[Obsolete]
	internal class ObsoleteAuthProvider : StorageClient
	{
		[Obsolete]
		public ObsoleteAuthProvider() : base()
		{
		}

		[Obsolete]
		public ObsoleteAuthProvider(ITraceListener passThrough) : base((IResponseHandler)passThrough)
		{
		}
	}
}
