/*
 * Streams EDI text out one segment at a time, tracking nesting in state: 0 with nothing open, 1
 * inside an interchange, 2 inside a functional group, 3 inside a transaction. Callers open levels
 * with StartInterchange, StartFunctionalGroup and StartTransaction, which first close any deeper
 * open level. They add segments with AddSegment, fill them through the element, component and
 * repeat calls, and close levels with the End methods, which write trailers from the stored header
 * nodes and counters. Only one segment is pending in currentSegment, and the active dialect
 * formats it when the next segment, loop or level change arrives. Output goes to a file, an
 * in-memory sink or no stream, and every chunk this class writes is also passed to the listener.
 */
using System;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
	internal class EdiStreamWriter : X12Options
	{
		//data members
		private int segmentSuffix = 0;
		/// <summary>
		/// File write mode, kept in 0..2 by SetValidationLevel2; with 0, OpenOutput refuses an
		/// existing file, and 2 passes true as FileOutputStream's second argument.
		/// </summary>
		private int fileWriteMode = 0;
		/// <summary>
		/// Set once the BuildHeader line is written, so StartInterchange emits it once per output;
		/// SetOutputFileName and ResetAll clear it.
		/// </summary>
		private bool headerWritten = false;
		/// <summary>
		/// Nesting level 0..3 as set by the Start methods; the delimiter and suffix setters only
		/// act while it is 0.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Level that was current when the transaction opened; EndTransaction restores it and
		/// EndInterchange uses it to decide whether a group also needs closing.
		/// </summary>
		private int previousState = 0;
		/// <summary>
		/// Groups opened since output was opened; passed to the interchange trailer, with
		/// transactionCount used instead when it is 0.
		/// </summary>
		private int groupCount = 0;
		/// <summary>
		/// Transactions since the last group start, passed to the group trailer.
		/// </summary>
		private int transactionCount = 0;
		/// <summary>
		/// Segments in the open transaction, counting its header when one is written and the
		/// trailer itself.
		/// </summary>
		private int segmentCount = 0;
		/// <summary>
		/// Running number that BeginSegment assigns to each segment, restarting at 0 whenever
		/// ResetCounters runs.
		/// </summary>
		private int segmentSequence = 0;
		/// <summary>
		/// Position of the next element in the pending segment; EndElement advances it and
		/// WriteCurrentSegment resets it to 0.
		/// </summary>
		private int elementIndex = 0;
		/// <summary>
		/// Last written component index; -1 means none yet, so the next WriteComponent targets
		/// index 0.
		/// </summary>
		private int componentIndex = 0;
		private int subComponentIndex = 0;
		/// <summary>
		/// True between StartElement and EndElement; StartRepeatElement uses it to decide whether
		/// to step back to the element just ended.
		/// </summary>
		private bool elementOpen = false;
		/// <summary>
		/// Loop names pushed by StartLoop and popped from the end by EndLoop; each StartTransaction
		/// creates a new list.
		/// </summary>
		private NodeList loopStack;
		/// <summary>
		/// Segment being built and not yet written; null when nothing is pending.
		/// </summary>
		private ControlNode currentSegment;
		/// <summary>
		/// Header nodes are kept after they are written so the matching trailer can be built from
		/// them and CheckControlSegment can recognise them.
		/// </summary>
		private ControlNode interchangeHeader;
		private ControlNode groupHeader;
		private ControlNode transactionHeader;
		/// <summary>
		/// Loop found by FindLoop for the open transaction; when it is null, AddSegment builds
		/// segments without a definition.
		/// </summary>
		private EdiLoop transactionSchema;
		private bool includeUna;
		private bool transactionOnly;
		private bool includeEmptyElements;
		private bool expandQualifierValues;
		private string controllingAgency;
		private string characterEncoding;
		private bool crossFieldValidationEnabled;
		private bool fieldDatatypeValidationEnabled;
		private bool skipMemoryStream;
		/// <summary>
		/// Read from the EdifactStandard rule at StartInterchange for standard 6 and passed to the
		/// JSON writer when a loop opens.
		/// </summary>
		private string rootPath = "";
		private string outputFileName = "";
		/// <summary>
		/// Receives the contents of an in-memory sink when CloseOutput releases it.
		/// </summary>
		private TextBuilder outputText = new TextBuilder();
		/// <summary>
		/// Null when no file name is set and the memory stream is skipped; bytes then reach only
		/// the listener.
		/// </summary>
		private ByteStream outputStream = null;
		/// <summary>
		/// Decided in OpenOutput; when true, CloseOutput releases the stream and sets it to null.
		/// </summary>
		private bool closeStreamOnFinish = false;
		private IEdiComponent listener = null;
		/// <summary>
		/// Used for standard 6 loops and segment formatting; ResetAll creates a new one.
		/// </summary>
		private JsonReader jsonWriter = null;
		private bool closeStreamAfterInterchange = false;

		//CLASS_CONSTRUCTOR
		public EdiStreamWriter(object component, object settings) : base(settings)
		{
			// Only a component implementing IEdiComponent becomes the listener; otherwise errors,
			// issues and written bytes are not forwarded.
			bool flag = component == null || !(component is IEdiComponent);
			if (!flag)
			{
				this.listener = (IEdiComponent)component;
			}

			//general things
			this.ResetAll();

			// These defaults are applied after ResetAll, which does not touch them, so a later
			// Reset keeps whatever a caller has set since.
			this.SetCharacterEncoding("ascii");
			this.SetIncludeEmptyElements(true);
			this.SetTransactionOnly(false);
			this.SetExpandQualifierValues(false);
			this.SetControllingAgency("UN");
			this.SetFieldDatatypeValidationEnabled(false);
			this.SetCrossFieldValidationEnabled(false);
			this.SetCloseStreamAfterInterchange(false);
			this.SetIncludeUna(true);
			this.SetSkipMemoryStream(false);
		}

		public override void Finish(bool value)
		{
			try
			{
				// Output is closed only when value is true, which writes trailers for any open
				// levels through CloseOutput; every exception is swallowed.
				bool flag = !value;
				if (!flag)
				{
					this.CloseOutput();
				}
			}
			catch (Exception)
			{
				//suppress non-critical errors
			}
		}

		public bool IsRepetitionSeparatorFlag()
		{
			// Returns the cross-field validation setting, which ReadSetting reports for
			// CrossFieldValidationEnabled and WriteCurrentSegment checks before running
			// cross-field checks.
			bool result = this.crossFieldValidationEnabled;
			return result;
		}
		public void SetCrossFieldValidationEnabled(bool value)
		{
			crossFieldValidationEnabled = value;
		}
		public bool GetFieldDatatypeValidationEnabled()
		{
			bool result = this.fieldDatatypeValidationEnabled;
			return result;
		}
		public void SetFieldDatatypeValidationEnabled(bool value)
		{
			fieldDatatypeValidationEnabled = value;
		}
		public int GetValidationLevel2()
		{
			int result = fileWriteMode;
			return result;
		}
		public void SetValidationLevel2(int value)
		{
			fileWriteMode = value;
			// Values outside 0..2 fall back to 0; for example, 3 or -1 both become 0.
			bool flag = fileWriteMode < 0 || fileWriteMode > 2;
			if (!flag)
			{
				return;
			}
			fileWriteMode = 0; //the default
		}

		public bool GetTransactionOnly()
		{
			bool result = this.transactionOnly;
			return result;
		}
		public void SetTransactionOnly(bool value)
		{
			transactionOnly = value;
		}
		public bool GetIncludeEmptyElements()
		{
			bool result = this.includeEmptyElements;
			return result;
		}
		public void SetIncludeEmptyElements(bool value)
		{
			includeEmptyElements = value;
		}
		public bool GetExpandQualifierValues()
		{
			bool result = this.expandQualifierValues;
			return result;
		}
		public void SetExpandQualifierValues(bool value)
		{
			expandQualifierValues = value;
		}
		public string GetControllingAgency()
		{
			string result = this.controllingAgency;
			return result;
		}
		public void SetControllingAgency(string value)
		{
			controllingAgency = value;
		}
		public string GetCharacterEncoding()
		{
			string result = this.characterEncoding;
			return result;
		}
		public void SetCharacterEncoding(string value)
		{
			characterEncoding = value;
		}
		public void SetOutputFileName(string value)
		{
			this.outputFileName = value;
			// Clearing headerWritten lets the next StartInterchange write the header line again,
			// into the new file.
			headerWritten = false;
		}
		public int GetSegmentSuffix()
		{
			int result = this.segmentSuffix;
			return result;
		}
		public void SetSegmentSuffix(int value)
		{
			// Ignored unless nothing is open, so the line ending cannot change partway through an
			// output.
			if (!(state == 0))
			{
				return;
			}
			this.segmentSuffix = value;
		}
		public bool GetIncludeUna()
		{
			bool result = this.includeUna;
			return result;
		}
		public void SetIncludeUna(bool value)
		{
			includeUna = value;
		}
		public void SetHeaderWritten(bool value)
		{
			// Setting true before StartInterchange suppresses the header line; false makes it be
			// written again.
			headerWritten = value;
		}
		public void ApplyStandardFlag(bool value)
		{
			GsRule gsRule = null;
			EdifactStandard edifact = null;
			// The flag reaches the active rule only for standards 2 and 6 and only when a rule
			// exists; other standards ignore it.
			bool flag = GetStandard() != 2 || GetActiveRule() == null;
			if (!flag)
			{
				gsRule = (GsRule)GetActiveRule();
				gsRule.i(value);
			}
			flag = GetStandard() != 6 || GetActiveRule() == null;
			if (!flag)
			{
				edifact = (EdifactStandard)GetActiveRule();
				edifact.p(value);
			}
		}

		public bool GetCloseStreamAfterInterchange()
		{
			bool result = closeStreamAfterInterchange;
			return result;
		}
		public void SetCloseStreamAfterInterchange(bool value)
		{
			closeStreamAfterInterchange = value;
		}
		public void SetSkipMemoryStream(bool value)
		{
			skipMemoryStream = value;
		}
		public void Reset()
		{
			this.ResetAll();
		}

		public void StartInterchange(string name)
		{
			EdiDialect dialect = GetActiveRule();
			EdiException error = null;
			// Closing every open level first writes their trailers and returns state to 0, the
			// only state in which OpenOutput acts.
			CloseToLevel(0);
			// For standard 6 the rule's J value becomes the root path used by later JSON loop
			// output.
			if (this.GetStandard() == 6)
			{
				rootPath = ((EdifactStandard)dialect).J;
			}

			try
			{
				OpenOutput();
				if (this.GetStandard() != 2)
				{
					// Outside standard 2, a '\0' segment delimiter, as GetSegmentDelimiter reads
					// it, is rejected unless a suffix is set or GetMaxDepth is positive.
					if (this.GetCurrentSegment().i() == 0 && this.segmentSuffix == 0 && dialect.GetMaxDepth() <= 0)
					{
						throw new EdiException(1010, "Suffix is required when segment delimiter is empty.");
					}
				}
				dialect.SetCurrentName(name);
				// The header line is written once and only when includeUna is on; WriteLine
				// appends the segment suffix after it.
				if (includeUna && !headerWritten)
				{
					headerWritten = true;
					this.WriteLine(dialect.BuildHeader());
				}
				// State becomes 1 before the header segment is built, so later calls see an open
				// interchange.
				this.state = 1;
				// The interchange header node exists only when AllowsRepeats is true; it stays
				// pending until the next level or segment call writes it, and EndInterchange
				// builds the trailer from it.
				if (dialect.AllowsRepeats())
				{
					this.interchangeHeader = new ControlNode();
					dialect.OpenInterchange(this.interchangeHeader);
					this.BeginSegment(this.interchangeHeader);
				}

				// Resets the group count that the interchange trailer will use.
				this.groupCount = 0;
			}
			catch (EdiException ex)
			{
				// The error is reported to the listener in finally and then rethrown, so both the
				// listener and the caller see it.
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					this.OnError(error.G(), error.D());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}

		public void StartFunctionalGroup()
		{
			EdiException error = null;
			EdiDialect dialect = GetActiveRule();
			// Closes an open transaction or group but keeps the interchange as the parent.
			CloseToLevel(1);
			try
			{
				OpenOutput();
				// Writes the pending segment, normally the interchange header, except for standard
				// 5 at interchange level when the segment's V() is not positive; BeginSegment then
				// replaces that segment without writing it.
				if (!(this.currentSegment == null) && !(this.state == 1 && this.GetStandard() == 5 && !(this.currentSegment.V() > 0)))
				{
					this.WriteCurrentSegment();
				}
				this.state = 2;
				this.groupHeader = new ControlNode();
				dialect.OpenGroup(this.groupHeader);
				this.BeginSegment(this.groupHeader);
				// Starts this group's transaction count at 0 and counts the group for the
				// interchange trailer.
				this.transactionCount = 0;
				this.groupCount++;
			}
			catch (EdiException ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					this.OnError(error.G(), error.D());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}

		//SEGMENT EVENTS
		public void StartTransaction(string name)
		{
			EdiException error = null;
			EdiDialect dialect = GetActiveRule();
			// Closes an open transaction, leaving any group or interchange open as the parent.
			CloseToLevel(2);
			string message;

			try
			{
				OpenOutput();
				if (!(this.currentSegment == null) && !(this.state == 1 && this.GetStandard() == 5 && !(this.currentSegment.V() > 0)))
				{
					this.WriteCurrentSegment();
				}
				//find schema
				this.transactionSchema = FindLoop(name);
				// A missing schema is reported with code 1005 but does not stop the transaction;
				// later segments are then built without definitions.
				if (this.transactionSchema == null)
				{
					message = "Could not find schema for transaction set " + name;
					this.OnError(1005, message);
				}
				// Remembers whether the transaction sits directly under the interchange or inside
				// a group, so closing it returns to that level.
				this.previousState = this.state;
				this.state = 3;

				if (dialect.SupportsHeader())
				{
					this.transactionHeader = new ControlNode();
					// The controlling agency setting is given to the dialect before the
					// transaction header is built.
					if (dialect.GetDialectId() == 1)
					{
						((EdifactDialect)dialect).IsSecondTag(this.GetControllingAgency());
					}
					else if (dialect.GetDialectId() == 2)
					{
						((GsRule)dialect).H(this.GetControllingAgency());
					}
					dialect.WriteSegment(this.transactionSchema, name, this.transactionHeader);
					this.BeginSegment(this.transactionHeader);
					// The header counts as the first segment; for example, a header, four
					// AddSegment calls and the trailer give a trailer count of 6.
					this.segmentCount = 1;
				}
				else
				{
					this.segmentCount = 0;
				}

				this.transactionCount++;
				// Loops never carry across transactions, because each transaction gets a new list.
				this.loopStack = new NodeList();
			}
			catch (EdiException ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					this.OnError(error.G(), error.D());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}
		public void AddSegment(string tag, string name, string id, bool force)
		{
			// TA1 is accepted only at interchange level, so it is rejected inside a group or
			// transaction.
			if (tag.Equals("TA1"))
			{
				if (this.state != 1)
				{
					throw EdiStrings.i("Cannot create a new TA1 segment before creating a interchange first.");
				}
			}
			else
			{
				// Other tags need an open transaction unless force is set.
				if (!(this.state == 3 || force))
				{
					throw EdiStrings.i("Cannot create a new segment before creating a transaction first.");
				}
			}

			// Writes the previous segment first, so each segment is written when the next one
			// begins.
			if (!(this.currentSegment == null))
			{
				this.WriteCurrentSegment();
			}

			if (!(this.transactionSchema == null))
			{
				// The definition is looked up in the transaction schema first and then in the
				// dialect's GetGroupFor; if both fail, an exception is thrown.
				SegmentDefinition definition = this.transactionSchema.t(tag);
				if (definition == null)
				{
					definition = this.GetActiveRule().GetGroupFor(tag);
				}

				if (definition == null)
				{
					throw EdiStrings.B(tag);
				}

				ControlNode segment = new ControlNode();
				segment.V(definition);
				// Name and id are applied only when EdiStrings.D returns false for them.
				if (!EdiStrings.D(name))
				{
					segment.C(name);
				}

				if (!EdiStrings.D(id))
				{
					segment.D(id);
				}

				this.BeginSegment(segment);
			}
			else
			{
				ControlNode segment = new ControlNode();
				// Without a schema, the node is named from name, or from tag when
				// EdiStrings.D(name) is true.
				segment.C(EdiStrings.D(name) ? tag : name);
				if (!EdiStrings.D(id))
				{
					segment.D(id);
				}

				this.BeginSegment(segment);
			}
			// Every added segment, TA1 included, counts toward the transaction trailer's segment
			// count.
			this.segmentCount++;
		}

		public void Flush()
		{
			// Writes the pending segment now instead of waiting for the next segment or level
			// change.
			WriteCurrentSegment();
		}

		public void EndTransaction()
		{
			WriteCurrentSegment();

			EdiDialect dialect = GetActiveRule();
			// The trailer is written only while a transaction is open and the dialect
			// ChecksCounts; the count is incremented first, so the trailer counts itself.
			if (this.state == 3 && dialect.ChecksCounts())
			{
				this.segmentCount++;
				this.currentSegment = new ControlNode();
				dialect.WriteThirdRow(this.transactionSchema, this.transactionHeader, this.currentSegment, this.segmentCount);
				this.WriteCurrentSegment();
			}

			// Clearing the schema makes later segments outside a transaction use the branch
			// without a definition.
			this.transactionSchema = null;
			this.transactionHeader = null;

			// In transaction-only mode there is no enclosing level, so state drops to 0 and the
			// output is closed after each transaction.
			bool flag = this.GetTransactionOnly();
			if (flag)
			{
				this.state = 0;
				this.CloseOutput();
			}
			else
			{
				this.state = this.previousState;
			}
		}

		public void EndFunctionalGroup()
		{
			WriteCurrentSegment();

			// An open transaction is closed first; its previousState then determines whether state
			// becomes 2.
			bool flag = this.state == 3;
			if (flag)
			{
				this.EndTransaction();
			}

			// Fails when no group is open, including when the closed transaction sat directly
			// under the interchange.
			flag = this.state == 2;
			if (!flag)
			{
				throw EdiStrings.i("There is no open functional group");
			}
			EdiDialect dialect = this.GetActiveRule();
			// Dialect 5 writes no group trailer; others build it from the group header and this
			// group's transaction count.
			flag = dialect.GetDialectId() != 5;
			if (flag)
			{
				this.currentSegment = new ControlNode();
				dialect.WriteSecondRow(this.groupHeader, this.currentSegment, this.transactionCount);
				this.WriteCurrentSegment();
			}
			this.state = 1;
			this.groupHeader = null;
		}

		public void EndInterchange()
		{
			WriteCurrentSegment();

			// Closes any group or transaction still open so their trailers come before the
			// interchange trailer.
			bool flag = this.state == 2;
			if (flag)
			{
				this.EndFunctionalGroup();
			}
			else if (this.state == 3)
			{
				// When the transaction was inside a group, EndFunctionalGroup closes the
				// transaction and then the group.
				if (this.previousState == 2)
				{
					this.EndFunctionalGroup();
				}
				else
				{
					this.EndTransaction();
				}
			}
			EdiDialect dialect = this.GetActiveRule();
			// The trailer is written only if state is back at 1 and the dialect HasTrailer; for
			// example, 2 groups give a count of 2, while no groups and 3 transactions give 3.
			flag = this.state != 1 || !dialect.HasTrailer();
			if (!flag)
			{
				this.currentSegment = new ControlNode();
				dialect.WriteTagRow(this.interchangeHeader, this.currentSegment, (this.groupCount == 0 ? this.transactionCount : this.groupCount));
				this.WriteCurrentSegment();
			}
			this.state = 0;
			this.interchangeHeader = null;

			// Closing output here ends the file or memory capture for this interchange.
			this.CloseOutput();
		}

		public void SetValue(string value, bool previous)
		{
			// With previous set, the target is the element just ended, since EndElement already
			// advanced elementIndex; for example, after writing element 3, index is 4 and 3 is
			// named.
			int index = previous ? this.elementIndex - 1 : this.elementIndex;
			FieldRepetitions field = null;
			bool flag = index >= this.currentSegment.V();
			if (!flag)
			{
				field = this.currentSegment.i(index);
			}
			// A missing entry at that index is created with EC before the name is set.
			if (field == null)
			{
				this.currentSegment.EC(index);
				field = this.currentSegment.i(index);
			}
			field.SetElementName(value);
		}

		public void StartLoop(string name)
		{
			// Loops exist only inside a transaction; the pending segment is written first so it
			// stays outside the loop.
			bool flag = this.state != 3;
			if (flag)
			{
				throw EdiStrings.i("Cannot start a loop before creating a transaction first.");
			}

			flag = this.currentSegment == null;
			if (!flag)
			{
				this.WriteCurrentSegment();
			}

			this.loopStack.Add((object)name);

			// For standard 2, when y(name, "*") is non-zero, the loop is opened as a tag line;
			// EndLoop writes the closing tag under the same test.
			if (this.GetStandard() == 2 && this.y(name, "*") != 0)
			{
				string tag = "<" + name + " type=\"Loop\">";
				this.WriteLine(tag);
			}

			// For standard 6, the same test opens a JSON loop object under the root path; EndLoop
			// closes it.
			if (this.GetStandard() == 6 && this.y(name, "*") != 0)
			{
				this.jsonWriter.rM();
				this.jsonWriter.S(this.rootPath, "Loop", 2);
				this.jsonWriter.Tw(name);
				this.jsonWriter.re();
			}
		}

		public void EndLoop()
		{
			// Fails when no loop is open in the current transaction.
			bool flag = this.loopStack.Count == 0;
			if (flag)
			{
				throw EdiStrings.i("No loop need to end.");
			}

			flag = this.currentSegment == null;
			if (!flag)
			{
				this.WriteCurrentSegment();
			}
			// Reads the loop name and removes the last entry, so loops close innermost first.
			string name = (string)CollectionUtil.i(this.loopStack);
			this.loopStack.RemoveAt(this.loopStack.Count - 1);

			if (this.GetStandard() == 2 && this.y(name, "*") != 0)
			{
				this.WriteLine("</" + name + ">");
			}

			if (this.GetStandard() == 6 && this.y(name, "*") != 0)
			{
				this.jsonWriter.rH();
				this.jsonWriter.rx();
			}
		}

		public void WriteElementValue(string value)
		{
			// Writes a simple element in one step: it opens the element at elementIndex, stores
			// the value and advances to the next position.
			this.EnsureSegment();
			this.StartElement();

			this.currentSegment.e(this.elementIndex, value);

			this.EndElement();
		}

		public void StartElement()
		{
			this.EnsureSegment();

			// An element still open is ended first, so two StartElement calls in a row move to the
			// next position.
			bool flag = !this.elementOpen;
			if (!flag)
			{
				this.EndElement();
			}
			SchemaNode node = this.currentSegment.k(this.elementIndex);
			// When the segment has a definition, it must have a schema node at this position;
			// segments without a definition skip the check.
			flag = node != null || this.currentSegment.k() == null;
			if (!flag)
			{
				throw new EdiException(1010, "Transaction schema does not include a data element at position " + this.elementIndex);
			}
			// Component indexes start at -1 so the first WriteComponent targets component 0.
			this.componentIndex = -1;
			this.subComponentIndex = -1;

			this.elementOpen = true;
		}

		public void EndElement()
		{
			this.EnsureSegment();
			// Advances the position only when an element is open, so extra calls do nothing.
			bool flag = this.elementOpen;
			if (flag)
			{
				this.elementIndex++;
				this.elementOpen = false;
			}
		}

		public void StartRepeatElement()
		{
			this.EnsureSegment();
			EdiDialect dialect = this.GetActiveRule();

			// Repeats need dialect support and a repetition character other than '\0', both
			// checked before anything changes.
			bool flag = !dialect.AcceptsEmptyHeader();
			if (flag)
			{
				throw new EdiException(1010, "The current EDI standard/version does not support repeatable elements.");
			}

			flag = this.GetCurrentSegment().Q() == '\0';
			if (flag)
			{
				throw new EdiException(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
			}

			// After an element has ended, elementIndex points past it, so it steps back; for
			// example, after WriteElementValue at 3, index 4 returns to 3 and the next
			// WriteElementValue writes the repeat there.
			flag = !this.elementOpen;
			if (flag)
			{
				this.elementIndex--;
			}

			// Adds a repetition to the field at that position and restarts component numbering at
			// -1.
			FieldRepetitions field = this.currentSegment.i(this.elementIndex);
			field.AddRepeat();
			this.componentIndex = -1;
			this.subComponentIndex = -1;
		}

		public void WriteComponent(string value)
		{
			this.EnsureSegment();
			bool flag = !this.elementOpen;
			if (flag)
			{
				throw new EdiException(1010, "StartElement must be called before calling WriteComponentString.");
			}
			// The component index is incremented before use; for example, after StartElement, two
			// WriteComponent calls fill components 0 and 1.
			this.currentSegment.w(this.elementIndex, this.componentIndex = this.componentIndex + 1, value);
			// A new component restarts its subcomponents at index 0.
			this.subComponentIndex = -1;
		}
		public void WriteSubComponent(string value)
		{
			this.EnsureSegment();
			bool flag = !this.elementOpen;
			if (flag)
			{
				throw new EdiException(1010, "StartElement must be called before calling WriteComponentString.");
			}

			// Subcomponents go into the most recent component; for example, WriteComponent then
			// two WriteSubComponent calls fill subcomponents 0 and 1 of that component.
			this.currentSegment.V(this.elementIndex, this.componentIndex, this.subComponentIndex = this.subComponentIndex + 1, value);
		}

		public void WriteFunctionalGroupTag(bool open)
		{
			// For standard 2 only, a pending segment is written when its V() is positive, then an
			// opening or closing FunctionalGroup tag line follows.
			bool flag = this.GetStandard() == 2;
			if (flag)
			{
				flag = !(this.currentSegment == null) && this.currentSegment.V() > 0;
				if (flag)
				{
					this.WriteCurrentSegment();
				}
				string tag = "<" + (open ? "FunctionalGroup" : "/FunctionalGroup") + ">";
				this.WriteLine(tag);
			}
		}

		/// <summary>
		/// Each named setting is read when setting.l() is true, returning its value as text;
		/// otherwise it is assigned and "" is returned. Unknown names go to the base class.
		/// </summary>
		protected internal override string ReadSetting(ChannelRequest setting)
		{
			if (setting.u("ElementDelimiter"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetElementDelimiter());
				}
				// Delimiter assignments are silently ignored once any level is open, because the
				// setters check state 0.
				this.SetElementDelimiter(this.ReadCharProperty(setting));
			}
			else if (setting.u("SegmentDelimiter"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetSegmentDelimiter());
				}
				// The segment delimiter is read through ReadCharOrDefault with true, unlike the
				// other delimiters, which use ReadCharProperty.
				this.SetSegmentDelimiter(this.ReadCharOrDefault(setting, true));
			}
			else if (setting.u("ComponentDelimiter"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetComponentDelimiter());
				}
				this.SetComponentDelimiter(this.ReadCharProperty(setting));
			}
			else if (setting.u("ReleaseChar"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetReleaseChar());
				}
				this.SetReleaseChar(this.ReadCharProperty(setting));
			}
			else if (setting.u("RepetitionChar"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetRepetitionChar());
				}
				this.SetRepetitionChar(this.ReadCharProperty(setting));
			}
			else if (setting.u("IncludeUNA"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetIncludeUna());
				}
				this.SetIncludeUna(setting.G());
			}
			else if (setting.u("EdifactSyntaxVersion"))
			{
				if (setting.l())
				{
					// Outside standard 1, reading returns "1" and assigning has no effect.
					return this.GetSyntaxVersion();
				}
				this.SetSyntaxVersion(setting.i());
			}
			else if (setting.u("SegmentSuffix"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetSegmentSuffix());
				}
				// SetSegmentSuffix drops the value while a level is open.
				this.SetSegmentSuffix(setting.a());
			}
			else if (setting.u("encoding"))
			{
				if (setting.l())
				{
					return this.GetCharacterEncoding();
				}
				this.SetCharacterEncoding(setting.i());
			}
			else if (setting.u("CloseStreamAfterInterchange"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetCloseStreamAfterInterchange());
				}
				this.SetCloseStreamAfterInterchange(setting.G());
			}
			else if (setting.u("CrossFieldValidationEnabled"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.IsRepetitionSeparatorFlag());
				}
				this.SetCrossFieldValidationEnabled(setting.G());
			}
			else if (setting.u("FieldDatatypeValidationEnabled"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetFieldDatatypeValidationEnabled());
				}
				this.SetFieldDatatypeValidationEnabled(setting.G());
			}
			else if (setting.u("TransactionOnly"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetTransactionOnly());
				}
				this.SetTransactionOnly(setting.G());
			}
			else if (setting.u("IncludeEmptyElements"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetIncludeEmptyElements());
				}
				this.SetIncludeEmptyElements(setting.G());
			}
			else if (setting.u("ExpandQualifierValues"))
			{
				if (setting.l())
				{
					return System.Convert.ToString(this.GetExpandQualifierValues());
				}
				this.SetExpandQualifierValues(setting.G());
			}
			else if (setting.u("UNH2ControllingAgency"))
			{
				if (setting.l())
				{
					return this.GetControllingAgency();
				}
				this.SetControllingAgency(setting.i());
			}
			else
			{
				return base.ReadSetting(setting);
			}

			return "";
		}

		public void WriteElement(FieldRepetitions field, string name)
		{
			// When both the field and the segment have schema data, elementIndex is advanced to
			// the field's schema position; positions skipped over stay unwritten.
			SegmentDefinition definition = this.currentSegment.k();
			SchemaNode schemaNode = field.GetSchemaNode();
			bool flag = schemaNode == null || definition == null;
			if (!flag)
			{
				for (SchemaNode node = this.currentSegment.k(this.elementIndex); !node.IsEquivalentTo(schemaNode); node = this.currentSegment.k(this.elementIndex))
				{
					this.elementIndex++;
					// An exception is thrown once the search reaches definition.e() without a
					// match.
					if (this.elementIndex >= definition.e())
					{
						throw EdiStrings.B(field.DisplayName());
					}
				}
			}

			// Fields with children are written as composite elements: one element whose components
			// come from CurrentGroup, or the field text as a single component when there are none.
			flag = field.HasChildren();
			if (flag)
			{
				int repeats = field.ExtraRepeats();
				if (repeats > 0)
				{
					// All repetitions share one open element; each repetition after the first is
					// separated by StartRepeatElement.
					this.StartElement();

					for (int repeat = 0; repeat < repeats; repeat++)
					{
						field.SetRepeatIndex(repeat);
						if (repeat > 0)
						{
							this.StartRepeatElement();
						}
						ComponentList components = field.CurrentGroup();
						if (components == null || components.GetCount() <= 0)
						{
							this.WriteComponent(field.CurrentText());
						}
						else
						{
							for (int index = 0; index < components.GetCount(); index++)
							{
								SchemaComponent component = components.GetItem(index);
								bool hasChildren = component.HasChildren();
								// A component that has children gets an empty value and its
								// content goes into subcomponents; when GetChildCount is not
								// positive, its own value becomes the single subcomponent.
								this.WriteComponent(hasChildren ? "" : component.GetElementValue());
								if (hasChildren)
								{
									if (component.GetChildCount() <= 0)
									{
										this.WriteSubComponent(component.GetElementValue());
									}
									else
									{
										for (int sub = 0; sub < component.N(); sub++)
											this.WriteSubComponent(component.y(sub).GetElementValue());
									}
								}
							}
						}
					}
					this.EndElement();
				}
				else
				{
					this.StartElement();
					ComponentList components = field.CurrentGroup();
					if (components == null || components.GetCount() <= 0)
					{
						this.WriteComponent(field.CurrentText());
					}
					else
					{
						for (int index = 0; index < components.GetCount(); index++)
						{
							SchemaComponent component = components.GetItem(index);
							bool hasChildren = component.HasChildren();
							this.WriteComponent(hasChildren ? "" : component.GetElementValue());
							if (hasChildren)
							{
								if (component.GetChildCount() <= 0)
								{
									this.WriteSubComponent(component.GetElementValue());
								}
								else
								{
									for (int sub = 0; sub < component.N(); sub++)
										this.WriteSubComponent(component.y(sub).GetElementValue());
								}
							}
						}
					}
					this.EndElement();
				}
			}
			else
			{
				// Simple repeated fields write each repetition with WriteElementValue, and
				// StartRepeatElement steps back to the same position between them.
				int repeats = field.ExtraRepeats();
				if (repeats > 0)
				{
					for (int repeat = 0; repeat < repeats; repeat++)
					{
						field.SetRepeatIndex(repeat);
						if (repeat > 0)
						{
							this.StartRepeatElement();
						}

						this.WriteElementValue(field.CurrentText());
					}
				}
				else
				{
					this.WriteElementValue(field.CurrentText());
				}
			}
			// Names the element just written, which sits at elementIndex - 1.
			this.SetValue(name, true);

		}

		/// <summary>
		/// Clears output state, the suffix, the file write mode and the file name, but leaves the
		/// other settings.
		/// </summary>
		private void ResetAll()
		{
			this.segmentSuffix = 0;
			this.fileWriteMode = 0;
			this.headerWritten = false;
			this.previousState = 0;
			this.transactionSchema = null;
			this.loopStack = null;
			this.outputFileName = "";
			this.outputText.a();
			this.SetDepth(0);
			this.ResetCounters();

			// A stream still held is closed and dropped; an IOException while closing is ignored.
			if (!(outputStream == null))
			{
				try
				{
					this.outputStream.ZL();
				}
				catch (IOException)
				{
				}
				this.outputStream = null;
			}
			// A new JSON writer is created for the current listener.
			this.jsonWriter = new JsonReader(this.listener, this.dxr);
		}

		/// <summary>
		/// Clears the per-output counters, the pending segment and header nodes, and the element
		/// indexes; OpenOutput calls it for each new output.
		/// </summary>
		private void ResetCounters()
		{
			this.state = 0;
			this.segmentSequence = 0;
			this.segmentCount = 0;
			this.groupCount = 0;
			this.transactionCount = 0;
			this.currentSegment = null;
			this.groupHeader = null;
			this.interchangeHeader = null;
			this.transactionHeader = null;
			this.elementIndex = 0;
			this.componentIndex = 0;
			this.subComponentIndex = 0;
			this.elementOpen = false;
		}

		protected internal char GetComponentDelimiter()
		{
			// The delimiter characters are held by the object GetCurrentSegment returns, not by
			// the pending segment field.
			char result = this.GetCurrentSegment().a();
			return result;
		}

		protected internal void SetComponentDelimiter(char value)
		{
			// Changes only while nothing is open; the other delimiter setters below follow the
			// same rule.
			bool flag = !(this.state == 0);
			if (!flag)
			{
				this.GetCurrentSegment().y(value);
			}
		}

		protected internal char GetElementDelimiter()
		{
			char result = this.GetCurrentSegment().j();
			return result;
		}

		protected internal void SetElementDelimiter(char value)
		{
			bool flag = !(this.state == 0);
			if (!flag)
			{
				this.GetCurrentSegment().t(value);
			}
		}

		protected internal char GetSegmentDelimiter()
		{
			char result = this.GetCurrentSegment().i();
			return result;
		}

		protected internal void SetSegmentDelimiter(char value)
		{
			bool flag = !(this.state == 0);
			if (!flag)
			{
				this.GetCurrentSegment().D(value);
			}
		}

		protected internal char GetRepetitionChar()
		{
			char result = this.GetCurrentSegment().Q();
			return result;
		}

		protected internal void SetRepetitionChar(char value)
		{
			bool flag = !(this.state == 0);
			if (!flag)
			{
				this.GetCurrentSegment().u(value);
			}
		}

		protected internal char GetReleaseChar()
		{
			char result = this.GetCurrentSegment().o();
			return result;
		}

		protected internal void SetReleaseChar(char value)
		{
			bool flag = !(this.state == 0);
			if (!flag)
			{
				this.GetCurrentSegment().G(value);
			}
		}

		private string GetSyntaxVersion()
		{
			string result;
			// Only standard 1 has a syntax version, read from its EdifactDialect; other standards
			// report "1".
			bool flag = !(this.GetStandard() == 1);
			if (!flag)
			{
				result = ((EdifactDialect)this.GetActiveRule()).GetVersion();
			}
			else
			{
				result = "1";
			}
			return result;
		}

		private void SetSyntaxVersion(string value)
		{
			bool flag = !(this.GetStandard() == 1);
			if (!flag)
			{
				((EdifactDialect)this.GetActiveRule()).IsFirstTag(value);
			}
		}

		private void OpenOutput()
		{
			// Acts only at state 0, so nested Start calls reuse the output already opened.
			bool flag = !(state == 0);
			if (flag)
			{
				return;
			}

			// With file write mode 0, an existing file is refused with code 306 before anything is
			// reset.
			flag = outputFileName.Length > 0 && GetValidationLevel2() == 0 && EdiStrings.k(outputFileName);
			if (flag)
			{
				throw new EdiException(306, "File \"" + outputFileName + "\" exists and FileWriteMode is not set to overwrite or append.");
			}

			// Counters restart for each new output, so the segment sequence begins again at 0.
			ResetCounters();
			closeStreamOnFinish = false;
			if (outputStream == null)
			{
				if (outputFileName.Length > 0)
				{
					try
					{
						// A FileNotFoundException here is rethrown as EdiException 306.
						this.outputStream = new FileOutputStream(outputFileName, GetValidationLevel2() == 2);
					}
					catch (FileNotFoundException ex)
					{
						throw new EdiException(306, "An I/O exception has occurred: " + EdiException.G(ex));
					}
				}
				else
				{
					// Without a file name, bytes go to an in-memory sink unless
					// SetSkipMemoryStream(true) was used, in which case there is no stream.
					flag = this.skipMemoryStream;
					if (!flag)
					{
						this.outputStream = new MemoryOutputSink();
					}
				}
				// A stream created here is always released by CloseOutput.
				closeStreamOnFinish = true;
			}
			else
			{
				// A stream already held from earlier is released only when
				// CloseStreamAfterInterchange is set.
				closeStreamOnFinish = this.closeStreamAfterInterchange;
			}
		}
		private void CloseOutput()
		{
			// Open levels are closed first so their trailers reach the stream before it is
			// released.
			this.CloseToLevel(0);
			try
			{
				bool flag = this.outputStream != null;
				if (flag)
				{
					this.outputStream.ZK();
					flag = closeStreamOnFinish;
					if (flag)
					{
						// The in-memory sink's contents are copied into outputText before the sink
						// is released.
						flag = this.outputStream is MemoryOutputSink;
						if (flag)
						{
							this.outputText.i(((MemoryOutputSink)outputStream).Q());
						}
						this.outputStream.ZL();
						this.outputStream = null;
					}
				}
			}
			catch (IOException)
			{
				// Any IOException during writing or closing becomes EdiException 306.
				throw new EdiException(306, "Error writing data.");
			}
		}

		private void CloseToLevel(int value)
		{
			// Each End method lowers state, which ends the loop; for example, from state 3 with a
			// parent group, CloseToLevel(1) ends the transaction and then the group.
			while (state > value)
			{
				CloseCurrentLevel();
			}
		}
		/// <summary>
		/// Element and component calls require a pending segment and throw 1010 without one.
		/// </summary>
		private void EnsureSegment()
		{
			bool flag = !(currentSegment == null);

			if (!flag)
			{
				throw new EdiException(1010, "A new segment must be started before writing elements or components to it.");
			}
		}
		private void CloseCurrentLevel()
		{
			// Writes the pending segment first, then ends the deepest open level.
			this.WriteCurrentSegment();

			switch (this.state)
			{
				case 1:
					this.EndInterchange();
					break;

				case 2:
					this.EndFunctionalGroup();
					break;

				case 3:
					this.EndTransaction();
					break;
			}
		}

		private void WriteCurrentSegment()
		{
			StringBuilder text = new StringBuilder();
			string lineEnding = "";
			GsRule gsRule = null;
			EdifactStandard edifact = null;
			int headerMode = 0;
			try
			{
				byte[] data;
				// With no pending segment, nothing is written, but finally still resets the
				// element indexes.
				bool flag = this.currentSegment == null;
				if (!flag)
				{
					// Header nodes are checked by the dialect before output.
					this.CheckControlSegment();
					// Validation runs only when the validation level is non-zero; cross-field
					// checks also require their setting.
					flag = this.GetValidationLevel() == 0;
					if (!flag)
					{
						this.currentSegment.S(this.GetFieldDatatypeValidationEnabled());
						this.currentSegment.y((IEdiSink)this, true);
						flag = !this.IsRepetitionSeparatorFlag();
						if (!flag)
						{
							this.currentSegment.ED(this);
						}
					}
					flag = !(this.GetStandard() == 2);
					if (!flag)
					{
						flag = !(segmentSuffix == 1);
						if (!flag)
						{
							lineEnding = "\r";
						}
						else
						{
							flag = !(segmentSuffix == 2);
							if (!flag)
							{
								lineEnding = "\n";
							}
							else
							{
								flag = segmentSuffix == 0;
								if (!flag)
								{
									lineEnding = "\r\n";
								}
							}
						}
						gsRule = (GsRule)GetActiveRule();
						gsRule.F(this.GetUseXmlComments());
						gsRule.V(currentSegment, lineEnding, this.GetIncludeEmptyElements(), this.GetExpandQualifierValues(), text);
					}
					else
					{
						flag = !(this.GetStandard() == 6);
						if (!flag)
						{
							edifact = (EdifactStandard)GetActiveRule();
							// Standard 6 formats through the EdifactStandard rule together with
							// the JSON writer.
							edifact.k(currentSegment, this.GetIncludeEmptyElements(), this.GetExpandQualifierValues(), text, jsonWriter);
						}
						else
						{
							if (this.GetStandard() == 5)
							{
								// For standard 5, header mode 1 is used when the tag matches the
								// level: FHS at interchange level, BHS at group level or MSH
								// inside a transaction.
								flag = !((this.state == 1 && EdiStrings.k(currentSegment.B(), "FHS")) || (this.state == 2 && EdiStrings.k(currentSegment.B(), "BHS")) || (this.state == 3 && EdiStrings.k(currentSegment.B(), "MSH")));
							}
							else
							{
								flag = true;
							}
							if (!flag)
							{
								headerMode = 1;
							}
							currentSegment.w(this.GetCurrentSegment(), headerMode, this.GetIncludeEmptyElements(), text);
						}
					}
					// The formatted text is encoded with the configured character encoding,
					// written to the stream if there is one, and passed to the listener in every
					// case.
					data = StringUtil.At(text.ToString(), this.GetCharacterEncoding());
					flag = this.outputStream == null;
					if (!flag)
					{
						this.outputStream.hY(data);
					}
					this.OnBytesWritten(data);
					this.currentSegment = null;
					// Every standard except 6 gets the segment suffix after each segment.
					flag = this.GetStandard() == 6;
					if (!flag)
					{ //append line ending after segment termination
						this.WriteLineEnding();
					}
				}
			}
			catch (IOException ex)
			{
				throw EdiStrings.Dx(ex);
			}
			finally
			{
				// The pending segment and indexes are cleared even when writing fails, so the next
				// segment starts at element 0.
				this.currentSegment = null;
				this.elementIndex = 0;
				this.componentIndex = -1;
				this.subComponentIndex = -1;
			}
		}

		private void CheckControlSegment()
		{
			// Only the interchange, group and transaction header nodes reach CheckControl.
			bool flag = this.currentSegment != this.interchangeHeader && this.currentSegment != this.groupHeader && !(this.currentSegment == this.transactionHeader);
			if (!flag)
			{
				this.GetActiveRule().CheckControl(this.currentSegment);
			}
		}

		private void BeginSegment(ControlNode value)
		{
			this.currentSegment = value;
			subComponentIndex = -1;
			componentIndex = -1;
			elementIndex = 0;
			elementOpen = false;
			// Sequence numbers count up from 0 across all segments of one output; for example, the
			// interchange header gets 0 and the first group header gets 1.
			int sequence = segmentSequence;
			segmentSequence = segmentSequence + 1;
			value.N(sequence);
		}

		private void WriteLine(string value)
		{
			// Used for the header line and standard 2 tag lines, which are encoded like segments
			// and end with the segment suffix.
			byte[] data = StringUtil.At(value, this.GetCharacterEncoding());
			this.WriteRaw(data, 0, data.Length);
		}

		private void WriteRaw(byte[] value, int offset, int count)
		{
			try
			{
				// Null or empty data writes nothing, not even a line ending.
				bool flag = value == null || count <= 0;
				if (!flag)
				{
					flag = outputStream == null;
					if (!flag)
					{
						this.outputStream.MA(value, offset, count);
					}
					this.OnBytesWritten(value);
					this.WriteLineEnding();
				}
			}
			catch (IOException ex)
			{
				throw EdiStrings.Dx(ex);
			}
		}

		private void WriteLineEnding()
		{
			byte[] data;
			// Suffix 1 writes "\r", 2 writes "\n", other non-zero values write "\r\n", and 0
			// writes nothing and does not notify the listener.
			bool flag = !(segmentSuffix == 1);
			if (!flag)
			{
				data = StringUtil.At("\r", this.GetCharacterEncoding());
			}
			else
			{
				flag = !(segmentSuffix == 2);
				if (!flag)
				{
					data = StringUtil.At("\n", this.GetCharacterEncoding());
				}
				else
				{
					flag = segmentSuffix == 0;
					if (!flag)
					{
						data = StringUtil.At("\r\n", this.GetCharacterEncoding());
					}
					else
					{
						return;
					}
				}
			}
			flag = outputStream == null;
			if (!flag)
			{
				this.outputStream.hY(data);
			}
			this.OnBytesWritten(data);
		}

		public override void OnError(int code, string message)
		{
			// Errors are dropped when there is no listener.
			bool flag = this.listener == null;
			if (!flag)
			{
				this.listener.RaiseError(code, message);
			}
		}

		public override void WriteRecord(int code, string message, int line, string segment, string element, string component, string subComponent, int position, int column, int length)
		{
			// Forwards to ReportIssue without the element, column and length arguments.
			this.ReportIssue(code, message, line, segment, component, subComponent, position);
		}

		public virtual void ReportIssue(int code, string message, int line, string segment, string component, string subComponent, int position)
		{
			bool flag = this.listener == null;
			if (!flag)
			{
				this.listener.RaiseIssue(code, message, line, segment, component, subComponent, position);
			}
		}

		/// <summary>
		/// The listener receives each chunk this class writes, even when there is no output stream.
		/// </summary>
		public virtual void OnBytesWritten(byte[] data)
		{
			bool flag = this.listener == null;
			if (!flag)
			{
				this.listener.WriteBytes(data);
			}
		}
	}
}
