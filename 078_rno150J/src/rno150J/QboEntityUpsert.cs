/*
 * Adds or updates a QuickBooks Online entity. ht initializes the base and requires a company id.
 * It then picks the operation from the object type, fills Request through SetProperties and
 * BuildIncludeColumns, runs the operation with itself as the handler and pushes the resulting rows
 * into the input. The he callback appends each result row to Results, which is how both the
 * base-class queries and the final operation collect rows. ea returns an XML description of the
 * inputs and outputs.
 */
using System;
using System.Windows.Forms;

namespace rno150J {
  internal class QboEntityUpsert : QboEntityOperationBase, vb, Dp {
  	public void ht(XqY input)
		{
			Initialize(input);
			string operation = "";
			XGK language = (XGK) input.Bd("language.service");
			XCW query = language.BB("_query");
			XCW connection = language.BB("_connection");
			if (XUG.DB(connection.LP("companyid")))
				throw new XUW("The CompanyID must be specified in order to communicate with QuickBooks Online.");
			string table = query.LP("Table");
			// Transactions and entities are always added. Line items are added when there is no
			// entity id and updated when there is one.
			if (ObjectType.Equals("IPPTransaction") || ObjectType.Equals("IPPEntity"))
			{
				operation = "qbippAddObject";
				SetProperties(input, this, table);
				string includeColumns = BuildIncludeColumns(input, this, "*", table);
				Request.en("includecolumns", includeColumns);
			}
			else if (ObjectType.Equals("IPPLineItem"))
			{
				SetProperties(input, this, table);
				string includeColumns = BuildIncludeColumns(input, this, "*", table);
				Request.en("includecolumns", includeColumns);
				if (XUG.DB(input.Bg(this.EntityName + "id")))
				{
					operation = "qbippAddObject";
				}
				else
				{
					Request.en("id", input.Bg(this.EntityName + "id"));
					Request.en("billid", "");
					operation = "qbippUpdateObject";
				}
			}
			if (XUG.DB(operation))
				throw new XUW("The ObjectType must be IPPTransaction, IPPEntity, or IPPLineItem.");
			Results.Clear();
			((XqM) (object) input).aF(QboEntityOperationBase.Operations.r(operation), Request, this);
			// With a line key set, rows that carry a qb: value for it are handled with Q(0), and
			// rows that lack it with Q(m). Each time, m steps back so the index is revisited, and
			// the first row is never touched.
			if (!XUG.DB(LineKey))
			{
				LineKey = "qb:" + LineKey.ToLower();
				for (int m = 0; m < Results.c(); m++)
				{
					XeC row = (XeC) Results.D(m);
					if (!XUG.DB(row.y(LineKey)))
					{
						if (m > 0)
						{
							Results.Q(0);
							m--;
						}
					}
					else if (m > 0)
					{
						Results.Q(m);
						m--;
					}
				}
			}
			// The rewritten LineKey is not used here, because filtering by collection is off.
			this.PushResults(false);
		}
		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			a.CB("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
			a.CB("<input name='objecttype'      desc='The type of object. For instance, IPPTransaction or IPPEntity.' value='IPPTransaction, IPPEntity, IPPLineItem' required='true' />");
			a.CB("<input name='conn'            desc='The connection property.' />");
			a.CB("<input name='*'               desc='Inputs may vary for various operations.' />");
			a.CB("<output name='id'             desc='Id of the returned entity.' />");
			a.CB("<output name='*'              desc='Entities may be returned with many values.' />");
			a.CB("</rsb:info>");
			string c = a.ToString();
			return c;
		}
		public void he(XCW a)
		{
			XeC c = ((XCX) (object) a).K();
			Results.Add((object) c);
		}
		public QboEntityUpsert () {
		}
  }
}
