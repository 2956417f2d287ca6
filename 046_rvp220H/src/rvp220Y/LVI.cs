/*
 * Locates and reads the schema.ini that describes one text table, then exposes its layout. The
 * constructor settles the table's file name and the schema path. r(SaX, VFP) checks that the
 * schema exists, copying a remote one into a temp file. r() then parses it, reading the global
 * "schema.ini" section first and letting the table's own section override it. Both r overloads
 * share one cache entry keyed "SCHEMA:" plus the schema path, so r(SaX, VFP) has to run before
 * r(); column entries of the section become property sets through the static p, and the getters
 * return the resulting settings.
 */
using rvp220Y;
namespace rvp220Y
{
	internal class LVI
	{
		/// <summary>
		/// Holds Gm entries keyed by "SCHEMA:" plus schemaPath, so an existence check and a parsed
		/// schema are reused by any LVI sharing this cache and path.
		/// </summary>
		private readonly IUd cache;

		private string fileName;

		private Ftw schema;

		private string sectionName;

		private bool columnNameHeader = false;

		private string format = "delimited(,)";

		private int maxScanRows = -1;

		private string characterSet = "UTF-8";

		private string delimiter = ",";

		private bool fixedLength = false;

		private readonly IkV<VFP> columns;

		private readonly string extensions;

		/// <summary>
		/// Stays empty when Vnd.A puts the location in Vnt.j, Vnt.L or Vnt.WM, and r(SaX, VFP) then
		/// returns false.
		/// </summary>
		private string schemaPath = "";

		/// <summary>
		/// Records only that some section gave ColNameHeader a value, which t() returns;
		/// columnNameHeader holds the value itself.
		/// </summary>
		private bool hasColumnNameHeader = false;

		private bool hasFormat = false;

		private bool hasCharacterSet = false;

		private readonly FRa provider;

		private readonly bool aggregate;

		private bool isRemote = false;

		private VSF tempSchemaFile = null;

		public LVI(string path, string schemaLocation, string tableName, IUd cache, FRa provider, bool aggregate, string extensions)
		{
			this.provider = provider;
			this.aggregate = aggregate;
			this.extensions = FtU.PA(extensions, "CSV,TXT,TAB");
			// Without a table name FtU.C(path) supplies it; on IOException the position after the
			// last '/' (or after the last '\' when the path has no '/') is passed to VSG.y
			// instead.
			if (tableName == null)
			{
				try
				{
					this.fileName = FtU.C(path);
				}
				catch (System.IO.IOException)
				{
					this.fileName = VSG.y(path, (path.Contains("/") ? path.LastIndexOf("/") : path.LastIndexOf("\\")) + 1);
				}
			}
			else
			{
				this.fileName = tableName;
			}
			this.columns = new IkV<VFP>();
			this.cache = cache;
			Vnt vnt = Vnd.A(FtU.PA(schemaLocation, path), null);
			// A schema path is computed only for kinds other than Vnt.j, Vnt.L and Vnt.WM; every
			// such kind except Vnt.O counts as remote.
			bool flag = vnt != Vnt.j && vnt != Vnt.L && vnt != Vnt.WM;
			if (flag)
			{
				this.isRemote = (vnt != Vnt.O);
				bool flag2 = FtU.Ew(schemaLocation);
				if (!flag2)
				{
					// A schemaLocation with a non-empty FtU.nC result is used as the schema file
					// itself; otherwise it is a folder and "schema.ini" is added, after a forced
					// '/' when remote or through FtU.g when local.
					bool flag3 = FtU.Ew(FtU.nC(schemaLocation));
					if (!flag3)
					{
						this.schemaPath = schemaLocation;
					}
					else
					{
						bool flag4 = this.isRemote;
						if (flag4)
						{
							bool flag5 = !schemaLocation.EndsWith("/");
							if (flag5)
							{
								schemaLocation += "/";
							}
							this.schemaPath = schemaLocation + "schema.ini";
						}
						else
						{
							this.schemaPath = FtU.g(schemaLocation, "schema.ini");
						}
					}
				}
				else
				{
					// With no schemaLocation the schema sits beside the data: a remote path ending
					// in '/' is already the folder, and other remote paths get a folder rebuilt
					// from the Vna.r root and the rest of the path. A local path is used as the
					// folder when FtU.nQ holds, else FtU.ns(path) is.
					bool flag6 = this.isRemote;
					if (flag6)
					{
						bool flag7 = !path.EndsWith("/");
						if (!flag7)
						{
							this.schemaPath = path + "schema.ini";
						}
						else
						{
							string root = Vna.r(path);
							string relative = (root.Length <= path.Length) ? VSG.y(path, root.Length) : "";
							string folder = root + FtU.Ec(FtU.PA(FtU.ns(relative), ""), VSF.E(), "/");
							bool flag8 = !folder.EndsWith("/");
							if (flag8)
							{
								folder += "/";
							}
							this.schemaPath = folder + "schema.ini";
						}
					}
					else
					{
						string directory = FtU.nQ(path) ? path : FtU.ns(path);
						this.schemaPath = FtU.g(directory, "schema.ini");
					}
				}
			}
		}

