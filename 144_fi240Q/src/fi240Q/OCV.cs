/*
 * Collects the columns and rows of one table and gives each column an ordinal that can be reached
 * by its exact name or its lower-cased name. The three add methods take the same steps and return
 * false for a name already known either way. Rows are appended directly or built by j from the
 * column index, so columns must be added before j is used. y reports the columns, or names from
 * the first row when no column was added.
 */
using System;
namespace fi240Q
{
	internal class OCV
	{
		private FBO table;
		private LK columns;
		private OGI<string> names;
		private OGI<hIA> rows;
		private hdF columnIndex;
		/// <summary>
		/// Each column is stored twice, under its name as given and lower-cased, and both keys
		/// point to one ordinal.
		/// </summary>
		private FMP<string, int> ordinals;

		public OCV(FBO table, OGI<FFt> columns)
		{
			this.table = table;
			this.ordinals = new FMP<string, int>();
			this.rows = new OGI<hIA>();
			if (columns != null)
			{
				hdC<FFt> enumerator = columns.w();
				try
				{
					while (enumerator.MoveNext())
					{
						this.F(enumerator.Current);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		public int u()
		{
			return (this.columnIndex == null) ? 0 : this.columnIndex.x();
		}
		public bool F(FFt column)
		{
			string name = column.D();
			// Example: after Name is added, adding NAME fails at the second check, because name is
			// already a key.
			if (this.ordinals.ContainsKey(name))
			{
				return false;
			}
			string lowerName = name.ToLower();
			if (this.ordinals.ContainsKey(lowerName))
			{
				return false;
			}
			// The ordinal comes from columns.e() before the new column is added, or is 0 while no
			// list exists yet.
			int ordinal = (this.columns == null) ? 0 : this.columns.e();
			this.ordinals.T(name, ordinal);
			this.ordinals.T(lowerName, ordinal);
			if (this.columnIndex == null)
			{
				this.columnIndex = new hdF();
			}
			if (this.columns == null)
			{
				this.columns = new LK();
			}
			this.columnIndex.L(lowerName, ordinal);
			this.columns.g(column);
			this.columns.u();
			return true;
		}
		public bool s(OYZ column)
		{
			string name = column.C();
			if (this.ordinals.ContainsKey(name))
			{
				return false;
			}
			string lowerName = name.ToLower();
			if (this.ordinals.ContainsKey(lowerName))
			{
				return false;
			}
			int ordinal = (this.columns == null) ? 0 : this.columns.e();
			this.ordinals.T(name, ordinal);
			this.ordinals.T(lowerName, ordinal);
			if (this.columnIndex == null)
			{
				this.columnIndex = new hdF();
			}
			if (this.columns == null)
			{
				this.columns = new LK();
			}
			this.columnIndex.L(lowerName, ordinal);
			this.columns.g(new FFt(name, name));
			this.columns.u();
			return true;
		}
		public bool h(string name)
		{
			if (this.ordinals.ContainsKey(name))
			{
				return false;
			}
			string lowerName = name.ToLower();
			if (this.ordinals.ContainsKey(lowerName))
			{
				return false;
			}
			int ordinal = (this.columns == null) ? 0 : this.columns.e();
			this.ordinals.T(name, ordinal);
			this.ordinals.T(lowerName, ordinal);
			if (this.columnIndex == null)
			{
				this.columnIndex = new hdF();
			}
			if (this.columns == null)
			{
				this.columns = new LK();
			}
			this.columnIndex.L(lowerName, ordinal);
			this.columns.g(new FFt(name, name));
			this.columns.u();
			return true;
		}
		/// <summary>
		/// Tries the exact name first and then the lower-cased one, and returns -1 when neither is
		/// known.
		/// </summary>
		public int w(string name)
		{
			if (this.ordinals.ContainsKey(name))
			{
				return this.ordinals.u(name);
			}
			string lowerName = name.ToLower();
			if (this.ordinals.ContainsKey(lowerName))
			{
				return this.ordinals.u(lowerName);
			}
			return -1;
		}
		public hdF v()
		{
			return this.columnIndex;
		}
		public void m(OGI<string> names)
		{
			this.names = names;
		}
		public OGI<string> n()
		{
			return this.names;
		}
		public FBO k()
		{
			return this.table;
		}
		public FFt[] y()
		{
			OGI<FFt> result = new OGI<FFt>();
			if (this.columns != null)
			{
				return this.columns.B();
			}
			if (this.rows.fU() > 0)
			{
				// Names come from the first row only; with no columns and no rows, the array is
				// empty.
				string[] rowNames = this.rows.US(0).GR();
				for (int i = 0; i < rowNames.Length; i++)
				{
					string name = rowNames[i];
					result.Add(new FFt(name, name));
				}
			}
			return result.h(typeof(FFt));
		}
		public OGI<hIA> h()
		{
			// A new list holding the same row objects, so clearing it or adding to it leaves this
			// table's rows unchanged.
			OGI<hIA> copy = new OGI<hIA>();
			hdC<hIA> enumerator = this.rows.w();
			try
			{
				while (enumerator.MoveNext())
				{
					copy.Add(enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return copy;
		}
		public int F()
		{
			return (this.rows == null) ? 0 : this.rows.fU();
		}
		public void n(hIA row)
		{
			this.rows.Add(row);
		}
		public void j(hts values)
		{
			// Rows built here use the current columnIndex, which stays null until a column is
			// added.
			hIA row = new hIe(new hCC("", new hIR(false, this.columnIndex, values, null)), true);
			this.n(row);
		}
		public void A()
		{
			this.rows.Clear();
		}
	}
}
