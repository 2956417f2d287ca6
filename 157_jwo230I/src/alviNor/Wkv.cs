/*
 * Applies an insert, update or delete to one entry of a repeated array. It reads the whole current
 * document, edits it in memory and sends it back with the method named by "other:updateMethod". s
 * fetches the document, finds the array at "other:repeatPath" and lets a Prepare helper edit it;
 * for inserts, the new entry's id is read back from the response. The Prepare helpers rely on the
 * fields that s sets first.
 */
using System;

namespace alviNor
{
    class Wkv : Wku, FY
    {
		//~ Instance fields ------------------------------------------------------

		private WkH document;

		private Wkk builder;

		private Fs repeatNode;

		private string repeatPath;

		//~ Methods --------------------------------------------------------------

		public void s(WWY item, RLB command, xWP table, iF columns)
		{
			XW(item);
			E = table;
			r = columns;
			builder = new Wkk(base.i, dne, command, table, columns);
			builder.w(o.JJ("PreferredDateFormats"));
			builder.V();
			this.j = builder.n();
			this.A = builder.u();
			string updateMethod = table.KO("other:updateMethod");
			// Inserts pass failOnNotFound as true, so a missing document throws. Other commands
			// get null from T, which has already reported zero rows, and all the remaining work is
			// skipped.
			Wkj current = T(builder.qg(), command is RkC);
			if (current != null)
			{
				document = current.o();
				repeatPath = table.KO("other:repeatPath");
				RCR<object> path = WkH.T(repeatPath);

				if (updateMethod.Equals("PATCH"))
				{
					document.k(path);
				}

				repeatNode = document.f(document.k(), path);
				if (repeatNode.a() != Fe<Fs>.c)
				{
					repeatNode.V(Fe<Fs>.c);
				}

				Wkj response = null;
				bool changed = false;
				if (command is RkC)
				{
					PrepareInsert();
					changed = true;
					response = new Wkj();
				}
				else if (command is xYW)
				{
					changed = this.PrepareUpdate();
				}
				else if (command is RkY)
				{
					changed = this.PrepareDelete(updateMethod);
				}

				// An update or delete whose Id is not in the array sends nothing and reports zero
				// rows.
				if (!changed)
				{
					item.tN("@affectedrows", "0");
					item.XU();
				}
				else
				{
					WL request = a(builder.C());
					request.kI("application/json");
					ARB call = new ARB(request, response);
					call.B(document.ToString());
					try
					{
						call.L(updateMethod);
					}
					catch (Mu ex)
					{
						this.L(call, ex);
						item.tN("@affectedrows", "0");
						item.XU();
						return;
					}
					if (response != null)
					{
						WkH created = response.o();
						Fs items = created.C(created.k(), path);
						if (items == null)
						{
							item.tN("@affectedrows", "0");
							item.XU();
							return;
						}
						// The created entry is taken to be the last element of the returned array.
						// Its "id" value is stored on the item as "id".
						int last = items.Y().Q() - 1;
						Fs newItem = items.R(last);
						Fs id = created.u(newItem, "id");
						item.tN("Id".ToLower(), id.k());
					}
					base.L();
				}
			}
		}

		private void PrepareInsert()
		{
			// Read-only fields are stripped before the new node is added, so only existing entries
			// are scanned. builder.f then fills the new node.
			RemoveReadOnlyFields();
			Fs node = document.n(null, repeatNode);
			builder.f(document, node);
		}

		private bool PrepareUpdate()
		{
			string id = builder.P("Id");
			Fs node = document.I(repeatNode, id);

			bool result;
			bool missing = node == null;
			if (missing)
			{
				result = false;
			}
			else
			{
				RemoveReadOnlyFields();
				builder.f(document, node);
				result = true;
			}

			return result;
		}

		private bool PrepareDelete(string updateMethod)
		{
			string id = builder.P("Id");
			Fs node = document.I(repeatNode, id);

			bool result;
			bool missing = node == null;
			if (missing)
			{
				result = false;
			}
			else
			{
				document.Q(node, null);
				RemoveReadOnlyFields();
				result = true;
			}

			return result;
		}

		/// <summary>
		/// A column is kept when sR.TV holds for idkind and internalname but not for xpath. If its
		/// operations contain neither INSERT nor UPDATE, the path from WeA.k(xpath,
		/// repeatPath.Length) is looked up in every entry and any match is handed to document.Q.
		/// </summary>
		private void RemoveReadOnlyFields()
		{
			RCR<RCR<object>> paths = new RCR<RCR<object>>();
			for (int index = 0; index < r.P(); index++)
			{
				xxY column = r.x(index);

				bool flag = sR.TV(column.KO("other:idkind"));
				if (!flag)
				{
					continue;
				}

				flag = sR.TV(column.KO("other:internalname"));
				if (!flag)
				{
					continue;
				}
				string xpath = column.KO("other:xpath");
				flag = !sR.TV(xpath);
				if (!flag)
				{
					continue;
				}
				string operations = column.KO("other:operations");
				bool readOnly = !operations.Contains("INSERT") && !operations.Contains("UPDATE");
				if (readOnly)
				{
					RCR<object> path = WkH.T(WeA.k(xpath, repeatPath.Length));
					paths.Add(path);
				}
			}

			WMv<Fs> entries = repeatNode.Y();
			foreach (Fs entry in entries)
			{
				WMi<RCR<object>> iterator = paths.T();
				try
				{
					while (iterator.MoveNext())
					{
						RCR<object> path = iterator.get_Current();
						Fs field = document.C(entry, path);
						if (field != null)
						{
							document.Q(field, entry);
						}
					}
				}
				finally
				{
					if (iterator != null)
					{
						((IDisposable)iterator).Dispose();
					}
				}
			}
		}

		public void vX(WWY item)
		{
			base.k();
		}
    }
}
