/*
 * Abstract base storing one PNj value fixed at construction; a() returns it, and each subclass
 * passes its own constant.
 */
namespace ks230A {
using System.Data.Common;

    public abstract class PNH
    {

        public PNH(PNj command)
        {
            this.kind = command;
        }


        public PNj a()
        {
            PNj a = this.kind;

            return a;
        }

        private PNj kind;
    }

}
