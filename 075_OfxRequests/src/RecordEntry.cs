/*
 * Defines an internal record type whose constructor passes both arguments straight to RecordBase.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;

namespace OfxRequests
{
	internal class RecordEntry : RecordBase
	{
		public RecordEntry(object first, object second) : base(first, second)
		{
		}
	}
}
