using System;
using System.Text;

using evdefen.util;
using evdefen.data;
using evdefen.resultsetwriter;
using evdefen.providerframework;


namespace rvp220H
{
    // Result set over CSV data; rows are parsed on a background thread and kept in memory
    internal sealed class PeW : SdX, ShF {

        private Itl myReader;

        private Shv utils; 
        private eKe<ICS<string>> rows;	// data in memory

        private ICS<string> currentRow;
        private int pageSize;
        private Exception fetchException; // Exception from the fetch thread
        private SFF encoding;

        private int currentIndex; // index where are in 'rows'


        private bool firstTime;     // Is our pointer in BOF

        private bool done;    // Set once all rows have been fetched

        /// <summary>
        /// Set when the fetch thread has to wait while rows are read from memory
        /// </summary>
        private bool isBlocked;

        private eSr valueConverter;


        private int evictedRowCount;   // number of rows evicted from memory

        private int rowLimit; // if user passes in a limit - we need to refuse to return more than that many rows
        // -1 Means "don't set a limit."


        private CSe[] columns;

        public PeW(Stu connection, string csv, int rowLimit, CSe[] schema)
            : base() {
            this.evictedRowCount = 0; // number of rows evicted from memory
            myReader = ItI.T(csv, false);

            this.pageSize = connection.fO("PageSize", 1000);
            this.rows = new eKe<ICS<string>>();

            this.currentRow = null;
            this.currentIndex = 0;
            this.firstTime = true;
            this.isBlocked = false;
            this.done = false;
            this.rowLimit = rowLimit;

            this.valueConverter = eSr.u(connection);

            string delimiter = ShP.yP(connection.wL("delimiter"), ",");

            bool haveHeader;


            // take care of alternate delimiters
            if (ICY.b(delimiter, "tab")) {
                delimiter = "\t";
            } else if (ICY.b(delimiter, "semicolon")) {
                delimiter = ";";
            } else if (ICY.b(delimiter, "comma")) {
                delimiter = ",";
            }



            this.utils = new Shv(this, delimiter[0]);

            this.encoding = new SFF(ShP.yP(connection.wL("Encoding"), "UTF-8"));

            // spin off the thread to fetch rows in the background
            this.FetchThread();


            // prime things for the first row fetch
            this.WaitForRows(this.pageSize);

            haveHeader = connection.fX("HDR", true);

            // If we got handed the schema... We don't need the header row

            if (schema == null) {
                this.CreateHeaderRow(haveHeader);
            } else {
                columns = schema;

                if (haveHeader) {
                    currentIndex++; // Move data index past the header row as we aren't using it
                }
            }
        }

        private void FetchThread() {


            System.Threading.Thread fetchThread = new System.Threading.Thread(new System.Threading.ThreadStart(W));
            fetchThread.Start();


        }



        private void FetchMorePages() {
            byte[] bytes = new byte[1024];
            int length = 0;

            while ((length = myReader.ZQ(bytes)) > 0 && !done) {
                if (currentIndex > 5000) {
                    isBlocked = true;
                }

                while (isBlocked) {
                    ShP.b(new object(), 100);
                }

                utils.Nd(encoding.D(bytes, 0, length));
            }

            done = true;
        }

        private void EvictPage() {
            int counter = 0;

            while (counter < pageSize && counter < rows.Gs()) {
                rows.RemoveAt(0);
                counter++;
            }

            currentIndex -= counter;
            evictedRowCount += counter;

            if (currentIndex < 0) {
                currentIndex = 0;
            }
        }

        public void cN(string value) {

            if (currentRow == null) {
                StartRow();
            }

            currentRow.Add(value); // increases the length of 'currentRow'
        }

        private void StartRow() {
            currentRow = new ICS<string>();
            rows.Add(currentRow);

        }

        public void aM() {
            StartRow();
        }

        /// <returns>False if there is no previous row (and leave our pointer at the current row).  True otherwise, moving our pointer to the previous row in the process.</returns>
        public bool cR() {
            if ((currentIndex - 1) >= 0) {
                currentIndex--;
                return true;
            } else {
                return false;
            }
        }

        /// <returns>False iff there are no more rows (and leave our pointer at the current row).  True otherwise, moving our pointer to the returned row in the process.</returns>
        public bool cj() {
            if ((evictedRowCount + currentIndex) > rowLimit && rowLimit != -1) { // If we've been told to never return more than rowLimit rows
                done = true;
                return false;
            }

            if (firstTime && currentRow != null) {
                firstTime = false;
                if (IsCurrentRowEmpty()) {
                    return cj();
                } else {
                    return true;
                }
            };

            if (currentIndex > pageSize) {
                EvictPage();
                currentIndex--;
            }

            if (((currentIndex = currentIndex + 1) < rows.Gs())) {
                if (IsCurrentRowEmpty()) {
                    return cj();
                } else {
                    return true;
                }
            } else {
                return false;
            }
        }


