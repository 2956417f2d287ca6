/*
 * Pbo that pairs a PNX command with a Pdz array; P and o return them as stored, and AD builds a
 * copy.
 */
namespace ks230A {
using System.Data.Common;

    internal sealed class PNP : Pbo
    {
        public PNP(PNX command, Pdz[] f)
        {
            this.command = command;
            this.values = f;
        }

        public PNX P()
        {
            PNX a = this.command;

            return a;
        }

        public Pdz[] o()
        {
            Pdz[] a = this.values;

            return a;
        }

        public object AD()
        {
            // The array is rebuilt element by element through each Pdz's AD, while the PNX is
            // shared by reference; a null array or element would throw here.
            Pdz[] copies = new Pdz[this.values.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                copies[i] = (Pdz) this.values[i].AD();
            }
            PNP z = new PNP(this.command, copies);
            object a = z;

            return a;
        }

        private PNX command;

        private Pdz[] values;
    }

}
