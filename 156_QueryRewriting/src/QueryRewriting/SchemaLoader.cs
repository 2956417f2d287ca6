/*
 * Builds EDI schema definitions from files or streams in several formats and keeps them in
 * segments, with the parallel list segmentKeys holding one uppercased lookup key per schema at the
 * same index. LoadSchema picks a builder either from the format code or, for code 0, by probing
 * the file, and then records a normalized file name in fileKeys. FindMatchingSegment later turns
 * an envelope's version and an identifier into a key and searches segmentKeys, falling back to a
 * CONTRL search or a file-name match. The loop name, delimiter name, base version, release code
 * and standard version are read while loading, so they must be set before the loads that need
 * them.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Globalization;


namespace QueryRewriting
{
	/// <summary>
	/// <code>SchemaLoader</code> loads the segments of EDI schemas in the supported formats.
	/// </summary>
	internal sealed class SchemaLoader : Asn1Base
	{
		/// <summary>
		/// The first byte of a binary schema must equal SchemaSignature and the second selects the
		/// version; IsBinarySchema accepts only BinarySchemaVersion and turns
		/// LegacyBinarySchemaVersion into an error.
		/// </summary>
		private const int SchemaSignature = 7;
		private const int BinarySchemaVersion = 2;
		private const int LegacyBinarySchemaVersion = 1;

		/// <summary>
		/// Codes stored by ReadSimpleElement for the XML type values A, AN and N.
		/// </summary>
		private const int DataTypeAlpha = 2;
		private const int DataTypeAlphaNumeric = 3;
		private const int DataTypeNumeric = 4;

		// Instance variables
		/// <exclude />
		private ObjectList2 segmentKeys = new ObjectList2();

		/// <exclude />
		private ObjectList2 fileKeys = new ObjectList2();

		/// <exclude />
		private ObjectList2 segments = new ObjectList2();

		/// <exclude />
		private string loopName = "";
		
		/// <exclude />
		private string delimiterName = "";

		/// <exclude />
		private string baseVersion = "";

		/// <exclude />
		private string releaseCode = "";

		/// <exclude />
		private string context = "";
	
		/// <summary>
		/// Initializes a new instance of <code>SchemaLoader</code>.
		/// </summary>
		public SchemaLoader()
		{
			// Default loop name handed to the delimited builders unless SetLoopName replaces it.
			loopName = "Loop";
		}

		/// <exclude />
		public void SetLoopName(string v)
		{
			loopName = v;
		}

		/// <exclude />
		public void SetDelimiterName(string v)
		{
			delimiterName = v;
		}

		/// <exclude />
		public void SetBaseVersion(string v)
		{
			baseVersion = v;
		}

		/// <exclude />
		public void SetReleaseCode(string v)
		{
			releaseCode = v;
		}

		/// <exclude />
		public void SetStandardVersion(string v)
		{
			// Kept in context and passed to the descriptor builder for format 6 loads.
			context = v;
		}

		/// <exclude />
		public ObjectList2 GetSegments()
		{
			return this.segments;
		}

		/// <exclude />
		public void LoadSchema(string s, int t)
		{
			// Format 0 probes the file: the binary header is checked first, then the value from
			// EdiStringHelper.U is tested for .xsd, .py, .config, .json and .xml in that order,
			// and anything else goes to the Bots builder. Codes 1 to 7 pick a builder directly,
			// and any other code raises error 1044.
			try
			{
				if (t == 0)
				{
					if (IsBinarySchema(s))
					{
						AddAutoSegment(s);
					}
					else if (IsXsdFile(s))
					{
						AddDelimitedSegment(s);
					}
					else
					{
						if (IsPythonFile(s))
						{
							AddScriptSegment(s);
						}
						else
						{
							if (IsConfigFile(s))
							{
								AddConfigSegment(s);
							}
							else
							{
								if (IsJsonFile(s))
								{
									LoadSchemaWithKey(s, null, context);
								}
								else
								{
									if (IsXmlFile(s))
									{
										LoadXmlSchema(s, null);
									}
									else
									{
										AddBotsSegmentsFromFile(s);
									}
								}
							}
						}
					}
				}
				else
				{
					if (t == 1)
					{
						AddAutoSegment(s);
					}
					else if (t == 2)
					{
						AddDelimitedSegment(s);
					}
					else if (t == 3)
					{
						AddBotsSegmentsFromFile(s);
					}
					else if (t == 4)
					{
						AddScriptSegment(s);
					}
					else if (t == 5)
					{
						AddConfigSegment(s);
					}
					else if (t == 6)
					{
						LoadSchemaWithKey(s, null, context);
					}
					else if (t == 7)
					{
						LoadXmlSchema(s, null);
					}
					else
					{
						throw new PgpException(1044, "Invalid schema format.");
					}
				}

				// Reached only when the chosen loader returned normally, so exactly one file name
				// is recorded per call, however many schemas the file produced.
				RegisterFileName(s);
			}
			catch (IOException e)
			{
				// Only IOException is wrapped; other exceptions, including the PgpException for a
				// bad format, pass through unchanged.
				throw new PgpException(e);
			}
		}

		/// <exclude />
		public EdiSegment FindMatchingSegment(EdiEnvelopeBase element, string s)
		{
			// A version longer than five characters yields two candidate keys: the full version
			// joined to s in schema2, and in schema the version after StringHelper2.Cg with 0 and
			// 5.
			string schema = element.GetVersion();
			string schema2 = null;
			int loops = segmentKeys.Count;
			int i = 0;
			EdiSegment f = null;
			
			if (schema.Length > 5)
			{
				schema2 = (schema + '-' + s).ToUpper(CultureInfo.InvariantCulture);
				schema = StringHelper2.Cg(schema, 0, 5);
			}
		
			// For an EdiEnvelopeNode, or an element whose child envelope is one, a version longer
			// than two characters that starts with '0' and whose second character is not '0' gets
			// another leading '0'; for example, version "0401" with s "abc" gives the key
			// "00401-ABC".
			if (((element is EdiEnvelopeNode) || 
				((element.GetChildEnvelope() != null) && (element.GetChildEnvelope() is EdiEnvelopeNode))) && 
				(schema != null && (schema.Length > 2) &&
				(schema[0] == '0') && (schema[1] != '0')))
			{
				schema = "0" + schema;
				if (schema.Length > 5)
				{
					schema = StringHelper2.Cg(schema, 0, 5);
				}
			}

			schema = schema + '-' + s;
			schema = schema.ToUpper(CultureInfo.InvariantCulture);

			// Keys are compared by exact equality and the first matching index wins, so for a
			// repeated key the schema loaded earliest is returned.
			for (i = 0; i < loops; i++)
			{
				if (((schema2 != null) && schema2.Equals(segmentKeys[i])) || schema.Equals(segmentKeys[i]))
				{
					f = (EdiSegment)segments[i];
					return f;
				}
			}

			// The fallbacks depend on the minimum element count of the child envelope when there
			// is one, otherwise on that of the element itself.
			int type = element.GetMinElementCount();
			EdiEnvelopeBase parentElement = element.GetChildEnvelope();
			if (parentElement != null)
			{
				type = parentElement.GetMinElementCount();
			}

			// With count 1 and s accepted by EdiStringHelper.S against "CONTRL", the first key
			// ending in CONTRL is used, whatever the version.
			if ((type == 1
				&& EdiStringHelper.S(s, "CONTRL")))
			{
				loops = segmentKeys.Count;

				for (i = 0; i < loops; i++)
				{
					schema = (string) segmentKeys[i];
					if (schema.EndsWith("CONTRL", StringComparison.Ordinal))
					{
						f = (EdiSegment)segments[i];
						return f;
					}
				}		
			}

			// With count 4, the first file key that contains the built key as a substring selects
			// the schema at the same index in segments.
			if (type == 4)
			{
				loops = fileKeys.Count;

				for (i = 0; i < loops; i++)
				{
					string str = (string) fileKeys[i];
					if (str.IndexOf(schema, StringComparison.Ordinal) >= 0)
					{
						f = (EdiSegment)segments[i];
						return f;
					}
				}		
			}
		
			// Null when none of the three searches finds a schema.
			return null;
		}

		/// <exclude />
		public void AddAutoSegment(string s)
		{
			// Each Add method builds a schema, appends it to segments and registers its key, which
			// keeps the two lists aligned by index.
			AutomaticSchemaBuilder c = new AutomaticSchemaBuilder();
			EdiSegment owner = c.G(s);
			segments.Add(owner);
			RegisterSegmentKey(owner);
		}

		/// <exclude />
		public void AddDelimitedSegment(string s)
		{
			// The builder receives the loop and delimiter names before reading, so their setters
			// must be called before this.
			DelimitedSchemaBuilder c = new DelimitedSchemaBuilder();
			c.U(loopName);
			c.N(delimiterName);
			EdiSegment owner = c.m(s);
			segments.Add(owner);
			RegisterSegmentKey(owner);
		}

		/// <exclude />
		public void AddScriptSegment(string s)
		{
			ScriptSchemaBuilder c = new ScriptSchemaBuilder();
			EdiSegment owner = c.D(s);
			segments.Add(owner);
			RegisterSegmentKey(owner);
		}

		/// <exclude />
		public void AddConfigSegment(string s)
		{
			ConfigSchemaBuilder c = new ConfigSchemaBuilder();
			EdiSegment owner = c.U(s);
			segments.Add(owner);
			RegisterSegmentKey(owner);
		}

		/// <exclude />
		public void AddBotsSegmentsFromFile(string s)
		{
			BotsSchemaBuilder c = new BotsSchemaBuilder();
			// A single Bots file can yield several schemas; each is appended and registered in
			// order.
			EdiSegment[] loops = c.dsh(s);
			for (int i = 0; i < loops.Length; i++)
			{
				segments.Add(loops[i]);
				RegisterSegmentKey(loops[i]);
			}
		}

		/// <exclude />
		public void LoadXmlSchema(string s, CmsContent stream)
		{
			// Reads from the stream when one is given, otherwise from the path s.
			DavXmlReader d = new DavXmlReader(null, new object());
			d.qm(true);
			if (stream != null)
			{
				d.TR(stream);
			}
			else
			{
				d.Tb(s);
			}

			Hashtable elementNames = new Hashtable();
			bool edifactSchema = false;
			
			XmlElement olms = null;
			XmlElement os = null;
			XmlElement oe = null;
			XmlElement oc = null;

			XmlElement rootElem = d.nD();
			// The root must hold either Messages or TransactionSets, together with Segments,
			// Elements and Codes; otherwise error 202 is raised. edifactSchema is true only for
			// the TransactionSets layout, and then the names from rootElem.G() and olm.G() are
			// passed through StringHelper2.Gb with 1.
			if (rootElem.LS("Messages") != null &&
				rootElem.LS("Segments") != null &&
				rootElem.LS("Elements") != null &&
				rootElem.LS("Codes") != null)
			{
				edifactSchema = false;
			
				olms = rootElem.LS("Messages");
				os = rootElem.LS("Segments");
				oe = rootElem.LS("Elements");
				oc = rootElem.LS("Codes");

			}
			else if (rootElem.LS("TransactionSets") != null &&
					rootElem.LS("Segments") != null &&
					rootElem.LS("Elements") != null &&
					rootElem.LS("Codes") != null)
			{
				edifactSchema = true;

				olms = rootElem.LS("TransactionSets");
				os = rootElem.LS("Segments");
				oe = rootElem.LS("Elements");
				oc = rootElem.LS("Codes");
			}
			else
			{
				throw new PgpException(202, "Invalid EDI XML schema file.");
			}
			
			XmlElement olm = olms.l();

			// Each child of the message list becomes one EdiSegment; each child of that node is
			// read as a segment when its S() is 0 and as a nested group otherwise.
			while (olm != null)
			{
				EdiSegment loop = new EdiSegment();
				loop.R("XML");
				loop.t(edifactSchema ? StringHelper2.Gb(rootElem.G(), 1) : rootElem.G());
				loop.W(edifactSchema ? StringHelper2.Gb(olm.G(), 1) : olm.G());
				loop.SetDescription(olm.Y("desc"));

				XmlElement oms = olm.l();
				while (oms != null)
				{
					if (oms.S() == 0)
					{
						loop.AddChild(ReadSegment(oms, os, oe, oc, elementNames));
					}
					else
					{
						loop.AddChild(ReadGroup(oms, os, oe, oc, elementNames));
					}
					oms = oms.J();
				}

				// Once all children are added, they are numbered 0, 1, 2 and so on in document
				// order.
				for (int i = 0; i < loop.GetChildCount(); i++)
				{
					loop.GetChild(i).SetSequence(i);
				}

				// Registering right after the add keeps the key and the schema at the same index.
				segments.Add(loop);
				RegisterSegmentKey(loop);

				olm = olm.J();

			}
		}

		/// <summary>
		/// A req of "0" gives minimum 0 and any other value gives 1; an empty maxcount gives
		/// maximum 1, otherwise it goes through Int32.Parse, which throws on non-numeric text.
		/// Nested groups are read recursively.
		/// </summary>
		private DefinitionItem ReadGroup(XmlElement elem, XmlElement os, XmlElement oe, XmlElement oc,
			Hashtable elementNames)
		{
			string req = elem.Y("req");
			string maxcount = elem.Y("maxcount");

			DefinitionItem comp = new DefinitionItem();
			comp.SetName(elem.G());
			comp.SetMinOccurs(req.Equals("0") ? 0:1);
			comp.SetMaxOccurs(maxcount.Length > 0 ? Int32.Parse(maxcount):1);

			XmlElement selem = elem.l();
			while (selem != null)
			{
				if (selem.S() == 0)
				{
					comp.AddChild(ReadSegment(selem, os, oe, oc, elementNames));
				}
				else
				{
					comp.AddChild(ReadGroup(selem, os, oe, oc, elementNames));
				}

				selem = selem.J();
			}

			// Same numbering as for messages, restarting at 0 inside each group.
			for (int i = 0; i < comp.GetChildCount(); i++)
			{
				comp.GetChild(i).SetSequence(i);
			}

			return comp;

		}

		private SegmentDefinition ReadSegment(XmlElement elem, XmlElement os, XmlElement oe, XmlElement oc,
			Hashtable elementNames)
		{
			string req = elem.Y("req");
			string maxcount = elem.Y("maxcount");
			string desc = elem.Y("desc");
			
			SegmentDefinition seg = new SegmentDefinition();
			seg.S(elem.G());
			seg.SetMinOccurs(req.Equals("0") ? 0:1);
			seg.SetMaxOccurs(maxcount.Length > 0 ? Int32.Parse(maxcount):1);
			// elementNames is one table shared by the whole LoadXmlSchema call and is handed to
			// EdiStringHelper.I with each segment's G() value.
			seg.SetName(EdiStringHelper.I(elementNames, elem.G(), false));
			seg.SetDescription(desc);

			// find the segment spec in segment list
			XmlElement ss = os.LS(elem.G());
			// A segment that a message references but that is missing from Segments stops the load
			// with error 202.
			if (ss == null)
			{
				throw new PgpException(202, "Failed to find the element '" + elem.G() + "' in <Segments>.");
			}
			
			// now create and insert elements 
			XmlElement sselm = ss.l();
			int id = 1;
			while (sselm != null)
			{
				// Element IDs append a two-digit position to ss.G(): for "ABC" the first child
				// gives "ABC01", the ninth "ABC09" and the twelfth "ABC12"; from 100 on the number
				// is not padded.
				string elemID = ss.G()+ (id<10 ? "0"+ id:Convert.ToString(id));
				seg.Y(ReadElement(elemID, sselm, oe, oc));
				sselm = sselm.J();
				id ++;
			}

			return seg;
		}

		private ElementDefinition ReadElement(string elemID, XmlElement selm, XmlElement oe, XmlElement oc)
		{
			// The ref attribute names the definition in Elements; an S() of 0 there means a simple
			// element, and anything else means a composite.
			string seqname = selm.Y("ref");
			XmlElement osde = oe.LS(seqname);

			if (osde == null)
			{
				throw new PgpException(202, "Failed to find the element '" + seqname + "' in <Elements>.");
			}

			ElementDefinition se;
			if (osde.S() == 0)
			{
				se = ReadSimpleElement(elemID, selm, osde, oc);
			}
			else
			{
				se = ReadComposite(elemID, selm, osde, oe, oc);
			}

			return se;
		}


		private SimpleElementDefinition ReadSimpleElement(string elemID,
			XmlElement select, XmlElement osdes, XmlElement oc)
		{
			SimpleElementDefinition se = new SimpleElementDefinition();

			string req = select.Y("req");
			string type = osdes.Y("type");
			string minlen = osdes.Y("minlen");
			string maxlen = osdes.Y("maxlen");
			string codes = osdes.Y("codes");
			string desc = osdes.Y("desc");
			string seqname = StringHelper2.Gb(osdes.G(), 1);

			// Only types A, AN and N are accepted; any other type raises error 202.
			if (type.Equals("A"))
			{
				se.SetDataTypeCode(DataTypeAlpha);
			}
			else if (type.Equals("AN"))
			{
				se.SetDataTypeCode(DataTypeAlphaNumeric);
			}
			else if (type.Equals("N"))
			{
				se.SetDataTypeCode(DataTypeNumeric);
			}
			else
			{
				throw new PgpException(202, "Unsupported data type '" + type + "'");
			}

			bool optional = StringHelper2.GM(req, "0");
			// When StringHelper2.Ha holds for minlen, the minimum defaults to 1; when it holds for
			// maxlen, the maximum falls back to the minimum just computed.
			int mylen1 = StringHelper2.Ha(minlen) ?
				1 : EdiStringHelper.V(minlen);
			int mylen2 = StringHelper2.Ha(maxlen) ?
				mylen1 : EdiStringHelper.V(maxlen);

			se.SetMinLength(mylen1);
			se.SetMaxLength(mylen2);

			se.N(optional ? 0:1);
			se.k(1);
			se.W(elemID);
			se.p(desc);
			se.c(seqname);

			// get the enumerated code list if any
			if (!StringHelper2.Ha(codes))
			{
				// A codes attribute for which Ha does not hold names an entry in Codes, and each
				// child of that entry adds a value with its description.
				XmlElement scode = oc.LS(codes);
				XmlElement scs = scode.l();
				while (scs != null)
				{
					se.AddValueWithDescription(scs.Y("value"), scs.Y("desc"));
					scs = scs.J();
				}
			}

			return se;
		}

		/// <summary>
		/// ReadElement passes the Elements list as os, so component refs are resolved there; each
		/// component gets parentID plus a two-digit position, so the second component of "ABC01"
		/// becomes "ABC0102".
		/// </summary>
		private CompositeDefinition ReadComposite(string parentID,
			XmlElement select, XmlElement cdes, XmlElement os, XmlElement oc)
		{
			CompositeDefinition komp = new CompositeDefinition();

			// go through component element list
			XmlElement cdeses = cdes.l();
			int id  = 1;

			while (cdeses != null)
			{
				string seqname = cdeses.Y("ref");
				// find it in simple element list
				XmlElement ccs = os.LS(seqname);
				string elemID = parentID + (id<10 ? "0"+ id:Convert.ToString(id));
				
				// Every component is read as a simple element, so composites cannot nest.
				komp.D(ReadSimpleElement(elemID, cdeses, ccs, oc));
				cdeses = cdeses.J();
				id ++;
			}
			
			string req = select.Y("req");
			string desc = cdes.Y("desc");
			string seqname1 = StringHelper2.Gb(cdes.G(), 1);
		
			bool optional = StringHelper2.GM(req, "0");
			komp.N(optional ? 0:1);
			komp.k(1);
			// The composite keeps the parent ID itself, without a position suffix.
			komp.W(parentID);
			komp.p(desc);

			komp.c(seqname1);
			return komp;
		}

		/// <exclude />
		public void LoadSchemaWithKey(string s, CmsContent stream, string context)
		{
			// Exactly one of s and stream is used: LoadSchema passes a path with a null stream,
			// and LoadFromStream passes a null path with a stream.
			SchemaDescriptorBuilder b = new SchemaDescriptorBuilder();
			EdiSegment owner = b.l(s, stream, context);
			this.segments.Add(owner);
			RegisterSegmentKey(owner);
		}

		/// <exclude />
		public void LoadFromStream(CmsContent stream, int t)
		{
			// Only codes 1, 2, 3, 6 and 7 can read from a stream; 0, 4, 5 and unknown codes raise
			// error 1044. No file name is recorded here, so fileKeys gains nothing.
			if (t == 0)
			{
				throw new PgpException(1044, "Schema format (automatic) cannot be used with input stream.");
			}
			else if (t == 1)
			{
				AddAutoFromStream(stream);
			}
			else if (t == 2)
			{
				AddDelimitedFromStream(stream);
			}
			else if (t == 3)
			{
				AddBotsSegmentsFromStream(stream);
			}
			else if (t == 4)
			{
				throw new PgpException(1044, "Schema format (BOTS) cannot be used with input stream.");
			}
			
			else if (t == 6)
			{
				LoadSchemaWithKey(null, stream, context);
			}
			else if (t == 7)
			{
				LoadXmlSchema(null, stream);
			}
			else if (t == 5)
			{
				throw new PgpException(1044, "Schema format (Altova) cannot be used with input stream.");
			}
			else
			{
				throw new PgpException(1044, "Invalid schema format.");
			}
		}

		/// <exclude />
		public void AddAutoFromStream(CmsContent stream)
		{
			AutomaticSchemaBuilder c = new AutomaticSchemaBuilder();
			EdiSegment loop = c.c(stream);
			RegisterSegmentKey(loop);
			segments.Add(loop);
		}

		/// <exclude />
		public void AddDelimitedFromStream(CmsContent stream)
		{
			DelimitedSchemaBuilder pythonParser = new DelimitedSchemaBuilder();
			pythonParser.U(loopName);
			pythonParser.N(delimiterName);
			EdiSegment loop = pythonParser.I(stream);
			RegisterSegmentKey(loop);
			segments.Add(loop);
		}

		/// <exclude />
		public void AddBotsSegmentsFromStream(CmsContent stream)
		{
			BotsSchemaBuilder c = new BotsSchemaBuilder();
			EdiSegment[] loops = c.dsf(stream);
			for (int i = 0; i < loops.Length; i++)
			{
				RegisterSegmentKey(loops[i]);
				segments.Add(loops[i]);
			}
		}

		/// <exclude />
		public void RegisterFileName(string s)
		{
			// Backslashes become slashes so that both separators are handled. The text from just
			// after the last slash (index 0 when there is none) then goes through
			// StringHelper2.Gb, underscores become hyphens and the result is uppercased, ready for
			// the substring match in FindMatchingSegment.
			string ss = s.Replace("\\", "/");
			ss = StringHelper2.Gb(ss, ss.LastIndexOf('/') + 1).Replace("_", "-");
			ss = ss.ToUpper(CultureInfo.InvariantCulture);
			fileKeys.Add(ss);
		}

		/// <exclude />
		public void CopyFrom(SchemaLoader loop)
		{
			// The settings and both lists are replaced with those of the source; the same segment
			// objects are added rather than copies, and fileKeys keeps its own entries.
			base.dnh(loop);
			
			loopName = loop.loopName;
			delimiterName = loop.delimiterName;
			baseVersion = loop.baseVersion;
			releaseCode = loop.releaseCode;
			context = loop.context;

			segmentKeys.Clear();
			int count = loop.segmentKeys.Count;
			for (int i = 0; i < count; i++)
			{
				segmentKeys.Add(loop.segmentKeys[i]);
			}

			segments.Clear();
			for (int i = 0; i < loop.segments.Count; i++)
			{
				segments.Add(loop.segments[i]);
			}
		}

		private void RegisterSegmentKey(EdiSegment loop)
		{
			// A schema whose key is empty or "-" gets one built from baseVersion and releaseCode,
			// but only when both are non-empty; a base version longer than five characters first
			// goes through StringHelper2.Cg with 0 and 5. Every key is uppercased with the
			// invariant culture to match the keys built in FindMatchingSegment.
			string symbol = loop.V();

			if ((symbol.Length <= 0 || symbol.Equals("-"))
				&& baseVersion.Length > 0 && releaseCode.Length > 0)
			{
				symbol = baseVersion;
				
				if (symbol.Length > 5)
				{
					symbol = StringHelper2.Cg(symbol, 0, 5);
				}
				symbol = symbol + '-' + releaseCode;
			}

			symbol = symbol.ToUpper(CultureInfo.InvariantCulture);		
			segmentKeys.Add(symbol);
		}

		private bool IsXsdFile(string s)
		{
			// These extension tests use ordinal, case-sensitive comparison on the value returned
			// by EdiStringHelper.U.
			bool bRet = EdiStringHelper.U(s).EndsWith(".xsd", StringComparison.Ordinal);
			return bRet;
		}

		private bool IsPythonFile(string s)
		{
			bool bRet = EdiStringHelper.U(s).EndsWith(".py", StringComparison.Ordinal);
			return bRet;
		}

		private bool IsConfigFile(string s)
		{
			bool bRet = EdiStringHelper.U(s).EndsWith(".config", StringComparison.Ordinal);
			return bRet;
		}

		private bool IsJsonFile(string s)
		{
			bool bRet = EdiStringHelper.U(s).EndsWith(".json", StringComparison.Ordinal);
			return bRet;
		}

		private bool IsXmlFile(string s)
		{
			bool bRet = EdiStringHelper.U(s).EndsWith(".xml", StringComparison.Ordinal);
			return bRet;
		}

		private bool IsBinarySchema(string s)
		{
			CmsContent fs = null;
			byte[] b = null;

			try
			{
				// Two bytes are read into a zeroed buffer; any byte left unfilled stays 0, cannot
				// equal SchemaSignature, and so gives false.
				fs = new FileReader(s);
				b = new byte[2];
				fs.uy(b, 0, b.Length);

				if (b[0] == SchemaSignature && b[1] == BinarySchemaVersion)
				{
					return true;
				}
				else if (b[0] == SchemaSignature && b[1] == LegacyBinarySchemaVersion)
				{
					// An old binary format is an error and does not fall through to the other
					// loaders.
					throw new PgpException(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
				}

				return false;
			}
			finally
			{
				if (fs != null)
				{
					// The reader is closed on every path, including the throw for the legacy
					// version.
					fs.djr();
				}

			}
		}

	}
}
