/*
 * The code holds document text properties, reads and writes stream content for a set of workbook
 * readers, raises coded processing errors, splits format strings into tokens, and evaluates
 * formula expression trees. SessionFactory builds one OperationContext and wraps a FinishStep or
 * StreamReadStep over it for each reader it returns, so all of those readers share that context
 * until Shutdown disposes it. StreamReadStep.Start(name) must run before Finish, because Start
 * picks the entry stream that each Finish call then reads 4096 bytes at a time, carrying
 * unconsumed bytes to the next call. The expression nodes evaluate recursively, pass one
 * EvaluationFlags object down the tree and return any Sentinel value from a child unchanged
 * instead of applying their operator. ReferenceNode parses its definition lazily on first use and
 * caches the parsed result.
 */
using System;
using System.IO;
namespace App.Failures
{
	/// <summary>
	/// Keeps five independent string properties plus three StringSlot objects; only ClearAll
	/// touches all eight together.
	/// </summary>
	internal sealed class TextState : object
	{
		public void SetTitle(string value)
		{
			this.title = value;
		}

		public void SetAuthor(string value)
		{
			this.author = value;
		}

		public void SetSubject(string value)
		{
			this.subject = value;
		}

		public void SetKeywords(string value)
		{
			this.keywords = value;
		}

		public void SetComment(string value)
		{
			this.comment = value;
		}

		public string GetTitle()
		{
			string result = this.title;
			return result;
		}

		public string GetAuthor()
		{
			string result = this.author;
			return result;
		}

		public string GetSubject()
		{
			string result = this.subject;
			return result;
		}

		public string GetKeywords()
		{
			string result = this.keywords;
			return result;
		}

		public string GetComment()
		{
			string result = this.comment;
			return result;
		}

		/// <summary>
		/// Nulls the five strings through their setters and then calls q on each slot; the slot
		/// objects themselves stay the same instances.
		/// </summary>
		public void ClearAll()
		{
			this.SetTitle(null);
			this.SetAuthor(null);
			this.SetSubject(null);
			this.SetKeywords(null);
			this.SetComment(null);
			this.FirstSlot.q();
			this.SecondSlot.q();
			this.ThirdSlot.q();
		}

		private string title;

		private string author;

		private string subject;

		private string keywords;

		private string comment;

		/// <summary>
		/// The slots are public fields created with the object; the shown class never replaces
		/// them, so ClearAll always reaches a non-null slot unless outside code assigns null.
		/// </summary>
		public StringSlot FirstSlot = new StringSlot();

		public StringSlot SecondSlot = new StringSlot();

		public StringSlot ThirdSlot = new StringSlot();
	}


	/// <summary>
	/// A step whose Start does nothing and whose Finish makes one logger call with Destination.
	/// </summary>
	internal sealed class FinishStep : LogWriterBase
	{
		public FinishStep(OperationContext context) : base(context)
		{
		}

		/// <summary>
		/// The result is false whatever the oJ call does, so a single call to Finish covers this
		/// step's whole work.
		/// </summary>
		public override bool Finish()
		{
			bool result = false;
			this.Logger.oJ(this.Destination);
			return result;
		}

		public override void Start()
		{
		}
	}


	internal sealed class StreamReadStep : LogWriterBase
	{
		public StreamReadStep(OperationContext context) : base(context)
		{
		}

		/// <summary>
		/// Scans the logger's entries in order and binds the first one whose name matches, per
		/// StringUtil2.pk; with no match, the stream field keeps its earlier value, which is null
		/// on a fresh step.
		/// </summary>
		public override void Start(string name)
		{
			base.Start(name);
			int count = this.Logger.uC();
			int index = 0;
			for (;;)
			{
				if (index < count)
				{
					string entryName = this.Logger.L(index);
					if (StringUtil2.pk(name, entryName))
					{
						this.Logger.M(index, this.Logger.d(index));
						// The direct cast throws InvalidCastException if the entry object is
						// neither null nor a ByteStream.
						this.stream = (ByteStream)this.Logger.F(index);
						break;
					}
				}
				// Incrementing before the test means a zero count ends the loop after one pass
				// with no lookup; with count 3 and a match at index 1, index 0 fails, index
				// becomes 1, and the match breaks out.
				if (++index >= count)
				{
					return;
				}
			}
		}

		public override bool Finish()
		{
			return this.ReadChunk();
		}

