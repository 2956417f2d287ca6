/*
 * Parses an interchange one character at a time. ProcessCharacter tracks line and column in
 * m_position and buffers the raw text. In mode 0 it feeds MatchSegmentStart to gather a header
 * segment, and in mode 1 it passes characters to the ParseState chosen by SetGrammar. Every
 * complete segment goes to HandleSegment, which classifies it by tag through m_schema, opens and
 * closes messages, groups and elements (adding implied headers and trailers), keeps three nested
 * counters and the control references, runs trailer checks and forwards events to the listener.
 * When a schema tree is set, BeginRecord and AlignCursor walk a SchemaCursor through it so that
 * each segment receives its definition. SetGrammar must be called before any character arrives,
 * because several paths call m_schema without a null check.
 */
using System;
using System.Text;

namespace Archiving
{
internal sealed class EdiInterchangeParser : IEdiParser
{
	/// <summary>
	/// 0 while MatchSegmentStart gathers a header and 1 once characters go to m_parser; a message
	/// trailer tag and HandleServiceHeader set it back to 0.
	/// </summary>
	private int m_parseMode;
	/// <summary>
	/// Running number of segments handled; error reports use m_segmentCount + 1 for the segment
	/// about to be numbered.
	/// </summary>
	private int m_segmentCount;
	private bool m_unaSeen;
	/// <summary>
	/// True between a message header and its trailer; FlushPending and the next message header use
	/// it to decide whether an implied message trailer is needed.
	/// </summary>
	private bool m_inMessage;
	private bool m_inElement;
	/// <summary>
	/// The transaction, group and batch references are captured from header segments and compared
	/// with trailers by CheckControlNumber. The constructor leaves them null; Reset sets them to
	/// "".
	/// </summary>
	private string m_transactionRef;
	private string m_batchRef;
	private string m_groupRef;
	/// <summary>
	/// In grammar branch 0, while awaiting a terminator, the first character of this string ends a
	/// header.
	/// </summary>
	private string m_trailer;
	private bool m_skipValidation;
	private bool m_strictMode;
	private bool m_awaitingTerminator;
	private bool m_validateContent;
	private EdiValidator m_schema;
	private EdiTransactionSchema m_schemaTree;
	/// <summary>
	/// Cursor into m_schemaTree; while it is null, no positional alignment or position errors
	/// happen.
	/// </summary>
	private SchemaCursor m_grpPos;
	private ValidationSink m_errorListener;
	/// <summary>
	/// The constructor never assigns this, so it starts at 0, which turns off all trailer and
	/// content checks; Reset sets it to 1.
	/// </summary>
	private int m_nestLevel;
	/// <summary>
	/// Total counts line feeds and Count is the column within the current line.
	/// </summary>
	private Sample m_position;
	private StringBuilder m_currentSegmentData = new StringBuilder();
	/// <summary>
	/// Every character passed to ProcessCharacter is appended here; RawText returns it, and implied
	/// element headers copy it.
	/// </summary>
	private StringBuilder m_currentParseDetailsBuffer = new StringBuilder();
	/// <summary>
	/// Three nested counters. [0] counts segments in the current element, [1] counts elements since
	/// the last group or message start, and [2] counts groups in the current message.
	/// </summary>
	private int[] m_loopCnt = new int[3];
	private ParseState m_parser = new ParseState();
	private IEdiParser m_listener = null;
	/// <summary>
	/// Reused scratch segment: BeginRecord and HandleServiceHeader set only its tag to align the
	/// cursor by name.
	/// </summary>
	private EdiSegment m_lookupSegment = new EdiSegment();
	
	/// <summary> Creates a new parser that notifies the given listener of parsed events. </summary>
	public EdiInterchangeParser(IEdiParser listener)
	{
		m_listener = listener;
		m_parser.X(this);
		m_schema = null;
		m_errorListener = null;
		m_schemaTree = null;
		m_parseMode = 0;
		m_segmentCount = 0;
		m_position = new Sample();
		m_unaSeen = false;
		m_inMessage = false;
		m_inElement = false;
		m_skipValidation = false;
		m_strictMode = false;
		m_awaitingTerminator = false;
		m_trailer = "";
		m_validateContent = true;
		m_grpPos = null;
		// All three counters start at zero.
		ResetCounter(0);
		ResetCounter(1);
		ResetCounter(2);
	}
	
	/// <summary> Returns the reference of the transaction being processed. </summary>
	public string TransactionRef()
	{
		string reference = m_transactionRef;
		return reference;
	}
	
