/*
 * Holds one join of a query as an immutable record: the join type, the joined table, the optional
 * join condition and the natural and outer flags, all set once by the constructor. GetJoinKeyword
 * turns the type and the outer flag into SQL keyword text, and Clone builds a new record from the
 * same field values.
 */
namespace QueryEngine
{
    // A join parameter in a query
    //
    // :JoinType: (LEFT|RIGHT|FULL|INNER|CROSS - Specifies the type of the join
    // :OUTER: (LEFT|RIGHT|FULL) - Specifies if the join is a outer join.
    internal sealed class AliasRef : IValueHolder
    {
        private readonly CursorOptions joinType;
        private readonly TableReference2 table;
        private readonly Condition constraint;
        private readonly bool natural;
        private readonly bool outer;
        /// <summary>
        /// Stores all five values as given; nothing here ties the natural or outer flag to the join
        /// type.
        /// </summary>
        public AliasRef(CursorOptions b, TableReference2 c, Condition d, bool f, bool k)
        {
            this.joinType = b;
            this.table = c;
            this.constraint = d;
            this.natural = f;
            this.outer = k;
        }

        /// <summary>
        /// Shorthand for a join that is neither natural nor outer, so GetJoinKeyword yields the
        /// plain form; for example, Left gives "LEFT JOIN".
        /// </summary>
        public AliasRef(CursorOptions b, TableReference2 c, Condition d) : this(b, c, d, false, false)
        {
        }

        public CursorOptions GetJoinType()
        {
            CursorOptions b = this.joinType;
            return b;
        }

        /// <summary>
        /// Checks each supported join type in turn. The outer flag changes only Left, Right and
        /// Full: Left with outer set gives "LEFT OUTER JOIN", while Inner gives "INNER JOIN"
        /// whatever the flag is. Comma gives a bare "," and any other type gives an empty string.
        /// </summary>
        public string GetJoinKeyword()
        {
            string b;
            if (this.joinType == CursorOptions.Left)
            {
                b = (this.outer ? "LEFT OUTER JOIN" : "LEFT JOIN");
            }
            else
            {
                if (this.joinType == CursorOptions.Right)
                {
                    b = (this.outer ? "RIGHT OUTER JOIN" : "RIGHT JOIN");
                }
                else
                {
                    if (this.joinType == CursorOptions.Full)
                    {
                        b = (this.outer ? "FULL OUTER JOIN" : "FULL JOIN");
                    }
                    else
                    {
                        if (this.joinType == CursorOptions.Inner)
                        {
                            b = "INNER JOIN";
                        }
                        else
                        {
                            if (this.joinType == CursorOptions.Cross)
                            {
                                b = "CROSS JOIN";
                            }
                            else
                            {
                                if (this.joinType == CursorOptions.Natural)
                                {
                                    b = "NATURAL JOIN";
                                }
                                else
                                {
                                    if (this.joinType == CursorOptions.Comma)
                                    {
                                        b = ",";
                                    }
                                    else
                                    {
                                        b = "";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return b;
        }

        public TableReference2 GetTable()
        {
            TableReference2 b = this.table;
            return b;
        }

        public Condition GetConstraint()
        {
            Condition b = this.constraint;
            return b;
        }

        public bool IsNatural()
        {
            bool b = this.natural;
            return b;
        }

        public bool IsOuter()
        {
            bool b = this.outer;
            return b;
        }

        public object Clone()
        {
            // The table and constraint references pass to the new instance as they are, without
            // cloning, so the copy shares those objects with this one.
            object b = new AliasRef(this.joinType, this.table, this.constraint, this.natural, this.outer);
            return b;
        }
    }
}
