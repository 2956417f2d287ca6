/*
 * Prepares and runs a GetAdWordsReportData request. ii reads the _query and _connection entries
 * from the language service and requires a reportType. It builds the selectColumns and selectTypes
 * lists, then copies the filter and an optional date range into n. Finally it runs Gqy through
 * r.ae, with this object receiving each row. selectedColumns and fields are loaded lazily by
 * whichever of UseDefaultFields and SetSelectColumns runs first, then shared. iO counts the rows
 * passed on so that a LIMIT can cut output short.
 */
using System;
using System.Text; //StringBuilder


using MelmeTro;


namespace dzo150j
{
	// Adapter side class for GetAdWordsReportData.
	class Gqa : GqV, BW, ES
	{
		private GKX queryInfo;
		private GKX connectionInfo;
		private GKX[] fields;
		private string[] selectedColumns;
		/// <summary>
		/// rowCount counts rows passed on by iO and is never reset. A rowLimit of zero or below
		/// means no limit.
		/// </summary>
		private int rowCount = 0;
		private int rowLimit = 0;

		public string qq()
		{
			GjX info = new GjX();
			info.dH("<rsb:info                     desc='Perform a Google AdWords operation for the AdWords API.'>");
			info.dH("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dH("<output name='id'             desc='Id of the returned entity.' />");
			info.dH("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dH("</rsb:info>");
			return info.ToString();
		}
			
		public void ii(Gpa rsf)
		{
			s(rsf);

			var langService = (GRi)r.Og("language.service");
			queryInfo = langService.KH("_query");
			connectionInfo = langService.KH("_connection");

			n.qO("query:table", queryInfo.Ov("table"));
			n.qO("connectionobject", connectionInfo.Ov("connectionobject"));
			
			bool isNull = GXS.ue(r.Kx("reportType"));
			if (isNull)
			{
				throw Gqt.B("GetAdWordsReportData", "Report Type not specified.");
			}
			n.qO("reportType", r.Kx("reportType"));

			rowLimit = GXS.V(queryInfo.Ov("limit"), 0);

			SetSelectColumns();

			n.qO("filter", queryInfo.Ov("AdWordsFilter"));
			
			string startDate = queryInfo.Ov("AdWordsStartDate");
			string endDate = queryInfo.Ov("AdWordsEndDate");
			
			// With both dates set, each is reformatted as yyyyMMdd and placed in a dateRange
			// element as min and max. With exactly one set, it throws. With neither set, no
			// dateRange is written.
			isNull = GXS.ue(startDate) || GXS.ue(endDate);
			if (!isNull)
			{
				try
				{
					startDate = GXS.GI(startDate, "yyyyMMdd");
				}
				catch (Exception ex)
				{
					throw Gqt.B("GetAdWordsReportData", "The StartDate {0} could not be parsed.", startDate);
				}

				try
				{
					endDate = GXS.GI(endDate, "yyyyMMdd");
				}
				catch (Exception ex)
				{
					throw Gqt.B("GetAdWordsReportData", "The EndDate {0} could not be parsed.", endDate);
				}

				n.qO("dateRange", "<dateRange><min>" + startDate + "</min><max>" + endDate + "</max></dateRange>");
			}
			else
			{
				isNull = (GXS.ue(startDate) && !GXS.ue(endDate)) || (!GXS.ue(startDate) && GXS.ue(endDate));
				if (isNull)
				{
					throw Gqt.B("GetAdWordsReportData", "Both StartDate and EndDate must be set to use a date range.");
				}
			}

			r.ae(new Gqy(), n, this);
		}

		/// <summary>
		/// Returns false when the usedefaultfields connection setting is off (GXS.t defaults it to
		/// true). Otherwise it returns true when the selection starts with "*". Failing that, it
		/// returns true only when every field's name appears among the selected columns, compared
		/// in lower case.
		/// </summary>
		private bool UseDefaultFields(bool useDisplayNames)
		{
			if (!GXS.t(connectionInfo.Ov("usedefaultfields"), true))
			{
				return false;
			}

			bool useFields = true;

			if (selectedColumns == null)
			{
				selectedColumns = GXS.E(queryInfo.Ov("selectcolumns"), true, ",");
			}

			if (!((selectedColumns.Length > 0) && (selectedColumns[0].Equals("*"))))
			{
				if (fields == null)
				{
					fields = r.pf(new BD(), n);
				}

				foreach (GKX field in fields)
				{
					bool found = false;

					string columnName = (useDisplayNames ? field.Ov("other:displayname") : field.Ov("ColumnName"));

					foreach (var col in selectedColumns)
					{
						if (col.ToLower().Equals(columnName.ToLower()))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						useFields = false;
						break;
					}
				}
			}

			return useFields;
		}

		/// <summary>
		/// Uses one of three paths. useAll adds only default fields; a leading "*" adds every
		/// field; otherwise each selected name must match a field or it throws. Types are
		/// lower-cased, and the two lists stay in the same order.
		/// </summary>
		private void SetSelectColumns()
		{
			GjX selectColumns = new GjX();
			GjX selectTypes = new GjX();
			bool usedisplaynames = GXS.t(connectionInfo.Ov("usedisplaynames"), false);

			bool useAll = UseDefaultFields(usedisplaynames);
			
			if (selectedColumns == null)
			{
				selectedColumns = GXS.E(queryInfo.Ov("selectcolumns"), true, ",");
			}

			if (fields == null)
			{
				fields = r.pf(new BD(), n);
			}

			if (useAll)
			{
				AddColumns(true, selectColumns, selectTypes);
			}
			else if ((selectedColumns.Length > 0) && (selectedColumns[0].Equals("*")))
			{
				AddColumns(false, selectColumns, selectTypes);
			}
			else
			{
				foreach (var col in selectedColumns)
				{
					bool found = false;

					foreach (var field in fields)
					{
						string columnName = (usedisplaynames ? field.Ov("other:displayname") : field.Ov("ColumnName"));

						// Names are compared in lower case, by display name when usedisplaynames
						// is on. The written name is always ColumnName.
						if (columnName.ToLower().Equals(col.ToLower()))
						{
							found = true;
							
							string type = field.Ov("other:internaltype");
							string values = field.Ov("values");
							
							// A field with no internal type gets "unspecified". A field with a
							// values list gets "enum" instead of its internal type.
							if (GXS.ue(type))
							{
								type = "unspecified";
							}
							else if (!GXS.ue(values))
							{
								type = "enum";
							}

							if (selectColumns.l() > 0) { selectColumns.dH(","); }
							selectColumns.dH(field.Ov("ColumnName"));
							if (selectTypes.l() > 0) { selectTypes.dH(","); }
							selectTypes.dH(type.ToLower());

							break;
						}
					}

					if (!found)
					{
						throw Gqt.B("GetAdWordsReportData", "Unrecognized column {0}.", col);
					}
				}
			}

			// Also reached when useAll is true but no field is marked as a default field.
			if (selectColumns.l() == 0)
			{
				throw Gqt.B("GetAdWordsReportData", "No columns selected.");
			}

			n.qO("selectColumns", selectColumns.ToString());
			n.qO("selectTypes", selectTypes.ToString());
		}

		private void AddColumns(bool incDefault, GjX selectColumns, GjX selectTypes)
		{
			foreach (var field in fields)
			{
				if ((!incDefault) || (incDefault && GXS.t(field.Ov("other:defaultfield"), false)))
				{
					string columnName = field.Ov("ColumnName");
					string type = field.Ov("other:internaltype");
					string values = field.Ov("values");
					
					if (GXS.ue(type))
					{
						type = "unspecified";
					}
					else if (!GXS.ue(values))
					{
						type = "enum";
					}

					if (selectColumns.l() > 0) { selectColumns.dH(","); }
					selectColumns.dH(columnName);
					if (selectTypes.l() > 0) { selectTypes.dH(","); }
					selectTypes.dH(type.ToLower());
				}
			}
		}

		public void iO(GKX outgoingRow)
		{
			// With rowLimit 2, the first two rows reach KM and all later rows are dropped.
			if ((rowLimit <= 0) || ((rowLimit > 0) && (rowCount < rowLimit)))
			{
				rowCount++;
				r.KM();
			}
		}
	}
}