	/// <summary> Returns the reference of the group being processed. </summary>
	public string GroupRef()
	{
		string reference = m_groupRef;
		return reference;
	}
	
	/// <summary> Returns true when the service string advice has been handled. </summary>
	public bool IsUnaSeen()
	{
		bool seen = m_unaSeen;
		return seen;
	}
	
	public void SetUnaSeen(bool b)
	{
		m_unaSeen = b;
	}
	
	/// <summary> Assigns the grammar used by the parser. </summary>
	public void SetGrammar(EdiValidator grammar)
	{
		m_schema = grammar;
		
		// A grammar whose dkC() is above 0 gets a GrammarParseState. Replacing m_parser drops the
		// previous state's progress, so call this before input starts.
		if (HasStructureRules())
			m_parser = new GrammarParseState(m_schema);
		else
			m_parser = new ParseState();
		m_parser.X(this);
	}
	
	/// <summary> Assigns the transaction schema used to position segments. </summary>
	public void SetSchema(EdiTransactionSchema schemaTree)
	{
		m_schemaTree = schemaTree;
	}
	
	public void SetErrorListener(ValidationSink listener)
	{
		m_errorListener = listener;
	}
	
	public bool SkipValidation()
	{
		bool skip = m_skipValidation;
		return skip;
	}
	
	public void SetSkipValidation(bool b)
	{
		m_skipValidation = b;
	}
	
	public bool IsStrictMode()
	{
		bool strict = m_strictMode;
		return strict;
	}
	
	public void SetStrictMode(bool b)
	{
		m_strictMode = b;
	}
	
	public bool IsAwaitingTerminator()
	{
		bool awaiting = m_awaitingTerminator;
		return awaiting;
	}
	
	public void SetAwaitingTerminator(bool b)
	{
		m_awaitingTerminator = b;
	}
	
	public string Trailer()
	{
		string trailer = m_trailer;
		return trailer;
	}
	
	public void SetTrailer(string trailer)
	{
		m_trailer = trailer;
	}
	
	public bool ValidateContent()
	{
		bool validate = m_validateContent;
		return validate;
	}
	
	public void SetValidateContent(bool b)
	{
		m_validateContent = b;
	}
	
	/// <summary> Return the raw text gathered for the current segment. </summary>
	public string RawText()
	{
		string details;
		
		// Gives "" rather than an empty builder's text when nothing has been buffered.
		if (m_currentParseDetailsBuffer.Length > 0)
			details = m_currentParseDetailsBuffer.ToString();
		else
			details = "";
		
		return details;
	}
	
	public int NestLevel()
	{
		int level = m_nestLevel;
		return level;
	}
	
	public void SetNestLevel(int level)
	{
		m_nestLevel = level;
	}
	
	/// <summary> Resets the parser to its initial state. </summary>
	public void Reset()
	{
		// m_schema, m_errorListener, m_listener, m_skipValidation and m_validateContent are left
		// alone, so a reset parser keeps its grammar and settings.
		m_schemaTree = null;
		
		m_parseMode = 0;
		m_segmentCount = 0;
		m_position = new Sample();
		m_unaSeen = false;
		m_inMessage = false;
		m_inElement = false;
		m_strictMode = false;
		m_awaitingTerminator = false;
		m_trailer = "";
		m_grpPos = null;
		
		// Nest level 1 turns on the trailer and content checks.
		m_nestLevel = 1;
		
		m_parser.dkF();
		
		EdiUtility.ua(m_currentSegmentData, 0);
		EdiUtility.ua(m_currentParseDetailsBuffer, 0);
		
		ResetCounter(0);
		ResetCounter(1);
		ResetCounter(2);
		
		m_transactionRef = "";
		m_batchRef = "";
		m_groupRef = "";
	}
	
	/// <summary> Emits a message header when no segment has been found yet. </summary>
	public void StartSegment()
	{
		// Only before any header has been gathered, and only when the grammar's dkB() is false: it
		// emits an implied message header and skips header gathering.
		if (m_parseMode == 0 && !m_schema.dkB())
		{
			EmitMessageHeader();
			m_parseMode = 1;
		}
	}
	
	/// <summary> Closes any open message or element at the end of the data. </summary>
	public void FlushPending()
	{
		m_parser.dkx();
		// The else-if makes at most one trailer come from this call: an open message takes
		// precedence over an open element.
		if (m_inMessage && !m_schema.dkN())
		{
			EmitMessageTrailer();
		}
		else if (m_inElement && !m_schema.dkE())
		{
			EmitElementTrailer();
		}
	}
	
