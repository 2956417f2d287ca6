/*
 * Extends EdiWriter, passing owner and context to its base, then calling kaL(5).
 */
using System;

namespace NetSuiteConnector
{
	internal sealed class KeepAliveReceiver:EdiWriter
	{
		public KeepAliveReceiver(System.Object owner, System.Object context):base(owner, context)
		{
			this.kaL(5);
		}
	}
}
