/*
 * Copies query clauses into a request row for the columns a caller names: maxitems from the limit,
 * orderby as an IMAP sort string, and any other column from the query attribute named tableName
 * plus column.
 */
using System;
namespace reo150d
{
	internal class JBs
	{
		public static void K(JIP context, JyC row, string tableName, string[] columns)
		{
			JeW language = (JeW)context.mb("language.service");
			JyC query = language.sf("_query");
			for (int i = 0; i < columns.Length; i++)
			{
				string column = columns[i];

				JCI orderColumn;
				string orderName;
				// A query limit wins. Without one, an empty maxitems becomes 100 for MailMessages
				// and 0 for other tables, while a maxitems already on the row is kept.
				if (JMy.r(column, "maxitems"))
				{
					if (!JCC.Jq(query.GetAttr("limit")))
					{
						row.SetAttr("maxitems", query.GetAttr("limit"));
					}
					else
					{
						if (JCC.Jq(row.GetAttr("maxitems")))
						{
							if (JMy.r(tableName, "MailMessages"))
							{
								row.SetAttr("maxitems", "100");
							}
							else
							{
								row.SetAttr("maxitems", "0");
							}
						}
					}
				}
				else if (JMy.r(column, "orderby"))
				{
					// Ordering is refused when EmailService is gmail. Each column must be date,
					// to, from, cc, subject or size; names are joined with spaces, upper-cased,
					// and prefixed by REVERSE when L() is false. For example, Date with L() true
					// and Subject with L() false give "DATE REVERSE SUBJECT".
					if (!JCC.Jq(query.GetAttr("orderby")))
					{
						if (!JCC.Jq(row.GetAttr("EmailService")) && row.GetAttr("EmailService").ToLower().Equals("gmail"))
						{
							throw new JIC("emailadoQuery", "Gmail does not support ordering results.");
						}
						JPq orderList = JCC.UF(query.GetAttr("orderby"));
						string sortCriteria = "";
						for (int j = 0; j < orderList.u(); j++)
						{
							orderColumn = (JCI)orderList.F(j);
							orderName = orderColumn.M();
							if (JMy.r(orderName, "date") || JMy.r(orderName, "to") || JMy.r(orderName, "from") || JMy.r(orderName, "cc") || JMy.r(orderName, "subject") || JMy.r(orderName, "size"))
							{
								if (sortCriteria.Length > 0)
								{
									sortCriteria += " ";
								}
								if (orderColumn.L())
								{
									sortCriteria += orderName.ToUpper();
								}
								else
								{
									sortCriteria = sortCriteria + "REVERSE " + orderName.ToUpper();
								}
							}
							else
							{
								throw JBO.M("emailadoQuery", "You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", new object[]
								{
									orderName
								});
							}
						}
						if (!JCC.Jq(sortCriteria))
						{
							row.SetAttr("sortcriteria", sortCriteria);
						}
					}
				}
				else
				{
					string attr = query.GetAttr(tableName + column);
					if (!JCC.Jq(attr))
					{
						row.SetAttr(column, attr);
					}
				}
			}
		}
	}
}
