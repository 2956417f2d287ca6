/*
 * Immutable description of one join: the SGF kind, the joined SQG table, an SOX condition and two
 * flags. P renders the kind as SQL keywords and adds OUTER only for LEFT, RIGHT and FULL when
 * isOuter is set. Kinds it does not list render as an empty string. The three-argument constructor
 * sets both flags to false, and yU builds a new join over the same table and condition objects.
 */
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal sealed class SwR : SGD
    {
        private readonly SGF joinType;

        private readonly SQG table;

        private readonly SOX condition;

        /// <summary>
        /// Stored and returned by Y; nothing else in this class reads it.
        /// </summary>
        private readonly bool joinFlag;

        private readonly bool isOuter;

        public SwR(SGF joinType, SQG table, SOX condition, bool joinFlag, bool isOuter)
        {
            this.joinType = joinType;
            this.table = table;
            this.condition = condition;
            this.joinFlag = joinFlag;
            this.isOuter = isOuter;
        }

        public SwR(SGF joinType, SQG table, SOX condition) : this(joinType, table, condition, joinFlag: false, isOuter: false)
        {
        }

        public SGF r()
        {
            SGF result = joinType;
            return result;
        }

        public string P()
        {
            // For example, LEFT with isOuter true gives "LEFT OUTER JOIN" and with false gives
            // "LEFT JOIN"; INNER, CROSS and NATURAL ignore isOuter.
            if (joinType == SGF.LEFT)
            {
                if (!isOuter)
                {
                    return "LEFT JOIN";
                }

                return "LEFT OUTER JOIN";
            }
            if (joinType == SGF.RIGHT)
            {
                if (!isOuter)
                {
                    return "RIGHT JOIN";
                }

                return "RIGHT OUTER JOIN";
            }
            if (joinType == SGF.FULL)
            {
                if (!isOuter)
                {
                    return "FULL JOIN";
                }

                return "FULL OUTER JOIN";
            }
            if (joinType == SGF.INNER)
            {
                return "INNER JOIN";
            }
            if (joinType == SGF.CROSS)
            {
                return "CROSS JOIN";
            }
            if (joinType == SGF.NATURAL)
            {
                return "NATURAL JOIN";
            }
            if (joinType == SGF.COMMA)
            {
                // COMMA renders as a bare comma, as in the FROM a, b list form.
                return ",";
            }

            // Any SGF value not matched above ends here with an empty keyword.
            return "";
        }

        public SQG F()
        {
            SQG result = table;
            return result;
        }

        public SOX i()
        {
            SOX result = condition;
            return result;
        }

        public bool Y()
        {
            bool result = joinFlag;
            return result;
        }

        public bool b()
        {
            bool result = isOuter;
            return result;
        }

        public object yU()
        {
            object result = new SwR(joinType, table, condition, joinFlag, isOuter);
            return result;
        }
    }
}
