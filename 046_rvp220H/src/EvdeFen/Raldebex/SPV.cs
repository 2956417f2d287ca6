/*
 * Makes predicates explicit. Inside Idh and Idk, an operand that is not itself a condition is
 * wrapped in an IdY with (ImG)8, the text PREDICT TRUE and a constant value, while condition
 * operands are converted recursively. Other conditions go through the base rules, whose operand
 * conversion sends nested conditions back through this override.
 */
namespace EvdeFen.Raldebex
{
    internal sealed class SPV : SPS
    {
        protected internal override IdC se(IdC src)
        {
            bool v = src is Idh;
            IdC a;
            if (v)
            {
                Idh predicate = (Idh)src;
                IdL idjBool = predicate.F();
                v = idjBool is IdC;
                if (v)
                {
                    idjBool = this.se((IdC)idjBool);
                }
                else
                {
                    // An Idh operand gets its constant from IQL.g(), unlike the Idk case below.
                    IQj indicatorValue = new IQj(IQL.g());
                    IdY indicator = new IdY(idjBool, (ImG)8, "PREDICT TRUE", indicatorValue);
                    idjBool = indicator;
                }
                IdL idjBool2 = predicate.E();
                v = idjBool2 is IdC;
                if (v)
                {
                    idjBool2 = this.se((IdC)idjBool2);
                }
                else
                {
                    IQj indicatorValue = new IQj(IQL.g());
                    IdY indicator = new IdY(idjBool2, (ImG)8, "PREDICT TRUE", indicatorValue);
                    idjBool2 = indicator;
                }
                // Wrapping always yields a new object, so an Idh with any non-condition operand is
                // always rebuilt; one whose condition operands convert to themselves is returned
                // as is.
                v = (object)idjBool == (object)predicate.F() && (object)idjBool2 == (object)predicate.E();
                if (!v)
                {
                    src = new Idh(idjBool, predicate.S(), idjBool2);
                    a = src;
                    return a;
                }
            }
            else
            {
                // For Idk, a non-condition operand is wrapped, using an explicit TRUE constant. A
                // condition operand is recursed into.
                v = src is Idk;
                if (v)
                {
                    Idk notexist = (Idk)src;
                    IdL idjParameter = notexist.W();
                    v = !(idjParameter is IdC);
                    if (v)
                    {
                        IQL valDefaultConstant = new IQL((IQU)3, "TRUE");
                        IQj indicatorValue = new IQj(valDefaultConstant);
                        IdY indicator = new IdY(idjParameter, (ImG)8, "PREDICT TRUE", indicatorValue);
                        Idk notexist2 = new Idk(indicator);
                        a = notexist2;
                        return a;
                    }
                    // The Idk is rebuilt only if converting its condition operand produced a new
                    // object.
                    IdC inner = this.se((IdC)idjParameter);
                    if ((object)inner != (object)idjParameter)
                    {
                        a = new Idk(inner);
                        return a;
                    }
                }
                else
                {
                    a = base.se(src);
                    return a;
                }
            }
            a = src;
            return a;
        }
    }
}
