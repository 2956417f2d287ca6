/*
 * Reads the rows staged in a temporary table and sends them to SharePoint in batches as inserts,
 * updates or deletes. CX must run first: it builds the output item from the context's input,
 * applies the connection settings, copies user values from the query's conditions, and reads the
 * continue-on-error flag and batch size. Q(string, RSBCallback) then maps each row's columns
 * through the column table built by Ch. It packs their names, formats and values into indexed
 * attributes of one item, and sends that item once per full batch and once for any remainder. CZ
 * records the first error that an output reports, and j rethrows it depending on the
 * continue-on-error setting.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// This class supports the SharePoint bulk operations.
	/// </summary>
	internal class JIg
	{
		/// <summary>
		/// Pairs a column's internal name (s) with its field type (dhx); Ch stores one per list
		/// column.
		/// </summary>
		internal sealed class qc
		{
			public string s = null;

			public int dhx = -1;

			public qc(string columnName, int fieldType)
			{
				this.s = columnName;
				this.dhx = fieldType;
			}
		}

		protected internal JAL s = new JAL();

		protected internal RSBContext dhr = null;

		protected internal RSBItem dhs = null;

		protected internal fk dht = null;

		protected internal gZr dhu = null;

		protected internal DJu D = null;

		protected internal JIA dhv = null;

		protected internal int u = 0;

		/// <summary>
		/// Holds only the first error reported through CZ; later errors do not replace it.
		/// </summary>
		internal Exception M = null;

		protected internal string dhw = null;

		protected internal void CX(RSBContext pContext)
		{
			this.dhr = pContext;
			this.dhs = pContext.CreateItem();
			LA.bP(pContext.GetInputItem(), this.dhs, false);

			this.dht = (fk)pContext.GetObject("connection");
			this.dhu = (gZr)pContext.GetObject("query");
			this.D = (DJu)pContext.GetObject("parameters");
			this.dhv = new JIA();

			JIs.w(pContext, this.dhs, this.dht);

			//Maintain user data if requested
			S(this.dhu, this.dhs);

			this.dhs.SetAttr("preauthenticate", "true");

			this.dhw = LA.LU(this.dht.Wu("continueonerror"), "true");

			//Batch Size defaults to 4000 if not set or out of range (1 to 4999)
			this.u = LA.LQ(this.dht.Wu("batchsize"), 4000);
			if (this.u < 1 || this.u > 4999)
			{
				this.u = 4000;
			}
		}

		/// <summary>
		/// This method is used to execute bulk operations for the rows stored in the temporary table.
		/// </summary>
		protected internal bool Q(string pOperationType, RSBCallback pCallback)
		{
			bool result = false;
			gZf pContainer = null;
			string opType = "";

			// The operation type decides which callback type supplies the continue-on-error value
			// and which part of the query names the temporary table. The callback must be of the
			// matching type, or the cast throws. Any other type leaves pContainer null, so nothing
			// is sent and false is returned.
			if (pOperationType.Equals("spsUpdate"))
			{
				opType = "update";
				dhs.SetAttr("continueonerror", ((JIO)pCallback).dhw);
				pContainer = dhu.oo().Bq();
			}
			else if (pOperationType.Equals("spsDelete"))
			{
				opType = "delete";
				dhs.SetAttr("continueonerror", ((JIV)pCallback).dhw);
				pContainer = dhu.F().Q();
			}
			else if (pOperationType.Equals("spsInsert"))
			{
				opType = "insert";
				dhs.SetAttr("continueonerror", ((JIW)pCallback).dhw);
				pContainer = dhu.d().G();
			}
			if (pContainer != null)
			{
				result = true;

				bool useDisplayNames = LA.LS(dht.Wu("UseDisplayNames"), false);

				string containerName = "";
				containerName = pContainer.uY();
				if (containerName.Equals(""))
				{
					throw new EM("Unable to determine the name of the temporary table used to perform the bulk operation!");
				}

				string listName = dhu.b().uY();
				DsJ tableID = dhu.b().uM();

				// Maps lowercased column names from the list's metadata to their internal name and
				// field type.
				JAC cols = this.Ch(tableID);

				IX sharePointIO = dht.Og();

				RSBItem[] colData;
				try
				{
					colData = sharePointIO.F(containerName);
				}
				catch (Exception e)
				{
					throw new RSBException("", JED.d(e));
				}
				try
				{
					// When gEB knows the list name, its "internaltablename" value replaces it.
					gEB ssl = new gEB(this.dht.DL(null, null, null));
					if (ssl.o(listName))
					{
						listName = ssl.JI(listName, "internaltablename");
					}
				}
				catch (Exception e)
				{
					throw VAB.y("SharePoint Exception", JED.d(e));
				}

				dhs.SetAttr("List", listName);
				JAM<string> colNames = new JAM<string>();

				//Create a separate RSBItem for columnData to avoid storing metadata within the output Item.
				RSBItem columnDataItem = dhr.CreateItem();
				LA.bP(dhs, columnDataItem, false);
				int colCount = 0;

				// Iterate over the column names stored in all of the rows.
				// Store columnName, columnFormat, and value in output Items to be sent in bulk to SharePoint.
				foreach (var row in colData)
				{
					string[] cNames = row.ListAttrs("*");
					foreach (var cName in cNames)
					{
						// Lookups use lowercased names, so row column names match regardless of
						// case.
						string colNameLc = cName.ToString().ToLower();

						JIg.qc col = (JIg.qc)cols.S(colNameLc);
						if (col == null)
						{
							throw new EM("The '" + colNameLc + "' column is not found in table.");
						}

						// If we haven't yet seen this column, add its name and format to the bulk RSBItem.
						if (!colNames.Contains(col.s.ToLower()))
						{
							columnDataItem.SetAttr("fieldname", col.s, colNames.TA());
							columnDataItem.SetAttr("format", "" + col.dhx, colNames.TA());
							colNames.Add(col.s.ToLower());
						}

						string colName = "attr_" + col.s.ToLower();

						// With UseDisplayNames the value is read by the lowercased row name,
						// otherwise by the internal name.
						string value = row.GetAttr(useDisplayNames ? colNameLc : col.s);
						// A value that is the very JPD.A reference is sent as an empty string.
						if (object.ReferenceEquals(JPD.A, value))
						{
							columnDataItem.SetAttr(colName, "", colCount);
						}
						else
						{
							columnDataItem.SetAttr(colName, value, colCount);
						}
					}
					// colCount is both the row count of the current batch and the index of this
					// row's value attributes. For example, with a batch size of 4000 and 9000
					// rows, batches of 4000 and 4000 are sent here and the last 1000 after the
					// loop.
					colCount++;
					if (colCount == this.u)
					{
						columnDataItem.SetAttr("itemcount", "" + colCount);

						Q(opType, columnDataItem, pCallback);

						colCount = 0;
						colNames = new JAM<string>();
						// Clearing and then recopying dhs keeps the connection attributes while
						// dropping the previous batch's columns and values.
						columnDataItem.ClearAttrs("*");
						LA.bP(dhs, columnDataItem, false);
					}
				}
				if (colCount > 0)
				{
					columnDataItem.SetAttr("itemcount", "" + colCount);
					Q(opType, columnDataItem, pCallback);
				}
				s.Clear();
			}
			return result;
		}

		/// <summary>
		/// Update and delete set itemid to "placeholder" before the call; an unrecognized operation
		/// sends nothing.
		/// </summary>
		private void Q(string operation, RSBItem itemToSend, RSBCallback pCallback)
		{
			if (operation.Equals("insert"))
			{
				dhr.Call(new VWO(), itemToSend, pCallback);
			}
			else if (operation.Equals("update"))
			{
				itemToSend.SetAttr("itemid", "placeholder");
				dhr.Call(new VAr(), itemToSend, pCallback);
			}
			else if (operation.Equals("delete"))
			{
				itemToSend.SetAttr("itemid", "placeholder");
				dhr.Call(new VWf(), itemToSend, pCallback);
			}
		}

		/// <summary>
		/// Any failure while reading the list's columns is rethrown as a SharePoint exception.
		/// </summary>
		protected internal JAC Ch(DsJ pParentTableId)
		{
			JAC cols = new JAC();
			string pListName = pParentTableId.e();
			string pSiteUrl = pParentTableId.S();
			string pSubsite = pParentTableId.l();
			try
			{
				DDW[] f = IO.t(this.dht, pSiteUrl, pSubsite, pListName);
				foreach (DDW column in f)
				{
					string colName = column.U();

					JIg.qc col = new JIg.qc(column.ML("internalcolumnname"), column.b());
					cols.j(colName.ToLower(), col);
				}
			}
			catch (Exception e)
			{
				throw VAB.y("SharePoint Exception", JED.d(e));
			}

			return cols;
		}

		/// <summary>
		/// Copies the user values found in the query's conditions into the output item.
		/// </summary>
		/// <param name="pQuery">The query.</param>
		/// <param name="pOutput">The output item.</param>
		public static void S(gZr pQuery, RSBItem pOutput)
		{
			if (pQuery != null)
			{
				gYX node = pQuery.b();
				if (node != null)
				{
					gXT expr = node.uB();
					a(expr, pOutput);
				}
			}
		}

		/// <summary>
		/// Walks the condition tree. A comparison whose operator is gYs.b, with a ghM on the left
		/// and a Dsk on the right, sets the value from Dsk as the ghM's attribute. A logical node
		/// whose operator is ghX.b recurses into both sides. Other nodes are ignored.
		/// </summary>
		private static void a(gXT expr, RSBItem pOutput)
		{
			if (expr is gXY)
			{
				gXY comparison = (gXY)expr;
				if (comparison.i() == gYs.b)
				{
					if (comparison.H() is ghM && comparison.b() is Dsk)
					{
						ghM pColumn = (ghM)comparison.H();
						Dsk pUser = (Dsk)comparison.b();
						string value = pUser.uP().e("");

						pOutput.SetAttr(pColumn.R(), value);
					}
				}
			}
			else if (expr is gXf)
			{
				gXf logical = (gXf)expr;
				if (logical.K() == ghX.b)
				{
					if (logical.a() is gXT)
					{
						a((gXT)logical.a(), pOutput);
					}
					if (logical.l() is gXT)
					{
						a((gXT)logical.l(), pOutput);
					}
				}
			}
		}

		protected internal void CZ(RSBItem pOutput)
		{
			string errormsg = pOutput.GetAttr("errortext");
			string code = pOutput.GetAttr("errorcode");
			if (!LA.Gh(errormsg))
			{
				// The code goes in brackets before the message, e.g. code 500 and text "Bad" give
				// "[500] Bad".
				M = M == null ? new Exception("[" + code + "] " + errormsg) : M;
			}
		}

		protected internal void j()
		{
			// Throws only when LA.LH rejects the continue-on-error value and CZ has recorded an
			// error.
			if (!LA.LH(this.dhw, true))
			{
				if (M != null)
				{
					throw M;
				}
			}
		}
	}
}
