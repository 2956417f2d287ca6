/*
 * Generates an RSD schema file that describes the columns of a Restlet's paged search result. oo
 * checks the request and connection settings, then runs the request through D with this instance
 * as the handler. Each field passed to ME appends one or two attr lines to schemaAttributes and
 * raises columnCount, using fieldNames and nameDupes to keep names distinct. When the run ends, oo
 * wraps the collected attributes in an api:script that replays the Restlet call and saves it in
 * the Location folder. The static helpers format single attribute lines and map NetSuite field
 * types to schema types.
 */
using System;
namespace dno200d
{
internal class eAU : eAA, LF, qj
{
private const string AttributeFormat = "    <attr name=\"{0}\" desc=\"{1}\" xs:type=\"{2}\" {3} other:localpath=\"{4}\" {5}/>";

public void oo(wvy request) {
e(request);
bool allowed = c.FD(LG.f);

if (!allowed)
{
// When c.FD returns false for LG.f, the operation is refused before any request parameter is read.
throw tP.n("CreateSchemaStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "CreateRestletSchema" });
}
// useDecimal must be settled before the run, because ME passes it to Y to choose decimal or double
// for currency, float and percent fields.
useDecimal = c.QJ(evh.pg, useDecimal);
string tableName = request.HN("tablename");
if (Av.ky(tableName))
{
throw evU.q("500", "Please specify a table name to save the reslet schema with.", new object[0]);
}
tableName = Av.eO(tableName);
string description = request.HN("description");
if (Av.ky(description))
{
description = "The Restlet table " + tableName + ".";
}
string location = c.io("Location");
if (Av.ky(location))
{
throw evU.q("CreateSavedSearchSchema", "The Location connection string property must be set. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
}
eAA.F(request, cmp, 0);
string deploymentNum = request.HN("deploymentnum");
string scriptId = request.HN("scriptid");
string searchId = request.HN("searchid");
// The request can override useLabels and flattenSelects, with the field values as the second
// argument. Both must be fixed before D runs, since ME reads them for every field.
useLabels = Av.VB(request.HN("uselabels"), useLabels);
flattenSelects = Av.VB(request.HN("flattenSelects"), flattenSelects);

eAA.FF(c, cmp);

try
{
// D gets this instance as its handler, so schemaAttributes and columnCount fill up while it runs.
// An io error whose text contains INVALID_PAGE_RANGE becomes the zero-results message, and any
// other io error propagates.
this.D(new evm(), request, cmp, this);
}
catch (io ex)
{
//the restlet returned 0 records. we'll throw an error
if (Av.cW(ex).Contains("INVALID_PAGE_RANGE"))
{
throw evU.q("500", "There were 0 results returned from the Restlet. A schema can only be created if there is at least 1 result.", new object[0]);
}
else
{
throw ex;
}
}
// If the run finishes without passing a field to ME, columnCount stays at zero and no schema is
// written.
if (this.columnCount == 0)
{
throw evU.q("500", "Unable to read the Restlet response. Only restlets that return a paged search result are supported at this time.", new object[0]);
}

// Path.Combine joins Location and the table name with the platform separator, so "schemas" and
// "Orders" give schemas/Orders.rsd.
string fileName = System.IO.Path.Combine(location, tableName + ".rsd");
wyt script = new wyt();
script.bd("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
script.bd("  <api:info title=\"" + Av.eD(tableName) + "\" other:version=\"20\" description=\"" + Av.eD(description) + "\">\r\n\r\n");
// The attr lines that ME collected go inside api:info, so the file's column list matches the
// sampled Restlet output.
script.bd(this.schemaAttributes);
script.bd("  </api:info>\r\n\r\n");
// searchid, scriptid and deploymentnum are stored as api:set values, so the GET script can later
// call netsuiteadoExecuteRestlet with the same Restlet arguments.
script.bd("  <api:set attr=\"searchid\" value=\"" + Av.eD(searchId) + "\"/>\r\n");
script.bd("  <api:set attr=\"scriptid\" value=\"" + Av.eD(scriptId) + "\"/>\r\n");
script.bd("  <api:set attr=\"deploymentnum\" value=\"" + Av.eD(deploymentNum) + "\"/>\r\n\r\n");
script.bd("<api:script method='GET'>\r\n");
script.bd("  <api:call op='netsuiteadoExecuteRestlet'>\r\n");
script.bd("    <api:push/>\r\n");
script.bd("  </api:call>\r\n");
script.bd("\r\n</api:script>\r\n\r\n\r\n");
script.bd("</api:script>");

Av.t(cmo, script.ToString(), fileName, false);
cmo.MK("result", "success");
cmo.MK("schemafile", fileName);
// This counts schema columns, not fields: a GROUP summary or a flattened select adds two.
cmo.MK("columns", "" + this.columnCount);
cmo.MJ("Schema: " + tableName + ".rsd", "The schema " + fileName + " was created.");
    }
    public string oJ() {
string result = "";
return result;
}
/// <summary>
/// Turns one field description into attr lines. A non-empty summary marks an aggregated field:
/// GROUP gives a text/value pair, COUNT an int, SUM and AVERAGE a double, and any other summary a
/// string. Without a summary, a select field with flattenSelects on becomes a text/value pair, and
/// every other field gets one column typed by Y. A blank line follows each field's output.
/// </summary>
public void ME(whK field) {
string type = field.HL("type");
int[] stringIndexes = zL.K(c, 16, null, null, null, false);

if (!Av.ky(field.HL("summary")))
{
// The qualified name is wrapped in parentheses and made unique through p. With flattenSelects on,
// field amount under join item becomes "([item.amount]/)", and a root field becomes "(amount)".
string name = p("(" + q(field, this.flattenSelects, false, this.nameDupes) + ")", this.nameDupes);
string summary = field.HL("summary");
//group
if (summary.Equals("GROUP"))
{
X(this.schemaAttributes, summary, name, this.fieldNames, this.useLabels, field, stringIndexes);
this.columnCount += 2;
}
else
{
string dataType = "string";
if (summary.Equals("COUNT"))
{
dataType = "int";
}
else if (summary.Equals("SUM") || summary.Equals("AVERAGE"))
{
dataType = "double";
}

int[] indexes = zL.K(c, zL.Y(dataType), null, null, null, false);
w(this.schemaAttributes, summary, name, this.fieldNames, this.useLabels, field, indexes, dataType);
this.columnCount++;
}
}
//not aggregated
else
{
if (!Av.ky(type) && type.Equals("select") && this.flattenSelects)
{
string nameQualified = q(field, this.flattenSelects, false, this.nameDupes);
y(this.schemaAttributes, this.fieldNames, this.useLabels, field, stringIndexes, nameQualified);
this.columnCount += 2;
}
else
{
string dataType = Y(field.HL("type"), this.useDecimal);
int[] indexes = zL.K(c, zL.Y(dataType), null, null, null, false);
G(this.schemaAttributes, this.fieldNames, this.useLabels, field, indexes, dataType, this.flattenSelects, this.nameDupes);
this.columnCount++;
}
}
this.schemaAttributes.bd("\r\n");
    }
/// <summary>
/// Writes the two string columns of a GROUP summary, named from the label or name plus _text and
/// _value. Both have the description summary+name and differ only in localpath. For summary GROUP
/// and name (amount), the paths are GROUP(amount)/text and GROUP(amount)/value.
/// </summary>
public static void X (wyt builder, string summary, string name, xix<string> fields, bool useLabel, whK def, int[] cidx)
		{
		//first column - TEXT
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, (useLabel ? Av.eO(def.HL("label")) : def.HL("name")) + "_text", true), false, true),
			summary + name,
			"string",
			Uj.r(16, cidx[0], cidx[1], cidx[2]),
			summary + name + "/text",
			"" }));
		builder.bd("\r\n");
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, (useLabel ? Av.eO(def.HL("label")) : def.HL("name")) + "_value", true), false, true),
			summary + name,
			"string",
			Uj.r(16, cidx[0], cidx[1], cidx[2]),
			summary + name + "/value",
			"" }));
		}
