/*
 * A column node that carries a literal. The constructor passes name as both base arguments and
 * reads the literal's I() text once, so J keeps returning that cached text. eP and ef return or
 * delegate to the literal, eS and ey report whether the literal and m() are non-null, and VT makes
 * a new SlK on the same literal and copies the remaining state through Au.
 */
namespace ehp200V
{
    internal sealed class SlK : npQ
    {
        private readonly nMf literal;
        private string literalValue;

        public SlK(string name, nMf literal) : base(name, name)
        {
            this.literal = literal;
            literalValue = this.literal.I();
        }

        public string J()
        {
            string result = literalValue;
            return result;
        }

        public override nlB eP()
        {
            nlB result = this.literal;
            return result;
        }

        public override bool Equals(string name)
        {
            bool result;
            // When dZ.rK(name) holds, the result is false without consulting the literal.
            // Otherwise the result is gYZ.m(name, J()), which uses the cached literal text.
            bool empty = dZ.rK(name);
            if (!empty)
            {
                result = gYZ.m(name, ((nlv)this).J());
            }
            else
            {
                result = false;
            }

            return result;
        }

        public override object VT()
        {
            SlK copy = new SlK(m(), this.literal);
            copy.Au(this);
            object result = copy;
            return result;
        }

        public override bool eS()
        {
            bool result = !(this.literal == null);
            return result;
        }

        public override nMQ ef()
        {
            nMQ result;
            bool noLiteral = (this.literal == null);
            if (!noLiteral)
            {
                result = this.literal.ef();
            }
            else
            {
                // With no literal, the nMQ comes from nMQ.B() instead.
                result = nMQ.B();
            }

            return result;
        }

        public override bool ey()
        {
            bool result = !(m() == null);
            return result;
        }
    }
}
