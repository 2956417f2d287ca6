namespace Compression.Tables
{
    internal class TableColumnsService : SqlServiceBase, IClusterOperation
    {

        /// <summary>
        /// Currently blank implementation.
        /// </summary>
        /// <returns></returns>
        public string GetInfo()
        {
            string req_content = null;
            return req_content;
        }

        /// <summary>
        /// Output the columns of the table named by the TableName input.
        /// </summary>
        /// <param name="p"></param>
        public void Execute(IServiceContext p)
        {
            SqlServiceBase.WriteColumnMetadata(p, p.hS("TableName"));
        }
    }
}
