/*
 * Insert handler. It runs U, requires a table name on the query source and first tries the bulk
 * path with q("spsInsert"). Without a temporary table it builds a single item: id comes from the
 * context and list is the internal table name. For each list column, the value comes from the
 * first Jnd assignment whose name matches through pO.QN and whose ra() is not null. Columns for
 * which qm() is false and that have a value add name#, value# and format# entries, and V is then
 * sent through ae with SfY.
 */
using System;
using System.Globalization;

namespace rxo220u
{
	internal class SQW : SQJ, fV, uh
	{
		public void HQ(cef context)
		{
			this.U(context);
			string operation = "spsInsert";
			string itemId = context.kc("id");
			string listName = this.o.O().og().G();
			if (listName == null)
			{
				throw SGd.R("Insert", "The list in which the item is to be inserted must be specified.", new object[0]);
			}
			bool handled = this.q(operation, this);
			if (!handled)
			{
				string internalName = null;
				try
				{
					JQn lists = new JQn(this.a.sg(null, null, null));
					if (lists.T(listName))
					{
						internalName = lists.Wg(listName, "internaltablename");
					}
				}
				catch (System.Exception ex)
				{
					throw SGd.R("SharePoint Exception", ckk.i(ex), new object[0]);
				}
				this.V.NI("id", itemId);
				this.V.NI("list", internalName);
				try
				{
					this.V.MN("name");
					this.V.MN("value");
					this.V.MN("format");
					JOl[] columns = IV.A(this.a, listName);
					Jhp<JhX> assignments = this.o.O().oX();
					for (int index = 0; index < columns.Length; index++)
					{
						JOl column = columns[index];
						string columnName = column.T();
						string value = null;
						using (Jhl<JhX> enumerator = assignments.m())
						{
							while (enumerator.MoveNext())
							{
								JhX assignment = enumerator.Current;
								if (assignment is Jnd && pO.QN(columnName, assignment.G()) && assignment.ra() != null)
								{
									// When re() is true, the column is sent with an empty value
									// instead of the literal's text.
									if (assignment.re())
									{
										value = "";
									}
									else
									{
										// The literal is formatted with the invariant culture, so
										// the text sent does not depend on the machine's locale.
										value = assignment.ra().rH().n("", CultureInfo.InvariantCulture);
									}
									break;
								}
							}
						}
						// Columns with no matching assignment keep a null value and are skipped,
						// so only assigned columns are inserted.
						if (!column.qm() && value != null)
						{
							this.V.NI("name#", column.eu("internalcolumnname"));
							this.V.NI("value#", value);
							this.V.NI("format#", column.C() + "");
						}
					}
				}
				catch (System.Exception ex)
				{
					throw SGd.R("SharePoint Exception", ckk.i(ex), new object[0]);
				}
				((ceO)this.x).ae(new SfY(), this.V);
			}
			else
			{
				IV.q(null, this.a.IX(), this.results);
			}
		}

		public string yg()
		{
			string result = "";
			return result;
		}

		public void yJ(cOA p)
		{
			this.results.Add(p);
		}

		private cud<cOA> results = new cud<cOA>();
	}
}
