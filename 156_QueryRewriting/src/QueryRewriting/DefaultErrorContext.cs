/*
 * Empty marker subclass of ExceptionKind2, recognized later by type checks.
 */
using System.Runtime.CompilerServices;

namespace QueryRewriting
{
	internal sealed class DefaultErrorContext : ExceptionKind2
	{
	}
}