	public void ProcessCharacter(char val)
	{
		bool ok;
		
		// A line feed starts a new line, a carriage return leaves the column unchanged, and
		// anything else advances it. For "AB\r\nC", Total rises by one and Count ends at 1.
		if (val == '\n')
		{
			m_position.Total++;
			m_position.Count = 0;
		}
		else if (val != '\r')
		{
			m_position.Count++;
		}
		
		// buffer the character, so we can retrieve these details on parse errors
		m_currentParseDetailsBuffer.Append(val);
		
		ok = false;
		
		switch (m_parseMode)
		{
			case 0:
				ok = MatchSegmentStart(m_position, val);
				if (ok)
				{
					m_parseMode = 1;
				}
				break;
			
			case 1:
				// The grammar value picks the ParseState entry point; values 2 and 6 require
				// m_schema to actually be an EdiSchemaBuilder or a CompositeGrammar, or the cast
				// throws.
				if (m_schema.dkR() == 2)
				{
					m_parser.j(m_position, val, (EdiSchemaBuilder)(object)m_schema);
				}
				else if (m_schema.dkR() == 6)
				{
					m_parser.e(m_position, val, (CompositeGrammar)(object)m_schema);
				}
				else
				{
					m_parser.r(m_position, val);
				}
				break;
		}
	}
	
	/// <summary> Gathers the header segment of an interchange.
	/// Returns true once the header has been found and handled. </summary>
	public bool MatchSegmentStart(Sample foundLoc, char intro)
	{
		WriteOptions delimiters;
		EdiSegment control;
		char previous;
		EdiSegment find;
		EdiSegment header;
		
		// Whitespace and character 65279 are dropped only while nothing has been gathered, so they
		// are kept once a header has started.
		if (m_currentSegmentData.Length == 0 && (Char.IsWhiteSpace(intro) || intro == 65279))
		{
			return false;
		}
		
		m_currentSegmentData.Append(intro);
		
		if (m_schema.dkR() == 0)
		{
			// In branch 0 the header ends at 106 characters or, when awaiting a terminator, at a
			// line break or the first trailer character.
			if (m_currentSegmentData.Length >= 106)
			{
				EmitHeaderSegment(foundLoc);
				EdiUtility.ua(m_currentSegmentData, 0);
				return true;
			}
			if (IsAwaitingTerminator() && (intro == '\r' || intro == '\n' || (m_trailer.Length > 0 && intro == m_trailer[0])))
			{
				if (m_schema.dkR() == 0)
				{
					((ValidatingGrammar)(object)m_schema).dNC(true);
				}
				
				// The length passed is one less for a line break and unchanged for the trailer
				// character. For "ABC\r" it passes 3; for "ABC" plus a trailer character it passes
				// 4.
				EdiUtility.ua(m_currentSegmentData, m_currentSegmentData.Length - (m_trailer.Length > 0 && intro == m_trailer[0] ? 0 : 1));
				EmitHeaderSegment(foundLoc);
				EdiUtility.ua(m_currentSegmentData, 0);
				return true;
			}
		}
		else if (m_schema.dkR() == 7)
		{
			// Branch 7 ends the header at the delimiter from j().dkS() or at a line break.
			if (intro == m_schema.j().dkS() || intro == '\r' || intro == '\n')
			{
				EmitHeaderSegment(foundLoc);
				EdiUtility.ua(m_currentSegmentData, 0);
				return true;
			}
		}
		else if (m_schema.dkR() == 1)
		{
			// Branch 1 first waits for nine characters. If they start with "UNA" they are handed
			// to uk and discarded without handling a segment. Otherwise they stay as the start of
			// the header. Either way m_unaSeen becomes true, and later characters gather the
			// header until delimiters.q(intro) holds.
			if (m_unaSeen)
			{
				delimiters = m_schema.j();
				if (delimiters.q(intro))
				{
					control = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
					HandleSegment(control);
					m_parser.s(m_schema.j());
					EdiUtility.ua(m_currentSegmentData, 0);
					return true;
				}
			}
			else
			{
				if (m_currentSegmentData.Length == 9)
				{
					// the service string advice is handled once and dropped
					if (m_currentSegmentData.ToString().IndexOf("UNA", StringComparison.Ordinal) == 0)
					{
						m_schema.uk(foundLoc, m_currentSegmentData.ToString());
						EdiUtility.ua(m_currentSegmentData, 0);
					}
					m_unaSeen = true;
				}
				return false;
			}
		}
		else if (m_schema.dkR() == 3)
		{
			// In branch 3 a delimiter ends the header only if it is not the first character and
			// the character before it fails delimiters.y.
			previous = m_currentSegmentData.Length < 2 ? '\0' : m_currentSegmentData[m_currentSegmentData.Length - 2];
			delimiters = m_schema.j();
			if (delimiters.q(intro) && previous != 0 && !delimiters.y(previous))
			{
				find = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
				HandleSegment(find);
				m_parser.s(m_schema.j());
				EdiUtility.ua(m_currentSegmentData, 0);
				return true;
			}
			return false;
		}
		else if (m_schema.dkR() == 5)
		{
			// Branch 5 ends at '\r'. If no message is open and the tag is not a message header, an
			// implied message header is handled first.
			if (intro == '\r')
			{
				find = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
				if (!m_inMessage && !m_schema.M(find.dkT()))
				{
					EmitMessageHeader();
				}
				HandleSegment(find);
				m_parser.s(m_schema.j());
				m_parser.dka();
				EdiUtility.ua(m_currentSegmentData, 0);
				return true;
			}
		}
		else if (m_schema.dkR() == 2)
		{
			// Branches 2 and 6 end at '>' and '}'. If uk returns null the gathered text is still
			// reset, false is returned and mode stays 0.
			if (intro == '>')
			{
				header = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
				EdiUtility.ua(m_currentSegmentData, 0);
				if (header != null)
				{
					EdiSchemaBuilder builder = (EdiSchemaBuilder)(object)m_schema;
					SetUnaSeen(builder.G());
					HandleSegment(header);
					return true;
				}
			}
		}
		else if (m_schema.dkR() == 6)
		{
			if (intro == '}')
			{
				header = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
				EdiUtility.ua(m_currentSegmentData, 0);
				if (header != null)
				{
					CompositeGrammar grammar = (CompositeGrammar)(object)m_schema;
					SetUnaSeen(grammar.O());
					HandleSegment(header);
					return true;
				}
			}
		}
		
		// Any other grammar value never completes a header here.
		return false;
	}
	
