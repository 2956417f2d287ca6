/*
 * Decides which plan object handles a statement. Classify and CollectOperands walk the statement's
 * condition. The walk accepts only JFq comparisons whose operator is JGl.O, joined by JFX nodes
 * whose operator is JSN.R, with JSu references or Tdc literals as leaves. If the walk succeeds and
 * the two operand counts are equal, bK builds an OFY from the collected lists. Otherwise it builds
 * an OFO, which also refuses any query whose condition is null.
 */
namespace frp240r
{
    internal sealed class OFO : OFT
    {
        public static OlN bK(OSW statement, Ozz options)
        {
            JFY<JbG> references = new JFY<JbG>();
            JFY<Tdc> literals = new JFY<Tdc>();
            OlN.uf kind;
            OlN result;
            // With null options there is no classification, and an OFO is always returned.
            if (options != null)
            {
                // A statement whose eQ() is false skips the walk and counts as kind G.
                kind = (statement.eQ() ? Classify(statement.AZ().Dv(), references, literals) : OlN.uf.G);
                result = ((kind == OlN.uf.Up) ? ((OlN)new OFY(statement, references, literals)) : ((OlN)new OFO(statement, options)));
            }
            else
            {
                result = new OFO(statement, options);
            }

            return result;
        }

        private static bool CollectOperands(Jbl expression, JFY<JbG> references, JFY<Tdc> literals)
        {
            bool result;
            if (expression is JFX)
            {
                JFX binary = (JFX)expression;
                // Both sides are walked only for operator JSN.R. Any other binary operator ends
                // the walk with false, and the && short-circuit stops further collection.
                result = ((binary.I() == JSN.R) && CollectOperands(binary.a(), references, literals) && CollectOperands(binary.g(), references, literals));
            }
            else if (expression is JFq)
            {
                // A JFN fails the walk even though it passed the JFq test.
                if (expression is JFN)
                {
                    result = false;
                }
                else
                {
                    JFq comparison = (JFq)expression;
                    result = ((comparison.g() == JGl.O) && CollectOperands(comparison.R(), references, literals) && CollectOperands(comparison.t(), references, literals));
                }
            }
            else if (expression is JSu)
            {
                references.Add((JSu)expression);
                result = true;
            }
            else if (expression is Tdc)
            {
                literals.Add((Tdc)expression);
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        private static OlN.uf Classify(JFz condition, JFY<JbG> references, JFY<Tdc> literals)
        {
            // Example: two JGl.O comparisons, each pairing one JSu with one Tdc and joined by
            // JSN.R, give 2 references and 2 literals, so the kind is Up. A single comparison of
            // two JSu gives 2 references and 0 literals, so the kind is G.
            OlN.uf kind = ((CollectOperands(condition.Cm(), references, literals) && references.q() == literals.q()) ? OlN.uf.Up : OlN.uf.G);
            return kind;
        }

        protected internal OFO(OSW statement, Ozz options)
            : base(statement, options)
        {
        }

        protected internal override bool HH(JzM query)
        {
            JFz condition = query.Dv();
            bool result;
            // A null condition returns false without consulting the base check.
            if (condition == null)
            {
                result = false;
            }
            else
            {
                result = base.HH(query);
            }

            return result;
        }
    }
}
