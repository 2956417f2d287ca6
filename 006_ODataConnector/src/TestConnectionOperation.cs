/*
 * Checks that the service answers with a usable table list. Execute sets up the inherited query
 * and passes this object to context.WQ. ReceiveRow turns each record handed to it into a DataRow
 * and stores it in Entries. Execute then fails when Entries.I() is zero, and otherwise runs
 * ValidateTables over the stored rows.
 */
namespace ODataConnector {
    internal class TestConnectionOperation : ODataQueryBuilder, ICommand, IResultSink {
        public void Execute(ReaderContext context) {
            Initialize(context);
            context.WQ(new ResponseSchema(), Query, this);
            if (Entries.I() == 0) {
                throw ErrorFactory.J("Test Connection", "Unrecognized response from the server.", new object[0]);
            }
            this.ValidateTables(context);
        }
        /// <summary>
        /// For prefix "p", each row's "p:*" list from row.q must contain "p:href". The check sits
        /// inside the column loop, so a row whose list is empty never triggers it.
        /// </summary>
        public void ValidateTables(ReaderContext context) {
            for (int rowIndex = 0; rowIndex < Entries.I(); rowIndex++) {
                DataRow row = (DataRow)Entries.k(rowIndex);
                ObjectList columns = row.q(context.Vi("prefix") + ":*");
                for (int columnIndex = 0; columnIndex < columns.I(); columnIndex++) {
                    if (!columns.Contains(context.Vi("prefix") + ":href")) {
                        throw ErrorFactory.J("Test Connection", "The server did not return any tables.", new object[0]);
                    }
                }
            }
        }
        public string Describe() {
            TextBuilder builder = new TextBuilder();
            builder.rQ("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            builder.rQ("<input name='*'               desc='All inputs are available.' />");
            builder.rQ("<output name='success'        desc='Whether the test was successful or not.' />");
            builder.rQ("</rsb:info>");
            string info = builder.ToString();
            return info;
        }
        public void ReceiveRow(EntityRecord record) {
            // The cast through object compiles for any record, but throws InvalidCastException
            // when the record is not an EntityRecordAccessor.
            DataRow row = ((EntityRecordAccessor)(object)record).X();
            Entries.Add(row);
        }
    }
}
