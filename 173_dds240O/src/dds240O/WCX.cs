/*
 * Writes EDI interchanges through a nesting state machine: state 0 is idle, 1 an open interchange,
 * 2 a functional group, 3 a transaction. Ms, Q and MP open levels, after first closing deeper ones
 * through CloseTo. R starts a segment, and n, B, MQ, Mx, MR and dv fill its elements, components
 * and repeats at running indexes. Y, E and g close levels and emit trailer segments with counts. A
 * segment is held in currentSegment until FlushSegment renders it with the format from base.J(),
 * chosen by a(), encodes it with encoding, and sends the bytes to outputStream and to the owner
 * through Ax.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Data.Odbc;
using dtC40;
using dsJ40;
using ddS40;
using ddK40;
using dtW40;
using dtu40;
using System.Security.AccessControl;
using System.Security.Principal;
using dtX40;
using dsq40;
using dde40;
using duA40;
using dtU40;
using dtM40;
using ddi40;
using ddL40;
using System.Security.Permissions;
using dnp40;
using dtj40;

namespace dds240O
{
	internal class WCX : WCt
	{
		/// <summary>
		/// Line ending added after each segment: 0 none, 1 CR, 2 LF, any other value CRLF. l
		/// changes it only while state is 0.
		/// </summary>
		private int segmentSuffix;

		/// <summary>
		/// C keeps it in 0..2 and turns anything else into 0. With 0, OpenOutput refuses a file
		/// name for which WXH.Z holds. Only 2 passes true as IkW's second argument.
		/// </summary>
		private int fileWriteMode;

		/// <summary>
		/// Set once Ms has written format.pOz(), so later interchanges in the same output skip it.
		/// R(fileName) clears it.
		/// </summary>
		private bool headerWritten;

		/// <summary>
		/// Nesting level: 0 idle, 1 interchange, 2 group, 3 transaction.
		/// </summary>
		private int state;

		/// <summary>
		/// Level that Y returns to: 1 when MP ran directly in an interchange, 2 when it ran inside
		/// a group.
		/// </summary>
		private int stateBeforeTransaction;

		private int groupCount;

		/// <summary>
		/// Reset by Q, but not between transactions at interchange level. g uses it as the trailer
		/// count when no group was opened.
		/// </summary>
		private int transactionCount;

		/// <summary>
		/// Counts the transaction header, each R call and the trailer. It starts at 1 when the
		/// format writes a header.
		/// </summary>
		private int segmentCount;

		/// <summary>
		/// Sequence number handed to each segment by BeginSegment. Only ResetState sets it back to
		/// 0.
		/// </summary>
		private int segmentSequence;

		private int elementIndex;

		/// <summary>
		/// Component and subcomponent indexes use -1 for "nothing written yet" because Mx and MR
		/// increment them before use.
		/// </summary>
		private int componentIndex;

		private int subComponentIndex;

		/// <summary>
		/// True between n and B, and B advances elementIndex only while it is set.
		/// </summary>
		private bool elementOpen;

		private string xmlNamespace = "";

		private string outputFile = "";

		/// <summary>
		/// Loop names opened by ME. MP creates it fresh, and w removes the last entry.
		/// </summary>
		private dRs loopStack;

		/// <summary>
		/// Segment being built. CompleteControlSegment compares it by reference with the three
		/// header fields below.
		/// </summary>
		private WCz currentSegment;

		private WCz interchangeHeader;

		private WCz groupHeader;

		private WCz transactionHeader;

		private WRC transactionSchema;

		/// <summary>
		/// Receives the bytes of an owned in-memory stream when CloseOutput releases it. Reset
		/// clears it.
		/// </summary>
		private WLk outputBuffer = new WLk();

		private bool includeUna;

		private bool transactionOnly;

		private bool includeEmptyElements;

		private bool expandQualifierValues;

		private string controllingAgency;

		private string encoding;

		private dmg outputStream = null;

		/// <summary>
		/// When true, CloseOutput closes outputStream and drops it. For a stream that already
		/// existed in OpenOutput it follows closeStreamAfterInterchange.
		/// </summary>
		private bool ownsStream = false;

		private bool crossFieldValidation;

		private bool fieldDatatypeValidation;

		/// <summary>
		/// Stays null when the constructor's owner is not a WCC, and then K, F and Ax do nothing.
		/// </summary>
		private WCC owner = null;

		private dnX xmlWriter = null;

		private bool closeStreamAfterInterchange = false;

		/// <summary>
		/// With this set and no outputFile, OpenOutput creates no stream, so written bytes reach
		/// only the owner through Ax.
		/// </summary>
		private bool skipMemoryStream;

		public WCX(object owner, object context) : base(context)
		{
			if (owner != null && owner is WCC)
			{
				this.owner = (WCC)owner;
			}
			
			// Reset runs first. It does not touch the options set below, so m() keeps whatever the
			// setters changed.
			this.Reset();
			this.encoding = "ascii";
			this.includeUna = true;
			this.transactionOnly = false;
			this.includeEmptyElements = true;
			this.expandQualifierValues = false;
			this.controllingAgency = "UN";
			this.crossFieldValidation = false;
			this.fieldDatatypeValidation = false;
			this.closeStreamAfterInterchange = false;
			this.skipMemoryStream = false;
		}

		/// <summary>
		/// Closes output only when close is true and swallows every exception, so this call never
		/// throws.
		/// </summary>
		public override void GK(bool close)
		{
			try
			{
				if (close)
				{
					this.CloseOutput();
				}
			}
			catch (System.Exception)
			{
			}
		}

		public bool v()
		{
			return this.crossFieldValidation;
		}

		public void Y(bool value)
		{
			this.crossFieldValidation = value;
		}

		public bool d()
		{
			return this.fieldDatatypeValidation;
		}

		public void d(bool value)
		{
			this.fieldDatatypeValidation = value;
		}

		public int T()
		{
			return this.fileWriteMode;
		}

		/// <summary>
		/// Example: C(5) stores 0, and C(2) keeps 2.
		/// </summary>
		public void C(int value)
		{
			this.fileWriteMode = value;
			if (!(this.fileWriteMode >= 0 && this.fileWriteMode <= 2))
			{
				this.fileWriteMode = 0;
			}
		}

		public bool F()
		{
			return this.transactionOnly;
		}

		public void s(bool value)
		{
			this.transactionOnly = value;
		}

		public bool C()
		{
			return this.includeEmptyElements;
		}

		public void P(bool value)
		{
			this.includeEmptyElements = value;
		}

		public bool U()
		{
			return this.expandQualifierValues;
		}

		public void E(bool value)
		{
			this.expandQualifierValues = value;
		}

		public string x()
		{
			return this.controllingAgency;
		}

		public void Q(string value)
		{
			this.controllingAgency = value;
		}

		public string J()
		{
			return this.encoding;
		}

		public void x(string value)
		{
			this.encoding = value;
		}
		
		/// <summary>
		/// Clearing headerWritten makes the next Ms write the header again into the new file.
		/// </summary>
		public void R(string fileName)
		{
			this.outputFile = fileName;
			this.headerWritten = false;
		}

		public int k()
		{
			return this.segmentSuffix;
		}

		public void l(int value)
		{
			if (this.state == 0)
			{
				this.segmentSuffix = value;
			}
		}

		public bool s()
		{
			return this.includeUna;
		}

		public void o(bool value)
		{
			this.includeUna = value;
		}

		/// <summary>
		/// Setting true makes the next Ms skip the header write.
		/// </summary>
		public void Z(bool value)
		{
			this.headerWritten = value;
        }

		/// <summary>
		/// Forwards value only when a() is 2 or 6, each time to the format class that mode uses.
		/// Other values of a() ignore it.
		/// </summary>
		public void MY(bool value)
		{
			if (this.a() == 2 && base.J() != null)
			{
				WXj xmlFormat = (WXj)base.J();
				xmlFormat.o(value);
			}
			if (this.a() == 6 && base.J() != null)
			{
				WXI xmlWriterFormat = (WXI)base.J();
				xmlWriterFormat.s(value);
			}
		}

		public bool h()
		{
			return this.closeStreamAfterInterchange;
		}

		public void Md(bool value)
		{
			this.closeStreamAfterInterchange = value;
		}

		public void MC(bool value)
		{
			this.skipMemoryStream = value;
		}

		/// <summary>
		/// Clears output, counters and stream, but keeps options such as encoding, includeUna and
		/// the validation flags.
		/// </summary>
		public void m()
		{
			this.Reset();
		}

		public void Ms(string interchangeData)
		{
			WXO format = base.J();
			WIk error = null;
			// Ends any interchange still open, which also closes its output, before a new one
			// begins.
			this.CloseTo(0);
			if (this.a() == 6)
			{
				this.xmlNamespace = ((WXI)format).w;
			}
			try
			{
				this.OpenOutput();
				// Outside a() 2, an empty segment delimiter is accepted only if a suffix is set or
				// format.pLM() is positive. Otherwise the segments would have no separator.
				if (this.a() != 2 && base.B().o() == '\0' && this.k() == 0 && format.pLM() <= 0)
				{
					throw new WIk(1010, "Suffix is required when segment delimiter is empty.");
				}
				format.pOO(interchangeData);
				if (this.includeUna && !this.headerWritten)
				{
					this.headerWritten = true;
					this.WriteText(format.pOz());
				}
				// State changes only after the header write, so an exception above leaves the
				// writer idle.
				this.state = 1;
				if (format.pLt())
				{
					this.interchangeHeader = new WCz();
					format.pOb(this.interchangeHeader);
					this.BeginSegment(this.interchangeHeader);
				}
				// groupCount stays 0 when transactions go directly into the interchange. g relies
				// on that to choose its trailer count.
				this.groupCount = 0;
			}
			catch (WIk ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					// Each failure is reported to the owner through K and then rethrown, so both
					// see it. Q and MP follow the same pattern.
					this.K(error.E(), error.v());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}

		public void Q()
		{
			WIk error = null;
			WXO format = base.J();
			// Closes an open group or transaction first, so a new group always starts at
			// interchange level.
			this.CloseTo(1);
			try
			{
				this.OpenOutput();
				// A pending segment is skipped only when state is 1, a() is 5 and the segment has
				// no elements (s() is 0). Otherwise it is written before the group header.
				if (this.currentSegment != null && (this.state != 1 || this.a() != 5 || this.currentSegment.s() > 0))
				{
					this.FlushSegment();
				}
				this.state = 2;
				this.groupHeader = new WCz();
				format.pON(this.groupHeader);
				this.BeginSegment(this.groupHeader);
				this.transactionCount = 0;
				this.groupCount++;
			}
			catch (WIk ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					this.K(error.E(), error.v());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}

		public void MP(string transactionSet)
		{
			WIk error = null;
			WXO format = base.J();
			this.CloseTo(2);
			try
			{
				this.OpenOutput();
				if (this.currentSegment != null && (this.state != 1 || this.a() != 5 || this.currentSegment.s() > 0))
				{
					this.FlushSegment();
				}
				// A missing schema is only reported through K, not thrown. R then builds segments
				// from the tag alone because transactionSchema is null.
				this.transactionSchema = this.Z(transactionSet);
				if (this.transactionSchema == null)
				{
					string message = "Could not find schema for transaction set " + transactionSet;
					this.K(1005, message);
				}
				this.stateBeforeTransaction = this.state;
				this.state = 3;
				if (format.pLO())
				{
					this.transactionHeader = new WCz();
					// Only formats whose pOI() is 1 or 2 receive the controlling agency, and they
					// get it before the header is built.
					if (format.pOI() == 1)
					{
						((WXW)format).o(this.x());
					}
					else if (format.pOI() == 2)
					{
						((WXj)format).w(this.x());
					}
					format.Kj(this.transactionSchema, transactionSet, this.transactionHeader);
					this.BeginSegment(this.transactionHeader);
					// The header counts as segment 1 of the transaction.
					this.segmentCount = 1;
				}
				else
				{
					this.segmentCount = 0;
				}
				this.transactionCount++;
				// Loops never carry over from one transaction to the next.
				this.loopStack = new dRs();
			}
			catch (WIk ex)
			{
				error = ex;
			}
			finally
			{
				if (error != null)
				{
					this.K(error.E(), error.v());
				}
			}
			if (error != null)
			{
				throw error;
			}
		}

		/// <summary>
		/// Starts a new segment after flushing any pending one. TA1 is allowed only directly at
		/// interchange level. Other tags need an open transaction unless allowOutsideTransaction is
		/// true.
		/// </summary>
		public void R(string segmentTag, string name, string description, bool allowOutsideTransaction)
		{
			if (segmentTag.Equals("TA1"))
			{
				if (this.state != 1)
				{
					throw WXH.n("Cannot create a new TA1 segment before creating a interchange first.");
                }
            }
			else if (this.state != 3 && !allowOutsideTransaction)
			{
				throw WXH.n("Cannot create a new segment before creating a transaction first.");
			}
			if (this.currentSegment != null)
			{
				this.FlushSegment();
			}
			if (this.transactionSchema != null)
			{
				// Looks in the transaction schema first, then in the format's own table. If
				// neither knows the tag, WXH.i(segmentTag) is thrown.
				WRk segmentSchema = this.transactionSchema.Y(segmentTag);
				if (segmentSchema == null)
				{
					segmentSchema = base.J().pOc(segmentTag);
                }
				if (segmentSchema == null)
				{
					throw WXH.i(segmentTag);
				}
				WCz segment = new WCz();
				segment.Y(segmentSchema);
				if ( !WXH.g(name))
				{
					segment.o(name);
				}
				if ( !WXH.g(description))
				{
					segment.J(description);
				}
				this.BeginSegment(segment);
			}
			else
			{
				WCz segment = new WCz();
				// Without a schema the segment takes name, or segmentTag when WXH.g(name) holds.
				segment.o(WXH.g(name) ? segmentTag : name);
				if ( !WXH.g(description))
				{
					segment.J(description);
				}
				this.BeginSegment(segment);
			}
			// Also counts segments written outside a transaction, which the next MP overwrites.
			this.segmentCount++;
		}

		public void o()
		{
			this.FlushSegment();
		}

		/// <summary>
		/// Ends a transaction. Example: a header and three R segments leave segmentCount at 4, and
		/// the trailer raises it to 5 before format.OV gets it.
		/// </summary>
		public void Y()
		{
			this.FlushSegment();
			WXO format = base.J();
			if (this.state == 3 && format.pLL())
			{
				this.segmentCount++;
				this.currentSegment = new WCz();
				format.OV(this.transactionSchema, this.transactionHeader, this.currentSegment, this.segmentCount);
				this.FlushSegment();
			}
			this.transactionSchema = null;
			this.transactionHeader = null;
			// With transactionOnly set, output is closed and the writer goes idle instead of
			// returning to the enclosing level.
			if (this.F())
			{
				this.state = 0;
				this.CloseOutput();
                return;
			}
			this.state = this.stateBeforeTransaction;
		}

		/// <summary>
		/// Ends the group, closing an open transaction first. It throws if no group is open
		/// afterwards.
		/// </summary>
		public void E()
		{
			this.FlushSegment();
			if (this.state == 3)
			{
				this.Y();
			}
			if (this.state != 2)
			{
				throw WXH.n("There is no open functional group");
			}
			WXO format = base.J();
			// A format whose pOI() is 5 writes no group trailer.
			if (format.pOI() != 5)
			{
				this.currentSegment = new WCz();
				format.KS(this.groupHeader, this.currentSegment, this.transactionCount);
				this.FlushSegment();
			}
			this.state = 1;
			this.groupHeader = null;
		}

		/// <summary>
		/// Closes whatever level is open, writes the interchange trailer when format.pLX() holds,
		/// then closes output.
		/// </summary>
		public void g()
		{
			this.FlushSegment();
			if (this.state == 2)
			{
				this.E();
			}
			else if (this.state == 3)
			{
				if (this.stateBeforeTransaction == 2)
				{
					this.E();
				}
				else
				{
					this.Y();
				}
			}
			WXO format = base.J();
			if (this.state == 1 && format.pLX())
			{
				this.currentSegment = new WCz();
				// The count is groupCount, or transactionCount when no group was opened. Example:
				// three transactions without groups give 3.
				format.Ku(this.interchangeHeader, this.currentSegment, (this.groupCount == 0 ? this.transactionCount : this.groupCount));
				this.FlushSegment();
			}
			this.state = 0;
			this.interchangeHeader = null;
			this.CloseOutput();
		}

		/// <summary>
		/// Sets value on the element at elementIndex, or on the one before it when previousElement
		/// is true. If the element is past the end or missing, bJ creates it.
		/// </summary>
		public void g(string value, bool previousElement)
		{
			int index = previousElement ? (this.elementIndex - 1) : this.elementIndex;
			WCW element = null;
			if (index < this.currentSegment.s())
			{
				element = this.currentSegment.i(index);
			}
			if (element == null)
			{
				this.currentSegment.bJ(index);
				element = this.currentSegment.i(index);
			}
			element.U(value);
		}

		/// <summary>
		/// Pushes a loop name. When this.n(loopName, "*") is not 0, a() 2 writes an opening tag as
		/// text and a() 6 starts a Loop element through xmlWriter.
		/// </summary>
		public void ME(string loopName)
		{
			if (this.state != 3)
			{
				throw WXH.n("Cannot start a loop before creating a transaction first.");
			}
			if (this.currentSegment != null)
			{
				this.FlushSegment();
			}
			this.loopStack.Add((object)loopName);
			if (this.a() == 2 && this.n(loopName, "*") != 0)
			{
				string text = "<" + loopName + " type=\"Loop\">";
				this.WriteText(text);
			}
			if (this.a() == 6 && this.n(loopName, "*") != 0)
			{
				this.xmlWriter.xt();
				this.xmlWriter.d(this.xmlNamespace, "Loop", 2);
				this.xmlWriter.v(loopName);
				this.xmlWriter.xf();
			}
		}

		public void w()
		{
			if (this.loopStack.Count == 0)
			{
				throw WXH.n("No loop need to end.");
			}
			if (this.currentSegment != null)
			{
				this.FlushSegment();
			}
			// Loops close in the reverse order of opening, because the last stack entry is taken
			// and removed.
			string loopName = (string) IIy.v(this.loopStack);
			this.loopStack.RemoveAt(this.loopStack.Count - 1);
			if (this.a() == 2 && this.n(loopName, "*") != 0)
			{
				string text = "</" + loopName + ">";
				this.WriteText(text);
			}
			if (this.a() == 6 && this.n(loopName, "*") != 0)
			{
				this.xmlWriter.xl();
				this.xmlWriter.xh();
			}
        }

		/// <summary>
		/// Writes a whole element: n opens it at elementIndex, the value is stored, and B advances
		/// the index by one.
		/// </summary>
		public void MQ(string value)
		{
			this.EnsureSegment();
			this.n();
			this.currentSegment.F(this.elementIndex, value);
			this.B();
		}

		/// <summary>
		/// Closes an element left open, then requires a schema position at elementIndex when the
		/// segment has a schema.
		/// </summary>
		public void n()
		{
			this.EnsureSegment();
			if (this.elementOpen)
			{
				this.B();
			}
			WFR elementSchema = this.currentSegment.Z(this.elementIndex);
			if (elementSchema == null && this.currentSegment.x() != null)
			{
				throw new WIk(1010, "Transaction schema does not include a data element at position " + this.elementIndex);
			}
			this.componentIndex = -1;
			this.subComponentIndex = -1;
			this.elementOpen = true;
		}

		/// <summary>
		/// A second call does nothing, because elementOpen is already cleared.
		/// </summary>
		public void B()
		{
			this.EnsureSegment();
			if (this.elementOpen)
			{
				this.elementIndex++;
				this.elementOpen = false;
			}
		}

		/// <summary>
		/// Starts another repetition of the current element. It needs format support and a repeat
		/// delimiter.
		/// </summary>
		public void dv()
		{
			this.EnsureSegment();
			if (!base.J().pLp())
			{
				throw new WIk(1010, "The current EDI standard/version does not support repeatable elements.");
			}
			if (base.B().m() == '\0')
			{
				throw new WIk(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
			}
			// If B already closed the element, elementIndex steps back so the repetition goes into
			// that same element.
			if (!this.elementOpen)
			{
				this.elementIndex--;
			}
			WCW element = this.currentSegment.i(this.elementIndex);
			element.ml();
			this.componentIndex = -1;
			this.subComponentIndex = -1;
		}

		public void Mx(string value)
		{
			this.EnsureSegment();
			if (!this.elementOpen)
			{
				throw new WIk(1010, "StartElement must be called before calling WriteComponentString.");
			}
			// Increments before use, so the first call after n writes component 0 and the next one
			// component 1. Subcomponents restart at -1.
			this.currentSegment.g(this.elementIndex, this.componentIndex = this.componentIndex + 1, value);
			this.subComponentIndex = -1;
		}

		public void MR(string value)
		{
			this.EnsureSegment();
			if (!this.elementOpen)
			{
				throw new WIk(1010, "StartElement must be called before calling WriteComponentString.");
			}
			// Subcomponents go into the current componentIndex, so a Mx call must come first to
			// move it off -1.
			this.currentSegment.a(this.elementIndex, this.componentIndex, this.subComponentIndex = this.subComponentIndex + 1, value);
		}

		/// <summary>
		/// Only when a() is 2: flushes a non-empty pending segment, then writes a bare
		/// FunctionalGroup opening or closing tag.
		/// </summary>
		public void Ml(bool start)
		{
			if (this.a() == 2)
			{
				if (this.currentSegment != null && this.currentSegment.s() > 0)
				{
					this.FlushSegment();
				}
				string text = "<" + (start ? "FunctionalGroup" : "/FunctionalGroup") + ">";
				this.WriteText(text);
			}
		}

		/// <summary>
		/// Reads or applies a named option. When setter.a() holds, it returns the current value as
		/// text. Otherwise it stores the setter's value and returns "". Unknown names go to the
		/// base class.
		/// </summary>
		protected internal override string Gc(IWP setter)
		{
			if (setter.F("ElementDelimiter"))
			{
				if (setter.a())
				{
					return string.Concat(this.dF());
				}
				// Delimiter changes made here are silently dropped unless state is 0.
				this.MZ(base.Pb(setter));
			}
			else if (setter.F("SegmentDelimiter"))
			{
				if (setter.a())
				{
					return string.Concat(this.dC());
				}
				this.AY(this.k(setter, true));
			}
			else if (setter.F("ComponentDelimiter"))
			{
				if (setter.a())
				{
					return string.Concat(this.dT());
				}
				this.Mo(base.Pb(setter));
			}
			else if (setter.F("ReleaseChar"))
			{
				if (setter.a())
				{
					return string.Concat(this.dx());
				}
				this.AC(base.Pb(setter));
			}
			else if (setter.F("RepetitionChar"))
			{
				if (setter.a())
				{
					return string.Concat(this.dU());
				}
				this.Ad(base.Pb(setter));
			}
			else if (setter.F("IncludeUNA"))
			{
				if (setter.a())
				{
					return string.Concat(this.s());
				}
				this.o(setter.R());
			}
			else if (setter.F("EdifactSyntaxVersion"))
			{
				if (setter.a())
				{
					return this.GetEdifactSyntaxVersion();
				}
				this.SetEdifactSyntaxVersion(setter.d());
			}
			else if (setter.F("SegmentSuffix"))
			{
				if (setter.a())
				{
					return string.Concat(this.k());
				}
				this.l(setter.s());
			}
			else if (setter.F("encoding"))
			{
				if (setter.a())
				{
					return this.J();
				}
				this.x(setter.d());
			}
			else if (setter.F("CloseStreamAfterInterchange"))
			{
				if (setter.a())
				{
					return string.Concat(this.h());
				}
				this.Md(setter.R());
			}
			else if (setter.F("CrossFieldValidationEnabled"))
			{
				if (setter.a())
				{
					return string.Concat(this.v());
				}
				this.Y(setter.R());
			}
			else if (setter.F("FieldDatatypeValidationEnabled"))
			{
				if (setter.a())
				{
					return string.Concat(this.d());
				}
				this.d(setter.R());
			}
			else if (setter.F("TransactionOnly"))
			{
				if (setter.a())
				{
					return string.Concat(this.F());
				}
				this.s(setter.R());
			}
			else if (setter.F("IncludeEmptyElements"))
			{
				if (setter.a())
				{
					return string.Concat(this.C());
				}
				this.P(setter.R());
			}
			else if (setter.F("ExpandQualifierValues"))
			{
				if (setter.a())
				{
					return string.Concat(this.U());
				}
				this.E(setter.R());
			}
			else if (setter.F("UNH2ControllingAgency"))
			{
				if (setter.a())
				{
					return this.x();
				}
				this.Q(setter.d());
			}
			else
			{
				return base.Gc(setter);
			}
			return "";
		}

		/// <summary>
		/// Writes a prepared element, then sets value on it.
		/// </summary>
		public void d(WCW element, string value)
		{
			WRk segmentSchema = this.currentSegment.x();
			WFR elementSchema = element.T();
			if (elementSchema != null && segmentSchema != null)
			{
				// With schemas present, elementIndex moves forward until the position's schema
				// accepts the element's schema through pXj. Running past segmentSchema.n() throws
				// WXH.i with the element's name.
				WFR positionSchema = this.currentSegment.Z(this.elementIndex);
				while (!positionSchema.pXj(elementSchema))
				{
					this.elementIndex++;
					if (this.elementIndex >= segmentSchema.n())
					{
						throw WXH.i(element.m());
					}
					positionSchema = this.currentSegment.Z(this.elementIndex);
				}
			}
			// Elements for which n() holds are written by component and subcomponent. The others
			// are written as plain strings through MQ.
			if (element.n())
			{
				int repeatCount = element.s();
				int repeat;
				if (repeatCount > 0)
				{
					this.n();
					for (repeat = 0; repeat < repeatCount; repeat++)
					{
						// P(repeat) selects each repetition in turn, and every repetition after
						// the first is opened with dv.
						element.P(repeat);
						if (repeat > 0)
						{
							this.dv();
						}
						WCL components = element.v();
						if (components == null || components.h() <= 0)
						{
							this.Mx(element.o());
						}
						else
						{
							for (int i = 0; i < components.h(); i++)
							{
								WCg component = components.C(i);
								bool hasSubComponents = component.d();
								// A component with subcomponents gets an empty component slot
								// followed by its subcomponents. When B() is 0 or less, its own
								// value becomes the single subcomponent.
								this.Mx(hasSubComponents ? "" : component.Q());
								if (hasSubComponents)
								{
									if (component.B() <= 0)
									{
										this.MR(component.Q());
									}
									else
									{
										for (int j = 0; j < component.h(); j++)
										{
											WCg subComponent = component.C(j);
											this.MR(subComponent.Q());
										}
									}
								}
							}
						}
					}
					this.B();
				}
				else
				{
					this.n();
					WCL components = element.v();
					if (components == null || components.h() <= 0)
					{
						this.Mx(element.o());
					}
					else
					{
						for (int i = 0; i < components.h(); i++)
						{
							WCg component = components.C(i);
							bool hasSubComponents = component.d();
							this.Mx(hasSubComponents ? "" : component.Q());
							if (hasSubComponents)
							{
								if (component.B() <= 0)
								{
									this.MR(component.Q());
								}
								else
								{
									for (int j = 0; j < component.h(); j++)
									{
										WCg subComponent = component.C(j);
										this.MR(subComponent.Q());
									}
								}
							}
						}
					}
					this.B();
				}
			}
			else
			{
				int repeatCount = element.s();
				if (repeatCount > 0)
				{
					for (int repeat = 0; repeat < repeatCount; repeat++)
					{
						element.P(repeat);
						if (repeat > 0)
						{
							this.dv();
						}
						this.MQ(element.o());
					}
				}
				else
				{
					this.MQ(element.o());
				}
			}
			// B has already moved past the element, so previousElement true targets the element
			// just written.
			this.g(value, true);
		}

		/// <summary>
		/// Closes and drops any stream without copying its data into outputBuffer. IOExceptions
		/// raised while closing are ignored.
		/// </summary>
		private void Reset()
		{
			this.segmentSuffix = 0;
			this.fileWriteMode = 0;
			this.headerWritten = false;
			this.stateBeforeTransaction = 0;
			this.transactionSchema = null;
			this.loopStack = null;
			this.outputFile = "";
			this.outputBuffer.h();
			base.P(0);
			this.ResetState();
			if (this.outputStream != null)
			{
				try
				{
					this.outputStream.zq();
				}
				catch (System.IO.IOException)
				{
				}
				this.outputStream = null;
			}
			this.xmlWriter = new dnX(this.owner, this.dxd);
		}

		/// <summary>
		/// Indexes start at 0 here, but BeginSegment sets the component indexes to -1 for each
		/// segment.
		/// </summary>
		private void ResetState()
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

		protected internal char dT()
		{
			return base.B().Y();
		}

		/// <summary>
		/// Like the other delimiter setters below, it changes base.B() only while idle.
		/// </summary>
		protected internal void Mo(char value)
		{
			if (this.state == 0)
			{
				base.B().l(value);
			}
		}

		protected internal char dF()
		{
			return base.B().P();
		}

		protected internal void MZ(char value)
		{
			if (this.state == 0)
			{
				base.B().v(value);
			}
		}

		protected internal char dC()
		{
			return base.B().o();
		}

		protected internal void AY(char value)
		{
			if (this.state == 0)
			{
				base.B().C(value);
			}
		}

		protected internal char dU()
		{
			return base.B().m();
		}

		protected internal void Ad(char value)
		{
			if (this.state == 0)
			{
				base.B().i(value);
			}
		}

		protected internal char dx()
		{
			return base.B().E();
		}

		protected internal void AC(char value)
		{
			if (this.state == 0)
			{
				base.B().k(value);
			}
		}

		/// <summary>
		/// Only a() 1 has a syntax version. Every other value reports "1".
		/// </summary>
		private string GetEdifactSyntaxVersion()
		{
			if (this.a() == 1)
			{
				return ((WXW)base.J()).k();
			}
			return "1";
		}

		private void SetEdifactSyntaxVersion(string value)
		{
			if (this.a() == 1)
			{
				((WXW)base.J()).k(value);
			}
		}

		/// <summary>
		/// Does nothing unless idle. Throws when a file name is set, fileWriteMode is 0 and
		/// WXH.Z(outputFile) holds. Otherwise it resets counters and opens a file stream, or an
		/// in-memory one when there is no file name and skipMemoryStream is off.
		/// </summary>
		private void OpenOutput()
		{
			if (this.state != 0)
			{
				return;
			}
			if (this.outputFile.Length <= 0 || this.T() != 0 || !WXH.Z(this.outputFile))
			{
				this.ResetState();
				this.ownsStream = false;
				if (this.outputStream == null)
				{
					if (this.outputFile.Length > 0)
					{
						try
						{
							this.outputStream = new IkW(this.outputFile, this.T() == 2);
						}
						catch (System.IO.FileNotFoundException ioexception)
						{
							throw new WIk(306, "An I/O exception has occurred: " + WIk.C(ioexception));
						}
					}
					else if ( !this.skipMemoryStream)
					{
						this.outputStream = new IkL();
					}
					this.ownsStream = true;
				}
				else
				{
					// An existing stream is kept and is closed later only if
					// closeStreamAfterInterchange is set.
					this.ownsStream = this.closeStreamAfterInterchange;
				}
			}
			else
			{
				throw new WIk(306, "File \"" + this.outputFile + "\" exists and FileWriteMode is not set to overwrite or append.");
			}
		}

		/// <summary>
		/// Closes open levels first, then calls zW on the stream. An owned IkL's bytes are copied
		/// into outputBuffer before the stream is closed and released. IOExceptions become WIk 306.
		/// </summary>
		private void CloseOutput()
		{
			this.CloseTo(0);
			try
			{
				if (this.outputStream != null)
				{
					this.outputStream.zW();
					if (this.ownsStream)
					{
						if (this.outputStream is IkL)
						{
							this.outputBuffer.n(((IkL)this.outputStream).m());
						}
						this.outputStream.zq();
						this.outputStream = null;
					}
				}
			}
			catch (System.IO.IOException)
			{
				throw new WIk(306, "Error writing data.");
			}
		}

		/// <summary>
		/// Each CloseCurrentLevel lowers state. Example: at 3 inside a group, CloseTo(1) ends the
		/// transaction (state 2) and then the group (state 1).
		/// </summary>
		private void CloseTo(int level)
		{
			while (this.state > level)
			{
				this.CloseCurrentLevel();
			}
		}

		private void EnsureSegment()
		{
			if (this.currentSegment == null)
			{
				throw new WIk(1010, "A new segment must be started before writing elements or components to it.");
			}
		}

		private void CloseCurrentLevel()
		{
			this.FlushSegment();
			switch (this.state)
			{
			case 1:
				// g goes to state 0 and closes output.
				this.g();
                break;
			case 2:
				this.E();
                break;
			case 3:
				this.Y();
                break;
            }
		}

		/// <summary>
		/// Renders currentSegment by a(), encodes it with encoding, and writes it to the stream and
		/// the owner, followed by the suffix.
		/// </summary>
		private void FlushSegment()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string lineEnding = "";
			WXj xmlFormat = null;
			WXI xmlWriterFormat = null;
			int headerFlag = 0;
			try
			{
				if (this.currentSegment != null)
				{
					this.CompleteControlSegment();
					// When base l() is non-zero, the segment gets the datatype flag d() and is
					// checked through E(this, true). bU runs as well only when cross-field
					// validation is on.
					if (this.l() != 0)
					{
						this.currentSegment.F(this.d());
						this.currentSegment.E(this, true);
						if (this.v())
						{
							this.currentSegment.bU((WFz)this);
						}
					}
					if (this.a() == 2)
					{
						// With a() 2 the suffix becomes the line ending inside the format's own
						// text. With a() 6 xmlWriter does the writing and no byte suffix follows.
						if (this.segmentSuffix == 1)
						{
							lineEnding = "\r";
						}
						else if (this.segmentSuffix == 2)
						{
							lineEnding = "\n";
						}
						else if (this.segmentSuffix != 0)
						{
							lineEnding = "\r\n";
						}
						xmlFormat = (WXj)base.J();
						xmlFormat.P(base.v());
						xmlFormat.tS(this.currentSegment, lineEnding, this.C(), this.U(), stringBuilder);
					}
					else if (this.a() == 6)
					{
						xmlWriterFormat = (WXI)base.J();
						xmlWriterFormat.F(this.currentSegment, this.C(), this.U(), stringBuilder, this.xmlWriter);
					}
					else
					{
						// With a() 5, only FHS at level 1, BHS at level 2 or MSH at level 3 is
						// rendered with header flag 1.
						if (this.a() == 5 && ((this.state == 1 && WXH.m(this.currentSegment.h(), "FHS"))
								|| (this.state == 2 && WXH.m(this.currentSegment.h(), "BHS"))
								|| (this.state == 3 && WXH.m(this.currentSegment.h(), "MSH"))))
						{
							headerFlag = 1;
						}
						this.currentSegment.E(base.B(), headerFlag, this.C(), stringBuilder);
					}
					byte[] array = IWz.iV(stringBuilder.ToString(), this.J());
					if (this.outputStream != null)
					{
						this.outputStream.fe(array);
					}
					this.Ax(array);
					this.currentSegment = null;
					if (this.a() != 6)
					{
						this.WriteSegmentSuffix();
					}
				}
			}
			catch (System.IO.IOException ioexception)
			{
				throw WXH.ym(ioexception);
			}
			finally
			{
				// Runs even after a failure, so a segment that failed to write is dropped and the
				// next one starts at element 0.
				this.currentSegment = null;
				this.elementIndex = 0;
				this.componentIndex = -1;
				this.subComponentIndex = -1;
			}
		}

		private void CompleteControlSegment()
		{
			// Only the interchange, group and transaction header segments pass through format.pOA
			// before rendering.
			if (this.currentSegment == this.interchangeHeader || this.currentSegment == this.groupHeader || this.currentSegment == this.transactionHeader)
			{
				base.J().pOA(this.currentSegment);
			}
		}

		private void BeginSegment(WCz segment)
		{
			this.currentSegment = segment;
			this.subComponentIndex = -1;
			this.componentIndex = -1;
			this.elementIndex = 0;
			this.elementOpen = false;
			// Post-increment: the first segment gets 0 and the next one 1.
			segment.n(this.segmentSequence++);
		}

		/// <summary>
		/// Text such as loop tags or the header is followed by the segment suffix too.
		/// </summary>
		private void WriteText(string text)
		{
			byte[] array = IWz.iV(text, this.J());
			this.WriteBytes(array, 0, array.Length);
		}

		private void WriteBytes(byte[] buffer, int offset, int count)
		{
			try
			{
				// A null or empty buffer writes nothing, not even the suffix.
				if (buffer != null && count > 0)
				{
					if (this.outputStream != null)
					{
						this.outputStream.DH(buffer, offset, count);
					}
					this.Ax(buffer);
					this.WriteSegmentSuffix();
				}
			}
			catch (System.IO.IOException ioexception)
			{
				throw WXH.ym(ioexception);
			}
		}

		/// <summary>
		/// Example: segmentSuffix 3 writes CRLF, and 0 writes nothing.
		/// </summary>
		private void WriteSegmentSuffix()
		{
			byte[] array;
			if (this.segmentSuffix == 1)
			{
				array = IWz.iV("\r", this.J());
			}
			else if (this.segmentSuffix == 2)
			{
				array = IWz.iV("\n", this.J());
			}
			else
			{
				if (this.segmentSuffix == 0)
				{
					return;
				}
				array = IWz.iV("\r\n", this.J());
			}
			if (this.outputStream != null)
			{
				this.outputStream.fe(array);
			}
			this.Ax(array);
		}

		/// <summary>
		/// Without an owner, errors are dropped.
		/// </summary>
		public override void K(int code, string message)
		{
			if (this.owner != null)
			{
				this.owner.K(code, message);
			}
		}

		public override void r(int code, string message, int segmentNumber, string segmentTag, string unusedValue, string elementName, string elementValue, int elementPosition, int componentPosition, int subComponentPosition)
		{
			// Forwards without unusedValue and the component and subcomponent positions.
			this.F(code, message, segmentNumber, segmentTag, elementName, elementValue, elementPosition);
		}

		public virtual void F(int code, string message, int segmentNumber, string segmentTag, string elementName, string elementValue, int elementPosition )
		{
			if (this.owner != null)
			{
				this.owner.A(code, message, segmentNumber, segmentTag, elementName, elementValue, elementPosition);
			}
		}

		/// <summary>
		/// Every written chunk is also handed to the owner, which receives the output even when no
		/// stream exists.
		/// </summary>
		public virtual void Ax(byte [] data)
		{
			if (this.owner != null)
			{
				this.owner.pOH(data);
			}
		}
	}
}
