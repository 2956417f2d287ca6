/*
 * Generates a schema script for a remote function and writes it under the Location connection
 * property. xy makes three calls through the context in a fixed order, setting mode before each,
 * and xi routes every returned row by that mode: in FunctionInfo mode rows become MyIO request or
 * response parameters, otherwise they collect in rows. After the interface call, finish splits the
 * rows into outputParams, inputFields and tableParams. Their structure names are queued as
 * "Tables#" entries for the field-description call, whose rows readFieldInfo merges back. The
 * script then takes a View (.rsd) or other (.rsb) layout, chosen by schematype.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using EvdeFen.Sap;
using EvdeFen.Sap.F;

namespace EvdeFen.Sap.F 
{
class sapadoCreateFunctionSchema : Hex, sv, KT
{
	/// <summary>
	/// Export-class scalar parameters from finish, plus the per-table field copies readFieldInfo
	/// appends; re-sorted by output name before any layout uses it.
	/// </summary>
	PbN<Hex.IO> outputParams = new PbN<Hex.IO>();
	/// <summary>
	/// Structured parameters keyed by their structure name (y); parameters sharing one structure
	/// share one list.
	/// </summary>
	Pdb<string, PbN<Hex.IO>> tableParams = new Pdb<string, PbN<Hex.IO>>();
	/// <summary>
	/// Import-class structure fields keyed by FIELDNAME (E); readFieldInfo fills in their lengths,
	/// text and type.
	/// </summary>
	Pdb<string, Hex.IO> inputFields = new Pdb<string, Hex.IO>();
	/// <summary>
	/// Upper-cased names from the returntables input; an empty list means finish applies no name
	/// filter.
	/// </summary>
	PbN<string> returnTables = new PbN<string>();
	/// <summary>
	/// Raw rows that xi collects outside FunctionInfo mode; cleared before the first call and again
	/// before the field-description call, so each parser sees only its own call's rows.
	/// </summary>
	PbN<PuP> rows = new PbN<PuP>();
	PbN<MyIO> responseParams = new PbN<MyIO>();
	PbN<MyIO> requestParams = new PbN<MyIO>();
	/// <summary>
	/// finish reads this, but xy assigns it from schematype only after finish has run, so finish
	/// sees the value held before this call ("View" on a new instance).
	/// </summary>
	string schemaType = "View";
	/// <summary>
	/// xi dispatches on this value, so xy must set it before each call through the context.
	/// </summary>
	string mode = "";

	public string dt()
	{
		string ret = "";
		return ret;
	}

	public void xy(Pyl ctxt)
	{

		h(ctxt);
		this.dnm.r(Tu.u, "CreateFunctionSchema");

		string location = this.dnm.nW("Location");
		if(As.Uz(location))
			throw HeA.N("CreateFunctionSchema", "The Location connection property must be specified. The Location is the folder where schema files are created.");

		this.rows.Clear();
		// FunctionInfo rows become MyIO objects in requestParams/responseParams rather than raw
		// rows.
		this.mode = "FunctionInfo";

		string function = ctxt.sz("function");
		this.dnn.OO("Function", function);

		((PyJ)ctxt).nP(new Hgb(), this.dnn, this);

		this.mode = "FunctionCall";
		
		// Asks for the function's interface; its rows arrive in FunctionCall mode and are parsed
		// by finish.
		this.dnn.OO("Function", "RFC_GET_FUNCTION_INTERFACE");
		this.dnn.OO("param:FUNCNAME", function);
		this.dnn.OO("param:NONE_UNICODE_LENGTH", "X");

		((PyJ)ctxt).nP(new HgK(), this.dnn, this);

		if(!As.Uz(ctxt.sz("returntables")))
		{
			// Each entry is upper-cased; an entry "*" empties the list and ends the loop, so
			// entries A,*,B leave returnTables empty, meaning no filter.
			string[] returntables = As.Pd(ctxt.sz("returntables"), ",");
			for(int i=0; i < returntables.Length; i++)
			{
				if(returntables[i].Equals("*"))
				{
					this.returnTables.Clear();
					break;
				}
				else
					this.returnTables.Add(returntables[i].ToUpper());
			}
		}

		// Must follow both the interface call and the returntables step, because finish's filter
		// reads returnTables.
		finish(this.rows);

		this.schemaType = As.Uh(ctxt.sz("schematype"), "StoredProcedure");
		string schemadescription = ctxt.sz("FunctionDescription");
		if(schemadescription == null || schemadescription.Equals(""))
			schemadescription = "The SAP table for function " + function;

		if(!location.EndsWith(PbH.N()))
			location += PbH.N();

		string name = As.PP(function);
		if(name.StartsWith("_"))
			name = PbT.U(name, 1);

		// View gives .rsd and any other type .rsb; location becomes the full path, reported in the
		// results, while bl.p below receives only filename.
		string filename = name + (this.schemaType.Equals("View") ? ".rsd" : ".rsb");
		location += filename;

		StringBuilder resources = new StringBuilder();

		// Queues one "Tables#" entry per distinct structure, first from input fields then from
		// table-parameter keys; tnames spans both loops, so an input field and a table parameter
		// that both use structure S yield a single S.
		PbN<string> tnames = new PbN<string>();
		for(PbR enu = this.inputFields.w(); enu.Wt(); )
		{
			string key = (string)enu.Wy();
			Hex.IO outputp = this.inputFields.f(key);

			if(tnames.Contains(outputp.y))
				continue;

			this.dnn.OO("Tables#", outputp.y);
			tnames.Add(outputp.y);
		}

		for(PbR enu = this.tableParams.w(); enu.Wt(); )
		{
			string key = (string)enu.Wy();
			if(tnames.Contains(key))
				continue;

			this.dnn.OO("Tables#", key);
			tnames.Add(key);
		}

		// Third call: describes the fields of every queued structure; readFieldInfo parses those
		// rows.
		this.mode = "GetFieldInfo";
		this.rows.Clear();
		((PyJ)ctxt).nP(new Hem(), this.dnn, this);
		readFieldInfo(this.rows);
		// Sorted only after readFieldInfo, since that step appends the per-table copies.
		this.outputParams = sortByName(this.outputParams);

		if(PbT.w(this.schemaType, "View"))
		{
			resources.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
			resources.Append("  <api:info title=\"").Append(name).Append("\" other:version=\"").Append("20").Append("\" description=\"").Append(System.Security.SecurityElement.Escape(schemadescription)).Append(".\">\r\n\r\n");

			foreach(MyIO xmlrow1 in this.responseParams)
			{
				// ints1x holds the three size numbers passed to ll.a for this response parameter's
				// type.
				int[] ints1x = Fou.U(this.dnm, Fou.o(xmlrow1.dataType), null, null, null, false);
				resources.Append("    <attr name='")
					.Append(As.UP(xmlrow1.name, false, true))
					.Append("' xs:type='")
					.Append(xmlrow1.dataType)
					.Append(ll.a(Fou.o(xmlrow1.dataType), ints1x[0], ints1x[1], ints1x[2]))
					.Append(" description='' readonly='false'/>\r\n");
			}

			// Input fields are written as string attrs sized by their length n, carrying the
			// datatype and ABAP type in other: attributes.
			for(PbR enu = this.inputFields.w(); enu.Wt(); )
			{
				string key = (string)enu.Wy();
				Hex.IO outputp = this.inputFields.f(key);
				string other = "' other:datatype='" + outputp.p + "' other:abaptype='" + outputp.V;

				resources.Append("    <attr name='")
					.Append(As.UP(outputp.w, false, true))
					.Append("' xs:type='string' ")
					.Append(ll.a(16, outputp.n, 0, 0))
					.Append(" description='")
					.Append(System.Security.SecurityElement.Escape(As.Uz(outputp.A) ? outputp.w : outputp.A))
					.Append(other)
					.Append("' readonly='false'/>\r\n");
			}

			// Collects each distinct table name C in first-seen order for the input_tables value
			// below.
			PbN<string> viewTables = new PbN<string>();
			for(int i=0; i < this.outputParams.p(); i++)
			{
				Hex.IO outputp = this.outputParams.h(i);
				int[] ints1x = Fou.U(this.dnm, 16, null, null, null, false);
				string csa = ll.a(16, ints1x[0], ints1x[1], ints1x[2]);
				string t = "' other:datatype='" + outputp.p + "' other:abaptype='" + outputp.V + "' other:fieldname='" + outputp.w + "' other:tablename='" + outputp.C;
				// Name is built from C and w the same way sortByName builds its key, with a
				// trailing '#'.
				resources.Append("    <attr name='")
					.Append(!As.Uz(outputp.C) ? As.UP(outputp.C + "_" + outputp.w, false, true) : As.UP(outputp.w, false, true))
					.Append("#' xs:type='string' description='")
					.Append(System.Security.SecurityElement.Escape(As.Uz(outputp.A) ? outputp.w : outputp.A))
					.Append("' readonly='false" + csa + t + "'/>\r\n");

				if(!viewTables.Contains(outputp.C))
					viewTables.Add(outputp.C);
			}

			resources.Append("\r\n");

			foreach(MyIO xmlrow in this.requestParams)
			{
				resources.Append("    <input name='")
					.Append(As.UP(xmlrow.name, false, true))
					.Append("' xs:type='string' columnsize='")
					.Append(xmlrow.columnLength)
					.Append("' description='' readonly='false'/>\r\n");
			}

			// Joins viewTables with commas and no leading comma: tables X and Y give "X,Y".
			PbZ set_in_tables = new PbZ();
			foreach(string tname in viewTables)
			{
				if(set_in_tables.o() > 0)
					set_in_tables.vE(",");

				set_in_tables.vE(tname);
			}

			resources.Append("  </api:info>\r\n\r\n");

			resources.Append("  <api:set attr=\"input_tables\" value=\"" + set_in_tables.ToString() + "\"/>\r\n\r\n");

			resources.Append("<api:script method='GET'>\r\n");

			resources.Append("  <api:set attr='function' value='" + function + "'/>\r\n");
			// Writes "*" when the returntables input is unset.
			resources.Append("  <api:set attr='returntables' value='" + (As.Uz(ctxt.sz("returntables")) ? "*" : As.Pd(ctxt.sz("returntables"))) + "'/>\r\n");
			resources.Append("  <api:set attr='schematype' value='" + this.schemaType + "'/>\r\n");

			resources.Append("  <api:call op='sapadoExecuteFunction'>\r\n");
			resources.Append("    <api:push/>\r\n");
			resources.Append("  </api:call>\r\n");

			resources.Append("</api:script>\r\n\r\n\r\n");

			resources.Append("</api:script>");
		}
		else
		{
			// Stored-procedure layout: request parameters and class-T tables become inputs;
			// response parameters and outputParams become outputs.
			resources.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");

			resources.Append("  <api:info title=\"" + name + "\" description=\"" + System.Security.SecurityElement.Escape(schemadescription) + ".\">\r\n\r\n");
			resources.Append("");

			foreach(MyIO xmlrow in this.requestParams)
			{
				resources.Append("    <input name='")
					.Append(xmlrow.name)
					.Append("' xs:type='string'")
					.Append("   description='The input parameter " + xmlrow.name + ".'")
					.Append(" readonly='false'/>\r\n");
			}

			for(PbR enu = this.tableParams.w(); enu.Wt(); )
			{
				string tname1 = (string)enu.Wy();
				PbN<Hex.IO> outputps = this.tableParams.f(tname1);

				foreach(Hex.IO outputp in outputps)
				{
					if(outputp.K.Equals("T"))
					{
						resources.Append("    <input name='")
							.Append(outputp.w)
							.Append("' xs:type='string'")
							.Append("   description='The table " + outputp.w + ".'")
							.Append(" readonly='false' other:tablename='" + outputp.C + "'/>\r\n");
					}
				}
			}

			resources.Append("\r\n");

			resources.Append("");

			foreach(MyIO xmlrow in this.responseParams)
			{
				resources.Append("    <output name='")
					.Append(xmlrow.name)
					.Append("' xs:type='")
					.Append(xmlrow.dataType)
					.Append("' columnsize='")
					.Append(xmlrow.columnLength)
					.Append("'")
					.Append(" description='' readonly='false'/>\r\n");
			}

			for(int i = 0; i < this.outputParams.p(); i++)
			{
				Hex.IO outputp = this.outputParams.h(i);
				string attr_string = "";
				string abap_type = outputp.T();

				if(outputp.K.Equals("I"))
					continue;

				// Size attributes depend on the type: ABAP types C and N use LENG (M); string uses
				// INTLEN (n); int, double and decimal use n for both size and precision and H for
				// scale; other types use the values from Fou.U.
				if(outputp.V.Equals("C") || outputp.V.Equals("N"))
					attr_string = ll.a(Fou.o(abap_type), outputp.M, 0, 0);
				else if("string".Equals(abap_type))
					attr_string = ll.a(16, outputp.n, 0, 0);
				else if("int".Equals(abap_type) || "double".Equals(abap_type) || "decimal".Equals(abap_type))
					attr_string = ll.a(Fou.o(abap_type), outputp.n, outputp.n, outputp.H);
				else
				{
					int[] ints1x = Fou.U(this.dnm, Fou.o(abap_type), null, null, null, false);
					attr_string = ll.a(Fou.o(abap_type), ints1x[0], ints1x[1], ints1x[2]);
				}

				// Output name joins table name C and field w with an underscore, matching the sort
				// key.
				resources.Append("    <output name='")
					.Append(!As.Uz(outputp.C) ? outputp.C + "_" + outputp.w : outputp.w)
					.Append("' xs:type='")
					.Append(abap_type)
					.Append("' description='")
					.Append(System.Security.SecurityElement.Escape(As.Uz(outputp.A) ? outputp.w : outputp.A))
					.Append("' readonly='false")
					.Append(attr_string + " other:tablename='" + outputp.C + "'/>\r\n");
			}

			resources.Append("  </api:info>\r\n\r\n");

			resources.Append("  <api:set attr='function' value='" + function + "'/>\r\n");

			resources.Append("  <api:call op='sapadoExecuteFunction'>\r\n");
			resources.Append("    <api:push/>\r\n");
			resources.Append("  </api:call>\r\n");

			resources.Append("</api:script>");
		}

		this.dnm.r(Tu.k, "CreateFunctionSchema");

		bl.p(ctxt, resources.ToString(), filename, 2, false);

		// Results: result, schemafile with the full path, and a message naming the schema file.
		ctxt.dH("result", "success");
		ctxt.dH("schemafile", location);
		ctxt.dA("Schema: " + function + (this.schemaType.Equals("View") ? ".rsd" : ".rsb"), "The schema " + location + " was created.");

	}

	public void xi(PuP msg)
	{
		// FunctionInfo rows are kept only when ParamType is RESPONSE or REQUEST; any other type is
		// dropped.
		if(this.mode.Equals("FunctionInfo"))
		{
			MyIO xmlrow = new MyIO(msg);
			if(xmlrow.paramType.Equals("RESPONSE"))
				this.responseParams.Add(xmlrow);
			else if(xmlrow.paramType.Equals("REQUEST"))
				this.requestParams.Add(xmlrow);
		}
		else
			this.rows.Add(msg);
	}

	/// <summary>
	/// One function parameter from the FunctionInfo call. ParamDataType codes map as 1 to date, 3
	/// to time, 2/6/7 to double and 8/9/10 to int; any other code stays string.
	/// </summary>
	internal sealed class MyIO
	{
		public int columnLength = 0;
		public string name = "";
		public string paramType = "";
		public string dataType = "string";

		public MyIO(PuP xmlrow)
		{
			this.name = xmlrow.RA("ParamName");
			this.paramType = xmlrow.RA("ParamType");

			string dt = xmlrow.RA("ParamDataType");
			if(dt.Equals("1"))
				this.dataType = "date";
			else if(dt.Equals("3"))
				this.dataType = "time";
			else if(dt.Equals("2") || dt.Equals("6") || dt.Equals("7"))
				this.dataType = "double";
			else if(dt.Equals("8") || dt.Equals("9") || dt.Equals("10"))
				this.dataType = "int";

			this.columnLength = As.Ud(xmlrow.RA("ColLength"), 0);
		}
	}

	/// <summary>
	/// Reads each interface row as Name/Value pairs at matching index j and records PARAMCLASS,
	/// PARAMETER, FIELDNAME, TABNAME, EXID, DECIMALS, INTLENGTH and PARAMTEXT.
	/// </summary>
	private void finish(PbN<PuP> se)
	{
		for(int i=0; i < se.p(); i++)
		{
			PuP response_row = se.h(i);
			Hex.IO outputp = new Hex.IO();
			string paramclass = "";
			for(int j = 0; j < response_row.RB("Name"); j++)
			{
				string name = response_row.Od("Name", j);
				if(name.Equals("PARAMCLASS"))
					outputp.K = paramclass = response_row.Od("Value", j);
				if(name.Equals("PARAMETER"))
					outputp.w = response_row.Od("Value", j);
				if(name.Equals("FIELDNAME"))
					outputp.E = response_row.Od("Value", j);
				if(name.Equals("TABNAME"))
					outputp.y = response_row.Od("Value", j);
				if(name.Equals("EXID"))
					outputp.V = response_row.Od("Value", j);
				if(name.Equals("DECIMALS"))
					outputp.t = response_row.Od("Value", j);
				if(name.Equals("INTLENGTH"))
					outputp.n = As.UM(response_row.Od("Value", j));
				if(name.Equals("PARAMTEXT"))
					outputp.A = response_row.Od("Value", j);
			}

			// Class E with an EXID other than v, u or h is a scalar export. Class I, T or E with
			// EXID u, v or h is kept when its name is in returnTables, or when returnTables is
			// empty and either the type is StoredProcedure or the name is not RETURN. Example:
			// View with no returntables drops a RETURN table, while returntables=RETURN keeps it.
			if(paramclass.Equals("E") && !(outputp.V.Equals("v") || outputp.V.Equals("u") || outputp.V.Equals("h")))
				this.outputParams.Add(outputp);
			else if((paramclass.Equals("I") || paramclass.Equals("T") || paramclass.Equals("E")) && (((((!outputp.w.Equals("RETURN") && this.schemaType.Equals("View")) || this.schemaType.Equals("StoredProcedure")) && this.returnTables.p() == 0) || this.returnTables.Contains(outputp.w)) && (outputp.V.Equals("u") || outputp.V.Equals("v") || outputp.V.Equals("h"))))
			{
				PbN<Hex.IO> outputps = new PbN<Hex.IO>();
				if(paramclass.Equals("I") && !As.Uz(outputp.E))
					this.inputFields.L(outputp.E, outputp);
				else if(this.tableParams.ContainsKey(outputp.y))
					outputps = this.tableParams.f(outputp.y);
				else
					this.tableParams.L(outputp.y, outputps);

				outputps.Add(outputp);
			}
		}
	}

	/// <summary>
	/// Each row describes one field of a queued structure, again as Name/Value pairs. Matching
	/// input fields are updated in place, and one copy per table parameter using that structure is
	/// added to outputParams.
	/// </summary>
	private void readFieldInfo(PbN<PuP> fieldDescrArray)
	{
		for(int i=0; i < fieldDescrArray.p(); i++)
		{
			PuP response_line = fieldDescrArray.h(i);
			Hex.IO outputp = new Hex.IO();
			for(int j = 0; j < response_line.RB("Name"); j++)
			{
				if("FIELDNAME".Equals(response_line.Od("Name", j)))
				{
					string fn = response_line.Od("Value", j);
					string x = Hex.T(fn);
					outputp.w = x;
				}
				if("INTLEN".Equals(response_line.Od("Name", j)))
					outputp.n = As.UM(response_line.Od("Value", j));
				if("LENG".Equals(response_line.Od("Name", j)))
					outputp.M = As.UM(response_line.Od("Value", j));
				if("INTTYPE".Equals(response_line.Od("Name", j)))
					outputp.V = response_line.Od("Value", j);
				if("DATATYPE".Equals(response_line.Od("Name", j)))
					outputp.p = response_line.Od("Value", j);
				if("FIELDTEXT".Equals(response_line.Od("Name", j)))
					outputp.A = response_line.Od("Value", j);
				if("DECIMALS".Equals(response_line.Od("Name", j)))
					outputp.t = response_line.Od("Value", j);
				if("TABNAME".Equals(response_line.Od("Name", j)))
					outputp.y = response_line.Od("Value", j);
			}

			if(this.inputFields.ContainsKey(outputp.w))
			{
				Hex.IO spO = this.inputFields.f(outputp.w);
				// Copied only when the row's TABNAME equals its Tables value, so a same-named
				// field of another structure leaves the input field unchanged.
				if(outputp.y.Equals(response_line.RA("Tables")))
				{
					spO.n = outputp.n;
					spO.M = outputp.M;
					spO.A = outputp.A;
					spO.p = outputp.p;
					spO.t = outputp.t;
				}
			}

			// Rows whose structure y is not a tableParams key add nothing here.
			if(!(As.Uz(outputp.w) || !this.tableParams.ContainsKey(outputp.y)))
			{
				PbN<Hex.IO> spOs = this.tableParams.f(outputp.y);

				for(int j = 0; j < spOs.p(); j++)
				{
					// Structure S used by table parameters T1 and T2 with field F yields two
					// entries, later named T1_F and T2_F.
					Hex.IO outputp1 = spOs.o(j);
					Hex.IO spO = new Hex.IO();
					outputp.o(spO);
					spO.C = outputp1.w;
					spO.K = outputp1.K;
					this.outputParams.Add(spO);
				}
			}
		}
	}

	/// <summary>
	/// Insertion sort: each entry goes before the first kept entry whose key sorts after it, or at
	/// the end. Equal keys are never "less", so they keep input order: keys B, A, B2 give A, B, B2.
	/// The key joins C and w with an underscore, or is w alone.
	/// </summary>
	private PbN<Hex.IO> sortByName(PbN<Hex.IO> spOs)
	{
		PbN<Hex.IO> sortedPqp = new PbN<Hex.IO>();

		for(int i=0; i < spOs.p(); i++)
		{
			Hex.IO outputp = spOs.h(i);

			bool hr = false;
			for(int j=0; j < sortedPqp.p(); j++)
			{
				Hex.IO outputpj = sortedPqp.h(j);

				string outputpiname = !As.Uz(outputp.C) ? outputp.C + "_" + outputp.w : outputp.w;
				string outputpjname = !As.Uz(outputpj.C) ? outputpj.C + "_" + outputpj.w : outputpj.w;
				if(outputpiname.CompareTo(outputpjname) < 0)
				{
					sortedPqp.j(outputp, j);
					hr = true;
					break;
				}
			}

			if(!hr)
				sortedPqp.Add(outputp);
		}

		return sortedPqp;
	}
}

}
