/*
 * Reuses FirstValueFunction's skip handling but stores the accumulator's i() value without
 * narrowing it to int, and reports code 12.
 */
namespace Compression
{
    class LastValueFunction : FirstValueFunction
    {
        public LastValueFunction(Pqb node, CompositionState state) : base(node, state)
        {
        }

        protected override object GetFirstValue(ValueBase accumulator)
        {
            object value = accumulator.i();

            return value;
        }

        public override int GetFunctionCode()
        {
            int type = 12;

            return type;
        }
    }
}