	private void EmitHeaderSegment(Sample foundLoc)
	{
		EdiSegment find = m_schema.uk(foundLoc, m_currentSegmentData.ToString());
		HandleSegment(find);
		m_parser.s(m_schema.j());
	}
	
	private void SwitchSchema(EdiSegment find)
	{
		// The tree is cleared first, so BeginRecord builds a cursor only if the listener's
		// BeginRecord callback supplies a schema through SetSchema.
		m_schemaTree = null;
		string name = m_schema.dBk(find);
		BeginRecord(m_schema, name);
	}
	
	/// <summary> Moves the schema cursor to the position matching the segment. </summary>
	private void AlignCursor(EdiSegment find)
	{
		SchemaCursor candidate;
		ComplexElementDefinition definition;
		int previousIndex;
		
		// Without a cursor the segment keeps whatever definition it has.
		if (m_grpPos == null)
		{
			return;
		}
		
		candidate = null;
		// The cursor advances until it matches the segment. At a position where Nf() holds and the
		// repeat count ND() is below the limit G() (no limit when G() is 0 or less), a lookahead
		// candidate from NG() is stepped with NI(). A match ends the search early. With G()=2,
		// ND()=1 a lookahead is tried; with ND()=2 it is not.
		while (!m_grpPos.dNu(find))
		{
			if (m_grpPos.Nf() && (m_grpPos.G() <= 0 || m_grpPos.ND() < m_grpPos.G()))
			{
				candidate = m_grpPos.NG();
				while (!candidate.dNu(find))
				{
					if (!candidate.NI())
					{
						candidate = null;
						break;
					}
				}
				if (candidate != null)
				{
					break;
				}
			}
			
			// Sm is asked to report against the upcoming segment number only while c() is false
			// and checks are on.
			if (!m_grpPos.c() && NestLevel() != 0)
			{
				m_grpPos.Sm(m_errorListener, m_segmentCount + 1, find);
			}
			
			// When the cursor cannot step further, the loop is closed (firing OnLoopEnd if H() or
			// c()) and the cursor climbs to Ne(). Reaching null reports the segment as unexpected
			// and leaves m_grpPos null, so later segments skip alignment.
			if (!m_grpPos.NI())
			{
				if (m_grpPos.H() || m_grpPos.c())
				{
					OnLoopEnd();
				}
				m_grpPos = m_grpPos.Ne();
				if (m_grpPos == null)
				{
					ReportUnexpectedSegment(find);
					return;
				}
			}
		}
		
		// After a match, each position where P() or Nf() holds is announced as skipped and then
		// descended into. The first descent uses the lookahead candidate if one was found, and
		// every later one uses NG().
		while (m_grpPos.P() || m_grpPos.Nf())
		{
			OnSkippedSegment(m_grpPos.P() ? m_grpPos.I() : m_grpPos.M());
			m_grpPos.Nc();
			if (NestLevel() != 0)
			{
				m_grpPos.iB(m_errorListener, m_segmentCount + 1, m_grpPos.D(), find.ae(0), find.an(0));
			}
			if (candidate == null)
			{
				m_grpPos = m_grpPos.NG();
			}
			else
			{
				m_grpPos = candidate;
				candidate = null;
			}
		}
		
		definition = m_grpPos.NH();
		// The segment's number is set to the next count only while the definition calls run, then
		// the earlier number is restored.
		previousIndex = find.dkg();
		find.n(m_segmentCount + 1);
		if (!HasStructureRules() && NestLevel() != 0)
		{
			find.b(definition, m_errorListener);
		}
		find.G(definition);
		find.n(previousIndex);
		m_grpPos.Nc();
	}
	
