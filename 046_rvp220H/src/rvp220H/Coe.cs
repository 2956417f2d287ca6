/*
 * Turns query result rows into an Atom feed for an OData-style service, or into one standalone
 * entry when the request asks for a single entry. RB must run first: it reads the request settings
 * from l (title, link, selected and expanded columns, key columns, top) and builds the column map
 * c and the key list. kN then handles each row, writing the feed header once and adding an entry
 * built by BuildEntry to fni. RG ends the output through RQ, which adds an optional next-page
 * link. RE is called every 151 entries and at the end, and the response status code is set just
 * before the first RE call, guarded by the flag a.
 */
using System;
using System.Security;

namespace rvp220H {
	internal class Coe : Col {
		
		/// <summary>
		/// Ends the output after the last row. If no row arrived, neither fnj nor fno is set, so
		/// the header is written here and an empty result still yields a complete feed before RQ
		/// closes it.
		/// </summary>
		public override void RG(IlQ ioConnector){
			
			var lbatom = fnj || fno;
			
			if (!lbatom) {
				WriteFeedStart(ioConnector, null);
			}
			
			RQ(ioConnector);
			
		}
				
		/// <summary>
		/// Reads the request settings into fields. Later calls rely on c, k, r, keyColumns, L and
		/// fnn, so this must run before kN.
		/// </summary>
		public override void RB(IlQ p0) {
			base.RB(p0);
			// A FormatAsEntry setting switches to single-entry mode, where Nw keeps one entry
			// instead of building a feed.
			if(Ctt.e("FormatAsEntry", p0.Y)){
				this.fno = true;
			}
			// An l that was already assigned is kept; otherwise it is taken from p0.b().
			if(this.l == null){
				this.l = p0.b();
			}
			this.httpMethod = this.l.I("data:httpmethod");
			// The object description fnl comes from the first element of p0.Y.fmj when that has
			// items, and otherwise from a lookup of the "_opname" value in p0.Y.n.
			if(p0.Y.fmj.I() > 0){
				var lo_badger = (IeI)p0.Y.fmj.e();
				if(null != lo_badger){
					fnl = lo_badger.S();
				}
			}else{
				var lo_object_name = this.l.cL("_opname", false);
				if(null != lo_object_name){
					fnl = (IlK)p0.Y.n.A(lo_object_name);
				}
			}
			if(this.l != null && this.l.I("odata:title") != null){
                this.fnn = this.l.I("odata:title");
				this.L = this.l.I("odata:link");
                if(this.L == null){this.L = "";}
				// If the link contains ".rsc", it is cut through ICY.F at the index plus 4, which
				// is the length of ".rsc", and a "/" is added.
				var val_index = this.L.IndexOf(".rsc");
				if(val_index > -1){
					this.L = ICY.F(this.L, 0, val_index + 4) + "/";
				}
				var value_database = IeC.u(Ier.o());
				// A value from IeC.u that passes the ShP.wL check is added to the base as
				// "@value/".
				if(!ShP.wL(value_database)){
					this.L = this.L + "@" + value_database + "/";
				}
			}
			// The namespace declarations are only collected when single-entry mode was already on
			// during RB.
			var jit_flag = fno && null != this.namespaceBuffer;
			if(jit_flag){
				this.namespaceBuffer.sw("").sw(this.u()).sw("\"");
				this.namespaceBuffer.sw("").sw("http://www.w3.org/2005/Atom").sw("\"");
				this.namespaceBuffer.sw("").sw(this.y()).sw("\"");
				this.namespaceBuffer.sw("").sw("http://ns.vendor.example/ops/v2/").sw("\"");
				this.namespaceBuffer.sw("").sw(this.L).sw("\"");
			}
			
			// Each selected name is mapped to its storage name through ji, and the original name
			// is used when there is none. For example, select "Name" with c["name"] =
			// rE("cust_name","string") stores k["cust_name"] = "Name".
			var select = this.l.cL("odata:select", true);
			if(!Ctt.D(select)){
				var val_array = ShP.uL(select, true);
				for(var valIndex = 0; valIndex < val_array.Length; valIndex++){
					var val_mapval = this.ji(val_array[valIndex].ToLower());
					if(Ctt.D(val_mapval)){
						val_mapval=val_array[valIndex];
					}
					this.k.l(val_mapval.ToLower(), val_array[valIndex]);
				}
			}
			
			// Each expand_select entry is grouped under the text before its first ':'. For
			// example, "Order:Total" goes into r["Order"]. An entry without ':' makes Substring
			// get -1 and throw.
			select = this.l.cL("odata:expand_select", true);
			if(!Ctt.D(select)){
				var expandSelectArray = ShP.uL(select, true);
				for(var valIndex = 0; valIndex < expandSelectArray.Length; valIndex++){

					var valObjectName = expandSelectArray[valIndex].Substring(0, expandSelectArray[valIndex].IndexOf(':'));

					if(!this.r.ContainsKey(valObjectName)){
						this.r.l(valObjectName, new ICS<string>());
					}

					var valObjectList = (ICS<string>)this.r.A(valObjectName);
					valObjectList.Add(expandSelectArray[valIndex]);

				}
				
			}
			
			// fns is true when nothing was selected and Col.b accepts fnl. In that case BuildEntry
			// writes every field of the row instead of only the columns in c.
			this.fns = this.k.e() <= 0 && Col.b(fnl);
			
			var skip_key = fnl == null || fns;
			if(!skip_key){
				// Every column of fnl goes into c under its lowercase name. A column without a
				// storage name uses its own name, and flagged columns become key columns.
				for(var valIndex = 0; valIndex < fnl.h.l(); valIndex++){
					var value = (Ctv)fnl.h.I(valIndex);
					var column_name = value.D;
					var storage_column = value.U;
					if(ShP.wL(storage_column)){
						storage_column = column_name;
					}
					var data_type = value.s;
					this.c.l(column_name.ToLower(), new rE(storage_column, data_type));
					if(value.l){
						this.keyColumns.Add(column_name);
					}
				}
			}else{
				// Without column metadata, the key columns come from the 1-based "odata:key"
				// values.
				if(this.l.H("odata:key") > 0){
					var val_key_index = this.l.H("odata:key");
					for(var valIndex = 1; valIndex <= val_key_index; valIndex++){
						this.keyColumns.Add(this.l.F("odata:key", valIndex));
					}
				}
			}
			// Any prefix up to and including the first ':' is stripped from key names in place.
			// For example, "Orders:id" becomes "id".
			for(var valIndex = 0; valIndex < this.keyColumns.u(); valIndex++){
				var val_mykey = this.keyColumns.q(valIndex);
				if(null != val_mykey && val_mykey.IndexOf(':') > -1){
					this.keyColumns.u(ICY.J(val_mykey, val_mykey.IndexOf(':') + 1), valIndex);
				}
			}
			
			// When "odata:top" is missing or cannot be parsed, s is -1. A top of 0 makes kN skip
			// every row.
			this.s = ShP.yR(this.l.I("odata:top"), -1);
		}
		/// <summary>
		/// Called once per row. The header is written on the first row only, because WriteFeedStart
		/// sets fnj.
		/// </summary>
		public override void kN(IlQ p0, CZM p1) {		
			
			var should_build_entries = fnj || fno;
			if(!should_build_entries){
				WriteFeedStart(p0, p1);
			}
			
			var lo_print_row_out = true;
			if(this.s == 0){
				lo_print_row_out = false;
			}
			if(lo_print_row_out){
				Nw(p0, p1);
			}
		}		
		/// <summary>
		/// Builds the key suffix in fnp and the comma-joined id in K. For example, a single int key
		/// id=5 gives "(5)" and "5", and keys id=5, name=x give "(id=5,name='x')" and "5,x".
		/// </summary>
		protected internal void RR(CZM val) {
			this.fnp.sO(0);
			this.fnp.sw("(");
			this.K = "";
			var particPkNum = 0;
			for(var valParticIndex = 0; valParticIndex < this.keyColumns.u(); valParticIndex++){
				if(this.keyColumns.q(valParticIndex)!=null){particPkNum++;}
			}
			if(particPkNum > 0){
				for(var valParticIndex = 0; valParticIndex < this.keyColumns.u(); valParticIndex++){
					var valPkCol = this.keyColumns.q(valParticIndex);
					if(null != valPkCol){
						var valPkVal = val.I(valPkCol);
						// A key column with no value in the row falls back to the running row
						// number fnr.
						if(null == valPkVal){
							valPkVal = string.Concat(fnr);
						}
						if(!Ctt.D(this.K)){
							this.K += ",";
							this.fnp.sw(",");
						}
						this.K += valPkVal;
						// Columns whose type is unknown or "string" are quoted. Other types are
						// written as they are.
						var valPkDataType = this.jL(valPkCol.ToLower());
						// Column names are written only when there are two or more non-null key
						// columns.
						if(particPkNum>1){
							this.fnp.sw(valPkCol).sw("=");
						}
						if(Ctt.D(valPkDataType) || valPkDataType.ToLower().Equals("string")){
							this.fnp.sw("'" + Ctt.l(valPkVal) + "'");
						}else{
							this.fnp.sw(valPkVal);
						}
					}
				}
			}else{
				
				// When no key columns exist, the row number alone is the key, for example "(3)".
				this.K = string.Concat(fnr);
				this.fnp.sw(this.K);
				
			}
			this.fnp.sw(")");
		}
		/// <summary>
		/// Gives the type constant for a column, using the type stored in c.
		/// </summary>
		protected internal string Rj(string lv_col) {
			var str_return = this.b(lv_col, null);
			return str_return;
		}
		
