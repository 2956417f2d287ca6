using System.Windows.Forms;

namespace JiraConnector
{
    /// <summary>
    /// Provides the required non-key columns of the table referenced by a request.
    /// </summary>
    internal class RequiredColumnErrorProvider : Za
    {
        /// <summary>
        /// Gets the required non-key columns of the referenced table.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="request">The column request.</param>
        /// <returns>The required columns.</returns>
        public override ColumnList<ColumnDescriptor> GetRequiredColumnErrors(rT context, ColumnRequest request)
        {
            TableReference table = (TableReference)request.yb();
            // The lookup key selects the required non-key columns of the table named in the
            // request.
            var temp = JiraTableBase.BuildFieldList(context, table, "criteriarequirednonkeycolumn");
            return temp;
        }
    }
}