	/// <summary> Handles a complete segment: tracks envelopes, counts and control numbers
	/// and notifies the listener. </summary>
	private void HandleSegment(EdiSegment find)
	{
		EdiException error;
		string tag;
		EdiValidator grammar;
		EdiSegment header;
		SchemaNode lastChild;
		
		// uk may return null, and a null segment is ignored.
		if (find == null)
		{
			return;
		}
		
		// The count rises before validation, so a segment that throws is still numbered and
		// counted.
		find.n(m_segmentCount = m_segmentCount + 1);
		try
		{
			if (find.dkh() == null)
			{
				find.G(m_schema.dBB(find.dkT()));
			}
			m_schema.dBS(find);
		}
		catch (EdiException ex)
		{
			error = ex;
			if (error.G() == 1101 && m_errorListener != null)
			{
				m_errorListener.T(10, EdiException.j(error), find.dkg(), find.dkT(), "024", "8", "1", find.dkN() + 1, find.ae(find.dkN() + 1), find.an(find.dkN() + 1));
			}
			else if (error.G() == 1103 && m_errorListener != null)
			{
				m_errorListener.T(12, EdiException.j(error), find.dkg(), find.dkT(), "014", "8", "8", find.dkN() + 1, find.ae(find.dkN() + 1), find.an(find.dkN() + 1));
			}
			else if (error.G() == 1104 && m_errorListener != null)
			{
				m_errorListener.T(12, EdiException.j(error), find.dkg(), find.dkT(), "015", "8", "9", find.dkN() + 1, find.ae(find.dkN() + 1), find.an(find.dkN() + 1));
			}
			else
			{
				if (error.G() == 1102)
				{
					try
					{
						if (m_errorListener != null)
						{
							m_errorListener.T(10, EdiException.j(error), find.dkg(), find.dkT(), "022", "8", "1", find.dkN() + 1, find.ae(find.dkN() + 1), find.an(find.dkN() + 1));
						}
						OnMessageStart(find);
					}
					catch (Exception)
					{
					}
				}
				throw;
			}
		}
		
		tag = find.dkT();
		// The tag tests run in this order and the first match wins: message header, message
		// trailer, group header, group trailer, element header, element trailer, otherwise a data
		// segment.
		if (m_schema.M(tag))
		{
			// A new message header closes a still-open message with an implied trailer unless the
			// grammar's dkN() says otherwise.
			if (m_inMessage && !m_schema.dkN())
			{
				EmitMessageTrailer();
			}
			m_inMessage = true;
			OnMessageStart(find);
			ResetCounter(2);
			ResetCounter(1);
			m_transactionRef = m_schema.dBR(find);
		}
		else if (m_schema.H(tag))
		{
			if (m_inElement && !m_schema.dkE())
			{
				EmitElementTrailer();
			}
			m_inMessage = false;
			OnMessageEnd(find);
			if (NestLevel() != 0)
			{
				// Runs only when checks are on. Counter 2 is compared, falling back to counter 1
				// when no groups were seen; afterwards all references clear and mode 0 makes the
				// next characters gather a new header.
				CheckSegmentCount(3, find, 2);
				CheckControlNumber(4, find, m_transactionRef);
			}
			m_transactionRef = "";
			m_batchRef = "";
			m_groupRef = "";
			m_parseMode = 0;
		}
		else if (m_schema.n(tag))
		{
			OnGroupStart(find);
			ResetCounter(1);
			IncrementCounter(2);
			// Cleared first, so a 1011 failure while reading the reference leaves it "" while
			// parsing continues; other failures are rethrown.
			m_batchRef = "";
			try
			{
				m_batchRef = m_schema.dBT(find);
			}
			catch (EdiException ex)
			{
				error = ex;
				if (error.G() == 1011)
				{
					if (m_errorListener != null)
					{
						m_errorListener.T(10, EdiException.j(error), find.dkg(), find.dkT(), "024", "8", "1", find.dkN() + 1, find.ae(find.dkN() + 1), find.an(find.dkN() + 1));
					}
				}
				else
				{
					throw;
				}
			}
		}
		else if (m_schema.I(tag))
		{
			if (m_inElement && !m_schema.dkE())
			{
				EmitElementTrailer();
			}
			OnGroupEnd(find);
			if (NestLevel() != 0)
			{
				CheckSegmentCount(2, find, 1);
				CheckControlNumber(5, find, m_batchRef);
			}
		}
		else if (m_schema.V(tag))
		{
			if (m_inElement && !m_schema.dkE())
			{
				EmitElementTrailer();
			}
			m_inElement = true;
			// The schema is switched for every element header except "TXS" while a tree is already
			// loaded.
			if (!tag.Equals("TXS") || m_schemaTree == null)
			{
				SwitchSchema(find);
			}
			if (m_grpPos != null && find.dkh() == null)
			{
				find.G(m_grpPos.NH());
				m_grpPos.f();
			}
			OnElementStart(find);
			ResetCounter(0);
			IncrementCounter(1);
			// dkJ() takes precedence over m_schema when it is non-null. When dkQ() is true the
			// element header itself counts as its first segment.
			grammar = m_schema.dkJ() != null ? m_schema.dkJ() : m_schema;
			if (grammar.dkQ())
			{
				IncrementCounter(0);
			}
			m_groupRef = m_schema.dBl(find);
		}
		else if (m_schema.f(tag))
		{
			// An element trailer closes every loop level where H() or c() holds before the element
			// ends.
			while (m_grpPos != null && (m_grpPos.H() || m_grpPos.c()))
			{
				OnLoopEnd();
				m_grpPos = m_grpPos.Ne();
			}
			m_inElement = false;
			if (tag.Equals("TXE"))
			{
				m_schemaTree = null;
			}
			OnElementEnd(find);
			// When dkE() is true the element trailer counts toward the segments it checks.
			if (m_schema.dkE())
			{
				IncrementCounter(0);
			}
			if (NestLevel() != 0)
			{
				CheckSegmentCount(1, find, 0);
				CheckControlNumber(6, find, m_groupRef);
			}
		}
		else
		{
			// A data segment outside an element, unless dkQ() is true, gets an implied element
			// header built from the buffered raw text. That header is handled recursively first,
			// and then the data segment is aligned and validated again.
			if (!m_inElement && !m_schema.dkQ())
			{
				// a data segment outside an element gets an implied header
				header = new EdiSegment(m_position.Total, m_position.Count);
				header.U(0, m_currentParseDetailsBuffer.ToString());
				m_schema.Tv(null, find.dkT(), header);
				header.c(m_schema.t());
				HandleSegment(header);
				if (m_grpPos != null && find.dkh() == null)
				{
					AlignCursor(find);
					m_schema.dBS(find);
				}
			}
			IncrementCounter(0);
			OnSegmentHandled(find);
			if (m_grpPos != null && NestLevel() != 0)
			{
				if (HasStructureRules() && find.dkh() != null)
				{
					find.b(find.dkh(), m_errorListener);
				}
				m_grpPos.iB(m_errorListener, find.dkg(), find.dkT(), find.ae(0), find.an(0));
			}
			// With a loaded tree of more than two top children, a data segment matching a
			// childless last node of type 1 (per EdiUtility.uR) closes the element with an implied
			// trailer.
			if (m_inElement && !m_schema.dkE() && m_schemaTree != null && ((SchemaNode)m_schemaTree).GetChildCount() > 2)
			{
				lastChild = ((SchemaNode)m_schemaTree).GetChild(((SchemaNode)m_schemaTree).GetChildCount() - 1);
				if (lastChild.GetNodeType() == 1 && lastChild.GetChildCount() <= 0 && EdiUtility.uR(lastChild.GetNodeName(), tag))
				{
					EmitElementTrailer();
				}
			}
		}
		
		if (NestLevel() != 0)
		{
			// Content checks are skipped only for a "TXE" segment with dkN() of 0.
			if (!(find.dkT().Equals("TXE") && find.dkN() == 0))
			{
				find.D(m_strictMode);
				find.G(m_errorListener, m_validateContent);
				if (m_skipValidation)
				{
					find.aH(m_errorListener);
				}
			}
		}
		EdiUtility.ua(m_currentParseDetailsBuffer, 0);
	}
	
