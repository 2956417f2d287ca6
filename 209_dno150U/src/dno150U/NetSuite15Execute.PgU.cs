/*
 * Handles a GetDeleted request for one table. ps looks up the table's metadata and requires
 * exactly one match, then fetches the deleted record types. From the optional start and end dates
 * in the cached query and from the record type, it builds a getDeletedFilter XML fragment. If the
 * type is supported, it passes a PrP to T and WriteDeletedRecords writes one row per collected
 * entry. Otherwise nothing is written, and a message is logged only when logging is configured.
 * currentInput carries the input from ps into WriteDeletedRecords, and pz fills i with the rows
 * each call yields.
 */
using System;
using EvdeFen.DotNet.ExcelCommand;
using EvdeFen.Seven;

namespace dno150U
{
	/// <summary>
	/// Provides functionality for the GetDeleted command.
	/// </summary>
	internal class PgU : Pgb, Um, TX
	{

		#region Member Variables

		/// <summary>
		/// Assigned at the start of ps so that WriteDeletedRecords can add columns and rows without
		/// a parameter.
		/// </summary>
		private PnY currentInput;

		/// <summary>
		/// Replaced in ps by v() before use. Comparisons against 2015.0 decide whether pageindex is
		/// set and whether a scriptId filter is added.
		/// </summary>
		private double apiVersion = 2013.1;

		#endregion

		#region Version