		/// <summary>
		/// Reads one chunk, prepends the bytes left over from the previous call, emits every
		/// complete tag to Sink, and stores what TagReader did not consume for the next call.
		/// </summary>
		private bool ReadChunk()
		{
			byte[] data = null;
			byte[] chunk = new byte[4096];
			bool result;
			try
			{
				int count = this.stream.j(chunk, 0, chunk.Length);
				if (count > 0)
				{
					if (this.PendingBytes != null)
					{
						// With 10 pending bytes and a 4096-byte read, data is 4106 bytes long: the
						// pending bytes first, then the new chunk.
						data = new byte[count + this.PendingBytes.Length];
						ArrayHelpers.j(this.PendingBytes, 0, data, 0, this.PendingBytes.Length);
						ArrayHelpers.j(chunk, 0, data, this.PendingBytes.Length, count);
						this.PendingBytes = null;
					}
					else
					{
						// With nothing pending, only the bytes read are passed on, so TagReader
						// never sees the unused tail of the chunk.
						data = new byte[count];
						ArrayHelpers.j(chunk, 0, data, 0, count);
					}
				}
				// A read that returns zero or less leaves data null, so the stream is closed and
				// false is returned.
				if (data != null && data.Length > 0)
				{
					TagReader reader = new TagReader(data);
					while (reader.ReadTag())
					{
						this.Sink.HHi(reader.GetTagText());
					}
					// Whatever TagReader leaves unconsumed becomes the prefix of the next chunk,
					// so a tag cut at a chunk edge can still be read whole later.
					this.PendingBytes = reader.GetRemainingBytes();
					// Reaching this branch needs count above zero, so this yields true.
					result = count != -1;
				}
				else
				{
					this.CloseStream();
					result = false;
				}
			}
			catch (Exception ex)
			{
				// Every exception, including any from Sink, is wrapped; per ResolveCode, a foreign
				// inner exception gives code 700 and an inner ProcessingException keeps its own
				// code.
				throw new ProcessingException(ex);
			}
			return result;
		}

		/// <summary>
		/// Closes the bound stream, but only when a logger is present; with no stream bound,
		/// nothing happens.
		/// </summary>
		public override void Start()
		{
			if (this.Logger != null)
			{
				this.CloseStream();
			}
		}

		/// <summary>
		/// A null stream is skipped. Only IOException is wrapped, so other exceptions from Bm
		/// propagate unchanged, and the field keeps its reference after closing.
		/// </summary>
		private void CloseStream()
		{
			try
			{
				if (this.stream != null)
				{
					this.stream.Bm();
				}
			}
			catch (IOException ex)
			{
				throw new ProcessingException(ex);
			}
		}

		private ByteStream stream;
	}


	/// <summary>
	/// Creates each reader over a new step object, but every step receives the same
	/// OperationContext and owner.
	/// </summary>
	internal class SessionFactory
	{
		public SessionFactory(object owner)
		{
			this.owner = owner;
			// The context is built with a null batch writer and the owner, and it lives until
			// Shutdown.
			this.context = new OperationContext((IBatchWriter)null, owner);
		}

		public void Configure(string value)
		{
			this.context.QC(value);
		}

		/// <summary>
		/// Calls L on the context before disposing it; readers built earlier still hold this
		/// context afterwards.
		/// </summary>
		public void Shutdown()
		{
			this.context.L();
			this.context.Dispose();
		}

		public WorkbookReader2 CreateReader()
		{
			LogWriterBase reader = new FinishStep(this.context);
			WorkbookReader2 result = new WorkbookReader2(reader, this.owner);
			return result;
		}

		/// <summary>
		/// Only this method pairs a reader with StreamReadStep, and it also passes the entry name,
		/// workbook and relationships readers to SheetReader.
		/// </summary>
		public SheetReader CreateWriter(string name, WorkbookReader2 workbook, RelationshipsReader relationships)
		{
			LogWriterBase reader = new StreamReadStep(this.context);
			SheetReader result = new SheetReader(reader, this.owner, name, workbook, relationships);
			return result;
		}

		public SharedStringsReader CreateTransform()
		{
			LogWriterBase reader = new FinishStep(this.context);
			SharedStringsReader result = new SharedStringsReader(reader, this.owner);
			return result;
		}

		public RelationshipsReader CreateClose()
		{
			LogWriterBase reader = new FinishStep(this.context);
			RelationshipsReader result = new RelationshipsReader(reader, this.owner);
			return result;
		}

		public StylesReader CreateFlush()
		{
			LogWriterBase reader = new FinishStep(this.context);
			StylesReader result = new StylesReader(reader, this.owner);
			return result;
		}

		public void AttachStream(ByteStream stream)
		{
			this.context.x((Stream)stream);
		}

		private OperationContext context;

		private object owner;
	}


	internal class FileArchive : FormulaSource
	{
		/// <summary>
		/// Creates a TempFile for the path and calls T only when w returns false; an IOException
		/// from T becomes a ProcessingException with code 700.
		/// </summary>
		public FileArchive(string path)
		{
			this.path = path;
			TempFile file = new TempFile(this.path);
			if (!file.w())
			{
				try
				{
					file.T();
				}
				catch (IOException ex)
				{
					throw new ProcessingException(ex);
				}
			}
		}

		/// <summary>
		/// Does nothing for a null or empty path, and nothing for null or empty content.
		/// </summary>
		public void WriteContent(string content)
		{
			if (this.path == null || this.path.Length <= 0)
			{
				return;
			}
			if (content != null && content.Length > 0)
			{
				TempFile file = new TempFile(this.path);
				try
				{
					// The content goes through StringUtil2.mU before lH, and Bm follows; any
					// exception from these steps is wrapped as a ProcessingException.
					XmlStreamWriter writer = new XmlStreamWriter(file, true);
					writer.lH(StringUtil2.mU(content));
					writer.Bm();
					return;
				}
				catch (Exception ex)
				{
					throw new ProcessingException(ex);
				}
			}
		}

