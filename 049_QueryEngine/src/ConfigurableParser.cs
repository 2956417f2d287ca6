/*
 * Wraps a JsonNode2 engine, which gets this object as its host, behind settings and event methods.
 * Setters store input text, paths and flags, ParseInput feeds the chosen input into the engine,
 * and GetOption reads or writes options by name. Most accessors pass straight through to the
 * engine, but some options, such as PrettyPrint and Escape8BitASCII, live only in fields here.
 * Notify methods and OnParseError forward events to the owner when it implements IParseListener
 * and drop them otherwise.
 */
using System.IO;
using System.Text;

namespace QueryEngine
{
	internal sealed class ConfigurableParser : ParserBase, IParseHost
	{
		private JsonNode2 engine;
		private bool autoFlush;
		private IParseListener listener;
		private string inputText = "";
		/// <summary>
		/// SetOutput and Reset replace this builder rather than clear it.
		/// </summary>
		private System.Text.StringBuilder output = new System.Text.StringBuilder();
		private string inputPath = "";
		private string outputPath = "";
		private bool closeInput = false;
		private bool closeOutput = false;
		private ContentType inputStream = null;
		private ContentType outputStream = null;
		/// <summary>
		/// Used only when ParseInput reads a stream already in inputStream; a source opened from
		/// inputPath is closed in every case.
		/// </summary>
		private bool closeInputAfterProcess = true;
		private bool closeOutputAfterProcess = true;
		private bool prettyPrint = false;
		private string endElement = "";
		private bool enableWhitespace = true;
		private bool escape8BitAscii = true;
		private bool escapeForwardSlashes = true;
		private ParseSession session = new ParseSession();
		/// <summary>
		/// Any CodecException from the first Reset is swallowed, so construction does not fail
		/// there.
		/// </summary>
		public ConfigurableParser(object owner, object syncRoot)
			: base(syncRoot)
		{
			if (owner is IParseListener)
			{
				listener = (IParseListener)owner;
			}

			engine = new JsonNode2(this, asy);
			CharsetSettings.v("UTF-8");
			try
			{
				Reset();
			}
			catch (CodecException)
			{
			}
		}

		public bool IsDomBuilt()
		{
			bool result = engine.E();
			return result;
		}

		public void SetDomBuilt(bool value)
		{
			engine.E(value);
		}

		public void SetInputText(string value)
		{
			inputText = value;
		}

		public void SetOutput(string value)
		{
			output = new System.Text.StringBuilder();
			output.Append(value);
		}

		public void SetInputPath(string value)
		{
			inputPath = value;
		}

		public void SetOutputPath(string value)
		{
			outputPath = value;
		}

		public void SetAutoFlush(bool value)
		{
			autoFlush = value;
		}

		public void SetEnableWhitespace(bool value)
		{
			enableWhitespace = value;
		}

		public LinkCollection GetNodes()
		{
			LinkCollection result = engine.hM();
			return result;
		}

		public string GetInputFormatName()
		{
			string result = engine.hx();
			return result;
		}

		public void EnsureSupported(string value)
		{
			if (!AsciiBytes.uT(value))
			{
				throw new CodecException(702, "Not yet implemented.");
			}
		}

		public int GetNestingDepth()
		{
			int result = engine.hN();
			return result;
		}

		public void SetEndElement(string value)
		{
			endElement = value;
		}

		public string GetRecordStartDelimiter()
		{
			string result = engine.hc();
			return result;
		}

		public void SetRecordStartDelimiter(string value)
		{
			engine.CC(value);
		}

		public string GetErrorMessage()
		{
			string result = engine.hT();
			return result;
		}

		public void EnsureSupportedOutput(string value)
		{
			if (!AsciiBytes.uT(value))
			{
				throw new CodecException(702, "Not yet implemented.");
			}
		}

		public int GetStringProcessingOptions()
		{
			int result = engine.q();
			return result;
		}

		public void SetStringProcessingOptions(int value)
		{
			engine.S(value);
		}