		/// <summary>
		/// Returns version information.
		/// </summary>
		/// <returns>Version information.</returns>
		public string @is()
		{
			// No info block is provided for this command; an empty string is returned.
			string result = "";
			return result;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="input">Input settings for the command</param>
		public void ps(PnY input)
		{
			currentInput = input;
			d(input);
			apiVersion = v();
			string tableName = input.GE("table");
			byu.@is("tablename", tableName);
			byu.@is("connectionobject", PgI.T(input));
			i.Clear();
			((PnK)input).bG(new sD(), byu, this);
			// Exactly one entry must be in i after the table lookup. None throws a not-found error
			// and more than one throws a multiple-tables error.
			bool flag = i.e() == 0;
			if (flag)
			{
				throw PrL.X("GetDeleted", "A table could not be found that matches {0}.", input.GE("tablename"));
			}
			flag = (i.e() > 1);
			if (flag)
			{
				throw PrL.X("GetDeleted", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", input.GE("tablename"));
			}
			byu.@is("type", "DeletedRecordType");
			// These deleted record types are matched by their value attribute against the record
			// type derived further down for standard tables.
			PbT[] deletedRecordTypes = input.iG(new PrA(), byu);
			PnZ tableInfo = (PnZ)i.W(0);
			bool isCustomTable = Pcg.L(tableInfo.f("iscustomtable"), false);
			// A custom table whose searchname is GetList is rejected before any filter is built.
			flag = (isCustomTable && tableInfo.f("searchname").Equals("GetList"));
			if (flag)
			{
				throw PrL.X("GetDeleted", "Unable to get deleted results for {0}.", input.GE("tablename"));
			}
			byu.@is("query:table", tableName);
			i.Clear();
			string nextPage = byt.GE("rows@next");
			// On 2015.0 or later, pageindex is always set: to 1 when Pcg.IY holds for nextPage,
			// otherwise to nextPage itself. Earlier versions set no pageindex.
			flag = (apiVersion >= 2015.0);
			if (flag)
			{
				flag = Pcg.IY(nextPage);
				if (flag)
				{
					byu.@is("pageindex", "1");
				}
				else
				{
					byu.@is("pageindex", nextPage);
				}
			}
			PbY cache = ((PnK)input).B();
			PnZ query = cache.v("_query");
			// The date bounds come from the _query entry of the object that input.B returns.
			string startDate = query.f("NetsuiteGetDeletedStart");
			string endDate = query.f("NetsuiteGetDeletedEnd");
			PHU filter = new PHU();
			filter.ac("      <getDeletedFilter>\r\n");
			bool isSupported = false;
			// Dates choose the deletedDate element. Start and end give within with searchValue and
			// searchValue2. Start alone gives onOrAfter. End alone gives onOrBefore with the end
			// as the only searchValue. Neither adds no date element. Each date passes through
			// Pcg.IS before insertion.
			flag = (!Pcg.IY(startDate));
			if (flag)
			{
				string dateOperator = "onOrAfter";
				flag = (!Pcg.IY(endDate));
				if (flag)
				{
					dateOperator = "within";
				}
				filter.ac(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", dateOperator, byv.Gz("version")));
				filter.ac(string.Format("          <searchValue>{0}</searchValue>\r\n", Pcg.IS(startDate)));
				flag = (!Pcg.IY(endDate));
				if (flag)
				{
					filter.ac(string.Format("          <searchValue2>{0}</searchValue2>\r\n", Pcg.IS(endDate)));
				}
				filter.ac("        </deletedDate>\r\n");
			}
			else
			{
				flag = (!Pcg.IY(endDate));
				if (flag)
				{
					string dateOperator = "onOrBefore";
					filter.ac(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", dateOperator, byv.Gz("version")));
					filter.ac(string.Format("          <searchValue>{0}</searchValue>\r\n", Pcg.IS(endDate)));
					filter.ac("        </deletedDate>\r\n");
				}
			}
			// Custom tables are always treated as supported and filtered by type customRecord. On
			// 2015.0 or later with a scriptid in the table info, a scriptId filter with operator
			// is is added as well.
			flag = isCustomTable;
			if (flag)
			{
				isSupported = true;
				filter.ac(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", byv.Gz("version")));
				flag = (apiVersion >= 2015.0 && !Pcg.IY(tableInfo.f("scriptid")));
				if (flag)
				{
					filter.ac(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", byv.Gz("version"), tableInfo.f("scriptid")));
				}
			}
			else
			{
				// For standard tables, the table name is cut before "_" plus listname when that
				// occurs. Its leading piece from PHX.e(recordType, 0, 1) is lowered and joined to
				// PHX.W(recordType, 1).
				string recordType = tableInfo.f("tablename");
				string listName = tableInfo.f("listname");
				flag = (!Pcg.IY(listName) && recordType.IndexOf("_" + listName) > -1);
				if (flag)
				{
					recordType = PHX.e(recordType, 0, recordType.IndexOf("_" + listName));
				}
				recordType = PHX.e(recordType, 0, 1).ToLower() + PHX.W(recordType, 1);
				// The derived name must equal a deleted type's value exactly, case included. The
				// first match sets isSupported and ends the search.
				for (int typeIndex = 0; typeIndex < deletedRecordTypes.Length; typeIndex++)
				{
					string typeValue = deletedRecordTypes[typeIndex].Gz("value");
					flag = typeValue.Equals(recordType);
					if (flag)
					{
						isSupported = true;
						break;
					}
				}
				filter.ac(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", byv.Gz("version"), recordType));
			}
			filter.ac("      </getDeletedFilter>\r\n");
			// The filter is stored in byu whether or not the type is supported, but only the
			// supported branch goes on to call T.
			byu.@is("filter", filter.ToString());
			flag = !isSupported;
			if (flag)
			{
				string logFile = byv.Gz("logfile");
				// verbosity is 1 when the setting is empty, so with default settings nothing is
				// logged; a message needs a log file and a verbosity above 1.
				int verbosity = Pcg.IY(byv.Gz("verbosity")) ? 1 : Pcg.j(byv.Gz("verbosity"), 1);
				flag = (!Pcg.IY(logFile) && verbosity > 1);
				if (flag)
				{
					PLq.M(logFile).W(verbosity, "Unable to execute a GetDeleted query on the table " + tableInfo.f("tablename") + ". It is not supported by NetSuite.");
				}
			}
			else
			{
				i.Clear();
				this.T(new PrP(), input, byu, this);
				WriteDeletedRecords();
			}
		}

		/// <summary>
		/// Each entry in i gives one output row. The entry's B() value goes to g on the object from
		/// byt.GV, internalid and deleteby=internalid are added only when record_internalid is
		/// non-empty, and currentInput.Gi is called once per entry.
		/// </summary>
		private void WriteDeletedRecords()
		{
			for (int rowIndex = 0; rowIndex < this.i.e(); rowIndex++)
			{
				PnZ row = (PnZ)this.i.W(rowIndex);
				PnZ outputRow = ((Pbg)byt.GV()).j();
				outputRow.g(row.B());
				bool flag = (!Pcg.IY(row.f("record_internalid")));
				if (flag)
				{
					currentInput.ii("internalid", row.f("record_internalid"));
					currentInput.ii("deleteby", "internalid");
				}
				currentInput.Gi();
			}
		}

		#endregion

		#region TX Implementation

		/// <summary>
		/// Receives the generated result sets. \n
		/// </summary>
		/// <param name="resultSet">The result set that is being returned.</param>
		public void pz(PbT resultSet)
		{
			// The cast to Pbg throws InvalidCastException for any result set of another type. The
			// stored row is what j() returns.
			PnZ row = ((Pbg)resultSet).j();
			i.Add(row);
		}

		#endregion

	}

}
