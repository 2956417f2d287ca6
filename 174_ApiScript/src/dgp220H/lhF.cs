using System.Collections.Generic;
using System.Linq;

namespace dgp220H
{
    /// <summary>
    /// Defines the row processor that removes the specified fields of each row.
    /// </summary>
    internal sealed class lhF : lmv, lrl
    {
        // The internal processor of 'lmv'.
        private readonly lrj B;

        // The array of fields to be removed.
        private readonly lqO[] D;

        /// <summary>
        /// Initializes a new instance of the <see cref="lhF"/> class.
        /// </summary>
        /// <param name="connection">The MongoDB connection.</param>
        /// <param name="downstream">The downstream handler that 'lhF' calls.</param>
        /// <param name="fields">An array of <see cref="lqO"/> that represents the fields to remove from the result.</param>
        protected internal lhF(lNO connection, lmq downstream, lqO[] fields)
            :base(connection, downstream)
        {
            B = new lrj(this);
            D = fields;
        }

        /// <summary>
        /// Passes the read bytes to the internal processor.
        /// </summary>
        public override void Oq(byte[] b, int c, int d)
        {
            B.L(b, c, d);
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void yZ(string path)
        {
        }

        /// <summary>
        /// Handles the end of an element; forwards the processed row at the end of a document.
        /// </summary>
        public void WF(string element)
        {
            // Only a null element, which ends a whole document, triggers row output.
            if (element != null)
            {
                return;
            }

            // The last document contained in 'B'.
            int size = B.B().bc();
            // The newest document is always the last one in the processor's list.
            lrw rootRow = B.B().Ay(size - 1);

            // Each path writes into the slot given by its own index S, so the indexes must be
            // within D.Length.
            object[] objectsInRow = new object[D.Length];
            foreach (lqO curInfo in D)
            {
                lqg.f(objectsInRow, rootRow, curInfo, k.dke, k.X, k.dkz);
            }

            // Call 'Wi' of the downstream with the processed values.
            C.Wi(objectsInRow);

            // The parsing tree contained in 'rootRow' is released.
            rootRow.T();

            B.B().Remove(rootRow);
        }

        public void Ax(int depth, string prefix) {}
        public void Ay(string decision, int index) {}
        public void Wu(long b) {}
        public void Wq(int a) {}
        public void Ws(decimal? b) {}
        public void WO(double? b) {}
        public void WE(bool b) {}
    }
}
