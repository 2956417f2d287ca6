/*
 * Updates one mail item from an UPDATE statement. The item id, its change key and the columns
 * named in EXCHANGE_Update are set on P, and the request runs through context.hd with fGE. aZ then
 * writes the response code, message text, item id and change key from a row it is given.
 */
namespace ceo150m {
	using System;

	/// <summary>
	/// The Update operation is called when an UPDATE statement is executed on this object.
	/// </summary>
	internal class fYh : fYE, sf,IY {

private fKd connection;
private fNh context;
		public void aI(fNh executionContext) {
			context = executionContext;
			e(context);

			fdI languageService = (fdI)context.VL("language.service");
			this.connection = languageService.Vh("_connection");
			fKd query = languageService.Vh("_query");
			string table = query.GetAttr("table");

			fKd tableInfo = context.VM();
			tableInfo.SetAttr("query:table", table);
			tableInfo.SetAttr("connectionobject", this.connection.GetAttr("connectionobject"));
			fKd[] columns = context.KV(new sN(), tableInfo);

			this.P.SetAttr("url", context.Vs("server"));
			this.P.SetAttr("foldername", table.ToLower());
			this.P.SetAttr("itemid", context.Vs("ItemId"));

			string changeKey = query.GetAttr("EXCHANGE_ItemChangeKey");

			// When the query has no EXCHANGE_ItemChangeKey, the key is obtained through l with the
			// table and the ItemId input.
			if(fQd.nQ(changeKey)) {
				changeKey = this.l(table, context.Vs("ItemId"));
			}
			this.P.SetAttr("itemchangekey", changeKey);

			string spec = query.GetAttr("EXCHANGE_Update");

			// An update with no column spec is refused before any request is made.
			if(fQd.nQ(spec)) {
				throw new fUd("ExchangeError", "You must specify column(s) to update");
			}

			// EXCHANGE_Update is comma-separated names, then "|", then values, paired by position.
			// For example, "Subject,Importance|Hi,High" sets Subject to Hi and Importance to High.
			string[] names = fQd.S(fQd.S(spec, false, "|")[0], false, ",");
			string[] values = fQd.S(fQd.S(spec, false, "|")[1], false, ",");
			foreach(fKd column in columns) {
				// Only metadata columns named in the spec are sent. Each sends its other:FieldURI,
				// and its path falls back to fYE.J(table)/name.
				int index = fYE.f(names, column.GetAttr("columnname").ToString());

				if(index > -1) {
					string xpath = column.GetAttr("other:XPath");
					xpath = fQd.nQ(xpath) ? fYE.J(table) + "/" + names[index] : xpath;

					this.P.SetAttr("fieldotherxpath#", xpath);
					this.P.SetAttr("fieldotherindex#", fQd.tb(column.GetAttr("other:FieldIndex"), ""));
					this.P.SetAttr("fieldotheruri#", column.GetAttr("other:FieldURI"));
					this.P.SetAttr("fieldname#", names[index]);
					this.P.SetAttr("fieldvalue#", values[index]);
				}
			}

			this.Q.Clear();

			context.hd(new fGE(), this.P, this);
		}

		/// <summary>
		/// Provides info describing the operation.
		/// </summary>
		public string KI() {
			fjP info = new fjP();
			info.dX("<rsb:info                     desc='Updates an entity in Exchange.'>");
			info.dX("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dX("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dX("</rsb:info>");

			string result = info.ToString();

			return result;
		}

		/// <summary>
		/// Pushes the result of the update to the output.
		/// </summary>
		/// <param name="row"></param>
		public void aZ(fKd row) {
			// Only non-empty response fields are written, followed by one VK call for the row.
			if(!fQd.nQ(row.GetAttr("ResponseCode"))) {
				context.KK("ResponseCode", row.GetAttr("ResponseCode"));
			}

			if(!fQd.nQ(row.GetAttr("MessageText"))) {
				context.KK("MessageText", row.GetAttr("MessageText"));
			}

			if(!fQd.nQ(row.GetAttr("ItemId"))) {
				context.KK("ItemId", row.GetAttr("ItemId"));
			}

			if(!fQd.nQ(row.GetAttr("ChangeKey"))) {
				context.KK("ChangeKey", row.GetAttr("ChangeKey"));
			}

			context.VK();
		}
	}
}
