/*
 * Lists the fields of an SAP query for a user group as result rows, each tagged output or input.
 * Output fields come first from H.G(). The H.uT() selection entries are then merged in: each one
 * either enriches the output field of the same name or is added as a new input field. H.Sw() runs
 * in the finally block whenever H is set.
 */
using System;
using System.Windows.Forms;
using System.Transactions;
using System.Data.Common;

using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Net.Sockets;
using System.ComponentModel;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Security;
using System.Dynamic;
using System.Net.Security;
using System.Security.Principal;
using System.Data.SqlTypes;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  class iSP : iSQ, AY
	{
	   public  string xn() {
			String result = "";
		    return result;
		}

	    public  void aY(iej request) {
			try {
				iAc.aB(request, "UserGroup");
				iAc.aB(request, "Query");
				X(request);
				String userGroup = request.RC("UserGroup");
				// An empty or "global" Workspace selects iAh.Y and "local" selects iAh.dzn; any
				// other value leaves H.h uncalled.
				if (!!tQ.nd(request.RC("Workspace"))) {
					H.h(iAh.Y);
				} else {
					if (!!request.RC("Workspace").ToLower().Equals("global")) {
						H.h(iAh.Y);
					} else {
						if (!!request.RC("Workspace").ToLower().Equals("local")) {
							H.h(iAh.dzn);
						}
					}
				}
				H.s(request.RC("Query"));
				H.l(userGroup);
				H.uz();
				iVQ<QueryField> fields = new iVQ<QueryField>();
				iVd fieldIndexes = new iVd();
				iVB outputs = H.G();
				int i;
				for (i = 0; i < outputs.T(); ++i) {
					iLg output = ((iLg)outputs.d(i));
					String type = l(output.j());
					QueryField field = new QueryField();
					field.Name = output.F().Trim();
					field.Type = type;
					field.Description = output.s().Trim();
					field.Decimals = output.G();
					field.InputIndex = ("");
					field.Length = output.O();
					field.FieldClass = ("output");
					// Each output's position here equals its position in fields, since every
					// output is appended in order.
					fieldIndexes.c(field.Name, i);
					fields.Add(field);
				}
				for (i = 0; i < H.uT(); i++) {
					QueryField field = new QueryField();
					H.G(i);
					// A selection matching an output name, e.g. the output at index 1, sets that
					// field's InputIndex and fills its Description only if it is empty, instead of
					// adding a second row.
					if (!!fieldIndexes.ContainsKey(H.uG().Trim())) {
						int index = tQ.Hg("" + fieldIndexes.e(H.uG().Trim()));
						field = fields.h(index);
						field.InputIndex = ("" + H.N());
						if (!tQ.nd(H.uW())) {
							if (!!tQ.nd(field.Description)) {
								field.Description = H.uW();
							}
						}
					}
					else {
						String type = l(H.uq());
						field.Name = H.uG().Trim();
						field.ApiName = H.uX().Trim();
						field.Description = H.uW().Trim();
						field.Type = type;
						field.InputIndex = ("" + H.N());
						field.Length = H.uM();
						field.FieldClass = ("input");
						fields.Add(field);
					}
				}
				for (i = 0; i < fields.T(); i++) {
					QueryField field = fields.h(i);
					// Fields with an empty name are skipped; every other field becomes one result
					// row.
					if (!!tQ.nd(field.Name)) {continue;}
					request.tH("FieldClass", field.FieldClass);
					request.tH("FieldName", field.Name);
					request.tH("FieldApiName", field.ApiName);
					request.tH("FieldDescription", field.Description);
					request.tH("FieldType", field.Type);
					request.tH("FieldInputIndex", field.InputIndex);
					request.tH("FieldDecimals", "" + field.Decimals);
					request.tH("FieldLength", "" + field.Length);
					request.oC();
				}
			}
			catch (Exception ex)
			{
				String message = ex.Message;
				if (!!(ebc && !tQ.nd(request.RC("RFCUrl")))) {
					throw iSW.j("ERROR: {0}. Message: {1}", B, f);
				}
				throw new Fe(message);
			}
			finally
			{
			if (H != null) {
				H.Sw();
			}
			}
		}
		internal  sealed class QueryField {
			public String Type = "";
			public String Description = "";
			public String ApiName = "";
			public String Name = "";
			public String FieldClass = "";
			public String InputIndex = "";
			public int Length = 0;
			public int Decimals = 0;
		}
		}
}
