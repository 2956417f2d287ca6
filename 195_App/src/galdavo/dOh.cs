/*
 * Collects key values for one parallel context and holds static helpers used by dOW.rs. rs creates
 * a byP over this object, calls its ly and lW, and turns the first error into detail text. It then
 * emits the rows that e builds from the collected keys, naming columns from the table columns in
 * lower case. T picks the candidate source table, and d decides how many contexts to run.
 */
using System;

namespace galdavo
{
    // Manages background result row collection
    internal class dOh : dOu, bdz, SP
	{
		private string keyColumn;
		private bOy<string> resultColumns;
		private int resultColumnCount;
		private bOy<bzJ> tableColumns;
		/// <summary>
		/// Filled by ly with each key mapped to itself; read by rs when building output rows.
		/// </summary>
		private IOF<string, string> keys;
		
		public dOh(string keyColumnName, bOy<string> columns, int columnCount, bOy<bzJ> t1s)
		{
			keyColumn = keyColumnName;
			resultColumns = columns;
			resultColumnCount = columnCount;
			tableColumns = t1s;
			keys = new IOF<string, string>();
		}
		
		public string mq()
		{
			string result = null;

            return result;
		}
		
		public void rs(ISW tools)
		{
			w(tools, tools.sh());

	        byP plugH = new byP(s, this);
            string detail = null;

            try
            {
                plugH.ly();
                plugH.lW();
		    }
            catch (System.Exception ex)
            {
                detail = xF.Pi(ex);
            }

            bOy<Pl> countedOrErrored = plugH.Q();

            // An entry from plugH.Q() replaces any exception text caught above.
            bool ok = countedOrErrored.ty() > 0;
            if (ok)
            {
                detail = xF.Pi(countedOrErrored.lG(0));
            }

            dIE outputCols = new dIE();

            int i = 0;
            while (i < tableColumns.ty())
            {
                // Output column i is named after table column i in lower case.
                outputCols.H(tableColumns.lG(i).P().ToLower() ?? "", i);
                i++;
            }

            using (dIq<dIF> iter = e(true, resultColumns, resultColumnCount, keys, detail).w())
            {
                while (iter.MoveNext())
                {
                    dIF rit = iter.Current;
                    dJu rie = tools.sq();
                    rie.Wq(true);
                    rie.Wy(outputCols);
                    rie.WW(rit);
                    tools.ss();
                }
            }
        }
		
		/// <summary>
		/// Pre-executes the statement through dck.xp and stores the key-column value of each row
		/// for which S holds in keys. Exceptions from xp propagate to the caller.
		/// </summary>
		public void ly()
		{
			dEW res = new dEW();
			
			dJu[] ra = dck.xp((SP)res, dco);

            for (int i = 0; i < ra.Length; i++)
            {
                dJu duh = ra[i];
                bool updatable = S(duh);
                bool ok = (updatable == false);
                if (ok)
                {
                    continue;
                }

                string key = duh.WG(keyColumn);
                keys.d(key, key);
            }
		}
		
		public bOy<dJu> lW()
		{
			bOy<dJu> threadContexts = null;

            return threadContexts;
		}

        /// <summary>
        /// Returns the first table of the nested level's inner tree, with P preferred over Y. It
        /// returns null when there is no level, no inner tree, or the table fails blE.c.
        /// </summary>
        public static blK T(brl q)
        {
            bqr tmpThing;
            if (q.P() != null)
            {
                tmpThing = q.P();
            }
            else
            {
                tmpThing = q.Y();
            }

            bqr result = tmpThing;
            blK table;

            bool ok = ((result == null) || (result.V() == null));
            if (ok)
            {
                return null;
            }

            table = result.V().tD();
            ok = blE.c(table.A());
            if (!ok)
            {
                return null;
            }

            return table;
        }
		
		/// <summary>
		/// Counts the table's rows by calling rD until it returns false. It returns -1 for zero
		/// rows, for fewer rows than the thread setting, or on any exception; otherwise it returns
		/// the setting, which is 1 when WP.H(handle) holds and MaxThreads (default 5) otherwise.
		/// Example: 12 rows with MaxThreads 4 gives 4, and 3 rows gives -1.
		/// </summary>
		public static int d(lI handle, blK table)
		{
            int configConcurrency;
            bool ok = WP.H(handle);
            if (ok)
            {
                configConcurrency = 1;
            }
            else
            {
                configConcurrency = handle.FC("MaxThreads", 5);
            }

            Wz storage = handle.nt();
            try
            {
				Wg rs = storage.M(table);
				
				int numNodes = 0;
				while (rs.rD())
				{
					numNodes++;
				}

                ok = (numNodes == 0);
                if (ok)
                {
                    return -1;
                }

                ok = (numNodes < configConcurrency);
                if (ok)
                {
                    return -1;
                }

                return configConcurrency;
            }
            catch (System.Exception)
            {
            }
			
            return -1;
		}
	}
}
