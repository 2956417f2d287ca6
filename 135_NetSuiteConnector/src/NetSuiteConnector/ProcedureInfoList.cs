/*
 * Adapts MetadataList to ProcedureMetadata. Index lookups use jR, name lookups use jc, and d(),
 * p() and O() serve as catalog, schema and procedure name, as GetRestrictionValue maps them.
 * Sorting compares catalog, then schema, then name with base.ak, and nulls sort first. Lookups by
 * name key on O(). Bad indexes or names raise ConnectorException2 with "SqlException".
 */
namespace NetSuiteConnector

{

    class ProcedureInfoList : MetadataList<ProcedureMetadata>

    {

        public ProcedureInfoList(ProcedureMetadata[] items) : base(items)

        {

        }



        public ProcedureInfoList() : base(new ProcedureMetadata[0])

        {

        }



        public string GetCatalogName(int index)

        {

            string result = base.jR(index).d();

            return result;

        }



        public string GetSchemaName(int index)

        {

            string result = base.jR(index).p();

            return result;

        }



        public string GetProcedureName(int index)

        {

            string result = base.jR(index).O();

            return result;

        }



        public ProcedureMetadata[] ToArray()

        {

            ProcedureMetadata[] result = base.w.s();

            return result;

        }



        public override string GetProperty(int index, string name)

        {

            string result = base.jR(index).go(name);

            return result;

        }



        public override string GetPropertyByName(string procedureName, string name)

        {

            string result = base.jc(procedureName).go(name);

            return result;

        }



        /// <summary>
        /// The name argument is not used; columns come from the procedure at index.
        /// </summary>
        public override string[] GetColumnNames(int index, string name)

        {

            string[] result = base.jR(index).vj();

            return result;

        }



        public override string[] GetColumnNamesByName(string procedureName)

        {

            string[] result = base.jc(procedureName).vj();

            return result;

        }



        /// <summary>
        /// Restriction names are compared through StringUtil.yW; an unrecognised restriction falls
        /// back to the procedure name.
        /// </summary>
        protected internal override string GetRestrictionValue(ProcedureMetadata procedure, string restriction)

        {

            string result;

            if (StringUtil.yW("CatalogName", restriction))

            {

                result = procedure.d();

            }

            else

            {

                if (StringUtil.yW("SchemaName", restriction))

                {

                    result = procedure.p();

                }

                else

                {

                    if (StringUtil.yW("ProcedureName", restriction))

                    {

                        result = procedure.O();

                    }

                    else

                    {

                        if (StringUtil.yW("ProcedureType", restriction))

                        {

                            result = procedure.M();

                        }

                        else

                        {

                            result = procedure.O();

                        }

                    }

                }

            }

            return result;

        }



        /// <summary>
        /// A null first gives -1 and a null second gives 1, so nulls sort before any procedure.
        /// Example: equal catalogs and schemas leave the result to the O() comparison.
        /// </summary>
        public override int Compare(ProcedureMetadata first, ProcedureMetadata second)

        {

            int result;

            if (first == null)

            {

                if (second == null)

                {

                    result = 0;

                    return result;

                }

                result = -1;

                return result;

            }

            else

            {

                if (second != null)

                {

                    int num = base.ak(first.d(), second.d());

                    if (num == 0)

                    {

                        num = base.ak(first.p(), second.p());

                        if (num == 0)

                        {

                            result = base.ak(first.O(), second.O());

                            return result;

                        }

                    }

                    result = num;

                    return result;

                }

                result = 1;

                return result;

            }

        }



        protected internal override string GetKeyName(ProcedureMetadata procedure)

        {

            string result = procedure.O();

            return result;

        }



        protected internal override void ThrowInvalidIndex(int index)

        {

            throw new ConnectorException2("SqlException", MessageFormatter.C("Invalid procedure index [{0}].", new object[]

            {

                index

            }));

        }



        protected internal override void ThrowInvalidName(string name)

        {

            throw new ConnectorException2("SqlException", MessageFormatter.C("Invalid procedure name '{0}'", new object[]

            {

                name

            }));

        }



        /// <summary>
        /// Code 1001 matches procedures for which s() is false; every other code is handled by the
        /// base class.
        /// </summary>
        protected internal override bool MatchesCode(ProcedureMetadata procedure, int code, string first, string second)

        {

            bool result;

            if (code == 1001)

            {

                result = !procedure.s();

            }

            else

            {

                result = base.MatchesCode(procedure, code, first, second);

            }

            return result;

        }

    }

}