		/// <summary>
		/// Maps a type name, case-insensitively, to one of two sets of Col constants. The set
		/// depends on whether fng is below Col.fmz. A null type is first looked up through jL.
		/// </summary>
		protected internal string b(string column_name, string lv_data_type){
			string str_return;
			if(null == lv_data_type){
				lv_data_type = this.jL(column_name);
			}
			
			if(null == lv_data_type || lv_data_type.ToLower().Equals("string")){
				str_return = this.fng < Col.fmz ? Col.r : Col.x;
			}else{
				lv_data_type = lv_data_type.ToLower();
				// When fng is at or above Col.fmz, "date" gets its own constant Col.fnb, which T
				// formats as yyyy-MM-dd.
				if(this.fng >= Col.fmz && lv_data_type.Equals("date")){
					str_return = Col.fnb;
				}else if(lv_data_type.Equals("datetime") || lv_data_type.Equals("date")){
					str_return = this.fng < Col.fmz ? Col.E : Col.d;
				}else if(lv_data_type.Equals("int") || lv_data_type.Equals("integer")){
					str_return = this.fng < Col.fmz ? Col.fna : Col.K;
				}else if(lv_data_type.Equals("bool") || lv_data_type.Equals("boolean")){
					str_return = this.fng < Col.fmz ? Col.Y : Col.h;
				}else if(lv_data_type.Equals("double")){
					str_return = this.fng < Col.fmz ? Col.T : Col.N;
				}else if(lv_data_type.Equals("decimal")){
					str_return = this.fng < Col.fmz ? Col.V : Col.W;
				}else if(lv_data_type.Equals("binary") || lv_data_type.Equals("base64binary") || lv_data_type.Equals("hexbinary")){
					str_return = this.fng < Col.fmz ? Col.F : Col.i;
				}else if(lv_data_type.Equals("guid")){
					str_return = this.fng < Col.fmz ? Col.a : Col.s;
				}else{
					str_return = this.fng < Col.fmz ? Col.r : Col.x;
				}
			}
			return str_return;
		}
		
