/*
 * Turns a stream of XML into rows of named column values. uD runs as each element opens and up as
 * it closes; together they keep the current path in three builders (ejf plain, eje with sibling
 * indexes such as [1], ejg for wildcard rows) and match it against the configured row paths and
 * column maps. Values found inside a row go through R and SetValue into the current row Y, or into
 * the nested row ejb, while element-map and aggregate values seen outside any row wait in H and
 * ejs until ApplyPendingValues copies them into every queued row. Closing a row element queues the
 * row in eja, and FlushRows turns queued rows into items from elb and hands them to eld, or to
 * elb.Ek when no consumer is set. Exceptions caught in the handlers are kept in ele and rethrown
 * by the next j, vu or A call. Setters and map setters come first, then L (directly or through T,
 * o or V), then data through j or vu, and A last.
 */
using System;
using dvo225mM;
using EUX.Eix.utb;
using EUX.ejh.hcT;
using EUX.ejh.hcT.sYY;
using EUX.ejh.htA.IhX;
using EUX.ejh.htA.LKq;
using EUX.Exj;
using EUX.Exj.cOI;
using nIL;

namespace dvo220Y 
{
	internal class JLb : JiM, JLW 
	{
		/// <summary>
		/// K and ehx are the lowercase format names that vp compares against; FormatXml and
		/// FormatJson are the matching captureFormat values.
		/// </summary>
		public static string K = "xml";
		public static string ehx = "json";
		private static int FormatXml = 0;
		private static int FormatJson = 1;
		/// <summary>
		/// All four maps are keyed by paths. elementMap, pathMap and aggregateMap keys go through
		/// va; captureMap is stored exactly as given to vB.
		/// </summary>
		private egt elementMap;
		private egt pathMap;
		private egt aggregateMap;
		private egt captureMap;
		protected internal string ejo;
		protected internal string ejp;
		protected internal string B;
		private JLo xmlWriter;
		private JLh jsonWriter;
		protected internal goQ elb;
		internal JiX elc;
		protected internal JcF eld;
		protected internal Exception ele;
		private string contentType = null;
		private string charset = "utf-8";
		protected internal gMZ<string, egW<string>> H = new gMZ<string, egW<string>>();
		private egc rowPaths = new egc();
		private egc nestedRowPaths = new egc();
		private egc wildcardRowPaths = new egc();
		private string separator = ",";
		private int captureFormat = FormatXml;
		private bool passThrough = false;
		private bool autoColumns = true;
		private bool trackIndexes = true;
		private char nameSeparator = '_';
		private string columnPrefix = null;
		private bool includeRepeatOrder = false;
		private bool includeRepeatName = false;
		private String repeatNameColumn = "xml:repeatElementName";
		private bool lowerCaseNames = true;
		/// <summary>
		/// A value of zero or below means no paging: FlushRows batches only when this is positive
		/// and eld is set, and only then clears the queue.
		/// </summary>
		private int pageSize = -1;
		private bool keepBrackets = false;
		private bool emitParentRows = true;
		private bool leafOnly = false;
		private bool preserveWhitespace = true;
		private bool ignoreRepeats = false;
		/// <summary>
		/// Maps each internal column key to its slot in a row list. SetValue gives a new key the
		/// next free slot, which is c.S().
		/// </summary>
		protected internal egt c = new egt();
		protected internal enZ eja = new enZ();
		protected internal enZ O = new enZ();
		protected internal enZ Y = new enZ();
		protected internal enZ ejb = new enZ();
		protected internal egk ejc = new egk();
		protected internal bool r = false;
		protected internal JQZ ejd = new JQZ();
		/// <summary>
		/// eje holds the current path with sibling indexes, ejf the plain path, and ejg the path
		/// below a matched wildcard row. uD appends to them and up cuts them back.
		/// </summary>
		protected internal egk eje = new egk(1024);
		protected internal egk ejf = new egk(1024);
		protected internal egk ejg = new egk(1024);
		/// <summary>
		/// These hold, per depth, the length each builder had before the element's name was
		/// appended. up restores the lengths from them, and GrowStacks doubles them when depth
		/// reaches the end.
		/// </summary>
		protected internal int[] ejh = new int[64];
		protected internal int[] eji = new int[64];
		protected internal int[] ejj = new int[64];
		/// <summary>
		/// Stays at -1 while no element is open; uD raises it before using it as an index.
		/// </summary>
		private int depth = -1;
		/// <summary>
		/// Maps a normalized aggregate key to the key vC was given, but only for keys written with
		/// [0] after their first character.
		/// </summary>
		private egt indexedOriginals = new egt();
		protected internal string ejm = "";
		private string aggregatePath = "";
		protected internal bool ejq = false;
		protected internal bool ejr = false;
		/// <summary>
		/// Aggregate text joined with separator. ejs gathers values outside rows, ejt values inside
		/// the current row, and eju values inside the current nested row.
		/// </summary>
		internal gMZ<string, egk> ejs = new gMZ<string, egk>();
		internal gMZ<string, egk> ejt = new gMZ<string, egk>();
		internal gMZ<string, egk> eju = new gMZ<string, egk>();
		private string attributeFilter = "";
		private bool capturing = false;
		private egk captureBuilder = new egk(1024);
		/// <summary>
		/// A stack of captureBuilder lengths, one per element opened while capturing, so up can pop
		/// the capture path back to its parent.
		/// </summary>
		protected internal egW<int> ejz = new egW<int>();
		/// <summary>
		/// One sibling counter table per nesting level, used by AppendSiblingIndex.
		/// </summary>
		protected internal nRJ<egt> ekf = new nRJ<egt>();
		protected internal int ekj = 0;
		protected internal int ekl = 0;
		protected internal int ekm = 0;
		protected internal bool ekp = false;
		private string rowElementName = "";
		private egt parentPaths = new egt();
		private bool hasNestedRows = false;
		private bool hasWildcardRows = false;
		private bool hasElementMap = false;
		private bool hasPathMap = false;
		private bool hasCaptureMap = false;
		private bool hasAggregateMap = false;
		private bool hasAttributeFilters = false;
		private bool pendingApplied = false;
		private int pendingFrom = 0;
		private egt columnIndexes = new egt();
		/// <summary>
		/// In batched mode, the items from one FlushRows call, passed together to eld.kJ.
		/// </summary>
		internal nRJ<eWP> S = null;
		/// <summary>
		/// elf lists row slots that received a null value in the current row, and E is true while
		/// that list is not empty. SetValue uses both to turn a later value into [null, value].
		/// </summary>
		internal egW<int> elf = new egW<int>();
		internal bool E = false;

