/*
 * Djz is a DNY created with the name "WQL" that answers capability questions about a query: which
 * columns, aggregates, comparisons, orderings, join conditions and total aggregates it accepts
 * (FL, Fc, Fo, Fs, FE), and what score a field gets (TK). Most answers end in IsSupportedProperty,
 * which looks the column up in the schema from C() and classifies it by metadata keys such as
 * "other:PromptName", "other:subrepeat" and "other:wqltype". Nu sets expandDescriptors and
 * useIdIndex from bxl; before it runs, both are false. Fs sets inJoinCondition only while its Fc
 * call runs.
 */
using System;
using jwo230I;
using jwo230I.dCY;

namespace jwo230I
{
    internal class Djz : DNY
    {
        /// <summary>
        /// Of these names, min, max, sum and avg are accepted only with one column argument whose
        /// field passes role 1; count takes its own branch in IsSupportedAggregate.
        /// </summary>
        private static string[] AggregateFunctions = new string[]{
            "count",
            "min",
            "max",
            "sum",
            "count",
            "avg"
        };

        /// <summary>
        /// True only while Fs evaluates a join condition; it makes Fc report PROVIDEROPERROR
        /// instead of ILLEGALFILTER and lets a comparison have an aggregate on one side.
        /// </summary>
        private bool inJoinCondition = false;

        /// <summary>
        /// Set by Nu from DUq.S(bxl); when true, ".descriptor" reference properties become
        /// supported, any reference passes role 3, and descriptor comparisons must have values that
        /// Djf.b accepts.
        /// </summary>
        private bool expandDescriptors = false;

        /// <summary>
        /// Set by Nu from DUq.e(bxl); when true, FB returns false and a field named workdayIDIndex
        /// becomes PseudoExpanded, so it is never supported.
        /// </summary>
        private bool useIdIndex = false;

        public Djz()
            : base("WQL")
        {
        }

        /// <summary>
        /// Reads both option flags, then may issue a DROP of 500 on N plus a J call with fIE.FIELD;
        /// it always returns null.
        /// </summary>
        protected internal override EDj Nu()
        {
            this.expandDescriptors = DUq.S(this.bxl);
            this.useIdIndex = DUq.e(this.bxl);

            // Only a candidate when N is set, the ID index is off, DUq.W(bxl) is false and
            // dwb.cT().f() is at least 500; for example f() = 499 skips the whole branch.
            bool disableWorkdayIDIndex = this.N != null && !this.useIdIndex && !DUq.W(this.bxl) && !(dwb.cT().f() < 500);
            if (disableWorkdayIDIndex)
            {
                // The candidate is kept only if some schema entry i makes tk(i) true; an empty
                // schema, or any exception while reading it, clears the flag.
                try
                {
                    KI schemaIndex = this.C();
                    disableWorkdayIDIndex = false;
                    for (int i = 0; i < schemaIndex.O(); i++)
                    {
                        if (schemaIndex.tk(i))
                        {
                            disableWorkdayIDIndex = true;
                            break;
                        }
                    }
                }
                catch(Exception)
                {
                    disableWorkdayIDIndex = false;
                }
            }

            if (disableWorkdayIDIndex)
            {
                this.J(this.N, new fNS(fNS.xw.DROP, 500));
                this.J(fIE.FIELD);
            }

            return null;
        }

