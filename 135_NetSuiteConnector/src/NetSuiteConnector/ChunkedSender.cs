/*
 * Extends ChunkedBase, calling s(4) once constructed and again after each base kDR call.
 */
using System;

namespace NetSuiteConnector
{
	internal sealed class ChunkedSender:ChunkedBase
	{
		
		public ChunkedSender(System.Object owner, System.Object context):base(owner, context)
		{
			this.s(4);
		}
		public override void  kDR()
		{
			base.kDR();
			this.s(4);
		}
	}
}
