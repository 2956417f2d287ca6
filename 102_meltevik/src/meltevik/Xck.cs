/*
 * Picks the entity set for a column lookup and runs it. l takes entityset from cnn's tablename or,
 * failing that, from the table attribute of the _query node. It then clears cnl, passes cnn and
 * itself to msg.co with a new XpE, and calls e. sp is how entries reach cnl, each the w() result
 * of a node cast to XkG.
 */
namespace meltevik {
	using System;
	using System.Data.Common;
	using System.ComponentModel;
	using System.Web;
	using System.Security;
	using System.Security.Cryptography;

	internal class Xck :XBz, Qn, pL
	{

		public void sq(XHB msg)
		{
			v(msg);
			l(msg);
		}

		public void l(XHB msg)
		{
			// The cast throws InvalidCastException if the language.service object from this.Y.ac
			// is not an XfS.
			XfS s = (XfS)this.Y.ac("language.service");
			XUz qry = s.qJ("_query");
			
			bool r = XDz.WB(cnn.GetAttr("tablename"));
			
			// tablename wins when XDz.WB is false for it. For example, tablename "Customers" sets
			// entityset to "Customers" whatever the query's table attribute holds.
			if (!r) {
				cnn.SetAttr("entityset",cnn.GetAttr("tablename"));
			}else{
				cnn.SetAttr("entityset",qry.GetAttr("table"));
			}
			
			// cnl is emptied so it holds nothing from an earlier call when msg.co and e run.
			cnl.Clear();
			msg.co(new XpE(), cnn, this);
			this.e();
		}

		public string ET() {
			XOa xsb = new XOa();
            xsb.ah("<rsb:info                     desc='Returns the columns for a specified table.'>");
            xsb.ah("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
            xsb.ah("<input name='*'               desc='Various connection string properties, which may change.' />");
            xsb.ah("<output name='EntityName'                 desc='The underlying entity name.' />");
            xsb.ah("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
            xsb.ah("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
            xsb.ah("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
            xsb.ah("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
            xsb.ah("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
            xsb.ah("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
            xsb.ah("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
            xsb.ah("<output name='Description'                desc='The description of the column.' />");
            xsb.ah("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
            xsb.ah("</rsb:info>");
            
            string rs = xsb.ToString();
            return rs;
		}

		public void sp(XUz node) {
			XjU ip = ((XkG)(object)node).w();
			cnl.Add(ip);
		}
	}

}
