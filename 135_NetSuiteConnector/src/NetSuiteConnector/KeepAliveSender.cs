/*
 * Extends X12Parser, passing owner and context to its base, then calling BeginLevel(5).
 */
using System;

namespace NetSuiteConnector
{
	internal sealed class KeepAliveSender:X12Parser
	{
		public KeepAliveSender(System.Object owner, System.Object context):base(owner, context)
		{
			this.BeginLevel(5);
		}
	}
}
