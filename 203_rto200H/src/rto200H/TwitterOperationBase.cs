/*
 * Shared plumbing for the Twitter operations. A subclass sets Context and then calls Initialize,
 * which loads Query, TableInfo and Client. GetInput and RequireInput resolve values from the query
 * binding, criteria, column defaults or the context. SendRequest goes through Client, and
 * ParseResponse or ParseJson turn the JSON reply into rows with paging paths, aggregates, element
 * maps and error checks. Client starts null, so Initialize must come before SendRequest.
 */
using System;
using System.Text;

namespace rto200H{
    internal class TwitterOperationBase{

        protected internal drp Context = null;
        protected internal JKW Client = null;
        protected internal EpF Query = null;
        protected internal Tp TableInfo = null;

        protected internal string AdsApiVersion;

		/// <summary>
		/// Returns the string "null", not a null reference, when reader.d(path) fails or reading
		/// throws. A value wrapped in double quotes goes through dGq.s with bounds 1 and Length -
		/// 1, which are 1 and 4 for a five-character value; any other value is returned as read.
		/// </summary>
		protected internal string ReadString(string path, dN reader){
			string result = "null";
			if(reader.d(path)){
				try{
					reader.n(path);
					string value = reader.m();
					if(value.StartsWith("\"") && value.EndsWith("\"")){
						result = dGq.s(value, 1, value.Length - 1);
					}else{
						return value;
					}
				}catch(Exception){
					result = "null";
				}
			}
			return result;
		}

		protected internal void Initialize(){
			AdsApiVersion = oA.Pw(this.Context.Ak("AdsAPIVersion"), "7");
			Query = (EpF)this.Context.AG("query");
			if(Query != null && !Query.t()){
				TableInfo = hu.XB(this.Context, Query.m().r());
			}
			string token = this.Context.Ak("token");
			string secretKey = this.Context.Ak("secret_key");
			string user = this.Context.Ak("user");
			string password = this.Context.Ak("password");
			bool appOnly = false;
			if(!(oA.GK(this.Context.Ak("use_app_only_authentication")))){
				appOnly = oA.PP(this.Context.Ak("use_app_only_authentication"), false);
			}
			Client = new JKW(this.Context);
			// Taken when oA.GK returns true for token or secret_key without app-only mode, or for
			// token with it. It throws unless oA.GK is false for both user and password, then
			// hands Client to JKh.U.
			if(((oA.GK(token) || oA.GK(secretKey)) && !appOnly) || (oA.GK(token) && appOnly)){
				if(oA.GK(user) || oA.GK(password)){
					throw JNA.s("Core", "Oauth access token/secret must be specified.", new object[0]);
				}
				JKh.U(Client, this.Context, true);
			}else{
				Client = new JKW(this.Context);
			}
		}

		protected internal string GetInput(string name){
			string value;
			// With a Binding query, hu.XH is used. When Query.t() holds, the context value is
			// returned directly. Otherwise the query criteria are used, then the column's
			// info:default. A value for which oA.GK returns true falls back to the context, as
			// does a missing Query.
			if(Query != null){
				if(Query.j() == ErA.Binding){
					value = hu.XH(Query.m().JS(), name);
				}else if(Query.t()){
					return this.Context.Ak(name);
				}else{
					string criteria = hu.XD(Query.m().Jn(), name);
					// This runs only when Query.t() is false, the same case in which Initialize
					// assigned TableInfo.
					if(oA.GK(criteria)){
						criteria = TableInfo.x(name).JR("info:default");
					}
					value = criteria;
				}
				if(oA.GK(value)){
					value = this.Context.Ak(name);
				}
				return value;
			}
			return this.Context.Ak(name);
		}

		protected internal void RequireInput(string name){
			if(oA.GK(GetInput(name))){
				string category = "Core";
				string message = "The '{0}' attribute must be specified.";
				object[] arguments = new object[]{name};
				throw JNA.s(category, message, arguments);
			}
		}

