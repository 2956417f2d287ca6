/*
 * Converts EDI segments to an XML form and reads that XML back into segment objects.
 * WriteDocumentNode writes envelope elements with a Meta child holding header fields, and segments
 * as elements typed Segment or Composite, escaping all text through AppendEscapedXml. Reading goes
 * through ParseAndCapture, which feeds XML to a reused EdiParser whose OnStartElement and
 * OnEndElement callbacks run a three-state machine and leave the finished segment in
 * currentSegment. The interchange header's first segment name picks the inner syntax that most
 * overrides forward to, and the counters, open headers and pending trailer are shared across
 * callbacks.
 */
using System;
using System.Text;

namespace Compression
{
	/// <summary>
	/// Implements both the syntax interface and the parser handler interface, so one instance is
	/// the writer and also the callback target of its own parser.
	/// </summary>
	internal sealed class EdiXmlWriter : IEdiSyntax, IEdiHandler
	{
		/// <summary>
		/// Sets jev to the default envelope element names, opening names first and closing forms in
		/// reverse order; StartInterchange later replaces jev with the list from the chosen inner
		/// syntax.
		/// </summary>
		private void InitializeEnvelopeNames()
		{
			jev = new string[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
		}

		/// <summary>
		/// Syntax-specific writer built by CreateHeaderWriter; it is null until an interchange
		/// header is recognised, and the forwarding overrides fall back to an empty, null or base
		/// result while it is null.
		/// </summary>
		private IEdiSyntax innerSyntax;
		/// <summary>
		/// Transaction element opened by a Q(name) node in WriteDocumentNode; it stays open until
		/// the next node accepted by f, which closes it and clears this field.
		/// </summary>
		private string openTransactionName = "";
		/// <summary>
		/// XML fragments parsed by ParseTemplate into envelope headers when reading; an empty
		/// string means the header is taken from the Meta child in the input instead.
		/// </summary>
		private string interchangeTemplate = "";
		private string functionalGroupTemplate = "";
		private string transactionSetTemplate = "";
		/// <summary>
		/// Body segments read in the current transaction; the transaction trailer receives this
		/// plus 2.
		/// </summary>
		private int segmentCount;
		/// <summary>
		/// Transactions started since the current group, or since the interchange when there are no
		/// groups; passed to the group trailer.
		/// </summary>
		private int transactionCount;
		/// <summary>
		/// Groups started in the current interchange; the interchange trailer receives this count,
		/// or transactionCount when it is 0.
		/// </summary>
		private int groupCount;
		/// <summary>
		/// Headers of the envelopes currently open while reading; each is set when its start is
		/// seen and cleared after its trailer is written.
		/// </summary>
		private EdiSegmentData interchangeHeader;
		private EdiSegmentData groupHeader;
		private EdiSegmentData transactionHeader;
		/// <summary>
		/// Trailer segment read before its envelope's closing tag; TakeTrailer consumes it, and
		/// each start of an envelope discards any leftover one.
		/// </summary>
		private EdiSegmentData pendingTrailer;
		/// <summary>
		/// True once an Interchange element supplied a Delimiters attribute long enough to apply.
		/// </summary>
		private bool unaWritten;
		private bool emitEmptyValues;
		private bool includeSegmentNames;
		/// <summary>
		/// 0 writes schema descriptions as desc attributes, 1 writes them as XML comments and
		/// enables code lookups; any other value writes neither.
		/// </summary>
		private int outputMode;
		private bool indentOutput;
		private bool trimValues;
		/// <summary>
		/// Result of the latest parse step, returned by ParseAndCapture.
		/// </summary>
		private EdiSegmentData currentSegment;
		/// <summary>
		/// Set by OnStartElement for an unknown type attribute; makes ParseAndCapture return null.
		/// </summary>
		private string parseError;
		/// <summary>
		/// When false, AppendDelimitersAttribute writes nothing.
		/// </summary>
		private bool writeDelimiters;

		public EdiXmlWriter()
		{
			InitializeEnvelopeNames();
			ResetState(false);
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			unaWritten = false;
			// ResetState(false) left this false; the default constructor turns it back on.
			emitEmptyValues = true;
			includeSegmentNames = true;
			outputMode = 0;
			indentOutput = false;
			trimValues = false;
			writeDelimiters = true;
		}

		/// <summary>
		/// Same as the default constructor except that emitEmptyValues follows the argument.
		/// </summary>
		public EdiXmlWriter(bool emitEmpty)
		{
			InitializeEnvelopeNames();
			ResetState(emitEmpty);
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			unaWritten = false;
			emitEmptyValues = emitEmpty;
			includeSegmentNames = true;
			outputMode = 0;
			indentOutput = false;
			trimValues = false;
			writeDelimiters = true;
		}

		/// <summary>
		/// 0 while outside any transaction set, 1 inside one between segments, 2 inside a segment
		/// element.
		/// </summary>
		private int parseState = 0;
		/// <summary>
		/// Counts elements nested inside the current segment element so that only the segment's own
		/// end tag completes it.
		/// </summary>
		private int segmentDepth = 0;

		/// <summary>
		/// ResetAll runs first and also clears the templates and counters; this method then
		/// restores emitEmptyValues from the argument and drops the inner syntax and the cached
		/// parser, so the next parse builds a fresh parser.
		/// </summary>
		public void ResetState(bool emitEmpty)
		{
			qFV();
			ResetAll();
			innerSyntax = null;
			interchangeHeader = null;
			groupHeader = null;
			transactionHeader = null;
			pendingTrailer = null;
			emitEmptyValues = emitEmpty;
			includeSegmentNames = true;
			outputMode = 0;
			indentOutput = false;
			trimValues = false;
			currentSegment = null;
			parseError = null;
			parser = null;
			parseState = 0;
			segmentDepth = 0;
		}

		public void SetEmitEmptyValues(bool value)
		{
			emitEmptyValues = value;
		}

		public void SetIncludeSegmentNames(bool value)
		{
			includeSegmentNames = value;
		}

		/// <summary>
		/// Acts only when the value differs from c(): the base is updated first, then the inner
		/// syntax if one exists.
		/// </summary>
		public override void SetValidationMode(bool value)
		{
			bool unchanged = (value == c());
			if (!unchanged)
			{
				base.SetValidationMode(value);
				unchanged = (innerSyntax == null);
				if (!unchanged)
				{
					innerSyntax.SetValidationMode(value);
				}
			}
		}

		public void SetOutputMode(int value)
		{
			outputMode = value;
		}

		public void SetIndentOutput(bool value)
		{
			indentOutput = value;
		}

		public void SetTrimValues(bool value)
		{
			trimValues = value;
		}

		public void SetInterchangeTemplate(string value)
		{
			interchangeTemplate = value;
		}

		public void SetFunctionalGroupTemplate(string value)
		{
			functionalGroupTemplate = value;
		}

		public void SetTransactionSetTemplate(string value)
		{
			transactionSetTemplate = value;
		}

		public bool IsUnaWritten()
		{
			bool written = unaWritten;
			return written;
		}

		/// <summary>
		/// Applies only when the inner syntax reports version 1, which is then cast to
		/// EdiEnvelopeV0; in every other case the call does nothing.
		/// </summary>
		public void SetUnaDelimiters(string value)
		{
			bool isEdifact = !(innerSyntax == null) && innerSyntax.GetSyntaxVersion() == 1;
			if (isEdifact)
			{
				EdiEnvelopeV0 envelope = (EdiEnvelopeV0)(innerSyntax);
				envelope.a(value);
			}
		}

		public string GetUnaDelimiters()
		{
			string result;
			// Without a version-1 inner syntax the result is the fixed string "1".
			bool isEdifact = !(innerSyntax == null) && innerSyntax.GetSyntaxVersion() == 1;
			if (isEdifact)
			{
				EdiEnvelopeV0 envelope = (EdiEnvelopeV0)(innerSyntax);
				result = envelope.y();
			}
			else
			{
				result = "1";
			}
			return result;
		}

		public void SetUnaDelimiterString(string value)
		{
			bool isEdifact = !(innerSyntax == null) && innerSyntax.GetSyntaxVersion() == 1;
			if (isEdifact)
			{
				EdiEnvelopeV0 envelope = (EdiEnvelopeV0)(innerSyntax);
				envelope.y(value);
			}
		}

		public void SetWriteDelimiters(bool value)
		{
			writeDelimiters = value;
		}

		/// <summary>
		/// The wrapper reports 2, a value distinct from the inner versions 0, 1, 5 and 7 tested
		/// elsewhere in this class.
		/// </summary>
		public override int GetSyntaxVersion()
		{
			int version = 2;
			return version;
		}

		public override void WriteDelimiterDefaults(IEdiCompositeElement delimiters)
		{
			// Each of the five setters on the delimiter object receives the null character.
			delimiters.o((char)0);
			delimiters.j((char)0);
			delimiters.i((char)0);
			delimiters.h((char)0);
			delimiters.e((char)0);
		}

		/// <summary>
		/// Forwards to the inner syntax and yields an empty name without one; the overrides that
		/// follow use the same pattern, some falling back to the base implementation instead of an
		/// empty value.
		/// </summary>
		public override string GetNodeName(EdiSegmentData segment)
		{
			string result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.GetNodeName(segment);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public override string GetNodeValue(EdiSegmentData segment)
		{
			string result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.GetNodeValue(segment);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public override string GetNodeText(EdiSegmentData segment)
		{
			string result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.GetNodeText(segment);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public override string GetNodeKey(EdiSegmentData segment)
		{
			string result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.GetNodeKey(segment);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public override string GetDocumentName()
		{
			string result;
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				result = innerSyntax.GetDocumentName();
			}
			else
			{
				result = base.GetDocumentName();
			}
			return result;
		}

		/// <summary>
		/// Sets the name on both the inner syntax and the base, so GetDocumentName returns the new
		/// name whether or not an inner syntax exists.
		/// </summary>
		protected internal override void SetDocumentName(string value)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.SetDocumentName(value);
			}
			base.SetDocumentName(value);
		}

		public override EdiSegmentDescriptor FindChildNode(string name)
		{
			EdiSegmentDescriptor result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.FindChildNode(name);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override string GetNodeAlias(EdiSegmentData segment)
		{
			string result;
			bool noInner = (innerSyntax == null);
			if (!noInner)
			{
				result = innerSyntax.GetNodeAlias(segment);
			}
			else
			{
				result = base.GetNodeAlias(segment);
			}
			return result;
		}

		public override bool IsAtDocumentEnd()
		{
			bool atEnd = innerSyntax != null ? innerSyntax.IsAtDocumentEnd() : base.IsAtDocumentEnd();
			return atEnd;
		}

		public override IEdiSyntax GetInnerWriter()
		{
			IEdiSyntax writer = innerSyntax;
			return writer;
		}

		public override void CloseNode(EdiSegmentData segment)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.CloseNode(segment);
			}
		}

		/// <summary>
		/// The context is ignored; passing no error array means a parse error just yields null.
		/// </summary>
		public override EdiSegmentData ResolveContextNode(Measurement context, string xml)
		{
			EdiSegmentData segment = ParseAndCapture(xml, null);
			return segment;
		}

		public override string GetEmptyString()
		{
			string empty = "";
			return empty;
		}

		/// <summary>
		/// The inner syntax runs first, so the segment.Q call after it is applied last; the trailer
		/// and header writers below follow the same order.
		/// </summary>
		public override void WriteNodeOpen(EdiSegmentData segment)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteNodeOpen(segment);
			}
			segment.Q(Q());
		}

