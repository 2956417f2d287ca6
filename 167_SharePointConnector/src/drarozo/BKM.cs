/*
 * Splits a SOAP-schema Select request into one request per value of an IN list on a configured
 * slice column. Wj fills the table-to-column map, SliceRequest finds the IN comparison with
 * FindInCondition, and BKp rewrites a statement per value into an equality. A null result means no
 * split applies.
 */
using System;
using System.Data;
using rs0913;
using Utilities;
using CoreLibrary.Data.BE;
using CoreLibrary.AA.BE;

namespace drarozo {
	class BKM : GxM
	{
		public AGT[] Wj(Kw connection, AGT request)
		{
			// Connections whose Schema setting fails this check against "SOAP" are never sliced.
			if(lT.DW(connection.WX("Schema"), "SOAP"))
			{
				InitSliceColumns();
				return SliceRequest(request);
			}
			return null;
		}
        /// <summary>
        /// Keys are lower-case table names, matching the ToLower lookup in SliceRequest.
        /// </summary>
        private void InitSliceColumns()
        {
            P.x("attachments", new string[]{"itemid"});
            P.x("versions", new string[]{"file"});
        }
		private AGT[] SliceRequest(AGT request)
		{
			if(request != null && request.c() != null && request.c().T() == Guu.Select)
			{
				GKu query = request.c().A();
				string tableName = query.e().ToLower();
				GIK condition = query.aO();
				Gpf<AGT> slices = new Gpf<AGT>();
				if(P.ContainsKey(tableName) && condition != null)
				{
					string[] sliceColumns = P.T(tableName);
					foreach(string columnName in sliceColumns)
					{
						GIw inCondition = FindInCondition(condition, columnName);
						if(inCondition != null)
						{
							GIM column = (GIM)inCondition.x();
							GIv[] values = ((GEh)inCondition.N()).T();
							// Example: itemid IN (1, 2, 3) on attachments gives three requests,
							// with the conditions itemid = 1, itemid = 2 and itemid = 3.
							for(int index = 0; index < values.Length; index++)
							{
								GKr statement = request.c().oI();
								BKp slicer = new BKp(column, values[index]);
								try
								{
									slicer.WG(statement);
								}
								catch(Exception ex)
								{
									throw new Jy("QuerySlicer", lT.XH(ex), ex);
								}
								slices.Add(new AGT(statement, request.A(), request.x(), request.g()));
							}
						}
					}
					// If the table qualifies but no IN condition is found, this returns null, so
					// the request runs unsplit.
					AGT[] result = slices.o(typeof(AGT));
					return result.Length > 0 ? result : null;
				}
			}
			return null;
		}
		/// <summary>
		/// Searches depth-first, J before x, and returns the first IN comparison that has a GEv
		/// column on its x side and a GEh list on its N side. Only GIu nodes are descended, so a
		/// match under any other node type is not found.
		/// </summary>
		private GIw FindInCondition(GIK condition, string columnName)
		{
			if(condition is GIw)
			{
				GIw comparison = (GIw)condition;
				if(comparison.x() is GEv && comparison.Q() == GqG.In && comparison.N() is GEh)
				{
					GEv column = (GEv)comparison.x();
					if(lT.DW(column.T(), columnName))
					{
						return comparison;
					}
				}
			}
			else if(condition is GIu)
			{
				GIu logical = (GIu)condition;
				if(logical.J() is GIK)
				{
					GIw comparison = FindInCondition((GIK)logical.J(), columnName);
					if(comparison != null)
					{
						return comparison;
					}
				}
				if(logical.x() is GIK)
				{
					GIw comparison = FindInCondition((GIK)logical.x(), columnName);
					if(comparison != null)
					{
						return comparison;
					}
				}
			}
			return null;
		}
		protected internal Aps<string, string[]> P = new Aps<string, string[]>();
	}
}
