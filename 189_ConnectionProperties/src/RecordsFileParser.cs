/*
 * Turns a Bots grammar (.py) file into a RecordsDocument by recursive descent over the tokens of a
 * RecordsTokenizer. LoadRecordsFile opens the tokenizer, and ReadGrammar does the rest in order:
 * it takes format, version and release from the file name, skips ahead to the 'from records...'
 * import and reads that file through ReadRecordsTable and ReadRecordMap into a table of
 * RecordDefinition keyed by record name, then reads the 'structure' list into a SegmentNode tree.
 * The readers share one tokenizer position, so each starts where the previous one stopped. A token
 * mismatch throws from the tokenizer's checks with line and column.
 */
using System;
using System.Globalization;

namespace ConnectionProperties {
/// <summary>
/// Parses Bots grammar files and the record definition files that they import.
/// </summary>
internal sealed class RecordsFileParser : CertificateItemBase {
	/// <summary>X12 grammar file name pattern.</summary>
	internal static PatternMatcher X12FileNamePattern = new PatternMatcher(@"(\d{3,3})(\d{5,5})\d\.py");

	/// <summary>UN/EDIFACT grammar file name pattern.</summary>
	internal static PatternMatcher EfactFileNamePattern = new PatternMatcher(@"(\w{6,6})([a-zA-Z0-9]{4,4})\w\w\.py");


	public static RecordsDocument LoadRecordsFile(string fileName) {
		FileLocator file = new FileLocator(fileName);
		RecordsTokenizer px = null;

		try {
			px = new RecordsTokenizer((ByteStream) new FileInputSource(file));
			return ReadGrammar(px, file);

		} catch (System.IO.IOException e) {
			// I/O failures from opening or reading the grammar are rethrown wrapped in
			// EdiException.
			throw new EdiException(e);

		} finally {
			// The tokenizer is closed whether ReadGrammar returns or throws; px stays null only if
			// opening the file failed.
			if (px != null) {
				px.Close();
			}
		}
	}

	/// <summary>
	/// Reads the next element definition of a record definition.
	/// Returns null at the end of the file or of the enclosing list.
	/// </summary>
	protected internal static ElementDefinition ReadElementDefinition(RecordsTokenizer px) {
		string nextToken;
		ElementDefinition element;

		// At end of file there is no element; returning null stops the caller's list loop.
		if (px.IsEndOfFile()) {
			return null;
		}
		nextToken = px.ReadToken();

		// A leading '[' opens the element's own list. A ']' in its place closes the enclosing
		// list, for example after a trailing comma.
		if (px.IsTokenEqual(nextToken, "[")) {
			nextToken = px.ReadToken();

		} else if (px.IsTokenEqual(nextToken, "]")) {
			return null;
		}
		px.RequireNonEmpty(nextToken, "element name");
		element = new ElementDefinition();
		element.SetName(nextToken);

		px.ExpectToken(px.ReadToken(), ",");
		nextToken = px.ReadNonEmptyToken("element usage");
		// Only the first character of the usage token is kept; 'M' later maps to minOccurs 1 and
		// anything else to 0.
		element.SetUsage(nextToken[0]);

		px.ExpectToken(px.ReadToken(), ",");
		
		nextToken = px.ReadNonEmptyToken("element max length, '(' or '['");
		// A '[' here makes the element a composite. Its children take the place of the lengths and
		// data type, and AddChild clears the data type, so only the element's closing ']' follows.
		if (px.IsTokenEqual(nextToken, "[")) {
			ReadChildElements(element, px);
			px.ExpectToken(px.ReadToken(), "]");

			return element;
		}

		// Lengths come either as a pair or as a bare max. ['NAME', 'M', 35, 'AN'] gives max 35 and
		// leaves min at ElementDefinition's default of 1, while (2, 35) sets min 2 and max 35.
		if (px.IsTokenEqual(nextToken, "(")) {
			nextToken = px.ReadNonEmptyToken("element min length");
			element.SetMinLength(EdiStrings.ParseInt(nextToken));

			px.ExpectToken(px.ReadToken(), ",");

			nextToken = px.ReadNonEmptyToken("element max length");
			element.SetMaxLength(EdiStrings.ParseInt(nextToken));

			px.ExpectToken(px.ReadToken(), ")");

		} else {
			element.SetMaxLength(EdiStrings.ParseInt(nextToken));
		}
		px.ExpectToken(px.ReadToken(), ",");

		nextToken = px.ReadToken();
		px.RequireNonEmpty(nextToken, "element data type");
		element.SetDataType(nextToken);

		px.ExpectToken(px.ReadToken(), "]");
		return element;
	}


