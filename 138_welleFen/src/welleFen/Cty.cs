using System;
using System.Web;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.Core;

namespace welleFen
{
	internal class Cty: XK
	{
		/// <summary>
		/// Format for timestamps down to milliseconds, used by C for both of its stamps.
		/// </summary>
		protected internal static  string Q= "yyyy-MM-dd'T'HH:mm:ss.fff";
		protected internal static  string J= "<input name='url'            desc='Url to the Organization root or the Odata services file. For example, http://MySite/MyOrganiztion/XRMServices/2011/OrganizationData.svc.' required='true' source='mscrm2_url' />";
		protected internal static  string X= "<input name='devicecredentiallocation'       desc='The file path which is stored device name and device password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";
		protected internal static  string B= "<input name='devicecredentialPassword'       desc='The password to encrypt device password. If the password is empty, the device password is not encrypted. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />";
		protected internal static  string cjc= "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name='logfile'        desc='Specifies a file where the request and response is logged. Caution: The logfile can grow large. Use sparingly.'/><input name='verbosity'      desc='An integer describing the level of logging detail to use.'/><input name='charset'        desc='The character set if you want to explicitly set the character encoding when reading data. For example, UTF-8.' default='UTF-8'/><input name='crmversion'     desc='The version of CRM which connection use for. Accepted entries are: [CRM Online,CRM 2011,CRM 2011IFD,CRM 4.0,CRM 4.0IFD,CRM2013]' /><input name='usev4service'   desc='Set this attribute to use v4 service if crm version is CRM 2011.' values='true, false' /><input name='organizationname'           desc='organizationname' />";
		protected internal static  string o= "<input name='devicename'     desc='The user-defined Windows Live Services Device ID. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/><input name='devicepassword' desc='The user-defined Windows Live Services Device Password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.'/>";
		/// <summary>
		/// Built by joining cjc, o, X and J with further inputs, so editing any of those fragments
		/// also changes R.
		/// </summary>
		protected internal static  string R= cjc + o + X + J + "<input name='stsaddress'     desc='Url to security token service end point. The Dynamics CRM Online with windows live id authentication is https://login.live.com/extSTS.srf, and the Dynamics CRM Online with office 365 authentication is https://login.microsoftonline.com/RST2.srf'/><input name='user'           desc='Username to log in with.' source='mscrm2_user' /><input name='password'       desc='Password to log in with.' source='mscrm2_password' /><input name='authscheme'     desc='authscheme'/>";
		/// <summary>
		/// Starts with cjc, so every input described there is also part of u.
		/// </summary>
		protected internal static  string u= cjc + "<input name='securitydata'               desc='securitydata' /><input name='assertionid'                desc='assertionid' /><input name='crmticket'                  desc='crmticket' /><input name='callerid'                   desc='Set this attribute to impersonate a User'/><input name='user'                       desc='Username to log in with.' source='mscrm2_user' /><input name='password'                   desc='Password to log in with.' source='mscrm2_password' />";
		protected internal static  string cjd= "<output name=entityset        desc='The entity set that contains the entity.' /><output name=key              desc='The id field of the table.' /><output name=logicalname#     desc='A list of logical name of properties for the entity.' /><output name=schemaname#      desc='A list of schema name of properties for the entity.' /><output name=type#            desc='The type of property. In the same order as name#' /><output name=description#     desc='The description of property. In the same order as name#' /><output name=readonly#        desc='Whether the property is readonly. In the same order as name#' /><output name=precision#       desc='The precision of property if the property is the numeric type. In the same order as name#' /><output name=scale#           desc='The scale of property if the property is the numeric type. In the same order as name#' /><output name=size#            desc='The size of property. In the same order as name#' /><output name=values#          desc='The name value mapping for the property. In the same order as name#' />";
		protected internal static  string cje= "<output name=*                         desc='Organziation may be returned with many values.' />";
		protected internal static  int s= 50;
		public static  int g= 0;
		public static  int cjf= 38;
		public static  int r= 60;
		public static  int H= 120;
		public static  int cjg= 1;
		public static  int t= 20;
		public static  int cjh= 1;
		/// <summary>
		/// Throws only when an error message was recorded in cji during parsing (CEt.Kj is the
		/// emptiness test, as the EntitySet check in a shows), using the caller's error code. Call
		/// it after D.
		/// </summary>
		protected internal void x(string errorCode)
		{
			bool noError= CEt.Kj(cji);
			if(!noError)			
			{
				throw CGG.g(errorCode,cji, new object[] {});
			}
		}
		/// <summary>
		/// Derives the settings object cjn from the connection, then picks authscheme and G from
		/// the version value CtX.a. Versions matching none of the nine compared constants raise a
		/// CoreException. Only the bs and ff branches set w to true, and the bz, fK, bs and ff
		/// branches pass CGa.F(f, Y) to CGa.y, while the others pass null.
		/// </summary>
		protected internal void K(CRl connection)
		{
			cjn= connection.pt();
			CEt.aW(connection.pX(),cjn,false);
			bool flag;
			// Sets the default authscheme before any version branch runs; most branches then
			// overwrite it with "basic".
			flag= CEt.Kj(connection.Vc(CtX.G));
			if(flag)
			{
				cjn.Yc("authscheme","basic");
			}
			else
			{
				cjn.Yc("authscheme",connection.Vc(CtX.G));
			}
			flag= CEt.Kj(connection.Vc(CtX.s));
			if(!flag)
			{
				cjm= connection.Vc(CtX.s);
			}
			string crmVersion= connection.Vc(CtX.a);
			flag= !(crmVersion.Equals(CtX.ft)||crmVersion.Equals(CtX.fw)||crmVersion.Equals(CtX.fb));
			if(flag)
			{
				flag= !(crmVersion.Equals(CtX.bz)||crmVersion.Equals(CtX.fK));
				if(flag)
				{
					flag= !(crmVersion.Equals(CtX.bc));
					if(flag)
					{
						flag= !(crmVersion.Equals(CtX.bi));
						if(flag)
						{
							flag= !(crmVersion.Equals(CtX.bs));
							if(flag)
							{
								flag= !(crmVersion.Equals(CtX.ff));
								if(flag)
								{
									string errorCode= "CoreException";
									string message= "Set the \'{0}\' connection string property to one of the following values: CRM 4.0, CRM 4.0 IFD, CRM 2011, CRM 2011IFD, CRM Online.";
									object[] args= new object[] {CtX.a};
									throw CGG.g(errorCode,message, args);
								}
								else
								{
									cjn.Yc("authscheme","basic");
									w= true;
									this.G= CGa.y(CGa.F(connection.Vc(CtX.f),connection.Vc(CtX.Y)),connection.Vc(CtX.f));
								}
							}
							else
							{
								cjn.Yc("authscheme","basic");
								w= true;
								this.G= CGa.y(CGa.F(connection.Vc(CtX.f),connection.Vc(CtX.Y)),connection.Vc(CtX.f));
							}
						}
						else
						{
							cjn.Yc("authscheme","basic");
							this.G= CGa.y(null,connection.Vc(CtX.f));
						}
					}
					else
					{
						// Only the bc branch keeps a caller-supplied authscheme, falling back to
						// "basic" when it is empty.
						flag= !CEt.Kj(connection.Vc(CtX.G));
						if(!flag)
						{
							cjn.Yc("authscheme","basic");
						}
						else
						{
							cjn.Yc("authscheme",connection.Vc(CtX.G));
						}
						this.G= CGa.y(null,connection.Vc(CtX.f));
					}
				}
				else
				{
					cjn.Yc("authscheme","basic");
					this.G= CGa.y(CGa.F(connection.Vc(CtX.f),connection.Vc(CtX.Y)),connection.Vc(CtX.f));
				}
			}
			else
			{
				cjn.Yc("authscheme","basic");
				this.G= CGa.y(null,connection.Vc(CtX.f));
			}
		}
		/// <summary>
		/// Reads the CtX.wp property as comma-separated "field direction" pairs and formats each
		/// pair into the given template, with the field as {0} and "Ascending" or "Descending" as
		/// {1}. Results are joined with no separator. For example, "name asc,age DESC" with format
		/// "[{0} {1}]" gives "[name Ascending][age Descending]". An empty property gives "".
		/// </summary>
		protected internal static string P(CRl connection, string format)
		{
			string result= "";
			string orderBy= connection.Vc(CtX.wp);
			bool flag= CEt.Kj(orderBy);
			if(!(flag))
			{
				string[] parts= CEt.JB(orderBy,",");
				for(int i= 0;i<parts.Length;i++)
				{
					string[] pair= CEt.JB(parts[i]," ");
					// A pair must split into exactly two pieces on a space; anything else aborts
					// the whole clause.
					flag= pair.Length == 2;
					if(!(flag))
					{
						throw CGG.g("CoreException","Invalid ordertype format.", new object[] {});
					}
					// Directions are compared case-insensitively; any word other than asc or desc
					// throws.
					flag= !(pair[1].ToLower().Equals("asc"));
					if(!(flag))
					{
						result+= string.Format(format,pair[0],"Ascending");
					}
					else
					{
						flag= !(pair[1].ToLower().Equals("desc"));
						if(!(flag))
						{
							result+= string.Format(format,pair[0],"Descending");
						}
						else
						{
							throw CGG.g("CoreException","The order by string is invalid.", new object[] {});
						}
					}
				}
			}
			string orderClause= result;
			return orderClause;
		}
		/// <summary>
		/// Same as m, with CtX.wD as the source passed to connection.wR.
		/// </summary>
		protected internal static string[] v(CRl connection, string name, Cid columns, Cid values, string type)
		{
			string[] result= m(connection,name,columns,values,type,CtX.wD);
			return result;
		}
		/// <summary>
		/// Pulls the two parts of a compound column value out of the column list for a field name.
		/// For owner, lookup and customer it looks for name+CtX.bY into result[0] and name+CtX.bv
		/// into result[1]; for partylist and calendarrules it uses name+CtX.bx and name+CtX.bu.
		/// Each matched column is cleared via columns.a, and the bj or bl companion column is
		/// cleared without being read. Other types return two nulls.
		/// </summary>
		protected internal static  string[] m(CRl connection, string name, Cid columns, Cid values, string type, string source)
		{
			string[] result;
			result= new string[2];
			int index= 0;
			bool flag= !((type.Equals("owner"))||(type.Equals("lookup"))||(type.Equals("customer")))
				;
			if(!(flag))
			{
				// Index -1 means the column is absent. owner and customer then throw, while lookup
				// leaves that slot null.
				index= columns.IndexOf(name+CtX.bY);
				object[] args;
				flag= index == -1;
				if(!(flag))
				{
					// The value is looked up through connection.wR by its index in values, which
					// must line up with columns.
					result[0]= connection.wR(source,(int)(values.n(index)));
					columns.a(index,"");
				}
				else
				{
					flag= !((type.Equals("owner"))||(type.Equals("customer")))
						;
					if(!(flag))
					{
						string errorCode= "CoreException";
						string message= "The {0}_LogicalName and {0}_Id are both required to set {0}.";
						args= new object[] {name};
						throw CGG.g(errorCode,message, args);
					}
				}
				index= columns.IndexOf(name+CtX.bv);
				flag= index == -1;
				if(!(flag))
				{
					result[1]= connection.wR(source,(int)(values.n(index)));
					columns.a(index,"");
				}
				else
				{
					flag= !((type.Equals("owner"))||(type.Equals("customer")))
						;
					if(!(flag))
					{
						string errorCode= "CoreException";
						string message= "The {0}_LogicalName and {0}_Id are both required to set {0}.";
						args= new object[] {name};
						throw CGG.g(errorCode,message, args);
					}
				}
				index= columns.IndexOf(name+CtX.bj);
				flag= index == -1;
				if(!(flag))
				{
					columns.a(index,"");
				}
			}
			else
			{
				// Unlike the owner group, missing columns here are never an error; the slot just
				// stays null.
				flag= !((type.Equals("partylist"))||(type.Equals("calendarrules")));
				if(!(flag))
				{
					index= columns.IndexOf(name+CtX.bx);
					flag= index == -1;
					if(!(flag))
					{
						result[0]= connection.wR(source,(int)(values.n(index)));
						columns.a(index,"");
					}
					index= columns.IndexOf(name+CtX.bu);
					flag= index == -1;
					if(!(flag))
					{
						result[1]= connection.wR(source,(int)(values.n(index)));
						columns.a(index,"");
					}
					index= columns.IndexOf(name+CtX.bl);
					flag= index == -1;
					if(!(flag))
					{
						columns.a(index,"");
					}

				}
			}
			string[] pair= result;
			return pair;
		}
		/// <summary>
		/// Parses xml with this object as the event handler, so N, m and cV run during YH and
		/// rebuild p and cjk. Errors are not thrown but left in cji for x. The parser is disposed
		/// right after parsing and kept in cjj.
		/// </summary>
		protected internal void D(string xml)
	    {
			cjj= new Xz();
			cjj.g(this);
			cjj.W(false);
			cjj.D(false);
			cjj.YW("CacheContent=false");
			cjj.YW("CheckPendingException=false");
			cjj.YH(xml);
			cjj.Dispose();
		}
		/// <summary>
		/// Registers a device by posting a DeviceAddRequest built from a fresh GUID as client name
		/// plus the given name and password, and returns the raw response from j.
		/// </summary>
		protected internal string M(Cpt settings, CtG cipher, string deviceName, string devicePassword)
		{
			System.Guid guid= System.Guid.NewGuid();
			string clientName= guid.ToString();
			string request = "<DeviceAddRequest>  <ClientInfo name=\"" + clientName +"\" version=\"1.0\"/>  <Authentication>   <Membername>11" + deviceName + 
"</Membername>   <Password>" + devicePassword + "</Password>  </Authentication></DeviceAddRequest>";

			string response= j(settings,cipher,"https://login.live.com/ppsecure/DeviceAddCredential.srf",request);
			return response;
		}
		/// <summary>
		/// With a store, only text4 and text6 are passed to store.b and everything else is ignored.
		/// Without one, text1–text8 are written to fixed connection properties. The numbers are
		/// written only when not -1, and text9 only when not empty. pi is called last, after all
		/// properties are set.
		/// </summary>
		internal static void E(Cmw store, CRl connection, string text1, string text2, string text3, string text4, string text5, string text6, string text7, string text8, int number1, int number2, int number3, string text9)
		{
			bool flag= store == null;
			if(!(flag))
			{
				store.b(text4,text6);
			}
			else
			{
				connection.wX(CtX.R,text1);
				connection.wX(CtX.wf,text2);
				connection.wX(CtX.u,text3);
				connection.wX(CtX.z,text4);
				connection.wX(CtX.wt,text5);
				connection.wX(CtX.wb,text6);
				connection.wX(CtX.wE,text7);
				connection.wX(CtX.wK,text8);
				flag= number1 == -1;
				if(!(flag))
				{
					connection.wX(CtX.wG,""+number1);
				}
				flag= number2 == -1;
				if(!(flag))
				{
					connection.wX(CtX.wO,""+number2);
				}
				flag= number3 == -1;
				if(!(flag))
				{
					connection.wX(CtX.wH,""+number3);
				}
				flag= CEt.Kj(text9);
				if(!(flag))
				{
					connection.wX(CtX.wY,text9);
				}
				connection.pi();
			}
		}
		protected internal static string P(string response)
		{
			string message;
			try
			{
				Xz parser= new Xz();
				parser.YW("ResolveXPathOnSet=true");
				parser.YH(response);
				bool hasFault= parser.YL("/Envelope/Body/Fault/Reason/Text");
				if(hasFault)
				{
					parser.Yg("/Envelope/Body/Fault/Reason/Text");
					message= "Server reported error: "+ parser.T();
				}
				else
				{
					message= response;
				}
			}
			catch(System.Exception)
			{
				message= "";
			}
			return message;
		}
		protected internal static string j(Cpt settings, CtG cipher, string url, string envelope)
		{
			string response= I(settings,cipher,url,envelope,null);
			return response;
		}
		/// <summary>
		/// Posts envelope to url and returns the body decoded with the CtX.s charset. The request
		/// is logged only when a log file is set, no cipher is given, and verbosity is at least 3.
		/// The content type defaults to application/soap+xml when contentType is empty.
		/// </summary>
		protected internal static string I(Cpt settings, CtG cipher, string url, string envelope, string contentType)
		{
			string response= "";
			string logFile= settings.Vi(CtX.ws);
			int verbosity= CEt.I(settings.Vi(CtX.wz),0);
			bool flag= CEt.Kj(logFile)||!(null==cipher);
			if(!(flag))
			{
				flag= verbosity < 3;
				if(!(flag))
				{
					string requestFormat= "Post Envelope [Request]{0}";
					string[] requestArgs= new string[] {envelope};
					CjK.P(logFile).u(3,CEt.JG(requestFormat,requestArgs));
				}
			}
			Cso http= new Cso(settings);
			try
			{
				// This check reads the literal "verbosity" key, while the logging check above
				// reads CtX.wz.
				flag= CEt.I(settings.Vi("verbosity"),0) >= 4;
				if(!(flag))
				{
					http.H(0);
				}
				http.K(envelope);
				http.g("utf-8");
				flag= !(CEt.Kj(contentType));
				if(!(flag))
				{
					http.C("application/soap+xml");
				}
				else
				{
					http.C(contentType);
				}
				response= http.x(url);
			}
			catch(System.Exception ex)
			{
				response= http.I();
				flag= CEt.Kj(response);
				if(!(flag))
				{
					flag= null==cipher;
					if(!(flag))
					{
						response= cipher.x(response);
					}
					string error= P(response);
					flag= !(CEt.Kj(error));
					if(!(flag))
					{
						error= response;
					}
					flag= CEt.Kj(logFile);
					if(!(flag))
					{
						flag= verbosity < 3;
						if(!(flag))
						{
							string responseFormat= "Post Envelope [Response Error]{0}";
							string[] responseArgs= new string[] {response};
							CjK.P(logFile).u(3,CEt.JG(responseFormat,responseArgs));
						}
					}
					http.M();
					throw CGG.g("CoreException",error, new object[] {});
				}
				http.M();
				throw CGG.g("CoreException",CEt.tb(ex), new object[] {});
			}
			// The success path reads the body and only then calls http.M.
			response= CEt.JC(http.x(),settings.Vi(CtX.s));
			http.M();
			string result= response;
			return result;
		}
		/// <summary>
		/// Returns two formatted stamps: now, and now plus 3000000000 in the units of CEa.H().
		/// </summary>
		protected internal static string[] C()
		{
			string[] stamps= new string[2];
			CEa now= CEa.C();
			CEa later= new CEa(now.H()+3000000000L);
			stamps[0]= now.Z(Q);
			stamps[1]= later.Z(Q);
			string[] result= stamps;
			return result;
		}
		/// <summary>
		/// Rejects a null or empty entity set, then lowercases it for comparisons.
		/// </summary>
		protected internal static string a(string entitySet)
		{
			bool flag;
			flag= !(CEt.Kj(entitySet));
			if(!(flag))
			{
				throw CGG.g("CoreException","The EntitySet attribute is null or empty", new object[] {});
			}
			string result= entitySet.ToLower();
			return result;
		}
		/// <summary>
		/// Returns text up to the first separator, or all of it when there is none; q("a.b.c", ".")
		/// gives "a".
		/// </summary>
		protected internal static string q(string text, string separator)
		{
			string result;
			bool notFound= text.IndexOf(separator)== -1;
			if(!(notFound))
			{
				result= Cma.C(text,0,text.IndexOf(separator));
			}
			else
			{
				result= text;
			}
			string value= result;
			return value;
		}
		/// <summary>
		/// True only when the connection reports a positive count for CtX.x.
		/// </summary>
		protected internal static bool v(CRl connection)
		{
			int count= connection.VY(CtX.x);
			bool result;
			bool flag= count <= 0;
			if(!(flag))
			{
				result= true;
			}
			else
			{
				result= false;
			}
			bool value= result;
			return value;
		}
		/// <summary>
		/// Text event: decodes the bytes with charset cjm and appends them to cjk. As in the other
		/// callbacks, an error is stored only when cji is still empty, so the first error wins.
		/// </summary>
		public void cV(byte[] data)
		{
			try
			{
				cjk.Jk(CEt.Ko(CEt.JC(data,cjm)));
			}
			catch(System.Exception ex)
			{
				bool flag= !CEt.Kj(cji);
				if(!flag)
				{
					cji= CEt.JG("The XML could not be parsed: {0}",new string[] {CEt.tb(ex)});
				}
			}
		}
		public  void cJ(string text)
		{
		}
		/// <summary>
		/// End-element event. It strips any prefix, checks that the path p ends with "/" plus the
		/// local name, and if so shortens p by that length. For example, p "/a/b" and qName "ns:b"
		/// leave "/a". A mismatch records an error. cjk is reset to length 0 afterwards even when
		/// an error occurs.
		/// </summary>
		public virtual void m(string uri, string qName, string localName, bool empty)
		{
			try
			{
				cjl= y(qName);
				// Substring throws when p is shorter than the name; the catch below turns that
				// into a parse error.
				string tail= (this.p.ToString()).Substring(this.p.Vf()- cjl.Length- 1);
				bool flag= tail.Equals("/"+ cjl);
				if(flag)
				{
					this.p.W(this.p.Vf()-(cjl.Length+1));
				}
				else
				{
					flag= !CEt.Kj(cji);
					if(!flag)
					{
						cji= "The XML could not be parsed: The xpath could not be processed.";
					}
				}
			}
			catch(System.Exception ex)
			{
				bool flag= !CEt.Kj(cji);
				if(!flag)
				{
					cji= CEt.JG("The XML could not be parsed: {0}",new string[] {CEt.tb(ex)});
				}
			}
			cjk.W(0);
		}
		public  void ch(string text)
		{
		}
		 public  void fA(int code, string text)
		{
		}
		 public  void fl(string name, string[] values)
		{
		}
		 public  void cR(string text)
		{
		}
		 public  void cX(string text)
		{
		}
		 public  void cS(string text)
		{
		}
		 public  void fO(string name, string value)
		{
		}
		/// <summary>
		/// Start-element event: appends "/" plus the local name to p, which m later removes.
		/// </summary>
		public virtual void N(string uri, string qName, string localName, bool empty)
		{
			try
			{
				cjl= y(qName);
				this.p.Jk("/"+ cjl);
			}
			catch(System.Exception ex)
			{
				bool flag= !CEt.Kj(cji);
				if(!flag)
				{
					cji= CEt.JG("The XML could not be parsed: {0}",new string[] {CEt.tb(ex)
						});
				}
			}
		}
		 /// <summary>
		 /// Drops a namespace prefix: "soap:Envelope" gives "Envelope", and names without a colon
		 /// are returned as they are.
		 /// </summary>
		 public string y(string name)
		{
			int index= name.IndexOf(':');
			string result;
			bool flag= index > -1;
			if(!(flag))
			{
				result= name;
			}
			else
			{
				result= Cma.o(name,index+1);
			}
			string localName= result;
			return localName;
		}
		 public void fz(string name, string value)
		{
		}
		 /// <summary>
		 /// First parse error message, or "" when parsing succeeded; x reads it.
		 /// </summary>
		 protected internal string cji= "";
		 protected internal  Xz cjj= null;
		 /// <summary>
		 /// Current element path built by N and trimmed by m.
		 /// </summary>
		 protected internal CmV p= new CmV();
		 /// <summary>
		 /// Text collected by cV for the element being parsed, cleared at each end tag.
		 /// </summary>
		 protected internal CmV cjk= new CmV();
		 protected internal  string cjl= "";
		 protected internal  string cjm= "utf-8";
		 /// <summary>
		 /// Settings filled by K and read as the connection settings elsewhere.
		 /// </summary>
		 protected internal  Cpt cjn= null;
		 protected internal  string G= "";
		 /// <summary>
		 /// Set true by K only for the bs and ff versions.
		 /// </summary>
		 protected internal  bool w= false;
	}
}
