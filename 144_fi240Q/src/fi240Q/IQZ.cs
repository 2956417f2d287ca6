/*
 * Wraps a value as an IhF with a null first base argument, and its MqK returns an IRe built from
 * this instance.
 */
namespace fi240Q
{
    internal sealed class IQZ : IhF
    {
        public IQZ(object value) : base(null, value)
        {
        }
        protected internal override CZM MqK()
        {
            CZM result = new IRe(false, (IhF)this);
            return result;
        }
    }
}
