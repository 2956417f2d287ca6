/*
 * Holds the transform settings between TransformChain and SignatureBuilder: whitespace and
 * line-ending flags, progress-event flags, log level and a progress range. EmitText and
 * EmitProgress are empty hooks here for subclasses to override; WriteLog and the progress methods
 * route through them. ReadOptionValue reads or sets these settings by option name. A set of
 * "Transform" builds transform XML from the stored TransformOptions text, split as type, algorithm
 * and options, together with the supplied value.
 */
using System;
using System.Data;
using System.Text;

namespace QueryRewriting
{
	internal class TransformOptions : TransformChain, ITransformOptions
	{
		/// <summary>
		/// Input shorter than this and free of '&lt;' is written as a URI rather than as XML.
		/// </summary>
		private const int MaxInlineTextLength = 256;
		private const int ErrorInvalidTransform = 602;

		protected internal bool PreserveWhitespace;
		protected internal bool NormalizeLineEndings;
		protected internal bool ReadFromProgressEvent;
		protected internal bool StrictMode;
		protected internal bool WriteToProgressEvent;
		protected internal bool IncludeComments;
		protected internal int LogLevel;
		protected internal long BytePosition;
		protected internal int CurrentProgress;
		protected internal int StartProgress;
		protected internal int EndProgress;

		public virtual void EmitText(string text)
		{
		}

		public virtual void EmitProgress(long bytes, int percent, int step, bool[] cancel)
		{
		}

		/// <summary>
		/// Within this class and its callers through it, GetStepCount returns PreserveWhitespace.
		/// </summary>
		public new bool GetStepCount()
		{
			bool result = PreserveWhitespace;
			return result;
		}

		public void SetPreserveWhitespace(bool value)
		{
			PreserveWhitespace = value;
		}

		/// <summary>
		/// Within this class LastStep returns NormalizeLineEndings.
		/// </summary>
		public new bool LastStep()
		{
			bool result = NormalizeLineEndings;
			return result;
		}

		public void SetNormalizeLineEndings(bool value)
		{
			NormalizeLineEndings = value;
		}

		public bool GetReadFromProgressEvent()
		{
			bool result = ReadFromProgressEvent;
			return result;
		}

		public void SetReadFromProgressEvent(bool value)
		{
			ReadFromProgressEvent = value;
		}

		public bool GetWriteToProgressEvent()
		{
			bool result = WriteToProgressEvent;
			return result;
		}

		public void SetWriteToProgressEvent(bool value)
		{
			WriteToProgressEvent = value;
		}

		public bool GetStrictMode()
		{
			bool result = StrictMode;
			return result;
		}

		public void SetStrictMode(bool value)
		{
			StrictMode = value;
		}

		public bool GetIncludeComments()
		{
			bool result = IncludeComments;
			return result;
		}

		public void SetIncludeComments(bool value)
		{
			IncludeComments = value;
		}

		public int GetLogLevel()
		{
			int result = LogLevel;
			return result;
		}

		public void SetLogLevel(int value)
		{
			LogLevel = value;
		}

		public long GetBytePosition()
		{
			long result = BytePosition;
			return result;
		}

		public void SetBytePosition(long value)
		{
			BytePosition = value;
		}

		public int GetStartProgress()
		{
			int result = StartProgress;
			return result;
		}

		public void SetStartProgress(int value)
		{
			StartProgress = value;
		}

		public int GetEndProgress()
		{
			int result = EndProgress;
			return result;
		}

		public void SetEndProgress(int value)
		{
			EndProgress = value;
		}

		public void WriteLog(string message, int level)
		{
			// A message is emitted when its level is at or below LogLevel. With the default of 1,
			// levels 0 and 1 pass and level 2 is dropped.
			if (level <= LogLevel)
			{
				EmitText(message);
			}
		}

		public void SetProgressRange(long bytes, int start, int end, int percent, int step, bool[] cancel)
		{
			BytePosition = bytes;
			StartProgress = start;
			EndProgress = end;
			// Integer arithmetic with the multiply done first. Example: start 20, end 60, percent
			// 50 gives 20 + 40*50/100 = 40, and percent 33 gives 20 + 1320/100 = 33 after
			// truncation.
			CurrentProgress = StartProgress + ((EndProgress - StartProgress) * percent / 100);
			EmitProgress(BytePosition, CurrentProgress, step, cancel);
		}

		public void UpdateProgress(int progress, int step, bool[] cancel)
		{
			CurrentProgress = progress;
			EmitProgress(BytePosition, CurrentProgress, step, cancel);
		}

		public void UpdateBytes(long bytes, int step, bool[] cancel)
		{
			// Only the byte count changes; the progress percentage is left as it stands.
			EmitProgress(bytes, CurrentProgress, step, cancel);
		}

		public void WriteText(string text)
		{
			WriteOutput(text);
		}

		public string GetOutputText()
		{
			string result = GetOutput();
			return result;
		}

		public void SetOutputText(string text)
		{
			SetOutput(text);
		}