        private bool IsCurrentRowEmpty() {
            LoadCurrentRow();


            if (currentRow.u() == 0) {
                return true;
            } else {
                return false;
            }
        }

        // Grab the fields of the current row
        private void LoadCurrentRow() {


            currentRow = rows.GL(currentIndex);

            // Stuff the row out to our known length
            if (!(currentRow.u() >= columns.Length)) {
                if (currentRow.u() != 0) {
                    currentRow.e(columns.Length);
                }

            }
        }

        public bool hd(int rowIndex) {
            int adjustedRowIndex;

            adjustedRowIndex = rowIndex - evictedRowCount;

            if ((adjustedRowIndex >= 0) && (adjustedRowIndex < rows.Gs())) {
                currentIndex = adjustedRowIndex;

                return true;
            } else {
                return false;
            }
        }

        public CSe[] cZ() {
            CSe[] retVal;

            retVal = columns;

            return retVal;
        }

        public object hE(int index) {
            object retVal;

            retVal = fa(index, -99);

            return retVal;
        }

        public object fa(int index, int mdt) {
            object retVal;

            // If they want something the fetch thread hasn't processed yet, we need to block here until it is
            this.WaitForRows(1);

            if (mdt == -99) {
                mdt = columns[index].o();
            }
            retVal = valueConverter.A(currentRow.q(index), mdt, 0);


            return retVal;
        }

        // Blocks the main thread until the background thread has fetched a certain number of rows, or has finished fetching the entire file
        private void WaitForRows(int desiredNumberOfRows) {
            while (!done && rows.Gs() < desiredNumberOfRows) {
                ShP.b(new object(), 100);
            }
        }


        /// <returns>Number of elements in the first row represented by the result.</returns>
        public int hv() {
            int retVal;

            retVal = rows == null ? 0 : (rows.GL(0)).u();

            return retVal;
        }

        public void hQ(eSo listener) {
        }

        public void cs() {
            myReader.Ya();
        }

        public int hi() {
            int retVal;

            retVal = 0;

            return retVal;
        }

        private void CreateHeaderRow(bool sourceContainsHeader) {
            SnP schemaResults = new SnP();

            bool headerProcessed = false;
            string[] ColumnNames = null;
            int position = 0;

            // Let's decide if we are using the source's columns or syntheticizing our own.
            foreach (ICS<string> currentRow in rows) {
                if (currentRow == null || currentRow.u() == 0) {
                    continue; // Completely empty rows can be skipped
                }

                if (!headerProcessed && ColumnNames == null) {
                    ColumnNames = new string[currentRow.u()];

                    if (!sourceContainsHeader) {
                        for (int i = 0; i < currentRow.u(); i++) {
                            ColumnNames[i] = ("Col" + i);
                        }
                    }
                }

                position = 0;

                foreach (string value in currentRow) {
                    if (!headerProcessed && sourceContainsHeader) {
                        ColumnNames[position++] = value == null ? "" : value;
                        schemaResults.UG(value, null);
                        continue;
                    }
                    schemaResults.UG(ColumnNames[position++], value);
                }


                headerProcessed = true;
            }

            columns = new CSe[schemaResults.u().r()];
            Cdl<string, Sna> schemaTypes = schemaResults.u();
            position = 0;

            foreach (string columnName in schemaResults.n()) {
                string typeName = schemaTypes.P(columnName).r();
                int type = 16;

                if (typeName.Equals("boolean")) {
                    type = 3;
                }

                if (typeName.Equals("currency")) {
                    type = 7;
                }

                if (typeName.Equals("date")) {
                    type = 5;
                }

                if (typeName.Equals("datetime")) {
                    type = 6;
                }

                if (typeName.Equals("double")) {
                    type = 8;
                }

                if (typeName.Equals("integer")) {
                    type = 11;
                }

                if (typeName.Equals("long")) {
                    type = 12;
                }

                columns[position] = new CSe(position, new CSe(columnName, type, 2000));
                position++;
            }

            if (sourceContainsHeader) {
                currentIndex++;
            }
        }

        public void W() {
            try {
                this.FetchMorePages();
            } catch (Exception ex) {
                fetchException = ex;
            }
        }
    }
}