		public JLb(goQ context) 
		{
			// The context is required because every output item is created from it in FlushRows.
			if (context == null) 
			{
				throw new Jsn("MIRORELXmlBase", "The context must be specified for MIRORELXmlBase to create items.");
			}
			elb = context;
		}

		public void T(string xml, string rowPath) 
		{
			// Parses a whole string in one call, with no column map and auto columns on.
			o(xml, null, rowPath, true);
		}

		public void o(string xml, egt columns, string rowPath, bool flatten) 
		{
			nRJ<string> paths = new nRJ<string>();
			paths.Add(rowPath);
			V(xml, columns, paths, flatten);
		}

		public void V(string xml, egt columns, nRJ<string> paths, bool flatten) 
		{
			// L must run first, because it creates elc and resets state. A then flushes rows and
			// disposes elc.
			this.L(columns, paths, flatten);
			this.vu(xml);
			A();
		}

		public void T(egt columns, string rowPath, bool flatten) 
		{
			nRJ<string> paths = new nRJ<string>();
			// With an empty rowPath the list stays empty, and L falls back to treating the whole
			// document as one row at "/".
			if (rowPath.Length > 0) 
			{
				paths.Add(rowPath);
			}
			this.L(columns, paths, flatten);
		}

		public void L(egt columns, nRJ<string> paths, bool flatten) 
		{
			// A new JiX is built on every call, bound to this object and given parser options as
			// "Name=Value" strings.
			elc = new JiX((JiM)this);
			elc.U(false);
			elc.L(false);
			elc.UU("CacheContent=False");
			elc.UU("Charset=" + charset);
			elc.UU("StringProcessingOptions=1");
			elc.UU("DisableEvalEntityEvent=True");
			elc.UU("PreserveWhitespace=" + preserveWhitespace.ToString());
			// flatten sets autoColumns, so unmapped elements and attributes inside a row become
			// columns named after their path.
			autoColumns = flatten;
			// Only the element map is checked for [@ filters, which sets hasAttributeFilters for
			// uD and up.
			elementMap = this.d(columns, null, true);
			string path;
			// With no row path, or "/", the document is one row and ejq is true from the start. No
			// element path ever equals "/", so up never closes that row, and A queues it.
			if (paths.xu() == 0 || paths.lq(0).Equals("/")) 
			{
				rowPaths.Add("/");
				ejo = "/";
				ejq = true;
			}
			else 
			{
				egL<string> iterator = paths.S();
				try 
				{
					while (iterator.MoveNext()) 
					{
						path = iterator.Current;
						if (path.EndsWith("/*")) 
						{
							wildcardRowPaths.Add(path);
						}
						else 
						{
							rowPaths.Add(this.va(path));
						}
					}
				}
				finally 
				{
					if (iterator != null) 
					{
						((IDisposable)iterator).Dispose();
					}
				}
			}
			// The has* flags are computed only here, so vv, vr, vO, vB and vC must be called
			// before L for their settings to take part.
			eja.Clear();
			O.Clear();
			S = null;
			pendingApplied = false;
			pendingFrom = 0;
			hasNestedRows = nestedRowPaths.L() > 0;
			hasWildcardRows = wildcardRowPaths.L() > 0;
			hasElementMap = elementMap != null && elementMap.S() > 0;
			hasPathMap = pathMap != null && pathMap.S() > 0;
			hasCaptureMap = captureMap != null && captureMap.S() > 0;
			hasAggregateMap = aggregateMap != null && aggregateMap.S() > 0;
		}

		public void j(char[] data, int offset, int length) 
		{
			ThrowPendingError();
			// A declared content type that does not contain "xml" is refused before any parsing.
			if (contentType != null && !contentType.Contains("xml")) 
			{
				throw JLu.K("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new Object[] {
					contentType});
			}
			try 
			{
				elc.Y(data, offset, length);
			}
			catch (Exception ex) 
			{
				// Parse failures whose text contains "Invalid XML" are raised again through JLu.K
				// with a longer message; any other failure becomes a Jsn with code "500".
				if (Jve.Sf(ex).Contains("Invalid XML")) 
				{
					throw JLu.K("500", "{0} Expected xml, but could not parse the response.", new Object[] {
						Jve.Sf(ex)});
				}
				else 
				{
					throw new Jsn("500", Jve.Sf(ex));
				}
			}
		}

