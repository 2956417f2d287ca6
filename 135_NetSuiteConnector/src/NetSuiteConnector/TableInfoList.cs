/*
 * Adapts MetadataList to TableMetadata, keyed by p(), which GetRestrictionValue treats as the
 * schema. Compare orders by catalog, then schema, with nulls first.
 */
using System;



namespace NetSuiteConnector

{

    class TableInfoList : MetadataList<TableMetadata>

    {

        public TableInfoList(TableMetadata[] items) : base(items)

        {

        }



        public TableInfoList() : base(new TableMetadata[0])

        {

        }



        public TableMetadata GetAt(int index)

        {

            TableMetadata result = base.jR(index);

            return result;

        }



        public TableMetadata[] ToArray()

        {

            TableMetadata[] result = base.w.s();

            return result;

        }



        /// <summary>
        /// Linear search for the first entry whose d() and p() both match through StringUtil.yW;
        /// returns -1 when none match. An entry whose lookup throws is skipped, and the search goes
        /// on.
        /// </summary>
        public int FindIndex(string catalog, string schema)

        {

            int count = base.C();

            int num = 0;

            int result;

            while (num < count)

            {

                try

                {

                    TableMetadata table = this.GetAt(num);

                    if (StringUtil.yW(catalog, table.d()))

                    {

                        if (StringUtil.yW(schema, table.p()))

                        {

                            result = num;

                            return result;

                        }

                    }

                }

                catch (Exception)

                {

                }

                num++;

            }

            result = -1;

            return result;

        }



        public override int Compare(TableMetadata first, TableMetadata second)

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

                        result = base.ak(first.p(), second.p());

                        return result;

                    }

                    result = num;

                    return result;

                }

                result = 1;

                return result;

            }

        }



        protected internal override string GetKeyName(TableMetadata table)

        {

            string result = table.p();

            return result;

        }



        /// <summary>
        /// Only CatalogName and SchemaName are recognised; any other restriction yields "".
        /// </summary>
        protected internal override string GetRestrictionValue(TableMetadata table, string restriction)

        {

            string result;

            if (StringUtil.yW("CatalogName", restriction))

            {

                result = table.d();

            }

            else

            {

                if (StringUtil.yW("SchemaName", restriction))

                {

                    result = table.p();

                }

                else

                {

                    result = "";

                }

            }

            return result;

        }

    }

}
