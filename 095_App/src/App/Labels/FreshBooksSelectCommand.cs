/*
 * Runs a FreshBooks list or get call and flattens each returned row into output columns. Execute
 * builds the request from the FBMethod and FBQuery attributes of the "_query" bag, reads the row
 * limit and dispatches with this object as handler. HandleResponse throws on an error and returns
 * early on a failed status or a zero total. It then works out paging from the response's page
 * attributes. For each schema column it either builds nested XML for a table's child lists or
 * joins repeated values with commas, passing the result to the context under the column name
 * without underscores.
 */
using System;
using System.Data.Common;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Web.Security;
using System.Security;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Management;

namespace App.Labels
{
	internal class FreshBooksSelectCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		private ConnectorContext connectorContext;
		private int limit = 0;
		private bool hasLimit = false;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			this.connectorContext = context;
			Initialize(context);
			AttributeBag query = base.LanguageService.sM("_query");
			// FBQuery and FBMethod are the pseudo column names FreshBooksPseudoColumns adds; here
			// they supply the filter body and the method of the request.
			string filter = query.GetAttr("FBQuery");
			BuildRequest(query.GetAttr("FBMethod"), filter);
			// Only a limit above zero sets hasLimit; otherwise rows are not counted against a
			// limit.
			this.limit = AttributeHelpers.R(query.GetAttr("limit"), 0);
			if (this.limit > 0)
			{
				hasLimit = true;
			}
			context.Kt(new DeleteResultHandler(), RequestNode, this);
		}

		private string JoinValues(AttributeBag row, string name)
		{
			string result = "";
			// Values are read as name#1 to name#count and joined with commas: a count of 3 gives
			// "a,b,c", and a count of 0 gives "".
			int count = row.GetAttrCount(name);
			for (int index = 1; index <= count; index++)
			{
				if (index > 1)
				{
					result = result + ",";
				}
				result = result + row.GetAttr(name + "#" + index);
			}
			return result;
		}

		/// <summary>
		/// Builds XML for one child list of a row. Attributes are named prefix plus suffix plus "_"
		/// plus column, where suffix is "" for the first group and then "_1", "_2" and so on. The
		/// loop runs while the group has values for columns[0]. For client contacts, with prefix
		/// "contacts_contact" and element "contact", the first group reads
		/// contacts_contact_contact_id, contacts_contact_username and the rest into one contact
		/// element, and the second reads contacts_contact_1_contact_id.
		/// </summary>
		public string BuildAggregateXml(AttributeBag row, string element, string prefix, string[] columns)
		{
			int index = 0;
			string suffix = "";
			TextBuilder builder = new TextBuilder();
			while (row.GetAttrCount(prefix + suffix + "_" + columns[0]) > 0)
			{
				index++;
				bool isAggregate = false;
				// AggregateNames holds only CreditsTable, and the credits call passes "credits" as
				// prefix, so credits take the branch that makes one element per value.
				foreach (string aggregateName in AggregateNames)
				{
					if (prefix == aggregateName)
					{
						isAggregate = true;
					}
				}
				if (isAggregate)
				{
					int count = row.GetAttrCount(prefix + suffix + "_" + columns[0]);
					for (int item = 1; item <= count; item++)
					{
						ItemList<string> attributes = new ItemList<string>();
						// Only column names containing "@" add attributes, so for the credit
						// columns the list stays empty and each element holds just its value.
						for (int column = 0; column < columns.Length; column++)
						{
							if (columns[column].Contains("@"))
							{
								attributes.Add(columns[column]);
							}
						}
						builder.ot("<" + columns[0] + " ");
						using (ItemEnumerator<string> enumerator = attributes.q())
						{
							while (enumerator.MoveNext())
							{
								string attribute = enumerator.Current;
								builder.ot(StringHelper.h(attribute, attribute.IndexOf("@") + 1) + "=\"" + row.GetAttr(prefix + suffix + "_" + string.Format(attribute, item == 1 ? "" : "_" + (item - 1))) + "\"");
							}
						}
						// Values here are read as prefix+suffix+"_"+columns[0]#item and are not
						// escaped: two credits values, credits_credit#1 and #2, give two credit
						// elements.
						builder.ot(">" + row.GetAttr(prefix + suffix + "_" + columns[0] + "#" + item));
						builder.ot("</" + columns[0] + ">");
					}
				}
				else
				{
					builder.ot("<" + element + ">");
					for (int column = 0; column < columns.Length; column++)
					{
						builder.ot("<" + columns[column] + ">" + SecurityElement.Escape(row.GetAttr(prefix + suffix + "_" + columns[column])) + "</" + columns[column] + ">");
					}
					builder.ot("</" + element + ">");
				}
				// index was already incremented, so the second pass reads the "_1" group.
				suffix = "_" + index;
			}
			return builder.ToString();
		}

		public void HandleResponse(AttributeBag row)
		{
			if (!AttributeHelpers.YK(row.GetAttr("error")))
			{
				throw new ConnectorException("Select", row.GetAttr("error"));
			}
			// A present status ends the row early only on "fail", in any case. The total is
			// checked only when YK holds for the status, and only a total of exactly "0" returns.
			// Both returns come before any value reaches the context.
			if (!AttributeHelpers.YK(row.GetAttr("response@status")))
			{
				if (row.GetAttr("response@status").ToLower().Equals("fail"))
				{
					return;
				}
			}
			else if (!AttributeHelpers.YK(row.GetAttr("response@total")))
			{
				if (row.GetAttr("response@total").Equals("0"))
				{
					return;
				}
			}
			int page = AttributeHelpers.R(row.GetAttr("response@page"), 0);
			int pages = AttributeHelpers.R(row.GetAttr("response@pages"), 0);
			// rows@next is set to page + 1; page 1 of 3 gives "2".
			if (pages > page)
			{
				row.SetAttr("rows@next", (page + 1).ToString());
			}
			int perPage = AttributeHelpers.R(row.GetAttr("response@per_page"), 0);
			int position = AttributeHelpers.R(row.GetAttr("_index"), 0) + 1;
			// position is _index plus one. Page 2 with 25 per page and _index 4 gives position 5
			// and rowNumber (2-1)*25+5 = 30.
			int rowNumber = (page - 1) * perPage + position;
			bool morePages = page < pages;
			bool lastRowOfPage = position >= perPage;
			// pastLimit holds once rowNumber exceeds the limit, and atLimit holds as soon as it
			// reaches it; with limit 30, row 30 is at the limit but not past it.
			bool pastLimit = this.hasLimit && rowNumber > this.limit;
			bool atLimit = this.hasLimit && rowNumber >= this.limit;
			// On the last row of a page that has more pages after it, rows@next is set again
			// unless the limit has been reached.
			if (morePages && lastRowOfPage)
			{
				if (!this.hasLimit)
				{
					row.SetAttr("rows@next", (page + 1).ToString());
				}
				else if (!atLimit)
				{
					row.SetAttr("rows@next", (page + 1).ToString());
				}
			}
			if (ResponseRows != null)
			{
				foreach (AttributeBag column in ResponseRows)
				{
					string internalName = column.GetAttr("other:internalname");
					// Underscores are removed before matching, so Contact_Aggregate is handled,
					// and passed on, as ContactAggregate.
					string columnName = column.GetAttr("ColumnName").Replace("_", "");
					string value = "";
					string tableName = row.GetAttr("tableName");
					// The table and column pair chooses the child list; estimates, invoices and
					// recurrings share the contacts_contact and lines_line prefixes but use
					// different column lists.
					if (tableName.Equals("clients") && columnName.Equals("ContactAggregate"))
					{
						value = this.BuildAggregateXml(row, ContactPrefix, ContactsTable, ContactColumns);
					}
					else if (tableName.Equals("clients") && columnName.Equals("CreditAggregate"))
					{
						value = this.BuildAggregateXml(row, CreditPrefix, CreditsTable, CreditColumns);
					}
					else if (tableName.Equals("contractors") && columnName.Equals("ProjectAggregate"))
					{
						value = this.BuildAggregateXml(row, ProjectPrefix, ProjectsTable, ProjectColumns);
					}
					else if (tableName.Equals("estimates") && columnName.Equals("ContactAggregate"))
					{
						value = this.BuildAggregateXml(row, EstimateContactPrefix, EstimateContactTable, EstimateContactColumns);
					}
					else if (tableName.Equals("estimates") && columnName.Equals("LineAggregate"))
					{
						value = this.BuildAggregateXml(row, EstimateLinePrefix, EstimateLinesTable, EstimateLineColumns);
					}
					else if (tableName.Equals("invoices") && columnName.Equals("ContactAggregate"))
					{
						value = this.BuildAggregateXml(row, InvoiceContactPrefix, InvoiceContactTable, InvoiceContactColumns);
					}
					else if (tableName.Equals("invoices") && columnName.Equals("LineAggregate"))
					{
						value = this.BuildAggregateXml(row, InvoiceLinePrefix, InvoiceLinesTable, InvoiceLineColumns);
					}
					else if (tableName.Equals("projects") && columnName.Equals("TaskAggregate"))
					{
						value = this.BuildAggregateXml(row, TaskPrefix, TasksTable, TaskColumns);
					}
					else if (tableName.Equals("projects") && columnName.Equals("StaffAggregate"))
					{
						value = this.BuildAggregateXml(row, StaffPrefix, StaffTable, StaffColumns);
					}
					else if (tableName.Equals("recurrings") && columnName.Equals("ContactAggregate"))
					{
						value = this.BuildAggregateXml(row, RecurringContactPrefix, RecurringContactTable, RecurringContactColumns);
					}
					else if (tableName.Equals("recurrings") && columnName.Equals("LineAggregate"))
					{
						value = this.BuildAggregateXml(row, RecurringLinePrefix, RecurringLinesTable, RecurringLineColumns);
					}
					else if (!AttributeHelpers.YK(internalName))
					{
						value = this.JoinValues(row, internalName);
					}
					else
					{
						value = this.JoinValues(row, columnName);
					}
					this.connectorContext.vs(columnName, value);
				}
				// Column values are set before this check, but rows past the limit never reach sM.
				if (!pastLimit)
				{
					this.connectorContext.sM();
				}
			}
		}

		/// <summary>
		/// The first entry of each column list also decides whether another group exists in
		/// BuildAggregateXml.
		/// </summary>
		public static string[] ContactColumns = new string[]{"contact_id", "username", "first_name", "last_name", "email", "phone1", "phone2"};
		public static string ContactsTable = "contacts_contact";
		public static string ContactPrefix = "contact";
		public static string[] CreditColumns = new string[]{"credit", "currency"};
		public static string CreditsTable = "credits";
		public static string CreditPrefix = "credit";
		public static string[] ProjectColumns = new string[]{"project_id"};
		public static string ProjectsTable = "projects_project";
		public static string ProjectPrefix = "project";
		public static string[] EstimateContactColumns = new string[]{"contact_id"};
		public static string EstimateContactTable = "contacts_contact";
		public static string EstimateContactPrefix = "contact";
		public static string[] EstimateLineColumns = new string[]{"name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type"};
		public static string EstimateLinesTable = "lines_line";
		public static string EstimateLinePrefix = "line";
		public static string[] InvoiceContactColumns = new string[]{"contact_id"};
		public static string InvoiceContactTable = "contacts_contact";
		public static string InvoiceContactPrefix = "contact";
		public static string[] InvoiceLineColumns = new string[]{"line_id", "amount", "name", "description", "unit_cost", "quantity", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type"};
		public static string InvoiceLinesTable = "lines_line";
		public static string InvoiceLinePrefix = "line";
		public static string[] TaskColumns = new string[]{"task_id"};
		public static string TasksTable = "tasks_task";
		public static string TaskPrefix = "task";
		public static string[] StaffColumns = new string[]{"staff_id"};
		public static string StaffTable = "staff_staff";
		public static string StaffPrefix = "staff";
		public static string[] RecurringContactColumns = new string[]{"contact_id"};
		public static string RecurringContactTable = "contacts_contact";
		public static string RecurringContactPrefix = "contact";
		public static string[] RecurringLineColumns = new string[]{"line_id", "name", "description", "unit_cost", "quantity", "amount", "tax1_name", "tax2_name", "tax1_percent", "tax2_percent", "type"};
		public static string RecurringLinesTable = "lines_line";
		public static string RecurringLinePrefix = "line";
		public static string[] AggregateNames = new string[]{CreditsTable};
	}
}
