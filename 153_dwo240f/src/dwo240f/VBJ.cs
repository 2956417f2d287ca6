/*
 * Extends OI to add generated id columns to rows. G picks the mode: RELATIONAL gives 2,
 * FLATTENEDDOCUMENTS 1, anything else 0. In mode 2 counters[0] counts elements at rootPath and
 * counters[1] counts rows; in mode 1 each row path gets its own counter slot through
 * counterIndexes. K and x pass counter state in and out as a WV. Any exception in DO, q or A is
 * stored in u, and every later callback then returns at once.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class VBJ : OI
	{
		private bool generateIds = true;
		private string idColumnName = "_id";
		private string rootPath = "";
		private string rootName = null;
		private int mode = 0;
		private string separator = ":";
		/// <summary>
		/// Slot 0 holds the document-level count; in mode 1 further slots are assigned per row
		/// path, and GrowCounters doubles both arrays.
		/// </summary>
		private int[] counters = new int[12];
		private string[] counterNames = new string[12];
		private DPL<string, int> counterIndexes = new DPL<string, int>();
		public VBJ(RSBContext context) : base(context)
		{
		}
		public override void Du(gEA<string> columns)
		{
			base.Du(columns);
		}
		public void c(bool value)
		{
			generateIds = value;
		}
		public void l(string value)
		{
			if (!LA.Gh(value))
			{
				idColumnName = value;
			}
		}
		public void b(string value)
		{
			if (!LA.Gh(value))
			{
				rootPath = OC.y(value, true);
				// rootName is computed by JqD.H from rootPath, starting just past its last slash.
				rootName = JqD.H(rootPath, rootPath.LastIndexOf('/') + 1);
			}
		}
		public void G(string value)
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
		public void R(string value)
		{
			separator = value;
		}
		/// <summary>
		/// Returns null when ids are off or the mode is 0; mode 2 hands over only the counters,
		/// mode 1 the names and index map as well.
		/// </summary>
		public WV K()
		{
			WV state = null;
			if (generateIds)
			{
				if (mode == 2)
				{
					state = new WV(counters, null, null);
				}
				else if (mode == 1)
				{
					state = new WV(counters, counterNames, counterIndexes);
				}
			}
			return state;
		}
		/// <summary>
		/// Takes the counter state from a WV made by K; in mode 1 the names and index map are
		/// replaced too.
		/// </summary>
		public void x(WV state)
		{
			if (!generateIds)
			{
				return;
			}
			if (mode == 2)
			{
				counters = state.D;
			}
			else if (mode == 1)
			{
				counters = state.D;
				counterNames = state.A;
				counterIndexes = state.K;
			}
		}
		public override void DO(string text)
		{
			// Once u holds an error the text is dropped, keeping the first failure for the caller.
			if (this.u != null)
			{
				return;
			}
			try
			{
				base.DO(text);
			}
			catch (Exception ex)
			{
				this.u = ex;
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
				base.q(uri, name, localName, empty);
				if (!app.v())
				{
					// Outside a row, mode 2 only counts each element whose path equals rootPath;
					// that count becomes the root id value.
					if (mode == 2 && this.h.ToString().Equals(rootPath))
					{
						counters[0]++;
					}
					return;
				}
				if (!generateIds)
				{
					return;
				}
				string key;
				// On the first row, while counters[0] is not yet positive and g holds, numbering
				// starts at 1 and the document id column is written under "/" + idColumnName,
				// named from aph if mapped, else "xml" + separator + idColumnName, for example
				// xml:_id.
				if (this.g && counters[0] <= 0)
				{
					if (mode == 1)
					{
						if (!counterIndexes.ContainsKey(app.l()))
						{
							counterIndexes.e(app.l(), 0);
							counterNames[0] = "xml" + separator + idColumnName;
						}
						counters[0] = 1;
					}
					else
					{
						counters[0] = 1;
					}
					key = "/" + idColumnName;
					if (aph.ContainsKey(key))
					{
						app.b(key, (string)aph.S(key), "1");
					}
					else
					{
						app.b(key, "xml" + separator + idColumnName, "1");
					}
				}
				else if (mode == 2)
				{
					// Acts only when aqf.i() equals the length of app.l(): the root id column
					// (rootName + idColumnName, for example b_id) gets the current root count and
					// idColumnName gets the next row number.
					if (app.v() && aqf.i() == app.l().Length)
					{
						string parentPath = aqf.ToString();
						if (!LA.Gh(rootName))
						{
							string rootKey = parentPath + "/" + rootName + idColumnName;
							if (aph.ContainsKey(rootKey))
							{
								app.b(rootKey, (string)aph.S(rootKey), LA.Gj(counters[0]));
							}
							else
							{
								app.b(rootKey, rootName + idColumnName, LA.Gj(counters[0]));
							}
						}
						counters[1]++;
						key = parentPath + "/" + idColumnName;
						if (aph.ContainsKey(key))
						{
							app.b(key, (string)aph.S(key), LA.Gj(counters[1]));
						}
						else
						{
							app.b(key, idColumnName, LA.Gj(counters[1]));
						}
					}
				}
				else if (mode == 1 && aqf.i() == app.l().Length)
				{
					int index;
					// A new row path gets slot counterIndexes.o(), read before the path is added,
					// and a column name from its last segment, for example /a/item with ":" and
					// "_id" gives item:_id; each path then numbers its own rows from 1.
					if (!counterIndexes.ContainsKey(app.l()))
					{
						index = counterIndexes.o();
						counterIndexes.e(app.l(), index);
						if (index >= counters.Length)
						{
							GrowCounters();
						}
						counters[index] = 0;
						counterNames[index] = app.l().Substring(app.l().LastIndexOf('/') + 1) + separator + idColumnName;
					}
					else
					{
						index = counterIndexes.S(app.l());
					}
					counters[index]++;
					key = aqf.ToString() + "/" + idColumnName;
					if (aph.ContainsKey(key))
					{
						app.b(key, (string)aph.S(key), LA.Gj(counters[index]));
					}
					else
					{
						app.b(key, counterNames[index], LA.Gj(counters[index]));
					}
				}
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
				base.A(uri, name, localName, empty);
			}
			catch (Exception ex)
			{
				this.u = ex;
			}
		}
		/// <summary>
		/// Called just after the new path is added, so copying the slots below counterIndexes.o() -
		/// 1 keeps every existing counter while the new slot starts empty.
		/// </summary>
		private void GrowCounters()
		{
			int size = counters.Length * 2;
			int[] newCounters = new int[size];
			string[] newNames = new string[size];
			for (int index = 0; index < counterIndexes.o() - 1; index++)
			{
				newCounters[index] = counters[index];
				newNames[index] = counterNames[index];
			}
			counters = newCounters;
			counterNames = newNames;
		}
		/// <summary>
		/// Returns the current row's value for a column, or the first element when that value is
		/// itself a JAL; null when the column is unknown, the row is empty or the index is out of
		/// range.
		/// </summary>
		public string o(string column)
		{
			if (app.w().ContainsKey(column))
			{
				JAL values = app.m();
				if (values.m() > 0)
				{
					int index = (int)app.w().S(column);
					if (index < values.m())
					{
						if (values.m(index) is JAL)
						{
							return (string)((JAL)values.m(index)).m(0);
						}
						return (string)values.m(index);
					}
				}
			}
			return null;
		}
	}
}
