/*
 * Pairs a query id with its type id string and, on construction, flags whether the type id is in a
 * fixed set.
 */
namespace owo240q
{
    using System;

    /// <summary>
    /// The data structure of each query id with metadata.
    /// </summary>
    internal sealed class QueryIdInfo
    {
        private string queryId;
        private string typeId;
        private bool retrievable;

        public QueryIdInfo(string queryId, string typeId)
        {
            this.queryId = queryId;
            this.typeId = typeId;
            this.retrievable = this.IsRetrievable(typeId);
        }

        /// <summary>
        /// Query Id
        /// </summary>
        public string v()
        {
            return this.queryId;
        }

        /// <summary>
        /// Internal Query Type ID: https://github.com/snowflakedb/snowflake-jdbc/blob/master/src/main/java/net/snowflake/client/jdbc/internal/snowflake/common/core/StmtUtil.java
        /// </summary>
        private bool IsRetrievable(string typeId)
        {
            bool result;
            // The match is on the exact string, so the type 0 that Nea gives ids without a type
            // counts as retrievable, while a value with spaces or leading zeros does not.
            switch (typeId)
            {
                case "0":
                case "4096":
                case "17408":
                case "17664":
                case "18177":
                case "28929":
                case "28930":
                    result = true;
                    break;

                default:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
