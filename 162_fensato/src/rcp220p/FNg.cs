/*
 * Presents query results through column metadata whose names may be paths. Each requested column
 * is found among the fetched fields by a metadata hint or by its first path part, with the alias
 * as a fallback. A structured value is narrowed along the path and turned into text before
 * conversion; other values are converted from the field's own type. Cursor moves delegate to the
 * base class, and several members return fixed answers.
 */
using rcp220p.System.Data;

namespace rcp220p 
{
	internal sealed class FNg : FRd, Rg, ba
	{
		// The object name notation.
		private readonly FNN notation;

		// The class to use in creating and holding tuple values.
		private readonly bT tupleStrategy;

		// Column metadata for the result set.
		private WaS[] columns;

		// The source of the column metadata.
		private readonly FRX columnSource;

		public FNg(FhL connection, string statement, FRX metadata, bT strategy, FNN objectNotation, bool option) : base(connection, statement, null, true, option) 
		{
			notation      = objectNotation;
			tupleStrategy = strategy;
			columnSource  = metadata;
		}

		public bool Ma()
		{
			bool result = false;
			return result;
		}

		public bool MR()
		{
			bool result = aj();
			return result;
		}

		/// <summary>
		/// -1 selects N(); any other value goes to e(row).
		/// </summary>
		public bool MM(int row)
		{
			bool result;
			if (-1 != row)
			{
				result = e(row);
			}
			else
			{
				result = N();
			}

			return result;
		}

		public WaS[] MF()
		{
			// columns is assigned only here and reloaded while empty, so MX and lO need MF to have
			// run first.
			if (columns == null || 0 == columns.Length)
			{
				columns = columnSource.hn(W());
			}

			WaS[] result = columns;
			return result;
		}

		public object MX(int column)
		{
			int type = columns[column].u();
			object result = lO(column, type);
			return result;
		}

		public object lO(int column, int type)
		{
 			string name    = columns[column].x();
			string alias   = columns[column].IR();
			object[] path  = notation.J(name);

			// Get the preferred column index based on either the metadata column map hint or the associated field name.
			string preferred = columns[column].pO(FRe.y) != null ? columns[column].pO(FRe.y) : path[0].ToString();
			int index;
			index = FindColumn(preferred);

			// If the preferred name is not found, the alias is tried, and only then does it throw.
			if (index == -1)
			{
				index = FindColumn(alias);
				if (index == -1)
				{
                    throw FRV.L("FlattenResultSet", "The column name '{0}' is unknown.", name);
				}
			}

			object value = hX(index);
			int size = columns[column].sC();
			
			// When FRU.A accepts the fetched value, the path is applied to it. A result FRU.A also
			// accepts is rendered with FRU.c, another one with ToString, and a missing one as "",
			// then tupleStrategy.G converts that text to the requested type and size.
			if (FRU.A(value)) 
			{
				string text = null;
				object item = FRU.s(path, value);
				if (FRU.A(item)) 
				{
					text = FRU.c(FRU.s(path, value), false, H.L().M);
				} 
				else if (item != null) 
				{
					text = item.ToString();
				} 
				else 
				{
					text = "";
				}
				
				object result = tupleStrategy.G(text, type, size);
				return result;
			}
			// Plain values are converted from the source field's type, W()[index].P(), to the
			// requested type.
			object converted = FRN.Q(tupleStrategy, value, W()[index].P(), type);
			return converted;
		}

		public int MO()
		{
			int result;
			int count = columns.Length;
			result = count;
			return result;
		}

		public int MU()
		{
			int result;
			int count = -1;
			result = count;
			return result;
		}

		public void ME(by value)
		{
		}

        /// <summary>
        /// Returns the index of the first fetched field whose name matches by Pg.Om, or -1 when
        /// none does.
        /// </summary>
        private int FindColumn(string name)
        {
            int found = -1;
            for (int index = 0; index < W().Length; index++)
            {
                FRb field = W()[index];
                if (Pg.Om(field.y(), name))
                {
                    found = index;
                    break;
                }
            }

            int result;
            result = found;
            return result;
        }

		public bool Kn(int row)
		{
			bool result = e(row);
			return result;
		}

		public int nB()
		{
			int result = x();
			return result;
		}

		public void Kg(int value)
		{
		}

		public int nh()
		{
			int result = 0;
			return result;
		}
		
		public bool na()
		{
			bool result = false;
			return result;
		}

		public bool nR()
		{
			bool result = o();
			return result;
		}

		public bool nC()
		{
			bool result = X;
			return result;
		}
	}
}
