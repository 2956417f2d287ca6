/*
 * Exception types for scripting errors. CRG takes a command, a message and a CjV element. It keeps
 * the element, a file name and a relative line number, and hands a file/line text to CRt as the
 * detail. CRo and CRs add fixed texts. CRK reports an item that cannot be modified. CRz copies
 * another CRt.
 */
namespace welleFen
{
    using System;

    /// <summary>
    /// Scripting Exception.
    /// </summary>
    class CRG : CRt
    {
        /// <summary>
        /// The element the error was raised for; it may be null.
        /// </summary>
        internal CjV h = null;
        /// <summary>
        /// F and c stay "" and 0 when the element or its W is null.
        /// </summary>
        internal System.String F = "";
        internal int c = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="CRG"/> class. 
        /// </summary>
        internal CRG(string cmd, string msg, CjV e)
            : base(cmd, msg, CRG.Location(e))
        {
            if (e != null && e.W != null)
            {
                F = CUN.j(e.W.chm);
                c = e.cgl - e.W.l;
            }

            this.h = e;
        }

        /// <summary>
        /// Builds the detail passed to CRt in place of "cmd -- msg". It is empty when the element,
        /// W or W.chm is null.
        /// </summary>
        private static string Location(CjV e)
        {
            string loc = "";

            if (e != null && e.W != null && e.W.chm != null)
            {
#pragma warning disable 1591
                loc = "\n File: " + (CUN.j(e.W.chm)) + "\n Line: " + (e.cgl - e.W.l);
#pragma warning restore 1591
            }
            return loc;
        }
    }

    /// <summary>
    /// Scripting Exception.
    /// </summary>
    sealed class CRo : CRG
    {
#pragma warning disable 1591
        public CRo(CjV e) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", e)
        {
        }
#pragma warning restore 1591
    }

    /// <summary>
    /// Scripting Exception.
    /// </summary>
    sealed class CRs : CRG
    {
#pragma warning disable 1591
        internal CRs(CjV e) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", e)
        {
        }
#pragma warning restore 1591
    }


    /// <summary>
    /// Read-only item exception.
    /// </summary>
    sealed class CRK : CRt
    {
#pragma warning disable 1591
        internal CRK()
            : base("mirorel:item", "This item cannot be modified.")
        {
        }
#pragma warning restore 1591
    }

#pragma warning disable 1591
    sealed class CRz : CRt
    {
        /// <summary>
        /// Copies command, message and detail, but the base overload used takes no inner exception,
        /// so the original exception is not chained.
        /// </summary>
        internal CRz(CRt e)
            : base(e.C(), e.T(), e.K())
        {
        }
    }
#pragma warning restore 1591

}
