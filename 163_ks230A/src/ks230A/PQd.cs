/*
 * Pot node wrapping an array of Pot items, returned by X(); AB reports false and AZ returns
 * Pdz.n().
 */
namespace ks230A {
using System.Data.Common;

    internal sealed class PQd : Pot
    {
        private readonly Pot[] items;

        public PQd(Pot[] v)
        {
            this.items = v;
        }

        public Pot[] X()
        {
            Pot[] a = this.items;

            return a;
        }

        public override bool AB()
        {
            return false;
        }

        public override Pdz AZ()
        {
          return Pdz.n();
        }

        public override object AD()
        {
            // The copy shares the same array instance rather than copying the items, and IM is
            // empty, so nothing more is transferred.
            PQd b = new PQd(this.items);

            b.IM(this);
            object a = b;

            return a;
        }

        protected override void IM(Pot orig)
        {
        }

    }

}
