using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
	/* * Non guaranteed rows (by schema) are used to convert row result items to a record
	 * object, with a set of predefined columns ids.
	 */
internal class QueryPageRowWriter : IQueryProgress {
	
	    private IExecutionContext batch;
        private PageBuffer bufferdata;
        private ObjectAlias row;

        public QueryPageRowWriter(IExecutionContext  context,  string[] columns, int  rows) {
            this.batch= context;
            bufferdata= (PageBuffer)context.Ar( "QueryPageBuffer");

            // The shared page buffer is allocated only once, with room for rows times columns
            // cells. For example, 100 rows and 5 columns gives 500 cells.
            if ( !  bufferdata.R()) {
                // Create pre-allocated buffer, only if necessary
                bufferdata.NZ( rows*columns.Length, columns);
            }

            // Create record row, for batch reuse
            row=  bufferdata.lA();
        }

        public void Complete() {
            /* * Reuse one initial record for all the answers
             */
            batch.IN().Ge( null);
            // One emitted record stands for the whole page, whose values are held in the buffer
            // row.
            batch.IM();

            bufferdata.Ch( row);
        }

   public  void ProcessRow( IOptionBag  remoteRow) {

        int i = 0;
        // The row is reset for each remote row, and the cells are filled in the column order given
        // by the row.
        row.ll();
        string[] columns= row.lV();
        for ( int o = 0; o < columns.Length; ++ o) {
            row.NG( i,  remoteRow.Gk( columns[o]));
            i ++;
        }
    }
}
}
