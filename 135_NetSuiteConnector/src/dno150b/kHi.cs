/*
 * Lists deleted records for one table. The table's metadata is resolved as on the insert path and
 * the deleted-record types are fetched, then an XML getDeletedFilter is built with an optional
 * date range and a type condition. Custom lists are rejected outright. Custom tables filter on
 * customRecord, plus scriptId from API version 2015 on. Other tables qualify only when their
 * lower-camel base name matches one of the returned type values. An unqualified table yields at
 * most a log line and no request; a qualified one sends the filter, and ProcessDeletedRows emits
 * each result.
 */
using System;

namespace dno150b
{
	
	
	internal class kHi : kHY, mk, qH
	{
		private klN connection;

		public string QC() 
		{
			string b = "";
			return b;
		}
		
		
		public void eC(klN b)
		{
			this.connection = b;
			this.T(b);
			this.apiVersion = this.J();
			string tableName = b.NA("table");
			this.bzx.SetAttr("tablename", tableName);
			this.bzx.SetAttr("connectionobject", kHk.E(b));
			this.bzw.Clear();
			kli catalog = (kli)((object)b);
			mo options = new mo();

			catalog.fK(options, this.bzx, this);
			if (this.bzw.T() == 0)
			{
				throw kvB.q("GetDeleted", "A table could not be found that matches {0}.", new object[]
				{
					b.NA("tablename")
				});
			}
			if (this.bzw.T() > 1)
			{
				throw kvB.q("GetDeleted", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
				{
					b.NA("tablename")
				});
			}

			this.bzx.SetAttr("type", "DeletedRecordType");
			kvl typeQuery = new kvl();
			koe[] deletedTypes = b.QN(typeQuery, this.bzx);
			klx tableInfo = (klx)this.bzw.W(0);
			bool isCustomTable = kJe.b(tableInfo.F("iscustomtable"), false);
			string internalId = "";
			if (isCustomTable)
			{
				internalId = ((klx)this.bzw.W(0)).F("internalid");
			}
			bool isCustomList = isCustomTable && tableInfo.F("searchname").Equals("GetList");
			if (isCustomList)
			{
				throw kvB.q("GetDeleted", "Unable to get deleted results for {0}.", new object[]
				{
					b.NA("tablename")
				});
			}
			this.bzx.SetAttr("query:table", tableName);
			this.bzw.Clear();
			string nextPage = this.X.NA("rows@next");
			// Paging is set only from API version 2015.0 on: the first call asks for page "1", and
			// later calls continue from rows@next.
			if (this.apiVersion >= 2015.0)
			{
				if (kJe.kx(nextPage))
				{
					this.bzx.SetAttr("pageindex", "1");
				}
				else
				{
					this.bzx.SetAttr("pageindex", nextPage);
				}
			}
			kli queryOwner = (kli)((object)b);
			koN queryInfo = queryOwner.X();
			klx query = queryInfo.R("_query");
			string deletedStart = query.F("NetsuiteGetDeletedStart");
			string deletedEnd = query.F("NetsuiteGetDeletedEnd");
			string namespaceUri = tableInfo.F("namespaceuri");
			kTf filter = new kTf();
			filter.Kl("      <getDeletedFilter>\r\n");
			bool isSupported = false;
			// A start and an end give "within" with two search values, a start alone gives
			// onOrAfter, an end alone gives onOrBefore with the end as its only value, and neither
			// adds no deletedDate element.
			bool condition = !kJe.kx(deletedStart);
			if (condition)
			{
				string dateOperator = "onOrAfter";
				condition = !kJe.kx(deletedEnd);
				if (condition)
				{
					dateOperator = "within";
				}
				filter.Kl(string.Format("        <deletedDate operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", dateOperator, this.P.GetAttr("version")));
				filter.Kl(string.Format("          <searchValue>{0}</searchValue>\r\n", deletedStart));
				condition = !kJe.kx(deletedEnd);
				if (condition)
				{
					filter.Kl(string.Format("          <searchValue2>{0}</searchValue2>\r\n", deletedEnd));
				}
				filter.Kl("        </deletedDate>\r\n");
			}
			else
			{
				condition = !kJe.kx(deletedEnd);
				if (condition)
				{
					string dateOperator = "onOrBefore";
					filter.Kl(string.Format("        <deletedDate platformCore:operator=\"{0}\" xmlns=\"urn:core_{1}.platform.webservices.netsuite.com\">\r\n", dateOperator, this.P.GetAttr("version")));
					filter.Kl(string.Format("          <searchValue>{0}</searchValue>\r\n", deletedEnd));
					filter.Kl("        </deletedDate>\r\n");
				}
			}
			condition = isCustomTable;
			if (condition)
			{
				isSupported = true;
				filter.Kl(string.Format("        <type platformCore:operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n           <searchValue>customRecord</searchValue>\r\n        </type>\r\n", this.P.GetAttr("version")));
				condition = (this.apiVersion >= 2015.0 && !kJe.kx(tableInfo.F("scriptid")));
				if (condition)
				{
					filter.Kl(string.Format("        <scriptId platformCore:operator=\"is\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">{1}</scriptId>\r\n", this.P.GetAttr("version"), tableInfo.F("scriptid")));
				}
			}
			else
			{
				tableName = tableInfo.F("tablename");
				string listName = tableInfo.F("listname");
				// The "_" plus listname suffix is removed and the first letter lowercased, so
				// "Parent_lines" with listname "lines" becomes "parent". That name is compared
				// case-sensitively with each returned type value.
				condition = (!kJe.kx(listName) && tableName.IndexOf("_" + listName) > -1);
				if (condition)
				{
					tableName = kTu.S(tableName, 0, tableName.IndexOf("_" + listName));
				}
				string firstLetter = kTu.S(tableName, 0, 1);
				tableName = firstLetter.ToLower() + kTu.a(tableName, 1);
				for (int i = 0; i < deletedTypes.Length; i++)
				{
					string typeValue = deletedTypes[i].GetAttr("value");
					condition = typeValue.Equals(tableName);
					if (condition)
					{
						isSupported = true;
						break;
					}
				}
				filter.Kl(string.Format("        <type operator=\"anyOf\" xmlns=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n          <searchValue>{1}</searchValue>\r\n        </type>\r\n", this.P.GetAttr("version"), tableName));
			}
			filter.Kl("      </getDeletedFilter>\r\n");

			this.bzx.SetAttr("filter", filter.ToString());
			condition = !isSupported;
			if (condition)
			{
				string logFile = this.P.GetAttr("logfile");
				// Verbosity defaults to 1, and the message is logged only when a logfile is set
				// and verbosity is above 1.
				int verbosity = kJe.kx(this.P.GetAttr("verbosity")) ? 1 : kJe.p(this.P.GetAttr("verbosity"), 1);
				condition = (!kJe.kx(logFile) && verbosity > 1);
				if (condition)
				{
					kuW.W(logFile).V(verbosity, "Unable to execute a GetDeleted query on the table " + tableInfo.F("tablename") + ". It is not supported by NetSuite.");
				}
			}
			else
			{
				this.bzw.Clear();
				this.T(new kWP(), b, this.bzx, this);
				this.ProcessDeletedRows();
			}
		}

		/// <summary>
		/// Copies each collected row into a new output row. When a record_internalid is present, it
		/// is passed on as internalid together with deleteby set to internalid.
		/// </summary>
		private void ProcessDeletedRows()
		{
			int i = 0;
			while (i < this.bzw.T())
			{
				klx row = (klx)this.bzw.W(i);
				klx resultRow = ((kom)((object)this.X.NO())).d();
				resultRow.S(row.d());
				bool condition = kJe.kx(row.F("record_internalid"));
				if (!condition)
				{
					this.connection.QQ("internalid", row.F("record_internalid"));
					this.connection.QQ("deleteby", "internalid");
				}
				this.connection.NQ();
				i++;
			}
		}

		/// <summary>
		/// Stores the klx view of each row, because ProcessDeletedRows reads its fields through
		/// that type.
		/// </summary>
		public void eZ(koe b)
		{
			klx row = ((kom)b).d();
			this.bzw.Add(row);
		}
		/// <summary>
		/// Default API version, replaced with the result of J at the start of eC.
		/// </summary>
		private double apiVersion = 2013.1;
		
		public kHi()
		{
		}
}
}
