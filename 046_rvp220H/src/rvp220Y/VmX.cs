/*
 * Builds an SIw array from two static arrays, chosen per additional parameter, and returns one
 * shared static SIV array for any table name.
 */
namespace rvp220Y
{
    #region Using Directives

    #endregion

    internal class VmX : FQP
    {
        #region Connection Methods

        public override SIw[] es(string connectionString, string tableName, string fileType, string[] additionalParams)
        {
            var arrList = new SIw[0];
            
            // Parameters are checked in order; a repeated match adds its array again, and an empty
            // parameter list gives an empty array.
            for (var i = 0; i < additionalParams.Length; i++)
            {
                if (FtU.Pg(additionalParams[i], "view"))
                {
                    arrList = appendArrList(arrList, arrListViews);
                }
                else if (FtU.Pg(additionalParams[i], "table"))
                {
                    arrList = appendArrList(arrList, arrListTables);
                }
            }

            return arrList;
        }

        private SIw[] appendArrList(SIw[] arrList1, SIw[] arrList2)
        {
            // For example, lengths 2 and 3 give 5 slots, with arrList2 passed to VIz.m at offset
            // 2.
            var newArrList = new SIw[arrList1.Length + arrList2.Length];

            VIz.m(arrList1, 0, newArrList, 0, arrList1.Length);
            VIz.m(arrList2, 0, newArrList, arrList1.Length, arrList2.Length);

            return newArrList;
        }

        public override SIV[] ll(string tableName)
        {
            return columns;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Static, so shared by all instances; each starts empty.
        /// </summary>
        private static SIw[] arrListTables = new SIw[0];
        private static SIw[] arrListViews = new SIw[0];
        private static SIV[] columns = new SIV[0];

        #endregion
    }
}