		/// <summary>
		/// Builds the property set for one column entry. c is the key and must start with "col" in
		/// any case; the text VSG.y(c, 3) returns is parsed as an int and lowered by one, so a key
		/// number of 3 yields Ordinal 2. A parse failure or a key number of 0 both leave ordinal at
		/// -1 and throw.
		/// </summary>
		public static VFP p(FRa b, string c, string d)
		{
			bool flag = !c.ToLower().StartsWith("col");
			if (flag)
			{
				throw new FCL("300", "Cannot parse attribute.");
			}
			int ordinal = -1;
			try
			{
				ordinal = int.Parse(VSG.y(c, 3));
				ordinal--;
			}
			catch (System.Exception)
			{
			}
			bool flag2 = ordinal == -1;
			if (flag2)
			{
				throw new FCL("300", "Column index should start from 1 and be a valid integer.");
			}
			VSa columnName = new VSa();
			VSa typeName = new VSa();
			int attributeState = 0;
			VSa attributeKey = new VSa();
			VSa attributeValue = new VSa();
			VSw attributes = new VSw();
			// d is scanned one character at a time: part 0 is the column name, part 1 the type,
			// and from part 2 on attribute keys and values alternate. Each space outside the
			// quoted name moves to the next part, so tokens are expected to be split by single
			// spaces; the trailing space added below lets the last pair be stored.
			int part = 0;
			bool quoted = false;
			bool escaped = false;
			bool quoteClosed = false;
			bool flag6 = !d.EndsWith(" ");
			if (flag6)
			{
				d += " ";
			}
			char[] array = d.ToCharArray();
			// Trace for "\"First Name\" Text Width 20": the opening quote sets quoted, and the
			// inner space stays in the name because part is 0. The closing quote sets quoteClosed
			// and moves to part 1, and the next space only clears quoteClosed. The later spaces
			// move part to 2, 3 and 4 while flipping attributeState, so the final space stores
			// width=20.
			for (int i = 0; i < array.Length; i = checked(i + 1))
			{
				char ch = array[i];
				switch (ch)
				{
				case ' ':
				{
					bool flag7 = part >= 2;
					if (flag7)
					{
						// attributeState flips on every space from part 2 on. A pair is kept only
						// when both X() values are non-zero, with its key lower-cased so "Width"
						// is found as "width".
						attributeState = (checked((attributeState == 0) ? 1 : 0));
						bool flag8 = attributeKey.X() != 0 && attributeValue.X() != 0;
						if (flag8)
						{
							attributes.t(attributeKey.ToString().ToLower(), attributeValue.ToString());
							attributeKey.p(0);
							attributeValue.p(0);
						}
					}
					// Right after the closing quote a space only clears quoteClosed, since the
					// quote itself already advanced to part 1.
					bool flag9 = quoted && (part == 0 || quoteClosed);
					if (flag9)
					{
						quoteClosed = false;
						bool flag10 = part == 0;
						if (flag10)
						{
							LVI.AppendToken(columnName, typeName, attributeKey, attributeValue, part, quoteClosed, ch, attributeState);
						}
					}
					else
					{
						part = checked(part + 1);
					}
					break;
				}
				case '"':
				{
					// Only a quote opening an empty, unescaped name starts quoting; in a quoted
					// name the next quote closes it, and any other quote is kept as a character.
					bool flag11 = !escaped && part == 0 && columnName.X() == 0;
					if (flag11)
					{
						quoted = true;
					}
					else
					{
						bool flag12 = quoted && part == 0;
						if (flag12)
						{
							quoteClosed = true;
							part = checked(part + 1);
						}
						else
						{
							LVI.AppendToken(columnName, typeName, attributeKey, attributeValue, part, quoteClosed, ch, attributeState);
						}
					}
					break;
				}
				case '\\':
				{
					bool flag13 = !escaped;
					if (flag13)
					{
						escaped = true;
					}
					break;
				}
				default:
					escaped = false;
					LVI.AppendToken(columnName, typeName, attributeKey, attributeValue, part, quoteClosed, ch, attributeState);
					break;
				}
			}
			bool flag14 = typeName.X() == 0;
			if (flag14)
			{
				typeName.KV("Char");
			}
			bool flag15 = FtU.Pg(typeName.ToString(), "Currency");
			if (flag15)
			{
				typeName = new VSa("decimal");
			}
			VFP vFP = IXk.S();
			vFP.lJ("Ordinal", ordinal.ToString() + "");
			vFP.lJ("ColumnName", columnName.ToString());
			vFP.lJ("IsKey", "false");
			vFP.lJ("DataTypeName", typeName.ToString());
			vFP.lJ("Description", "generated column.");
			int typeCode = Iwk.L(typeName.ToString());
			// Width is optional; when present it must parse as an int of 0 or more, and the FCL
			// for a negative value is rethrown unchanged.
			bool flag16 = attributes.ContainsKey("width");
			if (flag16)
			{
				string width = attributes.C("width").ToString();
				try
				{
					bool flag17 = !(int.Parse(width) >= 0);
					if (flag17)
					{
						throw new FCL("300", "Invalid numeric value specified for variable: [width]. Value must be 0 or higher.");
					}
				}
				catch (FCL)
				{
					throw;
				}
				catch (System.Exception)
				{
					throw new FCL("300", "Invalid numeric value specified for variable: [width].");
				}
				FRF fRF = new FRI(b);
				IeX descriptor;
				try
				{
					descriptor = fRF.F(typeCode, -1, -1, -1);
				}
				catch (System.Exception ex)
				{
					throw new FCL("DataTypeDescriptor", FtU.xE(ex), ex);
				}
				// Where the width goes depends on the Iwk.L code. Codes 11, 10, 2, 12, 15 and 8
				// store NumericPrecision; 7 stores NumericPrecision plus the descriptor's Q as
				// NumericScale. All others store ColumnSize, adding NumericScale from Q for 17 and
				// 6.
				bool flag18 = typeCode == 11 || typeCode == 10 || typeCode == 2 || typeCode == 12 || typeCode == 15 || typeCode == 8;
				if (flag18)
				{
					vFP.lJ("NumericPrecision", width);
				}
				else
				{
					bool flag19 = typeCode == 7;
					if (flag19)
					{
						vFP.lJ("NumericPrecision", width);
						vFP.lJ("NumericScale", descriptor.Q + "");
					}
					else
					{
						vFP.lJ("ColumnSize", width);
						bool flag20 = typeCode == 17 || typeCode == 6;
						if (flag20)
						{
							vFP.lJ("NumericScale", descriptor.Q + "");
						}
					}
				}
			}
			return vFP;
		}

