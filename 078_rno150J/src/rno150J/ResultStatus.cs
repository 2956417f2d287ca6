/*
 * Holds the outcome of a statement (affected rows, last insert id, warning count and an info
 * string), fixed at construction and read through getters.
 */
namespace rno150J
{
    internal sealed class ResultStatus
    {
        private int affectedRows;
        private int lastInsertId;
        private int warningCount;
        private string info;

        /// <summary>
        /// Defaults every count to zero and info to an empty string, not null.
        /// </summary>
        public ResultStatus()
        {
            affectedRows = 0;
            lastInsertId = 0;
            warningCount = 0;
            info = "";
        }

        /// <summary>
        /// Takes info as given, so it may be null here, unlike with the default constructor.
        /// </summary>
        public ResultStatus(int affectedRows, int lastInsertId, int warningCount, string info)
        {
            this.affectedRows = affectedRows;
            this.lastInsertId = lastInsertId;
            this.warningCount = warningCount;
            this.info = info;
        }

        public int GetAffectedRows()
        {
            return affectedRows;
        }

        public int GetLastInsertId()
        {
            return lastInsertId;
        }

        public int GetWarningCount()
        {
            return warningCount;
        }

        public string GetInfo()
        {
            return info;
        }
    }
}
