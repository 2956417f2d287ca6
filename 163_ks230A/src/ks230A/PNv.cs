/*
 * Pot node that keeps one literal string, returned by C(); AB reports true, AZ returns Pdz.n()
 * rather than a value built from the literal, and AD copies it by creating a new PNv with the same
 * string.
 */
namespace ks230A {
using System.Data.Common;

    internal class PNv : Pot
    {
        private readonly string literal;

        public PNv(string literal)
        {
            this.literal = literal;
        }

        public override bool AB()
        {
            bool a = true;
            return a;
        }

        public override Pdz AZ()
        {
          return Pdz.n();
        }

        public override object AD()
        {
            object a = new PNv(this.literal);
            return a;
        }

        protected override void IM(Pot orig)
        {
        }

        public string C()
        {
            string a = this.literal;

            return a;
        }
    }

}