	private void IncrementCounter(int idx)
	{
		m_loopCnt[idx] = m_loopCnt[idx] + 1;
	}
	
	private void ResetCounter(int idx)
	{
		m_loopCnt[idx] = 0;
	}
	
	private int GetCounter(int idx)
	{
		int count = m_loopCnt[idx];
		return count;
	}
	
	/// <summary> Compares the count given in a trailer with the counted segments. </summary>
	private void CheckSegmentCount(int code, EdiSegment find, int counter)
	{
		FieldCursor field;
		int actual;
		int expected;
		string message;
		
		// A trailer with dkN() of 0 or less is not checked. Otherwise the count is read from field
		// 0. For a message with no groups and three elements, counter 2 is 0, so the trailer must
		// say 3.
		if (find.dkN() <= 0)
		{
			return;
		}
		
		field = find.H(0);
		actual = field.GetCurrentNumber();
		expected = GetCounter(counter);
		if (counter == 2 && GetCounter(2) == 0)
		{
			expected = GetCounter(1);
		}
		if (actual != expected)
		{
			message = field.GetEffectiveText() + " has an invalid total count number. Actual count was " + GetCounter(counter);
			ReportError(code, find, message, "000", "8", "7");
		}
	}
	
	/// <summary> Compares the control number in a trailer with the one of its header. </summary>
	private void CheckControlNumber(int code, EdiSegment find, string expected)
	{
		EdiValidator grammar = m_schema.dkJ() != null ? m_schema.dkJ() : m_schema;
		string actual;
		FieldCursor field;
		string message;
		
		// Only when the grammar's dku() is true. A failure while reading leaves actual as "" (or
		// field null), and the message then names the segment's dkR().
		if (!grammar.dku())
		{
			return;
		}
		
		actual = "";
		field = null;
		try
		{
			actual = m_schema.dBu(find);
			field = find.H(1);
		}
		catch (Exception)
		{
		}
		if (!expected.Equals(actual))
		{
			message = (field == null ? find.dkR() : field.GetEffectiveText()) + " has an invalid control number. Expected value was: " + expected;
			// A message trailer mismatch uses "001" and group or element mismatches use "000".
			ReportError(code, find, message, code == 4 ? "001" : "000", "8", "7");
		}
	}
	
