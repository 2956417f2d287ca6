/*
 * Declares an empty internal class with no members or behavior.
 */
using System.Runtime.Remoting.Messaging;

namespace QueryRewriting
{
	internal class ReservedPlaceholder {}
}
