/*
 * Two record classes build on CommandException, passing each constructor's message and details to
 * its base unchanged.
 */
using System;

namespace App.Records
{
    internal class RecordBase : CommandException
    {
        public RecordBase(String message, String details) : base(message, details) { }
    }

    /// <summary>
    /// Adds no members of its own and differs from RecordBase only by type.
    /// </summary>
    internal class DerivedRecord : RecordBase
    {
        public DerivedRecord(String message, String details) : base(message, details) { }
    }
}