        /// <summary>
        /// Returns null when dwb.LL finds no table for column.a(), when the schema has no entry for
        /// the column name, or when reading it throws. The field itself comes from this.C(), not
        /// from the looked-up table, which only has to exist.
        /// </summary>
        private Ezf FindField(EcU column)
        {
            ENq table = dwb.LL(column.a());
            if (table == null)
            {
                return null;
            }

            string fieldName = column.X();

            // Search against the metadata for field
            try
            {
                KI schema = this.C();
                if (schema.f(fieldName))
                {
                    return schema.k(fieldName);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns null for fields with a prompt name, which IsSupportedProperty treats as
        /// supported; sub-repeat fields and, with the ID index on, workdayIDIndex are marked
        /// PseudoExpanded so they are never pushed down.
        /// </summary>
        private string GetPropertyType(Ezf field)
        {
            // A null field yields null, which would read as supported, but IsSupportedProperty
            // rejects null fields before calling here.
            if (field == null)
            {
                return null;
            }

            if (!Hw.Fe(field.Lr("other:PromptName")))
            {
                return null;
            }
            else
            {
                if (!Hw.Fe(field.Lr("other:subrepeat")) || (this.useIdIndex && field.e().Equals("workdayIDIndex")))
                {
                    return "PseudoExpanded";
                }
                else
                {
                    // The raw "other:wqltype" value is returned for IsSupportedProperty to match
                    // against "currency", "numeric" and the instance kinds.
                    return field.Lr("other:wqltype");
                }
            }
        }

        // role is: 1 for aggregate argument, 2 for ordering, 3 for total aggregate, 4 for any property.
        private bool IsSupportedProperty(Ezf field, int role)
        {
            if (field == null)
            {
                return false;
            }

            if (Hw.Hr(field.Lr("other:isfake"), false))
            {
                return false;
            }

            string propertyType = this.GetPropertyType(field);

            if (propertyType == null)
            {
                return true;
            }

            if (propertyType.Equals("PseudoExpanded"))
            {
                return false;
            }

            // Only "currency" counts as primitive; "Single instance" and "Self referencing
            // instance" both count as references.
            bool isPrimitive = Hw.HY(propertyType, "currency");
            bool isReference = Hw.HY(propertyType, "Single instance") || Hw.HY(propertyType, "Self referencing instance");
            bool isCollection = Hw.HY(propertyType, "Multi-instance");

            if (role == 1)
            {
                // Aggregate arguments must match "currency" or "numeric".
                if (!isPrimitive && !Hw.HY(propertyType, "numeric"))
                {
                    return false;
                }
            }
            else if (role == 2)
            {
                if (isPrimitive)
                {
                    return false;
                }
            }

            string name = field.e();
            // Applies to every role, including fields that passed the role checks above.
            if (isPrimitive && name.EndsWith(".currency"))
            {
                return false;
            }

            if (role == 3)
            {
                // For total aggregates a reference is allowed only as its ".id" sub-property,
                // unless descriptors are expanded.
                if (isReference)
                {
                    if (!this.expandDescriptors && !name.EndsWith(".id"))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // For every other role a reference's ".descriptor" sub-property needs
                // expandDescriptors.
                if (!this.expandDescriptors && isReference && name.EndsWith(".descriptor"))
                {
                    return false;
                }
            }

            return !isCollection;
        }

        /// <summary>
        /// The name is lowered first, so "SUM" matches. count passes with no arguments or one ENK
        /// argument, but not with a column; listed names need exactly one EcU argument whose field
        /// passes role 1; any other name fails.
        /// </summary>
        private bool IsSupportedAggregate(EcR aggregate)
        {
            string name = aggregate.X().ToLower();
            ERx<ERU> args = aggregate.R();

            if (name.Equals("count"))
            {
                if (args.f() == 0)
                {
                    return true;
                }
                else if (args.f() == 1 && args.l(0) is ENK)
                {
                    return true;
                }
            }
            else if (Hw.HJ(Djz.AggregateFunctions, name) != -1)
            {
                if (args.f() != 1)
                {
                    return false;
                }

                if (args.l(0) is EcU)
                {
                    EcU column = (EcU)(args.l(0));
                    return this.IsSupportedProperty(this.FindField(column), 1);
                }
            }

            return false;
        }

        /// <summary>
        /// A plain column is accepted without any field check; aggregates must pass
        /// IsSupportedAggregate, and anything else is rejected.
        /// </summary>
        protected internal override bool FL(ERN expression)
        {
            if (expression is EcU)
            {
                return true;
            }
            else if (expression is EcR && this.IsSupportedAggregate((EcR)expression))
            {
                return true;
            }

            return false;
        }

        private bool IsSupportedComparison(Ecf comparison, bool allowAggregates)
        {
            comparison = Djj.b(comparison);

            EcU column = null;
            ERU operand = null;
            EcR aggregate = null;
            Eow op = comparison.J();
            ENj[] values;

            // Normalize the order to: pure-property binaryop ...
            if (comparison.H() is EcU)
            {
                column = (EcU)comparison.H();
                operand = comparison.V();
            }
            else if (comparison.V() is EcU)
            {
                operand = comparison.H();
                column = (EcU)comparison.V();
            }
            else if (allowAggregates)
            {
                if (comparison.H() is EcR)
                {
                    aggregate = (EcR)comparison.H();
                    operand = comparison.V();
                }
                else if (comparison.V() is EcR)
                {
                    operand = comparison.H();
                    aggregate = (EcR)comparison.V();
                }
            }

            if (column == null && aggregate == null)
            {
                return false;
            }

            // A list operand is valid only with BETWEEN or MULTIVALUE, and every item must be an
            // ENM literal passing cZ or b; one bad item rejects the whole comparison.
            if (operand is Eco)
            {
                if (op != Eow.BETWEEN && op != Eow.MULTIVALUE)
                {
                    return false;
                }
                else
                {
                    ERU[] items = ((Eco)operand).f();
                    values = new ENj[items.Length];
                    for (int r = 0; r < items.Length; r++)
                    {
                        ERU item = items[r];

                        if (!(item is ENM))
                        {
                            return false;
                        }

                        ENM literal = (ENM)item;
                        if ((!literal.cZ()) && (!literal.b()))
                        {
                            return false;
                        }

                        values[r] = literal.sm();
                    }
                }
            }
            else if (operand is ENM)
            {
                // A single literal cannot be used with the list operators or NULL.
                if (op == Eow.BETWEEN || op == Eow.MULTIVALUE || op == Eow.NULL)
                {
                    return false;
                }

                ENM literal = (ENM)operand;
                if ((!literal.cZ()) && (!literal.b()))
                {
                    return false;
                }

                ENj value = literal.sm();
                // Null or string values pass only with GT or LT; for example, EQ against a string
                // literal is rejected here.
                if (value == null || value.n() == ENb.StringValue)
                {
                    if (op != Eow.GT && op != Eow.LT)
                    {
                        return false;
                    }
                }

                values = new ENj[] {
                    value
                };
            }
            else
            {
                return false;
            }

            // With an aggregate side only the aggregate is checked; the .id and .descriptor
            // operator rules below do not apply.
            if (column == null)
            {
                return this.IsSupportedAggregate(aggregate);
            }
            else if (!this.IsSupportedProperty(this.FindField(column), 4))
            {
                return false;
            }

            // EQ, ID, BETWEEN and MULTIVALUE count as restricting operators. ".id" columns accept
            // only these; so do ".descriptor" columns when expandDescriptors is on, and then every
            // value's text must give a non-null Djf.b result.
            bool bTypeRestriction = op == Eow.EQ || op == Eow.ID || op == Eow.BETWEEN || op == Eow.MULTIVALUE;
            string columnName = column.X();
            if (columnName.EndsWith(".id"))
            {
                if (!bTypeRestriction)
                {
                    return false;
                }
            }
            else if (columnName.EndsWith(".descriptor") && this.expandDescriptors)
            {
                if (!bTypeRestriction)
                {
                    return false;
                }

                foreach (ENj value in values)
                {
                  string text = value.H(null);
                  if (Djf.b(text) == null)
                  {
                      return false;
                  }
                }
            }

            return true;
        }

        /// <summary>
        /// AND nodes evaluate both sides before combining, so every unsupported part is reported
        /// through X. EcY is reported and its inner expression still visited, but returns false;
        /// EcE is reported and returns bxc; EcD reports its inner V(); failing comparisons are
        /// reported. Any other node returns true.
        /// </summary>
        protected internal override bool Fc(ERU expression)
        {
            Ezl errorType = this.inJoinCondition ? Ezl.PROVIDEROPERROR : Ezl.ILLEGALFILTER;
            if (expression is EcI)
            {
                EcI andExpression = (EcI)expression;
                bool left = Fc(andExpression.e());
                bool right = Fc(andExpression.S());
                return left && right;
            }
            else if (expression is EcY)
            {
                this.X(expression, errorType);
                Fc(((EcY)expression).t());
                return false;
            }
            else if (expression is EcE)
            {
                this.X(expression, errorType);
                return bxc;
            }
            else if (expression is EcD)
            {
                this.X(((EcD)expression).V(), errorType);
                return false;
            }
            else if (expression is Ecf && !this.IsSupportedComparison((Ecf)expression, this.inJoinCondition))
            {
                this.X(expression, errorType);
                return false;
            }

            return true;
        }

        /// <summary>
        /// False exactly when the ID index is in use.
        /// </summary>
        protected internal override bool FB(ERU expression)
        {
            return !this.useIdIndex;
        }

        protected internal override bool Fd(ERU expression)
        {
            return false;
        }

        /// <summary>
        /// Only plain columns can be ordered, and their fields must pass role 2, which rejects
        /// currency types.
        /// </summary>
        protected internal override bool Fo(ERU expression)
        {
            if (!(expression is EcU))
            {
                return false;
            }

            return this.IsSupportedProperty(this.FindField((EcU)expression), 2);
        }

        /// <summary>
        /// The flag is reset only when Fc returns normally; an exception leaves it set.
        /// </summary>
        protected internal override bool Fs(ERz condition)
        {
            this.inJoinCondition = true;
            bool result = this.Fc(condition);
            this.inJoinCondition = false;
            return result;
        }

        /// <summary>
        /// Total aggregates need a plain column argument whose field passes role 3.
        /// </summary>
        protected internal override bool FE(EUU etr)
        {
            ERU expression = etr.a();
            if (!(expression is EcU))
            {
                return false;
            }

            return this.IsSupportedProperty(this.FindField((EcU)expression), 3);
        }

        /// <summary>
        /// Unsupported fields give -1. A field gets 100 when Hw.Fe accepts its "other:PromptType"
        /// or HY matches it to "multipleid"; otherwise the result is 1 when base.g is set, else -1.
        /// </summary>
        protected internal override int TK(Ezf field)
        {
            if (!this.IsSupportedProperty(field, 4))
            {
                return -1;
            }

            string promptType = field.Lr("other:PromptType");
            if (Hw.Fe(promptType))
            {
                return 100;
            }

            if (Hw.HY(promptType, "multipleid"))
            {
                return 100;
            }

            if (base.g)
            {
                return 1;
            }

            return -1;
        }

        protected internal override bool Tj(Ezf field)
        {
            return false;
        }
    }
}
