/*
 * Implements JSON read operations over a MelmeTro operation context. VBk opens a source from a uri
 * or from literal text, and the static VBB registry stores the resulting reader under a generated
 * numeric string handle; VBB also looks readers up, removes them, and walks paths on them to
 * return VBr elements or single values. VBu and VBP both configure a Wu instance from the context
 * inputs, run v(context), and receive parsed rows back through gX. VBu copies each row to the
 * output, optionally with response headers, while VBP infers column names and types from a limited
 * number of rows and pushes one schema item per column. VBC drives a request: it sends data to X
 * or E, keeps the first error in dve, and finishes the result only once.
 */
using System;
using System.IO;

namespace dwo240f
{
	/// <summary>
	/// Reads the specified data from the json file. It is also possible to specify XPath.
	/// </summary>
	internal class VBu : VBA, MelmeTro.RSBOperation, WW
	{

		#region MelmeTro.RSBOperation Members

		 /// <summary>
		 /// Exec saves the context here before any parsing starts, so gX, which receives rows
		 /// later, can reach the output item and read inputs such as usevectoritems and
		 /// pushresponseheader again.
		 /// </summary>
		 internal MelmeTro.RSBContext operationContext;

		public string Info()
		{
			String ret = "";
			return ret;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			this.operationContext = context;
			// When parsedata is off, none of the settings below are applied and B is not created
			// here before v runs.
			bool parseData = LA.LS(context.GetInput("parsedata"), true);
			if (!parseData)
			{
				v(context);
				return;
			}
			// Only whether at least one pushresponseheader input exists matters here; gX reads the
			// header names themselves for each row.
			this.pushResponseHeaders = context.GetInputCount("pushresponseheader") > 0;
			this.pushRowsNext = LA.LS(context.GetInput("pushrowsnext"), false);
			this.B = new Wu(context);
			this.B.ux(this);
			this.B.uw(LA.LQ(context.GetInput("pagesize"), 1000));
			this.B.w(LA.LS(context.GetInput("usevectoritems"), false));
			this.B.H(LA.LU(context.GetInput("pushprefix"), ""));
			this.B.uN(LA.LS(context.GetInput("pushrepeatelementorder"), false));
			// Only the first character of the delimiter is used, so a value such as "__" acts like
			// "_".
			this.B.uj(LA.LU(context.GetInput("pathdelimiter"), "_")[0]);
			this.B.gT(LA.LS(context.GetInput("pushrepeatelementname"), false), LA.LU(context.GetInput("pushrepeatelementattrname"), "json:repeatElementName"));
			this.B.uk(LA.LS(context.GetInput("pushrowifmissingsubrepeat"), true));

			JAC errXPaths = new JAC();
			// Paths and names are paired by position: the i-th elementmappath maps to the i-th
			// elementmapname. The counts must match, or the operation stops before any data is
			// read; errXPaths reaches B only at the final j call.
			if(context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname"))
				throw new MelmeTro.RSBException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
			for(int i = 0; i < context.GetInputItem().GetAttrCount("elementmappath"); i++)
				errXPaths.j(context.GetInput("elementmappath", i), context.GetInput("elementmapname", i));

			// The same position-based pairing applies to array mappings, and this map is passed to
			// B straight away.
			JAC primitiveArrayMappingToErrorTags = new JAC();
			if(context.GetInputCount("elementarraymappath") != context.GetInputCount("elementarraymapname"))
				throw new MelmeTro.RSBException("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
			for(int i = 0; i < context.GetInputCount("elementarraymappath"); i++)
				primitiveArrayMappingToErrorTags.j(context.GetInput("elementarraymappath", i), context.GetInput("elementarraymapname", i));
			this.B.z(primitiveArrayMappingToErrorTags);

			this.B.up(
				LA.LQ(context.GetInput("flattenrepeatelementdepth"), -1)
				);

			// The same pairing rule applies to aggregate paths; with zero of each, the count check
			// passes and the map stays empty.
			JAC aggregatePathToErrorTags = new JAC();
			if(context.GetInputCount("aggregatepath") != context.GetInputCount("aggregatename"))
				throw new MelmeTro.RSBException("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
			for(int i = 0; i < context.GetInputCount("aggregatepath"); i++)
				aggregatePathToErrorTags.j(context.GetInput("aggregatepath", i), context.GetInput("aggregatename", i));
			this.B.uS(aggregatePathToErrorTags);	

			this.B.ug(LA.LU(context.GetInput("aggregateformat"), Wu.afd));

			JAC delimitedPathToErrorTags = new JAC();
			if(context.GetInputCount("delimitedpath") != context.GetInputCount("delimitedname"))
				throw new MelmeTro.RSBException("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
			for(int i = 0; i < context.GetInputCount("delimitedpath"); i++)
				delimitedPathToErrorTags.j(context.GetInput("delimitedpath", i), context.GetInput("delimitedname", i));
			this.B.ur(delimitedPathToErrorTags);	

			this.B.uI(LA.LU(context.GetInput("fielddelimiter"), ","));

			this.B.y(LA.LQ(context.GetInput("maxarraydepth"), -1));

			this.B.uq(LA.LS(context.GetInput("includezeroindexes"), false));

			// The result code and error message paths join errXPaths under fixed tag names, which
			// is how they are found by name in the Jm result after parsing.
			if(!LA.Gh(context.GetInput("resultcodexpath")))
				errXPaths.j(context.GetInput("resultcodexpath"), "resultcodexpath");
			if(!LA.Gh(context.GetInput("resultsuccesscode")))
				errXPaths.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
			if(!LA.Gh(context.GetInput("errormsgxpath")))
				errXPaths.j(context.GetInput("errormsgxpath"), "errormsgxpath");

			// repeatelement values are collected in input order and handed to B only at the final
			// j call.
			gEA<string> rootRepeats = new gEA<string>();
			for(int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++)
				rootRepeats.Add(context.GetInput("repeatelement", i));

			gEA<string> subDepRepeats = new gEA<string>();
			for(int i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++)
				subDepRepeats.Add(context.GetInput("subrepeatelement", i));
			this.B.t(subDepRepeats);
			this.B.j(LA.LS(context.GetInput("indexparentnodes"), true));
			this.B.uH(LA.LS(context.GetInput("trimstartingparentindexes"), false));
			this.B.uL(LA.LS(context.GetInput("pushemptyarrayobjects"), false));
			this.B.ud(LA.LS(context.GetInput("pushmissingarrayelements"), false));
			if(!LA.Gh(context.GetInput("primitivecollectionmode")))
				this.B.v(context.GetInput("primitivecollectionmode"));
			else this.B.v(Wu.afg);
			// This call comes after every option setter above and before v starts the read.
			this.B.j(errXPaths, rootRepeats, LA.LS(context.GetInput("getallrepeatelementtags"), true));

			v(context);

			// An exception stored in U during the read is rethrown before the result code is
			// inspected.
			if(this.U != null)
			{
				throw this.U;
			}

			DPL<string, JAM<string>> ret = this.B.Jm();
			// A captured result code is compared to resultsuccesscode with both lowercased, so
			// "OK" and "ok" match and any other value throws. If no result code was captured but
			// an error message was, the operation fails without any comparison.
			if(ret.ContainsKey("resultcodexpath"))
			{
				if(!ret.S("resultcodexpath").Pk(0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower()))
				{
					throw new MelmeTro.RSBException("JSONGetOps", ret.S("").Pk(0));
				}
			}
			else if(ret.ContainsKey("errormsgxpath"))
			{
				throw new MelmeTro.RSBException("JSONGetOps", ret.S("").Pk(0));
			}
		}

		#endregion

		public void gY(MelmeTro.RSBContext context)
		{
			
		}


		#region ParserResults Members

		/// <summary>
		/// Called with each batch of parsed rows. rowCount keeps counting across batches, so with
		/// pushrowsnext the third row overall gets rows@next from 3 even when it is first in its
		/// batch.
		/// </summary>
		public void gX(gEA<MelmeTro.RSBItem> rows)
		{
			foreach (MelmeTro.RSBItem srcRow in rows)
			{
				rowCount++;
				if (this.pushRowsNext) // Push:Next
				{
					srcRow.AppendAttr("rows@next", LA.Gj(rowCount));
				}

				// The same output item is reused for every row, so ClearAttrs runs before CopyFrom
				// to keep the previous row's attributes out of this one.
				MelmeTro.RSBItem destRow = this.operationContext.GetOutputItem();
				destRow.UseVectorItem(LA.LS(this.operationContext.GetInput("usevectoritems"), false));
				destRow.ClearAttrs("*");
				destRow.CopyFrom(srcRow);
				// copy also headers (if it is required)
				if (this.k != null && this.pushResponseHeaders)
				{
					// get the header data
					DPL<String, String> headerValues = this.k.F();
					// copy all the data to the output row
					for (int index = 0; index < this.operationContext.GetInputCount("pushresponseheader"); index++)
					{
						// Header names are lowercased both for the lookup and for the output name,
						// e.g. Content-Type becomes header:content-type.
						String name = this.operationContext.GetInput("pushresponseheader", index).ToLower();
						destRow.SetAttr("header:" + name, headerValues.S(name));
					}
				}
				// Each source row produces exactly one pushed item.
				this.operationContext.PushItem();
			}
		}

		#endregion

		/// <summary>
		/// Exec sets both flags only on the parsedata path; otherwise they keep these false
		/// defaults.
		/// </summary>
		internal bool pushRowsNext = false;
		internal bool pushResponseHeaders = false;
		internal int rowCount = 0;
	}

	/// <summary>
	/// Returns a handle to the JSON string in the JSON file. This is used by the other read operations.
	/// </summary>
	internal class VBB
	{

		/// <summary>
		/// The reader is opened outside the lock, so only handle generation and registration run
		/// under syncRoot; if the open throws, no handle is registered. NewHandle locks syncRoot
		/// again, which Monitor allows on the same thread.
		/// </summary>
		public static string j(MelmeTro.RSBContext context, int mode, string src)
		{
			object reader = VBB.OpenReader(context, mode, src);
			string ret;
			object lockObject = VBB.syncRoot;
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				ret = VBB.NewHandle();
				VBB.readers.j(ret, reader);
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
			return ret;
		}

		
		/// <summary>
		/// The check reads the registry before the lock is taken; a null or unknown handle throws
		/// EM, and a known one is removed under the lock.
		/// </summary>
		public static void U(string handle)
		{
			if(handle == null || !VBB.readers.ContainsKey(handle))
				throw new EM("The handle '" + handle + "' is invalid.");
			lock(VBB.syncRoot)
			{
				VBB.readers.Remove(handle);
			}
		}

		/// <summary>
		/// Returns the reader stored under the handle. Without a handle, opens a new reader from the uri input.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public static Dr U(MelmeTro.RSBContext context, string handle)
		{
			// With a handle, the stored object must be a Dr, and any other stored type throws.
			// Without one, the reader is opened from the uri input in mode 1 and is not
			// registered, so it gets no handle.
			if(!LA.Gh(handle))
			{
				object ret = VBB.GetReader(handle);
				if(ret is Dr)
					return (Dr)ret;
				else throw new EM("The mode is not matched. The handle is not a valid EJSON handle.");
			}
			else return (Dr)VBB.OpenFromInput(context, 1);
		}

		

		
		/// <summary>
		/// Opens the JSON file named by the uri input and returns its reader.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private static object OpenFromInput(MelmeTro.RSBContext context, int mode)
		{
			// The uri input goes through MapPath before the empty check, and the mapped value is
			// what opens the reader.
			string src = context.MapPath(context.GetInput("uri"));
			if(LA.Gh(src))
				throw new  EM("The attribute handle or uri is required by the current operation.");
			try
			{
				return VBB.OpenReader(context, mode, src);
			}
			catch(MelmeTro.RSBException)
			{
				throw;
			}
			catch(System.Exception ex)
			{
				throw new EM("Opening the XML file failed. " + LA.hx(ex));
			}
		}

		/// <summary>
		/// Opens the JSON file or string based on the mode and returns its reader.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		private static object OpenReader(MelmeTro.RSBContext context, int mode, string src)
		{
			// Mode 1 treats src as a location and first calls G on the context's connection with
			// hD.W and "JsonRead"; mode 2 hands src to p as the JSON text itself; any other mode
			// throws. VBN is built with src in both modes, so in mode 2 its filePath holds the
			// text.
			try
			{
				VBN reader = new VBN(src);
				reader.j("StringProcessingOptions=3");
				reader.f(true);
				if(mode == 1)
				{
					fk connection = (fk)context.GetObject("connection");
					connection.G(hD.W, "JsonRead");
					reader.n(src);
				}
				else if(mode == 2)
				{
					reader.p(src);
				}
				else throw new EM("Unknown open mode");
				// gs and h run in this order for both modes after the source is set.
				reader.gs();
				reader.h();
				return reader;
			}
			catch(MelmeTro.RSBException)
			{
				throw;
			}
			catch(System.Exception ex)
			{
				throw new EM("Opening the Json file failed. " + LA.hx(ex));
			}
		}

		/// <summary>
		/// Returns new String Index
		/// </summary>
		/// <returns></returns>
		private static string NewHandle()
		{
			// Handles are the decimal text of an increasing counter, e.g. "1", "2", and the loop
			// skips any value already present in the registry.
			lock(VBB.syncRoot)
			{
				String ret = null;
				do
				{
					ret = "" + (++VBB.handleCounter);
				}
				while(ret == null || VBB.readers.ContainsKey(ret));
				return ret;
			}
		}

		private static object GetReader(string idx)
		{
			// Unlike U(string), the check and the lookup happen under one lock.
			lock(VBB.syncRoot)
			{
				if(idx != null && VBB.readers.ContainsKey(idx))
					return VBB.readers.S(idx);
				else throw new EM("The handle '" + idx + "' is invalid.");
			}
		}

		/// <summary>
		/// Returns the elements found at the path of the reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="path"></param>
		public static JAM<VBr> Q(Dr reader, string path)
		{
			// The C() value is saved first and passed back to C in finally, so whatever C changes
			// is restored for the caller even if the walk throws. A path that fails the checks
			// returns an empty list, not null.
			if(reader == null)
				throw new EM("Reader must be set");
			JAM<VBr> ret = new JAM<VBr>();
			string curPath = reader.C();
			try
			{
				if(!LA.Gh(path) && reader.T(path))
				{
					reader.C(path);
					// A trailing slash asks for the node's children; without it the node itself
					// becomes the single result, and its path is kept as given instead of read
					// back from the reader.
					if(path.EndsWith("/"))
					{
						int type = reader.I();
						if(type == 1) // array
							VBB.AddArrayItems(ret, reader, path);
						else
						{
							// For a non-array, each of the f() children is visited through its
							// l(index) path, and C("..") runs before the next one, so every child
							// is read from the same parent.
							int count = reader.f();
							if(count > 0)
							{
								for(int index = 0; index < count; index++)
								{
									VBr element = new VBr();
									string elemPath = reader.l(index);
									reader.C(elemPath);
									element.G(reader.P());
									element.v(reader.Y());
									element.U(reader.T());
									element.d(reader.C());
									ret.Add(element);
									reader.C("..");
								}
							}
							else
							{
								// A node with no children still yields one element, named "@".
								VBr element = new VBr();
								element.G("@");
								element.v(reader.Y());
								element.U(reader.T());
								element.d(reader.C());
								ret.Add(element);
							}
						}
					}
					else
					{
						VBr element = new VBr();
						element.G(reader.P());
						element.v(reader.Y());
						element.U(reader.T());
						element.d(path);
						ret.Add(element);
					}
				}
			}
			finally
			{
				reader.C(curPath);
			}
			return ret;
		}

		/// <summary>
		/// Look for inner array items
		/// </summary>
		/// <param name="innerQue"></param>
		private static void AddArrayItems(JAM<VBr> innerQue, Dr reader, string path)
		{
			// Array items are probed by 1-based index until the T check fails, so the first gap
			// ends the list. For example, with [1] and [2] present and [3] absent, the result is
			// two elements named "[1]" and "[2]".
			for(int index = 1; true; index++)
			{
				string arrPath = VBB.GetArrayPath(path, index);
				if(reader.T(arrPath))
				{
					// C is left on the last item here; Q restores the saved value afterwards.
					reader.C(arrPath);
					VBr arrItm = new VBr();
					string name = "[" + index + "]";
					arrItm.G(name);
					arrItm.v(reader.Y());
					arrItm.U(reader.T());
					arrItm.d(reader.C());
					innerQue.Add(arrItm);
				}
				else break;
			}
		}

		/// <summary>
		/// Example: ("a/", 2) and ("a", 2) both give "a/[2]".
		/// </summary>
		private static string GetArrayPath(string path, int index)
		{
			if(path.EndsWith("/"))
				return path + "[" + index + "]";
			else return path + "/[" + index + "]";
		}
		

		/// <summary>
		/// Returns the value at the path of the reader.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="path"></param>
		/// <returns>The value at the path, or null if the path does not exist.</returns>
		public static string e(Dr reader, string path)
		{
			if(reader == null)
				throw new EM("Reader must be set");

			string curPath = reader.C();
			try
			{
				// The T() value is read after C(path), and the saved C() value is restored in
				// finally even on this early return.
				if(!LA.Gh(path) && reader.T(path))
				{
					reader.C(path);
					return reader.T();
				}
			}
			finally
			{
				reader.C(curPath);
			}
			return null;
		}

		
		

		
		/// <summary>
		/// Shared by all VBB calls across threads; changes to handleCounter and readers go through
		/// syncRoot.
		/// </summary>
		private static int handleCounter = 0;
		/// <summary>
		/// Stores the opened readers for further uses
		/// </summary>
		private static JAC readers = new JAC();
		private static object syncRoot = new object();
	}
	/// <summary>
	/// Keeps the src it was created with; in mode 2 that src is the JSON text rather than a path.
	/// </summary>
	internal sealed class VBN : Dr, VuV
	{

		#region fields

		protected internal string filePath = null;
		#endregion

		/// <summary>
		/// Initializes a new instance of the JSON reader.
		/// </summary>
		/// <param name="filePath">File path of the JSON file.</param>
		public VBN(string filePath) : base()
		{
			this.filePath = filePath;
		}

		/// <summary>
		/// Returns null whatever the name.
		/// </summary>
		public string Is(string varName)
		{
			string ret = null;
			return ret;
		}

		/// <summary>
		/// True only for an exact, case-sensitive match with the stored filePath; a null filePath
		/// never matches.
		/// </summary>
		public bool Ig(string varName)
		{
			bool ret = this.filePath != null && this.filePath.Equals(varName);
			return ret;
		}

	}

	/// <summary>
	/// Holds one result filled field by field in VBB: G sets the name, v the type, U the value and
	/// d the path. The parameterless constructor leaves all four fields null, while the
	/// two-argument one sets type and path to empty strings.
	/// </summary>
	internal class VBr  
	{
		/// <summary>
		/// Initializes a new instance of the JsonElement class.
		/// </summary>
		public VBr()
		{
		}

		/// <summary>
		/// Initializes a new instance of the JsonElement class with the specified name and value.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public VBr(string name, string value) : base()
		{
			this.name = name;
			this.value = value;
			this.type = "";
			this.path = "";
		}

		/// <summary>
		/// Gets the element path of the JSON element.
		/// </summary>
		/// <returns>The element path specified for the JSON element.</returns>
		public string Q()
		{
			string ret = this.path;
			return ret;
		}

		/// <param name="value">The new element path value.</param>
		public void d(string value)
		{
			this.path = value;
		}

		public string c()
		{
			string ret = this.type;
			return ret;
		}

		public void v(string value)
		{
			this.type = value;
		}

		/// <param name="value">The new value of the JSON element.</param>
		public void U(string value)
		{
			this.value = value;
		}

		/// <summary>
		/// Gets the name of the JSON element.
		/// </summary>
		/// <returns>The name of the JSON element.</returns>
		public string l()
		{
			string ret = this.name;
			return ret;
		}

		/// <param name="value">The new name of the JSON element.</param>
		public void G(string value)
		{
			this.name = value;
		}

		
		#region fields

		private string name;
		private string type;
		private string path;
		private string value;

		#endregion
	}

	/// <summary>
	/// Opens a JSON file as a handle and returns it. This handle is expected by the other operations in the driver.
	/// </summary>
	internal class VBk : MelmeTro.RSBOperation
	{

		#region MelmeTro.RSBOperation Members

		public string Info()
		{
			String ret = "";
			return ret;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			// uri takes precedence: when both uri and text are given, the text is ignored and the
			// source opens in mode 1.
			string src = context.GetInput("uri");
			String srctxt = context.GetInput("text");
			string handle = null;
			if (LA.Gh(src) && LA.Gh(srctxt))
				throw new MelmeTro.RSBException("Open", "URI or Text must be supplied.");
			
			if (!LA.Gh(src))
				handle = VBB.j(context, 1, src);
			else if (!LA.Gh(srctxt))
				handle = VBB.j(context, 2, srctxt);

			
			// Exactly one item is pushed, carrying the handle that later operations pass to VBB to
			// find this reader.
			context.SetOutput("handle", handle);
			context.PushItem();
		}

		#endregion
	}

	/// <summary>
	/// Reads the JSON array and returns its schema
	/// </summary>
	internal class VBP : VBA, MelmeTro.RSBOperation, WW
	{
		#region MelmeTro.RSBOperation Members
		/// <summary>
		/// Exec builds this per-column type state; gX feeds it sample values and PushSchema reads
		/// the final types and sizes.
		/// </summary>
		private EJ columnTypes = null;

		public string Info()
		{
			String ret = "";
			return ret;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			kE  conn = (kE)context.GetObject("connection");

			EV net = EV.y();
			// The connection's EnablePlatformDateTimeParsing setting is put on the EV instance
			// before EJ is built from it.
			net.asi = LA.LS(conn.Wu("EnablePlatformDateTimeParsing"), true);
			this.columnTypes = new EJ(net);
			string scheme = LA.LU(context.GetInput("TypeDetectionScheme"), "rowscan");
			this.rowScan = LA.NL(scheme, "rowscan");

			this.rowScanDepth = LA.LQ(context.GetInput("RowScanDepth"), 100);
			int pagesize = LA.LQ(context.GetInput("PageSize"), 1000);
			// The page size is capped at the scan depth, e.g. RowScanDepth 100 with PageSize 1000
			// gives pages of 100.
			if(this.rowScanDepth < pagesize)
				pagesize = this.rowScanDepth;

			this.pathDelimiter = LA.LU(context.GetInput("pathdelimiter"), "|").Substring(0, 1);
			this.B = new Wu(context);
			this.B.ux(this);
			this.B.uw(pagesize);
			// Unlike in VBu, w and uN are fixed here rather than read from inputs.
			this.B.w(true);
			this.B.d(false);
			this.B.uN(false);
			this.B.uj(this.pathDelimiter[0]);
			this.B.a(true);
			this.B.b(true);

			JAC errXPaths = new JAC();
			if(!LA.Gh(context.GetInput("resultcodexpath")))
				errXPaths.j(context.GetInput("resultcodexpath"), "resultcodexpath");
			if(!LA.Gh(context.GetInput("resultsuccesscode")))
				errXPaths.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
			if(!LA.Gh(context.GetInput("errormsgxpath")))
				errXPaths.j(context.GetInput("errormsgxpath"), "errormsgxpath");

			gEA<string> rootRepeats = new gEA<string>();
			for(int i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++)
				rootRepeats.Add(context.GetInput("repeatelement", i));
			this.B.j(LA.LS(context.GetInput("indexparentnodes"), true));

			gEA<string> subDepRepeats = new gEA<string>();
			for(int i = 0; i < context.GetInputItem().GetAttrCount("subrepeatelement"); i++)
				subDepRepeats.Add(context.GetInput("subrepeatelement", i));
			this.B.t(subDepRepeats);
			this.B.j(errXPaths, rootRepeats, LA.LS(context.GetInput("getallrepeatelementtags"), true));

			v(context);

			// Errors are handled as in VBu, but reported under XMLGetOps.
			if(this.U != null)
			{
				throw this.U;
			}
			DPL<string, JAM<string>> ret = this.B.Jm();
			if(ret.ContainsKey("resultcodexpath"))
			{
				if(!ret.S("resultcodexpath").Pk(0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower()))
				{
					throw new MelmeTro.RSBException("XMLGetOps", ret.S("").Pk(0));
				}
			}
			else if(ret.ContainsKey("errormsgxpath"))
			{
				throw new MelmeTro.RSBException("XMLGetOps", ret.S("").Pk(0));
			}
			// The schema is pushed only if at least one row arrived; with no rows, nothing is
			// output.
			if(this.columnNames != null)
				PushSchema(context);
		}

		#endregion

		#region ParserResults Members

		public void gY(MelmeTro.RSBContext context)
		{
			
		}

		public void gX(gEA<MelmeTro.RSBItem> rows)
		{
			// Once the scan depth is passed, later batches are ignored.
			if(this.scanFinished)
				return;
			foreach (MelmeTro.RSBItem row in rows)
			{
				this.rowCount++;
				// A rowScanDepth of zero or less removes the limit. Otherwise, with a depth of
				// 100, row 101 ends the scan and calls y before that row is examined.
				if(this.rowScanDepth > 0 && this.rowCount > this.rowScanDepth)
				{
					this.scanFinished  = true;
					this.y();
					return;
				}
				// Column names come from the first row only: each key is placed at the index the
				// key index maps it to. Keys that appear only in later rows are never added, since
				// every loop runs over columnNames.Length.
				if(this.columnNames == null)
				{
					JAC keyIndex = (JAC)row.GetKeyIndex();
					this.columnNames = new string[keyIndex.Q()];
					JAN keys = LA.hv(keyIndex);
					while(keys.Tq())
					{
						string key = (string)keys.TA();
						this.columnNames[(int)keyIndex.S(key)] = key;
					}
				}
				for(int i = 0; i < this.columnNames.Length; i++)
				{
					// A column with more than one value in any scanned row is recorded as
					// delimited, with its first index, and forced to string.
					if(row.GetAttrCount(i) > 1)// more than one value
					{
						if(!this.delimitedColumns.ContainsKey(this.columnNames[i]))
							this.delimitedColumns.e(this.columnNames[i], i);
						this.columnTypes.Q(this.columnNames[i], "string");
					}

					string val = row.GetAttr(i, 0);
					bool explicitString = false;
					// Quotes are stripped only while the column is not already string; a value of
					// 42 wrapped in double quotes loses its quotes and sets explicitString.
					if(val != null && !this.columnTypes.S(this.columnNames[i]).Equals("string"))
					{
						int len = val.Length;
						if(len > 1 && val[0] == '"' &&  val[len - 1] == '"')
						{
							val = JqD.Q(val, 1,len-1); // strip surrounding quotes if they exist
							explicitString = true;
						}
					}
					string inferredType = this.columnTypes.i(this.columnNames[i], val);
					bool isNonTextType = inferredType.Equals("integer") || inferredType.Equals("long") || inferredType.Equals("double") || inferredType.Equals("boolean");
					// A column is forced to string when rowScan is false, or when a quoted value
					// still infers as integer, long, double or boolean, so a quoted 42 stays text.
					if(!this.rowScan || (explicitString && isNonTextType))
					{
						this.columnTypes.Q(this.columnNames[i], "string");
					}
				}
			}
		}

		#endregion

		internal string pathDelimiter = "|";
		internal bool rowScan = true;

		internal int rowScanDepth = 0;
		internal DPL<string, int> delimitedColumns = new DPL<string, int>();
		internal int rowCount = 0;
		internal bool scanFinished = false;
		internal string[] columnNames = null;
		/// <summary>
		/// LA.EM may first reorder the names, and its result replaces columnNames.
		/// </summary>
		private void PushSchema(MelmeTro.RSBContext context)
		{
			if(LA.LS(context.GetInput("sorttablecolumns"), true))
			{
				bool useOriginalOrd = LA.LS(context.GetInput("sorttablecolumnsordinal"), false);
				this.columnNames = LA.EM(this.columnNames, useOriginalOrd);
			}
			for(int i = 0; i < this.columnNames.Length; i++)
			{
				// The output item is cleared for each column because the same item is reused for
				// every push.
				context.GetOutputItem().ClearAttrs("*");
				context.SetOutput("ColumnName", GetColumnName(this.columnNames[i]));  // try to get a simpler name if this key is fully qualified
				context.SetOutput("TableName", context.GetInput("TableName"));
				context.SetOutput("IsKey", "false");
				string dataType = this.columnTypes.S(this.columnNames[i]);
				string numPrecisionCol = "NumericPrecision";

				// Precision, traced: currency is renamed decimal and, like decimal, gets no
				// precision; string reports n() as ColumnSize; boolean, date and datetime report
				// none; any other type, e.g. integer, reports n() as NumericPrecision.
				if(dataType.Equals("currency"))
				{
					dataType = "decimal";
				}
				if(dataType.Equals("decimal"))
				{
					numPrecisionCol = null;
				}
				context.SetOutput("DataTypeName", dataType);
				if(dataType.Equals("string"))
				{
					numPrecisionCol = "ColumnSize";
				}
				else if(dataType.Equals("boolean") || dataType.Equals("date") || dataType.Equals("datetime"))
				{
					numPrecisionCol = null;
				}
				if(numPrecisionCol != null)
					context.SetOutput(numPrecisionCol, "" + this.columnTypes.n(this.columnNames[i]));
				context.SetOutput("Required", "false");
				context.SetOutput("IsReadOnly", "false");
				context.SetOutput("Description", "This is a generated column, no description is available.");
				context.SetOutput("other:xPath", this.GetXPath(this.columnNames[i]));
				if(this.delimitedColumns.ContainsKey(this.columnNames[i]))
					context.SetOutput("other:valueFormat", "delimited"); // mark column that its values should be split into multiple strings
				context.SetOutput("@isschema", "true");
				context.PushItem();
			}
		}

		private string GetColumnName(string cname)
		{
			if(cname.StartsWith(this.pathDelimiter))
			{
				cname = JqD.H(cname, this.pathDelimiter.Length);
			}
			cname = LA.ot(cname, this.pathDelimiter, "_");
			string ret = LA.Gp(cname);
			return ret;
		}

		/// <summary>
		/// Names containing a dot are rebuilt segment by segment and joined with /. A segment with
		/// a dot is wrapped as ['...'], e.g. a.b becomes ['a.b']; a segment passing LA.hM goes in
		/// plain brackets; any other is kept as is. Names without a dot take the single LA.ot call
		/// instead.
		/// </summary>
		private string GetXPath(string cname)
		{
			if(cname.IndexOf('.') >= 0) // cname is a fully qualified key, return the equivalent xpath
			{
				JqO path = new JqO();
				String[] segs = LA.NS(cname, this.pathDelimiter);
				for(int i = 0; i < segs.Length; i++)
				{
					if(segs[i].IndexOf('.') >= 0) // fully qualified segment, escape with brackets and quotes
					{
						path.Pu("['").Pu(segs[i]).Pu("']");
					}
					else if(LA.hM(segs[i]))
					{
						path.Pu("[").Pu(segs[i]).Pu("]");
					}
					else
					{
						path.Pu(segs[i]);
					}
					if(i < segs.Length - 1)
					{
						path.Pu("/");
					}
				}
				return path.ToString();
			}
			return LA.ot(cname, this.pathDelimiter, "/");
		}
	
		

	}

	/// <summary>
	/// Holds the state of one request: U starts it, H feeds text to X and E, K checks errors and
	/// finishes the result, and Q is the early stop that VBf calls.
	/// </summary>
	internal class VBC
	{
		internal VBT dvd;
		protected internal Wf X;
		protected internal Os E = null;
		/// <summary>
		/// U builds this only when X is set, and K uses it in place of the VBX result code check.
		/// </summary>
		private WJ errorChecker = null;

		#region methods

		protected internal void U(MelmeTro.RSBContext context, string mode)
		{
			kE conn = (kE)context.GetObject("connection");
			// batchMode is reset first, so an earlier early stop does not change how this call
			// handles errors.
			this.batchMode = false;
			string src = context.GetInput("filelocation");
			string contents = context.GetInput("text");
			bool ignoreContentTypeEnter  = LA.LS(context.GetInput("ignorecontenttype"), false);
			bool parseData = LA.LS(context.GetInput("parsedata"), true);

			// mode carries the uri here; the call throws when neither it nor contents is supplied,
			// and with a uri the contents are ignored.
			if(LA.Gh(mode) && LA.Gh(contents))
				throw new EM("The uri or text attribute must be specified.");
			if(!LA.Gh(mode))
			{
				bool fallb = false;
				try
				{
					VVg protocol = VVq.K(mode, conn);
					if(protocol == VVg.Q)
						throw new EM("Could not resolve URI " + mode + ", check that a file exists there");
					// For protocol D, the uri is rewritten with the filelocation input before the
					// request is built.
					if(protocol == VVg.D)
					{
						mode = LA.LL(src, LA.G(mode));
					}
				
					MelmeTro.RSBItem request = context.CreateItem();
					LA.bP(context.GetInputItem(), request, false);
					request.SetAttr("URI", mode);
					IO.a(request, conn);
					VVI.x(context, request, (fk)conn);
					VVO method = new VVO(context, request);
					// Sink choice: X wins, then E; VBf gets the data only when neither is set and
					// parsedata is off. When w is false, the sink is wrapped in OV. The error
					// checker reads the three result paths under the names errorcodepath,
					// successcodepath and errormessagepath.
					if(this.X != null)
					{
						request.AppendAttr("errorcodepath",  request.GetAttr("resultcodexpath"));
						request.AppendAttr("successcodepath",  request.GetAttr("resultsuccesscode"));
						request.AppendAttr("errormessagepath",  request.GetAttr("errormsgxpath"));
						this.errorChecker = new WJ(request);
						X.Ch(this.errorChecker);
						if(w)
							method.R(X);
						else method.R(new OV(X));
					}	
					else if(this.E != null)
					{
						if(w)
							method.R(this.E);
						else method.R(new OV(this.E));
					}
					else if(!parseData)
					{
						method.R(new VBf(this));
					}

					// Only protocols QV and EX get a VBT, which records headers and cookies and
					// can forward Content-Type to X or E; other protocols use n without it.
					if(protocol == VVg.QV || protocol == VVg.EX)
					{
						if(X != null)
							this.dvd = new VBT(method, X);
						else  this.dvd = new VBT(method, this.E);
						this.dvd.c(ignoreContentTypeEnter);
						this.k = VVW.w().U(method, this.dvd);
					}
					else this.k = VVW.w().n(method);
					VVD ioa = new VVD(method.H(), method.t());
					this.k.Tr(ioa);

					// With w set, K runs right after the transfer, so U finishes the result
					// itself.
					if(w)
					{ // Always Parse result data
						K();
					}
				}
				catch(System.Exception ex)
				{
					// An exception raised while batchMode is set is swallowed. Otherwise
					// RSBException is rethrown as is and any other exception is wrapped in EM.
					fallb = true;
					if(batchMode)
						fallb = false;
					else if(ex is MelmeTro.RSBException)
						throw;
					else throw new EM(ex);
				}
				finally
				{
					// The connection is released on every path. A cached dve is thrown only when
					// no other exception is propagating, i.e. after a normal transfer or a
					// swallowed batch-mode exception.
					ReleaseConnection();
					if(!fallb && this.dve != null)
						throw this.dve;
				}
			}else 
			{
				// Literal contents skip the connection and go straight to the sinks.
				H(contents);
				if(w) // Always Parse result data
					K();
			}
		}

		private void ReleaseConnection()
		{
			if(this.k != null)
				this.k.Ag();
		}

		/// <summary>
		/// Runs at most once per U call, because the flag makes repeat calls return at once. It
		/// finishes the result through K before calling IV on k, and drops any exception, since VBf
		/// calls it while data is still being fed.
		/// </summary>
		public void Q()
		{
			if(this.batchMode)// batch mode
				return;
			try
			{
				this.batchMode = true;
				K();
				if(this.k != null)
					this.k.IV();
			}
			catch(System.Exception)
			{
			}
		}

		/// <summary>
		/// X and E receive the same data when both are set. Only the first RSBException is kept in
		/// dve; later ones are dropped, and other exception types propagate.
		/// </summary>
		public void H(string data)
		{
			try
			{
				if(this.X != null)// has MarkupReader
				{
					this.X.j(data);
				}
				if(this.E != null)// has normal reader
				{
					this.E.S(data);
				}
			}
			catch(MelmeTro.RSBException ex)
			{
				if(this.dve == null) // only caches one exception for now
				{
					this.dve  = ex;
				}
			}
		}

		public void K()
		{
			try
			{
				if(this.X != null)
				{
					// Error checks run only while nothing is cached, so a later failure never
					// replaces an earlier one.
					if(this.dve == null)
					{
						if(this.errorChecker != null)
						{
							MelmeTro.RSBException xex = this.errorChecker.Q();
							if(xex != null)
							{
								throw xex;
							}
						}
						else if(this.X is VBX)
						{
							// Without an error checker, a VBX sink is tested directly: a set
							// result code that fails LA.NL against resultsuccesscode throws, and
							// with no result code a set error message alone throws.
							if(!LA.Gh(((VBX)X).Q("resultcodexpath")))
							{
								if(!LA.NL(((VBX)this.X).Q("resultcodexpath"), ((VBX)this.X).Q("resultsuccesscode")))
								{
									throw new MelmeTro.RSBException("JSONGetOps", ((VBX)this.X).Q(""));
								}
							}
							else if(!LA.Gh(((VBX)X).Q("")))
							{
								throw new MelmeTro.RSBException("JSONGetOps", ((VBX)this.X).Q(""));
							}
						}
						
					}
					// dvf is shared by X and E, so whichever finishes first blocks the other, and
					// repeated K calls from Q and U do the work only once.
					if(this.dvf == false)
					{
						this.X.p();
						this.dvf = true;
					}
				}
				if(this.E != null && !this.dvf)
				{
					this.E.w();
					this.dvf = true;
				}
			}
			catch(MelmeTro.RSBException ex)
			{
				// Exceptions here are cached rather than thrown; U throws the cached one in its
				// finally.
				if(this.dve == null) // only caches one exception for now
				{
					this.dve  = ex;
				}
			}
			catch(System.Exception ex)
			{
				if(this.dve == null) // only caches one exception for now
				{
					this.dve = new EM(ex);
				}
			}
			
		}

		#endregion

		#region fields
		protected internal VgD k = null;
		protected internal MelmeTro.RSBException dve = null;
		private bool batchMode = false; // used in batch mode
	
		/// <summary>
		/// When true, U runs K itself and the sinks are passed unwrapped.
		/// </summary>
		protected internal bool w = true;
		protected internal bool dvf = false; // only populate the result table once

		#endregion

		
	}

}
