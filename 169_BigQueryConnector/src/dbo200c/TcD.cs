/*
 * Lists the rows of one table. The project, dataset and table names are resolved through THB.g
 * with the legacy-SQL flag and validated. They are then built into a request to the table's /data
 * endpoint, with optional maxResults, pageToken, startIndex and prettyPrint parameters. The schema
 * given in SchemaColumnName, SchemaType and SchemaMode is registered with egc and egs before the
 * request is sent. Key columns named in ColumnKeyIndex are resolved to schema ordinals. Any error
 * stored in l is thrown both before and after the request.
 */
namespace dbo200c
{
    using System;
    using System.Data;
    using evdefen.ds2.core;

    class TcD : THB, Jq {
        public string PV() {
            string c = "";

            return c;
        }

        public void PP(fIf context) {
            this.eft = context;
            this.y();

            string projectId = DZ.tE(this.eft.Kj("ProjectId"),"");
            string datasetId = DZ.tE(this.eft.Kj("DatasetId"),"");
            string tableId = DZ.tE(this.eft.Kj("TableId"),"");
            String pageToken = DZ.tE(this.eft.Kj("pageToken"),"");
            String maxResults = DZ.tE(this.eft.Kj("MaxResults"), "");
            String startIndex = DZ.tE(this.eft.Kj("StartIndex"),"");
            String prettyPrint = DZ.tE(this.eft.Kj("prettyPrint"), "");

            Boolean useLegacySql = DZ.th(this.eft.Kj("UseLegacySQL"), true);

            // g returns the resolved project, dataset and table in that order; the checks below
            // run on these results, not on the raw properties.
            string[] parts = THB.g(projectId, datasetId, tableId, useLegacySql);
            projectId = parts[0];
            datasetId = parts[1];
            tableId = parts[2];

            if(DZ.Kn(projectId)) {
                throw THS.c("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.");
            }

            if(DZ.Kn(datasetId)) {
                throw THS.c("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.");
            }

            if(DZ.Kn(tableId)) {
                throw new Bu("GoogleBigQuery", "TableId required to list table data");
            }

            fJk url = new fJk("https://www.googleapis.com/bigquery/v2/projects/").ii(DZ.Kz(projectId))
                            .ii("/datasets/").ii(DZ.Kz(datasetId)).ii("/tables/").ii(DZ.Kz(tableId)).ii("/data");

            this.F();

            if(!DZ.Kn(pageToken)) {
                this.efy = false;
            }

            // hasQuery makes the first parameter start with ? and later ones with &; with
            // maxResults 100 and startIndex 5, the URL ends in /data?maxResults=100&startIndex=5.
            bool hasQuery = false;

            if(!DZ.Kn(maxResults)) {
                url.ii(hasQuery ? "&" : "?").ii("maxResults=").ii(DZ.Kz(maxResults));
                hasQuery = true;
            }

            if(!DZ.Kn(pageToken)) {
                url.ii(hasQuery ? "&" : "?").ii("pageToken=").ii(DZ.Kz(pageToken));
                hasQuery = true;
            }

            if(!DZ.Kn(startIndex)) {
                url.ii(hasQuery ? "&" : "?").ii("startIndex=").ii(DZ.Kz(startIndex));
                hasQuery = true;
            }

            if(!DZ.Kn(prettyPrint)) {
                url.ii(hasQuery ? "&" : "?").ii("prettyPrint=").ii(DZ.Kz(prettyPrint));
                hasQuery = true;
            }

            string accessToken = DZ.tE(this.eft.Kj("OAuthAccessToken"), "");

            TN request = new TN(this.eft.il());
            fw client = new fw(request);
            request.Qu(url.ToString());
            request.LL("Bearer " + accessToken);
            client.S(this);

            this.w(this, false, false);

            fNL<string, int> columnIndexes = new fNL<string, int>();
            // keyIndexes has one slot per key column; a key name not in the schema is resolved
            // by columnIndexes.E.
            int[] keyIndexes;

            // columnIndexes maps each schema column name to its position i, which is used to
            // resolve the key names below.
            for (int i = 0; i < this.eft.KU("SchemaColumnName"); ++i) {
                columnIndexes.L(this.eft.le("SchemaColumnName", i), i);
                this.egc.p(this.eft.le("SchemaColumnName", i), this.eft.le("SchemaType", i),
                                    this.eft.le("SchemaMode", i));
            }

            // ColumnKeyIndex is a comma-separated list of column names; each one becomes an
            // ordinal in keyIndexes, in list order.
            string[] keyColumns = DZ.ht(this.eft.Kj("ColumnKeyIndex"), ',');
            keyIndexes = new int[keyColumns.Length];
            for (int i = 0; i < keyColumns.Length; ++i) {
                keyIndexes[i] = columnIndexes.E(keyColumns[i]);
            }

            this.d(keyIndexes);
            this.egs.Clear();

            // egs is rebuilt from scratch: each schema name is passed through F, lowercased and
            // mapped to the value of egs.H() at the time it is added.
            for (int i = 0; i < this.eft.KU("SchemaColumnName"); ++i) {
                this.egs.v(this.F(this.eft.le("SchemaColumnName", i)).ToLower(), this.egs.H());
            }

            // An error already recorded in l during setup stops the operation before any request
            // is sent.
            if(this.l != null) {
                throw this.l;
            }

            try {
                // The error field is checked again after N() and n(); client.k in finally releases
                // the client even when either of them throws.
                client.N();
                this.n();
                if(this.l != null) {
                    throw this.l;
                }
            }
            finally {
                client.k();
            }
        }
    }
}