		private string path;
	}


	/// <summary>
	/// Has no state or behavior beyond object.
	/// </summary>
	internal class NullContext : object
	{
		public NullContext()
		{
		}
	}


	/// <summary>
	/// Carries an integer error code next to the message; all four constructors end in the
	/// three-argument one.
	/// </summary>
	internal class ProcessingException : Exception
	{
		/// <summary>
		/// Wrapping a ProcessingException with code 508 gives 508 again; wrapping an IOException
		/// gives 700.
		/// </summary>
		private static int ResolveCode(Exception inner)
		{
			int result;
			if (inner is ProcessingException)
			{
				result = ((ProcessingException)inner).GetErrorCode();
			}
			else
			{
				result = 700;
			}
			return result;
		}

		/// <summary>
		/// The message for the single-argument constructor comes from StringUtil2.mP applied to the
		/// inner exception.
		/// </summary>
		private static string DescribeError(Exception inner)
		{
			string result = StringUtil2.mP(inner);
			return result;
		}

		public ProcessingException(Exception inner, int code, string message) : base(message, inner)
		{
			this.errorCode = code;
		}

		/// <summary>
		/// Produces an exception with no inner exception and an explicit code.
		/// </summary>
		public ProcessingException(int code, string message) : this(null, code, message)
		{
		}

		public ProcessingException(Exception inner, string message) : this(inner, ProcessingException.ResolveCode(inner), message)
		{
		}

		/// <summary>
		/// Chains through DescribeError and then ResolveCode, so both message and code come from
		/// the inner exception.
		/// </summary>
		public ProcessingException(Exception inner) : this(inner, ProcessingException.DescribeError(inner))
		{
		}

		public int GetErrorCode()
		{
			int result = this.errorCode;
			return result;
		}

		/// <summary>
		/// Every constructor assigns the code, so this initial zero is always replaced.
		/// </summary>
		private int errorCode = 0;
	}


	/// <summary>
	/// One tokenizer output: in FormatTokenizer, Kind 1 is bracketed text, Kind 2 literal text,
	/// Kind 3 markers, digit runs and single characters, and Kind 4 the Empty token.
	/// </summary>
	internal class FormatToken2 : object
	{
		public FormatToken2(int kind, string text)
		{
			this.Kind = kind;
			this.Text = text;
		}

		/// <summary>
		/// One shared instance stands for no token, returned at end of input and for empty quoted
		/// or bracketed text.
		/// </summary>
		public static readonly FormatToken2 Empty = new FormatToken2(4, "");

		public int Kind;

		public string Text = "";
	}


	/// <summary>
	/// Walks a format string left to right with a single position index; each ReadToken consumes
	/// one token and records it in current.
	/// </summary>
	internal sealed class FormatTokenizer
	{
		public FormatTokenizer(string text)
		{
			this.text = text;
			this.position = 0;
			this.current = FormatToken2.Empty;
		}

		/// <summary>
		/// Examples: \x gives Kind 2 "x"; "abc" in quotes gives Kind 2 "abc"; [Red] gives Kind 1
		/// "Red"; _) gives Kind 2 " " after consuming two characters; *- gives Kind 3 "*-"; 123
		/// gives Kind 3 "123"; any other character alone gives Kind 3.
		/// </summary>
		public FormatToken2 ReadToken()
		{
			FormatToken2 result;
			// Empty is also returned for a trailing backslash, underscore or star and for empty
			// quotes or brackets, so callers need IsAtEnd, not Empty, to detect the end of input.
			if (this.IsAtEnd())
			{
				this.current = FormatToken2.Empty;
				result = FormatToken2.Empty;
			}
			else
			{
				char c = this.PeekChar();
				this.current = FormatToken2.Empty;
				if (c == '\\')
				{
					this.ReadChar();
					if (!this.IsAtEnd())
					{
						this.current = new FormatToken2(2, string.Concat(this.ReadChar()));
					}
				}
				else
				{
					if (c == '"')
					{
						this.ReadChar();
						this.current = this.ReadQuoted();
					}
					else
					{
						if (c == '[')
						{
							this.ReadChar();
							this.current = this.ReadBracketed();
						}
						else
						{
							if (c == '_')
							{
								this.ReadChar();
								if (!this.IsAtEnd())
								{
									this.ReadChar();
									this.current = new FormatToken2(2, " ");
								}
							}
							else
							{
								if (c == '*')
								{
									this.ReadChar();
									if (!this.IsAtEnd())
									{
										this.current = new FormatToken2(3, string.Concat(c, this.ReadChar()));
									}
								}
								else
								{
									if (char.IsDigit(c))
									{
										this.current = this.ReadNumber();
									}
									else
									{
										// ReadMarker only looks ahead and never moves the
										// position, so the matched length is added below.
										this.current = this.ReadMarker();
										if (this.current.Kind == 3)
										{
											// For "E+00", the marker "E+" advances the position by
											// 2, and the next call reads "00" as a digit run.
											this.position += this.current.Text.Length;
										}
										else
										{
											this.ReadChar();
											this.current = new FormatToken2(3, string.Concat((object)c));
										}
									}
								}
							}
						}
					}
				}
				result = this.current;
			}
			return result;
		}