		/// <summary>
		/// Leaves option fields such as prettyPrint, the escape flags and the close-after-process
		/// settings unchanged.
		/// </summary>
		public void Reset()
		{
			endElement = "";
			inputText = "";
			output = new System.Text.StringBuilder();
			inputPath = "";
			outputPath = "";
			autoFlush = false;
			enableWhitespace = true;
			closeInput = false;
			closeOutput = false;
			engine.h();
			session.Clear();
		}

		public void ParseInput()
		{
			// A non-zero engine.B() with the DOM built is rejected with code 202 before any input
			// is read.
			if (engine.B() != 0 && IsDomBuilt())
			{
				throw new CodecException(202, "When InputFormat is not SINGLE(0), BuildDOM should be set to false.");
			}

			// When base.q(inputPath) is positive, a source opened from inputPath replaces any
			// stream in inputStream. Only this branch calls engine.h() first; the inputText branch
			// goes straight to engine.Ck.
			if (inputStream != null || base.q(inputPath) > 0)
			{
				try
				{
					engine.h();
					if (base.q(inputPath) > 0)
					{
						inputStream = new FileInputSource(inputPath);
						closeInput = true;
					}
					else
					{
						closeInput = closeInputAfterProcess;
					}

					System.IO.TextReader reader = StreamUtil.n(inputStream, CharsetSettings.W());
					// Reads up to 131072 chars at a time and passes each filled part to engine.n
					// until Read returns 0.
					char[] chunk = new char[131072];
					int count;
					while ((count = reader.Read(chunk, 0, chunk.Length)) > 0)
					{
						engine.n(chunk, 0, count);
					}
				}
				catch (System.IO.IOException error)
				{
					throw new CodecException(305, "Can't read file \"" + inputPath + "\": " + CodecException.R(error));
				}
				finally
				{
					// Runs on both success and failure. inputStream is cleared so a later parse
					// does not reuse a closed source, and close errors are ignored.
					if (closeInput && inputStream != null)
					{
						try
						{
							inputStream.Tm();
						}
						catch (System.IO.IOException)
						{}

						inputStream = null;
					}
				}
			}
			else
			{
				engine.Ck(inputText);
			}

			// After all input is read, if engine.CH accepts endElement, it is passed to engine.CC
			// and the parse aborts with code 0 and engine.hT().
			if (endElement.Length > 0)
			{
				if (engine.CH(endElement))
				{
					engine.CC(endElement);
					throw new CodecException(0, engine.hT());
				}
			}
		}

		public void WriteChars(char[] chars, int offset, int count)
		{
			engine.n(chars, offset, count);
		}

		public bool CheckRecordEnd(string value)
		{
			bool result = engine.CH(value);
			return result;
		}

		public bool CheckNamePrefix(string value)
		{
			bool result = engine.CQ(value);
			return result;
		}

		public int GetStackIndexAt(int index)
		{
			int result = engine.hy().L(index);
			return result;
		}

		public string GetStackNameAt(int index)
		{
			string result = engine.hy().h(index);
			return result;
		}

		public int GetStackDepth()
		{
			int result = engine.hy().t();
			return result;
		}

