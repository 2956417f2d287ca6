/*
 * Turns a query's WHERE clause into Workday REST prompt parameters. addPromptParam walks the
 * expression through AND nodes only. It takes column-versus-literal comparisons on columns that
 * carry a RESTPromptName qualifier, and records an encoded name=value pair in promptParams, the
 * prompt name in givenPrompts and the value per column in queryParameters. getPromptParams then
 * checks that every non-optional prompt was given. getColumnXPathMapping builds response mappings
 * from column qualifiers, independently of the prompts.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal class CDAppRESTPromptAssembler
	{
		private IWorkday iWorkday;
		private CDStreamingList<string> promptParams;
		/// <summary>
		/// Prompt names that already have a value. This rejects a second value for the same prompt,
		/// even from a different column.
		/// </summary>
		private CDData<string, string> givenPrompts;
		private CDData<string, string> queryParameters;
		public CDAppRESTPromptAssembler(IWorkday columns)
		{
			iWorkday = columns;
			promptParams = new CDStreamingList<string>();
			givenPrompts = new CDData<string, string>();
			queryParameters = new CDData<string, string>();
		}
		public void addPromptParam(CDQueryExpr expr)
		{
			if (expr is CDQueryAggregateTerm)
			{
				CDQueryAggregateTerm aggregate = (CDQueryAggregateTerm)expr;
				// Only AND is descended. Terms under OR or any other operator give no prompts.
				if (aggregate.Op() == CDQueryLogicOp.And)
				{
					addPromptParam(aggregate.Left());
					addPromptParam(aggregate.Right());
				}
				return;
			}
			if (!(expr is CDQueryCompareTerm))
				return;
			CDQueryCompareTerm compare = (CDQueryCompareTerm)expr;
			CDQueryColumnRef columnRef;
			CDQueryExpr other;
			if (compare.Left() is CDQueryColumnRef)
			{
				columnRef = (CDQueryColumnRef)compare.Left();
				other = compare.Right();
			}
			else if (compare.Right() is CDQueryColumnRef)
			{
				columnRef = (CDQueryColumnRef)compare.Right();
				other = compare.Left();
			}
			else
			{
				return;
			}
			// Column-to-column comparisons and comparisons without a column are not prompts.
			if (other is CDQueryColumnRef)
				return;
			CDQueryColumn column = iWorkday.column(columnRef.name());
			if (StringFunctions.isEmpty(column.qualifier("RESTPromptName")))
				return;
			string promptName = column.qualifier("RESTPromptName");
			string promptType = column.qualifier("RESTPromptType");
			int dataType = column.dataType();
			if (givenPrompts.ContainsKey(promptName))
			{
				throw CDExceptionFactory.create("", "Prompt [{0}] has already been given a value in this query.", new object[] { column.name() });
			}
			// A multipleid prompt with a value list accepts only = or IN. Other operators on a
			// list are silently ignored.
			if (StringFunctions.eqic(promptType, "multipleid") && other is CDQueryMultiLiteral)
			{
				if (!(compare.Op() == CDQueryOperator.Equal || compare.Op() == CDQueryOperator.In))
					return;
				CDTextBuilder idList = new CDTextBuilder();
				CDQueryMultiLiteral multi = (CDQueryMultiLiteral)other;
				string lastValue = null;
				CDQueryExpr[] values = multi.values();
				for (int index = 0; index < values.Length; index++)
				{
					CDQueryValue item = values[index].literalValue();
					if (item == null || item.type() == CDValueType.Null)
						continue;
					string id = item.value("");
					if (StringFunctions.isEmpty(id))
						continue;
					// "!" is the separator in the joined list, so an id containing it is rejected
					// rather than split.
					if (id.Contains("!"))
					{
						throw CDExceptionFactory.create("", "Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new object[] { column.name(), id });
					}
					lastValue = id;
					if (idList.size() > 0)
						idList.append("!");
					// Null and empty entries are skipped. IN ('a', null, 'b') yields "a!b".
					idList.append(id);
				}
				if (StringFunctions.isEmpty(lastValue))
				{
					throw CDExceptionFactory.create("", "Could not find any valid ID values in prompt [{0}] list.", new object[] { column.name() });
				}
				// The parameter name gets a "!WID" suffix. For example, prompt P with ids a and b
				// gives encoded "P!WID" = encoded "a!b".
				promptParams.AddLast(StringFunctions.encode(promptName + "!WID") + "=" + StringFunctions.encode(idList.ToString()));
				givenPrompts.set(promptName, promptName);
				// Only the last id of the list is kept as the column's query parameter.
				queryParameters.set(column.name(), lastValue);
			}
			else
			{
				// Single values need an = comparison, and a NULL literal is skipped rather than
				// sent.
				if (compare.Op() != CDQueryOperator.Equal)
					return;
				CDQueryValue literal = other.literalValue();
				if (!(literal != null && literal.type() != CDValueType.Null))
					return;
				string paramName = promptName;
				string value;
				if (StringFunctions.eqic("singleid", promptType) || StringFunctions.eqic("multipleid", promptType))
				{
					value = literal.value("");
					if (StringFunctions.isEmpty(value) || value.Contains("!"))
					{
						throw CDExceptionFactory.create("", "Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new object[] { column.name(), value });
					}
					paramName = promptName + "!WID";
				}
				else if (dataType == 6)
				{
					value = CDDateTime.parse(literal.value("")).format(DateTimeFormat);
				}
				else if (dataType == 5)
				{
					value = CDDateTime.parse(literal.value("")).format(DateFormat);
				}
				else if (dataType == 3)
				{
					// Type 3 is sent as "1" or "0". Text that cannot be read as a boolean becomes
					// "0".
					value = StringFunctions.toBool(literal.value(""), false) ? "1" : "0";
				}
				else
				{
					value = literal.value("");
				}
				promptParams.AddLast(StringFunctions.encode(paramName) + "=" + StringFunctions.encode(value));
				givenPrompts.set(promptName, promptName);
				queryParameters.set(column.name(), value);
			}
		}
		public CDStreamingList<string> getPromptParams()
		{
			for (int index = 0; index < iWorkday.columnCount(); index++)
			{
				CDQueryColumn column = iWorkday.columnAt(index);
				if (StringFunctions.isEmpty(column.qualifier("RESTPromptName")))
					continue;
				// A missing RESTPromptOptional qualifier counts as optional. Only columns that say
				// otherwise make their prompt required.
				bool optional = StringFunctions.toBool(column.qualifier("RESTPromptOptional"), true);
				if (optional)
					continue;
				string promptName = column.qualifier("RESTPromptName");
				if (!givenPrompts.ContainsKey(promptName))
				{
					throw CDExceptionFactory.create("", "Prompt [{0}] is required, but no valid value was found in the query.", new object[] { column.name() });
				}
			}
			// The returned list is the assembler's own list, not a copy.
			CDStreamingList<string> result = promptParams;
			return result;
		}
		public CDDataMapper getColumnXPathMapping(bool aggregate)
		{
			CDDataMapper dm = new CDDataMapper();
			for (int index = 0; index < iWorkday.columnCount(); index++)
			{
				CDQueryColumn column = iWorkday.columnAt(index);
				// Columns are included only when their ReportFieldXAggregate flag equals the
				// requested aggregate mode, and only if they have an XPath.
				bool isAggregate = StringFunctions.toBool(column.qualifier("ReportFieldXAggregate"), false);
				if (isAggregate != aggregate)
					continue;
				string xpath = column.qualifier("ReportFieldXPath");
				if (StringFunctions.isEmpty(xpath))
					continue;
				dm.put(xpath, column.name());
			}
			CDDataMapper result = dm;
			return result;
		}
		public CDData<string, string> getQueryParameters()
		{
			CDData<string, string> result = this.queryParameters;
			return result;
		}
		public static string DateFormat = "yyyy-MM-dd";
		public static string DateTimeFormat = "yyyy-MM-dd HH:mm:ssZ";
	}
}