		/// <summary>
		/// Tests the text at the current position against the AM/PM markers and then the exponent
		/// markers, returning the first match as Kind 3 or Empty.
		/// </summary>
		public FormatToken2 ReadMarker()
		{
			FormatToken2 result;
			int i;
			for (i = 0; i < FormatTokenizer.AmPmMarkers.Length; i++)
			{
				string marker = FormatTokenizer.AmPmMarkers[i];
				if (this.position < this.text.Length && PathUtil.K(this.text, this.position).StartsWith(marker))
				{
					result = new FormatToken2(3, marker);
					return result;
				}
			}
			// "E+" and "E-" come before "E" in the list, so "E+" is taken as one two-character
			// marker rather than "E" followed by "+".
			for (i = 0; i < FormatTokenizer.ExponentMarkers.Length; i++)
			{
				string marker2 = FormatTokenizer.ExponentMarkers[i];
				if (this.position < this.text.Length && PathUtil.K(this.text, this.position).StartsWith(marker2))
				{
					result = new FormatToken2(3, marker2);
					return result;
				}
			}
			result = FormatToken2.Empty;
			return result;
		}

		/// <summary>
		/// The caller has already consumed the opening quote; reading stops at the closing quote,
		/// which is consumed too, or at end of input, so an unclosed quote takes the rest of the
		/// text.
		/// </summary>
		public FormatToken2 ReadQuoted()
		{
			XmlBuilder builder = new XmlBuilder();
			while (!this.IsAtEnd())
			{
				char c = this.ReadChar();
				if (c == '"')
				{
					break;
				}
				builder.Bn(c);
			}
			return (builder.L() > 0) ? new FormatToken2(2, builder.ToString()) : FormatToken2.Empty;
		}

		/// <summary>
		/// Same scheme as ReadQuoted, ending at ']' and producing Kind 1.
		/// </summary>
		public FormatToken2 ReadBracketed()
		{
			XmlBuilder builder = new XmlBuilder();
			while (!this.IsAtEnd())
			{
				char c = this.ReadChar();
				if (c == ']')
				{
					break;
				}
				builder.Bn(c);
			}
			return (builder.L() > 0) ? new FormatToken2(1, builder.ToString()) : FormatToken2.Empty;
		}

		/// <summary>
		/// Collects consecutive digits and steps back over the first non-digit so the next token
		/// starts there; "00.0" yields "00", leaving the position on '.'.
		/// </summary>
		public FormatToken2 ReadNumber()
		{
			XmlBuilder builder = new XmlBuilder();
			while (!this.IsAtEnd())
			{
				char c = this.ReadChar();
				if (char.IsDigit(c))
				{
					builder.Bn(c);
				}
				else
				{
					this.Backtrack();
					break;
				}
			}
			return (builder.L() > 0) ? new FormatToken2(3, builder.ToString()) : FormatToken2.Empty;
		}

		/// <summary>
		/// Throws a plain Exception at end of input; every caller checks IsAtEnd first.
		/// </summary>
		private char ReadChar()
		{
			char result;
			if (this.IsAtEnd())
			{
				throw new Exception("End of input text was reached.");
			}
			result = this.text[this.position++];
			return result;
		}

		/// <summary>
		/// Has no bounds check, so it relies on ReadToken having already tested IsAtEnd.
		/// </summary>
		private char PeekChar()
		{
			char result = this.text[this.position];
			return result;
		}

		public bool IsAtEnd()
		{
			bool result = this.position >= this.text.Length;
			return result;
		}

		/// <summary>
		/// Valid only right after a ReadChar, which ReadNumber guarantees.
		/// </summary>
		public void Backtrack()
		{
			this.position--;
		}

		/// <summary>
		/// Fills the two marker tables read by ReadMarker; their order decides which marker wins.
		/// </summary>
		static FormatTokenizer()
		{
			string[] array = new string[4];
			array[0] = "AM/PM";
			array[1] = "am/pm";
			array[2] = "A/P";
			array[3] = "a/p";
			FormatTokenizer.AmPmMarkers = array;
			array = new string[6];
			array[0] = "E+";
			array[1] = "E-";
			array[2] = "e+";
			array[3] = "e-";
			array[4] = "E";
			array[5] = "e";
			FormatTokenizer.ExponentMarkers = array;
		}

		private string text;

		private int position;

		private FormatToken2 current;

		private static string[] AmPmMarkers;

		private static string[] ExponentMarkers;
	}


