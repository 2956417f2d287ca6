/*
 * A column expression that stands for a literal value rather than a table column. It can carry an
 * optional name, which is passed to the base as both of its names. Its value comes from the
 * literal, and a missing literal yields Ayq.H().
 */
namespace dno230Y
{
    internal sealed class AmX : AmA, AcL
    {
        private readonly Ayt literal;

        public AmX(Ayt value) : base((string)null, (string)null)
        {
            literal = value;
        }

        public AmX(string name, Ayt value) : base(name, name)
        {
            literal = value;
        }

        public override Ame BN()
        {
            Ame result = literal;
            return result;
        }

        public override object hE()
        {
            AmX obj = new AmX(b(), literal);
            obj.Qj(this);
            return obj;
        }

        /// <summary>
        /// Always false, so name-based lookup never matches this column.
        /// </summary>
        public override bool Equals(string name)
        {
            bool result = false;
            return result;
        }

        public override bool Bi()
        {
            bool result = literal != null;
            return result;
        }

        public override Ayq BU()
        {
            Ayq result;
            if (literal != null)
            {
                result = literal.BU();
            }
            else
            {
                result = Ayq.H();
            }
            return result;
        }

        /// <summary>
        /// True only when a name was supplied and b() is non-null; the one-argument constructor
        /// leaves it null.
        /// </summary>
        public override bool BP()
        {
            bool result;
            if (b() != null)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
}
