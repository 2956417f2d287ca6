/*
 * EdiToXmlConverter variant that calls N(3) after construction and again after every Reset, so a
 * reset instance gets the same call as a new one.
 */
namespace QueryRewriting
{
    internal sealed class RepeatingNodeC: EdiToXmlConverter
    {
        public RepeatingNodeC(object z, object ae) :
            base(z, ae)
        {
            this.N(3);
        }

        public override void Reset()
        {
            base.Reset();
            this.N(3);
        }
    }
}
