/*
 * Turns Literal nodes whose P() is false, in the ATq.Values and ATq.Select states, into numbered
 * parameters named "@" followed by a number. Each new parameter is registered in bcs.R() and in
 * the R() list of every enclosing source reachable through bct. Numbering continues from
 * m_lastNumber, so one instance numbers all the literals it visits in sequence. ARy lists are
 * rewritten element by element in place, select-list ColumnRef expressions go through the same
 * path, and Between or NotBetween comparisons are left alone.
 */
namespace QueryRewriting
{
    internal class ParameterNumberer : ml
    {
        /// <summary>
        /// -1 means no number has been handed out yet; the first number then comes from bcs.R().
        /// </summary>
        private int m_lastNumber = -1;

        protected override Condition Rewrite(Condition original)
        {
            if (bcr == ATq.Values || bcr == ATq.Select)
            {
                if (original is Literal)
                {
                    Literal parameter = (Literal)original;
                    if (!parameter.P())
                    {
                        int number;
                        // Example: if bcs.R().U() is 2 on the first call, the literal becomes @3
                        // and the next one @4. Later numbers never re-read bcs.R().
                        if (m_lastNumber != -1)
                        {
                            ++m_lastNumber;
                            number = m_lastNumber;
                        }
                        else
                        {
                            number = bcs.R().U() + 1;
                            m_lastNumber = number;
                        }
                        string unqiueName = "@" + number;
                        Literal newParam = new Literal(unqiueName, parameter.Vk());
                        bcs.R().Add(newParam);
                        // save this in every enclosing query source
                        for (int i = bct.IM() - 1; i >= 0; i--)
                        {
                            AZl info = bct.e(i);
                            if (info.b != null && info.b.R() != null)
                                info.b.R().Add(newParam);
                        }
                        return newParam;
                    }
                }
                else if (original is ARy)
                {
                    ARy list = ((ARy)original);
                    Condition[] children = list.b();
                    // Children are replaced inside the array returned by b(), and the same ARy
                    // object is returned.
                    for (int i = 0; i < children.Length; ++i)
                    {
                        Condition toTransform = children[i];
                        children[i] = Rewrite(toTransform);
                    }
                    return original;
                }
            }
            return base.Rewrite(original);
        }

        protected override IItem Rewrite(IItem original)
        {
            if (bcr == ATq.Select)
            {
                if (original is ColumnRef)
                {
                    ColumnRef set = (ColumnRef)original;
                    if (set.Vp() != null)
                    {
                        Condition expr = Rewrite(set.Vp());
                        // A new ColumnRef is built only when a different expression object came
                        // back, and it is made from S() and that expression alone.
                        if (expr != set.Vp())
                            return new ColumnRef(set.S(), expr);
                    }
                }
            }
            return base.Rewrite(original);
        }

        protected override ARD Rewrite(ARD original)
        {
            // Between and NotBetween comparisons are returned without calling base.Rewrite, so
            // this visitor does not rewrite their operands here.
            if (original is ComparisonCondition)
                if (ExecutionMode.NotBetween == ((ComparisonCondition)original).e() || ExecutionMode.Between == ((ComparisonCondition)original).e())
                    return original;
            return base.Rewrite(original);
        }
    }
}
