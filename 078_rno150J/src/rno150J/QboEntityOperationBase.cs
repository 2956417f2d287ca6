/*
 * Shared base for QuickBooks entity operations. It prepares a request from the caller's input,
 * describes table columns as property triples and column lists, and pushes result rows back into
 * the input. Initialize must run first, because every other method reads the Input, Request,
 * EntityName, LineKey and CollectionIdName that it sets. SetProperties, BuildIncludeColumns and
 * BuildChildColumns each clear the shared Results list, run a sysresults query on a table through
 * the handler passed in, and then read Results. The handler is therefore expected to fill that
 * list, and each call discards what the previous one left.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace rno150J {
  internal class QboEntityOperationBase {
		protected internal void Initialize(XqY input)
		{
			Input = input;
			Request = input.BB();
			XUG.VV(input.Bn(), Request, false);
			this.EntityName = input.Bg("entityname");
			QboConnectionSettings.ApplyConnectionSettings(input, Request);
			XJY items = ((XqM) (object) input).p();
			XeC connection = items.b("_connection");
			if (XUG.DB(this.EntityName))
				throw new XUW("The EntityName must be specified to perform a delete.");
			ObjectType = input.Bg("objecttype");
			LineKey = input.Bg("linekey");
			// CollectionIdName falls back to LineId and is always copied into the request.
			if (!XUG.DB(input.Bg("collectionidname")))
				CollectionIdName = input.Bg("collectionidname");
			else
				CollectionIdName = "LineId";
			Request.en("collectionidname", CollectionIdName);
			if (XUG.DB(LineKey) && ObjectType.Equals("LineItem"))
				throw new XUW("LineKey must be specified if the ObjectType is LineItem.");
		}
		/// <summary>
		/// For each non-read-only column that has input values, one property#, propertytype# and
		/// propertyvalue# triple is written per value. A column without values that is the line key
		/// yields the id and two guid properties instead.
		/// </summary>
		protected internal void SetProperties(XqY input, Dp handler, string table)
		{
			XJY items = ((XqM) (object) input).p();
			Results.Clear();
			XCW query = input.BB();
			query.en("query:table", table);
			query.en("sysresults", "TRUE");
			query.en("connectionobject", QboConnectionSettings.GetConnectionObject(Input));
			((XqM) (object) Input).aF(new vl(), query, handler);
			XCW values = input.Bn();
			string[] aggregateColumns = new string[] {""};
			if (!XUG.DB(input.Bg("aggregatecolumns")))
				aggregateColumns = XUG.Cr(input.Bg("aggregatecolumns"), ",");
			for (int columnIndex = 0; columnIndex < Results.c(); columnIndex++)
			{
				XeC column = (XeC) Results.K(columnIndex);
				string columnName = column.y("columnname");
				bool isReadOnly = XUG.Ce(column.y("isreadonly"), false);
				string dataType = column.y("other:datasourcedatatype");
				columnName = XUG.K(columnName, "#", "");
				if (values.LY(columnName) != 0 && !isReadOnly)
				{
					for (int valueIndex = 0; valueIndex < values.LY(columnName); valueIndex++)
					{
						string propertyName = columnName;
						// Key columns are renamed to their select name and skipped unless XFY.i
						// accepts that name against "Id".
						bool isKey = XUG.Ce(column.y("iskey"), false);
						if (isKey)
						{
							propertyName = column.y("other:selectname");
							if (!XFY.i(propertyName, "Id"))
								continue;
						}
						for (int aggregateIndex = 0; aggregateIndex < aggregateColumns.Length; aggregateIndex++)
						{
							if (aggregateColumns[aggregateIndex].Equals(columnName))
								dataType = "aggregate";
						}
						string value = values.et(columnName, valueIndex);
						// List columns get a 1-based index suffix, so the second value of a column
						// named Tags is sent as Tags#2.
						if (XUG.Ce(column.y("islist"), false))
							propertyName = propertyName + "#" + (valueIndex + 1);
						Request.en("property#", propertyName);
						Request.en("propertytype#", dataType);
						if (dataType.Equals("date"))
						{
							Request.en("propertyvalue#", FormatDate(value));
						}
						else if (dataType.Equals("datetime"))
						{
							Request.en("propertyvalue#", FormatDateTime(value));
						}
						else
						{
							// The tag test ignores case. For the value "<Line>x</Line>" and
							// property Line, Length + 2 = 6 is the index just after "<Line>", and
							// 14 - 4 - 3 = 7 is the index where "</Line>" begins.
							if (dataType.Equals("aggregate") && value.ToLower().StartsWith("<" + propertyName.ToLower() + ">") && value.ToLower().EndsWith("</" + propertyName.ToLower() + ">"))
								value = XFY.E(value, propertyName.Length + 2, value.Length - propertyName.Length - 3);
							Request.en("propertyvalue#", value);
						}
					}
				}
				else if (!XUG.DB(LineKey) && columnName.Equals(LineKey) && !XUG.DB(input.Bg(this.EntityName + "id")) && !XUG.DB(input.Bg(CollectionIdName)) && !isReadOnly)
				{
					string entityId = input.Bg(this.EntityName + "id");
					string collectionId = input.Bg(CollectionIdName);
					Request.en("id", entityId);
					Request.en("property#", "Id");
					Request.en("propertytype#", "guid");
					Request.en("propertyvalue#", entityId);
					Request.en("property#", LineKey + "#1");
					Request.en("propertytype#", "guid");
					Request.en("propertyvalue#", collectionId);
				}
			}
		}
		/// <summary>
		/// Keeps, in metadata order, the columns named in the comma list columns, compared in lower
		/// case; "*" keeps every column.
		/// </summary>
		protected internal string BuildIncludeColumns(XqY input, Dp handler, string columns, string table)
		{
			XOW builder = new XOW();
			string[] requested = XUG.Cr(columns, ",");
			XJY items = ((XqM) (object) input).p();
			XeC connection = items.b("_connection");
			XAZ requestedNames = new XAZ();
			for (int n = 0; n < requested.Length; n++)
			{
				requestedNames.Add((object) requested[n].ToLower());
			}
			Results.Clear();
			XCW query = input.BB();
			query.en("query:table", table);
			query.en("sysresults", "TRUE");
			query.en("connectionobject", QboConnectionSettings.GetConnectionObject(Input));
			((XqM) (object) Input).aF(new vl(), query, handler);
			for (int t = 0; t < Results.c(); t++)
			{
				XeC column = (XeC) Results.K(t);
				string name = "";
				if (requestedNames.Contains((object) column.y("columnname").ToLower()) || requestedNames.Contains((object) "*"))
				{
					name = column.y("columnname");
					string dataType = column.y("other:datasourcedatatype");
					// For attr columns, the two parts XFY.E takes on either side of the last
					// underscore are joined with a dot.
					if (dataType.Equals("attr"))
					{
						string prefix = XFY.E(name, 0, name.LastIndexOf("_"));
						string suffix = XFY.E(name, name.LastIndexOf("_") + 1, name.Length);
						name = prefix + "." + suffix;
					}
					else if (column.y("columnname").Equals(CollectionIdName) && !requestedNames.Contains((object) LineKey.ToLower()))
					{
						requestedNames.Add((object) LineKey.ToLower());
					}
					else if (column.y("columnname").Equals(this.EntityName + "Id") && !requestedNames.Contains((object) "id"))
					{
						name = "Id";
					}
				}
				if (!name.Equals(""))
				{
					if (builder.j() == 0)
						builder.CB(name);
					else
						builder.CB("," + name);
				}
			}
			// Each aggregate column is paired by index with an entry of childtables. The search
			// looks for the name after a comma, and position + 1 skips that comma, so the name
			// itself is replaced by the child table's list columns.
			if (!XUG.DB(input.Bg("aggregatecolumns")))
			{
				String[] aggregateColumns = XUG.Cr(input.Bg("aggregatecolumns"), ",");
				String[] childTables = XUG.Cr(input.Bg("childtables"), ",");
				for (int n = 0; n < aggregateColumns.Length; n++)
				{
					int position = builder.ToString().IndexOf("," + aggregateColumns[n]);
					if (position > -1)
					{
						string childColumns = this.BuildChildColumns(input, handler, childTables[n]);
						builder.N(position + 1, position + 1 + aggregateColumns[n].Length);
						builder.w(position + 1, childColumns);
					}
				}
			}
			string result = builder.ToString();
			return result;
		}
		protected internal string BuildChildColumns(XqY input, Dp handler, string table)
		{
			XOW builder = new XOW();
			Results.Clear();
			XCW query = input.BB();
			query.en("query:table", table);
			query.en("sysresults", "TRUE");
			query.en("connectionobject", QboConnectionSettings.GetConnectionObject(Input));
			((XqM) (object) Input).aF(new vl(), query, handler);
			for (int g = 0; g < Results.c(); g++)
			{
				XeC column = (XeC) Results.K(g);
				bool isList = XUG.Ce(column.y("islist"), false);
				string name = "";
				if (isList)
					name = column.y("columnname");
				if (!name.Equals(""))
				{
					if (builder.j() == 0)
						builder.CB(name);
					else
						builder.CB("," + name);
				}
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// With filterByCollection set, a row is skipped when it has a LineKey value that differs
		/// from the input's collection id.
		/// </summary>
		public void PushResults(bool filterByCollection)
		{
			for (int c = 0; c < Results.c(); c++)
			{
				XeC row = (XeC) Results.K(c);
				if (filterByCollection && !XUG.DB(LineKey) && !XUG.DB(row.y(LineKey)) && !XUG.DB(Input.Bg(CollectionIdName)) && !row.y(LineKey).Equals(Input.Bg(CollectionIdName)))
					continue;
				XAZ attributes = row.f("qb:*");
				if (attributes.c() > 0)
				{
					for (int f = 0; f < attributes.c(); f++)
					{
						string attribute = (string) attributes.D(f);
						// Attributes ending in Aggregate have their values, from position 1
						// onwards, joined into one string. The 3 passed to XFY.A is the length of
						// the qb: prefix.
						if (attribute.EndsWith("Aggregate"))
						{
							string combined = "";
							for (int l = 1; l < row.X(attribute); l++)
							{
								combined += row.r(attribute, l);
							}
							Input.nh(XFY.A(attribute, 3), combined);
						}
						else
						{
							// The qb:id value is also written as EntityName plus "id", for example
							// Invoiceid for an Invoice entity.
							if (attribute.ToLower().Equals("qb:id"))
								Input.nh(this.EntityName + "id", row.r(attribute, 1));
							Input.nh(XFY.A(attribute, 3), row.r(attribute, 1));
						}
					}
				}
				else if (this.EntityName.Equals("Entitlement"))
				{
					XeC output = ((XCX) (object) Input.Be()).K();
					output.i(row.v());
				}
				Input.BL();
			}
		}
		protected internal string FormatDate(string a)
		{
			string c = "yyyy-MM-dd";
			string d = XUG.z(a, "", c);
			return d;
		}
		/// <summary>
		/// Like FormatDate, but the .NET pattern adds the time and a zzz offset such as +02:00.
		/// </summary>
		protected internal string FormatDateTime(string a)
		{
			string c = "yyyy-MM-dd'T'HH:mm:sszzz";
			string d = XUG.z(a, "", c);
			return d;
		}
		protected internal XAZ Results = new XAZ();
		protected internal XqY Input = null;
		protected internal XCW Request = null;
		protected internal string EntityName = "";
		protected internal string ObjectType = "";
		protected internal string Reserved = "";
		protected internal string CollectionIdName = "";
		protected internal string LineKey = "";
		public QboEntityOperationBase () {
    }
	  protected internal static XFA Utilities = new XFA();
	  protected internal static int DefaultPageSize = 500;
	  /// <summary>
	  /// Subclasses resolve their operation through this lookup; the upsert uses it for
	  /// qbippAddObject or qbippUpdateObject.
	  /// </summary>
	  protected internal static XRb Operations = new XRb();

  }
}
