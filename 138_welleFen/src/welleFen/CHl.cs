using System;
using System.Web;

namespace welleFen
{
    //====================================================================
    // START CLASS
    //====================================================================

    /// <summary>
    /// <p>Writes the response through a formatter.</p>
    /// </summary>
    internal sealed class CHl : CFl, CFB
    {
        public CHl(CFy ew)
        {
            this._formatter = ew;
        }

        /// <summary>
        /// <p>Implements code that needs to be executed for every item.</p>
        /// </summary>
        public void ww(Cpl context, CyC item)
        {
            CpG view = new CpG(item);
            view.s(false);
            string output = this._formatter.pi(view);
            if (output != null && !output.Equals(""))
            {
                this._buffer.Jk(output);
                this.Flush(context);
            }
        }


        /// <summary>
        /// <p>Implements cleanup code that is executed
        /// when the response is done.</p>
        /// </summary>
        public void pQ(Cpl context)
        {
            string output = this._formatter.pk();
            if (output != null && !output.Equals(""))
            {
                this._buffer.Jk(output);
                this.Flush(context);
            }
        }


        private void Flush(Cpl context)
        {
            // Flush all accumulated data.
            try
            {
                byte[] data = Cji.H(this._buffer.ToString());
                if (context.X != null)
                {
                    context.X.VU(data);
                    context.X.pR();
                }
                this._buffer = new CmV();
            }
            catch (System.Exception ex)
            {
                throw new CRt("rsb:repsonse", "Unable to write to the response.The write failed because of the following error." + Cjq.e(ex));
            }
        }

        /// <summary>
        /// <p>Implements code that is executed
        /// when an error occurres.</p>
        /// </summary>
        public void wY(Cpl context, CRt error)
        {
            throw error;
        }


        /// <summary>
        /// <p>Implements code that needs to be executed for the
        /// start of the response.</p>
        /// </summary>
        public void pG(Cpl context)
        {
            string output = this._formatter.Uz(new CpG(context.K()), null);
            if (output != null && !output.Equals(""))
            {
                this._buffer.Jk(output);
                this.Flush(context);
            }
        }

        private CFy _formatter = null;

        // Buffer where the output is collected.
        private CmV _buffer = new CmV();

    }
    //====================================================================
    // END CLASS
    //====================================================================
}
