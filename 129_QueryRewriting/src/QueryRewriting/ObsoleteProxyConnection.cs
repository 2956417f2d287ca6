/*
 * Wraps ProxyConnection as an obsolete subclass whose second constructor casts its nB listener to
 * nj.
 */
using System;

namespace QueryRewriting
{
	[System.Obsolete]
	internal class ObsoleteProxyConnection : ProxyConnection
	{
		[System.Obsolete]
		public ObsoleteProxyConnection()
		{
		}

		[System.Obsolete]
		public ObsoleteProxyConnection(nB messageListener) : base((nj)messageListener)
		{
		}
	}
}