	private void ReportError(int code, EdiSegment find, string message, string errorCode, string category, string detail)
	{
		if (m_errorListener != null)
		{
			m_errorListener.T(code, message, find.dkg(), find.dkT(), errorCode, category, detail, 0, find.ae(0), find.an(0));
		}
	}
	
	private bool HasStructureRules()
	{
		bool result = m_schema != null && m_schema.dkC() > 0;
		return result;
	}
	
	private void EmitElementTrailer()
	{
		EdiSegment find = new EdiSegment(m_position.Total, m_position.Count);
		// An implied element trailer carries counter 0 as its count.
		m_schema.ha(null, find, find, GetCounter(0));
		find.c(m_schema.K());
		HandleSegment(find);
	}
	
	private void EmitMessageHeader()
	{
		EdiSegment find = new EdiSegment(m_position.Total, m_position.Count);
		m_schema.dBN(find);
		find.c(m_schema.b());
		HandleSegment(find);
	}
	
	private void EmitMessageTrailer()
	{
		EdiSegment find = new EdiSegment(m_position.Total, m_position.Count);
		// Same fallback as CheckSegmentCount: groups if any were counted, otherwise elements.
		m_schema.Tz(find, find, GetCounter(2) == 0 ? GetCounter(1) : GetCounter(2));
		find.c(m_schema.c());
		HandleSegment(find);
	}
	
