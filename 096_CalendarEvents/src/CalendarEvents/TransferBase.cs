/*
 * Passes owner and settings straight to ResponseHandlerBase and adds no members of its own.
 */
using System;

namespace CalendarEvents
{
    class TransferBase : ResponseHandlerBase
    {
	
	public TransferBase(Object owner, Object settings) : base(owner, settings) {}
    }
}
