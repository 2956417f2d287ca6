/*
 * Builds ErrorInfo records that describe result columns by driving a global ColumnMapping with a
 * ResultCollector callback. MapAllColumns passes every definition column of the schema from
 * GetSchema through the mapping, using one shared collector. MapColumn does the same for a single
 * reference and keeps only the first record. Whenever the reference supplies no owner or label,
 * the collector fills them in from the column descriptor.
 */
namespace QueryRewriting
{
    internal sealed class ResultMapper
    {
        /// <summary>
        /// Metadata retriever is driven by given request.
        /// </summary>
        private global::ColumnMapping mapping;

        /// <summary>
        /// Create an instance of a metadata retriever.
        /// </summary>
        public ResultMapper(global::ColumnMapping mapping)
        {
            this.mapping = mapping;
        }

        /// <summary>
        /// Create an instance of a metadata retriever.
        /// </summary>
        public ResultMapper(ConfigReader settings, DbObject dbObject)
        {
            // Here the mapping is built from settings and dbObject; both constructors leave the
            // instance holding one mapping and no other state.
            this.mapping = new global::ColumnMapping(settings, dbObject);
        }

        /// <summary>
        /// Get the underlying request object.
        /// </summary>
        public DbObject GetSchema()
        {
            // Returns the DbObject given by the mapping's v(). MapAllColumns reads the definition
            // columns from this object.
            DbObject result = this.mapping.v();
            return result;
        }

        /// <summary>
        /// Get a list of all columns and their metadata.
        /// </summary>
        public ValueList<ErrorInfo> MapAllColumns()
        {
            ColumnCollection<NamedReference> references = this.GetSchema().GetDefinitionColumns();
            ResultMapper.ResultCollector collector = new ResultMapper.ResultCollector();
            int i = 0;
            // A single collector serves every call, so the records for all columns accumulate in
            // one list in collection order.
            while (i < references.j())
            {
                this.mapping.t(references.N(i), collector);
                i++;
            }

            ValueList<ErrorInfo> result = collector.columns;
            return result;
        }

        /// <summary>
        /// Get metadata for given column.
        /// </summary>
        public ErrorInfo MapColumn(NamedReference reference)
        {
            ResultMapper.ResultCollector collector = new ResultMapper.ResultCollector();
            this.mapping.t(reference, collector);
            // With nothing collected the result is null. Otherwise only the first collected record
            // is returned, even if several were added.
            ErrorInfo result = (collector.columns.lK() <= 0) ? null : collector.columns.RX(0);
            return result;
        }

        /// <summary>
        /// Column metadata retrieval handler.
        /// </summary>
        internal sealed class ResultCollector : ColumnCollectorBase
        {
            /// <summary>
            /// Grows by one entry on each Vm call. The value of columns.lK() at the moment of each
            /// call is passed to CreateInfo as the record's index.
            /// </summary>
            public readonly ValueList<ErrorInfo> columns = new ValueList<ErrorInfo>();

            /// <summary>
            /// Chooses owner and label by the kind of reference. A ComputedColumn uses its owner's
            /// v() and no label. A NamedExpression takes its owner from spec, preferring
            /// spec.o().v() over spec.v(), and uses its alias as the label. Any other reference
            /// passes only its alias. A null owner or label is filled in later by CreateInfo.
            /// </summary>
            public void Vm(ResultMapper mapper, MappingSpec spec, NamedReference reference, ColumnDescriptor column)
            {
                ErrorInfo info;
                if (reference is ComputedColumn)
                {
                    MappingSpec owner = reference.GetOwner();
                    if (owner == null)
                    {
                        info = this.CreateInfo(this.columns.lK(), column, null, null);
                    }
                    else
                    {
                        info = this.CreateInfo(this.columns.lK(), column, owner.v(), null);
                    }
                }
                else
                {
                    if (reference is NamedExpression)
                    {
                        string ownerName = null;
                        if (spec != null)
                        {
                            ownerName = ((spec.o() != null) ? spec.o().v() : spec.v());
                        }

                        info = this.CreateInfo(this.columns.lK(), column, ownerName, reference.GetAlias());
                    }
                    else
                    {
                        info = this.CreateInfo(this.columns.lK(), column, null, reference.GetAlias());
                    }
                }

                this.columns.Add(info);
            }

            /// <summary>
            /// Errors reported to the collector are ignored: nothing is recorded and handled is
            /// left unchanged.
            /// </summary>
            public void Vy(ResultMapper mapper, MappingSpec spec, NamedReference reference, CodedException error, bool[] handled)
            {
            }

            private ErrorInfo CreateInfo(int index, ColumnDescriptor column, string owner, string label)
            {
                // A missing owner falls back to the column's schema name, and a missing label
                // falls back to its native type name.
                bool init = owner == null;
                if (init)
                {
                    owner = column.GetSchemaName();
                }

                init = label == null;
                if (init)
                {
                    label = column.GetNativeTypeName();
                }

                // The schema name and native type name are also passed separately, so when a
                // fallback is used the same value appears twice in the record.
                ErrorInfo result = new ErrorInfo(index, column.GetColumnName(), column.GetTableName(), column.GetSchemaName(), owner, column.GetNativeTypeName(), label, column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetFlags(), column.GetOffset(), column.IsUnique(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsHidden(), column.IsExpression(), column.IsSigned(), column.IsNullable(), column.GetBaseTableName(), column.GetCatalogName(), PairListHelper.Flatten(column));
                return result;
            }
        }
    }
}
