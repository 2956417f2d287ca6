/*
 * Produces column metadata rows for one SharePoint list. The a method looks up the list through
 * F.S and, when the list is found, takes its internaltablename and basetemplate. It then clears H
 * and runs OG with this object as receiver, and ff stores each incoming field row in H. N reads
 * connection settings through F.Lv and filters the fields. For each kept field it emits a column
 * with a mapped data type, plus an optional _ID companion column. Repeated column names are then
 * renamed, and every column is written out in the order it was collected.
 */
using System;
using System.Collections.Generic;
using System.Web;
using rsb;
using rsbb;
using System.Management;
using beta;
using rsb0;
using rso2;
namespace draleRex
{
	internal class CyR : CnE, Rt, EQ
	{
		/// <summary>
		/// The two arrays are paired by index: MatchesReservedPair compares a display name and an
		/// internal name at the same position.
		/// </summary>
		private static string[] reservedDisplayNames = new string[] { "title" };
		private static string[] reservedInternalNames = new string[] { "title" };

		public void a(RSM context)
		{
			this.J(context);
			string listName = context.cQ("List");
			I.fM("List", context.cQ("List"));
			string baseTemplate = "";
			try
			{
				nn tables = this.F.S((string)null, (string)null, listName);
				if (tables.F(listName))
				{
					I.fM("list", tables.OB(listName, "internaltablename"));
					I.fM("query:table", tables.OB(listName, "internaltablename"));
					baseTemplate = tables.OB(listName, "basetemplate");
				}
			}
			catch (Exception ex)
			{
				// Any failure during the lookup is rethrown as a SharePoint Exception built from
				// CRg.J's text for it.
				throw Cxt.d("SharePoint Exception", CRg.J(ex), new object[0]);
			}
			if (LE.yp(listName))
			{
				I.fM("list", listName);
				I.fM("query:table", listName);
			}
			H.Clear();
			((RSP)context).OG(new Coh(), I, this);
			// When the lookup found nothing, baseTemplate stays empty, so none of the
			// DocumentLibrary special cases apply.
			N(listName, baseTemplate);
		}