	private static void ReadChildElements(ElementDefinition element, RecordsTokenizer px) {
		while (true) {
			ElementDefinition child = ReadElementDefinition(px);
			if (child == null) {
				break;
			}
			element.AddChild(child);
			// After each child, ']' ends the list and anything else must be ','. A null child,
			// read at ']' or end of file, also ends it.
			string nextToken = px.ReadToken();

			if (px.IsTokenEqual(nextToken, "]")) {
				break;
			}

			px.ExpectToken(nextToken, ",");
		}
	}


	/// <summary>
	/// Reads a set of record definitions from the specified record definition (py)
	/// file, which must be formatted like Bots record definitions.
	/// </summary>
	public static System.Collections.Hashtable ReadRecordsTable(FileLocator document) {
		RecordsTokenizer lexer = new RecordsTokenizer((ByteStream) new FileInputSource(document));

		try {
			return ReadRecordMap(lexer);
		} finally {
			// Closes only the records file's own tokenizer; LoadRecordsFile closes the grammar
			// file's tokenizer.
			lexer.Close();
		}
	}

	/// <summary>
	/// Reads a set of record definitions from the specified record definition
	/// (py) file, which must be formatted like Bots record definitions.
	/// </summary>
	public static System.Collections.Hashtable ReadRecordMap(RecordsTokenizer parser) {
		System.Collections.Hashtable map;
		string nextToken = null;

		map = new System.Collections.Hashtable();
		while (true) {
			// Every token before the 'recorddefs' keyword is skipped; reaching end of file first
			// throws a premature-end error.
			nextToken = parser.ReadToken();
			parser.RequireNonEmpty(nextToken, "recorddefs");

			if (parser.IsTokenEqual(nextToken, "recorddefs")) {
				break;
			}
		}
		parser.ExpectToken(parser.ReadToken(), "=");
		parser.ExpectToken(parser.ReadToken(), "{");

		while (true) {
			RecordDefinition fb = ReadRecordDefinition(parser);
			if (fb == null) {
				break;
			}
			// Records are keyed by the name read before ':', which is the tag that FindRecord
			// later looks up.
			CollectionUtil.Put(map, fb.GetName(), fb);

			nextToken = parser.ReadNonEmptyToken(", or }");
			if (parser.IsTokenEqual(nextToken, "}")) {
				break;
			}
			parser.ExpectToken(nextToken, ",");
		} // while

		return map;
	}


	public static RecordDefinition ReadRecordDefinition(RecordsTokenizer px) {
		if (px.IsEndOfFile()) {
			return null;
		}
		string nextToken = px.ReadToken();

		// Null, empty or '}' means there are no more records, so a trailing comma before '}' is
		// accepted.
		if (EdiStrings.IsEmpty(nextToken) || px.IsTokenEqual(nextToken, "}")) {
			return null;
		}
		string fieldName = nextToken;

		px.ExpectToken(px.ReadToken(), ":");

		RecordDefinition fb = new RecordDefinition(fieldName);
		// The token right after ':' is read and discarded without a check; only the token after it
		// must be '['.
		nextToken = px.ReadToken();
		nextToken = px.ReadToken();
		px.ExpectToken(nextToken, "[");
		while (true) {
			ElementDefinition element = ReadElementDefinition(px);
			if (null == element) {
				break;
			}
			fb.AddField(element);
			// After each field, ']' ends the record; otherwise ',' must follow.
			nextToken = px.ReadNonEmptyToken(", or ]");
			if (px.IsTokenEqual(nextToken, "]")) {
				break;
			}
			px.ExpectToken(nextToken, ",");
		} // while
		return fb;
	}


