using System;
using System.IO;
using evdefen.util;
using evdefen.providerframework;
using evdefen.providerframework.remospi;
using evdefen.dataweb;

namespace rvp220H
{
	internal class PCC : PCS, ell
	{

		// Reads the rows of every resolved file in batches, one file after another
		public void Xc(CWh context)
		{
            this.l(context); // base class method call to establish Query, Connection, Parameters, and Session properties
            eag stateStore;
            stateStore = (eag)context.jY("statestore");

            // maybe we already have a file we are reading from?
            Qa iterator;

            iterator = (Qa)stateStore.Mt("AggregateIterator");

            ISl results;
            if (iterator == null)
            {
                //
                // First time around we have to create the file set.
                //
                this.l();

                iterator = new Qa();

                iterator.e = F();

                if (iterator.e.Length == 0)
                {
                    return;
                }

                //
                // Open the first file
                //

                OpenCurrentFile(iterator);

                stateStore.kp("AggregateIterator", iterator);
            }

            results = iterator.H;


            // advance to the next result set from the successfully opened .CSV file
            while (results.sO() == false && iterator.E < iterator.e.Length)
            {
                results = OpenCurrentFile(iterator);
                if (results.sO() == false)
                {
                    iterator.E++;
                }
            }

            if ((iterator.E >= iterator.e.Length) && (results.sO() == false))
            {
                // Finished iterating over all the uris
                return;
            }

            while (results.sO() && iterator.r < i)
            {
                IlW outputRow = context.sU();

                outputRow.jZ(true);
                outputRow.jj(null);

                IlW sourceRow = null;

                try
                {
                    sourceRow = results.sM();

                    if (iterator.v)
                    {
                        // Check the first row of the file against the schema

                        ValidateSchema(sourceRow);

                        iterator.v = false;
                    }
                }
                catch (Exception ex)
                {
                    HandleFileError(iterator, results, ex);

                    return;
                }

                string[] columnNames = sourceRow.sh();
                int index = 0;
                while (index < columnNames.Length)
                {
                    string columnName = columnNames[index];
                    outputRow.cY(columnName, sourceRow.jE(columnName));

                    index++;
                }

                outputRow.cY("rows@next", "" + iterator.Y++);

                context.sk();

                iterator.r++;

            }

            if (iterator.r < i)
            {
                // batch size not reached
                iterator.j++;

                if (iterator.j > 100)
                {
                    iterator.j = 0;

                }
                else
                {
                    context.NB(new PCC(), U);
                };


            }

            iterator.r = 0; // reset the current batch size counter
        }

        private void ValidateSchema(IlW row)
        {
            // Every schema column has to be present in the row, or we throw.

            CSe[] columns = SoS.y(Q, gof.D().n());



            foreach (CSe column in columns)
            {
                string columnName = column.x();
                if (!(row.sY().ContainsKey(columnName)))
                {
                    throw PCr.H("500", "File does not match schema.", new object[0]);
                }
            }

            // The 'rows@next' and empty keys don't count towards the schema columns

            int extraCount = 0;



            if (row.sY().ContainsKey("rows@next"))
            {
                extraCount++;
            }


            if (row.sY().ContainsKey(""))
            {
                extraCount++;
            }

            if (((row.sY().Count - extraCount) != columns.Length))
            {
                throw PCr.H("500", "File does not match schema.", new object[0]);
            }

        }

        private void HandleFileError(Qa iterator, ISl results, Exception error)
        {
            try
            {
                results.sB();
            }
            catch (Exception)
            {
                // Do nothing - this is just clean up..
            }

            // Record the error for the current file
            if (iterator.E < iterator.e.Length)
            {
                q(iterator.e[iterator.E], ShP.YR(error));
            }

            // A problem is OK ANYWHERE
            {
                iterator.E++;

                // Try to get results from the next file
                if (iterator.E < iterator.e.Length)
                {
                    OpenCurrentFile(iterator);
                    Q.NB(new PCC(), U);
                }

            }

        }


        private ISl OpenCurrentFile(Qa iterator)
        {

            U.cY("URI", iterator.e[iterator.E]);
            U.cY("BASEURI", iterator.e[iterator.E]);

            U.cY("@AggregateKey", "" + iterator.E);

            // Create a new sub-result based on the current URI

            iterator.H = Q.NR(new PCn(), U);

            iterator.H.sp(1);

            iterator.v = true;

            return iterator.H;
        }

        public string XL()
        {
            string result = null;

            return result;
        }

        // Simple class to make several variables available to different instances of this class
        // These variables need to live beyond the create/delete cycle we go through when navigating the .CSV files
        public sealed class Qa : Soe
        {
            public ISl H;

            public string[] e;
            public Boolean v;

            public void Ya()
            {
                H.sB();
            }

            public int r = 0;
            public int E = 0; // index of the current file


            public int j = 0;

            public int Y = 0; // A RowNumber

        }

    }



}
