/*
 * Two item types that add no members and forward their constructor arguments to the isM base
 * constructors.
 */
namespace DbBatchProcessing
{
    internal class IdentifiedItem : isM
    {
        #region Public Constructors
        public IdentifiedItem(int id, string name)
            : base(id, name)
        {
        }
        #endregion
    }

    /// <summary>
    /// Unlike IdentifiedItem, this can also be built with no arguments or with just a name.
    /// </summary>
    internal class DefaultItem : isM
    {
        #region Public Constructors
        public DefaultItem()
            : base(0)
        {
        }

        public DefaultItem(int id, string name)
            : base(id, name)
        {
        }

        public DefaultItem(string name)
            : base(name)
        {
        }
        #endregion
    }
}
