/*
 * Drives JSON parsing over a list of URIs and pushes each parsed row to the context, with extra
 * attributes added. Exec reads the inputs and configures one of two parsers: base.E (an Os) for
 * JSONROWS, or X (a VBX) for JSON and LDJSON. It then calls U once per URI and calls K when the
 * loop ends. gY and gZ both lead to PushRow, which uses the flags and arrays set in Exec (N, F, n,
 * w, u, E, t). Failures for single URIs can be collected in e and k instead of thrown, and VBX
 * indexes can be kept in a state store between runs.
 */
namespace dwo240f
{
	using System;

	using EvdeFen.ODBCm;

	using MelmeTro;
		
	internal class VBI : VBC, RSBOperation, WA, Wq
	{
	/// <summary>
	/// Set from pushrowsnext; when true, PushRow adds a rows@next attribute to every row.
	/// </summary>
	internal bool N = false;

		/// <summary>
		/// Set from pusherrorsinresultset; when true, a failing URI is recorded in e and k and the
		/// loop goes on to the next URI instead of throwing.
		/// </summary>
		internal bool L = false;

		/// <summary>
		/// Failed URIs, kept in step with k so that entry i of each list describes the same
		/// failure; returned by Q.
		/// </summary>
		internal gEA<string> e = new gEA<string>();

		/// <summary>
		/// Error messages matching e entry for entry; returned by S.
		/// </summary>
		internal gEA<string> k = new gEA<string>();

		/// <summary>
		/// Context from the latest Exec; ReadUris reads the uri inputs through it.
		/// </summary>
		internal RSBContext M;

	/// <summary>
	/// Set from includeresourcecolumns; when true, each row gets the current URI under the
	/// lower-cased VNs.y name.
	/// </summary>
	internal bool F = false;

		/// <summary>
		/// URI currently handled by the loop in Exec; PushRow reads it, and the catch block records
		/// it as the failing URI.
		/// </summary>
		internal string y = null;

		/// <summary>
		/// Stays null unless currencyname inputs exist, and null makes PushRow skip the currency
		/// rewrite.
		/// </summary>
		internal gEA<string> t = null;

		/// <summary>
		/// Reflected element names; u and E are filled together with equal lengths.
		/// </summary>
		internal string[] u = null;

		internal string[] E = null;

		/// <summary>
		/// Attribute indexes of the reflected names, found on the first row so that later rows can
		/// set values by index.
		/// </summary>
		internal int[] dvg = null;

		/// <summary>
		/// Response header names in lower case; PushRow looks up header values and builds attribute
		/// names in this form.
		/// </summary>
		internal string[] n = null;

		internal string[] w = null;

		/// <summary>
		/// Stays null until G or ReadUris fills it, so a list set through G is used in place of the
		/// uri inputs.
		/// </summary>
		internal gEA<string> b = null;

		internal Ak dvh = null;

		/// <summary>
		/// Count of pushed rows; it is raised before each push, so a value of 1 marks the first
		/// row.
		/// </summary>
		internal int dvi = 0;

		public string Info()
		{
			string c = "";			return c;
		}