		public void N(string listName, string baseTemplate)
		{
			RQE<RnJ> columns = new RQE<RnJ>();
			RhF<string, RQE<RnJ>> columnsByName = new RhF<string, RQE<RnJ>>();
			bool showHidden = LE.J(this.F.Lv("showhiddencolumns"), false);
			bool showPredefined = LE.J(this.F.Lv("showpredefinedcolumns"), true);
			bool useSimpleNames = LE.J(this.F.Lv("usesimplenames"), false);
			bool getLookupFields = LE.J(this.F.Lv("getlookupfields"), true);
			bool useDisplayNames = LE.J(this.F.Lv("usedisplaynames"), false);
			bool normalizeSchema = LE.J(this.F.Lv("normalizeschema"), false);
			bool createMultiLookupIdColumns = LE.J(this.F.Lv("createmultilookupidcolumns"), true);
			bool createIdColumns = LE.J(this.F.Lv("createidcolumns"), true);
			bool appendInternalName = LE.J(this.F.Lv("appendInternalName"), false);
			// With normalizeschema on, user and lookup fields get no main column, only their _ID
			// columns when createidcolumns is on.
			if (normalizeSchema)
			{
				getLookupFields = false;
			}
			string calculatedDataType = this.F.Lv("calculateddatatype");
			// Lowercased so that the default "Calculated" equals "calculated" at the type mapping,
			// which keeps the usual per-type mapping for calculated fields.
			if (LE.yp(calculatedDataType))
			{
				calculatedDataType = "Calculated";
			}
			calculatedDataType = calculatedDataType.ToLower();

			for (int i = 0; i < H.H(); i++)
			{
				RnJ field = (RnJ)H.g(i);
				bool isKey = LE.J(field.jj("iskey"), false);
				bool hidden = LE.J(field.jj("hidden"), false);
				bool fromBaseType = LE.J(field.jj("frombasetype"), false);
				int columnSize = LE.C(field.jj("columnsize"), 0);
				string columnName = field.jj("displayname");
				string internalName = field.jj("name");
				// Without display names, or when the display name fails the LE.yp check, the
				// internal name is used.
				if (LE.yp(columnName) || !useDisplayNames)
				{
					columnName = internalName;
				}
				// With display names on, a field whose display name matches a reserved entry under
				// RxL.p is dropped unless its internal name matches the paired entry as well. This
				// way a custom field shown as "Title" does not clash with the built-in one.
				if (useDisplayNames && MatchesReservedName(columnName) && !MatchesReservedPair(columnName, internalName))
				{
					continue;
				}
				// Key fields, and FileRef in a document library, are never removed by the hidden
				// or predefined-column settings.
				if (!isKey && !(baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref")))
				{
					if (hidden && !showHidden)
					{
						continue;
					}
					if (fromBaseType && !showPredefined)
					{
						continue;
					}
				}
				if (useSimpleNames)
				{
					columnName = LE.yt(columnName);
				}
				else
				{
					columnName = LE.yF(columnName);
				}
				string type = field.jj("type").ToLower();
				RnJ column = P.jE();
				// User and lookup fields get a main column only when getLookupFields is true;
				// every other type always gets one.
				if ((!type.Equals("user") && !type.Equals("lookup")) || getLookupFields)
				{
					column.fM("hidden", LE.yK(hidden));
					column.fM("other:frombasetype", LE.yK(fromBaseType));
					column.fM("other:datasourcedatatype", field.jj("type"));
					column.fM("other:displayname", columnName);
					if (baseTemplate.Equals("DocumentLibrary") && columnName.ToLower().Equals("fileref"))
					{
						column.fM("iskey", "true");
					}
					else
					{
						column.fM("iskey", LE.yK(isKey));
					}
					column.fM("isreadonly", LE.yK(LE.J(field.jj("readonly"), false)));
					column.fM("internalcolumnname", internalName);
					column.fM("columnname", columnName);
					column.fM("description", columnName + " of type " + field.jj("type"));
					// The order of the branches matters. For example, "calculated(number)" becomes
					// whatever calculateddatatype names when that setting is not "calculated", and
					// falls through to "double" otherwise.
					if (type.StartsWith("calculated") && !calculatedDataType.Equals("calculated"))
					{
						column.fM("systemdatatype", calculatedDataType);
					}
					else if (type.Equals("number") || type.Equals("calculated(number)") || type.Equals("currency") || type.Equals("calculated(currency)"))
					{
						column.fM("systemdatatype", "double");
					}
					else if ((type.Equals("integer") || type.Equals("counter")) && !listName.ToLower().Equals("calendar"))
					{
						column.fM("systemdatatype", "int");
					}
					else if (type.Equals("boolean"))
					{
						column.fM("systemdatatype", "boolean");
					}
					else if (type.Equals("datetime") || type.Equals("calculated(datetime)"))
					{
						column.fM("systemdatatype", "datetime");
					}
					else if (type.Equals("note"))
					{
						column.fM("systemdatatype", "string");
						column.fM("columnsize", int.MaxValue.ToString());
					}
					else if (type.Equals("text"))
					{
						column.fM("systemdatatype", "string");
						column.fM("columnsize", "255");
					}
					else
					{
						column.fM("systemdatatype", "string");
						if (columnSize > 0)
						{
							column.fM("columnsize", LE.yn(columnSize));
						}
					}
					// In a list named pages, the page content columns get size 10000, which
					// overrides the size set by the type mapping above.
					if (listName.ToLower().Equals("pages") && (LE.yt(columnName).ToLower().Equals("page_content") || LE.yt(columnName).ToLower().Equals("publishingpagecontent")))
					{
						column.fM("columnsize", "10000");
					}
					column.fM("IsNullable", LE.yK(!isKey));
					columns.Add(column);
					// Columns are grouped under their name. A new group is keyed on
					// other:displayname, which equals columnName at this point, so that repeated
					// names can be renamed later.
					if (columnsByName.u(columnName) != null)
					{
						columnsByName.u(columnName).Add(column);
					}
					else
					{
						RQE<RnJ> group = new RQE<RnJ>();
						group.Add(column);
						columnsByName.d(column.jj("other:displayname"), group);
					}
				}
				// Lookupmulti fields get an _ID column only when createmultilookupidcolumns is
				// true; lookup, user and taxonomy fields need only createidcolumns. A user field
				// "Author" of type "User" adds "Author_ID" with a data source type of "User_id".
				if (createIdColumns && ((type.Equals("lookupmulti") && createMultiLookupIdColumns) || type.Equals("lookup") || type.Equals("user") || type.Equals("taxonomyfieldtype")))
				{
					column = P.jE();
					// This changes columnName itself, and the new value is also used as the group
					// key below.
					columnName += "_ID";
					column.fM("hidden", LE.yK(hidden));
					column.fM("other:frombasetype", LE.yK(fromBaseType));
					column.fM("other:datasourcedatatype", field.jj("type") + "_id");
					column.fM("other:displayname", columnName);
					column.fM("iskey", LE.yK(isKey));
					column.fM("isreadonly", LE.yK(LE.J(field.jj("readonly"), false)));
					column.fM("internalcolumnname", internalName);
					column.fM("columnname", columnName);
					column.fM("description", "The id value of " + internalName + ".");
					column.fM("systemdatatype", "int");
					column.fM("IsNullable", LE.yK(!isKey));
					columns.Add(column);
					if (columnsByName.u(columnName) != null)
					{
						columnsByName.u(columnName).Add(column);
					}
					else
					{
						RQE<RnJ> group = new RQE<RnJ>();
						group.Add(column);
						columnsByName.d(column.jj("other:displayname"), group);
					}
				}
			}

			// In a group of three columns named "Status", the first stays "Status" and the others
			// become "Status2" and "Status3". A column marked frombasetype instead gets "_" plus
			// its internal name, even in first position, when both appendInternalName and display
			// names are on.
			Roa names = columnsByName.r();
			while (names.Mx())
			{
				string name = (string)names.MD();
				if (columnsByName.u(name).Y() > 1)
				{
					RQE<RnJ> group = columnsByName.u(name);
					for (int j = 0; j < group.Y(); j++)
					{
						RnJ column = group.sB(j);
						string uniqueName = column.jj("other:displayname");
						if (appendInternalName && useDisplayNames && LE.J(column.jj("other:frombasetype"), false))
						{
							uniqueName = uniqueName + "_" + column.jj("internalcolumnname");
						}
						else if (j > 0)
						{
							uniqueName = uniqueName + (j + 1);
						}
						column.fM("other:displayname", uniqueName);
						column.fM("columnname", uniqueName);
					}
				}
			}

			// The columns are written after renaming, so the output carries the unique names in
			// the order the fields were collected.
			Rot<RnJ> enumerator = columns.q();
			try
			{
				while (enumerator.MoveNext())
				{
					RnJ column = enumerator.Current;
					RnJ row = P.jT();
					row.jh("*");
					row.jG(column);
					P.ja();
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		public string y()
		{
			RxP info = new RxP();
			info.MO("<rsb:info                     desc='Executes a stored procedure.'>");
			info.MO("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MO("<output name='iskey'             desc='Boolean indicating if the column is a key.' />");
			info.MO("<output name='isreadonly'        desc='Boolean indicating if the column is read-only.' />");
			info.MO("<output name='columnname'        desc='The column name.' />");
			info.MO("<output name='description'       desc='Description of the column.' />");
			info.MO("<output name='systemdatatype'    desc='Data type of the column.' />");
			info.MO("<output name='hidden'            desc='Boolean indicating if the column is hidden.' />");
			info.MO("</rsb:info>");
			return info.ToString();
		}

		/// <summary>
		/// Checks the name against every reserved entry, with no early exit, and returns true if
		/// any entry matches under RxL.p.
		/// </summary>
		private bool MatchesReservedName(string displayName)
		{
			bool matches = false;
			for (int i = 0; i < reservedDisplayNames.Length; i++)
			{
				matches |= RxL.p(displayName, reservedDisplayNames[i]);
			}
			return matches;
		}

		private bool MatchesReservedPair(string displayName, string internalName)
		{
			bool matches = false;
			for (int i = 0; i < reservedDisplayNames.Length; i++)
			{
				matches |= RxL.p(displayName, reservedDisplayNames[i]) && RxL.p(internalName, reservedInternalNames[i]);
			}
			return matches;
		}

		public void ff(RnJ row)
		{
			// Rows whose iskey is true go through H.q at position 0; all other rows are appended
			// with Add.
			if (LE.J(row.jj("iskey"), false))
			{
				H.q(row, 0);
			}
			else
			{
				H.Add(row);
			}
		}

		public CyR()
		{
		}
	}
}
