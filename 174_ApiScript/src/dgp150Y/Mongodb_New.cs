/*
 * Builds and drives the per-request context that script directives run in. RSR creates one RSG for
 * each request in O, copies proxy and logging settings into the context's RJJ settings object,
 * then v or Q fills the "_input" item and calls RG to map "@" tags onto output format settings.
 * RSG keeps four RAO lists for writers and for input, meta and output items; k adds to them before
 * running an RXE and removes its additions in a finally block, so a nested call gets its own
 * references and the caller's come back afterwards. RYM sends the buffered response bytes or an
 * error text to the control writer. RYZ turns an info directive into an info document when it is
 * constructed.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;


using System.Reflection;


using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;



//NameSpaces

namespace dgp150Y
{
	//RWriters
	internal sealed class RYM : RXG,RJZ
	{

		/// <summary>
		/// Per-item notification is a no-op for this writer; only the whole response or an error is
		/// written.
		/// </summary>
		public void yc(RSG rsbContext, RPC item)
		{
		}
		public void ay(RSG rsbContext)
		{
			// The buffered response bytes; nothing is written when either they or the control
			// writer are null.
			byte[] b = rsbContext.bgs.B;
			try
			{
				if (rsbContext.s != null && b != null)
				{
					rsbContext.s.an(b);
					rsbContext.s.wz();
				}
			}
			catch (System.IO.IOException e)
			{
				// An IOException from writing or from wz is rethrown as an RPP with code
				// rsb:write_response, so callers see one engine error type.
				throw new RPP("rsb:write_response","The MelmeTro Engine failed to write to the response because of the following error. "+RlQ.t(e));
			}
		}

		public void yy(RSG rsbContext, RPP exception)
		{
			try
			{
				if (rsbContext.s != null && exception != null)
				{
					// The error text gets an "ERROR:" prefix and is passed through RlD.u before
					// being written and sent on with wz.
					rsbContext.s.an(RlD.u("ERROR:"+RlQ.t(exception)));
					rsbContext.s.wz();
				}
			}
			catch (System.IO.IOException e)
			{
				throw new RPP("rsb:write_response","The MelmeTro Engine failed to write to the response because of the following error. "+RlQ.t(e));
			}
		}

		public void ah(RSG rsbContext)
		{
			//don't need anything here
		}
	}

	//RCommands
	internal sealed class RYZ : RXC
	{
		/// <summary>
		/// The directive this command was built from; the constructor reads its attributes and
		/// child directives, and ax later reads its u value.
		/// </summary>
		RCJ infoDirective;
		string description = "";
		RYf infoDoc = null;
		string keywords = "";
		string title = "";
		/// <summary>
		/// Default value used in the generated info element when no treatas attribute is given.
		/// </summary>
		string treatas = "list";
		string url = "";
		string properties = "";


		public RYZ (RCJ info)
		{
			infoDirective = info;
			RSA.X(infoDirective.C());
			{
				RAK iter = infoDirective.byu.j();

				while (iter.aq())
				{
					RCR attr = (RCR)iter.aM();
					string aname = attr.p();
					string aval = attr.A();
					// Matching rules differ by attribute: "desc", "title" and "url" are
					// case-sensitive prefixes, "treatas" and "keywords" are case-insensitive exact
					// names, and "prop" is a case-insensitive prefix. For example "description"
					// sets description, "PROPS" sets properties, and "Title" matches none of them
					// and throws.
					if (aname.StartsWith("desc"))
					{
						description = aval;
					}
					else if (aname.StartsWith("title"))
					{
						title = aval;
					}
					else if (aname.StartsWith("url"))
					{
						url = aval;
					}
					else if (aname.ToLower().Equals("treatas"))
					{
						treatas = aval;
					}
					else if (aname.ToLower().Equals("keywords"))
					{
						keywords = aval;
					}
					else if (aname.ToLower().StartsWith("prop"))
					{
						properties = aval;
					}
					else
					{
						// Any attribute that matches none of the rules stops construction, so one
						// unknown attribute makes the whole directive fail.
						throw new RPY("rsb:info","Attribute "+aname+" is not recognized by Info keyword.",infoDirective);
					}
				}
			}
			try
			{
				// The info element is built as text by plain string concatenation, with each
				// attribute value placed directly between quotes.
				string infoVal ="<rsb:info description=\""+description+"\" keywords=\""+keywords+"\" title=\""+title+"\" treatas=\""+treatas+"\" url=\""+url+"\" properties=\""+properties+"\">";

				RAX dirs = infoDirective.H();
				RAK iter = dirs.j();

				while (iter.aq())
				{
					RCJ d = (RCJ)iter.aM();
					// Only child directives whose bzb is an RSZ go into the document; each has y
					// set to true before its S(null) text is appended inside the element.
					if (d.bzb is RSZ)
					{
						RSZ id = (RSZ)d.bzb;
						id.y = true;
						infoVal += id.S(null);
					}
				}
				infoVal +="</rsb:info>";

				// The document is created from the directive's bzc.cah value and then filled with
				// the assembled text through G.
				infoDoc = new RYf(RRf.C(infoDirective.bzc.cah));
				infoDoc.G(infoVal);
			}
			catch (RPP e)
			{
				// An RPP raised while building the document is rethrown as an RPY tied to this
				// directive, keeping the rsb:info code.
				throw new RPY("rsb:info",e.G(),infoDirective);
			}
		}

		/// <summary>
		/// Runs the context's X hook (which calls y.N when y is set) and then records the
		/// directive's u value as the context's transaction state.
		/// </summary>
		public void ax(RSG rsbContext)
		{
			rsbContext.X();
			rsbContext.GU(infoDirective.u);
		}

		public RYf I()
		{
			return infoDoc;
		}
	}

	//RSBIO
	internal sealed class RSG
	{
		private RSR engine = null;
		//Specific to this instance
		internal RAl bgq = new RAl();
    	internal RJG y = null;
    	internal string bgr = "\n";
   		public RJJ bgs = new RJJ();
   		internal RAl e = new RAl();
		/// <summary>
		/// Set only through GU; RYZ.ax stores its directive's u value here.
		/// </summary>
		internal int bgt = 0;//Transaction state
		internal bool bgw = false;
   		public RXu s = null;
   		private RAO filterList;
   		internal RAl r;
   		private RAO rootList;
   		private RAO rootnamespaceList;
   		internal ROX V;
   		internal bool U = false;
   		public RSE bgy = null;
   		internal string bgz="";
   		/// <summary>
   		/// Seeded with a single null entry in the constructor; S(keyw, ...) reads its current entry
   		/// as a string and passes it to RRf.P.
   		/// </summary>
   		internal RAO bha;
   		private RAO errorMap;
   		internal RXu v = null;
   		internal RKD bhb = null;
   		internal RAl bhc =new RAl();
   		internal RSI bgu;

		/// <summary>
		/// The engine must already hold its event container, compile invoker and base service,
		/// because this constructor copies all three before doing anything else.
		/// </summary>
		public RSG (RSR engine, RJZ rsbWtr, RXu cntrlWtr, RXu nonCntrlWtr)
		{
			this.engine = engine;
			bgy = engine.H();
			bgu = engine.p();
			bhb = engine.O();
			V = new ROX();
			GT(nonCntrlWtr);
			s = cntrlWtr;
			r = new RAl();
			rootnamespaceList = new RAO();
			errorMap = new RAO();
			rootList = new RAO();
			filterList = new RAO();
			bha = new RAO();
			bha.m(null);

			// The reserved "_" names are created through A, which skips the name normalization and
			// the '_' rejection that m applies.
			RPC inputRef = A("_input");
			A().X("_input",inputRef);
			RPC metaRef = A("_meta");
			RPC outputRef = A("_output");
			outputRef.af(inputRef);
			A().X("_output",outputRef);
			GG(outputRef);
			GP(outputRef);
			Gc(metaRef);
			// The writer passed in is the first one added to filterList; GQ and Y read the writer
			// at position 0.
			filterList.m(rsbWtr);

			RPC streamRef = new RSM(this);
			A().X("_",streamRef);
			RDb.m();

			// Built-in items are registered once per context, each holding a reference back to
			// this context.
			A().X(RPQ.G,new RPQ(this));
			A().X("_about",new RPw(this));
			A().X("_context",new RPT(this));
			A().X(RPO.x,new RPO(this));
			A().X("_rsb",new RPb(this));
			// R has to run after the engine references are copied, since it builds the formatter
			// from bgu and the engine's observer.
			R();
		}

		/// <summary>
		/// Statements are stored only under the int that RRf.j returns for their E value, so two
		/// statements giving the same int share one slot.
		/// </summary>
		public void G (RJw stmt)
		{
			int hashval = RRf.j(stmt.E);
			e.X(hashval,stmt);
		}

		/// <summary>
		/// Removes the entry only when the lookup finds one, so removing a statement that was never
		/// added does nothing.
		/// </summary>
		public void Q (RJw stmt)
		{
			int hashval = RRf.j(stmt.E);
			if (e.O(hashval)!=null)
			{
				e.D(hashval);
			}
		}

		/// <summary>
		/// Resolves the keyword into an RXE through RRf.P and runs it through k with the given
		/// references.
		/// </summary>
		public void S(string keyw,RPC inputRef,RJZ executor,RPC mRef,RPC oRef)
		{
			RXE fns = RRf.P(this, (string)bha.G(),keyw);
			k(fns,inputRef,executor,mRef,oRef,keyw);
		}

		/// <summary>
		/// An exception run uses an RSl wrapping it, with RRf.p(exception) as the name recorded in
		/// bgs.h.
		/// </summary>
		public void Q(nw exception, RPC inputRef, RJZ exec, RPC mRef, RPC oRef)
		{
			RXE fns = new RSl(exception);
			k(fns,inputRef,exec,mRef,oRef,RRf.p(exception));
		}

		/// <summary>
		/// Each non-null reference is added before the run and removed in the finally block even
		/// when yJ throws; a null argument leaves the caller's current entry in place for the run.
		/// </summary>
		void k(RXE fns, RPC inRef, RJZ exec, RPC mRef, RPC oRef, string dir)
		{
			try
			{

		    	if (inRef!=null)
		    	{
		    		GG(inRef);
		    	}
		    	if (mRef!=null)
		    	{
		    		GP(mRef);
		    	}
		    	if (oRef!=null)
		    	{
		    		Gc(oRef);
		    	}
		    	if (exec!=null)
		    	{
		    		Gy(exec);
		    	}

		    	// Only the first directive run in a request sets bgs.h; later and nested runs
		    	// leave it as it is.
		    	if (bgs.h==null)
		    	{
		    		bgs.h = dir;
		    	}

	    		fns.yJ(this,true);
		    }
		    finally
		    {
		    	// The removals match the additions one for one: O undoes GG, Z undoes GP, Q undoes
		    	// Gc and D undoes Gy.
		    	if (inRef!=null)
		    	{
				    O();
		    	}
		    	if (mRef!=null)
		    	{
				    Z();
		    	}
		    	if (oRef!=null)
		    	{
				    Q();
		    	}
		    	if (exec!=null)
		    	{
				    D();
		    	}
		    }
	    }

		public RPC G()
		{
			RPC newReference =	new RPC();
			return newReference;
		}

		/// <summary>
		/// Creates the RSO formatter from bgu and the engine's observer at the time of the call,
		/// wraps it in an RSQ and stores it in bgs.G, where H returns it; an observer added to the
		/// engine later is not seen by this context.
		/// </summary>
		private void R ()
		{
			RSD ovFormatter = new RSO(bgu,engine.Q());
			RSD specialTempVar = new RSQ(ovFormatter, bgu);
			bgs.G = specialTempVar;
		}

		/// <summary>
		/// Removes a user item by its normalized name; names starting with '_' are left alone, and
		/// an RPP from normalizing the name leaves the items untouched.
		/// </summary>
		public void j(string iName)
		{
			try
			{
				string it = RRf.Id(iName);
				if (it[0]=='_')
				{
					//Reject
					return;
				}

				RPC localreference = (RPC)A().O(it);
				if (localreference!=null)
				{
					A().D(it);//Remove from current list
					// Only the item's bfd name is cleared; the RPC object stays valid for anyone
					// who still holds it.
					localreference.bfd="";//Remove just the stream reference
				}
			}
			catch(RPP e)
			{

			}
		}
		/// <summary>
		/// Does nothing until y has been set.
		/// </summary>
		public void X()
		{
			if (y!=null)
			{
				y.N(this);
			}
		}

		/// <summary>
		/// Returns the writer at position 0 of filterList rather than the current one that C
		/// returns.
		/// </summary>
		public RJZ Y()
		{
			RJZ tempRef_rsbWriter = (RJZ) filterList.D(0);
			return tempRef_rsbWriter;
		}
		public RPC S()
		{

		    RPC tempRef_rsbWriter = (RPC) rootList.D(0);
		    return tempRef_rsbWriter;
		}

		public RAl A ()
		{
			RAl tempRef_rsbWriter = r;
			return tempRef_rsbWriter;
		}

		public RJu F (string stmt)
		{
			RJu s = V.E(stmt,this);
			return s;
		}

		public MK E (string mk)
		{
			MK s = V.m(mk,this);
			return s;
		}

		/// <summary>
		/// Finds a static method through V.s and calls it with the string arguments. When the
		/// method takes one more parameter than the number of arguments, an RPR for this context
		/// goes first; for example two arguments with a three-parameter method give [RPR, "a",
		/// "b"]. Any other parameter count returns null.
		/// </summary>
		public object Ue(string clsname, string methodName, string[] args)
		{
			object obj = null;

			try
			{
				MethodInfo method= V.s(clsname,methodName,args,this);
				ParameterInfo[] paramList = method.GetParameters();
				if (paramList.Length == args.Length)
				{
					// A string[] can be passed where object[] is expected because C# array
					// covariance allows it, so each argument arrives as a string.
					obj = method.Invoke(null,(object[])args);
				}
				else if (paramList.Length == args.Length+1)
				{
					object[] temp = new object[paramList.Length];
					temp[0]= new RPR(this);
					RAG.v(args, 0, temp, 1, args.Length);
					obj = method.Invoke(null,temp);
				}
			}
			catch (System.Exception e)
			{
				// Every exception, including one thrown inside the invoked method, is reported
				// with the same "could not be found" message.
				throw new RPP("rsb:invoke_function","The function '"+clsname+"."+methodName+"' could not be found. The error was: "+RlQ.t((System.Exception)e));
			}


			 object tempRef_rsbWriter = obj;
			 return tempRef_rsbWriter;
		}

		public RPC R(string iName)
		{
			RPC s = N(iName);
			return s;
		}

		/// <summary>
		/// Gets or creates a user item by its normalized name. Creating one whose name starts with
		/// '_' throws, but an existing '_' item is still returned.
		/// </summary>
		public RPC m(string iName)
		{
			string id = RRf.Id(iName);
			RPC ir = (RPC)A().O(id);
			if (ir==null)
			{
				if (id[0]=='_')
				{
					throw new RPP("rsb:create_item","Item names starting with the character '_' are reserved for internal items.Such items cannot be created.");
				}
				ir =  new RPC();
				A().X(id,ir);
				ir.bfd=id;
			}
			return ir;
		}

		/// <summary>
		/// Gets or creates an item under the raw name, with no normalization and no '_' check; the
		/// constructor uses it for the reserved items.
		/// </summary>
		public RPC A(string iName)
		{
			RPC it = (RPC)A().O(iName);
			if (it==null)
			{
				it =  new RPC();
				A().X(iName,it);
				it.bfd=iName;
			}
			return it;
		}

		//Function to invoke a built-in function that exists in the command map
		public RJD X (string funcName)
		{
			RJD tf = V.j(funcName,this);
			return tf;
		}
		//Get a reference to the specified Item
		public RPC N(string iName)
		{
			try
			{

				// N normalizes the name before the lookup, unlike k, and returns null when RRf.Id
				// throws an RPP.
				string it = RRf.Id(iName);
				return (RPC)A().O(it);
			}
			catch (RPP e)
			{
				return null;
			}
		}

		/// <summary>
		/// Looks up the raw name only and never creates an item.
		/// </summary>
		public RPC k(string iName)
		{
			RPC it = (RPC)A().O(iName);
			return it;
		}

		public RSD H()
		{
			RSD tempRef_rsbWriter = bgs.G;
			return tempRef_rsbWriter;
		}

		public nw D (string exception)
		{
			nw s = V.k(exception,this);
			return s;
		}

		public RXu l ()
		{
			RXu writer = RR();
			return writer;
		}
		//Get a execution token (unique ID) value for this instance
		public string S(string reqName)
		{
			// A null or empty request name falls back to "_default". Numbers are then tried from 1
			// upward until k finds no item, so with "job1" and "job2" present, "job" gives "job3".
			if (reqName==null || reqName.Equals(""))
			{
				reqName="_default";
			}
			string tName;
			// The lock covers only the search; the name is not reserved by creating an item.
			lock(this)
			{
				int count = 1;
				do
				{
					tName = reqName+count++;
				} while(k(tName)!=null);
				return tName;
			}
		}

		/// <summary>
		/// The child context starts with its own items and lists but shares this context's
		/// statement table e.
		/// </summary>
		public RSG UT (RJZ rsbWtr, RXu cntrlWtr, RXu nonCntrlWtr)
		{
			RSG tempRef_rsbWriter = new RSG(engine,rsbWtr,cntrlWtr,nonCntrlWtr);
			tempRef_rsbWriter.e = e;
			return tempRef_rsbWriter;
		}

		/// <summary>
		/// Services are matched by exact name; an unknown or null name returns null.
		/// </summary>
		public object B (string serName)
		{
			if (serName==null)
				return null;

			if (serName.Equals("file.service"))
			{
				return new RJV(this);
			}
			else if (serName.Equals("language.service"))
			{
				return new RJT(this);
			}
			else if (serName.Equals("log.service"))
			{
				return new RJf(this);
			}
			else if (serName.Equals("event.service"))
			{
				return new RJY(this);
			}

			return null;
		}

		public RJZ C ()
		{
			RJZ tempRef_rsbWriter = (RJZ) filterList.G();

		                return tempRef_rsbWriter;
		}
		public RPC E()
		{
			RPC tempRef_rsbWriter = (RPC) rootnamespaceList.G();
		    return tempRef_rsbWriter;
		}

		public RPC u()
		{
			RPC tempRef_rsbWriter = (RPC) rootList.G();
			return tempRef_rsbWriter;
		}

		public RPC I()
		{
			RPC tempRef_rsbWriter = (RPC) errorMap.G();
			return tempRef_rsbWriter;
		}

		/// <summary>
		/// Any exception from the list is turned into a null return, which k ignores.
		/// </summary>
		public RJZ D()
		{
			try
			{
				RJZ tempRef_rsbWriter = (RJZ) filterList.Q();
				return tempRef_rsbWriter;
			}
			catch (System.Exception e)
			{}
	           return null;
		}

		public RPC O()
		{
			try
			{
				RPC tempRef_rsbWriter = (RPC) rootnamespaceList.Q();
				return tempRef_rsbWriter;
			}
			catch (System.Exception e)
			{}
			return null;
		}

		public RPC Q()
		{
			try
			{
				RPC tempRef_rsbWriter = (RPC) rootList.Q();
				return tempRef_rsbWriter;
			}
			catch (System.Exception e)
			{}
			return null;
		}

		public RPC Z()
		{
			try
			{
				RPC tempRef_rsbWriter = (RPC) errorMap.Q();
				return tempRef_rsbWriter;
			}
			catch (System.Exception e)
			{}
			return null;
		}

		//Trim down the system config's set flags and map Special tags
		public void RG()
		{
			// Reads the request tags from "_input" and the output item from the current rootList
			// entry.
			RPC initialRef = A("_input");
			RPC outputRef = u();

			// Every input tag is visited, but only tags starting with "@" are handled, each
			// through the first value of its list.
			RAX plist = initialRef.A("*");
			bool fmtset = false;
			for (int n=0;n<(int) plist.p() ;++n)
			{
				string tag = (string)plist.E(n);
				string val = (string)initialRef.yV(tag,true).E(0);

				if (tag.StartsWith("@"))
				{
					// "@format" with value v is rewritten to "@v", so @format=json is handled like
					// @json. fmtset then stays true for the rest of the loop, so this and any
					// later "@" tag that matches no case sets bgs.X to its own value, and "@ns:"
					// and "@xmlns:" tags that follow are no longer mapped.
					if (tag.Equals("@format"))
					{
						fmtset=true;
						tag = "@"+val;
					}
					if (tag.Equals("@html"))
					{
						bgs.X = "html";
						continue;
					}
					if (tag.Equals("@html-x"))
					{
						bgs.X = "html";
						RRf.t("ex_non_rss",bgs);
						continue;
					}
					if (tag.Equals("@info"))
					{
						bgs.bbr = "info";
						continue;
					}
					if (tag.Equals("@x-http-method"))
					{
						// The method override is applied only when yf returns null or a value that
						// RAM.Q matches against "post" or "get"; the lower-cased value is stored
						// as data:httpmethod.
						string mtd = outputRef.yf("",false);
						if (mtd==null || RAM.Q(mtd,"post") || RAM.Q(mtd,"get"))
						{
							outputRef.yd("data:httpmethod",val.ToLower());
						}
						continue;
					}
					if (tag.Equals("@odata"))
					{
						bgs.X = "odata";
						continue;
					}
					if (tag.Equals("@odataj"))
					{
						bgs.X = "odata_json";
						continue;
					}
					if (tag.Equals("@infoxml"))
					{
						bgs.X = "infoxml";
						bgs.bbr = "info";
						continue;
					}
					if (tag.Equals("@json"))
					{
						bgs.X = "json";
						continue;
					}
					if (tag.Equals("@json-x"))
					{
						bgs.X = "json";
						RRf.t("ex_non_rss",bgs);
						continue;
					}
					if (tag.Equals("@jsonp") || tag.Equals("@callback"))
					{
						// The callback name comes from the tag's own value, then the "callback"
						// input, then the "jsonp" input, each step tried only while RRf.B(val)
						// holds; "jsonpResponse" is the final default.
						bgs.X = "jsonp";
						//Look for prefix of format ?cid=<callbackname>, there might not be no equal sign
						if (RRf.B(val))
						{
							RAX parameter = initialRef.yV("callback",true);
							if (parameter !=null)
							{
								val = (string)parameter.E(0);
							}
						}
						//Look for prefix of format ?jsonp=<callbackname>, there might not be no equal sign
						if (RRf.B(val))
						{
							RAX parameter = initialRef.yV("jsonp",true);
							if (parameter !=null)
							{
								val = (string)parameter.E(0);
							}
						}
						//Look for prefix of format ?<callbackname>
						if (RRf.B(val))
						{
							val="jsonpResponse";
						}
						bgs.p = val;
						continue;
					}
					if (tag.Equals("@rss"))
					{
						bgs.X = "rss";
						continue;
					}

					if (tag.Equals("@csv"))
					{
						bgs.X = "csv";
						continue;
					}
					if (tag.Equals("@console"))
					{
						bgs.X = "console";
						continue;
					}
					if (tag.Equals("@csv-x"))
					{
						bgs.X = "csv";
						RRf.t("ex_non_rss",bgs);
						continue;
					}
					if (tag.Equals("@tsv"))
					{
						bgs.X = "tsv";
						continue;
					}
					if (tag.Equals("@tsv-x"))
					{
						bgs.X = "tsv";
						RRf.t("ex_non_rss",bgs);

						continue;
					}
					if (tag.Equals("@ctable"))
					{
						bgs.bbs = true;
						continue;
					}
					if (tag.Equals("@infocon"))
					{
						bgs.bbr = "info";
						bgs.X = "infocon";
						continue;
					}

					// "@igoogle=info" selects the gadget info output; any other value only sets
					// bgs.L and keeps the current format.
					if (tag.Equals("@igoogle"))
					{
						if (val.Equals("info"))
						{
							bgs.bbr = "info";
							bgs.X = "googlegadgetinfo";
						}
						else
						{
							bgs.L = true;
						}
						continue;
					}
					if (tag.Equals("@xls"))
					{
						bgs.X = "iqy";
						bgs.bbr = "info";
						continue;
					}
					if (tag.Equals("@xls-x"))
					{
						bgs.X = "iqy";
						bgs.bbr = "info";
						RRf.t("ex_non_rss",bgs);
						continue;
					}
					if (tag.Equals("@atom"))
					{
						bgs.X = "atom";
						continue;
					}
					if (tag.Equals("@csize"))
					{
						bgs.b = val;
						continue;
					}
					if (tag.Equals("@soap"))
					{
						bgs.X = "soap";
						continue;
					}
					if (tag.Equals("@fmtoptions"))
					{
						RRf.t(val,bgs);
						continue;
					}
					if (tag.Equals("@wsdl"))
					{
						bgs.bbr = "info";
						bgs.X = "wsdl";
						continue;
					}
					// Reached only by tags beginning with "@odata" other than the exact "@odata"
					// and "@odataj" handled above; for example "@odatav2" selects odata.
					if (tag.StartsWith("@odata"))
					{
						bgs.X = "odata";
						continue;
					}
					if (tag.StartsWith("@dsdefault"))
					{
						bgs.X = "dsdefault";
						continue;
					}
					if (tag.Equals("@phone"))
					{
						bgs.X = "phone";
						continue;
					}
					if (tag.Equals("@phoneinfo"))
					{
						bgs.X = "phoneinfo";
						bgs.bbr = "info";
						continue;
					}
					if (tag.Equals("@"+RRb.d))
					{
						bgs.E = val;
						continue;
					}
					if (fmtset)
					{
						bgs.X = val;
						continue;
					}
					// The tag and value are joined into one name=value string for RRM, and its x
					// and v are added to the input item only when x is set.
					if (tag.StartsWith("@ns:"))
					{
						RRM xmlns = new RRM();
						xmlns.C("xml"+RAM.p(tag,1)+"="+val);
						if (xmlns.x!=null)
						{
							initialRef.yz(xmlns.x,xmlns.v);
						}
						continue;
					}
					if (tag.StartsWith("@xmlns:"))
					{
						RRM xmlns = new RRM();
						xmlns.C(RAM.p(tag,1)+"="+val);
						if (xmlns.x!=null)
						{
							initialRef.yz(xmlns.x,xmlns.v);
						}
						continue;
					}
					// Each "@" tag that reaches this line is handed to yd with a null list;
					// recognized tags skip it through continue.
					initialRef.yd(tag,(RAX)null);
				}
			}
		}

		/// <summary>
		/// Gy adds a writer to filterList, while Gj places one at position 0 through C(writer, 0).
		/// </summary>
		public void Gy (RJZ writer)
		{
			filterList.m(writer);
		}
		public void GG (RPC inputRef)
		{
			rootnamespaceList.m(inputRef);
		}
		//Set the Current Output Reference
		public void GV (RPC oRef)
		{
		   // GV notifies the current writer from C, whereas GQ below always notifies the writer at
		   // position 0.
		   RJZ rsbwtr = C();
		   rsbwtr.yc(this,oRef);
		}
		//Send event notifications at various points around the execution
		public void GQ (RPC iItem)
		{
			RJZ rsbwtr = (RJZ) filterList.D(0);
			rsbwtr.yc(this,iItem);
		}

		public void Gc (RPC oRef)
		{
			rootList.m(oRef);
		}
		public void GP (RPC mRef)
		{
			errorMap.m(mRef);
		}

		public void Gj (RJZ writer)
		{
			filterList.C(writer,0);
		}

		//Update transaction type
		public void GU (int ctype)
		{
			bgt = ctype;
		}
		//Update the output stream
		public void GT(RXu writer)
		{
			v = writer;
		}

		public RXu RR ()
		{
			RXu tempRef_rsbWriter = v;
			return tempRef_rsbWriter;
		}

		public RJJ RJ()
		{
			RJJ tempRef_rsbWriter = bgs;


			return tempRef_rsbWriter;
		}
	}

	//RBroker


	internal sealed class RSR
	{
		public static bool g = false;

	   public static string bhd = ".NET";

		string instanceURL = null;

		//Instance Variables of the Broker
		private string cType = null;//Configurator Type
		private RSE rsbEvent= null;//Event Container

		static void v (RSG context)
		{
			RPC outRef = context.E();
			string oType = RRf.O(outRef);
			RPC metaRef = context.A("_meta");
			metaRef.yd("rss:link",RRf.D()+"?@html");
			context.bgs.T = oType;
		}

		private RKD bservice = null;	//Base service Reference for other services

		/// <summary>
		/// Copied into each context's bgs.w in O.
		/// </summary>
		string ConEncoding="INVALID_UNDEFINED_SNO";

		RSI compileinvocator = null;



		//Methods

		public RSR (string instURI, string cType)
		{
			 // A null instance address is stored as an empty string, so t never returns null.
			 if (instURI==null)
			 {
			 	instanceURL="";
			 }
			 else
			 {
			 	instanceURL = instURI;
			 }
			this.cType=cType;
			// Construction order matters: the event container needs the base service, and the
			// compile invoker needs the event container.
			bservice = new RKD(this);

	    	rsbEvent = new RSE(bservice);

	    	compileinvocator = new RDD(cType,rsbEvent);


		}

		public RSI p()
		{
			RSI tempRef_rsbWriter = compileinvocator;
			return tempRef_rsbWriter;
		}

		public string t ()
		{
			string tempRef_rsbWriter = instanceURL;
			return tempRef_rsbWriter;
		}

		public RSE H ()
		{
			RSE tempRef_rsbWriter = rsbEvent;
			return tempRef_rsbWriter;
		}

		public RKD O ()
		{
			RKD tempRef_rsbWriter = bservice;
			return tempRef_rsbWriter;
		}

		public void v (RPG context, Hashtable misc)
		{
			// The context must be an RPR; the cast throws otherwise.
			RSG rbe = ((RPR)context).R();
			//Set the input now since there will be at least 1 piece of data from the request
			RPC irefG = rbe.A("_input");
			//Flush the Input Reference
			irefG.aK("*");
			// A null table leaves "_input" empty apart from what RG then adds.
			if (misc!=null)
			{
				IEnumerator e = misc.Keys.GetEnumerator();
				while(e.MoveNext())
				{
					string key = (string)e.Current;
					string k = key;//Hold the original key, don't lose the case
					// The key is converted with RVP.oN only when RRf.IM returns null for it;
					// otherwise the original key, with its case, is used.
					if (RRf.IM(key)==null)
					{
						k = RVP.oN(key);
					}
					object val = misc[key];
					//if string need to add string directly. If its a list if strings need to iterate.
					if (val!=null)
					{
						// A string is added once; an IEnumerable<string> adds each element under
						// the key with "#" appended. A string is not an IEnumerable<string>, so a
						// plain string always takes the first branch, and null or other types are
						// skipped.
						if (val is string)
						{
							irefG.yP(k,(string)val);
						}
						else if (val is IEnumerable<string>)
						{
							IEnumerable<string> sl = (IEnumerable<string>)val;
							foreach (string s in sl)
							{
								irefG.yP(k+"#",s);
							}
						}
					}
				}
			}


			// Tags must be in "_input" before RG maps the "@" options, and v reads the result
			// afterwards.
			rbe.RG();
			v(rbe);
		}

		public void Q (RPG context, RSP scriptTable)
		{
			RSG rbe = ((RPR)context).R();
			//Set the input now since there will be at least 1 piece of data from the request
			RPC irefG = rbe.A("_input");
			//Flush the Input Reference
			irefG.aK("*");
			// The script table must be an RSY; its Y() item is copied into "_input" through yo.
			RPC inputRef = ((RSY)scriptTable).Y();
			irefG.yo(inputRef,false);
			rbe.RG();
			v(rbe);
		}


		//Return a new Launcher(Execution) context
		public RPG O (RKX rsbResult, RXu writer, RXu nonControlWriter)
		{
			RSG engineContext = null;

			// The result object is passed as the context's first writer, so it becomes
			// filterList's entry at position 0.
			engineContext=new RSG(this,rsbResult,writer,nonControlWriter);

		    RYl profiler = RDb.m();

	        if (profiler!=null)
	        {
	            profiler.v();
	        }

			engineContext.bgs.c=cType;

			RDM tD = new RDM(instanceURL);

			// Each setting is copied into bgs only when the lookup returns non-null, so missing
			// settings keep the RJJ defaults.
			string tmp=tD.Y("proxy_server");
			if (tmp!=null)
			{
				engineContext.bgs.n=tmp;
			}

			tmp=tD.Y("proxy_port");
			if (tmp!=null)
			{
				engineContext.bgs.bbu=tmp;
			}

			tmp=tD.Y("proxy_user");
			if (tmp!=null)
			{
				engineContext.bgs.o=tmp;
			}

			tmp=tD.Y("proxy_password");
			if (tmp!=null)
			{
				engineContext.bgs.r=tmp;
			}

			tmp=tD.Y("proxy_ssl");
			if (tmp!=null)
			{
				engineContext.bgs.F=tmp;
			}

			tmp=tD.Y("");
			if (tmp!=null)
			{
				engineContext.bgs.U=tmp;
			}

			tmp=tD.Y("proxy_auto");
			if (tmp!=null)
			{
				engineContext.bgs.y=tmp;
			}

			tmp=tD.Y("logoperation");
			if (tmp!=null)
			{
				engineContext.bgs.bbv=tmp;
			}

			{
				engineContext.bgs.q=instanceURL;
				engineContext.bgs.w=ConEncoding;
	   		};
			// Callers get the context wrapped in an RPR, which v and Q cast back to reach the RSG.
			RPG tempRef_rsbWriter = new RPR(engineContext);
			return tempRef_rsbWriter;
		}

		/// <summary>
		/// Releases the base service once; a second call finds bservice null and does nothing.
		/// </summary>
		public void Y ()//Free Resources
		{
			if (bservice!=null)
			{
				bservice.O();
			}
			bservice=null;
			rsbEvent = null;
		}

		/// <summary>
		/// Any exception from cleanup during finalization is caught and ignored.
		/// </summary>
		~RSR()//Finalize
		{
			try
			{
				this.Y();
			}
			catch(Exception e)
			{

			}
		}

		//Some Observer Patterns

		QO observer = null;

		/// <summary>
		/// Only one observer is held; N replaces any earlier one, and contexts read it only when
		/// they are created.
		/// </summary>
		public QO Q()
		{
			QO obsrv = observer;
			return obsrv;
		}

		//Add the Observer
		public void N(QO newObsrv)
		{

			observer = newObsrv;
		}
		static RAX existenceCheck = new RAX();
		static RAX sysConstants = new RAX();
		static RAX sysFormatters = new RAX();
		//Helper method to get the current enum context
		public static int F (nw sysConst)
		{
			// Returns the index of the last entry in existenceCheck with the same runtime type as
			// sysConst, or -1 when none matches.
			int scount = -1;
			for (int n=0;n<(int) existenceCheck.p() ;++n)
			{

				nw xtemp =(nw)existenceCheck.F(n);
				if (sysConst.GetType()==xtemp.GetType())
				{

					scount=n;
				}
			}
			return scount;
		}
		//Helper method to get a consolidated list of enums
		public static RSP[] Y (int sconst)
		{
			// -1 gives null; a valid index with no stored array gives an empty array instead.
			RSP[] slist=null;
			if (sconst!=-1)
			{
				slist=(RSP[])sysConstants.F(sconst);
				if (slist==null)
					slist=new RSP[0];
			}
		    return slist;
		}

		//Set the script table for the context
		public static void Y (RSP scriptTable, int scount)
		{
			 // Stores the script table at position scount in sysFormatters.
			 sysFormatters.R(scount,scriptTable);
		}

	}
}
