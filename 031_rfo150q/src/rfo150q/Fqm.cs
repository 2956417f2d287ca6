/*
 * Fetches a Salesforce report as CSV and emits one output row per data line. With useRestAPI true,
 * the work goes to a new FqJ through context.dl. Otherwise Gm passes a form-encoded string with
 * the user name and password to a first Fzs, with this object registered on it. During that call,
 * the G callback collects a fixed set of cookies into cjk. Gm then replays those cookies on a
 * second Fzs that requests the report with csv=1, and splits the reply into rows. The other rB
 * callbacks have empty bodies.
 */
using System;
using rfo150q;

namespace rfo150q
{
	internal class  Fqm
	:
	Hs,
	rB
	{
		/// <summary>
		/// Replaced with a new FJw on each non-REST call and filled only by G. Gm reads it back
		/// once the first Fzs is finished.
		/// </summary>
		public FJw cjk;

		public string Pm() {
			String xml = "<rsb:info desc='Get the custom report.'><ns prefix='sf' name='http://www.sfops.example/ns?SfOps/v1/'/><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='reportId'  desc='The ID of the report.' required='true'/><input name='reportUrl' desc='The base report url of the report, like: https://na2.salesforce.com/' /><input name='useRestAPI' desc='Use the rest API to get report.' /><output name=*          desc='Output the records in report.' /></rsb:info>";
			return xml;
		}
		
		/// <summary>
		/// Used as the fallback when serverurl is empty, and as the target of conn.c for the first
		/// request.
		/// </summary>
		public static string i = "https://login.salesforce.com/";


		public void Gm(FDX context)
		{
			// Read from the useRestAPI input, with false passed to FvE.Ry as the fallback
			// argument.
			bool bOptional = FvE.Ry(context.WO("useRestAPI"), false);

			if (bOptional)
			{
				context.dl(new FqJ(),context.We());
			}
			else
			{
				string serverUrl = context.WO("serverurl");
				if (String.IsNullOrEmpty(serverUrl))
				{
					serverUrl = Fqm.i;
				}
				// When serverUrl contains 'salesforce.com/', only the range from 0 to pos + 15 is
				// kept, 15 being the length of that marker. Otherwise the value stays as given.
				int pos = serverUrl.IndexOf("salesforce.com/");
				if (pos != -1)
				{
					serverUrl = FwG.s(serverUrl,0,pos + "salesforce.com/".Length);
				}
				String user = context.WO("user");
				String password = context.WO("password");
				String reportId = context.WO("reportId");
				String reportUrl = context.WO("reportUrl");
				// serviceUrl comes from FvE.BK of serverUrl unless reportUrl is supplied. In that
				// case it is recomputed from reportUrl through two FvE.Rl calls.
				String serviceUrl = FvE.BK(serverUrl);
				if (FvE.Bj(user))
				{
					throw new FvX("Unable to get customer report, please fill the user.");
				}
				if (FvE.Bj(password))
				{
					throw new FvX("Unable to get customer report, please fill the password.");
				}
				if (FvE.Bj(reportId))
				{
					throw new FvX("Unable to get customer report, please fill the report ID.");
				}
				// A blank reportUrl falls back to the trimmed serverUrl. A supplied one gets a
				// trailing '/' if it lacks one, because the report id is concatenated straight
				// onto it below.
				if (FvE.Bj(reportUrl))
				{
					reportUrl = serverUrl; 
				}
				else
				{
					if (!reportUrl.EndsWith("/"))
					{
						reportUrl += "/";
					}
					serviceUrl = FvE.Rl(reportUrl,true);
					serviceUrl = FvE.Rl(serviceUrl,true);
				}
			
				cjk = new FJw();
			
				// UsePlatformHTTP is set to 'false' on the settings for this first Fzs only; the
				// second Fzs is built straight from context.We().
				FKE settings = context.Wd();
				settings.vP(context.We());
				settings.PS("UsePlatformHTTP", "false");
				Fzs conn = new Fzs(settings);
				try
				{
					// This object is passed to conn.Q before the form is sent, and G is the only
					// place cjk gains entries.
					conn.Q(this);
					// The user name and password pass through FvE.BK. The report id appears twice:
					// once in startURL with '?' and '=' percent-encoded (%3F, %3D), and once
					// inside qs, where the percent signs are encoded again (%253F).
					conn.o("un=" + FvE.BK(user) + "&hasRememberUn=true&startURL=%2F" + reportId + "%3Fcsv%3D1&useSecure=true&lt=standard&qs=r%3D" + serviceUrl + reportId + "%253Fcsv%253D1&display=page&username=" + FvE.BK(user) + "&pw=" + FvE.BK(password));
					conn.c(Fqm.i);
				}
				finally
				{
					conn.k();
				}
				// IsAuthCookie accepts exactly nine names and G stores each name at most once, so
				// the comparison with 9 matches that ceiling.
				if (cjk.s() < 9)
				{
					throw FqB.Q("QueryException","Get authentication cookies failed, please check your username and password.");
				}
				conn = new Fzs(context.We());
				try
				{
					// Every stored name and value pair is passed to conn.U before the report
					// request, in the order FJK yields them.
					FJK keys = cjk.p();
					while (keys.Wr())
					{
						string key = (string)keys.WH();
						string value = (string)cjk.B(key);
						conn.U(key,value);
					}
				
					conn.w(reportUrl + reportId + "?csv=1&enc=UTF-8");
					byte[] byteSource = conn.s();
					string encoding = Fzs.k(conn.N());
					string reportContent;
					// When the encoding from conn.N() matches 'ms932', the bytes are decoded as
					// Shift-JIS, and header names are later replaced by positional names.
					if (FwG.h(encoding,"ms932"))
					{
						reportContent = FvE.Rn(byteSource,"Shift-JIS");
					}
					else
					{
						reportContent = FvE.yK(byteSource);
					}
					// Newlines become FBv.K, then the text is cut at the first doubled FBv.K, so
					// only the part before the first blank line is parsed.
					reportContent = reportContent.Replace("\n",FBv.K);
					int blankLinePos = reportContent.IndexOf(FBv.K + FBv.K);
					if (blankLinePos != -1)
					{
						reportContent = FwG.s(reportContent,0,blankLinePos);
					}
					FBv reader = new FBv(reportContent,",",true);
					reader.N(new FJA());
	
					int lowBound = 0;
					int upperBound = -1;
					FJA records = reader.N(lowBound,upperBound);
					FJA header = reader.Y();
					// Rows are emitted only when records.J() exceeds reader.U() and the header is
					// non-empty. Iteration starts at reader.U(), and each row goes to context.dC
					// keyed by the text of its first column.
					if(records != null && header != null && records.J() > reader.U() && header.J() > 0)
					{
						for (int i = reader.U(); i < records.J(); i++)
						{
							string firstCol = "";
							for (int k = 0; k < header.J(); k++)
							{
								object vl = ((FJA)records.k(i)).k(k);
								if (k == 0) 
								{
									firstCol = vl == null ? "" : (string)vl;
								}
								// Column names pass through FBl.M. For ms932 replies they become
								// 'column' plus the index, so the third column is named column2.
								string fd = FBl.M((string)header.k(k));
								if (FwG.h(encoding,"ms932"))
								{
									fd = "column" + k;
								}
								// A null cell is output as an empty string, as is a null first
								// column in firstCol.
								context.dO(fd,vl == null ? "" : (string)vl);	
							}
							context.dC(firstCol, null);
						}
					}
				}
				finally
				{
					conn.k();
				}
			}
		}

		public void tH(int codepage,String data) {
		}
		
		public void tt(String name,int cookieType,String cookieValue) {
		}
		
		public void tr(int size,String contentType) {
		}
		
		public void Gv(int newState) {
		}
		
		public void tO(int codepage,String data) {
		}
		
		public void tC(String name,String value) {
		}
		
		public void tl(String name,bool[] flags) {
		}
		
		/// <summary>
		/// Keeps only names IsAuthCookie accepts, and the first value seen for a name wins; later
		/// cookies with the same name are ignored.
		/// </summary>
		public void G(String name,String value,String expires,String domain,String path,bool secure) {
			if (IsAuthCookie(name))
			{
				if (!cjk.ContainsKey(name))
				{
					cjk.V(name,value);
				}
			}		
		}
		
		/// <summary>
		/// Always sets result[0] to true, so the array must have at least one element.
		/// </summary>
		public void f(byte[] data,String version,String statusCode,String etag,bool[] result) {
			result[0] = true;
		}
		
		public void Gb(String message) {
		}
		
		public void GS(int bytesDone) {
		}
		
		public void tX(String name,int stringType,String val) {
		}
		
		public void y(int mimeCharset,long dataLength,int offset,byte[] buffer) {
		}
		
		
		/// <summary>
		/// Exact, case-sensitive match against nine fixed names, since string.Equals with a string
		/// argument compares ordinally. A null cookieName throws a NullReferenceException on the
		/// first Equals call.
		/// </summary>
		private bool IsAuthCookie(String cookieName) {
			bool isAuth;
			if (cookieName.Equals("rememberUn") || cookieName.Equals("com.salesforce.LocaleInfo") || cookieName.Equals("oinfo") || cookieName.Equals("sfdc_lv2") || cookieName.Equals("disco") || cookieName.Equals("sid") || cookieName.Equals("sid_Client") || cookieName.Equals("clientSrc") || cookieName.Equals("inst"))
			{
				isAuth = true;
			}
			else 
			{
				isAuth = false;
			}
			return isAuth;
		}
	}
}
