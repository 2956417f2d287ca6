/*
 * Copies query settings from the request's "_query" attribute bag into a table's request
 * attributes, one requested key at a time. Paging keys get defaults and a cap, ORDER BY is checked
 * and translated only for CalendarEvents, and every other key is copied from a table-prefixed
 * query entry.
 */
using CalendarEvents;
namespace CalendarEvents
{
	internal class QueryRewriter
	{
		/// <summary>
		/// Cap for maxresults; a limit at or above this value is replaced by it.
		/// </summary>
		internal static int MaxResults = 100;
		public static void Rewrite(RequestContext context, AttributeBag attributes, string table, string[] keys)
		{
			IConfigService service = (IConfigService)context.kR("language.service");
			AttributeBag query = service.kY("_query");
			int index = 0;
			while (index < keys.Length)
			{
				string key = keys[index];
				if (StringHelper2.g(key, "maxresults"))
				{
					// A limit of 250 gives maxresults from ValueHelper.Lt(100), while a limit of
					// 40 is copied as "40"; a limit for which ValueHelper.LC returns true also
					// takes the cap.
					if (ValueHelper.LC(query.GetAttr("limit")) || !(ValueHelper.kQ(query.GetAttr("limit")) < MaxResults))
					{
						attributes.SetAttr("maxresults", ValueHelper.Lt(MaxResults));
					}
					else
					{
						attributes.SetAttr("maxresults", query.GetAttr("limit"));
					}
				}
				else if (StringHelper2.g(key, "maxitems"))
				{
					// maxitems takes the limit without a cap. Without a limit, an unset maxitems
					// defaults to "100" for MailMessages and "0" for other tables, and a value
					// already set is kept.
					if (!ValueHelper.LC(query.GetAttr("limit")))
					{
						attributes.SetAttr("maxitems", query.GetAttr("limit"));
					}
					else if (ValueHelper.LC(attributes.GetAttr("maxitems")))
					{
						if (StringHelper2.g(table, "MailMessages"))
						{
							attributes.SetAttr("maxitems", "100");
						}
						else
						{
							attributes.SetAttr("maxitems", "0");
						}
					}
				}
				else if (StringHelper2.g(key, "orderby"))
				{
					if (StringHelper2.g(table, "CalendarEvents"))
					{
						if (!ValueHelper.LC(query.GetAttr("orderby")))
						{
							// Only one column is accepted, and only when column.c() is true. That
							// column must be StartDateTime, which needs SingleEvents true (false
							// by default) and maps to startTime, or Updated, which maps to
							// updated.
							JsonArray columns = ValueHelper.Cs(query.GetAttr("orderby"));
							if (columns.i() > 1)
							{
								throw ErrorFactory4.A("QueryException", "You can order by only a single column at a time.");
							}
							else
							{
								SortColumn column = (SortColumn)columns.x(0);
								string columnName = column.V();
								if (!column.c())
								{
									throw ErrorFactory4.A("QueryException", "You can order by only in ascending order.");
								}
								if (StringHelper2.g(columnName, "StartDateTime"))
								{
									if (ValueHelper.Nx(attributes.GetAttr("SingleEvents"), false))
									{
										attributes.SetAttr("orderby", "startTime");
									}
									else
									{
										throw ErrorFactory4.A("QueryException", "SingleEvents must be set to TRUE to order by StartDateTime.");
									}
								}
								else if (StringHelper2.g(columnName, "Updated"))
								{
									attributes.SetAttr("orderby", "updated");
								}
								else
								{
									throw ErrorFactory4.A("QueryException", "ORDER BY is only supported for StartDateTime OR Updated.");
								}
							}
						}
					}
					else if (!ValueHelper.LC(query.GetAttr("orderby")))
					{
						throw ErrorFactory4.A("QueryException", "ORDER BY is not supported for the {0} table.", new object[]{table});
					}
				}
				else
				{
					// Reads the table name joined directly to the key; for example, table
					// CalendarEvents and key q read the CalendarEventsq entry.
					string value = query.GetAttr(table + key);
					if (!ValueHelper.LC(value))
					{
						attributes.SetAttr(key, value);
					}
				}
				index++;
			}
		}
	}
}
