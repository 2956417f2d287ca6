/*
 * Adds one row of parameter values. SetValues must come before lY, which sizes each value through
 * VFl.S by its parameter's dataType and adds one to w per call. Fits checks a candidate row
 * against the room that is left.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class ParametersPart : VVB
    {
        public ParametersPart(VVs packet, ParameterInfo[] parameters) : base(32, packet)
        {
            this.parameters = parameters;
        }

        public void SetValues(object[] values)
        {
            this.values = values;
        }

        public override void lY()
        {
            int i = 0;
            // values[i] pairs with parameters[i], so values may not be longer than parameters.
            while (i < this.values.Length)
            {
                this.f += VFl.S(this.parameters[i].dataType, this.values[i], this.F);
                i++;
            }
            this.w++;
        }

        public override void ls()
        {
        }

        public bool Fits(object[] rowValues)
        {
            int capacity = this.F.D();
            int remaining = capacity - this.Q();
            if (remaining < 0)
            {
                return false;
            }
            for (int i = 0; i < rowValues.Length; i++)
            {
                int size = VFl.W(this.parameters[i].dataType, rowValues[i], this.F);
                if (remaining < size)
                {
                    return false;
                }
                remaining -= size;
            }
            // An exact fill counts as not fitting. With capacity 100 and Q() at 60, sizes 10 and
            // 30 leave 0 and return false, while sizes 10 and 20 leave 10 and return true.
            return remaining > 0;
        }

        private object[] values;

        private ParameterInfo[] parameters;
    }
}
