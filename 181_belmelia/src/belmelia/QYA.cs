using System;
namespace belmelia
{
	/// <summary>Updates an existing row in a OData collection.</summary>
	internal class QYA : QFz
	{
		protected internal string U = "";
		protected internal string H = "";
		protected internal string v = "";
		protected internal QON E = new QON();
		/// <summary>Gets any message text that should be returned by the update command.</summary>
		/// <returns>The message text. This may be empty.</returns>
		public string i()
		{
			string message = "";
			return message;
		}
		/// <summary>Performs the update command.</summary>
		/// <param name="context">The execution context.</param>
		public override void yv(QQU context)
		{
			F(context, vUl.Update);
			base.H = (dtm == null || ((vUQ)dtm).X() != null);
			if (!base.H)
			{
				try
				{
					((QFF)this).N.gx("httpmethod", this.lK());
					u(context, duo, new Qpp(), H, "", this.U, "update", dtm.PS());
				}
				catch (OW ex)
				{
					bool notFound = rH.sF(ex).Contains("Resource not found for the segment") || rH.sF(ex).Contains("The specified entity does not exist.") || rH.sF(ex).Contains("Resource could not be discovered.") || rH.sF(ex).Contains("Id is malformed.");
					if (notFound)
					{
						throw new HQK(rH.sF(ex));
					}
					throw;
				}
			}
			else
			{
				L(context);
			}
		}
		internal vJd<string, vvU> duo = new vJd<string, vvU>();
		/// <summary>Gets the HTTP method being used to execute the command.</summary>
		/// <returns>The HTTP method.</returns>
		protected internal override string lK()
		{
			string method;
			bool empty = rH.Le(((QFF)this).N.BI(""));
			if (!empty)
			{
				this.v = ((QFF)this).N.BI("");
			}
			else
			{
				empty = rH.Le(dsu.aI("UpdateHTTPMethod"));
				if (!empty)
				{
					this.v = rH.pn(dsu.aI("UpdateHTTPMethod"));
				}
				else
				{
					empty = !base.H || !rH.Le(this.v);
					if (!empty)
					{
						this.v = this.e() >= 3.0 ? "PATCH" : "PUT";
					}
				}
			}
			method = this.v;
			return method;
		}
		/// <summary>Performs any additional setup for the update command.</summary>
		/// <param name="keys">The key values.</param>
		/// <param name="rows">The rows to update.</param>
		protected internal override void Sv(FS keys, QdM[] rows)
		{
			base.X(dsn, keys, dto, rows, dsq, E);
		}
		/// <summary>Records the key values of a row that requires updating.</summary>
		/// <param name="index">The ordinal position of the row.</param>
		/// <param name="name">The requested name of the column.</param>
		/// <param name="cell">The collection cell requiring an update.</param>
		/// <param name="row">Contains the cell value of each column included in the row.</param>
		/// <param name="rowData">The row data.</param>
		/// <param name="id">The row identifier, if already known.</param>
		protected internal override void S(int index, string name, QYG cell, FN row, FW rowData, string id)
		{
			QdM rowParameters = QFF.V(dsn, row, rowData);
			string rowId = L(base.U, dtq, this.e(), false, rowParameters, "");
			base.S(index, name, cell, row, rowData, rH.Do(id, rowId + r()));
			QOF keyValues = new QOF();
			if (dsq)
			{
				if (rowId != null)
				{
					keyValues.F("Id", rowId);
				}
			}
			else
			{
				QOJ keys = dto.b();
				while (keys.yf())
				{
					string key = (string)keys.yC();
					string column = dto.b(key);
					bool found = row.Uy(column.ToLower()) > -1;
					if (found)
					{
						string value = row.UK(row.Uy(column.ToLower()));
						if (value != null)
						{
							keyValues.F(column, value);
						}
					}
				}
			}
			E.Add(keyValues);
		}
	}
}
