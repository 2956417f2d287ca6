/*
 * Abstract base for item handlers: Tq is the one abstract member and receives each item, while TE,
 * TO and TA are empty hooks a subclass may override. Two flags fixed at construction are reported
 * by ff and fI, and the parameterless constructor sets both to false.
 */
using MelmeTro;

namespace dwo240f
{
    internal abstract class JXM : JXL
    {
        private bool hasSchemaMethod;
        private bool isZip;

        public abstract void Tq(MelmeTro.RSBItem p0);

        public JXM() : this(false, false)
        {
        }

        public JXM(bool isHasSchemaMethod, bool isZIP)
        {
            this.hasSchemaMethod = isHasSchemaMethod;
            this.isZip = isZIP;
        }


        public virtual void TE(MelmeTro.RSBContext bm)
        {
        }

        public virtual void TO(MelmeTro.RSBContext bm)
        {
        }

        public virtual void TA(MelmeTro.RSBItem item)
        {
        }

        /// <summary>
        /// Always true unless a subclass overrides it.
        /// </summary>
        public virtual bool fT()
        {
            bool need = true;
            return need;
        }


        public virtual bool ff()
        {
            bool result = this.hasSchemaMethod;
            return result;
        }

        public virtual bool fI()
        {
            bool result = this.isZip;
            return result;
        }
    }
}
