/*
 * Extends OY to add generated id columns to emitted rows and to skip chosen elements. IA picks the
 * mode (RELATIONAL 2, FLATTENEDDOCUMENTS 1, else 0) and IV whether column names take parent-table
 * prefixes. q and A keep skipDepth so that, in mode 2, listed elements and everything below them
 * never reach the base parser. DC maps the id columns into app for each node before the base
 * handles it, recording their names in idColumns and rootIdColumns. Errors in the callbacks are
 * stored in u, and later callbacks return at once.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBV : OY
	{
		private bool generateIds = true;
		private string idColumnName = "_id";
		private int nameMode = 0;
		private string separator = ":";
		private string rootName = null;
		private int mode = 0;
		private DPL<string, string> skippedElements = null;
		private bool hasNoColumns = false;
		private gEA<string> idColumns = new gEA<string>();
		private gEA<string> rootIdColumns = new gEA<string>();
		private int skipDepth = 0;
		internal string dux = "";
		internal string m = null;
		public VBV(RSBContext context) : base(context)
		{
		}
		public override void Du(gEA<string> columns)
		{
			base.Du(columns);
			// With no columns requested, api is cleared and hasNoColumns set; nameMode survives
			// only in mode 1.
			if (columns.Lq() == 0)
			{
				this.api.Clear();
				hasNoColumns = true;
			}
			idColumns.Clear();
			if (mode != 1)
			{
				nameMode = 0;
			}
		}
		public override void gA()
		{
			RSBItem item;
			if (this.g && app.v() && aqs.Q() != null)
			{
				aqs = aqs.Q();
			}
			this.DP(true);
			// In mode 2, after the forced flush, when T is 0, app.e() is false and app.w() has
			// entries, an extra item is pushed whose values are a new JAL built from app.w().Q(),
			// keyed by app.w(), either directly or through aqa.
			if (mode == 2 && this.T == 0 && !app.e() && app.w().Q() > 0)
			{
				item = apy.GetOutputItem();
				item.UseVectorItem(true);
				item.SetValues(new JAL(app.w().Q()));
				item.SetKeyIndex(app.w());
				if (aqa == null)
				{
					apy.PushItem();
				}
				else
				{
					aqa.gY(apy);
				}
			}
			base.gA();
		}
		public gEA<string> IT()
		{
			return idColumns;
		}
		public gEA<string> If()
		{
			return rootIdColumns;
		}
		public void ID(bool value)
		{
			generateIds = value;
		}
		public void IJ(string value)
		{
			if (!LA.Gh(value))
			{
				idColumnName = value;
			}
		}
		public void IV(string value)
		{
			value = value.ToUpper();
			if (value.Equals("PARENTTABLES"))
			{
				nameMode = 1;
			}
			else
			{
				nameMode = 0;
			}
		}
		public void IW(string value)
		{
			separator = value;
		}
		public void IO(string value)
		{
			if (!LA.Gh(value))
			{
				string path = OC.y(value, true);
				rootName = JqD.H(path, path.LastIndexOf('/') + 1);
			}
		}
		public void IA(string value)
		{
			value = value.ToUpper();
			if (value.Equals("RELATIONAL"))
			{
				mode = 2;
			}
			else if (value.Equals("FLATTENEDDOCUMENTS"))
			{
				mode = 1;
			}
			else
			{
				mode = 0;
			}
		}
		public void Iq(DPL<string, string> elements)
		{
			// A null or empty map stores null, which turns off the skip check in q.
			if (elements != null && elements.o() != 0)
			{
				skippedElements = elements;
			}
			else
			{
				skippedElements = null;
			}
		}
		public override void q(string uri, string name, string localName, bool empty)
		{
			if (this.u != null)
			{
				return;
			}
			try
			{
				// Skipping applies only in mode 2 inside a row: aqd is taken from name past its
				// first colon, or is name itself, and app.l() + "/" + aqd is looked up.
				if (skippedElements != null && mode == 2 && app.v())
				{
					if (name.IndexOf(':') > 0)
					{
						aqd = JqD.H(name, name.IndexOf(':') + 1);
					}
					else
					{
						aqd = name;
					}
					if (skippedElements.ContainsKey(app.l() + "/" + aqd))
					{
						skipDepth++;
					}
				}
				// While skipDepth is positive every start tag is dropped, nested ones included; a
				// nested listed element adds another level.
				if (skipDepth > 0)
				{
					return;
				}
				base.q(uri, name, localName, empty);
			}
			catch (Exception ex)
			{
				this.u = ex;
			}
		}
		public override void A(string uri, string name, string localName, bool empty)
		{
			if (this.u != null)
			{
				return;
			}
			try
			{
				// End tags inside a skipped region never reach the base; the depth drops when a
				// listed element closes, and apr and apq are reset each time.
				if (skipDepth > 0)
				{
					if (name.IndexOf(':') > 0)
					{
						aqd = JqD.H(name, name.IndexOf(':') + 1);
					}
					else
					{
						aqd = name;
					}
					if (skippedElements.ContainsKey(app.l() + "/" + aqd))
					{
						skipDepth--;
					}
					apr = false;
					apq.Q(0);
					return;
				}
				base.A(uri, name, localName, empty);
			}
			catch (Exception ex)
			{
				this.u = ex;
			}
		}
		protected internal override void DP(bool force)
		{
			// Without force, flushing waits until aqs.Q() is null, aqs.U() holds and aqs.d() has
			// at least aqq entries; gA forces it.
			if (!force && (aqs.Q() != null || !aqs.U() || aqs.d().TA() < aqq))
			{
				return;
			}
			this.T = 0;
			// In mode 2 with ids on, a node for which aqs.U() is false and whose path passes the
			// LA.Gh check is emitted itself; otherwise, when aqs.U() holds, each child is emitted.
			if (mode == 2 && generateIds && !aqs.U() && !LA.Gh(aqs.t()))
			{
				this.DC(aqs);
			}
			else if (aqs.U())
			{
				JAM<OP> children = aqs.d();
				for (int index = 0; index < children.TA(); index++)
				{
					this.DC(children.Pk(index));
				}
			}
			aqs.G();
		}
		protected internal override void DC(OP node)
		{
			if (nameMode == 1)
			{
				// m caches the text before the last slash of the first node's path; dux is the
				// rest after m, for example "b/c" for m "/a" and node "/a/b/c", rewritten by LA.ot
				// with separator and ended with separator.
				if (m == null)
				{
					int slash = node.t().LastIndexOf('/');
					if (slash > 0)
					{
						m = node.t().Substring(0, slash);
					}
					else
					{
						m = "";
					}
				}
				dux = node.t().Substring(m.Length + 1);
				if (r)
				{
					if (dux.Equals(OC.k))
					{
						dux = JqD.H(m, m.LastIndexOf('/') + 1);
					}
					else if (dux.EndsWith("/" + OC.k))
					{
						dux = JqD.Q(dux, 0, dux.Length - 2);
					}
				}
				// An empty table prefix falls back to "xml".
				if (dux.Length == 0)
				{
					dux = "xml";
				}
				dux = LA.ot(dux, "/", separator) + separator;
			}
			if (generateIds)
			{
				if (mode == 2)
				{
					// Mode 2 maps node path + "/" + rootName + idColumnName and node path + "/" +
					// idColumnName to columns with a null value, recording each name once.
					if (!LA.Gh(rootName))
					{
						string rootColumn = rootName + idColumnName;
						app.b(node.t() + "/" + rootColumn, rootColumn, null);
						if (!rootIdColumns.Contains(rootColumn))
						{
							rootIdColumns.Add(rootColumn);
						}
					}
					app.b(node.t() + "/" + idColumnName, idColumnName, null);
					if (!idColumns.Contains(idColumnName))
					{
						idColumns.Add(idColumnName);
					}
				}
				else if (mode == 1)
				{
					string column;
					// Mode 1 names the id column after its table: dux + idColumnName with
					// parent-table naming, else the parent name, separator and idColumnName, such
					// as item:_id.
					if (nameMode == 1)
					{
						column = dux + idColumnName;
					}
					else
					{
						column = this.GetParentName(node.t()) + separator + idColumnName;
					}
					app.b(node.t() + "/" + idColumnName, column, null);
					if (!idColumns.Contains(column))
					{
						idColumns.Add(column);
					}
				}
			}
			base.DC(node);
			// m is kept for following nodes only while node.Q().Q() is non-null; otherwise it is
			// cleared so the next node recomputes it.
			if (!(node.Q() != null && node.Q().Q() != null))
			{
				m = null;
			}
			dux = "";
		}
		protected internal override void W(string path, Ok column, DPL<string, int> indexes, DPL<string, int> counts, DPL<string, JqO> types, int level)
		{
			if (mode == 2)
			{
				// In mode 2 a column whose index equals OP.K and whose name is in api is not
				// passed on; a column missing from indexes counts as -1.
				int index = indexes.ContainsKey(column.R()) ? indexes.S(column.R()) : -1;
				if (index == OP.K && api.Contains(column.R()))
				{
					return;
				}
			}
			base.W(path, column, indexes, counts, types, level);
		}
		protected internal override void gX(string path, string value)
		{
			// With parent-table naming, values go through app.a with the dux prefix instead of the
			// base naming.
			if (nameMode == 1)
			{
				app.a(path, dux, null, value);
			}
			else
			{
				base.gX(path, value);
			}
		}
		private string GetParentName(string path)
		{
			// Takes the segment JqD.H gives from just past the last slash, stepping up one level
			// when r is set and that segment equals OC.k; an empty segment becomes "xml".
			int slash = path.LastIndexOf('/');
			string name = JqD.H(path, slash + 1);
			if (r && name.Equals(OC.k))
			{
				path = JqD.Q(path, 0, slash);
				slash = path.LastIndexOf('/');
				name = JqD.H(path, slash + 1);
			}
			if (LA.Gh(name))
			{
				return "xml";
			}
			return name;
		}
	}
}
