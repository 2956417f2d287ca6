/*
 * Defines a sealed, mutable holder for two public 32-bit integer fields, each starting at zero.
 */
using System;
using System.Data.Odbc;
using System.Data.Common;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DriverInternals
{
        sealed class IntPair
        {
                public Int32 First	= 0;
                public Int32 Second    = 0;
        }
}
