/*
 * Reads the text definition files in two steps. First it reads a main file. The main file's name
 * gives the standard, document type and version. Its import line names a records file, and Q/F
 * parse that records file into a table of segment definitions (Wks) keyed by tag. Then the main
 * file's structure list is parsed into a tree of WkA records. Every parser reads tokens from a Wky
 * scanner. At a closing bracket or at end of file, a parser returns null, and that null tells the
 * enclosing list loop to stop. Malformed input is reported through the scanner's line and column
 * errors.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;

namespace dds240O {
	/// <summary>
	/// Parses the IDD Definition Format.
	/// </summary>
	internal sealed class Wke : dOt {

		/// <summary>
		/// The regular expression pattern for X12 record definition file names.
		/// </summary>
		internal static IIg p= new IIg("(\\d{3,3})(\\d{5,5})\\d\\.py");

	    /// <summary>
	    /// The regular epression pattern for Edifact record definition file names.
	    /// </summary>
	    internal static IIg g= new IIg("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");

		/// <summary>
		/// Parses an IDD definition file and builds a RecordDefs data structure.
		/// </summary>
		/// <param name="fileName">The name of the recordDefs .py file.</param>
		public static Wkq v(String fileName) {
	        // IOException from opening or reading the file is wrapped in WIk. The scanner is
	        // always closed, even when parsing throws.
	        IIB ddFile= new IIB(fileName);
	        Wky st= null;
		    try {
	            st= new Wky((dmg)new Ikd(ddFile));
		        return ParseDdFile(st, ddFile);
		    } catch (System.IO.IOException ex) {
		        throw new WIk(ex);
		    } finally {
		        if (st != null) {
		            st.P();
		        }
	        }
		}

		/// <summary>
		/// Returns an element definition from the input stream.
		/// <pre>
		///   element ::= '[' name ',' usage ',' type ']'
		/// </pre>
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		protected internal static WkU x(Wky inputStream) {
			String name;
			// Null at end of input or at a closing ']' marks the end of the enclosing element list
			// for ParseComponents and d().
			if (inputStream.x()) {
				return null;
			}
			name= inputStream.Q();
			// The opening '[' is optional, so an element may start directly at its name. d()
			// relies on this for the first element of a segment.
			if (inputStream.P(name, "[")) {
				name= inputStream.Q();
			} else if (inputStream.P(name, "]")) {
				return null;
			}
			inputStream.Q(name, "element name");
			WkU field= new WkU();
			field.m(name);
			// Only the first character of the usage token is kept. For example, M gives 'M', which
			// Wkn later maps to an occurrence of 1.
			inputStream.m(inputStream.Q(), ",");
			name= inputStream.P("element usage");
			field.l(name[0]);
			inputStream.m(inputStream.Q(), ",");
			name= inputStream.P("element max length, '(' or '['");
			// Third value '[' means a composite. Its components are parsed recursively and the
			// closing ']' of the composite ends the element without a data type. For example,
			// ['C1','M',[['A','M',3,'AN'],['B','C',(1,5),'N']]] gives C1 with two components.
			if (inputStream.P(name, "[")) {
				ParseComponents(field, inputStream);
				inputStream.m(inputStream.Q(), "]");
				return field;
			} else if (inputStream.P(name, "(")) {
				name= inputStream.P("element min length");
				field.B(WXH.m(name));
				inputStream.m(inputStream.Q(), ",");
				name= inputStream.P("element max length");
				field.v(WXH.m(name));
				inputStream.m(inputStream.Q(), ")");
			} else {
				// A bare number sets only the maximum, so the minimum keeps WkU's default of 1.
				// For example, 3 gives lengths 1 to 3.
				field.v(WXH.m(name));
			}
			inputStream.m(inputStream.Q(), ",");
			name= inputStream.Q();
			inputStream.Q(name, "element data type");
			field.d(name);
			inputStream.m(inputStream.Q(), "]");
			return field;
		}

		/// <summary>
		/// Adds elements to the composite until x returns null or the token after an element is
		/// ']'. Each element consumes its own closing bracket, so this ']' closes the component
		/// list. Any other token between elements must be ','.
		/// </summary>
		private static void ParseComponents(WkU composite, Wky inputStream) {
			while (true) {
				WkU subelement= Wke.x(inputStream);
				if (subelement == null) {
					break;
				}
				composite.w(subelement);
				String next= inputStream.Q();
				if (inputStream.P(next, "]")) {
					break;
				}
				inputStream.m(next, ",");
			}
		}

	    /// <summary>
	    /// Retrieves the record defintion import ddFile from the specified input file.
	    /// </summary>
	    /// <param name="ddFile">The input file to read from.</param>
	    public static System.Collections.Hashtable Q(IIB ddFile) {
		    Wky inputStream= new Wky((dmg)new Ikd(ddFile));
		    try {
		        return F(inputStream);
		    } finally {
		        inputStream.P();
		    }
	    }

		/// <summary>
		/// A structure definition.
		/// <pre>
		///  structure ::= segment
		///              | '{' ( element | composite )* '}'
		///  segment ::= '[' tag ',' min ',' max ',' fields ']'
		///  fields ::= ( segment | '{' ( element | composite )* '}' )*
		///  element ::= '[' name ',' usage ',' type ']'
		///  composite ::= '[' name ',' usage ',' type ',' ul ul ul ']'
		///              | '[' name ',' usage ',' '[' ( element | composite )* ']' ']'
		/// </pre>
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		public static WkA B(Wky inputStream) {
			String name;
			if (inputStream.x()) {
				return null;
			}
			name= inputStream.Q();
			// A leading '{' opens a record. A leading ']' ends a LEVEL list and returns null. Any
			// other token is taken as the first key.
			if (inputStream.P(name, "{")) {
				name= inputStream.Q();
			} else if (inputStream.P(name, "]")) {
				return null;
			}
			WkA recordDef= new WkA();
			while (true) {
				String value= name;
				// Each entry is key ':' value. ID, MIN and MAX read one value, and LEVEL reads a
				// bracketed list of child records. After each entry, '}' ends the record and
				// anything else must be ',' followed by the next key.
				inputStream.m(inputStream.Q(), ":");
				if (IWz.ir(value, "ID")) {
					recordDef.F(inputStream.P("segment tag"));
				} else if (IWz.ir(value, "MIN")) {
					recordDef.v(WXH.m(inputStream.P("min occurs")));
				} else if (IWz.ir(value, "MAX")) {
					recordDef.J(WXH.m(inputStream.P("max occurs")));
				} else if (IWz.ir(value, "LEVEL")) {
					ParseLevel(inputStream, recordDef);
				}
				name= inputStream.Q();
				if (inputStream.P(name, "}")) {
					break;
				}
				inputStream.m(name, ",");
				name= inputStream.P("field name");
			}
			return recordDef;
		}

		/// <summary>
		/// Reads '[' and then child records until B returns null or the token after a child is ']'.
		/// Each child is appended to the parent in the order read.
		/// </summary>
		private static void ParseLevel(Wky di, WkA parent) {
			String delim= null;
			di.m(di.Q(), "[");
			while (true) {
				WkA child= B(di);
				if (child == null) {
					break;
				}
				parent.o(child);
				delim= di.P(", or ]");
				if (di.P(delim, "]")) {
					break;
				}
			}
		}

	    /// <summary>
	    /// Sets the standard, document type and version from the file name. It then scans forward
	    /// to a from-import whose name begins with records and loads that sibling file (name plus
	    /// .py) as the segment table. Finally it skips to the structure token and parses structure
	    /// = [ record ] with an optional trailing comma. The segment table must be loaded before
	    /// the structure, because Wkn resolves every record's tag against it.
	    /// </summary>
	    private static Wkq ParseDdFile(Wky fileScanner, IIB ddFile) {
		    String token= null;
		    Wkq recordDefs= new Wkq();
		
            ParseFileName(recordDefs, ddFile.l());
                                
		    bool found= false;
		    while (true) {
		        token= fileScanner.P("records file name");
		        if (fileScanner.P("from", token)) {
		            token= fileScanner.P("import file name");
		            // Only an import whose name starts with records counts. Other from-imports are
		            // passed over and the scan continues.
		            if (token.StartsWith("records", System.StringComparison.Ordinal)) {
		                IIB recordDefsFile= new IIB(ddFile.a(), token + ".py");
		                recordDefs.v(Q(recordDefsFile));
		                found= true;
		                break;
		            }
		        }
		    }
		    if (!found) {
		        throw WXH.E("Could not locate import statement for records file.");
		    }
		
		    while (true) {
		        token= fileScanner.Q();
		        fileScanner.Q(token, "structure");
		        if (fileScanner.P(token, "structure")) {
		            break;
		        }
		    }
		    fileScanner.m(fileScanner.Q(), "=");
		    fileScanner.m(fileScanner.Q(), "[");
		    recordDefs.C(B(fileScanner));
		    token= fileScanner.Q();
		    if (token.Equals(",")) {
		        token= fileScanner.Q();
		    }
		    fileScanner.m(token, "]");
		
		    return recordDefs;
	    }

	    /// <summary>
	    /// The X12 pattern is tried first. For 123456789.py the groups are 123 and 45678,
	    /// upper-cased, and the last digit is dropped. Failing that, the pattern for
	    /// ABCDEF1234xy.py yields ABCDEF and 1234. If neither matches, the standard keeps its
	    /// default of 0 and the type and version stay null. Each shared static pattern is used
	    /// under a lock on itself.
	    /// </summary>
	    private static void ParseFileName(Wkq recordDefs, string fileName) {
	        lock (p) {
	            IIO m = p.l(fileName);
	            if (m.Y()) {
                    recordDefs.P(0);
                    recordDefs.F(m.d(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                    recordDefs.h(m.d(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                    return;
	            }
            }
            lock (g) {
                IIO m = g.l(fileName);
                if (m.Y()) {
                    recordDefs.P(1);
                    recordDefs.F(m.d(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                    recordDefs.h(m.d(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
	    }

		/// <summary>
		/// Skips tokens up to recorddefs, then expects '=' and '{'. It then reads segment
		/// definitions until d returns null or the separator is '}', storing each one under its tag
		/// through IIL.d.
		/// </summary>
		public static System.Collections.Hashtable F(Wky inputStream) {
		    System.Collections.Hashtable segments= new System.Collections.Hashtable();
		    String name= null;
		    while (true) {
		        name= inputStream.Q();
		        inputStream.Q(name, "recorddefs");
		        if (inputStream.P(name, "recorddefs")) {
		            break;
		        }
		    }
		    inputStream.m(inputStream.Q(), "=");
		    inputStream.m(inputStream.Q(), "{");
		    while (true) {
		        Wks segment= d(inputStream);
		        if (segment == null) {
		            break;
		        }
		        IIL.d(segments, segment.n(), segment);
		        name= inputStream.P(", or }");
		        if (inputStream.P(name, "}")) {
		            break;
		        }
		        inputStream.m(name, ",");
		    }
		    return segments;
		}

		/// <summary>
		/// Returns a segment definition.
		/// <pre>
		///  segment ::= tag ':' '[' element* ']'
		///  element ::= '[' name ',' usage ',' type ']'
		/// </pre>
		/// </summary>
		/// <param name="inputStream">The input stream.</param>
		public static Wks d(Wky inputStream) {
			String token;
			if (inputStream.x()) {
				return null;
			}
			token= inputStream.Q();
			// An empty token or '}' ends the segment table.
			if (WXH.g(token) || inputStream.P(token, "}")) {
				return null;
			}
			String tag= token;
			inputStream.m(inputStream.Q(), ":");
			Wks segment= new Wks(tag);
			// The token right after ':' is discarded and the next one must be '['. For input ST: [
			// [ name, ... ], [ ... ] ] this consumes the outer '[' and the first element's own
			// '['. That is why the first element reaches x starting at its name.
			token= inputStream.Q();
			token= inputStream.Q();
			inputStream.m(token, "[");
			while (true) {
				WkU field= Wke.x(inputStream);
				if (field == null) {
					break;
				}
				segment.F(field);
				token= inputStream.P(", or ]");
				if (inputStream.P(token, "]")) {
					break;
				}
				inputStream.m(token, ",");
			}
			return segment;
		}
	}
}
