using System;
namespace reo200d {
	internal class ggW : ggk, Jd, TT {
		/// <summary>
		/// Returns a the metadata for the SelectTables method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string nM() {
			String metadata = "";
			return metadata;
		} // End of ggW.nM()
		
		protected internal string k;

		protected internal string O;

		/// <summary>
		/// Executes the SelectTables stored procedure.
		/// </summary>
		/// <param name="p_input">The set of input parameters passed into the stored procedure (name-value pairs).</param>
		public void nc(POk p_input) {
			if(!Ra.RB(p_input))
				return;
				
			K(p_input);
			
			k = coc.Ud();
			O = coc.Ul();
			
			if(N.Hg("TableName") > 0){
				Q.lU("TableName", N.Hw("TableName"));
				Q.Rl();
				return;
			}
			
			if(N.Hg("Tables") > 0){
				int c = 0;
				while(c < N.Hg("Tables")){
					Q.lU("TableName", N.lZ("Tables", c));
					Q.Rl();
					c++;
				}
				return;
			}
		
			N.dq("Action", "SysTables");
			
			Q.Uw(r(), N, this);
		}
		
		protected internal virtual string a(PII p_tableMap)
		{
			String mailbox = p_tableMap.Hw("Mailbox");
			return mailbox;
		}
		
		public void vn(PII p_tableMap) {
			string mailbox = a(p_tableMap);
			if(mailbox == null || PQv.r(mailbox, "[Gmail]"))
				return;
				
			string table = kf.el(mailbox, "[", "");
			table = kf.el(table, "]", "");
			Q.lU("TableName", table);
			Q.lU("other:FullTableName", mailbox);
			Q.lU("TableType", "TABLE");
			Q.lU("BaseSchemaName", k);
			Q.lU ("BaseCatalogName", O);
			Q.Rl();
		}
		
		protected internal virtual Jd r() {
			Jd retVal = new ggR();
			return retVal;
		}
	} // End of class ggW
} // End of namespace reo200d
