/*
 * Describes the column that a query reference stands for, returning a ColumnDescriptor or null.
 * Routine references, binary predicates and expression wrappers are described through a
 * ResultBuilder and a MetadataSource created at construction. Constants take their type details
 * from their literal value. Plain references are looked up in columnMappings under the lowercased
 * name of the table they belong to, and allowUnknownColumns decides whether a name the table lacks
 * still yields a placeholder.
 */
namespace QueryRewriting
{
    using System.Collections;
    using System.Collections.Generic;

    internal class ResultResolver : ResolverBase
    {
        
        private DbObject dbObject;

        private MappingSpec identifier;

        private LookupTable<string, ColumnMapping> columnMappings;

        private ResultBuilder builder;

        private IMetadataSource2 metadata;

        /// <summary>
        /// When true, DescribeColumn returns a generic placeholder for names missing from a known
        /// table's mapping instead of null.
        /// </summary>
        private bool allowUnknownColumns;

        public ResultResolver(ConfigSource source, DbObject dbObject, LookupTable<string, ColumnMapping> columnMappings, bool allowUnknownColumns)
        {
            this.dbObject = dbObject;
            this.columnMappings = columnMappings;
            this.builder = new ResultBuilder();
            // The identifier is read before MetadataSource is created because the source is built
            // with it. It is also the fallback target when a reference names no owner and no spec
            // is given.
            this.identifier = dbObject.GetIdentifier();
            this.metadata = new MetadataSource(source, dbObject, this.identifier, columnMappings);
            this.allowUnknownColumns = allowUnknownColumns;
        }

        /// <summary>
        /// The type checks run in a fixed order, so a reference that matches more than one kind is
        /// handled by the first match. Anything that matches none of them goes to DescribeColumn.
        /// </summary>
        public override ColumnDescriptor dI(MappingSpec spec, NamedReference reference)
        {
            ColumnDescriptor result;
            if (reference is RoutineReference)
            {
                result = this.DescribeRoutine((RoutineReference)reference);
            }
            else
            {
                if (reference is BinaryPredicate)
                {
                    result = this.DescribePredicate((BinaryPredicate)reference);
                }
                else
                {
                    if (reference is ConstNode)
                    {
                        result = this.DescribeConstant((ConstNode)reference);
                    }
                    else
                    {
                        if (reference is ExprWrapper)
                        {
                            result = this.DescribeExpression((ExprWrapper)reference);
                        }
                        else
                        {
                            result = this.DescribeColumn(spec, reference);
                        }
                    }
                }
            }

            return result;
        }

        private ColumnDescriptor DescribeConstant(ConstNode constant)
        {
            LiteralValue literal = constant.GetSqlValue();
            // Size, precision and scale all come from DefaultValues keyed by literal.Y(), and
            // precision is derived from the size computed just before.
            int size = DefaultValues.G(literal.Y());
            int precision = DefaultValues.Y(literal.Y(), size);
            int scale = DefaultValues.N(literal.Y());
            // The descriptor has index -1 and empty column and table names. It carries only the
            // constant's name and alias plus the derived type details.
            ColumnDescriptor result = new ColumnDescriptor(-1, "", "", null, null, constant.GetName(), constant.GetAlias(), literal.Y(), 0, size, precision, scale, false, false, false, true, true, false, false, null, null, (Hashtable)null);
            return result;
        }

        private ColumnDescriptor DescribePredicate(BinaryPredicate predicate)
        {
            ColumnDescriptor result = this.DescribeComputed(predicate);
            return result;
        }

        private ColumnDescriptor DescribeExpression(ExprWrapper expression)
        {
            ColumnDescriptor result = this.DescribeComputed(expression);
            return result;
        }

        private ColumnDescriptor DescribeRoutine(RoutineReference routine)
        {
            ColumnDescriptor result = this.DescribeComputed(routine);
            return result;
        }

        /// <summary>
        /// Predicates, expressions and routines share this path. The builder produces a
        /// ColumnSource that resolves against metadata, and info.w (converted by TypeResolver2.N),
        /// info.X, info.k and info.B fill the positions DescribeConstant uses for type, size,
        /// precision and scale.
        /// </summary>
        private ColumnDescriptor DescribeComputed(NamedReference reference)
        {
            ColumnSource source = this.builder.lm(reference);
            ResolvedInfo info = source.QU(this.metadata);
            ColumnDescriptor result = new ColumnDescriptor(-1, "", "", null, null, reference.GetName(), reference.GetAlias(), TypeResolver2.N(info.w), 0, info.X, info.k, info.B, false, false, false, true, true, false, false, null, null, (Hashtable)null);
            return result;
        }

        private ColumnDescriptor DescribeColumn(MappingSpec spec, NamedReference column)
        {
            MappingSpec target;
            // The target table is chosen in priority order: the column's own owner name, then
            // spec's name, then the identifier. A null from ResolveObjectByName leads to a null
            // result.
            bool init = column.GetOwner() != null;
            if (init)
            {
                target = this.dbObject.ResolveObjectByName(column.GetOwner().v());
            }
            else
            {
                init = spec != null;
                if (init)
                {
                    target = this.dbObject.ResolveObjectByName(spec.v());
                }
                else
                {
                    target = this.identifier;
                }
            }

            init = target == null;
            ColumnDescriptor result = null;
            if (!init)
            {
                string tableName = target.F();
                // Mapping keys are looked up in lowercase, so a table named Orders is found only
                // under the key orders.
                string key = tableName.ToLower();
                init = !this.columnMappings.ContainsKey(key);
                if (!init)
                {
                    ColumnMapping mapping = this.columnMappings.t(key);
                    string name = column.GetName();
                    // A missing mapping, or one for which q rejects the name, sends control to the
                    // unknown-column branch.
                    init = mapping == null || !mapping.q(name);
                    if (!init)
                    {
                        ColumnDescriptor mapped = mapping.B(name);
                        // A copy is built only when dbObject reports read-only. Otherwise the
                        // mapped descriptor itself is returned, the same object the mapping holds.
                        init = this.dbObject == null || !this.dbObject.IsReadOnly();
                        if (!init)
                        {
                            // The copy takes names, type and several size details from the mapped
                            // column, but uses index -1 and fixed boolean arguments in place of
                            // the mapped column's own.
                            result = new ColumnDescriptor(-1, mapped.GetColumnName(), mapped.GetTableName(), mapped.GetSchemaName(), mapped.GetNativeTypeName(), mapped.GetColumnSize(), 0, mapped.GetScale(), mapped.GetFlags(), mapped.GetOffset(), false, false, false, true, false, false, false, mapped.GetBaseTableName(), mapped.GetCatalogName(), PairListHelper.Flatten(mapped));
                        }
                        else
                        {
                            result = mapped;
                        }
                    }
                    else
                    {
                        // With allowUnknownColumns false the result stays null. With it true, a
                        // placeholder is returned that names the table and column and carries
                        // fixed numeric type details.
                        init = !this.allowUnknownColumns;
                        if (!init)
                        {
                            result = new ColumnDescriptor(-1, "", "", tableName, name, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, (IList<string>)null);
                        }
                    }
                }
            }

            // Null is returned when no target is found, when the table has no mapping, or when the
            // column is unknown and unknown columns are not allowed.
            return result;
        }
    }
}