		/// <summary>
		/// Routes ch by part to the name, type, or attribute key or value buffer (chosen by
		/// attributeState). Any routed character after the name's closing quote throws, so "\"A\"B"
		/// fails at B.
		/// </summary>
		private static void AppendToken(VSa columnName, VSa typeName, VSa attributeKey, VSa attributeValue, int part, bool quoteClosed, char ch, int attributeState)
		{
			if (quoteClosed)
			{
				throw new FCL("300", "Expected end of string, found: [" + ch + "].");
			}
			switch (part)
			{
			case 0:
				columnName.KV(ch);
				return;
			case 1:
				typeName.KV(ch);
				return;
			default:
				{
					bool flag2 = attributeState == 0;
					if (flag2)
					{
						attributeKey.KV(ch);
						return;
					}
					attributeValue.KV(ch);
					return;
				}
			}
		}

		/// <summary>
		/// Answers whether the schema exists and caches the answer as Gm state 1 (found) or 2 (not
		/// found), so later calls for the path return it directly. An empty schemaPath returns
		/// false and caches nothing.
		/// </summary>
		public bool r(SaX b, VFP c)
		{
			bool flag = FtU.Ew(this.schemaPath);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				LVI.Gm gm = (LVI.Gm)this.cache.BT("SCHEMA:" + this.schemaPath);
				bool flag2 = gm != null;
				if (flag2)
				{
					bool flag3 = gm.W == 1;
					if (flag3)
					{
						result = true;
						return result;
					}
					bool flag4 = gm.W == 2;
					if (flag4)
					{
						result = false;
						return result;
					}
				}
				// A remote schema is requested with the b.KT() properties combined with c through
				// FtU.EY and URI set to schemaPath. It is written to a temp file that the cached
				// Gm keeps for r(); any failure caches state 2 instead.
				bool flag5 = this.isRemote;
				if (flag5)
				{
					VFP properties = b.KT();
					FtU.EY(c, properties, false);
					properties.lJ("URI", this.schemaPath);
					Vnm request = new Vnm(b, properties);
					VRO transfer = null;
					VRI output = null;
					try
					{
						this.tempSchemaFile = VSF.I("schema", ".ini.tmp");
						output = new VRV(new VVI(this.tempSchemaFile));
						request.b(output);
						transfer = Vnk.p().t(request);
						transfer.eii(new VnY(request.I(), request.d()));
						this.cache.YO("SCHEMA:" + this.schemaPath, new LVI.Gm(1, null, this.tempSchemaFile));
						result = true;
						return result;
					}
					catch (System.Exception)
					{
						this.tempSchemaFile.j();
						this.cache.YO("SCHEMA:" + this.schemaPath, new LVI.Gm(2));
						result = false;
						return result;
					}
					finally
					{
						bool flag6 = output != null;
						if (flag6)
						{
							try
							{
								output.Jx();
							}
							catch (System.Exception)
							{
							}
						}
						bool flag7 = transfer != null;
						if (flag7)
						{
							transfer.Jx();
						}
					}
				}
				bool exists = FtU.nn(this.schemaPath);
				this.cache.YO("SCHEMA:" + this.schemaPath, new LVI.Gm(exists ? 1 : 2));
				result = exists;
			}
			return result;
		}

