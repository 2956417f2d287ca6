/*
 * Updates one document by key: Pt requires an id, quotes and escapes it as the insert operation
 * does, and builds a SET list from the columnname#/columnvalue# pairs. updateTemplate turns these
 * into UPDATE ... USE KEYS ... SET ..., which is sent with the inherited che client. chd parses
 * the reply, and SetResult writes success and id back to the input. Any failure goes to F with the
 * exception and is rethrown as a BHW.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using evdefen.core;
using evdefen.core.xml;
using evdefen.provider;
using evdefen.util;

namespace ck150R {
	internal class BKx : BKm, xD {
		private BDr item;
		public void Pt(BDr input){
			item = input;
			this.q(this);
			chd = new BoB(item);
			F(item, che);
			if (!BHF.M()){
				BHF.ys(item,null);
				che.qs("UsePlatformHTTPClient=true");
			}
			string server = item.GC("server");
			string table = item.GC("TableName");
			string id = item.GC("id");
			// An id that BHF.qd rejects stops the call before any request; the message still
			// speaks of inserting.
			if (BHF.qd(id)){
				throw new BDs("CouchbaseException", "You must declare an id (primary key) when inserting a new document.");
			}
			if (id[0] != '"'){
				id = "\"" + id;
			}
			if (id[id.Length-1] != '"'){
				id = id + "\"";
			}
			// With outer quotes ensured, only the inner text is escaped; abc becomes "abc", and
			// a\b becomes "a\\b".
			id = "\"" + id.Substring(1, id.Length-2).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
			string assignments = BuildAssignments(item);
			// Backticks in the table name are doubled so it stays inside `{0}`.
			string query = BHF.sK(updateTemplate,table.Replace("`", "``"),id,assignments);
			che.qe(query);
			che.qd(p(server, cha));
			che.Y("application/xml");
			chd.Y(true);
			chd.Xe('.');
			chd.p(null,"/",true);
			try {
				che.qV(che.F());
				M(item,che);
				BTe<Bns> results = chd.q();
				SetResult(item,results);
			} catch (System.Exception ex){
				F(item,che,ex);
				throw new BHW(ex);
			}
		}
		
		/// <summary>
		/// Names are backtick-quoted with inner backticks doubled, and values are used verbatim.
		/// Columns name and age with values "x" and 5 give `name` = "x", `age` = 5. With no columns
		/// the list is empty.
		/// </summary>
		private string BuildAssignments(BDr input){
			string assignments = "";
			string result;
			for (int i=0; i<input.Gs("columnname"); i++){
				if (!assignments.Equals("")){
					assignments += ", ";
				}
				assignments = assignments + "`" + input.fE("columnname", i).Replace("`", "``") + "` = " + input.fE("columnvalue", i);
			}
			result = assignments;
			return result;
		}
		
		/// <summary>
		/// Reads only the first parsed row and stores "True" or "False" for whether its status
		/// equals "success".
		/// </summary>
		private void SetResult(BDr input, BTe<Bns> results){
			Bns first = results.Y(0);
			input.fP("success", ""+first.GetAttr("status").Equals("success"));
			input.fP("id", input.GC("id"));
			input.Gw();
		}

		/// <summary>
		/// {0} is the escaped table, {1} the quoted key and {2} the assignment list.
		/// </summary>
		private string updateTemplate = "UPDATE `{0}` USE KEYS {1} SET {2}";
		public string EJ() {
			string info = GetInfo();
			return info;
		}
		protected internal virtual string GetInfo(){
			string info = "<rsb:info desc='Updates the specified document in a bucket.'>" + BKm.f + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=tablename             desc='The table where the document will be inserted.'/><input name=server                desc='The address of the Couchbase server.'/><input name=id                    desc='The unique id for the document.'/><input name=columnname#           desc='The name of the column to be inserted.'/><input name=columnvalue#          desc='The value of the column to be inserted.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
			return info;
		}
	}
}
