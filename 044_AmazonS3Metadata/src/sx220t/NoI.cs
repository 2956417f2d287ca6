/*
 * Adapts a utw instance to the Noy interface by forwarding each call to an object obtained from
 * it. Where a lookup on the process returns null, the method does nothing, returns a null
 * collection or returns an empty string instead of calling through.
 */
namespace sx220t
{
    internal sealed class NoI : Noy
    {
        private utw process = null;

        public NoI(utw proc)
        {
            this.process = proc;
        }

        public void FQ(string schema)
        {
            // When aD() returns null, the schema is silently dropped. Otherwise the schema is
            // converted with NZJ.f before Cm, and Jy is called after it.
            if (this.process.aD() != null)
            {
                this.process.aD().Cm(NZJ.f(schema));
                this.process.aD().Jy();
            }
        }

        public utQ FB(string sqlScript)
        {
            utQ collection = null;
            // A null row from z makes FB return null. Otherwise the row is wrapped in a utB and
            // f(true) is set on that wrapper before it is returned as utQ.
            NZZ tableRow = this.process.z(sqlScript);
            if ( tableRow != null)
            {
                utB wrapper = new utB(tableRow);
                wrapper.f(true);
                collection = wrapper;
            }
            utQ result = collection;
            return result;
        }

        public string dL(string template, string[] columns, string[] rows)
        {
            string result = "";
            NyZ formatter = this.process.R(template);
            if ( formatter != null)
            {
                result = formatter.TT(columns, rows);
            }
            return result;
        }

        public string dL(string template, utQ collection, string[] rows)
        {
            string result = "";
            NoE formatter = this.process.D(template);
            if ( formatter != null)
            {
                result = formatter.Um(collection, rows);
            }
            return result;
        }

        public string dL(string template, string source, string[] rows)
        {
            Noa feedFormatter = this.process.W(template);
            throw new thD("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
        }

        public void UT(string table, utQ collection)
        {
            // The cast requires a utB, such as the one FB returns; any other utQ makes this throw
            // InvalidCastException. The wrapper's rows from R are passed to CQ on the table that M
            // returns for the given name.
            NZZ sourceTable = ((utB) collection).R();
            NZZ targetTable = this.process.M(table);
            targetTable.CQ(sourceTable);
        }

        public void dh(string table, string firstColumn, string secondColumn)
        {
            this.process.H().dJ(table, firstColumn, secondColumn);
        }
    }
}