		/// <summary>
		/// Loads the schema and fills this instance's settings and columns, storing the parsed Ftw
		/// on the cached Gm so it is parsed once per cache entry. Returns true only when the chosen
		/// table section exists; with no cached entry and no schema loaded before, it throws.
		/// </summary>
		public bool r()
		{
			LVI.Gm gm = (LVI.Gm)this.cache.BT("SCHEMA:" + this.schemaPath);
			bool flag = gm != null;
			if (flag)
			{
				bool flag2 = gm.g == null;
				if (flag2)
				{
					bool flag3 = this.isRemote;
					if (flag3)
					{
						try
						{
							gm.g = Ftw.y(new VVF(gm.r));
							gm.r.j();
						}
						catch (System.IO.FileNotFoundException)
						{
							throw new FCL("SchemaIni", FtU.nW("Cannot load schema file, the path: [{0}] does not exists.", new string[]
							{
								this.schemaPath
							}));
						}
					}
					else
					{
						gm.g = Ftw.p(this.schemaPath);
					}
				}
				this.schema = gm.g;
			}
			bool flag4 = this.schema == null;
			if (flag4)
			{
				throw new FCL("SchemaIni", FtU.nW("Cannot load schema file, the path: [{0}] does not exists.", new string[]
				{
					this.schemaPath
				}));
			}
			// Each has* flag comes from FtU.Ew on the raw value, before FtU.Pl, FtU.PA or FtU.Pf
			// combine it with the current value.
			bool flag5 = this.schema.H("schema.ini");
			if (flag5)
			{
				this.hasColumnNameHeader = !FtU.Ew(this.schema.g("schema.ini", "ColNameHeader"));
				this.hasCharacterSet = !FtU.Ew(this.schema.g("schema.ini", "CharacterSet"));
				this.hasFormat = !FtU.Ew(this.schema.g("schema.ini", "Format"));
				this.columnNameHeader = FtU.Pl(this.schema.g("schema.ini", "ColNameHeader"), this.columnNameHeader);
				this.format = FtU.PA(this.schema.g("schema.ini", "Format"), this.format);
				this.maxScanRows = FtU.Pf(this.schema.g("schema.ini", "MaxScanRows"), this.maxScanRows);
				this.characterSet = FtU.PA(this.schema.g("schema.ini", "CharacterSet"), this.characterSet);
			}
			// Section choice: "AggregatedFiles" for aggregate tables, and fileName itself when
			// FtU.nC(fileName) is not "". Otherwise it is the first schema section that passes
			// MatchesExtension and whose FtU.nx result FtU.Pg-matches fileName; with no match
			// sectionName stays unset and false is returned.
			bool flag6 = this.aggregate;
			if (flag6)
			{
				this.sectionName = "AggregatedFiles";
			}
			else
			{
				bool flag7 = FtU.nC(this.fileName).Equals("");
				if (flag7)
				{
					VSS<string> sections = this.schema.A();
					IkV<string> candidates = new IkV<string>();
					System.Collections.IEnumerator enumerator = sections.GetEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							string section = (string)enumerator.Current;
							bool flag8 = !(FtU.Ew(section) || !LVI.MatchesExtension(section, this.extensions));
							if (flag8)
							{
								candidates.Add(section);
							}
						}
					}
					finally
					{
						System.IDisposable disposable = enumerator as System.IDisposable;
						bool flag9 = disposable != null;
						if (flag9)
						{
							disposable.Dispose();
						}
					}
					VSh<string> iterator = candidates.W();
					try
					{
						while (iterator.MoveNext())
						{
							string candidate = iterator.Current;
							try
							{
								string baseName = FtU.nx(candidate);
								bool flag10 = FtU.Pg(this.fileName, baseName);
								if (flag10)
								{
									this.sectionName = candidate;
									break;
								}
							}
							catch (System.IO.IOException)
							{
							}
						}
					}
					finally
					{
						bool flag11 = iterator != null;
						if (flag11)
						{
							((System.IDisposable)iterator).Dispose();
						}
					}
				}
				else
				{
					this.sectionName = this.fileName;
				}
			}
			bool flag12 = this.sectionName != null && this.schema.H(this.sectionName);
			if (flag12)
			{
				// Section values override the global ones, and a has* flag stays true if either
				// level set it.
				this.hasColumnNameHeader = (!FtU.Ew(this.schema.g(this.sectionName, "ColNameHeader")) || this.hasColumnNameHeader);
				this.hasCharacterSet = (!FtU.Ew(this.schema.g(this.sectionName, "CharacterSet")) || this.hasCharacterSet);
				this.hasFormat = (!FtU.Ew(this.schema.g(this.sectionName, "Format")) || this.hasFormat);
				this.columnNameHeader = FtU.Pl(this.schema.g(this.sectionName, "ColNameHeader"), this.columnNameHeader);
				this.format = FtU.PA(this.schema.g(this.sectionName, "Format"), this.format);
				this.maxScanRows = FtU.Pf(this.schema.g(this.sectionName, "MaxScanRows"), this.maxScanRows);
				this.characterSet = FtU.PA(this.schema.g(this.sectionName, "CharacterSet"), this.characterSet);
				this.characterSet = FtO.C(this.characterSet);
				// Format is compared lower-cased: CsvDelimited gives ",", TabDelimited a tab, and
				// FixedLength sets fixedLength and keeps the delimiter. Delimited(x) takes the
				// delimiter from VSG.m over the span after the first '(' up to the last ')'. A
				// missing or misordered bracket, an empty result or any other format throws.
				string text3 = this.format.ToLower();
				bool flag13 = text3.Equals("csvdelimited");
				if (flag13)
				{
					this.delimiter = ",";
				}
				else
				{
					bool flag14 = text3.Equals("tabdelimited");
					if (flag14)
					{
						this.delimiter = "\t";
					}
					else
					{
						bool flag15 = text3.Equals("fixedlength");
						if (flag15)
						{
							this.fixedLength = true;
						}
						else
						{
							bool flag16 = text3.StartsWith("delimited");
							if (flag16)
							{
								bool flag17 = this.format.Contains("(") && this.format.Contains(")") && this.format.IndexOf("(") <= this.format.LastIndexOf(")");
								if (!flag17)
								{
									throw new FCL("SchemaIni", FtU.nW("Invalid {0} specified in: [{1}] at section [{2}]", new string[]
									{
										"format",
										this.schemaPath,
										this.sectionName
									}));
								}
								string text4 = VSG.m(this.format, this.format.IndexOf("(") + 1, this.format.LastIndexOf(")"));
								bool flag18 = text4.Length < 1;
								if (flag18)
								{
									throw new FCL("SchemaIni", FtU.nW("Invalid {0} specified in: [{1}] at section [{2}]", new string[]
									{
										"format",
										this.schemaPath,
										this.sectionName
									}));
								}
								this.delimiter = text4;
							}
							else
							{
								throw new FCL("SchemaIni", FtU.nW("Invalid {0} specified in: [{1}] at section [{2}]", new string[]
								{
									"format",
									this.schemaPath,
									this.sectionName
								}));
							}
						}
					}
				}
				// Every key schema.X returns for "Col*", except ColNameHeader in any case, becomes
				// a column through p; columns is only added to, so each r() call appends again.
				System.Collections.IEnumerator enumerator2 = this.schema.X(this.sectionName, "Col*").GetEnumerator();
				try
				{
					while (enumerator2.MoveNext())
					{
						string key = (string)enumerator2.Current;
						bool flag19 = !key.ToLower().Equals("ColNameHeader".ToLower());
						if (flag19)
						{
							this.columns.Add(LVI.p(this.provider, key, this.schema.g(this.sectionName, key)));
						}
					}
				}
				finally
				{
					System.IDisposable disposable2 = enumerator2 as System.IDisposable;
					bool flag20 = disposable2 != null;
					if (flag20)
					{
						disposable2.Dispose();
					}
				}
			}
			return flag12;
		}

		public bool t()
		{
			return this.hasColumnNameHeader;
		}

		public bool E()
		{
			return this.hasCharacterSet;
		}

		public bool S()
		{
			return this.columnNameHeader;
		}

		public int n()
		{
			return this.maxScanRows;
		}

		public string q()
		{
			return this.characterSet;
		}

		public string y()
		{
			return this.delimiter;
		}

		public IkV<VFP> u()
		{
			return this.columns;
		}

		public bool W()
		{
			return this.fixedLength;
		}

		/// <summary>
		/// Entries of the list may be "NOEXT", a full pattern, ".ext", "*..." or a bare "ext",
		/// which is widened to "*.ext". A NOEXT entry matches names without a dot; other names are
		/// checked against the entries listed after it.
		/// </summary>
		private static bool MatchesExtension(string name, string extensionList)
		{
			bool flag = extensionList == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				string[] array = FtU.cL(extensionList, true, ",");
				for (int i = 0; i < array.Length; i = checked(i + 1))
				{
					string extension = array[i];
					bool flag2 = FtU.Pg(extension, "NOEXT");
					if (flag2)
					{
						if (name.IndexOf('.') == -1)
						{
							result = true;
							return result;
						}
						continue;
					}
					// Each entry is tried as given, then widened and tried again: ".txt" and "txt"
					// both become "*.txt", while an entry starting with '*' stays as it is.
					bool flag3 = FtU.ng(extension, name);
					if (flag3)
					{
						result = true;
						return result;
					}
					string pattern = extension;
					bool flag4 = pattern != null && pattern.Length > 0;
					if (flag4)
					{
						char first = pattern[0];
						bool flag5 = first == '.';
						if (flag5)
						{
							pattern = "*" + pattern;
						}
						else
						{
							bool flag6 = first != '*';
							if (flag6)
							{
								pattern = "*." + pattern;
							}
						}
					}
					bool flag7 = FtU.ng(pattern, name);
					if (flag7)
					{
						result = true;
						return result;
					}
				}
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Cached result for one schema path: W is 1 when found and 2 when not, g holds the parsed
		/// schema once r() has loaded it, and r is the temp file holding a remote copy.
		/// </summary>
		public sealed class Gm : FnV
		{
			public readonly int W;

			public Ftw g;

			public VSF r;

			public Gm(int state)
			{
				this.W = state;
			}

			public Gm(int state, Ftw schema, VSF file)
			{
				this.W = state;
				this.g = schema;
				this.r = file;
			}

			public void Jx()
			{
			}
		}
	}
}