	/// <summary>
	/// Base node of the formula tree: EvaluateCore, ToText and Clone throw NotSupportedException
	/// here, Resolve returns the node itself, and Attach, Detach and Reset do nothing.
	/// </summary>
	internal class ExpressionNode : ICloneable
	{
		protected internal ExpressionNode(FormulaEngine engine)
		{
			this.context = engine;
		}

		/// <summary>
		/// Top-level entry: starts a new EvaluationFlags, which each subclass passes unchanged to
		/// its children.
		/// </summary>
		public virtual object Evaluate(int sheet, int row, int column)
		{
			object result = this.EvaluateCore(sheet, row, column, new EvaluationFlags());
			return result;
		}

		protected internal virtual object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			throw new NotSupportedException();
		}

		public virtual string ToText(int sheet, int row, int column)
		{
			throw new NotSupportedException();
		}

		public virtual ExpressionNode Resolve(int sheet, int row, int column)
		{
			ExpressionNode result = this;
			return result;
		}

		public virtual void Attach(FormulaEngine.CellRecord cell)
		{
		}

		public virtual void Detach(FormulaEngine.CellRecord cell)
		{
		}

		public virtual object Clone()
		{
			throw new NotSupportedException();
		}

		public virtual void Reset()
		{
		}

		protected internal FormulaEngine context;

		/// <summary>
		/// These shared instances are compared by reference: FunctionCallNode tests for
		/// PendingArgument, ReferenceNode for CircularMarker and ErrorReference. They have a null
		/// engine and keep the base behavior.
		/// </summary>
		public static readonly ExpressionNode ErrorReference = new ExpressionNode(null);

		public static readonly ExpressionNode CircularMarker = new ExpressionNode(null);

		public static readonly ExpressionNode PendingArgument = new ExpressionNode(null);

