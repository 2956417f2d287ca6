/*
 * Generates an .rsd schema script for a named query and writes it into the Location folder. xy
 * makes two calls through the context under modes sapListQueries and sapGetQueryInfo. xi,
 * dispatched on that mode, builds a comma list of variant names from the first call and one MyIO
 * per field from the second. The script lists output-class fields as attrs and all others as
 * inputs, adds Workspace and Variant inputs, and checks any requested variant against the
 * collected list before the file is written.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using EvdeFen.Sap;
using EvdeFen.Sap.F;

namespace EvdeFen.Sap.F 
{
class sapadoCreateQuerySchema : Hex, sv, KT
{
	/// <summary>
	/// MyIO field descriptors in arrival order; the script keeps that order.
	/// </summary>
	Pbo fields = new Pbo();
	/// <summary>
	/// Comma-joined variant names appended by xi for this instance.
	/// </summary>
	string variants = "";
	string mode = "";

	public string dt()
	{
		string ret = "";
		return ret;
	}

	public void xy(Pyl cntxtdoit)
	{
		h(cntxtdoit);
		this.dnm.r(Tu.u, "CreateQuerySchema");
		string query = cntxtdoit.sz("query");
		string tablename = cntxtdoit.sz("tablename");
		// Without tablename the query name supplies the schema name and file name.
		if(As.Uz(tablename))
			tablename = query;

		string usergroup = cntxtdoit.sz("usergroup");

		if(query.IndexOf("*") > -1)
			throw HeA.N("CreateQuerySchema", "The query cannot contain a '*' when creating a schema for the query.");

		string location = this.dnm.nW("Location");
		if(As.Uz(location))
			throw HeA.N("CreateQuerySchema", "The Location connection property must be specified. The Location is the folder where schema files are created.");

		this.mode = "sapListQueries";
		((PyJ)cntxtdoit).nP(new HeW(), this.dnn, this);

		this.mode = "sapGetQueryInfo";
		((PyJ)cntxtdoit).nP(new HeF(), this.dnn, this);

		string schemadescription = cntxtdoit.sz("QueryDescription");
		if(schemadescription == null || schemadescription.Equals(""))
			schemadescription = "The SAP query " + query + ".";

		if(!location.EndsWith(PbH.N()))
			location += PbH.N();

		string name = As.PP(tablename);
		if(name.StartsWith("_"))
			name = PbT.U(name, 1);

		string filename = name + ".rsd";
		location += filename;
		StringBuilder resources = new StringBuilder();

		resources.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");

		resources.Append("  <api:info title=\"").Append(name).Append("\" other:version=\"").Append("20").Append("\" description=\"").Append(schemadescription).Append(".\">\n\n");

		resources.Append("    <!--You may add to or remove from the columns below.-->\n");

		// Ensures only one blank line goes before the first non-output field, even if outputs and
		// inputs interleave.
		bool sepInp = false;
		for(int i=0; i < this.fields.G(); i++)
		{
			MyIO xmlrow = (MyIO)this.fields.p(i);
			string otherAttr = "";
			string sizeAttrs = "";

			int[] ints1x = Fou.U(this.dnm, Fou.o(xmlrow.GetDataType()), null, null, null, false);
			// A positive field length wins over the type's default size from ints1x.
			int columnSize = xmlrow.length > 0 ? xmlrow.length : ints1x[0];
			int precision = ints1x[1];
			int scale = ints1x[2];

			if(!As.Uz(xmlrow.inputIndex))
				otherAttr = " other='" + xmlrow.inputIndex + "'";

			if(xmlrow.fieldClass.Equals("output"))
			{
				// For double/decimal outputs, precision is the length, scale the decimals and size
				// two more than the length: length 13, decimals 2 give size 15, precision 13,
				// scale 2.
				if(xmlrow.GetDataType().Equals("double") || xmlrow.GetDataType().Equals("decimal"))
				{
					scale = xmlrow.decimals;
					precision = xmlrow.length;
					columnSize = xmlrow.length + 2;
				}

				sizeAttrs = ll.a(Fou.o(xmlrow.GetDataType()), columnSize, precision, scale);
				resources.Append("    <attr name='")
					.Append(As.UP(xmlrow.name, false, true))
					.Append("' xs:type='")
					.Append(xmlrow.GetDataType())
					.Append("'")
					.Append(sizeAttrs)
					.Append(otherAttr)
					.Append(" description='")
					.Append(System.Security.SecurityElement.Escape(xmlrow.description.Equals("") ? xmlrow.name : xmlrow.description))
					.Append("' readonly='true'/>\n");
			}
			else
			{
				if(!sepInp)
				{
					resources.Append("\n");
					sepInp = true;
				}

				sizeAttrs = ll.a(Fou.o(xmlrow.GetDataType()), columnSize, precision, scale);
				resources.Append("    <input name='")
					.Append(As.UP(xmlrow.name, false, true))
					.Append("' xs:type='")
					.Append(xmlrow.GetDataType())
					.Append("'")
					.Append(sizeAttrs)
					.Append(otherAttr)
					.Append(" description='")
					.Append(System.Security.SecurityElement.Escape(xmlrow.description.Equals("") ? xmlrow.name : xmlrow.description))
					.Append("' readonly='true'/>\n");
			}
		}

		string variant = "";
		if(!As.Uz(cntxtdoit.sz("variant")))
			variant = As.Pd(cntxtdoit.sz("variant"));

		// Checked in order: a variant with no variants collected fails first, then a variant not
		// found in the list fails with the available names.
		if(!As.Uz(variant) && As.Uz(this.variants))
			throw HeA.N("CreateQuerySchema", "A variant cannot not be specified for this query. There are no variants available for the query.");

		if(!As.Uz(variant) && !this.variants.Contains(variant))
			throw HeA.N("CreateQuerySchema", "The specified variant is not available for this query. The available variants are the following: {0}.", As.Pj(this.variants));

		resources.Append("    <input name='Workspace' xs:type='string' description='The workspace to use when executing the query.' values='Global,Local' default='").Append(As.Uh(cntxtdoit.sz("Workspace"), "Global")).Append("'/>\n");
		// values lists every collected variant; a default appears only when a variant was given.
		resources.Append("    <input name='Variant' xs:type='string' description='The variant for the query.' values='").Append(this.variants).Append("'").Append(!As.Uz(variant) ? (" default='" + As.Pd(cntxtdoit.sz("variant")) + "'") : "").Append("/>\n");

		resources.Append("  </api:info>\n\n");

		resources.Append("  <api:set attr=\"usergroup\" value=\"").Append(usergroup).Append("\"/>");
		resources.Append("  \n\n");

		resources.Append("<api:script method='GET'>\n");

		resources.Append("  <api:set attr=\"queryname\" value=\"").Append(query).Append("\"/>\n");

		resources.Append("  <api:call op='sapadoExecuteQuery' out='outi'>\n");
		resources.Append("    <api:push item='outi'/>\n");
		resources.Append("  </api:call>\n");

		resources.Append("\n</api:script>\n\n\n");

		resources.Append("</api:script>");

		this.dnm.r(Tu.k, "CreateQuerySchema");
		bl.p(cntxtdoit, resources.ToString(), location, 2, false);

		cntxtdoit.dH("result", "success");
		cntxtdoit.dH("schemafile", location);
		cntxtdoit.dA("Schema: " + tablename + ".rsd", "The schema " + location + " was created.");
	}

	public void xi(PuP cntxtrow)
	{
		// Variant rows extend the list with a comma separator: rows V1 then V2 give "V1,V2".
		if(this.mode.Equals("sapListQueries"))
		{
			if(this.variants.Length > 0)
				this.variants = this.variants + "," + As.Pd(cntxtrow.RA("Variant"));
			else
				this.variants = As.Pd(cntxtrow.RA("Variant"));

			return;
		}

		MyIO xmlrow2 = new MyIO();
		xmlrow2.description = cntxtrow.RA("FieldDescription");
		xmlrow2.fieldClass = cntxtrow.RA("FieldClass");
		xmlrow2.inputIndex = cntxtrow.RA("FieldInputIndex");
		// Prefers FieldApiName over FieldName for the field name.
		if(!As.Uz(cntxtrow.RA("FieldApiName")))
			xmlrow2.name = As.PP(cntxtrow.RA("FieldApiName"));
		else
			xmlrow2.name = As.PP(cntxtrow.RA("FieldName"));

		xmlrow2.SetDataType(cntxtrow.RA("FieldType"));

		// Decimals and length are parsed only when supplied and otherwise stay 0, which makes xy
		// use the default size.
		if(!As.Uz(cntxtrow.RA("FieldDecimals")))
			xmlrow2.decimals = As.UM(cntxtrow.RA("FieldDecimals"));

		if(!As.Uz(cntxtrow.RA("FieldLength")))
			xmlrow2.length = As.UM(cntxtrow.RA("FieldLength"));

		this.fields.Add(xmlrow2);
	}

	internal sealed class MyIO
	{
		string dataType = "";
		public string description = "";
		public string name = "";
		public string fieldClass = "";
		public string inputIndex = "";
		public int length = 0;
		public int decimals = 0;

		public string GetDataType()
		{
			string ret = this.dataType;
			return ret;
		}

		public void SetDataType(string ABAPType)
		{
			this.dataType = MapDataType(ABAPType);
		}

		/// <summary>
		/// Lower-cases the type first, so "PackedDecimal" maps to double. date, time and integer
		/// map to themselves, float maps to double, and anything else becomes string.
		/// </summary>
		private string MapDataType(string ABAPType)
		{
			string ret = "";

			ABAPType = ABAPType.ToLower();

			if(ABAPType.Equals("date"))
				ret = "date";
			else if(ABAPType.Equals("time"))
				ret = "time";
			else if(ABAPType.Equals("integer"))
				ret = "integer";
			else if(ABAPType.Equals("packeddecimal") || ABAPType.Equals("float"))
				ret = "double";
			else
				ret = "string";

			return ret;
		}
	}
}

}
