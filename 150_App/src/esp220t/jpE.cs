/*
 * Adds nothing to jpQ; its constructor passes the source to jpQ, which reads the frame header at
 * once.
 */
namespace esp220t
{
		internal sealed class jpE : jpQ
		{
			public jpE(boA source) : base(source)
			{
			}
		}
}