		/// <summary>
		/// The response code is set only once, before the first pass to base.RE, because the flag a
		/// blocks repeats.
		/// </summary>
		protected internal override void RE(IlQ arg) {
			var isInjectResponseCodeHandled = a;
			if(!isInjectResponseCodeHandled){
				Rs(arg);
				a = true;
			}
			base.RE(arg);
		}
		
		protected internal void Rs(IlQ arg){
			this.Nc(arg, false);
		}

		/// <summary>
		/// Sets "_response" statuscode when CuS.D(0) is false. With lbo true it sets 400, unless
		/// Ier.o() is non-null and its R().L() is already 400 or more. Otherwise the code depends
		/// on httpMethod.
		/// </summary>
		protected internal virtual void Nc(IlQ p0, bool lbo) {		
			if(!CuS.D(0)){
				if(lbo){
					var io_output = Ier.o();
					if(io_output == null || io_output.R().L() < 400){
						p0.V("_response").ck("statuscode", "400");
					}
				}else if(ShP.yK(this.httpMethod, "put") || ShP.yK(this.httpMethod, "patch") || ShP.yK(this.httpMethod, "merge")) {
					if(p0.V("") != null){
						// For put, patch and merge, a code is set only when fng equals Col.fmz
						// exactly. It is 200 when fni has content and 204 when fni is empty.
						if(this.fng == Col.fmz){
							if(this.fni != null && this.fni.A() > 0){
								p0.V("_response").ck("statuscode", "200");
							}else{
								p0.V("_response").ck("statuscode", "204");
							}
						}
					}
				}else if(ShP.yK(this.httpMethod, "delete")) {
					// A delete gets 204 when p0.V("") is non-null.
					if(p0.V("") != null){
						p0.V("_response").ck("statuscode", "204");
					}
				}
			}
		}
		
		protected internal override void NN(IlQ arg, SFC SFC_arg) {
			// Any exception while setting the error code is caught and discarded, so base.NN still
			// runs.
			try{
				var isInjectResponseCodeHandled = a;
				if(!isInjectResponseCodeHandled){
					Nc(arg, true);
					a = true;
				}
			}catch(Exception){
			}
			base.NN(arg, SFC_arg);
			// After an error, fno is set, so RQ no longer writes "</feed>" and later rows take the
			// single-entry path.
			fno = true;
		}					

