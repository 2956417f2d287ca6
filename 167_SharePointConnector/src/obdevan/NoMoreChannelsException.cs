/*
 * Exception in category Cluster with a fixed message, wrapping its cause.
 */
using System;

namespace obdevan
{
	internal sealed class NoMoreChannelsException : CategorizedException
	{
		public NoMoreChannelsException(Exception inner)
			: base("Cluster", "No more channels.", inner)
		{
		}
	}
}