/// <summary>
/// Writes one aggregated column named summary, underscore, then label or name, such as SUM_amount.
/// The type is converted through zL.Y for the Uj.r part, so cidx must come from the same type.
/// </summary>
public static void w (wyt builder, string summary, string name, xix<string> fields, bool useLabel, whK def, int[] cidx, string type)
		{
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, summary + "_" + (useLabel ? Av.eO(def.HL("label")) : def.HL("name")), true), false, true),
			summary + name,
			type,
			Uj.r(zL.Y(type), cidx[0], cidx[1], cidx[2]),
			summary + name,
			"" }));
		}
/// <summary>
/// Flattens a select field into _text and _value string columns. Their localpaths add ".0.text" and
/// ".0.value" to the qualified name, for example [item.class]/.0.text.
/// </summary>
public static void y (wyt builder, xix<string> fields, bool useLabel, whK def, int[] cidx, string nameQualified)
		{
		//first column - TEXT
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, (useLabel ? Av.eO(def.HL("label")) : def.HL("name")) + "_text", true), false, true),
			def.HL("name"),
			"string",
			Uj.r(16, cidx[0], cidx[1], cidx[2]),
			nameQualified + ".0.text",
			"" }));
		builder.bd("\r\n");
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, (useLabel ? Av.eO(def.HL("label")) : def.HL("name")) + "_value", true), false, true),
			def.HL("name"),
			"string",
			Uj.r(16, cidx[0], cidx[1], cidx[2]),
			nameQualified + ".0.value",
			"" }));
		}
