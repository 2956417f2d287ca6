/*
 * Creates a table. It requires matching, nonzero counts of ColumnName and ColumnType values and a
 * TableId. It builds a JSON table resource with the table reference and one schema field per
 * column, and sends it with a bearer token to the dataset's tables collection. On success it sets
 * Success to True.
 */
namespace dbo200c
{
    using evdefen.ds2.core;

    class Tck : THB, Jq {
        public string PV() {
            string c = "";

            return c;
        }

        public void PP(fIf context) {
            this.eft = context;

            y();
            S();
            c();

            string projectId = DZ.tE(this.eft.Kj("ProjectId"), "");
            string datasetId = DZ.tE(this.eft.Kj("DatasetId"), "");
            string tableId = DZ.tE(this.eft.Kj("TableId"), "");
            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

            int columnCount = this.eft.KU("ColumnName");
            int typeCount = this.eft.KU("ColumnType");
            // Names and types are paired by position, so the two counts must match.
            if(columnCount != typeCount) {
                throw new Bu("GoogleBigQuery","Must have the same number of column names and types");
            }

            if(columnCount == 0) {
                throw new Bu("GoogleBigQuery", "New table must have at least one column");
            }

            if(DZ.Kn(tableId)) {
                throw new Bu("GoogleBigQuery", "TableId required to create a table");
            }

            fJk body = new fJk();
            // The project, dataset and table ids, and each column name and type, are concatenated
            // into the JSON as given.
            body.ii("{")
              .ii("\"kind\":\"bigquery#table\",")
              .ii( "\"tableReference\":{")
              .ii( "\"projectId\":\"" + projectId + "\",")
              .ii( "\"datasetId\":\"" + datasetId + "\",")
              .ii( "\"tableId\":\"" + tableId + "\"")
              .ii("},")
              .ii( "\"schema\" : {")
              .ii( "\"fields\" : [");

            for(int i = 0; i < columnCount; ++i) {
                string columnName = this.eft.le("ColumnName", i);
                string columnType = this.eft.le("ColumnType", i);

                body.ii( "{")
                  .ii( "\"name\":\"" + columnName + "\",")
                  .ii( "\"type\":\"" + columnType + "\"")
                  .ii( "}");
                // A comma follows every field except the last; with two columns the array is
                // [{...},{...}].
                if( (i + 1) < columnCount ) {
                    body.ii(",");
                }
            }

            body.ii("]")
                .ii("}")
                .ii("}");

            TN request = new TN(this.eft.il());
            string url = "https://www.googleapis.com/bigquery/v2/projects/" + DZ.Kz(projectId)
                                                          + "/datasets/" + DZ.Kz(datasetId) + "/tables";
            request.Qu(url);
            request.LL("Bearer " + accessToken);
            request.LH("application/json");
            fw client = new fw(request);
            // The body and the THD callback target are set before f() sends the request; client.k
            // runs even if f() throws, and Success is set only when f() returns.
            client.T(body.ToString());
            client.S(new THD());

            try {
                client.f();
            }
            finally {
                client.k();
            }

            context.lQ("Success", "True");
            context.ij();
        }
    }
}