		private void BuildTransform(string input, string type, string algorithm, string options, TextBuffer output)
		{
			BuildTransformText(input, type, algorithm, options, output);
		}

		public void BuildTransformText(string input, string type, string algorithm, string options, TextBuffer output)
		{
			// For example, a short value such as "T#1" is written as a URI, while anything
			// containing '<' or 256 or more characters long is written as XML.
			bool isInline = TextLength(input) < MaxInlineTextLength && IndexOf(input, "<", 0) < 0;
			TransformWriter writer = new TransformWriter();
			writer.Initialize(type, algorithm, PreserveWhitespace, NormalizeLineEndings, options);
			if (isInline)
			{
				writer.WriteUri(input);
			}
			else
			{
				writer.WriteXml(input, true);
			}
			output.SetText(writer.GetXml());
		}

		public override void ResetState()
		{
			base.ResetState();
			PreserveWhitespace = false;
			// NormalizeLineEndings is the only flag that defaults to true.
			NormalizeLineEndings = true;
			ReadFromProgressEvent = false;
			WriteToProgressEvent = false;
			IncludeComments = false;
			StrictMode = false;
			LogLevel = 1;
			BytePosition = 0;
			CurrentProgress = 0;
			StartProgress = 0;
			EndProgress = 0;
			SetTransformOptions(this);
		}

		public virtual void OnFinish()
		{
		}

		private void ParseTransformOptions(TextBuffer type, TextBuffer algorithm, TextBuffer options)
		{
			StringList parts = new StringList();
			type.Clear();
			algorithm.Clear();
			// The stored TransformOptions text is split on commas. For example, "T,A,O" gives type
			// T, algorithm A and options O, while "T" alone leaves algorithm empty. Parts after
			// the third are ignored, and options is not cleared here, so callers pass a fresh
			// buffer.
			SplitString(transformOptions.GetText(), ",", parts);
			if (parts.GetCount() == 0)
			{
				// Text that splits into no parts is rejected with error 602.
				throw new InteropException(ErrorInvalidTransform, "Transform type must not be empty");
			}
			type.SetText(parts.Get(0));
			if (parts.GetCount() > 1)
			{
				algorithm.SetText(parts.Get(1));
			}
			if (parts.GetCount() > 2)
			{
				options.SetText(parts.Get(2));
			}
		}

		public TransformOptions(Object source, Object context) : base(source, context)
		{
			// An InteropException raised while resetting is swallowed so that construction still
			// completes.
			try
			{
				ResetState();
			}
			catch (InteropException)
			{
			}
		}

		protected internal override string ReadOptionValue(OptionReader reader)
		{
			string result;
			// Transform works only as a set. The result is the built XML, which is also left in
			// outputBuffer; a query of this name falls through to the base options.
			if (reader.IsOption("Transform") && !reader.IsQuery())
			{
				TextBuffer type = new TextBuffer();
				TextBuffer algorithm = new TextBuffer();
				TextBuffer options = new TextBuffer();
				ParseTransformOptions(type, algorithm, options);
				// This catches an empty first part, such as ",A", which passes the part-count
				// check.
				if (type.GetLength() == 0)
				{
					throw new InteropException(ErrorInvalidTransform, "Transform type must not be empty");
				}
				LookupTransform(type.GetText(), type);
				BuildTransform(reader.GetString(), type.GetText(), algorithm.GetText(), options.GetText(), outputBuffer);
				result = outputBuffer.GetText();
			}
			else if (reader.IsOption("TransformOptions"))
			{
				if (reader.IsQuery())
				{
					result = transformOptions.GetText();
				}
				else
				{
					transformOptions.SetText(reader.GetString());
					result = "";
				}
			}
			else if (reader.IsOption("LogLevel"))
			{
				if (reader.IsQuery())
				{
					// Values are returned as text, with booleans as "True" or "False".
					result = "" + GetLogLevel();
				}
				else
				{
					SetLogLevel(reader.GetInt());
					result = "";
				}
			}
			else if (reader.IsOption("PreserveWhitespace"))
			{
				if (reader.IsQuery())
				{
					result = "" + GetStepCount();
				}
				else
				{
					SetPreserveWhitespace(reader.GetBool());
					result = "";
				}
			}
			else if (reader.IsOption("NormalizeLineEndings"))
			{
				if (reader.IsQuery())
				{
					result = "" + LastStep();
				}
				else
				{
					SetNormalizeLineEndings(reader.GetBool());
					result = "";
				}
			}
			else if (reader.IsOption("ReadFromProgressEvent"))
			{
				if (reader.IsQuery())
				{
					result = "" + GetReadFromProgressEvent();
				}
				else
				{
					SetReadFromProgressEvent(reader.GetBool());
					result = "";
				}
			}
			else if (reader.IsOption("WriteToProgressEvent"))
			{
				if (reader.IsQuery())
				{
					result = "" + GetWriteToProgressEvent();
				}
				else
				{
					SetWriteToProgressEvent(reader.GetBool());
					result = "";
				}
			}
			else
			{
				result = base.ReadOptionValue(reader);
			}
			return result;
		}
	}
}
