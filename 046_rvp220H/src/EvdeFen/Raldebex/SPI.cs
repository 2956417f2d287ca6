/*
 * Moves assignments out of expression trees and pushes NEGATE out of certain functions during
 * traversal. ContainsAssignment and ConditionContainsAssignment search an expression for IGz or
 * IRP nodes, and when one is found an SPL converts the whole node instead of the base traversal.
 * Statement nodes are handled by recursing into the nested IRe and the IGO, while the IRw part is
 * converted by a separate SPI instance.
 */
namespace EvdeFen.Raldebex
{
    internal sealed class SPI : FXP
    {
        /// <summary>
        /// True for an IGz or IRP at this level, for an IGP with any non-null parameter that
        /// contains one, and for a condition per ConditionContainsAssignment; every other node,
        /// null included, gives false. The loop stops at the first hit.
        /// </summary>
        private static bool ContainsAssignment(IdL idjIdQualifiedName)
        {
            bool v = false;
            bool v2 = idjIdQualifiedName is IGz;
            bool result;
            if (v2)
            {
                result = true;
                return result;
            }
            v2 = idjIdQualifiedName is IRP;
            if (v2)
            {
                result = true;
                return result;
            }
            v2 = idjIdQualifiedName is IGP;
            if (v2)
            {
                IGP functionRef = (IGP)idjIdQualifiedName;
                IdS <IdL> enumerator = functionRef.p().sR();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IdL idjParameter = enumerator.get_Current();
                        v2 = idjParameter != null;
                        if (v2)
                        {
                            v = SPI.ContainsAssignment(idjParameter);
                            v2 = v;
                            if (v2)
                            {
                                break;
                            }
                        }
                    }
                    result = v;
                    return result;
                }
                finally
                {
                    bool v3 = enumerator != null;
                    if (v3)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            v2 = idjIdQualifiedName is IdC;
            if (v2)
            {
                result = SPI.ConditionContainsAssignment((IdC)idjIdQualifiedName);
                return result;
            }
            result = false;
            return result;
        }
        /// <summary>
        /// An IdY is searched on both operands. An Idh is searched only through operands that are
        /// IdC or IGP, left first, stopping at the first hit; other conditions give false.
        /// </summary>
        private static bool ConditionContainsAssignment(IdC idjBool)
        {
            bool v = false;
            bool v2 = idjBool is IdY;
            if (v2)
            {
                IdY postfix = (IdY)idjBool;
                IdL a = postfix.X();
                IdL idjBool2 = postfix.p();
                v2 = SPI.ContainsAssignment(a) || SPI.ContainsAssignment(idjBool2);
                if (v2)
                {
                    v = true;
                }
            }
            else
            {
                v2 = idjBool is Idh;
                if (v2)
                {
                    Idh predicate = (Idh)idjBool;
                    v2 = predicate.F() is IdC;
                    if (v2)
                    {
                        v = SPI.ConditionContainsAssignment((IdC)predicate.F());
                    }
                    v2 = !v && predicate.F() is IGP;
                    if (v2)
                    {
                        v = SPI.ContainsAssignment(predicate.F());
                    }
                    v2 = !v && predicate.E() is IdC;
                    if (v2)
                    {
                        v = SPI.ConditionContainsAssignment((IdC)predicate.E());
                    }
                    v2 = !v && predicate.E() is IGP;
                    if (v2)
                    {
                        v = SPI.ContainsAssignment(predicate.E());
                    }
                }
            }
            bool result = v;
            return result;
        }
        /// <summary>
        /// v records whether anything changed; the statement is rebuilt only then, passing the new
        /// t and oh and every other part as read.
        /// </summary>
        protected override IRe Rf(IRe stmt)
        {
            IRw fW = stmt.F();
            IRe t = stmt.t();
            IGO oh = stmt.n();
            bool v = false;
            bool v2 = fW != null;
            if (v2)
            {
                // The IRw goes through a fresh SPI via Rs, and its return value seeds v; fW itself
                // is passed to the new IRe as the same reference.
                SPI converter = new SPI();
                v = converter.Rs(new IRL((Iee)fW));
            }
            v2 = t != null;
            if (v2)
            {
                IRe b = this.Rf(t);
                v2 = (object)b != (object)t;
                if (v2)
                {
                    t = b;
                    v = true;
                }
            }
            v2 = oh != null;
            if (v2)
            {
                IRe a = this.Rf(oh.S());
                IdC idjBool = this.Rf(oh.L());
                // Both S() and L() are recursed; a new IGO is built when either comes back as a
                // different object, keeping F(), j() and b().
                v2 = (object)a != (object)oh.S() || (object)idjBool != (object)oh.L();
                if (v2)
                {
                    oh = new IGO(oh.F(), a, idjBool, oh.j(), oh.b());
                    v = true;
                }
            }
            v2 = v;
            if (v2)
            {
                stmt = new IRe(stmt.q(), stmt.u(), stmt.C(), stmt.E(), oh, t, fW, stmt.I(), stmt.Mq(), stmt.Mu());
            }
            IRe result = stmt;
            return result;
        }
        /// <summary>
        /// Order matters. A node containing an assignment is converted whole by SPL and returned
        /// without base.Rf; only if it has none is its sJ() checked, and only after that the NEGATE
        /// pattern.
        /// </summary>
        protected override Idj Rf(Idj idj)
        {
            bool v = SPI.ContainsAssignment(idj);
            Idj result;
            Idj a;
            if (v)
            {
                SPL sentinel = new SPL();
                sentinel.r(idj);
                a = (Idj)sentinel.p();
                result = a;
                return result;
            }
            v = idj.sJ() != null && SPI.ContainsAssignment(idj.sJ());
            if (v)
            {
                SPL sentinel = new SPL();
                sentinel.r(idj.sJ());
                // The assignment is inside sJ(), so the result is a new IGI built from F() and the
                // converted sJ().
                a = new IGI(idj.F(), sentinel.p());
                result = a;
                return result;
            }
            v = SPj.d(idj);
            if (v)
            {
                IGP functionRef = (IGP)idj;
                // The pattern needs exactly one parameter that is an IGP named NEGATE; only
                // NEGATE's first parameter is kept as the argument.
                v = 1 == functionRef.p().sV() && functionRef.p().F(0) is IGP;
                if (v)
                {
                    IGP minMaxExpr = (IGP)functionRef.p().F(0);
                    v = FtU.Pg("NEGATE", minMaxExpr.F());
                    if (v)
                    {
                        IdL argument = minMaxExpr.p().F(0);
                        // Example: MIN(NEGATE(x)) becomes NEGATE(MAX(x)) and MAX(NEGATE(x))
                        // becomes NEGATE(MIN(x)); any other function f accepted by SPj.d gives
                        // NEGATE(f(x)) with its name kept.
                        v = FtU.Pg("MIN", functionRef.F());
                        if (v)
                        {
                            functionRef = new IGP("MAX", functionRef.E(), functionRef.p());
                            functionRef.p().F(0, argument);
                        }
                        else
                        {
                            v = FtU.Pg("MAX", functionRef.F());
                            if (v)
                            {
                                functionRef = new IGP("MIN", functionRef.E(), functionRef.p());
                                functionRef.p().F(0, argument);
                            }
                            else
                            {
                                functionRef.p().F(0, argument);
                            }
                        }
                        // NEGATE is rebuilt over its own parameter list, which now holds the
                        // function, and takes functionRef.E() as its second argument; the result
                        // is returned without further traversal.
                        minMaxExpr.p().F(0, functionRef);
                        minMaxExpr = new IGP("NEGATE", functionRef.E(), minMaxExpr.p());
                        result = minMaxExpr;
                        return result;
                    }
                    // Functions accepted by SPj.d whose single argument is not a NEGATE call go
                    // through the base traversal. Other nodes also go through the base
                    // traversal.
                    result = base.Rf(idj);
                    return result;
                }
            }
            result = base.Rf(idj);
            return result;
        }
        /// <summary>
        /// A bare IRP is converted by SPL directly instead of going through base.Rf.
        /// </summary>
        protected override IdL Rf(IdL idjIdQualifiedName)
        {
            bool v = idjIdQualifiedName is IRP;
            if (v)
            {
                SPL sentinel = new SPL();
                sentinel.r(idjIdQualifiedName);
                IdL a = sentinel.p();
                IdL result = a;
                return result;
            }
            IdL a2 = base.Rf(idjIdQualifiedName);
            IdL result2 = a2;
            return result2;
        }
    }
}
