/*
 * EdiToXmlConverter variant that calls N(1) after construction and again after every Reset, so a
 * reset instance gets the same call as a new one.
 */
namespace QueryRewriting
{
    internal sealed class RepeatingNodeD: EdiToXmlConverter
    {
        public RepeatingNodeD(object z, object ae) :
            base(z, ae)
        {
            this.N(1);
        }

        public override void Reset()
        {
            base.Reset();
            this.N(1);
        }
    }
}
