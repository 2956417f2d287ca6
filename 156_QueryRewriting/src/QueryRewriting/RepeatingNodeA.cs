/*
 * EdiToXmlConverter variant that calls N(4) after construction and again after every Reset, so a
 * reset instance gets the same call as a new one.
 */
namespace QueryRewriting
{
    internal sealed class RepeatingNodeA: EdiToXmlConverter
    {
        public RepeatingNodeA(object z, object ae) :
            base(z, ae)
        {
            this.N(4);
        }

        public override void Reset()
        {
            base.Reset();
            this.N(4);
        }
    }
}