		/// <summary>
		/// Writes the feed opening and its title, id and updated elements. The feed element is left
		/// open so that entries can follow, and RQ closes it.
		/// </summary>
		protected internal virtual void Nh(IlQ p0, CZM p1) {
			this.fni.sw("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			this.fni.sw("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			this.fni.sw("xml:base=\"" + this.L + "\" ");
			this.fni.sw("xmlns:m=\"" + this.y() + "\" ");
			this.fni.sw("xmlns:info=\"http://ns.vendor.example/ops/v2/\" ");
			this.fni.sw("").sw(this.u()).sw("\"");
			this.fni.sw(">\n");
			this.fni.sw(Col.M + "<title type=\"text\">");
			this.fni.sw(this.fnn);
			this.fni.sw("</title>\n");
			this.fni.sw(Col.M + "<id>" + this.L + this.fnn + "/</id>\n");
			this.fni.sw(Col.M + "<updated>");
			// Uses "atom:updated" when it is present and Ctt.P() otherwise. Inline feeds and
			// inline entries follow the same rule.
			if(this.l.cL("atom:updated", true) == null){
				this.fni.sw(Ctt.P());
			}else{
				this.fni.sw(this.l.cL("atom:updated", true));
			}
			this.fni.sw("</updated>\n");
			// The fnl.F() line is skipped when "odata:atomdisablersbinfo" is true or fnl is null.
			var lo_atom_disable_rsbinfo = ShP.yv(this.l.cL("odata:atomdisablersbinfo", true), false);
			if(!lo_atom_disable_rsbinfo && fnl != null){
				this.fni.sw(Col.M).sw(fnl.F()).sw("\n");
			}
			this.fni.sw(Col.M + "<link rel=\"self\" title=\"" + this.fnn + "\" href=\"" + this.fnn + "\" />\n");
			var val_tag = "";
			var lv_return_count = this.l.cL("odata:return_count", true);
			// Below Col.fmz, the count tag needs inlinecount=allpages. Otherwise it needs
			// "odata:count" or a return_count that ShP.wL does not reject. A missing return_count
			// is written as 0.
			if(this.fng < Col.fmz){
				var inlinecount = this.l.cL("odata:inlinecount", true);
				if(ShP.yK(inlinecount, "allpages")){
					val_tag = "<m:count>" + (lv_return_count == null ? "0" : lv_return_count) + "</m:count>";
				}
			}else{
				if(ShP.yO(this.l.cL("odata:count", true), false) || !ShP.wL(this.l.cL("odata:return_count", false))){
					val_tag = "<m:count>" + (lv_return_count == null ? "0" : lv_return_count) + "</m:count>";
				}
			}
			if(!ShP.wL(val_tag)){
				this.fni.sw(Col.M + val_tag);
			}
		}
		
		/// <summary>
		/// Counts the row in fnr before building, so the fallback keys in RR start at 1.
		/// </summary>
		protected internal virtual void Nw(IlQ arg, CZM ret) {
			this.fnr++;
			
			if(this.fno){
				// Only one row is allowed in single-entry mode. A second row sets fnk and throws
				// SFC.
				if(!this.hasSingleEntry){
					this.singleEntryXml = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
					this.singleEntryXml += this.BuildEntry(arg, ret);
					this.hasSingleEntry = true;
				}else{
                    this.fnk=true;
					throw new SFC("rsb:dataservices", "Multiple entries found for key-based query.");
				}
			}else{
				this.fni.sw(this.BuildEntry(arg, ret));
				this.fnq++;
				// fnq counts entries since the last RE. It reaches 151 on every 151st entry, which
				// triggers RE and a reset.
				if(this.fnq > 150){
					this.RE(arg);
					this.fnq = 0;
				}
			}
		}
		
		/// <summary>
		/// In feed mode this adds the next link and "&lt;/feed&gt;". In single-entry mode it writes
		/// the stored entry, or nothing when no row came.
		/// </summary>
		protected internal virtual void RQ(IlQ arg){
			if(!this.fno){
                var nextLink = this.RZ(arg);
                if(nextLink!=null)
                {
                    // '&' is replaced with "&amp;" because the link goes inside an XML attribute.
                    this.fni.sw("<link rel=\"next\" href=\"").sw(nextLink.Replace("&","&amp;")).sw("\" />\n");
                }
                this.fni.sw("</feed>\n");
                this.RE(arg);
			}else if(this.hasSingleEntry){
                this.fni.sw(this.singleEntryXml);
                this.RE(arg);
			}
		}
		
		/// <summary>
		/// Returns the next-page link or null. For example, with serverpagingsize 100, skip 200 and
		/// count 100, the link carries $skip=300. A count of 40 means the last page, so the result
		/// is null.
		/// </summary>
		protected internal string RZ(IlQ p0){
			string str_return;
			// When "prov:usepagingtoken" is on, "prov:skiptoken" is used instead, and no link is
			// made if ShP.wL rejects it.
			var io_next_paging_token = ShP.yO(p0.b().cL("prov:usepagingtoken", true), false);
			if(io_next_paging_token){				
				str_return = p0.b().cL("prov:skiptoken", true);				
				if(ShP.wL(str_return)){
					str_return = null;
				}else{
					str_return = this.BuildPagingLink("$skiptoken", str_return);
				}
			}else{
				var serverpagingsize = ShP.yR(p0.b().cL("odata:serverpagingsize", true), 0);
				if(serverpagingsize > 0){
					var skip = ShP.yR(p0.b().cL("odata:skip", true), 0);
					var count = ShP.yR(p0.b().cL("prov:count", true), 0);
					if(count >= serverpagingsize){
						str_return = this.BuildPagingLink("$skip", string.Concat(skip + count));
					}else{
						str_return = null;//Final return batch
					}
				}else{
					str_return = null;//Default
				}
			}
			return str_return;
		}

		/// <summary>
		/// Looks up by lowercase name in c. A missing or empty name gives rE("","") instead of
		/// null.
		/// </summary>
		protected internal rE jv(string column_name) {
			rE str_return;
			if(!Ctt.D(column_name) && this.c.ContainsKey(column_name)){
				str_return = (rE)this.c.A(column_name);
			}else{
				str_return = new rE("", "");
			}
			return str_return;
		}

		/// <summary>
		/// Returns the storage name, or "" when there is none.
		/// </summary>
		protected internal string ji(string column_name) {
			string str_return;
			if(!Ctt.D(column_name) && this.c.ContainsKey(column_name)){
				var column_info = (rE)this.c.A(column_name);
				str_return = column_info.E;
			}else{
				str_return = "";
			}
			return str_return;
		}

		/// <summary>
		/// Returns the stored type, or "" when there is none. b and RR treat "" like a string type.
		/// </summary>
		protected internal string jL(string column_name) {
			string str_return;
			if(!Ctt.D(column_name) && this.c.ContainsKey(column_name)){
				var column_info = (rE)this.c.A(column_name);
				str_return = column_info.n;
			}else{
				str_return = "";
			}
			return str_return;
		}

		/// <summary>
		/// fnj is set before Nh runs, so the header is not attempted again even if Nh fails. SFC
		/// errors go to Na.
		/// </summary>
		private void WriteFeedStart(IlQ p0, CZM p1) {
			this.fnj = true;
			try {
				Nh(p0, p1);
			} catch (SFC lo_SFC) {
				Na(p0, lo_SFC);
			}
		}
		
		/// <summary>
		/// Builds the link from L plus fnn. For example, "base/Orders" with $skip and 300 gives
		/// "base/Orders?$skip=300".
		/// </summary>
		private string BuildPagingLink(string name, string val) {
			var bad = new ICu();
			var lo_href = Ctt.l(this.L) + Ctt.l(this.fnn);
			var idx = lo_href.IndexOf(name);
			// Only a match after index 0 is treated as an earlier parameter to rebuild around. A
			// match at index 0 keeps the whole href.
			if(idx > 0){
				var idx_amp = lo_href.IndexOf("&;", idx + 1);
				bad.sw(ICY.F(lo_href, 0, idx - 1));
				if(idx_amp > idx){
					bad.sw(ICY.J(lo_href, idx_amp));
				}
			}else{
				bad.sw(lo_href);
			}
			// A "?" is added only when the href does not contain one yet.
			if(bad.ToString().IndexOf('?') > -1){
				bad.sw("&;");
			}else{
				bad.sw("?");
			}
			bad.sw(name).sw("=").sw(val);
			var str_return = bad.ToString();
			return str_return;
		}
		
		/// <summary>
		/// SecurityElement.Escape replaces the XML special characters. Null passes through as null.
		/// </summary>
		private static string EscapeXml(string value) {
			return value == null ? null : SecurityElement.Escape(value);
		}
		
		/// <summary>
		/// Builds one entry in the reused entryBuffer. RR must run first, because fnp and K feed
		/// the title, id and links.
		/// </summary>
		private string BuildEntry(IlQ arg, CZM val){
			this.entryBuffer.sO(0);
			RR(val);
			var relationyFound = false;
			// The edit link is written only if at least one key column has a value in this row.
			for(var valIndex=0; valIndex < this.keyColumns.u() && !relationyFound; valIndex++){
				relationyFound = !Ctt.D(this.keyColumns.q(valIndex)) && !Ctt.D(val.I(this.keyColumns.q(valIndex)));
			}
			if(!this.fno){
				this.entryBuffer.sw(Col.M + "<entry" + this.namespaceBuffer.ToString() + ">\n");
			}else{
				this.entryBuffer.sw(Col.M + "<entry>\n");
			}
			this.entryBuffer.sw(Col.fnc + "<title>").sw(ShP.wh(this.K)).sw("</title>\n");
			this.entryBuffer.sw(Col.fnc + "<id>").sw(Ctt.l(this.L) + Ctt.l(this.fnn) + this.fnp.ToString()).sw("</id>\n");
			if(base.l != null && base.l.Length > 0){
				this.entryBuffer.sw(Col.fnc + "<category term=\"" + base.l + "." + this.fnn + "\" scheme=\"" + this.b() + "\"/>\n");
			}
			if(relationyFound){
				this.entryBuffer.sw(Col.fnc + "<link rel=\"edit\" title=\"" + this.fnn + "\" href=\"" + this.fnn + this.fnp.ToString() + "\"/>\n");
			}
			var led = arg.b();
			// For each 1-based relationship of the row, writes a link with an inline feed of
			// related entries. Its properties are the "Singular:" columns of led.
			for(var valindex = 1; valindex <= val.H("relationship:name"); valindex++){
				var relationshipName = val.F("relationship:name", valindex);
				var strSingular = ShP.hQ(relationshipName);
				var relationshipTable = val.F("relationship:table", valindex);
				var relationshipCardinality = val.F("relationship:type", valindex);
				var relationshipNameXml = EscapeXml(relationshipName);
				var relationshipTableXml = EscapeXml(relationshipTable);
				this.entryBuffer.sw(Col.fnc + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/");
				this.entryBuffer.sw(relationshipNameXml).sw("\" type=\"application/atom+xml;type=feed\" ");
				this.entryBuffer.sw("title=\"").sw(relationshipNameXml).sw("\" href=\"").sw(this.fnn).sw(this.fnp.ToString()).sw("/").sw(relationshipNameXml).sw("\">\n");
				// When r has no list for this relationship, expand_select is null and all of its
				// properties are written.
				var expand_select = (ICS<string>)this.r.A(strSingular);
                var io_inline = new ICu();
				var io_inline_entries = new ICu();
                // skip_close_inline stays true until a property with a value is written. It then
                // decides between the short inline form and the full one.
                var skip_close_inline = true;
                io_inline.sw(Col.Q).sw("<inline>\n");
                io_inline.sw(Col.G).sw("<feed>\n");
                io_inline.sw(Col.fnd).sw("<id>" + Ctt.l(this.L) + Ctt.l(this.fnn) + this.fnp.ToString() + "/" + relationshipNameXml + "</id>\n");
                io_inline.sw(Col.fnd).sw("<title>" + relationshipNameXml + "</title>\n");
				io_inline.sw(Col.fnd).sw("<updated>");
				if(this.l.cL("atom:updated", true) == null){
					io_inline.sw(Ctt.P());
				}else{
					io_inline.sw(this.l.cL("atom:updated", true));
				}
				io_inline.sw("</updated>\n");
                io_inline.sw(Col.fnd).sw("<link rel=\"self\" ");
                io_inline.sw("title=\"").sw(relationshipNameXml).sw("\" href=\"").sw(this.fnn).sw(this.fnp.ToString()).sw("/").sw(relationshipTableXml).sw("\"/>\n");
				var masterNode = led.K(strSingular + ":*");
				if(masterNode.l() > 0){
                    
                    var relationshipCount = ShP.yR(val.I(strSingular + "_count"), 0);
                    // A cardinality that ShP.hO gives as 1 means a single related entry, whatever
                    // "_count" says.
                    if(ShP.hO(relationshipCardinality) == 1){
					    relationshipCount = 1;
				    }
				    for(var valIndex = 0; valIndex < relationshipCount; valIndex++){				    
					    var entry_key_val = val.F(strSingular + "_key", valIndex + 1);
					    var entry_key = "";
					    if(!ShP.wL(entry_key_val)){
						    entry_key = entry_key_val;
						    // A string-typed key is quoted. For example, 7 becomes "('7')", and an
						    // int key 7 becomes "(7)".
						    if(ShP.yW(val.F(strSingular + "_key_type", valIndex + 1), "string")){
							    entry_key = "'" + entry_key + "'";
						    }
						    entry_key = "(" + entry_key + ")";
					    }
					    io_inline_entries.sw(Col.fnd).sw("<entry>\n");
					    io_inline_entries.sw(Col.fnd + Col.M).sw("<id>" + Ctt.l(this.L) + Ctt.l(relationshipNameXml) + EscapeXml(entry_key) + "</id>\n");
					    io_inline_entries.sw(Col.fnd + Col.M).sw("<title type=\"text\">" + EscapeXml(entry_key_val) + "</title>\n");
					    io_inline_entries.sw(Col.fnd + Col.M).sw("<updated>");
					    if(this.l.cL("atom:updated", true) == null){
						    io_inline_entries.sw(Ctt.P());
					    }else{
						    io_inline_entries.sw(this.l.cL("atom:updated", true));
					    }
					    io_inline_entries.sw("</updated>\n");
					    io_inline_entries.sw(Col.fnd + Col.M).sw("<link rel=\"edit\" title=\"").sw(relationshipNameXml).sw("\" href=\"").sw(relationshipTableXml + EscapeXml(entry_key)).sw("\"/>\n");
					    io_inline_entries.sw(Col.fnd + Col.M); 
                        io_inline_entries.sw("<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").sw(this.fnn).sw("\" type=\"application/atom+xml;type=entry\" ");
					    io_inline_entries.sw("title=\"").sw(this.fnn).sw("\" href=\"").sw(relationshipTableXml + EscapeXml(entry_key) + "/" + this.fnn).sw("\"/>\n");
					    for(var valindexInner = 1; valindexInner <= val.H("relationship:name"); valindexInner++){
						    var innerRelationshipName = val.F("relationship:name", valindexInner);
						    var innerRelationshipTable = val.F("relationship:table", valindexInner);
						    if(!ShP.yW(innerRelationshipName, strSingular)){
							    io_inline_entries.sw(Col.fnd + Col.M); 
							    io_inline_entries.sw("<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/").sw(EscapeXml(innerRelationshipTable)).sw("\" type=\"application/atom+xml;type=entry\" ");
							    io_inline_entries.sw("title=\"").sw(this.fnn).sw("\" href=\"").sw(relationshipTableXml + EscapeXml(entry_key) + "/" + EscapeXml(innerRelationshipTable)).sw("\"/>\n");
						    }
					    }
					    if(base.l != null && base.l.Length > 0){
						    io_inline_entries.sw(Col.fnd + Col.M).sw("<category term=\"" + base.l + "." + relationshipNameXml + "\" scheme=\"" + this.b() + "\"/>\n");
					    }
					    io_inline_entries.sw(Col.fnd + Col.M).sw("<content type=\"application/xml\">\n");
					    io_inline_entries.sw(Col.fnd + Col.fnc).sw("<m:properties>\n");
					    for(var strPropIndex = 0; strPropIndex < masterNode.l(); strPropIndex++){
						    var strProp = masterNode.I(strPropIndex).ToString();						    
						    // Properties missing from the expand_select list are skipped, and so
						    // are those without the "Singular:" prefix.
						    var isStrPropInList = expand_select != null && !expand_select.Contains(strProp);						    
						    if(isStrPropInList){
							    continue;
						    }						    
						    var strStorageName = strProp.StartsWith(strSingular + ":");
						    if(!strStorageName){						   
							    continue;
						    }						    
						    var strCol = led.I(strProp);
						    // Values are stored per entry. For example, "Order:Total" of the first
						    // related entry is read as "Order:Total_0".
						    var storageName = val.I(strProp + "_" + valIndex);
						    var strStandaloneCol = ICY.J(strProp, strSingular.Length + 1);
						    var strDataType = led.I(strSingular + "_" + strStandaloneCol + "_type");
						    strDataType = this.b(strStandaloneCol, strDataType);    
						    io_inline_entries.sw(Col.fnd + Col.Q).sw("<d:").sw(strCol);
						    if (!Ctt.D(strDataType)) {
						    // An empty value of a non-string type is written as m:null instead of
						    // an empty element. The same rule holds in WriteProperty.
						    if("".Equals(storageName) && !strDataType.Equals(this.fng < Col.fmz ? Col.r : Col.x)){
								    storageName = null;
							    }
							    io_inline_entries.sw(" m:type=\"").sw(strDataType).sw("\"");
							    if (storageName == null) {
								    io_inline_entries.sw(" m:null=\"true\"");
							    } else{ 
								    storageName = T(storageName, strDataType, this.fng, this.P());
							    }
						    }
						    if (storageName == null) {
							    io_inline_entries.sw("/>\n");
						    } else {
							    if(skip_close_inline){
								    skip_close_inline = false;
							    }
							    io_inline_entries.sw(">").sw(Ctt.l(storageName)).sw("</d:").sw(strCol).sw(">\n");
						    }
					    }
					    io_inline_entries.sw(Col.fnd + Col.fnc).sw("</m:properties>\n");
					    io_inline_entries.sw(Col.fnd + Col.M).sw("</content>\n");
					    io_inline_entries.sw(Col.fnd).sw("</entry>\n");
				    }
                }
				io_inline_entries.sw(Col.G).sw("</feed>\n");
                io_inline_entries.sw(Col.Q).sw("</inline>\n");
                // If no value was written, a cardinality-1 relationship gets "<inline/>", and
                // others get an empty inline feed. Otherwise the header and the entries are both
                // added.
                if(skip_close_inline){
					if(ShP.hO(relationshipCardinality) == 1){
						this.entryBuffer.sw(Col.Q).sw("<inline/>\n");
					}else { 
						this.entryBuffer.sw(io_inline).sw("</feed>\n");
						this.entryBuffer.sw(Col.Q).sw("</inline>\n");
					}
				}else { 
					this.entryBuffer.sw(io_inline);
					this.entryBuffer.sw(io_inline_entries);
				}
				this.entryBuffer.sw(Col.fnc).sw("</link>\n");
			}
			this.entryBuffer.sw(Col.fnc).sw("<content type=\"application/xml\">\n");
			this.entryBuffer.sw(Col.Q).sw("<m:properties>\n");
			ICI hash_iterator;
			// With fns on, every field of the row is written. Otherwise only the columns in c are
			// written.
			if(this.fns){
				hash_iterator = val.K(null).C();
			}else{
				hash_iterator = this.c.P();
			}
			while (hash_iterator.Zv()) {
				var objectKey = (string)hash_iterator.sZ();
				// Under a select, "*" keeps every column. Otherwise a column is kept only if its
				// lowercase storage name is a key in k.
				if(this.k.e() > 0) {
					var streamLiningKey = ji(objectKey).ToLower();
					if(this.k.ContainsKey("*")){
						this.WriteProperty(val, objectKey);
					}else if(this.k.ContainsKey(streamLiningKey)){
						this.WriteProperty(val, objectKey);
					}else{
						continue;
					}
				}else{
					this.WriteProperty(val, objectKey);
				}
				this.entryBuffer.sw("\n");
			}
			this.entryBuffer.sw(Col.Q).sw("</m:properties>\n");
			this.entryBuffer.sw(Col.fnc).sw("</content>\n");
			this.entryBuffer.sw(Col.M).sw("</entry>\n");
			var str_return = this.entryBuffer.ToString();
			return str_return;
		}
		
		/// <summary>
		/// Writes one "d:" element. The value is read under the column name, then under the storage
		/// name.
		/// </summary>
		private void WriteProperty(CZM val, string objectKey) {		
			var str_col = val.I(objectKey);
			if(null == str_col) {
				str_col = val.I(ji(objectKey));
			}	
			var strDataType = this.Rj(objectKey);			
			if(!this.fns){
				// The element is named by storage name unless fns is on, in which case the row's
				// own field name is used.
				objectKey = ji(objectKey);
			}			
			this.entryBuffer.sw(Col.G).sw("<d:").sw(objectKey);
			if (!Ctt.D(strDataType)) {
				if("".Equals(str_col) && !strDataType.Equals(this.fng < Col.fmz ? Col.r : Col.x)){
					str_col = null;
				}
				this.entryBuffer.sw(" m:type=\"").sw(strDataType).sw("\"");
				if (str_col == null) {
					this.entryBuffer.sw(" m:null=\"true\"");
				} else{ 
					str_col = T(str_col, strDataType, this.fng, this.P());
				}
			}
			if (str_col == null) {
				this.entryBuffer.sw("/>");
			} else {
				this.entryBuffer.sw(">").sw(Ctt.l(str_col)).sw("</d:").sw(objectKey).sw(">");
			}
		}
		
		/// <summary>
		/// Formats a value for its type constant. Date types are parsed with the invariant culture
		/// and formatted with yyyy-MM-dd for Col.fnb, or with sitelangcode. Booleans become "true"
		/// or "false". Other values stay as they are.
		/// </summary>
		public static string T(string colVal, string strDataType, double dub_siteversion, string sitelangcode) {
			string str_return;
			if(strDataType.Equals(dub_siteversion < Col.fmz ? Col.E : Col.d) || strDataType.Equals(Col.fnb)){
				var je_dt = SFP.o(colVal, false, System.Globalization.CultureInfo.InvariantCulture);
				colVal = je_dt.cf(strDataType.Equals(Col.fnb) ? "yyyy-MM-dd" : sitelangcode);
			}else if(strDataType.Equals(dub_siteversion < Col.fmz ? Col.Y : Col.h)){
				colVal = ShP.yO(colVal, false) ? "true" : "false";
			}
			str_return = colVal;
			return str_return;
		}
		
		/// <summary>
		/// Set by the first row in single-entry mode. RQ writes singleEntryXml only when this is
		/// true.
		/// </summary>
		private bool hasSingleEntry = false;
		private string singleEntryXml = "";
		
		/// <summary>
		/// The request settings read by RB, Nh and BuildEntry.
		/// </summary>
		protected internal CZM l = null;
		
		/// <summary>
		/// Base address that starts every id and paging link, built in RB.
		/// </summary>
		protected internal string L = "";
	
		/// <summary>
		///  Variable for object name
		/// </summary>	
		protected internal string fnn = "";
		
		/// <summary>
		/// Single-entry mode. It is set by FormatAsEntry or after an error in NN.
		/// </summary>
		protected internal bool fno = false;//isInSingleEntryMode
		private string httpMethod = null;
		
		/// <summary>
		/// Lowercase storage name mapped to the selected name. It is empty when there is no select.
		/// </summary>
		protected internal ICb k = new ICb();//selectedSet

		/// <summary>
		/// Maps an expanded object name to its "Object:prop" entries.
		/// </summary>
		protected internal ICb r = new ICb();//expandSelectedSet
		private ICu entryBuffer = new ICu();
		private ICu namespaceBuffer = new ICu();
		/// <summary>
		/// Key suffix of the current entry, rebuilt by RR for each row.
		/// </summary>
		protected internal ICu fnp = new ICu();//entry_key
		internal string K = "";//entryId
		/// <summary>
		/// Lowercase column name mapped to its rE, filled from fnl in RB.
		/// </summary>
		protected internal ICb c = new ICb();
		
		/// <summary>
		/// Key column names with prefixes stripped. A null item is skipped in RR.
		/// </summary>
		private ICS<string> keyColumns = new ICS<string>();
		
		/// <summary>
		/// Number of entries since the last RE.
		/// </summary>
		protected internal int fnq = 0;//cache_cursor
		
		/// <summary>
		/// Rows seen so far. It is the fallback key in RR.
		/// </summary>
		protected internal int fnr = 0;
		
		/// <summary>
		/// Parsed "odata:top". Only 0 changes behavior.
		/// </summary>
		protected internal int s = -1;//numberOfRecords
		
		/// <summary>
		/// True once the response status code has been set.
		/// </summary>
		protected internal bool a = false;
		
		/// <summary>
		/// When true, BuildEntry writes every row field, not only the mapped columns.
		/// </summary>
		protected internal bool fns = false;
		
		/// <summary>
		/// Pairs a column's storage name E with its type name n.
		/// </summary>
		protected internal sealed class rE {
			public rE(string storageName, string dataType) {
				this.E = storageName;
				this.n = dataType;
			}
			public string E;
			public string n;
		}
	}
}
