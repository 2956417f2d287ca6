/*
 * Collects a row of values via cN; each aM either turns the first row into the name-to-index map
 * dti or writes the row through l with that map, then starts a new row.
 */
using System;
using rvp220H;
namespace rvp220H
{
	class Shn : ShF {

		private String prefix;
		protected internal CWh l;
		protected internal ICb dti;
		protected internal ICl n;
		private Boolean useRowNumbers;
		private Boolean numberedColumns;
		private int rowCounter = 0;
		private ShK columnNameMapper;
		public SFC dtk;
		public Shn(CWh a) : this(a, false)
		{
		}

		public Shn(CWh a, Boolean c) : this(a, c, false, null)
		{
		}
		
		protected internal Boolean p = true;
		public Shn(CWh a, Boolean c, Boolean d, String f)
		{
			l = a;
			n = new ICl();
			rowCounter = 0;
			useRowNumbers = c;
			numberedColumns = d;
			this.prefix = f;
		}
		
		public void cN(String a)
		{
			n.Add(a);
		}
		
		public virtual void aM()
		{
			IlW a;
			Boolean b = V();			
			if (! b) {
				if (useRowNumbers) {
					// Goes after the values, at the index V gave "rows@next"; with header Name,
					// Age that is 2, and the first data row gets "1".
					n.Add(Convert.ToString((rowCounter = rowCounter + 1)));
				}
				try {
					a = l.sU();
					a.jZ(true);
					a.sv(dti);
					a.si(n);
					l.sk();
				} catch (SFC c) {
					dtk = c;
				}
			}
			
			n = new ICl();
		}


		protected internal Boolean V()
		{
			if (dti == null) {
				dti = new ICb();
				int a = 0;
				foreach (Object c in n) {
					String d = c.ToString();
					if (p) {
						d = d.ToLower();
					}
					
					if (columnNameMapper != null) {
						d = columnNameMapper.w(d);
					}
					
					if (numberedColumns) {
						d="Col"+a;
					}

					if(this.prefix != null){
						d = this.prefix + d;
					}

					dti.l(d, a);

					a++;
				}
				if (useRowNumbers) {
					dti.l("rows@next", a);
				}
				// Otherwise the first row held only names and is not written; numbered columns
				// take names from positions, so that row is written as data.
				return ! numberedColumns;
			}
			return false;
		}
	}
}