		public static readonly object SyncRoot = new object();
	}


	internal sealed class UnaryOperatorNode : ExpressionNode
	{
		public UnaryOperatorNode(BinaryOperatorKind kind, ExpressionNode operand, FormulaEngine engine) : base(engine)
		{
			this.operand = operand;
			this.op = kind;
			this.context = engine;
		}

		/// <summary>
		/// Sets the flags from the operator before evaluating the operand; a Sentinel from the
		/// operand is returned as-is, and only other values reach op.no.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			flags.SetStrictMode(this.op.IsStateless());
			flags.SetIgnoringErrors(this.op.RequiresContext());
			object[] array = new object[1];
			array[0] = this.operand.EvaluateCore(sheet, row, column, flags);
			object result;
			if (array[0] is Sentinel)
			{
				result = array[0];
			}
			else
			{
				result = this.op.no(array, this.context.IsSuspended);
			}
			return result;
		}

		/// <summary>
		/// A PrefixOperator writes the operand before the name, PostfixOperator and SuffixOperator
		/// write the name first, and any other operator kind gives an empty string.
		/// </summary>
		public override string ToText(int sheet, int row, int column)
		{
			XmlBuilder builder = new XmlBuilder();
			string result;
			if (this.op is PrefixOperator)
			{
				builder.Bn(this.operand.ToText(sheet, row, column));
				builder.Bn(this.op.GetName());
			}
			else
			{
				if (this.op is PostfixOperator || this.op is SuffixOperator)
				{
					builder.Bn(this.op.GetName());
					builder.Bn(this.operand.ToText(sheet, row, column));
				}
			}
			result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Replaces the operand field in place and returns a new node that shares that operand.
		/// </summary>
		public override ExpressionNode Resolve(int sheet, int row, int column)
		{
			if (this.operand != null)
			{
				this.operand = this.operand.Resolve(sheet, row, column);
			}
			ExpressionNode result = new UnaryOperatorNode(this.op, this.operand, this.context);
			return result;
		}

		public override void Attach(FormulaEngine.CellRecord cell)
		{
			if (this.operand != null)
			{
				this.operand.Attach(cell);
			}
		}

		public override void Detach(FormulaEngine.CellRecord cell)
		{
			if (this.operand != null)
			{
				this.operand.Detach(cell);
			}
		}

		/// <summary>
		/// Deep-copies the operand and shares the operator; unlike the other methods, it needs a
		/// non-null operand.
		/// </summary>
		public override object Clone()
		{
			object result = new UnaryOperatorNode(this.op, (ExpressionNode)this.operand.Clone(), this.context);
			return result;
		}

		public override void Reset()
		{
			if (this.operand != null)
			{
				this.operand.Reset();
			}
		}

		private ExpressionNode operand;

		private BinaryOperatorKind op;
	}


	internal class BinaryOperatorNode : ExpressionNode
	{
		public BinaryOperatorNode(InfixOperator op, ExpressionNode left, ExpressionNode right, FormulaEngine engine) : base(engine)
		{
			this.left = left;
			this.right = right;
			this.op = op;
			this.context = engine;
		}

		public ExpressionNode GetLeft()
		{
			ExpressionNode result = this.left;
			return result;
		}

		public ExpressionNode GetRight()
		{
			ExpressionNode result = this.right;
			return result;
		}

		/// <summary>
		/// Returns Sentinel.J after recording an error when either side is null; otherwise both
		/// sides are evaluated before either is checked.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result;
			if (this.left == null || this.right == null)
			{
				this.context.SetError(new FormulaException(ErrorCode.i, "Argument is null."));
				result = Sentinel.J;
			}
			else
			{
				flags.SetStrictMode(this.op.IsStateless());
				flags.SetIgnoringErrors(this.op.RequiresContext());
				object leftValue = this.left.EvaluateCore(sheet, row, column, flags);
				object rightValue = this.right.EvaluateCore(sheet, row, column, flags);
				// If both sides are sentinels, the left one is returned; with left #A and right #B
				// the result is #A.
				if (leftValue is Sentinel)
				{
					result = leftValue;
				}
				else
				{
					if (rightValue is Sentinel)
					{
						result = rightValue;
					}
					else
					{
						InfixOperator infix = this.op;
						object[] args = new object[]
						{
							leftValue,
							rightValue
						};
						result = infix.nE(args, this.context.IsSuspended);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds no parentheses, so grouping in the output comes only from ParenthesizedNode.
		/// </summary>
		public override string ToText(int sheet, int row, int column)
		{
			XmlBuilder builder = new XmlBuilder();
			builder.Bn(this.left.ToText(sheet, row, column));
			builder.Bn(this.op.GetName());
			builder.Bn(this.right.ToText(sheet, row, column));
			string result = builder.ToString();
			return result;
		}

		public override ExpressionNode Resolve(int sheet, int row, int column)
		{
			if (this.left != null)
			{
				this.left = this.left.Resolve(sheet, row, column);
			}
			if (this.right != null)
			{
				this.right = this.right.Resolve(sheet, row, column);
			}
			ExpressionNode result = new BinaryOperatorNode(this.op, this.left, this.right, this.context);
			return result;
		}

		public override void Attach(FormulaEngine.CellRecord cell)
		{
			if (this.left != null)
			{
				this.left.Attach(cell);
			}
			if (this.right != null)
			{
				this.right.Attach(cell);
			}
		}

		public override void Detach(FormulaEngine.CellRecord cell)
		{
			if (this.left != null)
			{
				this.left.Detach(cell);
			}
			if (this.right != null)
			{
				this.right.Detach(cell);
			}
		}

		/// <summary>
		/// Needs both sides non-null, since each is cloned without a check.
		/// </summary>
		public override object Clone()
		{
			object result = new BinaryOperatorNode(this.op, (ExpressionNode)this.left.Clone(), (ExpressionNode)this.right.Clone(), this.context);
			return result;
		}

		public override void Reset()
		{
			if (this.left != null)
			{
				this.left.Reset();
			}
			if (this.right != null)
			{
				this.right.Reset();
			}
		}

		private ExpressionNode left;

		private ExpressionNode right;

		private InfixOperator op;
	}


	internal sealed class BooleanNode : ExpressionNode
	{
		internal BooleanNode(bool value, FormulaEngine engine) : base(engine)
		{
			this.BooleanValue = value;
			this.context = engine;
		}

		/// <summary>
		/// Returns the stored bool boxed; the node ignores sheet, row and column.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result = this.BooleanValue;
			return result;
		}

		public override string ToText(int sheet, int row, int column)
		{
			// string.Concat on a bool gives "True" or "False".
			string result = string.Concat((object)this.BooleanValue);
			return result;
		}

		public override object Clone()
		{
			object result = new BooleanNode(this.BooleanValue, this.context);
			return result;
		}

		public bool BooleanValue;
	}


	internal sealed class ErrorNode : ExpressionNode
	{
		public ErrorNode(Sentinel error, FormulaEngine engine) : base(engine)
		{
			this.error = error;
			this.context = engine;
		}

		/// <summary>
		/// Returns the stored sentinel, which every operator and function node then passes up
		/// unchanged.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result = this.error;
			return result;
		}

		public override string ToText(int sheet, int row, int column)
		{
			string result = this.error.x();
			return result;
		}

		public Sentinel GetError()
		{
			Sentinel result = this.error;
			return result;
		}

		public override object Clone()
		{
			object result = new ErrorNode(this.error, this.context);
			return result;
		}

		private Sentinel error;
	}


	internal sealed class NumberNode : ExpressionNode
	{
		public NumberNode(double value, FormulaEngine engine) : base(engine)
		{
			this.NumberValue = value;
			this.context = engine;
		}

		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result = this.NumberValue;
			return result;
		}

		public override string ToText(int sheet, int row, int column)
		{
			// The invariant culture keeps the decimal point fixed, so 1.5 prints as "1.5" whatever
			// the current locale.
			string result = this.NumberValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return result;
		}

		public override object Clone()
		{
			object result = new NumberNode(this.NumberValue, this.context);
			return result;
		}

		public double NumberValue;
	}


	internal sealed class FunctionCallNode : ExpressionNode
	{
		public FunctionCallNode(BuiltInFunction function, ExpressionNode[] arguments, FormulaEngine engine) : base(engine)
		{
			this.function = function;
			this.arguments = arguments;
			this.context = engine;
		}

		/// <summary>
		/// Evaluates the arguments left to right and stops early on the first required argument
		/// that is missing or the first sentinel.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			flags.SetStrictMode(this.function.IsStateless());
			flags.SetIgnoringErrors(this.function.RequiresContext());
			object[] values = new object[this.arguments.Length];
			for (int i = 0; i < this.arguments.Length; i++)
			{
				// This checks the argument node against the shared empty-argument marker.
				if (this.arguments[i] == ExpressionNode.PendingArgument && !this.function.IsOptionalArgument(i))
				{
					return Sentinel.c;
				}
				values[i] = this.arguments[i].EvaluateCore(sheet, row, column, flags);
				// When NeedsWorksheet is true, a sentinel stays in values and reaches the
				// function; otherwise, with arguments 1, #E and 3, the result is #E and the third
				// argument is never evaluated.
				if (values[i] is Sentinel && !this.function.NeedsWorksheet())
				{
					return values[i];
				}
			}
			object result;
			// Functions that accept arrays get IsSuspended; the others get the sheet and row
			// instead.
			if (this.function.AcceptsArrays())
			{
				result = this.function.Invoke(values, this.context.IsSuspended);
			}
			else
			{
				result = this.function.InvokeWithoutContext(values, sheet, row);
			}
			return result;
		}

		/// <summary>
		/// With arguments 1 and 2 this writes the name followed by "(1,2)".
		/// </summary>
		public override string ToText(int sheet, int row, int column)
		{
			XmlBuilder builder = new XmlBuilder();
			builder.Bn(this.function.GetName());
			builder.Bn("(");
			for (int i = 0; i < this.arguments.Length; i++)
			{
				if (i > 0)
				{
					builder.Bn(",");
				}
				builder.Bn(this.arguments[i].ToText(sheet, row, column));
			}
			builder.Bn(")");
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Zero arguments return this same node; otherwise the arguments array is updated in place
		/// and shared with the new node.
		/// </summary>
		public override ExpressionNode Resolve(int sheet, int row, int column)
		{
			ExpressionNode result;
			if (this.arguments == null || this.arguments.Length == 0)
			{
				result = this;
			}
			else
			{
				for (int i = 0; i < this.arguments.Length; i++)
				{
					if (this.arguments[i] != null)
					{
						this.arguments[i] = this.arguments[i].Resolve(sheet, row, column);
					}
				}
				result = new FunctionCallNode(this.function, this.arguments, this.context);
			}
			return result;
		}

		public override void Attach(FormulaEngine.CellRecord cell)
		{
			if (this.arguments == null || this.arguments.Length == 0)
			{
				return;
			}
			for (int i = 0; i < this.arguments.Length; i++)
			{
				if (this.arguments[i] != null)
				{
					this.arguments[i].Attach(cell);
				}
			}
		}

		public override void Detach(FormulaEngine.CellRecord cell)
		{
			if (this.arguments == null || this.arguments.Length == 0)
			{
				return;
			}
			for (int i = 0; i < this.arguments.Length; i++)
			{
				if (this.arguments[i] != null)
				{
					this.arguments[i].Detach(cell);
				}
			}
		}

		/// <summary>
		/// Without a function the node counts as not volatile.
		/// </summary>
		public bool IsVolatile()
		{
			bool result;
			if (this.function != null)
			{
				result = this.function.IsVolatileFunction();
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Copies every argument, so no entry may be null here.
		/// </summary>
		public override object Clone()
		{
			ExpressionNode[] copies = new ExpressionNode[this.arguments.Length];
			for (int i = 0; i < this.arguments.Length; i++)
			{
				copies[i] = (ExpressionNode)this.arguments[i].Clone();
			}
			return new FunctionCallNode(this.function, copies, this.context);
		}

		public override void Reset()
		{
			if (this.arguments == null || this.arguments.Length <= 0)
			{
				return;
			}
			for (int i = 0; i < this.arguments.Length; i++)
			{
				if (this.arguments[i] != null)
				{
					this.arguments[i].Reset();
				}
			}
		}

		private BuiltInFunction function;

		/// <summary>
		/// The constructor replaces this empty array and may store null, which the null-checking
		/// methods handle.
		/// </summary>
		private ExpressionNode[] arguments = new ExpressionNode[0];
	}


	/// <summary>
	/// The only node type that adds parentheses to ToText output; evaluation passes straight
	/// through to the inner node.
	/// </summary>
	internal sealed class ParenthesizedNode : ExpressionNode
	{
		public ParenthesizedNode(ExpressionNode inner, FormulaEngine engine) : base(engine)
		{
			this.inner = inner;
			this.context = engine;
		}

		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result = this.inner.EvaluateCore(sheet, row, column, flags);
			return result;
		}

		public override string ToText(int sheet, int row, int column)
		{
			XmlBuilder builder = new XmlBuilder();
			builder.Bn("(");
			builder.Bn(this.inner.ToText(sheet, row, column));
			builder.Bn(")");
			string result = builder.ToString();
			return result;
		}

		public override ExpressionNode Resolve(int sheet, int row, int column)
		{
			if (this.inner != null)
			{
				this.inner.Resolve(sheet, row, column);
			}
			ExpressionNode result = new ParenthesizedNode(this.inner, this.context);
			return result;
		}

		public override void Attach(FormulaEngine.CellRecord cell)
		{
			if (this.inner != null)
			{
				this.inner.Attach(cell);
			}
		}

		public override void Detach(FormulaEngine.CellRecord cell)
		{
			if (this.inner != null)
			{
				this.inner.Detach(cell);
			}
		}

		public override object Clone()
		{
			object result = new ParenthesizedNode((ExpressionNode)this.inner.Clone(), this.context);
			return result;
		}

		public override void Reset()
		{
			if (this.inner != null)
			{
				this.inner.Reset();
			}
		}

		private ExpressionNode inner;
	}


	/// <summary>
	/// A named reference: referenceText is what ToText prints, and definition and scope are parsed
	/// into the target when the target is CircularMarker.
	/// </summary>
	internal sealed class ReferenceNode : ExpressionNode
	{
		public ReferenceNode(string referenceText, ExpressionNode target, FormulaEngine engine) : base(engine)
		{
			this.referenceText = referenceText;
			this.target = target;
			this.definition = null;
			this.scope = null;
			this.context = engine;
		}

		public ReferenceNode(string referenceText, ExpressionNode target, FormulaEngine engine, string definition, string scope) : base(engine)
		{
			this.referenceText = referenceText;
			this.target = target;
			this.definition = definition;
			this.scope = scope;
			this.context = engine;
		}

		/// <summary>
		/// A null target evaluates to null rather than an error.
		/// </summary>
		protected internal override object EvaluateCore(int sheet, int row, int column, EvaluationFlags flags)
		{
			object result;
			if (this.target == null)
			{
				result = null;
			}
			else
			{
				result = this.GetTarget().EvaluateCore(sheet, row, column, flags);
			}
			return result;
		}

		public override string ToText(int sheet, int row, int column)
		{
			string result = this.referenceText;
			return result;
		}

		public string GetReferenceText()
		{
			string result = this.referenceText;
			return result;
		}

		public ExpressionNode GetReferenced()
		{
			ExpressionNode result = this.GetTarget();
			return result;
		}

		public void SetReferenced(ExpressionNode node)
		{
			this.target = node;
		}

		public string GetAddress()
		{
			string result = this.scope;
			return result;
		}

		public string GetSheet()
		{
			string result = this.definition;
			return result;
		}

		public override ExpressionNode Resolve(int sheet, int row, int column)
		{
			ExpressionNode result = this;
			return result;
		}

		public override void Attach(FormulaEngine.CellRecord cell)
		{
			if (this.target != null)
			{
				this.GetTarget().Attach(cell);
			}
		}

		public override void Detach(FormulaEngine.CellRecord cell)
		{
			if (this.target != null)
			{
				this.GetTarget().Detach(cell);
			}
		}

		/// <summary>
		/// Returns the node itself, so cloned trees share the reference node and its cached target.
		/// </summary>
		public override object Clone()
		{
			object result = this;
			return result;
		}

		public override void Reset()
		{
			if (this.target != null)
			{
				this.GetTarget().Reset();
			}
		}

		/// <summary>
		/// Parses lazily: CircularMarker means the definition has not yet been parsed, and it is
		/// parsed at the address from CellUtil.U(scope, 0).
		/// </summary>
		private ExpressionNode GetTarget()
		{
			if (this.target == ExpressionNode.CircularMarker)
			{
				bool wasEvaluating = this.context.IsEvaluating;
				// IsEvaluating is cleared during parsing and restored on both the success path and
				// the FormulaException path.
				this.context.IsEvaluating = false;
				try
				{
					ExpressionNode parsed = this.context.ParseFormula(this.definition, CellUtil.U(this.scope, 0));
					this.context.IsEvaluating = wasEvaluating;
					if (parsed != ExpressionNode.ErrorReference)
					{
						if (parsed is RangeReference)
						{
							((RangeReference)parsed).SetAllowOpenRange(this.context.IsLocked);
						}
						// Caching the parsed node means later calls skip parsing.
						this.target = parsed;
					}
					else
					{
						// This throw is caught by the catch below, so a failed parse is logged and
						// leaves ErrorReference in target, and the parse is not tried again.
						throw new FormulaException(508, "Unable to parse the reference or formula defined by {" + this.referenceText + "}.");
					}
				}
				catch (FormulaException ex)
				{
					this.context.IsEvaluating = wasEvaluating;
					this.context.Diagnostics.x().WritePathIndexed(ex.q(), ex.g());
					this.target = ExpressionNode.ErrorReference;
				}
			}
			return this.target;
		}

		private string referenceText;

		private ExpressionNode target;

		private string definition;

		private string scope;
	}
}