	public static SegmentNode ReadSegmentTree(RecordsTokenizer px) {
		string nextToken;
		SegmentNode segmentBlock;

		if (px.IsEndOfFile()) {
			return null;
		}
		nextToken = px.ReadToken();
		// A '{' opens the block. A ']' in its place ends the enclosing LEVEL list, and the caller
		// sees null.
		if (px.IsTokenEqual(nextToken, "{")) {
			nextToken = px.ReadToken();

		} else if (px.IsTokenEqual(nextToken, "]")) {
			return null;
		}
		segmentBlock = new SegmentNode();

		while (true) {
			string fieldName = nextToken;
			px.ExpectToken(px.ReadToken(), ":");

			// Keys are matched ignoring case. ID gives the tag, MIN and MAX give the occurrence
			// counts, and LEVEL gives a nested list of child blocks that is read recursively.
			if (StringUtil.EqualsIgnoreCase(fieldName, "ID")) {
				segmentBlock.SetTag(px.ReadNonEmptyToken("segment tag"));

			} else if (StringUtil.EqualsIgnoreCase(fieldName, "MIN")) {
				segmentBlock.SetMinOccurs(EdiStrings.ParseInt(px.ReadNonEmptyToken("min occurs")));

			} else if (StringUtil.EqualsIgnoreCase(fieldName, "MAX")) {
				segmentBlock.SetMaxOccurs(EdiStrings.ParseInt(px.ReadNonEmptyToken("max occurs")));

			} else if (StringUtil.EqualsIgnoreCase(fieldName, "LEVEL")) {
				ReadLevels(px, segmentBlock);
			}

			nextToken = px.ReadToken();

			// After each key and value, '}' closes the block; otherwise ',' must come before the
			// next key.
			if (px.IsTokenEqual(nextToken, "}")) {
				break;
			}
			px.ExpectToken(nextToken, ",");

			nextToken = px.ReadNonEmptyToken("field name");

		} // while forever

		return segmentBlock;
	}


	private static void ReadLevels(RecordsTokenizer px, SegmentNode segmentBlock) {
		string nextToken = null;
		px.ExpectToken(px.ReadToken(), "[");

		while (true) {
			SegmentNode segBlk = ReadSegmentTree(px);
			if (segBlk == null) {
				break;
			}
			segmentBlock.AddChild(segBlk);
			// Any token other than ']' between child blocks is taken as the separator without
			// being checked.
			nextToken = px.ReadNonEmptyToken(", or ]");

			if (px.IsTokenEqual(nextToken, "]")) {
				break;
			}
		} // while forever
	}


	private static RecordsDocument ReadGrammar(RecordsTokenizer px, FileLocator document) {
		string nextToken = null;
		RecordsDocument result = new RecordsDocument();

		// Format, version and release come from the file name, not from the file's contents.
		ParseFileName(result, document.GetName());

		bool imported = false;
		while (true) {
			nextToken = px.ReadNonEmptyToken("records file name");
			if (px.IsTokenEqual("from", nextToken)) {
				nextToken = px.ReadNonEmptyToken("import file name");
				// The import name must start with 'records', compared case-sensitively unlike
				// token comparisons. The table file is that name plus '.py' in the grammar's own
				// directory, so records123 gives records123.py. Other 'from' imports are skipped.
				if (nextToken.StartsWith("records", System.StringComparison.Ordinal)) {
					FileLocator f2 = new FileLocator(document.GetParent(), nextToken + ".py");
					result.SetRecords(ReadRecordsTable(f2));
					imported = true;
					break;
				}
			}
		} // while until records import found

		if (!imported) {
			throw EdiStrings.CreateException("Could not locate import statement for records file.");
		}

		while (true) {
			nextToken = px.ReadToken();
			px.RequireNonEmpty(nextToken, "structure");

			if (px.IsTokenEqual(nextToken, "structure")) {
				break;
			}
		} // while not structure

		px.ExpectToken(px.ReadToken(), "=");
		px.ExpectToken(px.ReadToken(), "[");

		result.SetStructure(ReadSegmentTree(px));
		// Only one top-level segment tree is read, and it may be followed by a single trailing ','
		// before the closing ']'.
		nextToken = px.ReadToken();
		if (nextToken.Equals(",")) {
			nextToken = px.ReadToken();
		}
		px.ExpectToken(nextToken, "]");

		return result;
	}


	private static void ParseFileName(RecordsDocument result, string tag) {
		RegexMatchResult part;

		// Each static pattern is shared, so matching locks on it. The X12 pattern is tried first,
		// and '123456789.py' gives format 0, version '123' and release '45678'.
		lock (X12FileNamePattern) {
			part = X12FileNamePattern.Match(tag);
			if (part.Success()) {
				result.SetFormat(0);
				result.SetVersion(part.Group(1).ToUpper(CultureInfo.InvariantCulture));
				result.SetRelease(part.Group(2).ToUpper(CultureInfo.InvariantCulture));
				return;
			}
		}

		// try edifact
		lock (EfactFileNamePattern) {
			// If X12 does not match, an EDIFACT name such as 'ABCDEF1234XY.py' gives format 1,
			// version 'ABCDEF' and release '1234'. If neither matches, format stays 0 and version
			// and release stay null.
			part = EfactFileNamePattern.Match(tag);
			if (part.Success()) {
				result.SetFormat(1);
				result.SetVersion(part.Group(1).ToUpper(CultureInfo.InvariantCulture));
				result.SetRelease(part.Group(2).ToUpper(CultureInfo.InvariantCulture));
			}
		}
	}
}
}