		public void vu(string xml) 
		{
			ThrowPendingError();
			if (contentType != null && !contentType.Contains("xml")) 
			{
				throw JLu.K("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new Object[] {
					contentType});
			}
			try 
			{
				// Unlike j, the whole string is handed over in one call.
				elc.Ug(xml);
			}
			catch (Exception ex) 
			{
				if (Jve.Sf(ex).Contains("Invalid XML")) 
				{
					throw JLu.K("500", "{0} Expected xml, but could not parse the response.", new Object[] {
						Jve.Sf(ex)});
				}
				else 
				{
					throw new Jsn("500", Jve.Sf(ex));
				}
			}
		}

		public void A() 
		{
			// An error stored by a handler during parsing is raised here before anything is
			// flushed.
			ThrowPendingError();
			// Queues a row still open at the end of input, such as the single row used for the "/"
			// root path.
			if (this.Y.Y() > 0) 
			{
				enZ row = new enZ();
				row.El(this.Y);
				eja.Add(row);
				this.Y.Clear();
			}
			this.FlushRows(false);
			if (elc != null) 
			{
				elc.Dispose();
				elc = null;
			}
		}

		public void vs(bool value) 
		{
			passThrough = value;
		}

		/// <summary>
		/// Returns passThrough, which chooses between raw row lists and named values in FlushRows
		/// and changes naming in BuildColumns.
		/// </summary>
		public bool Q() 
		{
			bool result = passThrough;
			return result;
		}

		public void vt(string value) 
		{
			contentType = value;
		}

		public void vg(bool value) 
		{
			lowerCaseNames = value;
		}

		public void vq(bool value) 
		{
			ekp = value;
		}

		public void vy(bool value) 
		{
			trackIndexes = value;
		}

		public void vN(string value) 
		{
			columnPrefix = value;
		}

		public void vf(bool value) 
		{
			keepBrackets = value;
		}

		public void vk(bool value) 
		{
			leafOnly = value;
		}

		public void vv(string path) 
		{
			// Nested row paths are normalized the same way as row paths.
			nestedRowPaths.Add(this.va(path));
		}

		public void vr(nRJ<string> paths) 
		{
			egL<string> iterator = paths.S();
			try 
			{
				while (iterator.MoveNext()) 
				{
					string path = iterator.Current;
					nestedRowPaths.Add(this.va(path));
				}
			}
			finally 
			{
				if (iterator != null) 
				{
					((IDisposable)iterator).Dispose();
				}
			}
		}

		public void vO(egt map) 
		{
			pathMap = vE(map);
		}

		public void vB(egt map) 
		{
			captureMap = map;
		}

		public void vC(egt map) 
		{
			// The original keys are kept so that a key written with [0] does not match by its
			// plain path in uD and up.
			aggregateMap = this.Q(map, indexedOriginals);
		}

		public void vp(string format) 
		{
			// Matching ignores case. An unknown format leaves captureFormat unchanged.
			format = format.ToLower();
			if (format.Equals(K)) 
			{
				captureFormat = FormatXml;
			}
			else if (format.Equals(ehx)) 
			{
				captureFormat = FormatJson;
			}
		}

		public void vD(string value) 
		{
			this.separator = value;
		}

		public void vl(char value) 
		{
			nameSeparator = value;
		}

		public void vx(bool value) 
		{
			includeRepeatOrder = value;
		}

		public void vI(bool value) 
		{
			emitParentRows = value;
		}

		public void vJ(JcF consumer) 
		{
			eld = consumer;
		}

		public void vM(int value) 
		{
			pageSize = value;
		}

		public void vw(bool value) 
		{
			this.includeRepeatName = value;
		}

		/// <summary>
		/// Normalizes a path for map lookups. For example, "ns:a\b[0]/" becomes "/ns:a/b[0]", then
		/// "/ns:a/b"; because it has a colon, the segments are rebuilt without prefixes, giving
		/// "/a/b".
		/// </summary>
		public string va(string path) 
		{
			string[] parts;
			int i, colon;
			string part;
			int bracket;
			string filter, result;
			// An empty path stays empty and gets no leading slash.
			if (path.Length <= 0) 
			{
				result = "";
			}
			else 
			{
				path = Jve.JF(path, "\\", "/");
				if (!path.StartsWith("/")) 
				{
					path = "/" + path;
				}
				if (path.EndsWith("/")) 
				{
					path = egR.e(path, 0, path.Length - 1);
				}
				path = Jve.JF(path, "[0]", "");
				// Paths with no prefix, bracket or "//" need no segment rebuilding.
				if (path.IndexOf(':') == -1 && path.IndexOf('[') == -1 && path.IndexOf("//") == -1) 
				{
					result = path;
				}
				else 
				{
					parts = Jve.Ko(path, "/");
					path = "";
					for (i = 0; i < parts.Length; i++) 
					{
						// Empty segments, such as the one before the leading slash, are skipped.
						if (!Jve.Nj(parts[i])) 
						{
							colon = parts[i].IndexOf(':');
							part = parts[i];
							// Only a bracket in the last segment is treated as a filter; its
							// whitespace and &quot; are removed, so [@id = &quot;1&quot;] becomes
							// [@id=1].
							if (i == parts.Length - 1 && parts[i].IndexOf('[') > 0) 
							{
								bracket = parts[i].IndexOf('[');
								path = path + "/" + egR.e(part, colon + 1, bracket);
								filter = Jve.Jd(egR.F(part, bracket), "\\s+|&quot;", "");
								path += filter;
							}
							else 
							{
								path = path + "/" + egR.e(part, colon + 1, part.Length);
							}
						}
					}
					result = path;
				}
			}
			return result;
		}

		public egt vE(egt map) 
		{
			egt result = this.Q(map, null);
			return result;
		}

		public egt Q(egt map, egt originals) 
		{
			egt result = this.d(map, originals, false);
			return result;
		}

		/// <summary>
		/// Returns a new map whose keys are normalized with va and whose values are unchanged; a
		/// null map gives an empty one. Keys that normalize to the same path keep whichever is
		/// written last.
		/// </summary>
		public egt d(egt map, egt originals, bool detectFilters) 
		{
			egt normalizedMap = new egt();
			egg keys;
			string key, value, normalized;
			egt result;
			if (map == null) 
			{
				result = normalizedMap;
			}
			else 
			{
				for (keys = map.h(); keys.Zt(); ) 
				{
					key = (string)keys.Zs();
					value = (string)map.T(key);
					normalized = this.va(key);
					normalizedMap.K(normalized, value);
					// Records keys containing [0] after their first character under their
					// normalized form.
					if (originals != null && key.IndexOf("[0]") > 0) 
					{
						originals.K(normalized, key);
					}
					// Looks only at the part after the last slash, so only a filter on the final
					// segment counts.
					if (detectFilters && !hasAttributeFilters && egR.F(normalized, normalized.LastIndexOf('/')).Contains("[@")) 
					{
						hasAttributeFilters = true;
					}
				}
				result = normalizedMap;
			}
			return result;
		}

		/// <summary>
		/// A stored Jsn is rethrown unchanged; any other exception is wrapped with its message.
		/// </summary>
		private void ThrowPendingError() 
		{
			if (ele != null) 
			{
				if (ele is Jsn) 
				{
					throw (Jsn)ele;
				}
				throw new Jsn("XML parsing error.", Jve.Sf(ele));
			}
		}

		/// <summary>
		/// Works out the output name for each key in c. The lookup order is element map, path map,
		/// capture map, aggregate map, then the key itself.
		/// </summary>
		private egt BuildColumns() 
		{
			for (egg keys = c.h(); keys.Zt(); ) 
			{
				string key = (string)keys.Zs();
				int index = (int)c.T(key);
				string name;
				if (hasElementMap && elementMap.ContainsKey(key)) 
				{
					name = (string)elementMap.T(key);
				}
				else if (hasPathMap && pathMap.ContainsKey(key)) 
				{
					name = (string)pathMap.T(key);
				}
				else if (hasCaptureMap && captureMap.ContainsKey(key)) 
				{
					name = (string)captureMap.T(key);
				}
				else if (hasAggregateMap && aggregateMap.ContainsKey(key)) 
				{
					name = (string)aggregateMap.T(key);
				}
				else 
				{
					name = key;
				}
				// Outside pass-through mode, each part around an '@' goes through Jve.AN on its
				// own, so the '@' between element and attribute is kept.
				if (!this.Q()) 
				{
					if (name.IndexOf('@') > 0) 
					{
						string[] parts = Jve.Ko(name, "@");
						egk builder = new egk();
						for (int i = 0; i < parts.Length; i++) 
						{
							builder.Ep(Jve.AN(parts[i]));
							if (i < parts.Length - 1) 
							{
								builder.Ep("@");
							}
						}
						name = builder.ToString();
					}
					else 
					{
						name = Jve.AN(name);
					}
				}
				// The prefix is skipped for names that already contain a colon.
				if (!Jve.Nj(columnPrefix) && name.IndexOf(':') < 0) 
				{
					name = columnPrefix + ":" + name;
				}
				if (lowerCaseNames && this.Q()) 
				{
					name = name.ToLower();
				}
				// columnIndexes is kept across calls, and when two keys map to one name, the first
				// slot seen is kept.
				if (!columnIndexes.ContainsKey(name)) 
				{
					columnIndexes.K(name, index);
				}
			}
			egt result;
			result = columnIndexes;
			return result;
		}

		private void ApplyPendingValues() 
		{
			// Pending values from outside any row are applied once per batch, to every queued row
			// except a row held back by the last batch, which already has them.
			if (!pendingApplied) 
			{
				// pendingFrom is 1 after a page that held back its last row, so that row is
				// skipped here.
				int first = pendingFrom;
				pendingFrom = 0;
				for (int i = first; i < eja.Y(); i++) 
				{
					// elf is cleared per row so a null recorded while filling one row cannot turn
					// another row's value into a list.
					elf.Clear();
					for (egg keys = H.P(); keys.Zt(); ) 
					{
						string column = (string)keys.Zs();
						foreach (string value in H.T(column)) 
						{
							SetValue((enZ)eja.EI(i), column, value);
						}
					}
					if (this.hasAggregateMap) 
					{
						for (egg aggregates = ejs.P(); aggregates.Zt(); ) 
						{
							string aggregate = (string)aggregates.Zs();
							SetValue((enZ)eja.EI(i), aggregate, ejs.T(aggregate).ToString());
						}
					}
				}
				pendingApplied = true;
			}
		}

		private void FlushRows(bool keepLast) 
		{
			// Batched means each page is collected into S and given to eld.kJ; otherwise items are
			// delivered one by one.
			bool batched = eld != null && pageSize > 0;
			this.ApplyPendingValues();
			egt columns = BuildColumns();
			object last;
			int count, i;
			eWP item, values;
			egg names;
			enZ row;
			int size;
			string name;
			int index;
			egg allNames;
			if (batched) 
			{
				S = new nRJ<eWP>();
			}
			last = null;
			count = eja.Y();
			// An empty queue has no row to hold back.
			if (count == 0) 
			{
				keepLast = false;
			}
			// The last queued row is held back and put back in the queue below. For example, with
			// pageSize 2 and three rows queued, two are delivered and one stays.
			if (keepLast) 
			{
				last = eja.EI(eja.Y() - 1);
				count--;
			}
			for (i = 0; i < count; i++) 
			{
				if (batched) 
				{
					item = elb.Ef();
				}
				else 
				{
					item = elb.Ey();
				}
				// In pass-through mode the item gets the raw row list and the column map;
				// otherwise each named value is set on a separate values item.
				if (this.Q()) 
				{
					item.Es(true);
					item.Eg((enZ)eja.EI(i));
					item.Et(columns);
				}
				else 
				{
					item.EH("*");
					values = elb.Ef();
					for (names = columns.h(), row = (enZ)eja.EI(i), size = row.Y(); names.Zt(); ) 
					{
						name = (string)names.Zs();
						index = (int)columns.T(name);
						// A row finished before a column existed is shorter than that column's
						// slot, so the column is left out for that row.
						if (index >= size) 
						{
							continue;
						}
						// A slot holds either a single string or a list of repeated values.
						if (row.EI(index) is enZ) 
						{
							values.vD(name, (enZ)row.EI(index));
						}
						else 
						{
							values.vC(name, (string)row.EI(index));
						}
					}
					item.Eu(values);
				}
				// With no consumer, elb.Ek is called for each item; with a consumer but no paging,
				// eld.kI gets elb for each item.
				if (eld == null) 
				{
					elb.Ek();
				}
				else if (!batched) 
				{
					eld.kI(elb);
				}
				else 
				{
					S.Add(item);
				}
			}
			if (batched) 
			{
				eld.kJ(S);
			}
			// When the name map holds more entries than c, names whose slot is at or past c's
			// count are added to c under that name.
			if (columns.S() > c.S()) 
			{
				for (allNames = columns.h(); allNames.Zt(); ) 
				{
					name = (string)allNames.Zs();
					if (columns.T(name) != null) 
					{
						index = (int)columns.T(name);
						if (index >= c.S()) 
						{
							c.K(name, index);
						}
					}
				}
			}
			// Without paging the queue is not cleared here, so m still counts the delivered rows.
			if (pageSize > 0) 
			{
				eja.Clear();
				pendingApplied = false;
				if (keepLast) 
				{
					eja.Add(last);
					pendingFrom = 1;
				}
			}
		}

		public int m() 
		{
			int count = eja.Y();
			return count;
		}

		/// <summary>
		/// Counts repeated siblings so that eje can carry an index, for example /r/i[1] for the
		/// second i under r. The first sibling is index 0 and gets no suffix.
		/// </summary>
		private void AppendSiblingIndex(string name) 
		{
			ekj++;
			int levels = ekf.xu();
			int i;
			string path;
			int index;
			egt siblings;
			// Going one level deeper adds a table. Coming back up clears the tables below, so the
			// counts restart under the next parent.
			if (levels < ekj) 
			{
				ekf.Add(new egt());
			}
			else if (ekj < levels) 
			{
				for (i = ekj; i < levels; i++) 
				{
					ekf.lq(i).Clear();
				}
			}
			// The element's own path, before any index is added.
			path = ejd.vB(trackIndexes ? eje : ejf);
			// Row and nested-row elements get index 0, so every row keeps the same row path.
			if (path.Equals(ejo) || nestedRowPaths.Contains(path)) 
			{
				ekm = 0;
			}
			else 
			{
				// With ekp, the prefix is part of the counter key, so a:x and b:x are counted
				// apart.
				if (ekp && !Jve.Nj(ejm)) 
				{
					name = ejm + ":" + name;
				}
				index = 0;
				siblings = ekf.lq(ekj - 1);
				if (siblings.ContainsKey(name)) 
				{
					index = (int)siblings.T(name);
					index++;
					siblings.K(name, index);
				}
				else 
				{
					siblings.K(name, index);
				}
				ekm = index;
				// Only repeats get a suffix, and it goes to both the indexed path and the capture
				// path.
				if (ekm >= 1) 
				{
					if (trackIndexes) 
					{
						eje.Ep("[").Ep(ekm).Ep("]");
					}
					if (capturing) 
					{
						captureBuilder.Ep("[").Ep(ekm).Ep("]");
					}
				}
			}
		}

		/// <summary>
		/// Builds an automatic column name from the current path, relative to the row element.
		/// </summary>
		private string BuildColumnName(string name) 
		{
			int rootLength;
			char[] chars;
			int length, i;
			char ch;
			string result;
			// Inside a nested row the name is still taken relative to the outer row path ejo.
			if (ejr) 
			{
				if (ejp.Length <= ejf.Y()) 
				{
					name = ejd.tx(ejf, ejo.Length + 1);
				}
			}
			else if (ejq) 
			{
				rootLength = ejo.Length;
				// For the "/" root only the leading slash is dropped. For a row at /r/i with
				// current path /r/i/a[1]/b, the name starts as a[1]/b.
				if (rootLength == 1 && ejo.Equals("/")) 
				{
					name = ejd.tx(trackIndexes ? eje : ejf, rootLength);
				}
				else if (rootLength < (trackIndexes ? eje.Y() : ejf.Y())) 
				{
					name = ejd.tx(trackIndexes ? eje : ejf, rootLength + 1);
				}
			}
			chars = new char[name.Length];
			length = 0;
			for (i = 0; i < name.Length; i++) 
			{
				ch = name[i];
				// Slashes and, unless keepBrackets is set, '[' become nameSeparator, while '.' and
				// ']' are dropped. For example, a[1]/b becomes a_1_b.
				if (ch == '/' || (ch == '[' && !keepBrackets)) 
				{
					chars[length] = nameSeparator;
					length++;
				}
				else if (ch != '.' && (ch != ']' || keepBrackets)) 
				{
					chars[length] = ch;
					length++;
				}
			}
			result = new string(chars, 0, length);
			return result;
		}

		public void ky(string text) 
		{
			// After the first stored error, further text is ignored.
			if (ele != null) 
			{
				return;
			}
			try 
			{
				ejc.Ep(text);
			}
			catch (Exception ex) 
			{
				ele = ex;
			}
		}

		/// <summary>
		/// Runs as each element opens: it records the parse state, appends the name to the path
		/// builders, checks whether a row, nested row or capture starts here, then handles each
		/// attribute.
		/// </summary>
		public void uD(string uri, string name, string qualifiedName, bool isNull) 
		{
			int prefixEnd, colon;
			string parentPath, wildcardPath, path;
			int i;
			string column, indexedKey, plainKey, aggregateKey, capturePath, filter;
			if (ele != null) 
			{
				return;
			}
			// r marks the element as null; up stores it as "[null]" in aggregates and as a null
			// value elsewhere.
			r = isNull;
			// The stacks grow before depth is raised, so depth + 1 is always a valid index.
			if (depth == ejh.Length - 1) 
			{
				this.GrowStacks();
			}
			if (ekp) 
			{
				// The prefix comes from the qualified name; the local name is then taken from name
				// after any colon.
				prefixEnd = qualifiedName.IndexOf(':');
				if (prefixEnd > 0) 
				{
					ejm = egR.e(qualifiedName, 0, prefixEnd);
				}
				else 
				{
					ejm = "";
				}
			}
			colon = name.IndexOf(':');
			if (colon > 0) 
			{
				name = egR.F(name, colon + 1);
			}
			try 
			{
				// Every parent path is recorded, so up can skip elements that had children when
				// only leaves are wanted.
				if (leafOnly && autoColumns) 
				{
					parentPath = ejd.vB(trackIndexes ? eje : ejf);
					if (!parentPaths.Contains(parentPath)) 
					{
						parentPaths.K(parentPath, "");
					}
				}
				wildcardPath = "";
				if (hasWildcardRows) 
				{
					wildcardPath = ejd.vB(trackIndexes ? eje : ejf) + "/*";
				}
				depth++;
				ekl = elc.G();
				// These lengths are saved before the name is appended, so up can cut each builder
				// back to them.
				eji[depth] = ejf.Y();
				ejf.Ep("/").Ep(name);
				if (trackIndexes) 
				{
					ejh[depth] = eje.Y();
					eje.Ep("/").Ep(name);
				}
				if (hasWildcardRows) 
				{
					ejj[depth] = ejg.Y();
					ejg.Ep("/").Ep(name);
				}
				if (capturing) 
				{
					ejz.Add(captureBuilder.Y());
					captureBuilder.Ep("/").Ep(ekp && !Jve.Nj(ejm) ? ejm + ":" : "").Ep(name);
				}
				if (hasAggregateMap) 
				{
					// The current element's path without its own sibling index; up later uses it
					// for aggregate lookups.
					aggregatePath = ejd.vB(trackIndexes ? eje : ejf);
				}
				if (trackIndexes || capturing) 
				{
					AppendSiblingIndex(name);
				}
				path = ejd.vB(ejf);
				// A new row starts only when no row is open; a wildcard match is checked before
				// the row paths.
				if (!ejq) 
				{
					if (hasWildcardRows && wildcardRowPaths.Contains(wildcardPath)) 
					{
						// For a wildcard row, ejg is rebuilt to start from the wildcard path, and
						// its saved lengths are copied from the indexed stack. ejo becomes the
						// child's path, and B keeps the wildcard so up can go back to the parent.
						B = wildcardPath;
						ejg.X(0);
						ejj = new int[ejh.Length];
						for (i = 0; i <= depth; i++) 
						{
							ejj[i] = ejh[i];
						}
						ejg.Ep(wildcardPath);
						ejo = path;
						ekm = 0;
						ejq = true;
						rowElementName = name;
					}
					else if (rowPaths.Contains(path) || (trackIndexes && rowPaths.Contains(ejd.vB(eje)))) 
					{
						ejq = true;
						rowElementName = name;
						ejo = path;
						// The indexed path is reset to the plain row path, so the row element's
						// own index does not reach column names.
						eje.X(0);
						eje.Ep(path);
						ekm = 0;
					}
				}
				if (hasNestedRows && nestedRowPaths.Contains(path)) 
				{
					ejr = true;
					ejp = path;
					ekm = 0;
				}
				// Capture starts only inside a row, at an element whose plain path or wildcard
				// path is in captureMap; the writer for the chosen format is created once and
				// reset on later uses.
				if (hasCaptureMap && !capturing && ejq && (captureMap.ContainsKey(path) || captureMap.ContainsKey(ejd.vB(ejg)))) 
				{
					capturing = true;
					captureBuilder.X(0);
					ejz.Clear();
					ejz.Add(captureBuilder.Y());
					captureBuilder.Ep("/").Ep(ekp && !Jve.Nj(ejm) ? ejm + ":" : "").Ep(name);
					// The root of the captured element gets its sibling index as well, so the
					// captured paths show which repeat it was. With trackIndexes it was counted
					// above, so only the index is added.
					if (!trackIndexes) 
					{
						AppendSiblingIndex(name);
					}
					else if (ekm >= 1) 
					{
						captureBuilder.Ep("[").Ep(ekm).Ep("]");
					}
					if (captureFormat == FormatXml) 
					{
						if (xmlWriter == null) 
						{
							xmlWriter = new JLo();
						}
						else 
						{
							xmlWriter.K();
						}
						xmlWriter.P(false);
					}
					else if (captureFormat == FormatJson) 
					{
						if (jsonWriter == null) 
						{
							jsonWriter = new JLh();
						}
						else 
						{
							jsonWriter.o();
						}
						jsonWriter.vs(true);
					}
				}
				// Each of the ekl attributes reported by elc is matched with keys of the form
				// path@name, indexed, plain or aggregate.
				for (i = 0; i < ekl; i++) 
				{
					column = null;
					indexedKey = (trackIndexes ? ejd.vB(eje) : path) + "@" + elc.X(i);
					plainKey = path + "@" + elc.X(i);
					aggregateKey = hasAggregateMap ? aggregatePath + "@" + elc.X(i) : "";
					if (hasElementMap && elementMap.ContainsKey(indexedKey)) 
					{
						// Outside a row, a mapped attribute value is kept in H so
						// ApplyPendingValues can copy it into each queued row.
						if (!ejq) 
						{
							column = (string)elementMap.T(indexedKey);
							if (!H.ContainsKey(column)) 
							{
								H.fH(column, new egW<string>());
							}
							H.T(column).Add(elc.c(i));
							column = null;
						}
						else 
						{
							column = indexedKey;
						}
					}
					else if (hasElementMap && ejr && elementMap.ContainsKey(path)) 
					{
						column = plainKey;
					}
					else if (hasAggregateMap && (aggregateMap.ContainsKey(aggregateKey) || (aggregateMap.ContainsKey(plainKey) && !indexedOriginals.ContainsKey(plainKey)))) 
					{
						column = aggregateKey;
						// An empty mapped name falls back to the plain key.
						if (Jve.Nj((string)aggregateMap.T(aggregateKey))) 
						{
							column = plainKey;
						}
						if (ejr) 
						{
							if (eju.ContainsKey(column)) 
							{
								eju.T(column).Ep(this.separator).Ep(elc.c(i));
							}
							else 
							{
								eju.fH(column, new egk(elc.c(i)));
							}
						}
						else if (ejq) 
						{
							if (ejt.ContainsKey(column)) 
							{
								ejt.T(column).Ep(this.separator).Ep(elc.c(i));
							}
							else 
							{
								ejt.fH(column, new egk(elc.c(i)));
							}
						}
						else 
						{
							if (ejs.ContainsKey(column)) 
							{
								ejs.T(column).Ep(this.separator).Ep(elc.c(i));
							}
							else 
							{
								ejs.fH(column, new egk(elc.c(i)));
							}
						}
						column = null;
					}
					else if ((autoColumns || capturing) && ejq) 
					{
						column = BuildColumnName("/") + "@" + elc.X(i);
						if (ekp && !Jve.Nj(ejm)) 
						{
							column = ejm + ":" + column;
						}
					}
					if (column != null) 
					{
						if (capturing) 
						{
							// While capturing, attributes go to the writer only in XML format; in
							// JSON format they are not written.
							if (captureFormat == FormatXml) 
							{
								capturePath = captureBuilder.ToString() + "@";
								if (ekp && !Jve.Nj(elc.n(i))) 
								{
									capturePath = capturePath + elc.n(i) + ":" + elc.X(i);
								}
								else 
								{
									capturePath += elc.X(i);
								}
								this.WriteCaptured(capturePath, elc.c(i));
							}
						}
						else 
						{
							R(column, elc.c(i));
						}
					}
					// A matching [@name=value] filter is remembered so up can find element-map
					// keys written with that filter.
					if (hasAttributeFilters) 
					{
						filter = "[@" + elc.X(i) + "=" + elc.c(i) + "]";
						indexedKey = (trackIndexes ? ejd.vB(eje) : path) + filter;
						plainKey = path + filter;
						if (elementMap.ContainsKey(indexedKey) || elementMap.ContainsKey(plainKey)) 
						{
							attributeFilter = filter;
						}
					}
				}
			}
			catch (Exception ex) 
			{
				ele = ex;
			}
			// Text before the first child is cleared here, so only text after the last child opens
			// reaches up.
			ejc.X(0);
		}

		/// <summary>
		/// Runs as each element closes: it finds the element's column, stores its text, ends a row
		/// or nested row when the row element closes, then pops the path builders.
		/// </summary>
		public void up(string uri, string name, string qualifiedName, bool isNull) 
		{
			string path, indexedPath, order, column, suffix;
			egg keys;
			string key;
			int i;
			enZ row, nested;
			int size, index;
			object current;
			enZ merged;
			int last;
			if (ele != null) 
			{
				return;
			}
			if (trackIndexes || capturing) 
			{
				ekj--;
			}
			if (name.IndexOf(':') > 0) 
			{
				name = egR.F(name, name.IndexOf(':') + 1);
			}
			path = ejd.vB(ejf);
			indexedPath = trackIndexes ? ejd.vB(eje) : path;
			order = "";
			try 
			{
				column = null;
				// Matches are tried in order: indexed element map, path map, aggregate map,
				// element map by plain path inside a nested row, wildcard path, attribute filter,
				// then automatic naming.
				if (hasElementMap && elementMap.ContainsKey(indexedPath)) 
				{
					// Inside a row, ResolveMapped returns the path itself as the column; outside a
					// row it adds the text to H and returns null.
					column = this.ResolveMapped(elementMap, indexedPath);
					if (includeRepeatOrder) 
					{
						order = (string)elementMap.T(indexedPath);
					}
				}
				else if (hasPathMap && pathMap.ContainsKey(path)) 
				{
					column = this.ResolveMapped(pathMap, path);
					if (includeRepeatOrder) 
					{
						order = (string)pathMap.T(path);
					}
				}
				else if (hasAggregateMap && (aggregateMap.ContainsKey(aggregatePath) || (aggregateMap.ContainsKey(path) && !indexedOriginals.ContainsKey(path)))) 
				{
					column = aggregatePath;
					if (Jve.Nj((string)aggregateMap.T(aggregatePath))) 
					{
						column = path;
					}
					if (ejr) 
					{
						if (eju.ContainsKey(column)) 
						{
							// A null element adds the text "[null]" to an aggregate.
							eju.T(column).Ep(this.separator).Ep(r ? "[null]" : ejc.ToString());
						}
						else 
						{
							eju.fH(column, new egk(r ? "[null]" : ejc.ToString()));
						}
					}
					else if (ejq) 
					{
						if (ejt.ContainsKey(column)) 
						{
							ejt.T(column).Ep(this.separator).Ep(r ? "[null]" : ejc.ToString());
						}
						else 
						{
							ejt.fH(column, new egk(r ? "[null]" : ejc.ToString()));
						}
					}
					else 
					{
						if (ejs.ContainsKey(column)) 
						{
							ejs.T(column).Ep(this.separator).Ep(r ? "[null]" : ejc.ToString());
						}
						else 
						{
							ejs.fH(column, new egk(r ? "[null]" : ejc.ToString()));
						}
					}
					column = null;
				}
				else if (hasElementMap && ejr && elementMap.ContainsKey(path)) 
				{
					column = path;
					if (includeRepeatOrder) 
					{
						order = (string)elementMap.T(path);
					}
				}
				else if (hasElementMap && ejq && !Jve.Nj(B) && elementMap.ContainsKey(ejd.vB(ejg))) 
				{
					column = ejd.vB(ejg);
					if (includeRepeatOrder) 
					{
						order = (string)elementMap.T(ejd.vB(ejg));
					}
				}
				else if (hasAttributeFilters && (elementMap.ContainsKey(indexedPath + attributeFilter) || elementMap.ContainsKey(path + attributeFilter))) 
				{
					if (elementMap.ContainsKey(indexedPath + attributeFilter)) 
					{
						column = this.ResolveMapped(elementMap, indexedPath + attributeFilter);
						if (includeRepeatOrder) 
						{
							order = (string)elementMap.T(indexedPath + attributeFilter);
						}
					}
					else 
					{
						column = this.ResolveMapped(elementMap, path + attributeFilter);
						if (includeRepeatOrder) 
						{
							order = (string)elementMap.T(path + attributeFilter);
						}
					}
				}
				else if (autoColumns && ejq && !(leafOnly && parentPaths.ContainsKey(indexedPath))) 
				{
					// When the element has text and a sibling index, the trailing "_" plus ekm is
					// cut off, so repeated leaves share one column and SetValue collects them into
					// a list.
					column = BuildColumnName("/");
					if (ejc.Y() > 0) 
					{
						suffix = "_" + Jve.Nd(ekm);
						if (ekm > 0 && column.EndsWith(suffix)) 
						{
							column = egR.e(column, 0, column.Length - suffix.Length);
						}
					}
					if (ekp && !Jve.Nj(ejm)) 
					{
						column = ejm + ":" + column;
					}
					if (includeRepeatOrder) 
					{
						order = column;
					}
				}
				// While capturing, the value goes to the capture writer instead of the row.
				if (capturing) 
				{
					this.WriteCaptured(captureBuilder.ToString(), r ? null : ejc.ToString());
				}
				else if (column != null) 
				{
					R(column, r ? null : ejc.ToString());
					if (includeRepeatOrder) 
					{
						R("xml:repeatElementOrder", order);
					}
				}
				// The row element is closing: in-row aggregates are written into Y and the row
				// ends.
				if (ejq && path.Equals(ejo)) 
				{
					for (keys = ejt.P(); keys.Zt(); ) 
					{
						key = (string)keys.Zs();
						R(key, ejt.T(key).ToString());
					}
					ejt.Clear();
					ejq = false;
					// When nested rows were collected, each one becomes an output row: a copy of
					// the parent values with the nested values laid over them.
					if (O.Y() > 0) 
					{
						// Y is extended to the current column count, the same way SetValue grows a
						// row with Ep.
						Y.Ep(c.S());
						if (includeRepeatName) 
						{
							R(repeatNameColumn, rowElementName);
						}
						for (i = 0; i < O.Y(); i++) 
						{
							row = new enZ();
							nested = (enZ)O.EI(i);
							row.El(Y);
							size = nested.Y();
							if (size > Y.Y()) 
							{
								row.Ep(size);
							}
							for (index = 0; index < size; index++) 
							{
								// Empty parent slots take the nested value; filled slots become
								// lists holding the parent's values followed by the nested ones.
								if (row.EI(index) == null) 
								{
									row.va(nested.EI(index), index);
								}
								else if (nested.EI(index) != null) 
								{
									current = row.EI(index);
									if (current is enZ) 
									{
										// The parent list is copied first, so the next nested row
										// does not see this row's values.
										merged = new enZ();
										merged.El((enZ)current);
										row.va(merged, index);
										current = merged;
										if (nested.EI(index) is enZ) 
										{
											((enZ)current).El((enZ)nested.EI(index));
										}
										else 
										{
											((enZ)current).Add((string)nested.EI(index));
										}
									}
									else 
									{
										merged = new enZ();
										merged.Add((string)current);
										if (nested.EI(index) is enZ) 
										{
											merged.El((enZ)nested.EI(index));
										}
										else 
										{
											merged.Add((string)nested.EI(index));
										}
										row.va(merged, index);
									}
								}
							}
							eja.Add(row);
						}
						O = new enZ();
					}
					else if ((emitParentRows || !hasNestedRows) && !(!Jve.Nj(B) && (ejo + "/*").Equals(B))) 
					{
						Y.Ep(c.S());
						if (includeRepeatName) 
						{
							R(repeatNameColumn, rowElementName);
						}
						eja.Add(Y);
					}
					// A queue larger than pageSize is flushed while the newest row is held back.
					if (pageSize > 0 && eja.Y() > pageSize) 
					{
						this.FlushRows(true);
					}
					Y = new enZ();
					elf.Clear();
					E = false;
					// For wildcard rows, ejo goes back to the parent path taken from B, so the
					// next child matches again.
					if (!Jve.Nj(B)) 
					{
						ejo = egR.e(B, 0, B.Length - 2);
					}
				}
				else if (ejr && path.Equals(ejp)) 
				{
					for (keys = eju.P(); keys.Zt(); ) 
					{
						key = (string)keys.Zs();
						R(key, eju.T(key).ToString());
					}
					eju.Clear();
					ejr = false;
					ejp = "";
					O.Add(ejb);
					ejb = new enZ();
					elf.Clear();
					E = false;
				}
			}
			catch (Exception ex) 
			{
				ele = ex;
			}
			// The last segment of the plain path must equal the closing name; a mismatch is stored
			// in ele and reported by the next j, vu or A call.
			if (!ejd.tx(ejf, eji[depth] + 1).Equals(name)) 
			{
				ele = new Jsn("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + ejd.tx(ejf, eji[depth] + 1));
			}
			ejf.X(eji[depth]);
			if (trackIndexes) 
			{
				eje.X(ejh[depth]);
			}
			if (hasWildcardRows) 
			{
				ejg.X(ejj[depth]);
			}
			depth--;
			if (capturing) 
			{
				// The capture path is popped to the length saved when this element opened.
				last = ejz.o() - 1;
				if (last >= 0) 
				{
					captureBuilder.X(ejz.Y(last));
					ejz.o(last);
				}
			}
			if (hasAggregateMap) 
			{
				aggregatePath = ejd.vB(trackIndexes ? eje : ejf);
			}
			// The prefix, attribute filter, null flag and text apply to one element only.
			ejm = "";
			attributeFilter = "";
			r = false;
			ejc.X(0);
		}

		public void tr(string name, string text) 
		{
			if (ele != null) 
			{
				return;
			}
			// Appends text like ky, but does not catch errors.
			ejc.Ep(text);
		}

		/// <summary>
		/// These callbacks are ignored.
		/// </summary>
		public void kf(string text) 
		{
		}

		public void tk(int type, string text) 
		{
		}

		public void tv(string name, string[] values) 
		{
		}

		public void kk(string text) 
		{
		}

		public void kv(string text) 
		{
		}

		public void kr(string text) 
		{
		}

		public void tO(string target, string data) 
		{
		}

		public void kN(string text) 
		{
		}

		/// <summary>
		/// Returns H: values matched by the element map outside any row, keyed by their mapped
		/// name.
		/// </summary>
		public gMZ<string, egW<string>> n() 
		{
			gMZ<string, egW<string>> result = H;
			return result;
		}

		private string ResolveMapped(egt map, string path) 
		{
			string column, result;
			if (ejq) 
			{
				result = path;
			}
			else 
			{
				column = (string)map.T(path);
				if (!H.ContainsKey(column)) 
				{
					H.fH(column, new egW<string>());
				}
				H.T(column).Add(r ? null : ejc.ToString());
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Writes to the nested row while one is open, otherwise to the current row.
		/// </summary>
		protected internal virtual void R(string column, string value) 
		{
			if (ejr) 
			{
				SetValue(ejb, column, value);
			}
			else 
			{
				SetValue(Y, column, value);
			}
		}

		/// <summary>
		/// Stores a value in the row slot for its column. A new column gets the next slot, and a
		/// repeated column becomes a list.
		/// </summary>
		private void SetValue(enZ row, string column, string value) 
		{
			object existing = c.T(column);
			int index;
			if (existing == null) 
			{
				index = c.S();
				c.K(column, index);
			}
			else 
			{
				index = (int)existing;
			}
			if (index >= row.Y()) 
			{
				row.Ep(index + 1);
			}
			object current = row.EI(index);
			int pending;
			enZ list;
			// A null first value is remembered in elf, so a later value in that slot becomes
			// [null, value] and keeps the null's place.
			if (current == null) 
			{
				pending = E ? elf.IndexOf(index) : -1;
				if (pending >= 0) 
				{
					list = new enZ();
					list.Add(null);
					list.Add(value);
					row.va(list, index);
					elf.o(pending);
					if (elf.o() == 0) 
					{
						E = false;
					}
				}
				else 
				{
					row.va(value, index);
					if (value == null) 
					{
						elf.Add(index);
						E = true;
					}
				}
			}
			else if (current is enZ) 
			{
				((enZ)current).Add(value);
			}
			else if (!ignoreRepeats) 
			{
				list = new enZ();
				list.Add((string)current);
				list.Add(value);
				row.va(list, index);
			}
		}

		private void WriteCaptured(string path, string value) 
		{
			int bracket = path.IndexOf('[', 1);
			int slash = path.IndexOf('/', 1);
			int at = path.IndexOf('@', 1);
			string plainPath, wildcardPath;
			if (bracket > 0 && (slash < 0 || bracket < slash)) 
			{
				if (at > 0 && slash < 0) 
				{
					path = egR.e(path, 0, bracket) + egR.F(path, at);
				}
				else 
				{
					path = egR.e(path, 0, bracket) + (slash > 0 ? egR.F(path, slash) : "");
				}
			}
			if (captureFormat == FormatXml) 
			{
				xmlWriter.b(path, value);
			}
			else if (captureFormat == FormatJson) 
			{
				jsonWriter.sr(path, value, JLe<JLi>.l);
			}
			plainPath = ejd.vB(ejf);
			wildcardPath = ejd.vB(ejg);
			// When the capture root closes, and this is not an attribute write, the writer's text
			// becomes the mapped column's value, the writer is reset and capturing ends.
			if (ejq && (captureMap.ContainsKey(plainPath) || captureMap.ContainsKey(wildcardPath)) && at < 0) 
			{
				if (captureFormat == FormatXml) 
				{
					if (captureMap.ContainsKey(plainPath)) 
					{
						R((string)captureMap.T(plainPath), xmlWriter.ToString());
					}
					else 
					{
						R((string)captureMap.T(wildcardPath), xmlWriter.ToString());
					}
					xmlWriter.K();
				}
				else if (captureFormat == FormatJson) 
				{
					if (captureMap.ContainsKey(plainPath)) 
					{
						R((string)captureMap.T(plainPath), jsonWriter.ToString());
					}
					else 
					{
						R((string)captureMap.T(wildcardPath), jsonWriter.ToString());
					}
					jsonWriter.o();
				}
				capturing = false;
			}
		}

		private void GrowStacks() 
		{
			// Doubles all three stacks together and copies the entries up to depth.
			int size = ejh.Length * 2;
			int[] indexedStarts = new int[size];
			int[] plainStarts = new int[size];
			int[] wildcardStarts = new int[size];
			int i = 0;
			while (i <= depth) 
			{
				indexedStarts[i] = ejh[i];
				plainStarts[i] = eji[i];
				wildcardStarts[i] = ejj[i];
				i++;
			}
			ejh = indexedStarts;
			eji = plainStarts;
			ejj = wildcardStarts;
		}

		public void kM(char[] data)
		{
			// Both overloads pass the characters to j.
			j(data, 0, data.Length);
		}

		public void sv(char[] data, int offset, int length)
		{
			j(data, offset, length);
		}

		public void Na()
		{
		}

		public void NE()
		{
			// Finishes parsing through A.
			A();
		}
	}
}
