/*
 * Gives duplicate column names in a FetchContext numeric suffixes during the ScalarrifyAggregators
 * phase. Apply hands the bare node to RenameDuplicates, which acts only on FetchContext nodes. It
 * takes the column collection, lets NumberDuplicates rewrite entries in place, and stores the
 * collection back with Az. Any exception raised along the way is added to the error list.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class DuplicateNameRule : NormalizationRule
    {
        public DuplicateNameRule(ScopeContext spp, ItemList2<Exception> errors)
            : base(RuleKind.ScalarrifyAggregators, spp, errors)
        {
        }

        protected internal override void Apply(ParameterSetSource act)
        {
            try
            {
                // Matches guarantees the cast. The node that is returned is not used.
                RenameDuplicates((ElementNode)act);
            }
            catch (Exception item)
            {
                this.errors.Add(item);
            }
        }

        protected internal override bool Matches(ParameterSetSource act)
        {
            return NormalizationRule.IsBareNode(act);
        }

        private static ElementNode RenameDuplicates(ElementNode node)
        {
            ElementNode result;
            // Nodes of any other type are returned untouched.
            if (node is FetchContext)
            {
                FetchContext fetchContext = (FetchContext)node;
                ColumnCollection<ColumnDefinition2> columns = fetchContext.ut();
                // uG() is non-null here because IsBareNode required it. NumberDuplicates compares
                // unqualified columns against its N().
                NumberDuplicates(columns, fetchContext.uG());
                fetchContext.Az(columns);
                result = fetchContext;
            }
            else
            {
                result = node;
            }
            return result;
        }

        private static void NumberDuplicates(ColumnCollection<ColumnDefinition2> columns, TableName table)
        {
            if (columns != null)
            {
                // Walks from the last column to the first. Each count reads the collection as it
                // stands at that moment, so a later column that was already renamed is compared
                // under its new name.
                for (int num = columns.F() - 1; num >= 0; num--)
                {
                    ColumnDefinition2 column = columns.x(num);
                    // Only entity references that are not SpecialNode, and aggregate nodes, can be
                    // renamed. Any column with a non-null name can still count as a duplicate of
                    // them.
                    if ((column is EntityReference && !(column is SpecialNode)) || column is AggregateNode)
                    {
                        string name = column.y();
                        int num2 = 0;
                        if (name != null)
                        {
                            for (int i = 0; i < columns.F(); i++)
                            {
                                ColumnDefinition2 other = columns.x(i);
                                if (i != num)
                                {
                                    if (other.y() != null)
                                    {
                                        bool flag = false;
                                        // A match needs names equal under StringHelper.L and
                                        // matching qualifiers. If both uq() are set, they are
                                        // compared with each other. If only one is set, it is
                                        // compared with the table's N(). If neither is set, the
                                        // names alone decide.
                                        if (StringHelper.L(name, other.y()))
                                        {
                                            if (other.uq() != null && column.uq() != null)
                                            {
                                                flag = StringHelper.L(other.uq().N(), column.uq().N());
                                            }
                                            else if (other.uq() != null)
                                            {
                                                flag = StringHelper.L(other.uq().N(), table.N());
                                            }
                                            else if (column.uq() != null)
                                            {
                                                flag = StringHelper.L(column.uq().N(), table.N());
                                            }
                                            else
                                            {
                                                flag = true;
                                            }
                                        }
                                        if (flag)
                                        {
                                            num2++;
                                        }
                                    }
                                }
                            }
                        }
                        // Example: three unqualified columns are all named a. At index 2 the other
                        // two match, so num2 is 2 and the column becomes a2. Whether indexes 1 and
                        // 0 then still count it depends on how L compares a with a2.
                        if (num2 > 0)
                        {
                            string b = name + num2;
                            // The first type test that holds picks the rebuild, in the order
                            // EntityReference, SignatureDecl, AggregateNode. Each new column takes
                            // its other values from the old one.
                            if (column is EntityReference)
                            {
                                column = new EntityReference(column.uq(), column.P(), b, column.uk());
                            }
                            else if (column is SignatureDecl)
                            {
                                column = new SignatureDecl(column.P(), b, ((SignatureDecl)column).U(), true, ((SignatureDecl)column).R(), ((SignatureDecl)column).L());
                            }
                            else if (column is AggregateNode)
                            {
                                column = new AggregateNode(column.P(), b, ((AggregateNode)column).U(), ((AggregateNode)column).R());
                            }
                            // Writes the new column back at the same index, so column positions do
                            // not change.
                            columns.O(num, column);
                        }
                    }
                }
            }
        }
    }
}