		protected internal string SendRequest(dh http, JW request, dYB input, string method, string url, dBA parameters, string body){
			// Client is null until Initialize runs. body is null for parameter-only calls and is
			// set here only by SendDirectMessage.
			string response = Client.H(http, request, input, method, url, parameters, this.Context, false, body, true);
			return response;
		}
		
		protected internal void CheckForErrors(string tableName, string response)
		{
            dl errorReader = new dl(tableName, new JW(this.Context.dB()));
            errorReader.f(true);
            // Throws Kr "500" carrying errorReader.e() when oA.GK returns false for it.
            errorReader.l(oA.aq(response));
            if(!(oA.GK(errorReader.e()))){
                throw new Kr("500", errorReader.e());
            }
		}

		protected internal void ParseResponse(string response, string repeatPath, string tableName){
			ParseResponse(response, repeatPath, tableName, null);
		}

		protected internal void ParseResponse(string response, string repeatPath, string tableName, JC callback){
			dBA pagingPaths = new dBA();
			// With ispremiumtwitter "true", /json/next maps to next; otherwise /json/next_cursor
			// maps to nextpage.
			if(oA.PS(this.Context.Ak("ispremiumtwitter"), "true")){
				pagingPaths.x("/json/next", "next");
			}else{
				pagingPaths.x("/json/next_cursor", "nextpage");
			}
			ParseJson(response, repeatPath, tableName, callback, pagingPaths, false);
		}

		protected internal void ParseResponse(string response, string repeatPath, string tableName, JC callback, dBA pagingPaths){
			ParseJson(response, repeatPath, tableName, callback, pagingPaths, false);
		}

		protected internal void ParseJson(string response, string repeatPath, string tableName, JC callback, dBA pagingPaths, bool includeAll)
		{
			JG parser = new JG(this.Context);
			dBA aggregates = new dBA();
			for(int index = 0; index < this.Context.Ad("aggregatexpaths"); index++)
			{
				aggregates.x(repeatPath + this.Context.TH("aggregatexpaths", index), this.Context.TH("aggregatenames", index));
			}
			dBA elementMap = new dBA();
			for(int index = 0; index < this.Context.Ad("elementmapxpaths"); index++)
			{
				elementMap.x(repeatPath + this.Context.TH("elementmapxpaths", index), this.Context.TH("elementmapnames", index));
			}
			parser.U(tableName);
			parser.i(aggregates);
			parser.w(elementMap);
			if(!(oA.GK(this.Context.Ak("aggregateformat"))))
			{
				parser.o(this.Context.Ak("aggregateformat"));
			}
			parser.s(JG.P);
			if(includeAll)
			{
				parser.a(true);
				parser.y(true);
				parser.Q(true);
			}
			parser.D(callback);
			parser.H(response, pagingPaths, repeatPath, true);
			// When parser.y() returns 0, the raw response is checked for an error. Otherwise the
			// first row's errors_message, if oA.GK returns false for it, is thrown as Kr "500".
			if(parser.y() == 0)
			{
				this.CheckForErrors(tableName, response);
			}
			else if(!(oA.GK(parser.j().uV(0).IB("errors_message"))))
			{
				throw new Kr("500", parser.j().uV(0).IB("errors_message"));
			}
		}

        public static string UrlEncode(String text){

            byte[] bytes = null;
            // Bytes outside ASCII letters, digits and - _ . ~ are written as uppercase %XX.
            // Non-ASCII characters are always escaped because each of their UTF-8 bytes is 0x80 or
            // more: "é" gives "%C3%A9", and a space gives "%20".
            bytes = Encoding.UTF8.GetBytes(text);
            dGS builder = new dGS();
            for(int index = 0; index < bytes.Length; index++){
                byte value = bytes[index];
                char character = (char)value;
                if("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~".IndexOf(character) >= 0){
                     builder.In(character);
                }else{
                     builder.In("%" + value.ToString("X2"));
                }
            }
            string encoded = builder.ToString();
            return encoded;
        }

	}
}//End of namespace