		public void Exec(RSBContext context)
		{
			// Stored before ReadUris runs, because ReadUris reads through M.
			M = context;
			dvh = ((kE) (M.GetObject("connection"))).WO();
			if (b == null)
				b = ReadUris();
			// When parsedata turns this test false, no parser is configured and only the first URI
			// is passed to U.
			if (LA.LS(context.GetInput("parsedata"), true) == false)
			{
				U(context, b.EN(0));
			}
			else
			{
				bool pageIdColumns = LA.LS(context.GetInput("pageidcolumns"), false);
				L = LA.LS(context.GetInput("pusherrorsinresultset"), false);
				F = LA.LS(context.GetInput("includeresourcecolumns"), false);

				VBY savedIndexes = null;

				gJE stateStore = null;
				// Indexes are read only with pageidcolumns on; the same stateStore is used at the
				// end to write them back.
				if (pageIdColumns == true)
				{
					stateStore = (gJE) (context.GetObject("statestore"));
					savedIndexes = (VBY) (stateStore.qY("jsonsavedindexes"));
				}

				int headerCount = context.GetInputCount("pushresponseheader");
				if (headerCount > 0)
				{
					n = new string[headerCount];
					for (int i = 0; i < headerCount; i++)
					{
						string header = context.GetInput("pushresponseheader", i).ToLower();
						n[i] = header;
					}

				}

				int cookieCount = context.GetInputCount("pushresponsecookie");
				if (cookieCount > 0)
				{
					w = new string[cookieCount];
					for (int i = 0; i < cookieCount; i++)
					{
						string cookie = context.GetInput("pushresponsecookie", i);
						w[i] = cookie;
					}

				}

				N = LA.LS(context.GetInput("pushrowsnext"), false);
				string parentTablePath = context.GetInput("parenttablepath");

				int collectionMode = Wf.t;

				// Only PUSHEACHENTRY, in any case, selects Wf.ait; every other value keeps Wf.t.
				if (LA.LU(context.GetInput("collectionmode"), "DELIMITED").ToUpper().Equals("PUSHEACHENTRY")) {
					collectionMode = Wf.ait;
				}

				JAC elementMap = new JAC();
				// Paired inputs must have equal counts. For example, two elementmappath values
				// with one elementmapname throw before anything is parsed.
				if (context.GetInputCount("elementmappath") != context.GetInputCount("elementmapname")) {
					throw new RSBException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
				}

				for (int i = 0; i < context.GetInputItem().GetAttrCount("elementmappath"); i++) {
					elementMap.j(context.GetInput("elementmappath", i), context.GetInput("elementmapname", i));
				}

				// These three entries are added to the map under their own names, so PushRow can
				// find them as attributes on the first row.
				if (!LA.Gh(context.GetInput("resultcodexpath"))) {
					elementMap.j(context.GetInput("resultcodexpath"), "resultcodexpath");
				}

				if (!LA.Gh(context.GetInput("resultsuccesscode"))) {
					elementMap.j(context.GetInput("resultsuccesscode"), "resultsuccesscode");
				}

				if (!LA.Gh(context.GetInput("errormsgxpath"))) {
					elementMap.j(context.GetInput("errormsgxpath"), "errormsgxpath");
				}

				// Counts are checked only when names are given; without names, the
				// reflectedelementvalue inputs are not read.
				if (context.GetInputCount("reflectedelementname") > 0) {
					if (context.GetInputCount("reflectedelementname") != context.GetInputCount("reflectedelementvalue")) {
						throw new RSBException("JSONGetOps", "You must specify an reflectedelementvalue for each reflectedelementname, and vice versa.");
					}

					int reflectedCount = context.GetInputItem().GetAttrCount("reflectedelementname");
					u = new string[reflectedCount];
					this.E = new string[reflectedCount];
					for (int i = 0; i < reflectedCount; i++) {
						this.u[i] = context.GetInput("reflectedelementname", i);
						this.E[i] = context.GetInput("reflectedelementvalue", i);
					}

				}

				for (int i = 0; i < context.GetInputItem().GetAttrCount("currencyname"); i++) {
					// Created only when a currencyname input exists, so that t stays null
					// otherwise.
					if (t == null) {
						t = new gEA<string>();
					}

					t.Add(context.GetInput("currencyname", i));
				}

				int format = 0;
				// The format is upper-cased before matching, so "ldjson" gives 2. JSON gives 0 and
				// JSONROWS gives 1; any other value throws.
				string formatName = LA.LU(context.GetInput("JSONFormat"), "JSON").ToUpper();
				if (formatName.Equals("JSON")) {
					format = 0;
				} else if (formatName.Equals("JSONROWS")) {
					format = 1;
				} else if (formatName.Equals("LDJSON")) {
					format = 2;
				} else {
					throw new RSBException("JSONStreamTableColumnsParser", "Invalid JSONFormat specified: " + formatName);
				}

				// The JSONROWS branch sets up only base.E; X is not assigned here.
				if (format == 1) {
					base.E = new Os(context);
					base.E.l(this);
					base.E.v(elementMap);
					base.E.e(context.GetInput("columnspath"));
					base.E.t(context.GetInput("columnnamepath"));
					base.E.m(context.GetInput("rowvaluepath"));
					base.E.j(context.GetInput("rowspath"));
					base.E.U(false);
					base.E.n(LA.LU(context.GetInput("qualifycolumns"), "none"));
					base.E.o(LA.LQ(context.GetInput("dropprefixcount"), 0));
					base.E.b(LA.LQ(context.GetInput("flattenrowlimit"), 0));
					JAC rowColumnMap = new JAC();
					if (context.GetInputCount("rowcolumnmapname") != context.GetInputCount("rowcolumnmapalias")) {
						throw new RSBException("JSONGetOps", "You must specify an rowcolumnmapname for each rowcolumnmapalias, and vice versa.");
					}

					for (int i = 0; i < context.GetInputItem().GetAttrCount("rowcolumnmapname"); i++) {
						rowColumnMap.j(context.GetInput("rowcolumnmapname", i), context.GetInput("rowcolumnmapalias", i));
					}

					base.E.i(rowColumnMap);
					base.E.y();
				} else {
					X = new VBX(context);
					X.R(this);
					X.x(LA.LS(context.GetInput("getallrepeatelementtags"), false));
					X.i(collectionMode);
					// Only the first character of pathdelimiter is passed, "." by default.
					X.CM(LA.LU(context.GetInput("pathdelimiter"), ".")[0]);
					X.R(LA.LU(context.GetInput("acceptcontenttype"), ""));
					X.CC(LA.LU(context.GetInput("valuedelimiter"), ","));
					X.n(LA.LU(context.GetInput("qualifycolumns"), "none"));
					X.U(LA.LQ(context.GetInput("dropprefixcount"), 0));
					X.S(LA.LQ(context.GetInput("flattenrowlimit"), 0));
					X.Cg(LA.LS(context.GetInput("pushoutervaluerow"), false));
					X.Cx(LA.LS(context.GetInput("pushrowsfornullrepeat"), true));
					((VBX) X).p(LA.LU(context.GetInput("datamodel"), ""));
					((VBX) X).v(false);
					((VBX) X).i(false);
					((VBX) X).U(LA.LS(context.GetInput("preferinnermostrowaggregate"), false));
					((VBX) X).H(LA.LS(context.GetInput("pushkeycolumn"), true));
					((VBX) X).F(LA.LU(context.GetInput("keycolumnname"), ""));
					((VBX) X).x(LA.LU(context.GetInput("keycolumntabledelimiter"), ":"));
					((VBX) X).o(LA.LU(context.GetInput("parenttablename"), ""));
					((VBX) X).S(parentTablePath);
					if (format == 2)
					{
						X.Cq("LDJSON");
					}
					// Saved indexes are applied after the other settings, before any URI is
					// parsed.
					if (savedIndexes != null)
					{
						((VBX) X).U(savedIndexes.k);
					}
					if (!LA.Gh(context.GetInput("errormsgxpath")))
					{
						((VBX) X).F(true);
					}
					JAC repeatNameMap = new JAC();
					if (context.GetInputCount("repeatnameelementmappath") != context.GetInputCount("repeatnameelementmapname"))
					{
						throw new RSBException("JSONGetOps", "You must specify an repeatnameelementmappath for each repeatnameelementmapname, and vice versa.");
					}
					for (var i = 0; i < context.GetInputItem().GetAttrCount("repeatnameelementmappath"); i++)
					{
						repeatNameMap.j(context.GetInput("repeatnameelementmappath", i), context.GetInput("repeatnameelementmapname", i));
					}
					var repeatElements = new gEA<string>();
					for (var i = 0; i < context.GetInputItem().GetAttrCount("repeatelement"); i++)
					{
						repeatElements.Add(context.GetInput("repeatelement", i));
					}
					// A non-empty parenttablepath is added as one more repeat element.
					if (!LA.Gh(parentTablePath))
					{
						repeatElements.Add(parentTablePath);
					}
					X.DJ(elementMap);
					X.Cw(repeatNameMap);
					X.DD(repeatElements);
				}
				// Cleared so that Q and S report only this run's failures.
				e.Clear();
				k.Clear();
				var uriCount = b.Lq();
				// base.w is turned off only when more than one URI is processed.
				if (uriCount > 1)
				{
					base.w = false;
				}
				try
				{
					for (var i = 0; i < uriCount; i++)
					{
						// The inner try decides, for each URI, whether a failure is recorded (L
						// on) or rethrown; the outer finally makes K run in both cases.
						try
						{
							if (X != null)
							{
								X.w();
							}
							y = b.EN(i);
							U(context, y);
							// With L on, a failure left in dve by U is recorded and cleared, so it
							// is not thrown after the loop.
							if (L == true && dve != null)
							{
								e.Add(y);
								k.Add(dve.GetMessage());
								dve = null;
							}
						}
						catch (RSBException ex)
						{
							if (L == true)
							{
								e.Add(y);
								k.Add(ex.GetMessage());
								dve = null;
							}
							else
							{
								throw;
							}
						}
					}
				}
				finally
				{
					K();
				}
				// With L off, a failure left in dve is thrown only after every URI has been
				// handled and K has run.
				if (dve != null)
				{
					throw dve;
				}
				// Indexes are saved only when pageidcolumns supplied a store and X was set.
				if (stateStore != null && X != null)
				{
					savedIndexes = new VBY();
					savedIndexes.k = ((VBX) X).y();
					stateStore.VT("jsonsavedindexes", savedIndexes);
				}
			}
		}

