/*
 * Tees every byte written to a main stream and to an auxiliary Sru, which buffers a copy and
 * persists it when closed. The base constructor gives this object its own MemoryStream, but the
 * overridden writes go only to main and aux. After D or qJ, the aux side is closed and detached,
 * so later writes reach main only.
 */
using System;
namespace dyo150f
{
    internal sealed class Srq : Srb
    {
        private SiM request = null;
        /// <summary>
        /// When true, a failed cache write is logged through request.bog and swallowed so that the
        /// main output continues. When false, the exception propagates.
        /// </summary>
        public bool q = true;

        private Srb main = null;
        private Sru aux = null;

        public Srq(Srb main, Sru aux, SiM r) : base()
        {
            this.main = main;
            this.aux = aux;
            this.request = r;
        }

        public override void qJ()
        {
            // Each side is set to null after closing, so a repeat call does nothing.
            if (main != null)
            {
                main.qJ();
                main = null;
            }

            if (aux != null)
            {
                aux.qJ();
                aux = null;
            }
        }

        public void D()
        {
            if (aux != null)
            {
                // Closing the Sru is what persists its buffered bytes, so D completes the cache
                // copy early while main stays open.
                aux.qJ();
                aux = null;
            }
        }

        public Sru S()
        {
            Sru result = this.aux;
            return result;
        }

        public override void qh()
        {
            if (main != null)
                main.qh();
            if (aux != null)
                aux.qh();
        }

        /// <summary>
        /// main is written first; if it throws, aux is not written for this buffer.
        /// </summary>
        public override void qW(byte[] buf)
        {
            if (main != null)
            {
                main.qW(buf);
            }
            if (aux != null)
            {
                if (!q)
                {
                    aux.qW(buf);
                    return;
                }
                try
                {
                    aux.qW(buf);
                }
                catch (System.Exception e)
                {
                    request.bog.n("Could not write to cache stream.", e);
                }
            }
        }

        public override void qW(int i)
        {
            if (main != null)
            {
                main.qW(i);
            }
            if (aux != null)
            {
                if (!q)
                {
                    aux.qW(i);
                    return;
                }
                try
                {
                    aux.qW(i);
                }
                catch (System.Exception e)
                {
                    request.bog.n("Could not write to cache stream.", e);
                }
            }
        }
    }
}