	/// <summary> Marks a segment that has no place in the current schema. </summary>
	private void ReportUnexpectedSegment(EdiSegment find)
	{
		string message;
		bool found;
		SchemaCursor probe;
		
		message = "The " + (m_segmentCount + 1) + "th segment with tag " + find.dkT();
		if (m_schemaTree != null)
		{
			found = false;
			// A fresh cursor scans the whole tree from the root. Finding the tag anywhere means
			// the segment is out of order; otherwise the tag is undefined.
			probe = new SchemaCursor((SchemaCursor)null, (SchemaNode)m_schemaTree, 0);
			while (probe != null && !(found = probe.dNu(find)))
			{
				if (probe.P() || probe.Nf())
				{
					probe = probe.NG();
				}
				else
				{
					while (probe != null && !probe.NI())
					{
						probe = probe.Ne();
					}
				}
			}
			
			if (found)
			{
				message = message + " is not in a valid position in the specified schema (" + m_schemaTree.G() + " " + m_schemaTree.U() + "). This may indicate that the input file contains segments that are out of order.";
			}
			else
			{
				message = message + " is not defined in the specified schema (" + m_schemaTree.G() + " " + m_schemaTree.U() + ").";
			}
		}
		else
		{
			message += " is not defined in the specified schema.";
		}
		// The error is attached to the segment rather than thrown.
		find.I(new EdiException(1004, message));
	}
	
	public void OnMessageStart(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnMessageStart(find);
		}
	}
	
	public void OnMessageEnd(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnMessageEnd(find);
		}
	}
	
	public void OnGroupStart(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnGroupStart(find);
		}
	}
	
	public void OnGroupEnd(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnGroupEnd(find);
		}
	}
	
	public void OnElementStart(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnElementStart(find);
		}
	}
	
	public void OnElementEnd(EdiSegment find)
	{
		if (m_listener != null)
		{
			m_listener.OnElementEnd(find);
		}
	}
	
	public void OnSkippedSegment(string tag)
	{
		if (m_listener != null)
		{
			m_listener.OnSkippedSegment(tag);
		}
	}
	
	public void OnLoopEnd()
	{
		if (m_listener != null)
		{
			m_listener.OnLoopEnd();
		}
	}
	
	public void OnSegmentHandled(EdiSegment find)
	{
		// Handled data segments go to the listener's InjectSegment. If the listener is an
		// EdiInterchangeParser, that feeds its HandleSegment.
		if (m_listener != null)
		{
			m_listener.InjectSegment(find);
		}
	}
	
	public void InjectSegment(EdiSegment find)
	{
		HandleSegment(find);
	}
	
	/// <summary> Starts a new record and positions the schema cursor at its start. </summary>
	public void BeginRecord(EdiValidator grammar, string name)
	{
		if (m_listener != null)
		{
			m_listener.BeginRecord(grammar, name);
		}
		// The cursor is always dropped. It is rebuilt at the root only with a tree, and aligned by
		// the record name only when outside an element and dkQ() is false.
		m_grpPos = null;
		if (m_schemaTree != null)
		{
			m_grpPos = new SchemaCursor((SchemaCursor)null, (SchemaNode)m_schemaTree, 0);
			if (!m_inElement && !m_schema.dkQ())
			{
				m_lookupSegment.e(null);
				m_lookupSegment.c(name);
				AlignCursor(m_lookupSegment);
				m_parser.dBJ(m_lookupSegment.dkh());
			}
		}
	}
	
	/// <summary> Handles a service header tag found by the segment parser. </summary>
	public void HandleServiceHeader(string tag)
	{
		WriteOptions delimiters;
		ComplexElementDefinition definition;
		
		// In branch 5, an "FHS", "BHS" or "MSH" tag restarts header gathering with the tag and
		// delimiter preloaded. Mode 0 then lets MatchSegmentStart finish that segment at '\r'.
		if (m_schema.dkR() == 5 && (EdiUtility.uR(tag, "FHS") || EdiUtility.uR(tag, "BHS") || EdiUtility.uR(tag, "MSH")))
		{
			delimiters = m_schema.j();
			EdiUtility.ua(m_currentParseDetailsBuffer, 0);
			EdiUtility.ua(m_currentSegmentData, 0);
			m_currentSegmentData.Append(tag);
			m_currentSegmentData.Append(delimiters.dkl());
			m_parseMode = 0;
		}
		else
		{
			// A definition found by tag is used directly. Otherwise, with a cursor and structure
			// rules, the tag is aligned through the cursor; failing both, the parser gets null.
			definition = m_schema.dBB(tag);
			if (definition != null)
			{
				m_parser.dBJ(definition);
			}
			else if (m_grpPos != null && m_schema.dkC() > 0)
			{
				m_lookupSegment.e(null);
				m_lookupSegment.c(tag);
				AlignCursor(m_lookupSegment);
				m_parser.dBJ(m_lookupSegment.dkh());
			}
			else
			{
				m_parser.dBJ(null);
			}
		}
	}
	
	public void ResolvePosition(EdiSegment find)
	{
		// Segments that already have a definition keep it and the cursor does not move.
		if (find.dkh() == null)
		{
			AlignCursor(find);
		}
	}
}
}