		/// <summary>
		/// Each branch matches a name with option.u. When option.g() is true it returns the current
		/// value as a string; otherwise it applies the new value and the method returns "". Names
		/// that match nothing go to base.GetOption.
		/// </summary>
		protected internal override string GetOption(OptionQuery option)
		{
			if (option.u("CacheContent"))
			{
				if (option.g())
				{
					return "" + engine.hR();
				}

				engine.f(option.B());
			}
			else if (option.u("ReturnRawString"))
			{
				// Stored inverted: the getter negates engine.v() and the setter passes the negated
				// value.
				if (option.g())
				{
					return "" + !engine.v();
				}

				engine.R(!option.B());
			}
			else if (option.u("IgnoreExtraChars"))
			{
				if (option.g())
				{
					return "" + engine.hL();
				}

				engine.t(option.B());
			}
			else if (option.u("FireEventsOnBrackets"))
			{
				if (option.g())
				{
					return "" + engine.hh();
				}

				engine.v(option.B());
			}
			else if (option.u("XPathZeroBased"))
			{
				if (option.g())
				{
					return "" + engine.hI();
				}

				engine.L(option.B());
			}
			else if (option.u("TrackNameStackIndexes"))
			{
				if (option.g())
				{
					return "" + engine.hK();
				}

				engine.W(option.B());
			}
			else if (option.u("FireEndElementBeforeStackUpdate"))
			{
				if (option.g())
				{
					return "" + engine.hB();
				}

				engine.B(option.B());
			}
			else if (option.u("StringProcessingOptions"))
			{
				if (option.g())
				{
					return "" + GetStringProcessingOptions();
				}

				SetStringProcessingOptions(option.d());
			}
			else if (option.u("XpathNotation"))
			{
				if (option.g())
				{
					return "" + engine.Z();
				}

				engine.i(option.d());
			}
			else if (option.u("CloseInputStreamAfterProcess"))
			{
				if (option.g())
				{
					return "" + closeInputAfterProcess;
				}

				closeInputAfterProcess = option.B();
			}
			else if (option.u("CloseOutputStreamAfterProcess"))
			{
				if (option.g())
				{
					return "" + closeOutputAfterProcess;
				}

				closeOutputAfterProcess = option.B();
			}
			else if (option.u("Escape8BitASCII"))
			{
				if (option.g())
				{
					return "" + escape8BitAscii;
				}

				escape8BitAscii = option.B();
			}
			else if (option.u("ShowXTextForComplexElement"))
			{
				if (option.g())
				{
					return "" + engine.hU();
				}

				engine.a(option.B());
			}
			else if (option.u("RecordStartDelimiter"))
			{
				if (option.g())
				{
					return engine.R();
				}

				engine.k(option.u());
			}
			else if (option.u("RecordEndDelimiter"))
			{
				if (option.g())
				{
					return engine.M();
				}

				engine.g(option.u());
			}
			else if (option.u("InputFormat"))
			{
				if (option.g())
				{
					return "" + engine.B();
				}

				engine.C(option.d());
			}
			else if (option.u("PrettyPrint"))
			{
				if (option.g())
				{
					return "" + prettyPrint;
				}

				prettyPrint = option.B();
			}
			else if (option.u("EscapeForwardSlashes"))
			{
				if (option.g())
				{
					return "" + escapeForwardSlashes;
				}

				escapeForwardSlashes = option.B();
			}
			else if (option.u("ElementXPath") && option.g())
			{
				return engine.hF();
			}
			else if (option.u("FireEventsForXML"))
			{
				if (option.g())
				{
					return "" + engine.hj();
				}

				// Also passes the value to engine.v, the same setter that FireEventsOnBrackets
				// uses.
				engine.v(option.B());
				engine.X(option.B());
			}
			else
			{
				return base.GetOption(option);
			}

			return "";
		}

		public override void Dispose(bool disposing)
		{
			// The base class is disposed even when engine is null.
			if (engine != null)
			{
				engine.Dispose();
			}

			base.Dispose(disposing);
		}

		public override void OnParseError(int code, string message)
		{
			if (listener != null)
			{
				listener.Ao(code, message);
			}
		}

		public void NotifyElementStart(string value)
		{
			if (listener != null)
			{
				listener.VV(value);
			}
		}

		public void NotifyElementEnd(string value)
		{
			if (listener != null)
			{
				listener.VG(value);
			}
		}

		public void NotifyText(string value)
		{
			if (listener != null)
			{
				listener.VI(value);
			}
		}

		public void NotifyComment(string value)
		{
			if (listener != null)
			{
				listener.Vl(value);
			}
		}

		public void NotifyDocumentStart()
		{
			if (listener != null)
			{
				listener.Vj();
			}
		}

		public void NotifyDocumentEnd()
		{
			if (listener != null)
			{
				listener.VA();
			}
		}
	}
}
