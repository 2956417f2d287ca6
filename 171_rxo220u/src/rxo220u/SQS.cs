/*
 * Delete handler. It runs U and first tries the bulk path with q("spsDelete"); after a bulk run,
 * the results gathered through yJ are passed with the store to IV.q. Otherwise it resolves the
 * list's internal table name and takes the first column for which qY() is true. V must hold a
 * value for that column, and that value becomes itemid. A fileref from the context is added when
 * present, and V is sent through ae with an SfI request.
 */
using System;

namespace rxo220u
{
	internal class SQS : SQJ, fV, uh
	{
		public void HQ(cef context)
		{
			this.U(context);
			string operation = "spsDelete";
			string itemId = "";
			string listName = this.o.O().og().G();
			if (itemId != null && listName != null)
			{
				bool handled = this.q(operation, this);
				if (!handled)
				{
					string internalName = null;
					string baseTemplate = "";
					try
					{
						JQn lists = new JQn(this.a.sg(null, null, null));
						if (lists.T(listName))
						{
							internalName = lists.Wg(listName, "internaltablename");
							baseTemplate = pO.Qf(lists.Wg(listName, "basetemplate"), "");
						}
					}
					catch (System.Exception ex)
					{
						throw SGd.R("SharePoint Exception", ckk.i(ex), new object[0]);
					}
					try
					{
						JOl[] columns = IV.A(this.a, listName);
						for (int index = 0; index < columns.Length; index++)
						{
							JOl column = columns[index];
							string columnName = column.T();
							// Only the first column with qY() set is used; if V has no value for
							// it, the error names that column and the list.
							if (column.qY())
							{
								if (this.V.MH(columnName) == null)
								{
									throw SGd.R("SharePoint Exception", "Specify the {0} to delete data from {1}.", new object[]
									{
										columnName,
										listName
									});
								}
								itemId = this.V.MH(columnName);
								break;
							}
						}
					}
					catch (System.Exception ex)
					{
						throw SGd.R("SharePoint Exception", ckk.i(ex), new object[0]);
					}
					this.V.NI("itemid", itemId);
					if (!pO.YF(context.kc("fileref")))
					{
						this.V.NI("fileref", context.kc("fileref"));
					}
					this.V.NI("list", internalName);
					((ceO)this.x).ae(new SfI(), this.V);
				}
				else
				{
					IV.q(null, this.a.IX(), this.results);
				}
			}
			else
			{
				throw SGd.R("Delete", "The list must be specified.", new object[0]);
			}
		}

		public string yg()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Collects each result bag the request passes back, for IV.q after a bulk run.
		/// </summary>
		public void yJ(cOA p)
		{
			this.results.Add(p);
		}

		private cud<cOA> results = new cud<cOA>();
	}
}
