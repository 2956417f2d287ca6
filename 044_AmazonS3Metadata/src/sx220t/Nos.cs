/*
 * Renders result rows as an Atom XML feed, or as a single Atom entry when v is set, with typed
 * m:properties content. FC reads the settings row fxp once: title and base link, the select and
 * expand_select lists, column aliases and types from fxo into a, the key columns and the top
 * value. Each row then passes through mV, which writes the feed header once through WriteHeader
 * and Ua, and then through UE, which builds the entry text with BuildEntry and c. FF closes the
 * output through Cw, adding a next-page link for feeds. FZ and UV both route through UI, guarded
 * by fxx, so a statuscode value is passed on at most once per instance.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace sx220t
{
	internal class Nos:Nom
	{
		/// <summary>
		/// Set when the first row is rendered in single-entry mode; a second row then makes UE
		/// throw.
		/// </summary>
		private bool entryWritten = false;
		/// <summary>
		/// Settings row for the request; FC fills it from context.b() when it is still null.
		/// </summary>
		protected internal NZZ fxp = null;
		private string singleEntry = "";
		protected internal string fxq = "";
		protected internal string fxr = "";
		protected internal bool v = false;
		private string requestMethod = null;
		protected internal uNo fxs = new uNo();
		protected internal uNo d = new uNo();
		/// <summary>
		/// Reused for every entry and reset at the start of BuildEntry, so the string returned by
		/// BuildEntry must be taken before the next row.
		/// </summary>
		private uuI entryBuffer = new uuI();
		private uuI entryAttributes = new uuI();
		/// <summary>
		/// Key predicate text built by c for the current row, for example ('7') or (Id=3,Name='x'),
		/// appended to id and link hrefs.
		/// </summary>
		protected internal uuI B = new uuI();
		/// <summary>
		/// Comma-joined key values of the current row, used as the entry title.
		/// </summary>
		internal string e = "";
		/// <summary>
		/// Maps lowercased column names to their alias and type; p, o and q all look names up here,
		/// so callers must pass lowercased names.
		/// </summary>
		protected internal uNo a = new uNo();
		private uNP<string> keyColumns = new uNP<string>();
		/// <summary>
		/// Entries written to fxm since the last FZ call.
		/// </summary>
		protected internal int fxu = 0;
		/// <summary>
		/// Rows seen so far; it is incremented before each entry is built, so the first row's
		/// fallback key is 1.
		/// </summary>
		protected internal int fxv = 0;
		/// <summary>
		/// A value of 0 makes mV skip building every row.
		/// </summary>
		protected internal int fxw = -1;
		protected internal bool fxx = false;
		/// <summary>
		/// When true, BuildEntry takes property names from the row itself rather than from a, and
		/// WriteProperty keeps those names instead of aliases.
		/// </summary>
		protected internal bool O = false;

		public override void FF(utw context)
		{
			// The header is written even when no row arrives, so an empty result still yields a
			// complete feed.
			if (!(fxn || v))
			{
				WriteHeader(context,null);
			}
			Cw(context);
		}
		public override void FC(utw context)
		{
			base.FC(context);
			// FormatAsEntry switches to single-entry output, which has no feed wrapper.
			if (NJI.Uw("FormatAsEntry", context.h))
				v = true;

			if ( fxp == null ) 
				fxp=context.b();

			requestMethod = fxp.Y("");
			// The operation comes from the first item of fwp when it has any; otherwise it is
			// looked up by the _opname setting.
			if ( context.h.fwp.u() > 0) 
			{
				uaF operation=(uaF)context.h.fwp.o();
				if (operation != null) 
					fxo=operation.p(); 
			} 
			else 
			{
				string opName = fxp.VN("_opname", false);
				if (opName != null) 
					fxo=(utE)context.h.V.v(opName);
			}
			
			if (fxp != null && fxp.Y("odata:title") != null) 
			{
				fxr=fxp.Y("odata:title");
				fxq=fxp.Y("odata:link");
				if (fxq == null)
					fxq = "";
				// When the link contains .rsc, fxq is rebuilt from uuc.D over the span ending
				// right after that suffix, followed by a slash, before the optional @ suffix is
				// added.
				int rscIndex=fxq.IndexOf(".rsc");
				if (rscIndex > -1)
					fxq=uuc.D(fxq,0,rscIndex + 4) + "/";
				string suffix=uaD.W(uNy.W());
				if (!tQr.ai(suffix))
					fxq+="@" + suffix + "/";
			}
			// In single-entry mode the namespace declarations and xml:base that Ua would put on
			// the feed element go onto the entry element instead.
			if (v && entryAttributes != null)
			{
				entryAttributes.Jg("").Jg(n()).Jg("\"");

			    entryAttributes.Jg(" xmlns=\"").Jg("http://www.w3.org/2005/Atom").Jg("\"");
				
				entryAttributes.Jg(" xmlns:m=\"").Jg(k()).Jg("\"");

				entryAttributes.Jg(" xmlns:info=\"").Jg("http://ns.example/ns?Ops/v2/").Jg("\"");

				entryAttributes.Jg(" xml:base=\"").Jg(NJI.M(fxq)).Jg("\"");
			}

			// Each selected item is keyed by its lowercased alias, or by the lowercased item
			// itself when p finds no alias; BuildEntry later checks property aliases against these
			// keys.
			string list = fxp.VN("odata:select", true);
			if (!NJI.i(list)) 
			{
				string[] items=tQr.bn(list,true);
				for (int index = 0; index < items.Length; index++) 
				{
				    string mapped=p(items[index].ToLower());
					if(!NJI.i(mapped))
						fxs.R(mapped.ToLower(),items[index]);
					else
						fxs.R(items[index].ToLower(),items[index]);
				}
			}
			// Every expand_select item must contain a colon; for example Orders:Total is filed
			// under Orders, and BuildEntry uses that list to filter the inline properties of the
			// Orders relationship.
			list = fxp.VN("odata:expand_select",true);
			if (!NJI.i(list)) 
			{
				string[] items=tQr.bn(list,true);
				for (int index = 0; index < items.Length; index++) 
				{
					string table=items[index].Substring(0,items[index].IndexOf(':'));
					if(!d.ContainsKey(table))
						d.R(table, new uNP<string>());
					uNP<string> columns = (uNP<string>)d.v(table);
					columns.Add(items[index]);
				}
			}
			
			O = ((fxs.p() <= 0) && Nom.k(fxo));
			if (fxo != null && !O) 
			{
				// Aliases default to the column name when empty, and columns flagged fwb become
				// key columns.
				for (int index = 0; index < fxo.J.i(); index++) 
				{
					NJN column=(NJN)fxo.J.D(index);
					string name=column.o;
					string alias=column.x;
					if(tQr.ai(alias))
						alias=name;
					string type=column.K;
					a.R(name.ToLower(),new Tn(alias, type));
					if(column.fwb)
						keyColumns.Add(name);
				}
			} 
			else 
			{
				if(fxp.o("odata:key")>0) 
				{
					// Without fxo columns, keys come from the repeated odata:key values, which are
					// read with 1-based indexes.
					int keyCount = fxp.o("odata:key");
					for (int index = 1; index <= keyCount; index++) 
						keyColumns.Add(fxp.q("odata:key", index));
				}
			}
			
			// A key that contains a colon is replaced in place by uuc.c taken from just past its
			// first colon.
			for (int index = 0; index < keyColumns.W(); index++) 
			{
				string key=keyColumns.l(index);
				if(key != null && key.IndexOf(':') > -1) 
					keyColumns.VF(uuc.c(key,key.IndexOf(':') + 1),index);
			}

			fxw = tQr.EW(fxp.Y("odata:top"),-1);
		}
		public override void mV(utw context,NZZ row)
		{
			if (!(fxn || v))
			{
				WriteHeader(context,row);
			}
			//See if we need to build an entry
		    bool build=true;
			// Only a top value of exactly 0 suppresses entries; fxw is not counted down here.
			if(fxw == 0)
				build = false;

			//build or finish building entry, and see if we need to transmit it
			if(build)
			{
				UE(context,row);
			}
		}

		protected internal void c(NZZ row)
		{
			// B and e are reset first, so each call reflects only the given row.
			B.p(0);
		    B.Jg("(");
			e="";
			int keyCount = 0;
			for (int index = 0; index < keyColumns.W(); index++) 
			    if(keyColumns.l(index) != null)
				keyCount++;

		    if (keyCount > 0)
			{
				for (int index = 0; index < keyColumns.W(); index++)
				{
				    string column = keyColumns.l(index);
					
					if (column != null)
					{
						string value=row.Y(column);
						// A missing key value falls back to the row counter, so the third row with
						// no Id value gets the key 3.
						if(value == null) 
						    value = fxv + "";
						
						if(!NJI.i(e))
						{
							e+=",";
							B.Jg(",");
						}
						e+=value;
						
						string type = o(column.ToLower());
						// With one key only the value is written, as ('7'); with several keys each
						// is named, as (Id=3,Name='x').
						if (keyCount > 1)
							B.Jg(column).Jg("=");
						// An empty type counts as string, so columns unknown to a get quoted
						// values.
						if(NJI.i(type) || type.ToLower().Equals("string"))
							B.Jg("'" + NJI.M(value) + "'");
						else
							B.Jg(value);
					}
				}
			}
			else
			{
				// With no key columns the row counter alone forms the key, for example (3) for the
				// third row.
				e = fxv + "";
				B.Jg(e);
			}
		    B.Jg(")");
		}

		protected internal string f(string name)
		{
			string type=t(name,null);
			return type;
		}
		protected internal string t(string name,string type)
		{
			string result;
			// With no type given, the type is looked up in a; a name missing there yields an empty
			// string, which falls through to the final branch and maps like string.
			if(type == null)
				type = o(name);
			if ( type == null || type.ToLower().Equals("string") ) 
                result = fxl < Nom.h ? Nom.P : Nom.d;

			else 
			{
				type=type.ToLower();
				// For fxl at or above Nom.h, date is matched before the shared datetime branch and
				// so maps to Nom.b rather than Nom.H.
				if ( fxl>= Nom.h && type.Equals("date") ) 
					result=Nom.b;
				else if ( type.Equals("datetime") || type.Equals("date") ) 
					result = fxl < Nom.h ? Nom.y : Nom.H;
				else if ( type.Equals("int") || type.Equals("integer") ) 
					result = fxl < Nom.h ? Nom.W : Nom.I;
				else if ( type.Equals("bool") || type.Equals("boolean") ) 
					result = fxl < Nom.h ? Nom.M : Nom.fxf;
				else if ( type.Equals("double") ) 
					result = fxl < Nom.h ? Nom.fxe : Nom.r;
				else if ( type.Equals("decimal") ) 
					result = fxl < Nom.h ? Nom.X : Nom.a;
				else if ( type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary") ) 
					result = fxl < Nom.h ? Nom.j : Nom.l;
				else if ( type.Equals("guid") ) 
					result = fxl < Nom.h ? Nom.Q : Nom.u;
				else 
					result = fxl < Nom.h ? Nom.P : Nom.d;
			}
			return result;
		}
		protected internal override void FZ(utw context)
		{
			// Only the first flush calls UI, so feeds flushed every 150 entries set the status
			// once.
			if ( !fxx ) 
			{
				Y(context);
				fxx=true;
			}
			base.FZ(context);
		}
		protected internal void Y(utw context)
		{
			UI(context,false);
		}
		protected internal virtual void UI(utw context,bool failed)
		{
			// No status is passed on when NJP.f(0) is true.
			if (!NJP.f(0))
			{
				if(failed)
				{
					uVr response=uNy.W();
					// On failure 400 is used unless uNy.W() returns a response whose m().V() is
					// already 400 or more.
					if ( response == null || response.m().V() < 400 )
						context.o("_response").VT("statuscode", "400");
				}
				else if (tQr.Ef(requestMethod,"put") || tQr.Ef(requestMethod,"patch") || tQr.Ef(requestMethod,"merge") )
				{
					if ( context.o("") != null ) 
					{
						// For put, patch and merge a status is only chosen when fxl equals Nom.h:
						// 200 when fxm.e() is above 0, otherwise 204.
						if ( fxl == Nom.h ) 
						{
							if ( fxm != null && fxm.e() > 0 )
								context.o("_response").VT("statuscode", "200");
							else
							    context.o("_response").VT("statuscode", "204");
						}
					}
				}
				else if (tQr.Ef(requestMethod,"delete"))
				{
					if ( context.o("") != null ) 
						context.o("_response").VT("statuscode", "204");
				}
			}
		}
		protected internal override void UV(utw context,thD error)
		{
			//See if the exception also needs to be set on the _response row
			try 
			{
			if ( !fxx ) 
			{
				UI(context,true);
				fxx=true;
			}
			}
			catch (System.Exception) 
			{
			}
			
			base.UV(context,error);
			// After an error v is set, so Cw takes the single-entry branch and writes no closing
			// feed tag.
			v = true;
		}
		protected internal virtual void Ua(utw context,NZZ row)
		{
			//write the leadup tags
			fxm.Jg("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n");
			fxm.Jg("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
			fxm.Jg("xml:base=\"" + NJI.M(fxq) + "\" ");
			fxm.Jg("xmlns:m=\""+ k() + "\" ");
			fxm.Jg("xmlns:info=\"http://ns.example/ns?Ops/v2/\" ");
			fxm.Jg("").Jg(n()).Jg("\"");
			fxm.Jg(">\n");
			
			fxm.Jg(Nom.c +"<title type=\"text\">");
			fxm.Jg(NJI.M(fxr));
			fxm.Jg("</title>\n");

			fxm.Jg(Nom.c +"<id>" + NJI.M(fxq) + NJI.M(fxr) + "/</id>\n");
			
			fxm.Jg(Nom.c + "<updated>");
			// The updated value comes from atom:updated when set, else from NJI.CB(); the same
			// rule is repeated for inline feeds and entries in BuildEntry.
			if(fxp.VN("atom:updated",true) == null)
				fxm.Jg(NJI.CB());
			else
				fxm.Jg(NJI.M(fxp.VN("atom:updated",true)));
			fxm.Jg("</updated>\n");

			bool disableInfo = tQr.Eb(fxp.VN("odata:atomdisablersbinfo",true),false);
			if(!disableInfo && (fxo != null))
				fxm.Jg(Nom.c).Jg(fxo.j()).Jg("\n");

			fxm.Jg(Nom.c +"<link rel=\"self\" title=\"" + NJI.M(fxr) +"\"" + " href=\"" + NJI.M(fxr) + "\" />\n");
			string countTag = "";
			string returnCount = fxp.VN("odata:return_count",true);
			// Below Nom.h a count is emitted only when inlinecount is allpages; otherwise when
			// odata:count is set or return_count has a value, and a missing return_count gives 0.
			if (fxl < Nom.h)
			{
				string inlineCount=fxp.VN("odata:inlinecount",true);
				if(tQr.Ef(inlineCount,"allpages"))
				    countTag = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
			}
			else
			{
				if(tQr.EC(fxp.VN("odata:count",true),false)  || !tQr.ai(fxp.VN("odata:return_count",false)))
				    countTag = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
			}
			if(!tQr.ai(countTag))
				fxm.Jg(Nom.c + countTag);
		}
		protected internal virtual void UE(utw context,NZZ row)
		{
			// The counter is advanced before building, so c sees 1 for the first row.
			fxv++;

			//build the entry
			if ( v ) 
			{
			    if(!entryWritten)
			    {
			        singleEntry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
			        singleEntry += BuildEntry(context,row);
			        entryWritten = true;
			    }
			    else
			    {
			        // Single-entry mode accepts exactly one row; E is set before the second row
			        // raises the error.
			        E = true;
			        throw new thD("rsb:dataservices","Multiple entries found for key-based query.");
			    }
			} 
			else 
			{
				fxm.Jg(BuildEntry(context,row));
				fxu+= 1;
				//check buffer size; if too big, transmit it and reset buffer
				if(fxu > 150) 
				{
					this.FZ(context);
					fxu=0;
				}
			}
		}
		protected internal virtual void Cw(utw context)
		{
			if ( !v ) 
			{
				//add next link if applicable
				string nextLink=i(context);
				if ( nextLink != null ) 
				{
				    // The ampersands are replaced so the link stays valid inside the XML
				    // attribute.
				    fxm.Jg("<link rel=\"next\" href=\"").Jg(nextLink.Replace("&","&amp;")).Jg("\" />\n");
                }
				fxm.Jg("</feed>\n");
				this.FZ(context);
			} 
			else 
			{
				// In single-entry mode nothing is written when no row produced an entry.
				if(entryWritten)
				{
					fxm.Jg(singleEntry);
					this.FZ(context);
				}
			}
		}
		protected internal string i(utw context)
		{
			string link;
			// With paging tokens the next link carries the skip token, and an empty token means no
			// next page.
			if (tQr.EC(context.b().VN("prov:usepagingtoken",true),false))
			{
				link=context.b().VN("prov:skiptoken",true);
				if(tQr.ai(link))
				    link = null;
				else
				    link=BuildPageLink("$skiptoken",link);
			}
			else
			{
				int pageSize = tQr.EW(context.b().VN("odata:serverpagingsize",true),0);
				if (pageSize > 0)
				{
					int skip=tQr.EW(context.b().VN("odata:skip",true),0);
				    int count=tQr.EW(context.b().VN("prov:count",true),0);
				    // A full page implies more rows: with page size 50, skip 100 and count 50 the
				    // link gets $skip=150, while a count of 30 gives no link.
				    if(count >= pageSize)
						link=BuildPageLink("$skip",(skip + count) + "");
				    else
				        link = null;
				}
				else
				    link = null;
			}
			return link;
		}
		protected internal Tn q(string name)
		{
			Tn info;
			// Missing or empty names yield an entry with empty alias and type rather than null.
			if (NJI.i(name) || !a.ContainsKey(name)) 
				info = new Tn("","");
			else 
				info = (Tn)a.v(name);
			return info;
		}
		protected internal string p(string name)
		{
			string alias;
			if (NJI.i(name) || !a.ContainsKey(name)) 
			    alias = "";
			else 
			{
				Tn info = (Tn)a.v(name);
				alias = info.q;
			}
			return alias;
		}
		protected internal string o(string name)
		{
			string type;
			if (NJI.i(name) || !a.ContainsKey(name)) 
				type = "";
			else 
			{
				Tn info = (Tn)a.v(name);
				type = info.d;
			}
			return type;
		}

		private void WriteHeader(utw context, NZZ row)
		{
			// fxn is set before Ua runs, so a header that fails is not retried by a later mV or FF
			// call.
			fxn = true;  // Prevents double calls to this
			try 
			{
				//write the leadup stuff
				Ua(context,row);
			}
			catch ( thD odex ) 
			{
				UU(context,odex);
			}
		}
		private string BuildPageLink(string name, string value)
		{
			uuI link = new uuI();
			string baseUrl = NJI.M(fxq) + NJI.M(fxr);
			// When the parameter already appears past the first character of the base link, the
			// text before it and the text after the next separator are kept, so the parameter is
			// not repeated; the new value is then joined with ? or a separator depending on
			// whether a query is already present.
			int start = baseUrl.IndexOf(name);
			if (start > 0)
			{
				int end=baseUrl.IndexOf("&;",start + 1);
				link.Jg(uuc.D(baseUrl,0,start-1));
				if (end > start)
				    link.Jg(uuc.c(baseUrl,end));
			}
			else
			{
				link.Jg(baseUrl);
			}
			
			if(link.ToString().IndexOf('?') > -1)
				link.Jg("&;");
			else
				link.Jg("?");
			
			link.Jg(name).Jg("=").Jg(value);
			string result=link.ToString();
			return result;
		}

		private string BuildEntry(utw context,NZZ row)
		{
			entryBuffer.p(0);
			// c runs first so B and e hold this row's key for the id, title and links below.
			c(row);
			if ( v )
			{
				entryBuffer.Jg(Nom.c + "<entry");
                entryBuffer.Jg(entryAttributes.ToString());
				entryBuffer.Jg(">\n");		
			} 
			else 
			{
				entryBuffer.Jg(Nom.c + "<entry>\n");	
			}

			entryBuffer.Jg(Nom.fxg +"<title>").Jg(tQr.aZ(e)).Jg("</title>\n");
			
			
			entryBuffer.Jg(Nom.fxg + "<id>").Jg(NJI.M(fxq) + NJI.M(fxr) + B.ToString()).Jg("</id>\n");
			
			
			if(V != null && V.Length > 0)
			    entryBuffer.Jg(Nom.fxg + "<category term=\"" + V + "." + NJI.M(fxr) + "\"" + " scheme=\""+ Y() + "\"/>\n");
			
			
		    bool hasKey = false;
			// The edit link is written only when at least one key column has a non-empty value in
			// this row.
			for(int index = 0; index < keyColumns.W() && !hasKey; index++)
				hasKey = !NJI.i(keyColumns.l(index)) && !NJI.i(row.Y(keyColumns.l(index)));
			if(hasKey)
				entryBuffer.Jg(Nom.fxg + "<link rel=\"edit\" title=\"").Jg(NJI.M(fxr)).Jg("\" href=\"").Jg(NJI.M(fxr)).Jg(B.ToString()).Jg("\"/>\n");
			

			NZZ settings=context.b();
			for (int rel = 1; rel <= row.o("relationship:name"); rel++) 
			{
				string relName=row.q("relationship:name",rel);
				string relKey=tQr.av(relName);
				string relTable=row.q("relationship:table",rel);
				string relType=row.q("relationship:type",rel);
				
				entryBuffer.Jg(Nom.fxg + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + relName + "\" type=\"application/atom+xml;type=feed\" ");
				entryBuffer.Jg("title=\"" + relName + "\" href=\"");
				entryBuffer.Jg(NJI.M(fxr)).Jg(B.ToString()).Jg("/").Jg(relName).Jg("\">\n");
				
				// The expand_select list for this relationship; when there is none, every relKey:*
				// setting is written.
				uNP<string> selected = (uNP<string>)d.v(relKey);
				uuI header = new uuI();
				uuI entries = new uuI();
				bool isEmpty = true;
				
				header.Jg(Nom.fxh).Jg("<inline>\n");
				header.Jg(Nom.K).Jg("<feed>\n");
				header.Jg(Nom.fxi).Jg("<id>").Jg(NJI.M(fxq) + NJI.M(fxr) + B.ToString()).Jg("/" + relName).Jg("</id>\n");
				header.Jg(Nom.fxi).Jg("<title>").Jg(relName).Jg("</title>\n");
				
				header.Jg(Nom.fxi).Jg("<updated>");
				if(fxp.VN("atom:updated",true) == null)
					header.Jg(NJI.CB());
				else
					header.Jg(NJI.M(fxp.VN("atom:updated",true)));
				header.Jg("</updated>\n");
				
				header.Jg(Nom.fxi).Jg("<link rel=\"self\" ");
				header.Jg("title=\"" + relName + "\" href=\"");
				header.Jg(NJI.M(fxr)).Jg(B.ToString()).Jg("/" + relTable + "\"/>\n");
				
				uNm columns=settings.NS(relKey + ":*");
				if (columns.i() > 0) 
				{
					int count=tQr.EW(row.Y(relKey + "_count"),0);
					// When tQr.aE(relType) returns 1, one inline entry is written regardless of
					// the _count column.
					if(tQr.aE(relType) == 1)
					    count = 1;
					for (int entry = 0; entry < count; entry++) 
					{
						// Inline keys are read with 1-based indexes, while property values below
						// use the 0-based entry number as a column suffix.
						string key=row.q(relKey + "_key",entry + 1);
						string keySuffix="";
						if (!tQr.ai(key))
						{
							keySuffix = key;
							if(tQr.EG(row.q(relKey + "_key_type",entry + 1),"string"))
								keySuffix = "'" + keySuffix + "'";
							keySuffix = "(" + keySuffix + ")";
						}
						entries.Jg(Nom.fxi).Jg("<entry>\n");
						
						entries.Jg(Nom.fxi + Nom.c).Jg("<id>").Jg(NJI.M(fxq) + NJI.M(relName) + keySuffix).Jg("</id>\n");
						entries.Jg(Nom.fxi + Nom.c).Jg("<title type=\"text\">").Jg(key).Jg("</title>\n");
						
						entries.Jg(Nom.fxi + Nom.c).Jg("<updated>");
						if(fxp.VN("atom:updated",true) == null)
							entries.Jg(NJI.CB());
						else
							entries.Jg(NJI.M(fxp.VN("atom:updated",true)));
						entries.Jg("</updated>\n");
						
						entries.Jg(Nom.fxi + Nom.c).Jg("<link rel=\"edit\" title=\"").Jg(relName).Jg("\" href=\"");
						entries.Jg(relTable + keySuffix).Jg("\"/>\n");
						
						entries.Jg(Nom.fxi + Nom.c + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + NJI.M(fxr) + "\" type=\"application/atom+xml;type=entry\" ");
						entries.Jg("title=\"" + NJI.M(fxr) + "\" href=\"");
						entries.Jg(relTable + keySuffix).Jg("/").Jg(NJI.M(fxr)).Jg("\"/>\n");
						
						// Each inline entry also links back to every other relationship of the row
						// except the one being expanded.
						for (int other = 1; other <= row.o("relationship:name"); other++) 
						{
							string otherName=row.q("relationship:name",other);
						    string otherTable=row.q("relationship:table",other);
							if(!tQr.EG(otherName,relKey))
							{
								entries.Jg(Nom.fxi + Nom.c + "<link rel=\"http://schemas.microsoft.com/ado/2007/08/dataservices/related/" + otherTable + "\" type=\"application/atom+xml;type=entry\" ");
								entries.Jg("title=\"" + NJI.M(fxr) + "\" href=\"");
								entries.Jg(relTable + keySuffix).Jg("/").Jg(otherTable).Jg("\"/>\n");
							}
						}
						
						if(V != null && V.Length > 0)
						    entries.Jg(Nom.fxi + Nom.c + "<category term=\"" + V + "." + relName + "\" scheme=\"" + Y() + "\"/>\n");
						
						
						entries.Jg(Nom.fxi + Nom.c).Jg("<content type=\"application/xml\">\n");
						entries.Jg(Nom.fxi + Nom.fxg).Jg("<m:properties>\n");
						for (int col = 0; col < columns.i(); col++) 
						{
							string column=columns.D(col).ToString();
							if (selected != null && !selected.Contains(column))
								continue;
							if(column.StartsWith(relKey + ":"))
							{
								string propName=settings.Y(column);
							    string propValue=row.Y(column + "_" + entry);
								string shortName=uuc.c(column,relKey.Length+1);
								string propType=settings.Y(relKey + "_" + shortName + "_type");
								propType = t(shortName,propType);
								
								entries.Jg(Nom.fxi + Nom.fxh).Jg("<d:").Jg(propName);
								if(!NJI.i(propType))
								{
									// An empty value for a non-string type becomes null and is
									// written as m:null.
									if("".Equals(propValue) && !propType.Equals(fxl < Nom.h ? Nom.P : Nom.d))
										propValue=null;
								    entries.Jg(" m:type=\"").Jg(propType).Jg("\"");
									if(propValue == null)
										entries.Jg(" m:null=\"true\"");
									else
									    propValue=W(propValue, propType, fxl, S());
								}
								
								if(propValue == null)
									entries.Jg("/>\n");
								else 
								{
								    if(isEmpty)
									    isEmpty = false;
									entries.Jg(">").Jg(NJI.M(propValue)).Jg("</d:").Jg(propName).Jg(">\n");
								}
							}
						}
						entries.Jg(Nom.fxi + Nom.fxg).Jg("</m:properties>\n");
						entries.Jg(Nom.fxi + Nom.c).Jg("</content>\n");
						entries.Jg(Nom.fxi).Jg("</entry>\n");
					}
				}
				entries.Jg(Nom.K).Jg("</feed>\n");
				entries.Jg(Nom.fxh).Jg("</inline>\n");
				// When no inline property had a value, a relationship where tQr.aE(relType)
				// returns 1 becomes an empty inline element, and any other becomes a feed holding
				// only its header.
				if (isEmpty) 
				{
				    if(tQr.aE(relType) == 1)
					    entryBuffer.Jg(Nom.fxh).Jg("<inline/>\n");
				    else
				    {
				        entryBuffer.Jg(header).Jg("</feed>\n");
				        entryBuffer.Jg(Nom.fxh).Jg("</inline>\n");
				    }
				} 
				else 
				    entryBuffer.Jg(header).Jg(entries);
				
				entryBuffer.Jg(Nom.fxg).Jg("</link>\n");
			}
			entryBuffer.Jg(Nom.fxg).Jg("<content type=\"application/xml\">\n");
			entryBuffer.Jg(Nom.fxh).Jg("<m:properties>\n");
			
			uNF names;
			// With O set the names come from the row, otherwise from a; a select list filters them
			// by lowercased alias unless it contains *.
			if(O)
				names=row.NS(null).v();
			else
				names = a.x();
			
			while (names.Zw()) 
			{
				string name=(string)names.JZ();
				if (fxs.p() > 0) 
				{
					string alias=p(name).ToLower();
					if(fxs.ContainsKey("*"))
						WriteProperty(row,name);
					else if(fxs.ContainsKey(alias))
					    WriteProperty(row,name);
					else
						continue;
				} 
				else 
					WriteProperty(row,name);
					
				entryBuffer.Jg("\n");
			}
			entryBuffer.Jg(Nom.fxh).Jg("</m:properties>\n");
			entryBuffer.Jg(Nom.fxg).Jg("</content>\n");
			entryBuffer.Jg(Nom.c).Jg("</entry>\n");
			
			string result=entryBuffer.ToString();
			return result;
		}
		private void WriteProperty(NZZ row, string name)
		{
			string value = row.Y(name);
			// When the row has no value under the column name, the alias column is tried.
			if(value == null)
				value = row.Y(p(name));
			string type=f(name);
			if(!O)
				name = p(name);
			entryBuffer.Jg(Nom.K).Jg("<d:").Jg(name);
			if(!NJI.i(type))
			{
				// An empty string for a non-string type is written as m:null rather than an empty
				// value.
				if("".Equals(value) && !type.Equals(fxl < Nom.h ? Nom.P : Nom.d))
					value=null;
				entryBuffer.Jg(" m:type=\"").Jg(type).Jg("\"");
					
				if(value == null)
					entryBuffer.Jg(" m:null=\"true\"");
				else
				    value=W(value, type, fxl, S());
			}
			if ( value == null ) 
				entryBuffer.Jg("/>");			
			else 
				entryBuffer.Jg(">").Jg(NJI.M(value)).Jg("</d:").Jg(name).Jg(">");
		}

		public static string W(string value, string type, double version, string dateFormat)
		{
			// Only the datetime type that matches the version and the date type Nom.b are parsed;
			// Nom.b dates use yyyy-MM-dd and the others use dateFormat, booleans become true or
			// false, and all other values are returned unchanged.
			if (type.Equals(version < Nom.h ? Nom.y : Nom.H) || type.Equals(Nom.b))
			{
				thr date=thr.p(value,false,System.Globalization.CultureInfo.InvariantCulture);
				value=date.VX(type.Equals(Nom.b) ? "yyyy-MM-dd" : dateFormat);
			} else if (type.Equals(version < Nom.h ? Nom.M : Nom.fxf)) 
			{
                value=tQr.EC(value,false) ? "true" : "false";
			}
			string result = value;
			return result;
		}
		/// <summary>
		/// Holds a column's alias in q and its declared type in d, as stored in a.
		/// </summary>
		protected internal sealed class Tn 
		{
			public string q;

			public string d;

			public Tn(string name, string type) 
			{
				q = name;
				d = type;
			}
		}

	}
}
