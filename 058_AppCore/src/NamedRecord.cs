/*
 * A sealed RecordBase subtype whose constructor passes its integer and string straight to the base
 * constructor.
 */
using System.Data.Odbc;
using System.Data.Common;

namespace App.Core
{
        internal sealed class NamedRecord : RecordBase
        {
                public NamedRecord(int i, string s) : base(i, s)
                {
                }
        }
}
