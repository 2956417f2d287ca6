/*
 * EdiToXmlConverter variant that calls N(2) after construction and again after every Reset, so a
 * reset instance gets the same call as a new one.
 */
namespace QueryRewriting
{
    internal sealed class RepeatingNodeB: EdiToXmlConverter
    {
        public RepeatingNodeB(object z, object ae) :
            base(z, ae)
        {
            this.N(2);
        }

        public override void Reset()
        {
            base.Reset();
            this.N(2);
        }
    }
}