		/// <summary>
		/// gY and gZ both push the current row; gh ignores its call.
		/// </summary>
		public void gY(RSBContext context)
		{
			PushRow(context);
		}


		public void gh(RSBContext context)
		{
		}


		public void gZ(RSBContext context)
		{
			PushRow(context);
		}

		void PushRow(RSBContext context)
		{
			dvi++;
			RSBItem item = context.GetOutputItem();
			// Result checks run on the first row only, and the comparison ignores case. For
			// example, code "OK" with success code "ok" passes; any other code throws with the
			// errormsgxpath value. Without a result code, the mere presence of errormsgxpath
			// throws.
			if (dvi == 1)
			{
				if (item.GetKeyIndex().ContainsKey("resultcodexpath")) {
					if (!item.GetAttr("resultcodexpath", 0).ToLower().Equals(context.GetInput("resultsuccesscode").ToLower())) {
						throw new RSBException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
					}
				} else if (item.GetKeyIndex().ContainsKey("errormsgxpath")) {
					throw new RSBException("JSONGetOps", item.GetAttr("errormsgxpath", 0));
				}
			}

			if (N == true)
			{
				// The value comes from LA.Gj applied to the row counter.
				item.SetAttr("rows@next", LA.Gj(dvi));
			}

			if (n != null && dvd != null)
			{
				// Header values are looked up by lower-case name and stored as "header:" plus that
				// name, e.g. "header:content-type". Cookie names keep the case they were given.
				DPL<string, string> headers = dvd.l();
				foreach (string header in n)
				{
					item.SetAttr("header:" + header, headers.S(header));
				}

			}

			if (w != null && dvd != null)
			{
				DPL<string, string> cookies = dvd.c();
				foreach (string cookie in w)
				{
					item.SetAttr("cookie:" + cookie, cookies.S(cookie));
				}

			}

			if (F == true)
			{
				item.SetAttr(VNs.y.ToLower(), y);
			}

			if (this.E != null)
			{
				// The first row sets values by name and records their indexes in dvg; later rows
				// write E values straight to those indexes.
				if (dvi == 1)
				{
					dvg = new int[this.E.Length];
					for (int i = 0; i < u.Length; i++)
					{
						item.SetAttr(u[i], this.E[i]);
						dvg[i] = item.GetAttrIndex(Jsu.H(u[i]));
					}

				}
				else
				{
					u = null;
					for (var i = 0; i < this.E.Length; i++)
					{
						item.SetAttr(dvg[i], this.E[i]);
					}
				}
			}

			if (t != null)
			{
				using ( JAf<string> names = t.H())
				{
					while (names.MoveNext())
					{
						var name = names.get_Current();
						var value = item.GetAttr(name);
						// Only non-empty currency values are replaced with the LA.jQ result; empty
						// ones are left as they are.
						if (!LA.Gh(value))
						{
							value = LA.jQ(value);
							item.SetAttr(name, value);
						}
					}
				}
			}

			// Pushed last, after every extra attribute has been set.
			context.PushItem();
		}

		public gEA<string> Q()
		{	gEA<string> result = e;			return result;
		}


		public gEA<string> S()
		{	gEA<string> result = k;			return result;
		}


		/// <summary>
		/// Setting the list before Exec makes Exec skip the uri inputs.
		/// </summary>
		public void G(gEA<string> uris)
		{
			this.b = uris;
		}

		/// <summary>
		/// Reads through M, so Exec must store the context before calling this.
		/// </summary>
		gEA<string> ReadUris()
		{
			gEA<string> uris = new gEA<string>();
			int count = M.GetInputCount("uri");
			for (int i = 0; i < count; i++)
			{
				uris.Add(M.GetInput("uri", i));
			}

			return uris;
		}

	}
}
