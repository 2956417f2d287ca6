/*
 * Base for workbook XML elements. Clone returns a shallow memberwise copy, and Equals and
 * GetHashCode defer to the base class so that subclasses can override them.
 */
using System;

namespace rxo200P
{
    internal abstract class XlsxWorkbookElement : iPy, ICloneable
    {
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected XlsxWorkbookElement()
        { }
    }
}