		public override void WriteNodeFooter(EdiSegmentData segment)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteNodeFooter(segment);
			}
			segment.Q(u());
		}

		public override void WriteRecordHeader(EdiSchema schema, string name, EdiSegmentData segment)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteRecordHeader(schema, name, segment);
			}
			segment.Q(k());
		}

		public override void NoOpNodeHook(EdiSegmentData segment)
		{
		}

		public override void WriteInterchangeTrailer(EdiSegmentData header, EdiSegmentData trailer, int count)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteInterchangeTrailer(header, trailer, count);
			}
			trailer.Q(o());
		}

		public override void WriteGroupTrailer(EdiSegmentData header, EdiSegmentData trailer, int count)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteGroupTrailer(header, trailer, count);
			}
			trailer.Q(m());
		}

		public override void WriteTransactionTrailer(EdiSchema schema, EdiSegmentData header, EdiSegmentData trailer, int count)
		{
			bool hasInner = !(innerSyntax == null);
			if (hasInner)
			{
				innerSyntax.WriteTransactionTrailer(schema, header, trailer, count);
			}
			trailer.Q(P());
		}

		/// <summary>
		/// The templates are cleared here too, so they must be set again after any reset, including
		/// ResetState.
		/// </summary>
		public override void ResetAll()
		{
			base.ResetAll();
			openTransactionName = "";
			interchangeTemplate = "";
			transactionSetTemplate = "";
			functionalGroupTemplate = "";
			segmentCount = 0;
			transactionCount = 0;
			groupCount = 0;
			unaWritten = false;
			emitEmptyValues = true;
			includeSegmentNames = true;
			outputMode = 0;
			indentOutput = false;
			trimValues = false;
			currentSegment = null;
			parseError = null;
			parser = null;
			parseState = 0;
			segmentDepth = 0;
		}

		/// <summary>
		/// Maps a level code to a new inner syntax: 0 control syntax, 7 DxsSegmentWriter, 1
		/// EdiEnvelopeV0, 3, 4 and 5 EdiEnvelopeV2, V3 and V4. Any other value, such as the -1
		/// StartInterchange passes for an unknown header, sets innerSyntax to null. Only levels 0
		/// and 1 copy the current validation mode.
		/// </summary>
		public void CreateHeaderWriter(int level)
		{
			bool other = !(level == 0);
			if (!other)
			{
				// The control syntax takes emitEmptyValues and includeSegmentNames at creation, so
				// those setters must be called before the header is read to affect it.
				innerSyntax = new IEdiControlSyntax(emitEmptyValues);
				innerSyntax.SetValidationMode(c());
				IEdiControlSyntax controlSyntax = (IEdiControlSyntax)(innerSyntax);
				controlSyntax.B(false);
				controlSyntax.s(includeSegmentNames);
			}
			else
			{
				other = !(level == 7);
				if (!other)
				{
					innerSyntax = new DxsSegmentWriter();
				}
				else
				{
					other = !(level == 1);
					if (!other)
					{
						innerSyntax = new EdiEnvelopeV0();
						innerSyntax.SetValidationMode(c());
					}
					else
					{
						other = !(level == 3);
						if (!other)
						{
							innerSyntax = new EdiEnvelopeV2();
						}
						else
						{
							other = !(level == 4);
							if (!other)
							{
								innerSyntax = new EdiEnvelopeV3();
							}
							else
							{
								other = !(level == 5);
								if (!other)
								{
									innerSyntax = new EdiEnvelopeV4();
								}
								else
								{
									innerSyntax = null;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the previous result and error, hands the text to Parse, then returns whatever
		/// segment the callbacks left in currentSegment; input that completes no segment returns
		/// null. On a parse error the message goes into errors[0] when the array has at least one
		/// slot, and null is returned.
		/// </summary>
		public EdiSegmentData ParseAndCapture(string xml, string[] errors)
		{
			currentSegment = null;
			parseError = null;
			Parse(xml);
			EdiSegmentData result;
			bool noError = (parseError == null);
			if (!noError)
			{
				noError = (errors == null || errors.Length <= 0);
				if (!noError)
				{
					errors[0] = parseError;
				}
				result = null;
			}
			else
			{
				result = currentSegment;
			}
			return result;
		}

		/// <summary>
		/// Takes pendingTrailer and clears it; it is reused only when EdiStringUtil.l matches its
		/// w() against name, otherwise it is dropped and a fresh EdiSegmentData given name through
		/// Q is returned, so an envelope whose trailer was absent from the XML still gets one.
		/// </summary>
		private EdiSegmentData TakeTrailer(string name)
		{
			EdiSegmentData trailer = pendingTrailer;
			pendingTrailer = null;
			EdiSegmentData result;
			bool reuse = trailer != null && EdiStringUtil.l(trailer.w(), name);
			if (!reuse)
			{
				trailer = new EdiSegmentData();
				trailer.Q(name);
			}
			result = trailer;
			return result;
		}

		/// <summary>
		/// Writes a single segment as XML.
		/// </summary>
		public void WriteDocumentNode(EdiSegmentData segment, string newLine, bool includeTrailingEmpty, bool expandCodes, System.Text.StringBuilder output)
		{
			bool inMeta = false;
			string name = segment.w();
			string elementName = name;
			// Names accepted by Lw or Li get a bare opening tag and nothing more: no fields and no
			// closing tag.
			bool skip = !Lw(name) && !Li(name);
			if (!skip)
			{
				output.Append('<');
				output.Append(name);
				output.Append('>');
			}
			else
			{
				// Names accepted by f first close any transaction element left open by an earlier
				// Q(name) node, then open their own element; they get no fields either.
				skip = !f(name);
				if (!skip)
				{
					skip = openTransactionName.Length <= 0;
					if (!skip)
					{
						output.Append("</");
						output.Append(openTransactionName);
						output.Append('>');
						output.Append(newLine);
					}
					openTransactionName = "";
					output.Append('<');
					output.Append(name);
					output.Append('>');
				}
				else
				{
					skip = !w(name);
					if (!skip)
					{
						output.Append('<');
						output.Append(name);
						AppendDelimitersAttribute(output);
						// The xmlns attribute is written only when N() is not empty by
						// EdiStringUtil.Q.
						skip = EdiStringUtil.Q(N());
						if (!skip)
						{
							output.Append(" xmlns=\"");
							output.Append(N());
							output.Append("\"");
						}
						output.Append(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
						// Returns right after the root tag when an inner syntax exists and its
						// qFp() is false, so no Meta block or header fields are written; otherwise
						// the fields go into a Meta child.
						skip = innerSyntax == null || innerSyntax.qFp();
						if (!skip)
						{
							return;
						}
						output.Append(newLine);
						output.Append('<');
						output.Append("Meta");
						output.Append('>');
						output.Append(newLine);
						inMeta = true;
					}
					else
					{
						skip = !X(name);
						if (!skip)
						{
							output.Append('<');
							output.Append(name);
							output.Append('>');
							output.Append(newLine);
							output.Append('<');
							output.Append("Meta");
							output.Append('>');
							output.Append(newLine);
							inMeta = true;
						}
						else
						{
							skip = !Q(name);
							if (!skip)
							{
								output.Append('<');
								output.Append(name);
								output.Append('>');
								output.Append(newLine);
								// The transaction element is named from the schema root above the
								// segment's descriptor, for example "TX-" plus that schema's a();
								// it stays open after this call until an f(name) node closes it.
								openTransactionName = FindTransactionName(segment.e());
								skip = openTransactionName.Length <= 0;
								if (!skip)
								{
									output.Append('<');
									output.Append(openTransactionName);
									output.Append(" ");
									output.Append("type");
									output.Append("=\"");
									output.Append("TransactionSet");
									output.Append("\">");
									output.Append(newLine);
								}
								output.Append('<');
								output.Append("Meta");
								output.Append('>');
								output.Append(newLine);
								inMeta = true;
							}
							else
							{
								EdiSegmentDescriptor descriptor = segment.e();
								// The descriptor tag becomes a comment before the element in mode
								// 1, and a desc attribute in mode 0.
								skip = descriptor == null || outputMode != 1;
								if (!skip)
								{
									AppendComment(descriptor.GetTag(), newLine, output);
								}
								// elementName may differ from the segment name; when the segment
								// has no y() value and the name changed, segment.f receives the
								// original name.
								elementName = EdiStringUtil.T(name, 'S');
								skip = !EdiStringUtil.Q(segment.y()) || elementName == name;
								if (!skip)
								{
									segment.f(name);
								}
								output.Append('<');
								output.Append(elementName);
								output.Append(" ");
								output.Append("type");
								output.Append("=\"");
								output.Append("Segment");
								output.Append("\"");
								skip = EdiStringUtil.Q(segment.y());
								if (!skip)
								{
									output.Append(" ");
									output.Append("SegmentName");
									output.Append("=\"");
									output.Append(segment.y());
									output.Append("\"");
								}
								skip = descriptor == null || outputMode != 0;
								if (!skip)
								{
									AppendDescription(descriptor.GetTag(), output);
								}
								output.Append('>');
								output.Append(newLine);
							}
						}
					}
					// One-slot array shared by all fields of this node, so WriteComposite and
					// WriteSimpleField see the previous field name. A new field with the same name
					// as the one before it gets repeat="false", while repeats 1, 2 and later do
					// not, letting BuildSegment tell separate fields from repeats. Example: A, a
					// second distinct A, then two repeats of B gives A, A repeat="false", B, B.
					string[] lastName = new string[1];
					// includeTrailingEmpty picks the full counts (m() and GetRepeatCount);
					// otherwise the j() count and TrimRepeats are used.
					int fieldCount = includeTrailingEmpty ? segment.m() : segment.j();
					for (int fieldIndex = 0; fieldIndex < fieldCount; fieldIndex++)
					{
						FieldCursor field = segment.LQ(fieldIndex);
						int repeatCount = includeTrailingEmpty ? field.GetRepeatCount() : field.TrimRepeats();
						skip = !field.IsComposite();
						if (!skip)
						{
							skip = !(repeatCount > 0);
							if (!skip)
							{
								for (int repeat = 0; repeat < repeatCount; repeat++)
								{
									WriteComposite(output, field, repeat, newLine, lastName, includeTrailingEmpty, expandCodes);
								}
							}
							else
							{
								// A field with no repeats is still written once, with -1 meaning
								// no current repeat is selected.
								WriteComposite(output, field, -1, newLine, lastName, includeTrailingEmpty, expandCodes);
							}
						}
						else
						{
							skip = !(repeatCount > 0);
							if (!skip)
							{
								for (int repeat = 0; repeat < repeatCount; repeat++)
								{
									WriteSimpleField(output, field, repeat, newLine, lastName, expandCodes);
								}
							}
							else
							{
								WriteSimpleField(output, field, -1, newLine, lastName, expandCodes);
							}
						}
					}
					// Envelope nodes close only Meta, leaving their own element open for the
					// content that follows; segment nodes close their element here.
					skip = !inMeta;
					if (!skip)
					{
						output.Append("</");
						output.Append("Meta");
						output.Append('>');
					}
					else
					{
						output.Append("</");
						output.Append(elementName);
						output.Append('>');
					}
				}
			}
		}

		/// <summary>
		/// Writes the escaped text as an XML comment followed by newLine; null or empty text writes
		/// nothing.
		/// </summary>
		private void AppendComment(string text, string newLine, System.Text.StringBuilder output)
		{
			bool hasText = (text != null && text.Length > 0);
			if (hasText)
			{
				output.Append("<!--");
				AppendEscapedXml(text, output);
				output.Append("-->");
				output.Append(newLine);
			}
		}

		/// <summary>
		/// In mode 1 the value first goes into a comment with no newline. With expand, code and
		/// value become Code and Value elements, each self-closing when empty; only value is
		/// escaped here because callers pass code already escaped. Without expand only code is
		/// written.
		/// </summary>
		private void AppendCodeValue(string code, string value, bool expand, System.Text.StringBuilder output)
		{
			bool skip = !(outputMode == 1);
			if (!skip)
			{
				AppendComment(value, "", output);
			}
			skip = !expand;
			if (!skip)
			{
				skip = !(!(code != null && code.Length != 0));
				if (!skip)
				{
					output.Append("<");
					output.Append("Code");
					output.Append("/>");
				}
				else
				{
					output.Append("<");
					output.Append("Code");
					output.Append(">");
					output.Append(code);
					output.Append("</");
					output.Append("Code");
					output.Append(">");
				}
				skip = !(!(value != null && value.Length != 0));
				if (!skip)
				{
					output.Append("<");
					output.Append("Value");
					output.Append("/>");
				}
				else
				{
					output.Append("<");
					output.Append("Value");
					output.Append(">");
					AppendEscapedXml(value, output);
					output.Append("</");
					output.Append("Value");
					output.Append(">");
				}
			}
			else
			{
				output.Append(code);
			}
		}

		/// <summary>
		/// Writes a desc attribute with escaped text, or nothing for null or empty text.
		/// </summary>
		private void AppendDescription(string description, System.Text.StringBuilder output)
		{
			bool hasDescription = (description != null && description.Length > 0);
			if (hasDescription)
			{
				output.Append(" ");
				output.Append("desc");
				output.Append("=\"");
				AppendEscapedXml(description, output);
				output.Append("\"");
			}
		}

		/// <summary>
		/// Rebuilds a segment from an element written by WriteDocumentNode. The element name
		/// without prefix is the segment name unless a SegmentName attribute replaces it, and each
		/// child element becomes a field or a repeat of the previous field.
		/// </summary>
		private EdiSegmentData BuildSegment(XmlNode node)
		{
			EdiSegmentData segment = new EdiSegmentData();
			segment.Q(StripPrefix(node.k()));
			string segmentName = node.l("SegmentName");
			bool skip = EdiStringUtil.Q(segmentName);
			if (!skip)
			{
				segment.Q(segmentName);
			}
			FieldCursor previous = null;
			string previousName = "";
			bool previousComposite = false;
			bool isNew = true;
			XmlNode child = node.f();
			while (child != null)
			{
				FieldCursor field = null;
				string fieldName = StripPrefix(child.k());
				// A child is composite when typed Composite, or when it has children that are not
				// exactly a Code element then a Value element; so an element with just Code and
				// Value children is an expanded simple value, while one with three children is a
				// composite.
				bool composite = EdiStringUtil.o(child.l("type"), "Composite") || child.HX() > 0 && (child.HX() != 2 || !"Code".Equals(child.xG(0).k()) || !"Value".Equals(child.xG(1).k()));
				bool noRepeat = EdiStringUtil.o(child.l("repeat"), "false");
				isNew = true;
				// A child is folded into the previous field as a repeat only when it has the same
				// name, the same composite kind and no repeat="false" attribute.
				skip = noRepeat || previous == null || !previousName.Equals(fieldName) || !(previousComposite == composite);
				if (!skip)
				{
					field = previous;
					field.AddRepeat();
					isNew = false;
				}
				else
				{
					field = new FieldCursor();
					field.SetValue(fieldName);
					previous = field;
					previousName = fieldName;
					previousComposite = composite;
				}
				skip = !composite;
				if (!skip)
				{
					int componentIndex = 0;
					while (componentIndex < child.HX())
					{
						XmlNode componentNode = child.xG(componentIndex);
						EdiElement2 component = new EdiElement2();
						component.SetRawValue(StripPrefix(componentNode.k()));
						// The same composite test is applied one level down, so components may
						// hold subcomponents but no deeper nesting is read.
						bool subComposite = EdiStringUtil.o(componentNode.l("type"), "Composite") || componentNode.HX() > 0 && (componentNode.HX() != 2 || !"Code".Equals(componentNode.xG(0).k()) || !"Value".Equals(componentNode.xG(1).k()));
						skip = !subComposite;
						if (!skip)
						{
							int subIndex = 0;
							while (subIndex < componentNode.HX())
							{
								XmlNode subNode = componentNode.xG(subIndex);
								EdiElement2 subComponent = new EdiElement2();
								subComponent.SetRawValue(StripPrefix(subNode.k()));
								subComponent.SetName(subNode.Hi());
								component.AddCopy(subComponent);
								subIndex++;
							}
						}
						else
						{
							skip = !(componentNode.HX() <= 0);
							if (!skip)
							{
								component.SetName(componentNode.Hi());
							}
							else
							{
								// When the component has children, such as an expanded Code and
								// Value pair, the first child's Hi() is kept.
								component.SetName(componentNode.xG(0).Hi());
							}
						}
						field.AddOccurrence(component);
						componentIndex++;
					}
				}
				else
				{
					skip = !(child.HX() <= 0);
					if (!skip)
					{
						field.SetLabel(child.Hi());
					}
					else
					{
						// As with components, an expanded simple field keeps its first child's
						// Hi(), which is the Code element for output from AppendCodeValue.
						field.SetLabel(child.xG(0).Hi());
					}
				}
				// Repeats already live in the previous field, so only newly created fields are
				// appended to the segment.
				skip = !isNew;
				if (!skip)
				{
					segment.gf(field);
				}
				child = child.m();
			}
			EdiSegmentData result = segment;
			return result;
		}

		/// <summary>
		/// Writes one repeat of a composite field: an element typed Composite holding one child per
		/// component, with a nested composite component holding its own subcomponent elements.
		/// </summary>
		private void WriteComposite(System.Text.StringBuilder output, FieldCursor field, int repeat, string newLine, string[] lastName, bool includeTrailingEmpty, bool expandCodes)
		{
			EdiNode schema = field.GetSchema();
			field.SetPreferDefault(indentOutput);
			bool skip = (schema == null || outputMode != 1);
			if (!skip)
			{
				AppendComment(schema.P(), newLine, output);
			}
			output.Append("<");
			string compositeName = EdiStringUtil.i(field.GetValue());
			output.Append(compositeName);
			output.Append(" ");
			output.Append("type");
			output.Append("=\"");
			output.Append("Composite");
			output.Append("\"");
			skip = EdiStringUtil.l(lastName[0], compositeName);
			if (!skip)
			{
				lastName[0] = compositeName;
			}
			else
			{
				// A composite sharing the previous field's name is marked repeat="false" only for
				// repeat -1 or 0, matching WriteSimpleField.
				skip = (repeat != -1 && repeat != 0);
				if (!skip)
				{
					output.Append(" ");
					output.Append("repeat");
					output.Append("=\"");
					output.Append("false");
					output.Append("\"");
				}
			}
			skip = (schema == null || outputMode != 0);
			if (!skip)
			{
				AppendDescription(schema.P(), output);
			}
			output.Append(">");
			output.Append(newLine);
			skip = (repeat == -1);
			if (!skip)
			{
				field.SetCurrentRepeat(repeat);
			}
			int componentCount;
			// Trailing empty components are left out unless includeTrailingEmpty is set.
			if (includeTrailingEmpty)
			{
				componentCount = field.GetOccurrenceCount();
			}
			else
			{
				componentCount = field.GetTrimmedCount();
			}
			int componentIndex;
			for (componentIndex = 0; componentIndex < componentCount; componentIndex++)
			{
				EdiElement2 component = field.GetOccurrence(componentIndex);
				component.SetRepeating(indentOutput);
				string componentName = EdiStringUtil.i(component.GetValue());
				// Components without a name are numbered from 1 after the composite, such as
				// "C001.2" for the second component of C001.
				skip = !(componentName.Length <= 0);
				if (!skip)
				{
					componentName = compositeName + "." + (componentIndex + 1);
				}
				EdiNode componentSchema = component.GetSchema();
				bool isComposite = !(componentSchema == null) && componentSchema.B();
				skip = (componentSchema == null || outputMode != 1);
				if (!skip)
				{
					AppendComment(componentSchema.P(), newLine, output);
				}
				output.Append("<");
				output.Append(componentName);
				skip = (componentSchema == null || outputMode != 0);
				if (!skip)
				{
					AppendDescription(componentSchema.P(), output);
				}
				skip = !isComposite;
				if (!skip)
				{
					output.Append(" ");
					output.Append("type");
					output.Append("=\"");
					output.Append("Composite");
					output.Append("\"");
				}
				output.Append(">");
				System.Text.StringBuilder text = new System.Text.StringBuilder();
				skip = isComposite;
				if (!skip)
				{
					AppendEscapedXml(component.GetName(), text);
					// A code lookup happens when the component has a schema and either mode 1 or
					// expandCodes is on; when G() holds, AppendCodeValue writes the content and
					// text is nulled so it is not written twice.
					skip = !(!(componentSchema == null || outputMode != 1 && !expandCodes));
					if (!skip)
					{
						EdiField componentField = (EdiField)componentSchema;
						string codeValue = componentField.l(component.GetName());
						skip = !componentField.G();
						if (!skip)
						{
							AppendCodeValue(text.ToString(), codeValue, expandCodes, output);
							text = null;
						}
					}
				}
				else
				{
					int subCount;
					if (includeTrailingEmpty)
					{
						subCount = component.GetCount();
					}
					else
					{
						subCount = component.FindLastNonEmpty();
					}
					// A newline follows the opening tag only when subcomponent elements come after
					// it.
					skip = (subCount <= 0);
					if (!skip)
					{
						output.Append(newLine);
					}
					for (int subIndex = 0; subIndex < subCount; subIndex++)
					{
						EdiElement2 subComponent = component.GetChild(subIndex);
						subComponent.SetRepeating(indentOutput);
						string subName = EdiStringUtil.i(subComponent.GetValue());
						skip = !(subName.Length <= 0);
						if (!skip)
						{
							// Unnamed subcomponents are numbered from the component name, such as
							// "C001.2.1".
							subName = componentName + "." + (subIndex + 1);
						}
						EdiField subSchema = (EdiField)(subComponent.GetSchema());
						skip = (subSchema == null || outputMode != 1);
						if (!skip)
						{
							AppendComment(subSchema.P(), newLine, output);
						}
						output.Append("<");
						output.Append(subName);
						skip = (subSchema == null || outputMode != 0);
						if (!skip)
						{
							AppendDescription(subSchema.P(), output);
						}
						output.Append(">");
						System.Text.StringBuilder subText = new System.Text.StringBuilder();
						AppendEscapedXml(subComponent.GetName(), subText);
						skip = !(!(subSchema == null || outputMode != 1 && !expandCodes));
						if (!skip)
						{
							string codeValue = subSchema.l(subComponent.GetName());
							skip = !subSchema.G();
							if (!skip)
							{
								AppendCodeValue(subText.ToString(), codeValue, expandCodes, output);
								subText = null;
							}
						}
						skip = (subText == null);
						if (!skip)
						{
							output.Append(subText.ToString());
						}
						output.Append("</");
						output.Append(subName);
						output.Append(">");
						output.Append(newLine);
					}
				}
				skip = (text == null);
				if (!skip)
				{
					output.Append(text.ToString());
				}
				output.Append("</");
				output.Append(componentName);
				output.Append(">");
				output.Append(newLine);
			}
			output.Append("</");
			output.Append(compositeName);
			output.Append(">");
			output.Append(newLine);
		}

		/// <summary>
		/// Writes one repeat of a simple field as an element, selecting the repeat first so that
		/// the schema and label are read for that repeat.
		/// </summary>
		private void WriteSimpleField(System.Text.StringBuilder output, FieldCursor field, int repeat, string newLine, string[] lastName, bool expandCodes)
		{
			bool skip = (repeat == -1);
			if (!skip)
			{
				field.SetCurrentRepeat(repeat);
			}
			EdiField schema = (EdiField)(field.GetSchema());
			skip = (schema == null || outputMode != 1);
			if (!skip)
			{
				AppendComment(schema.P(), newLine, output);
			}
			field.SetPreferDefault(indentOutput);
			string fieldName = EdiStringUtil.i(field.GetValue());
			output.Append("<");
			output.Append(fieldName);
			skip = fieldName.Equals(lastName[0]);
			if (!skip)
			{
				lastName[0] = fieldName;
			}
			else
			{
				skip = (repeat != -1 && repeat != 0);
				if (!skip)
				{
					output.Append(" ");
					output.Append("repeat");
					output.Append("=\"");
					output.Append("false");
					output.Append("\"");
				}
			}
			skip = (schema == null || outputMode != 0);
			if (!skip)
			{
				AppendDescription(schema.P(), output);
			}
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			AppendEscapedXml(field.CurrentLabelText(), text);
			// Empty text either becomes an empty Code and Value pair, when expandCodes is set and
			// the schema's G() holds, or a self-closing tag, which gets xsi:nil="true" when
			// schema.l() holds and schema.m() is above 0.
			skip = (text.Length > 0);
			if (!skip)
			{
				skip = (!expandCodes || schema == null || !schema.G());
				if (!skip)
				{
					output.Append(">");
					AppendCodeValue("", "", expandCodes, output);
					output.Append("</");
					output.Append(fieldName);
					output.Append(">");
				}
				else
				{
					output.Append((schema != null && schema.l() && schema.m() > 0) ? " xsi:nil=\"true\"/>" : "/>");
				}
			}
			else
			{
				output.Append(">");
				// The lookup condition matches WriteComposite but also requires schema.B() to be
				// false.
				skip = !(!(schema == null || outputMode != 1 && !expandCodes || schema.B()));
				if (!skip)
				{
					string codeValue = schema.l(field.CurrentLabelText());
					skip = !schema.G();
					if (!skip)
					{
						AppendCodeValue(text.ToString(), codeValue, expandCodes, output);
						text = null;
					}
				}
				skip = (text == null);
				if (!skip)
				{
					output.Append(text.ToString());
				}
				output.Append("</");
				output.Append(fieldName);
				output.Append(">");
			}
			output.Append(newLine);
		}

		/// <summary>
		/// Builds the Delimiters attribute from the base delimiter object: j(), u(), a '.', the
		/// release character and the repetition character, plus N() when it is non-null.
		/// </summary>
		private void AppendDelimitersAttribute(System.Text.StringBuilder output)
		{
			bool enabled = writeDelimiters;
			if (!enabled)
			{
				return;
			}
			IEdiCompositeElement delimiters = base.i();
			bool skip = delimiters == null || delimiters.l();
			if (!skip)
			{
				char releaseChar;
				// For inner syntax versions 0 and 7 a space stands in the release slot, and a null
				// repetition character is also written as a space, so the value keeps five
				// characters before any terminator.
				releaseChar = ((innerSyntax != null && (innerSyntax.GetSyntaxVersion() == 0 || innerSyntax.GetSyntaxVersion() == 7)) ? ' ' : delimiters.o());
				char repetitionChar = delimiters.i();
				skip = !(repetitionChar == (char)0);
				if (!skip)
				{
					repetitionChar = ' ';
				}
				// OnStartElement reads this attribute back, requiring at least five characters and
				// prefixing "UNA", so a five-character value becomes an eight-character string.
				object[] parts = new object[] { delimiters.j(), delimiters.u(), '.', releaseChar, repetitionChar };
				string value = string.Concat(parts);
				char segmentTerminator = delimiters.N();
				skip = (segmentTerminator == (char)0);
				if (!skip)
				{
					value = string.Concat(value, segmentTerminator);
				}
				output.Append(" ");
				output.Append("Delimiters");
				output.Append("=\"");
				AppendEscapedXml(value, output);
				output.Append("\"");
			}
		}

		/// <summary>
		/// Walks up from the descriptor to the first level-0 node and names the transaction from
		/// it; a null descriptor, or a chain with no level-0 node, gives "TX-NoSchema".
		/// </summary>
		private string FindTransactionName(SchemaNode node)
		{
			string name;
			while (node != null)
			{
				bool notRoot = !(node.GetLevel() == 0);
				if (!notRoot)
				{
					name = BuildRecordName((EdiSchema)node);
					return name;
				}
				node = node.GetParent();
			}
			name = "TX-NoSchema";
			return name;
		}

		/// <summary>
		/// Drops a namespace prefix, so "ns:ISA" becomes "ISA"; a colon in the first position
		/// counts as no prefix and the name is kept.
		/// </summary>
		private string StripPrefix(string name)
		{
			int colon = name.IndexOf(':');
			string result;
			bool noPrefix = !(colon > 0);
			if (!noPrefix)
			{
				result = ArrayUtilities.Vk(name, colon + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}

		/// <summary>
		/// Appends a string to the builder, escaping the characters that XML reserves.
		/// </summary>
		/// <param name="value">The input value.</param>
		/// <param name="output">A Stringbuilder reference.</param>
		public static void AppendEscapedXml(string value, System.Text.StringBuilder output)
		{
			// start marks the first character not yet written; before each entity the characters
			// from start up to the special one are appended through ArrayUtilities.k. value must
			// not be null, since its Length is read.
			int start = 0;
			int index = 0;
			int length = value.Length;
			for (index = 0; index < length; index++)
			{
				char current = value[index];
				bool skip = !(current == '<');
				if (!skip)
				{
					skip = (index <= start);
					if (!skip)
					{
						output.Append(ArrayUtilities.k(value, start, index));
					}
					output.Append("&lt;");
					start = index + 1;
				}
				else
				{
					skip = !(current == '>');
					if (!skip)
					{
						skip = (index <= start);
						if (!skip)
						{
							output.Append(ArrayUtilities.k(value, start, index));
						}
						output.Append("&gt;");
						start = index + 1;
					}
					else
					{
						skip = !(current == '&');
						if (!skip)
						{
							skip = (index <= start);
							if (!skip)
							{
								output.Append(ArrayUtilities.k(value, start, index));
							}
							output.Append("&amp;");
							start = index + 1;
						}
						else
						{
							skip = !(current == '\'');
							if (!skip)
							{
								skip = (index <= start);
								if (!skip)
								{
									output.Append(ArrayUtilities.k(value, start, index));
								}
								output.Append("&apos;");
								start = index + 1;
							}
							else
							{
								skip = !(current == '\"');
								if (!skip)
								{
									skip = (index <= start);
									if (!skip)
									{
										output.Append(ArrayUtilities.k(value, start, index));
									}
									output.Append("&quot;");
									start = index + 1;
								}
								else
								{
									// Control characters 0 to 31, including tab, carriage return
									// and line feed, become numeric character references built
									// from ArrayUtilities.iR.
									skip = !(current >= (char)0 && current <= (char)31);
									if (!skip)
									{
										skip = (index <= start);
										if (!skip)
										{
											output.Append(ArrayUtilities.k(value, start, index));
										}
										output.Append("&#x" + ArrayUtilities.iR(current) + ";");
										start = index + 1;
									}
								}
							}
						}
					}
				}
			}
			// start stays 0 only when nothing was escaped, so the whole value is appended in one
			// call; otherwise the tail after the last special character is appended.
			bool escaped = !(start == 0);
			if (!escaped)
			{
				output.Append(value);
			}
			else
			{
				escaped = (index <= start);
				if (!escaped)
				{
					output.Append(ArrayUtilities.k(value, start, index));
				}
			}
		}

		/// <summary>
		/// Prefixes "TX-" to schema.a(); this is the element name WriteDocumentNode uses for a
		/// transaction set.
		/// </summary>
		public static string BuildRecordName(EdiSchema schema)
		{
			string name = "TX-" + schema.a();
			return name;
		}

		private EdiParser parser = null;

		/// <summary>
		/// The parser is built once with this object as handler and reused; trimValues is read only
		/// at creation, so a later SetTrimValues takes effect after a reset clears the parser.
		/// </summary>
		private void Parse(string xml)
		{
			bool created = !(parser == null);
			if (!created)
			{
				parser = new EdiParser(this, new object());
				parser.lp(true);
				parser.le(false);
				parser.B(trimValues);
				parser.lw(false);
			}
			parser.qOJ(xml);
		}

		public void OnStartElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
		{
			// Inside a segment only nesting depth is tracked; field content is read from the
			// parser's node when the segment closes.
			bool skip = !(parseState == 2);
			if (!skip)
			{
				segmentDepth++;
			}
			else
			{
				switch (parseState)
				{
					case 0:
						name = StripPrefix(name);
						skip = !name.Equals("Interchange");
						if (!skip)
						{
							unaWritten = false;
							// A Delimiters attribute of at least 8 - 3 = 5 characters is prefixed
							// with "UNA" and applied to the base delimiter set.
							string delimiters = parser.lD("Delimiters");
							skip = !(delimiters.Length >= 8 - "UNA".Length);
							if (!skip)
							{
								IEdiCompositeElement delimiterSet = base.i();
								EdiEnvelopeV0.P("UNA" + delimiters, delimiterSet);
								qIp(delimiterSet);
								unaWritten = true;
							}
							// With an inner syntax whose qFp() is false, the interchange starts
							// here with no header; otherwise a header comes from the interchange
							// template if one is set, and without a template StartInterchange
							// waits for the Meta end tag.
							bool passThrough = innerSyntax != null && !innerSyntax.qFp();
							skip = !passThrough && !(interchangeTemplate.Length > 0);
							if (!skip)
							{
								XmlNode header = null;
								skip = passThrough;
								if (!skip)
								{
									header = ParseTemplate(interchangeTemplate, trimValues);
								}
								StartInterchange(header, passThrough);
								skip = (header == null);
								if (!skip)
								{
									header.Hk();
								}
							}
						}
						else
						{
							skip = !(functionalGroupTemplate.Length > 0 && name.Equals("FunctionalGroup"));
							if (!skip)
							{
								XmlNode header = ParseTemplate(functionalGroupTemplate, trimValues);
								StartFunctionalGroup(header);
								header.Hk();
							}
							else
							{
								// With a transaction template, an element typed TransactionSet
								// starts the transaction here and moves to state 1; without one
								// the header is read from Meta in OnEndElement.
								skip = !(transactionSetTemplate.Length > 0 && EdiStringUtil.o(parser.lD("type"), "TransactionSet"));
								if (!skip)
								{
									XmlNode header = ParseTemplate(transactionSetTemplate, trimValues);
									StartTransactionSet(header, parser.oV());
									header.Hk();
									parseState = 1;
								}
							}
						}
						return;
					case 1:
						{
							string type = parser.lD("type");
							// An element with no type attribute whose name contains "Loop" is
							// treated as a loop, and loop elements are passed over.
							skip = !(type == "" && name.Contains("Loop"));
							if (!skip)
							{
								type = "Loop";
							}
							skip = !EdiStringUtil.o(type, "Loop");
							if (!skip)
							{
								return;
							}
							// Any type other than Loop or Segment records parseError; Segment or
							// an empty type enters a segment with depth 0.
							skip = !(type.Length > 0 && !EdiStringUtil.o(type, "Segment"));
							if (!skip)
							{
								parseError = "Invalid type value (" + type + "), it must be TransactionSet, Loop, or Segment.";
							}
							else
							{
								parseState = 2;
								segmentDepth = 0;
							}
							break;
						}
				}
			}
		}

		public void OnEndElement(string namespaceUri, string name, string qualifiedName, bool isEmpty)
		{
			bool proceed;
			// Only the segment's own end tag proceeds: for a segment with one child, the child's
			// end tag finds depth 1 and stops, the segment's end tag finds depth 0 and proceeds,
			// leaving depth -1 until the next segment start resets it.
			if (parseState == 2)
			{
				int depth = segmentDepth;
				segmentDepth--;
				proceed = depth <= 0;
			}
			else
			{
				proceed = true;
			}
			if (proceed)
			{
				bool skip;
				switch (parseState)
				{
					case 0:
						name = StripPrefix(name);
						// A closing Meta completes the header of its parent envelope: Interchange,
						// FunctionalGroup or a TransactionSet-typed element; a Meta without such a
						// parent yields a plain segment.
						skip = !EdiStringUtil.o(name, "Meta");
						if (!skip)
						{
							XmlNode parent = parser.oV().D();
							skip = (parent == null);
							if (!skip)
							{
								name = StripPrefix(parent.k());
								skip = !name.Equals("Interchange");
								if (!skip)
								{
									StartInterchange(parser.oV(), !(innerSyntax == null) && innerSyntax.qFp() == false);
								}
								else
								{
									skip = !name.Equals("FunctionalGroup");
									if (!skip)
									{
										StartFunctionalGroup(parser.oV());
									}
									else
									{
										skip = !EdiStringUtil.o(parent.l("type"), "TransactionSet");
										if (!skip)
										{
											StartTransactionSet(parser.oV(), parent);
											parseState = 1;
										}
										else
										{
											currentSegment = BuildSegment(parser.oV());
										}
									}
								}
							}
							else
							{
								currentSegment = BuildSegment(parser.oV());
							}
							parser.ll(true);
						}
						else
						{
							// Outside a transaction set a Segment-typed element is accepted only
							// as a trailer named m() or o(), or as TA1 under inner syntax version
							// 0; anything else raises PgpException.
							skip = !EdiStringUtil.o(parser.oV().l("type"), "Segment");
							if (!skip)
							{
								EdiSegmentData segment = BuildSegment(parser.oV());
								skip = !(name.Equals(m()) || name.Equals(o()));
								if (!skip)
								{
									pendingTrailer = segment;
								}
								else
								{
									skip = (innerSyntax == null || innerSyntax.GetSyntaxVersion() != 0 || !name.Equals("TA1"));
									if (!skip)
									{
										currentSegment = segment;
									}
									else
									{
										throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
									}
								}
							}
							else
							{
								skip = !name.Equals("TransactionSet");
								if (!skip)
								{
									parser.ll(true);
								}
								else
								{
									skip = !name.Equals("FunctionalGroup");
									if (!skip)
									{
										// The group trailer is the pending one if its name
										// matches, or a new one, and is given transactionCount.
										currentSegment = TakeTrailer(m());
										innerSyntax.WriteGroupTrailer(groupHeader, currentSegment, transactionCount);
										parser.ll(true);
										groupHeader = null;
									}
									else
									{
										skip = !name.Equals("Interchange");
										if (!skip)
										{
											currentSegment = TakeTrailer(o());
											// The interchange trailer count is groupCount, or
											// transactionCount when the interchange had no groups.
											innerSyntax.WriteInterchangeTrailer(interchangeHeader, currentSegment, groupCount == 0 ? transactionCount : groupCount);
											parser.ll(true);
											interchangeHeader = null;
										}
									}
								}
							}
						}
						return;
					case 1:
						// Leaving the transaction set writes its trailer with segmentCount + 2, so
						// three body segments give 5; every end tag in this state, including loop
						// ends, calls parser.ll(true).
						skip = !EdiStringUtil.o(parser.oV().l("type"), "TransactionSet");
						if (!skip)
						{
							currentSegment = TakeTrailer(P());
							innerSyntax.WriteTransactionTrailer(null, transactionHeader, currentSegment, segmentCount + 2);
							parseState = 0;
							transactionHeader = null;
						}
						parser.ll(true);
						return;
					case 2:
						{
							EdiSegmentData segment = BuildSegment(parser.oV());
							// Trailer-named segments are held for TakeTrailer and not counted; any
							// other segment becomes the result and adds to segmentCount.
							skip = !(segment.w().Equals(P()) || segment.w().Equals(m()) || segment.w().Equals(o()));
							if (!skip)
							{
								pendingTrailer = segment;
							}
							else
							{
								currentSegment = segment;
								segmentCount++;
							}
							parseState = 1;
							parser.ll(true);
							break;
						}
				}
			}
		}

		/// <summary>
		/// The remaining callbacks ignore their input; content is read from parser nodes at end
		/// tags instead.
		/// </summary>
		public void OnDataRaw(string value)
		{
		}

		public void OnCommentRaw(string value)
		{
		}

		public void OnProcessingInstruction(string value)
		{
		}

		public void OnErrorInfo(int code, string message)
		{
		}

		public void OnAttributeList(string name, string[] values)
		{
		}

		public void OnTextRaw(string value)
		{
		}

		public void OnEvdeFenStart(string value)
		{
		}

		public void OnEntitySkipped(string value)
		{
		}

		public void OnAttributeRaw(string name, string value)
		{
		}

		public void OnNamespaceDeclaration(string prefix, string uri)
		{
		}

		/// <summary>
		/// Picks the inner syntax from the prefix of the header's first segment: ISA level 0, DXS
		/// 7, UNB 1, STX 3, FHS 5, anything else none. In pass-through mode the existing inner
		/// syntax is kept. It then builds interchangeHeader and resets all counters.
		/// </summary>
		private void StartInterchange(XmlNode header, bool passThrough)
		{
			bool skip = (passThrough || header == null);
			if (!skip)
			{
				string segmentName = "";
				XmlNode first = header.xG(0);
				// A header with no first child is accepted only under inner syntax version 5,
				// where it counts as FHS; otherwise PgpException is raised.
				skip = !(first == null);
				if (!skip)
				{
					skip = (innerSyntax == null || innerSyntax.GetSyntaxVersion() != 5);
					if (!skip)
					{
						segmentName = "FHS";
					}
					else
					{
						throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
					}
				}
				else
				{
					segmentName = StripPrefix(first.k());
				}
				skip = !segmentName.StartsWith("ISA", StringComparison.Ordinal);
				if (!skip)
				{
					CreateHeaderWriter(0);
					jev = innerSyntax.j();
					skip = !unaWritten;
					if (!skip)
					{
						// For ISA and DXS headers after delimiters were applied, a copy of the
						// base delimiter set with e() given the null character replaces the
						// current one.
						IEdiCompositeElement delimiterSet = new IEdiCompositeElement();
						delimiterSet.tY(base.i());
						delimiterSet.e((char)0);
						qIp(delimiterSet);
					}
				}
				else
				{
					skip = !segmentName.StartsWith("DXS", StringComparison.Ordinal);
					if (!skip)
					{
						CreateHeaderWriter(7);
						jev = innerSyntax.j();
						skip = !unaWritten;
						if (!skip)
						{
							IEdiCompositeElement delimiterSet = new IEdiCompositeElement();
							delimiterSet.tY(base.i());
							delimiterSet.e((char)0);
							qIp(delimiterSet);
						}
					}
					else
					{
						skip = !segmentName.StartsWith("UNB", StringComparison.Ordinal);
						if (!skip)
						{
							CreateHeaderWriter(1);
							jev = innerSyntax.j();
						}
						else
						{
							skip = !segmentName.StartsWith("STX", StringComparison.Ordinal);
							if (!skip)
							{
								CreateHeaderWriter(3);
								jev = innerSyntax.j();
							}
							else
							{
								skip = !segmentName.StartsWith("FHS", StringComparison.Ordinal);
								if (!skip)
								{
									CreateHeaderWriter(5);
									jev = innerSyntax.j();
								}
								else
								{
									CreateHeaderWriter(-1);
								}
							}
						}
					}
				}
				// No header is built when there is no inner syntax or the first segment does not
				// start with innerSyntax.Q().
				skip = !(innerSyntax != null && segmentName.StartsWith(innerSyntax.Q(), StringComparison.Ordinal));
				if (skip)
				{
					return;
				}
			}
			else
			{
				skip = !passThrough;
				if (!skip)
				{
					jev = innerSyntax.j();
				}
				else
				{
					return;
				}
			}
			interchangeHeader = header == null ? new EdiSegmentData() : BuildSegment(header);
			interchangeHeader.Q(innerSyntax.Q());
			pendingTrailer = null;
			// For EdiEnvelopeV0, the second occurrence of a composite first field is passed to a()
			// unless ArrayUtilities.iV returns true for it.
			if (innerSyntax is EdiEnvelopeV0)
			{
				FieldCursor firstField = interchangeHeader.LQ(0);
				skip = (firstField == null || !firstField.IsComposite());
				if (!skip)
				{
					string value = firstField.GetOccurrence(1).GetName();
					skip = ArrayUtilities.iV(value);
					if (!skip)
					{
						((EdiEnvelopeV0)(innerSyntax)).a(value);
					}
				}
			}
			groupCount = transactionCount = segmentCount = 0;
			currentSegment = interchangeHeader;
		}

		/// <summary>
		/// Requires an open interchange; a header with no first child raises PgpException, and one
		/// whose first segment does not start with innerSyntax.u() is ignored without error.
		/// </summary>
		private void StartFunctionalGroup(XmlNode header)
		{
			bool skip = !(interchangeHeader == null);
			if (!skip)
			{
				throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
			}
			skip = (header == null);
			if (!skip)
			{
				XmlNode first = header.xG(0);
				skip = !(first == null);
				if (!skip)
				{
					throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
				}
				string segmentName = StripPrefix(first.k());
				skip = (innerSyntax == null || !segmentName.StartsWith(innerSyntax.u(), StringComparison.Ordinal));
				if (!skip)
				{
					groupHeader = BuildSegment(header);
					groupHeader.Q(innerSyntax.u());
					pendingTrailer = null;
					// A new group adds to groupCount and restarts the transaction and segment
					// counts for it.
					groupCount++;
					transactionCount = segmentCount = 0;
					currentSegment = groupHeader;
				}
			}
		}

		/// <summary>
		/// Requires an open interchange. With no open group, the parent and each ancestor are
		/// checked, and a FunctionalGroup among them raises PgpException, so a transaction inside a
		/// group element whose header was not read is rejected.
		/// </summary>
		private void StartTransactionSet(XmlNode header, XmlNode parent)
		{
			bool skip = !(interchangeHeader == null);
			if (!skip)
			{
				throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
			}
			skip = (groupHeader != null || parent == null);
			if (!skip)
			{
				do
				{
					skip = !"FunctionalGroup".Equals(StripPrefix(parent.k()));
					if (!skip)
					{
						throw new PgpException(1014, "Invalid input: Document contains incomplete segments.");
					}
					parent = parent.D();
					skip = !(parent == null);
				}
				while (skip);
			}
			skip = (innerSyntax == null || header == null);
			if (!skip)
			{
				// The header is built only when both an inner syntax and a header node exist;
				// transactionCount then grows and segmentCount restarts.
				transactionHeader = BuildSegment(header);
				transactionHeader.Q(innerSyntax.k());
				pendingTrailer = null;
				transactionCount++;
				segmentCount = 0;
				currentSegment = transactionHeader;
			}
		}

		/// <summary>
		/// Parses a template with its own handler-less parser using the same settings as Parse and
		/// returns the node found at "/[1]"; callers call Hk() on it once the header has been
		/// built.
		/// </summary>
		private static XmlNode ParseTemplate(string xml, bool trim)
		{
			EdiParser templateParser = new EdiParser(null, new object());
			templateParser.lp(true);
			templateParser.le(false);
			templateParser.B(trim);
			templateParser.qOJ(xml);
			XmlNode root = templateParser.la("/[1]");
			return root;
		}
	}
}
