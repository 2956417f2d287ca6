/*
 * Converts assignments into EXPR function calls: an IRP becomes EXPR over an IQj built from (IQU)2
 * and d(), its converted left side and its converted right side. Updates, and EXPR calls wrapping
 * a single assignment, are flattened onto that form.
 */
namespace EvdeFen.Raldebex
{
    internal sealed class SPL : SPS
    {
        protected internal override IdL se(IdL idjIdQualifiedName)
        {
            bool v = idjIdQualifiedName is IRP;
            IdL a;
            if (v)
            {
                IRP assignment = (IRP)idjIdQualifiedName;
                IdL a2 = assignment.p();
                IdL idjDefine = assignment.H();
                IdF <IdL> parameters = new IdF <IdL>();
                parameters.Add(new IQj((IQU)2, assignment.d()));
                parameters.Add(this.se(a2));
                parameters.Add(this.se(idjDefine));
                IGP functionRef = new IGP("EXPR", parameters);
                a = functionRef;
            }
            else
            {
                a = base.se(idjIdQualifiedName);
            }
            return a;
        }
        protected internal override Idj se(IGz update)
        {
            IRP assignment = (IRP)update.sB();
            // The converted assignment supplies the name, parameters and d(); update.E() is kept
            // only when sf() is true.
            IGP functionRef = (IGP)this.se((IdL)assignment);
            bool v = update.sf();
            Idj result2;
            if (v)
            {
                Idj result = new IGP(functionRef.F(), update.E(), functionRef.p(), functionRef.d());
                result2 = result;
            }
            else
            {
                Idj result = new IGP(functionRef.F(), functionRef.p(), functionRef.d());
                result2 = result;
            }
            return result2;
        }
        protected internal override Idj se(IGP functionRef)
        {
            bool v = FtU.Pg("EXPR", functionRef.F());
            Idj a;
            if (v)
            {
                // Example: EXPR(a = b) becomes EXPR with the three converted parameters of a = b,
                // keeping this call's E() and d() instead of nesting one EXPR inside another.
                v = 1 == functionRef.p().sV() && functionRef.p().F(0) is IRP;
                if (v)
                {
                    IGP functionRef2 = (IGP)this.se(functionRef.p().F(0));
                    IGP functionRef3 = new IGP(functionRef.F(), functionRef.E(), functionRef2.p(), functionRef.d());
                    a = functionRef3;
                    return a;
                }
            }
            a = base.se(functionRef);
            return a;
        }
    }
}