/// <summary>
/// Writes a plain field as one column. Its localpath comes from C, which forwards to q without
/// renaming, and its trailing options come from B: a percent field gets other:ispercent, and an
/// unflattened select gets other:isaggregate.
/// </summary>
public static void G (wyt builder, xix<string> fields, bool useLabel, whK def, int[] cidx, string type, bool useKey, wwF<string, string> nameDupes)
		{
		builder.bd(Av.PJ(AttributeFormat, new string[] {
			Av.Ag(Av.F(fields, useLabel ? Av.eO(def.HL("label")) : def.HL("name"), true), false, true),
			def.HL("name"),
			type,
			Uj.r(zL.Y(type), cidx[0], cidx[1], cidx[2]),
			C(def, useKey, nameDupes),
			B(def, useKey) }));
		}
/// <summary>
/// Any type not matched below, such as select or text, falls back to string. s picks decimal over
/// double for currency, float and percent, so currency gives decimal while useDecimal is true.
/// </summary>
public static string Y (string b, bool s)
		{
		string d = "string";
		//
		if (b.Equals("date"))
			{
				d = "date";
			}
		//
		else if (b.Equals("datetime") || b.Equals("datetimetz"))
			{
				
				d = "datetime";
			}
		else if (b.Equals("timeofday"))
			{
				
				d = "time";
			}
		//
		else if (b.Equals("currency") || b.Equals("float") || b.Equals("percent"))
			{
				
				d = s ? 	"decimal" : "double";
			}
		else if (b.Equals("integer"))
			{
				//- integer (integer numbers)
				d = "int";
			
			}
		else if (b.Equals("checkbox"))
			{
				//- checkbox (check-box, where the value is either checked or not checked)
				
				
				d = "boolean";
			}
		//
		return d;
		}
public static string C(whK def, bool qualifiedKey, wwF<string, string> nameDupes)
		{
		string b = q(def, qualifiedKey, false, nameDupes);
		return b;
		}
/// <summary>
/// Builds the localpath key for a field. With a join, qualifiedKey gives "[join.name]/" and
/// otherwise "join.name", while a root field yields just its name. outputName sends the name
/// through p, which records it in nameDupes. For keyed joins, p sees the text before the closing
/// "]/" is added.
/// </summary>
public static string q( whK def, bool qualifiedKey, bool outputName, wwF<string, string> nameDupes)
		{
		string nameQualified = "";
		//if this is the root group, don't add anything to the name
		if (!Av.ky(def.HL("join")))
			{
			if (!qualifiedKey)
				{
				nameQualified = outputName ? p(def.HL("join") + "." + def.HL("name"), nameDupes) : def.HL("join") + "." + def.HL("name");
				}
			else
				{
				nameQualified = (outputName ? p("[" + def.HL("join") + "." + def.HL("name"), nameDupes) : "[" + def.HL("join") + "." + def.HL("name")) +"]/";
				}
			}
		else
			{
			nameQualified = outputName ? p(def.HL("name"), nameDupes) : def.HL("name");
			}
		//
		return nameQualified;
		}
public static string B (whK def, bool flattenSelects)
		{
		string type = def.HL("type");
		string options = ("");
		//
		if (!Av.ky(type))
			{
			if (type.Equals("percent"))
				{
				options = "other:ispercent=\"true\" ";
				}
			else if (type.Equals("select") && !flattenSelects)
				{
				options = "other:isaggregate=\"true\" ";
				}
			}
		//
		return options;
		}
/// <summary>
/// Makes a name unique regardless of case. If "amount" is recorded and "amount_1" is not, "Amount"
/// returns "Amount_1" and "amount_1" is recorded. The result keeps the caller's casing, while
/// nameDupes holds lowercase keys. Suffixes start at _1 and rise until a free one is found.
/// </summary>
public static string p (string name, wwF<string, string> nameDupes)
		{
		//appand _2, _3 to the end of the field if that field name is already in the dictionary
		string lowerName = name.ToLower();
		if (nameDupes.Contains(lowerName))
			{
			int cnt = 1;
			//
			while (true)
				{
				if (!nameDupes.ContainsKey(lowerName + "_" + cnt))
					{
					name += "_" + cnt;
					lowerName = lowerName + "_" + cnt;
					break;
					}
				//
				cnt++;
				}
			}
		//put this name in the dictionary
		nameDupes.q(lowerName, lowerName);
		
		return name;
		}
/// <summary>
/// Checked after the run: zero means no field reached ME.
/// </summary>
private int columnCount = 0;
private bool useLabels = true;
private bool flattenSelects = true;
private bool useDecimal = true;
//the output written to RSD
private wyt schemaAttributes  = new wyt();
//fields already output
private xix<string> fieldNames= new xix<string>();
//the name dupe dictionary
private wwF<string, string> nameDupes = new wwF<string, string>();
}
}
