/*
 * Parses a template string once into literal text and bracketed segments, then builds its value by
 * concatenating them at evaluation time. appendChars runs a character-by-character state machine
 * that fills a shared buffer and creates FormatSegment and FunctionCall objects; Complete then
 * checks that parsing ended in plain text and stores the trailing text. Text with no brackets
 * becomes a static value that is returned without needing a context. Item names, attribute names
 * and parameters are themselves FormatExpression objects, so they can be dynamic too.
 */
using System;

namespace DataAccess
{
	internal sealed class FormatExpression
	{
		public FormatExpression (System.String formatter, EvalContext context) : this(formatter, context, false)
		{
		}
		
		private System.String source = "";
		private ObjectList segments = new ObjectList();
		private bool hasFormatters = false;
		private System.String staticValue = "";
		private int bracketDepth = 0;
		/// <summary>
		/// Parser states as used in appendChars: 1 plain text, 2 after a backslash in text, 8
		/// inside a bracket before any dot, 3 after the item-name dot, 7 after the attribute name,
		/// 5 inside a parameter list, 6 and 9 inside single and double quotes, 10 after a backslash
		/// inside quotes, 4 after a closing quote.
		/// </summary>
		private int previousState = 1;
		private int state = 1;
		private FormatSegment currentSegment = null;
		private CharBuffer buffer = null;
		private System.String functionName = "";
		private ObjectList parameters = new ObjectList();
		private EvalContext evalContext;
		
		public FormatExpression (System.String formatter, EvalContext context, bool parseOnly)
		{
			this.segments = new ObjectList();
			hasFormatters = false;
			evalContext = context;
			staticValue = "";
			buffer = new CharBuffer(formatter.Length + 32);
			appendChars(formatter);
			// With parseOnly set, Complete is skipped, so neither the final state check nor the
			// static value assignment happens here.
			if (!parseOnly) 
			{
				Complete();
			}
		}
		
		public System.String Evaluate (ScriptContext context)
		{
			System.String sb = "";
			// A null context is accepted only for static text; a template with brackets throws
			// instead.
			if (context == null && hasFormatters == true)
			{
				throw new ScriptException("rsb:format", "Strings with formatters can only be evaluated at runtime.", evalContext);
			}
			if (hasFormatters == false)
			{
				return staticValue;
			}
			else 
			{
				{
					int i = 0;
					// Literal strings are appended as they are, and each FormatSegment contributes
					// its evaluated result.
					for (; i < this.segments.I(); i++)
					{
						System.Object part = this.segments.L(i);
						if (part as System.String != null)
						{
							sb = ((System.String) sb) + part;
						}
						else 
						{
							sb += ((FormatSegment) part).Evaluate(context, evalContext);
						}
					}
				}
				return sb;
			}
		}
		
		public bool IsDynamic ()
		{
			return hasFormatters;
		}

		public override System.String ToString ()
		{
			return this.source;
		}
		
		private void appendChars (System.String formatter)
		{
			// Trace for "[x.y|f(1,'a,b')]": [ opens a segment, x. sets the item name, | sets
			// attribute y, ( names function f, the comma stores parameter 1, the quotes capture
			// a,b as one parameter, ) adds the call and ] adds the segment.
			this.source += formatter;
			if (formatter.Length == 0)
			{
				return ;
			}
			for (int i = 0; i < formatter.Length; i++)
			{
				System.Char c = formatter[i];
				switch (c)
				{
					
					case '|': 
						// In the name states a top-level | ends the attribute name; in state 7 it
						// ends a function written without parentheses, so "[v|a|b]" chains calls a
						// and b.
						if (this.state == 3 || this.state == 8)
						{
							if (bracketDepth == 0)
							{
								if (buffer.m() == 0)
								{
									throw new ScriptException("rsb:format", "Invalid formatter, attribute name must be specified.", evalContext);
								}
								System.String s = buffer.ToString().Trim();
								currentSegment.AttributeName = new FormatExpression(s, evalContext);
								buffer.U(0);
								this.state = 7;
								continue;
							}
						}
						
						else if (this.state == 7)
						{
							System.String s = buffer.ToString().Trim();
							if (s.Length > 0)
							{
								currentSegment.Arguments.r(new FunctionCall(s, parameters, formatter, evalContext));
							}
							parameters = new ObjectList();
							buffer.U(0);
							this.state = 7;
							continue;
						}
						
						break;
					
					case 'n': 
						// After a backslash in text, n, r and t become newline, carriage return
						// and tab.
						if (this.state == 2)
						{
							buffer.CJ('\n');
							this.state = previousState;
							continue;
						}
						
						break;
					case 'r': 
						if (this.state == 2)
						{
							buffer.CJ('\r');
							this.state = previousState;
							continue;
						}
						
						break;
					case 't': 
						if (this.state == 2)
						{
							buffer.CJ('\t');
							this.state = previousState;
							continue;
						}
						
						break;
					case '.': 
						// Only a dot at bracket depth zero, before the attribute name starts,
						// splits item from attribute; later dots stay in the name, so "[a.b.c]"
						// reads attribute b.c of item a.
						if (this.state == 8 && bracketDepth == 0)
						{
							if (buffer.m() == 0)
							{
								throw new ScriptException("rsb:format", "Invalid formatter, the item name is empty.", evalContext);
							}
							if (this.currentSegment.ItemName != null)
							{
								throw new ScriptException("rsb:format", "Invalid formatter", evalContext);
							}
							currentSegment.ItemName = new FormatExpression(buffer.ToString().Trim(), evalContext);
							buffer.U(0);
							this.state = 3;
							continue;
						}
						
						break;
					case '[': 
						// An unescaped [ in text flushes pending text as a literal segment and
						// marks the expression dynamic.
						if (this.state == 1)
						{
							hasFormatters = true;
							if (buffer.m() > 0)
							{
								segments.r(buffer.ToString());
							}
							currentSegment = new FormatSegment();
							buffer.U(0);
							this.state = 8;
							continue;
						}
						
						else if (this.state == 2 && this.previousState == 1)
						{
							buffer.CJ('[');
							this.state = this.previousState;
							continue;
						}
						
						else if (this.state == 3 || this.state == 8)
						{
							// Inner brackets in a name are kept and counted, so "[[a]]" yields the
							// attribute name "[a]", which is itself parsed as a formatter.
							buffer.CJ('[');
							bracketDepth++;
							continue;
						}
						
						break;
					
					case '(': 
						if (this.state == 7)
						{
							functionName = buffer.ToString().Trim();
							buffer.U(0);
							this.state = 5;
							continue;
						}
						
						else if ((this.state == 3 || this.state == 8) && bracketDepth == 0)
						{
							// A ( directly after a name switches the segment to mode 1: the name
							// is stored as the class in AttributeName and the call is recorded
							// under the function name FUNC.
							if (buffer.m() == 0)
							{
								throw new ScriptException("rsb:format", "Invalid formatter, class and function name must be specified.", evalContext);
							}
							System.String className = buffer.ToString().Trim();
							currentSegment.Mode = 1;
							currentSegment.AttributeName = new FormatExpression(className, evalContext);
							buffer.U(0);
							functionName = "FUNC";
							this.state = 5;
							continue;
						}
						
						break;
					case ']': 
						if (this.state == 7)
						{
							System.String s = buffer.ToString().Trim();
							if (s.Length > 0)
							{
								currentSegment.Arguments.r(new FunctionCall(s, parameters, formatter, evalContext));
							}
							segments.r(currentSegment);
							currentSegment = new FormatSegment();
							parameters = new ObjectList();
							buffer.U(0);
							this.state = 1;
							continue;
						}
						
						else if (this.state == 3 || this.state == 8)
						{
							if (bracketDepth == 0)
							{
								if (buffer.m() == 0)
								{
									throw new ScriptException("rsb:format", "Invalid formatter, attribute name must be specified.", evalContext);
								}
								// A segment closed straight after its name gets a default
								// FunctionCall as its first argument.
								currentSegment.AttributeName = new FormatExpression(buffer.ToString().Trim(), evalContext);
								currentSegment.Arguments.r(new FunctionCall(evalContext, formatter));
								segments.r(currentSegment);
								currentSegment = new FormatSegment();
								buffer.U(0);
								this.state = 1;
							}
							else 
							{
								// A ] that closes an inner bracket stays part of the name.
								bracketDepth--;
								buffer.CJ(']');
							}
							continue;
						}
						
						else if (this.state == 2 && this.previousState == 1)
						{
							buffer.CJ(']');
							this.state = this.previousState;
							continue;
						}
						
						break;
					
					case '\\': 
						if (this.state == 1)
						{
							this.previousState = this.state;
							this.state = 2;
							continue;
						}
						
						else if (this.state == 6 || this.state == 9)
						{
							// Inside quotes a backslash escapes the next character; only a
							// matching quote loses the backslash, other characters keep it through
							// the check after the switch.
							this.previousState = this.state;
							this.state = 10;
							continue;
						}
						
						else if (this.state == 2)
						{
							this.state = this.previousState;
							buffer.CJ('\\');
							continue;
						}
						
						break;
					
					case ',': 
						if (this.state == 5)
						{
							parameters.r(new FormatExpression(buffer.ToString().Trim(), evalContext));
							buffer.U(0);
							this.state = 5;
							continue;
						}
						
						else if (this.state == 4)
						{
							System.String s = buffer.ToString().Trim();
							if (s.Length > 0)
							{
								// After a closing quote only whitespace may appear before the
								// comma or closing parenthesis.
								throw new ScriptException("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, evalContext);
							}
							buffer.U(0);
							this.state = 5;
							continue;
						}
						
						break;
					
					case ')': 
						if (this.state == 5)
						{
							System.String s = buffer.ToString().Trim();
							// An empty final parameter is dropped, so "f()" has no parameters and
							// "f(a,)" has one.
							if (s.Trim().Length > 0)
							{
								parameters.r(new FormatExpression(s, evalContext));
							}
							currentSegment.Arguments.r(new FunctionCall(functionName, parameters, formatter, evalContext));
							functionName = "";
							parameters = new ObjectList();
							buffer.U(0);
							this.state = 7;
							continue;
						}
						
						else if (this.state == 4)
						{
							currentSegment.Arguments.r(new FunctionCall(functionName, parameters, formatter, evalContext));
							functionName = "";
							parameters = new ObjectList();
							if (buffer.ToString().Trim().Length > 0)
							{
								throw new ScriptException("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, evalContext);
							}
							buffer.U(0);
							this.state = 7;
							continue;
						}
						
						break;
					
					case '\'': 
						if (this.state == 5)
						{
							buffer.U(0);
							this.state = 6;
							continue;
						}
						
						else if (this.state == 10)
						{
							buffer.CJ('\'');
							this.state = this.previousState;
							continue;
						}
						
						else if (this.state == 6)
						{
							// Quoted text is kept untrimmed, unlike unquoted parameters.
							parameters.r(new FormatExpression(buffer.ToString(), evalContext));
							buffer.U(0);
							this.state = 4;
							continue;
						}
						
						break;
					
					case '"': 
						if (this.state == 5)
						{
							buffer.U(0);
							this.state = 9;
							continue;
						}
						
						else if (this.state == 10)
						{
							buffer.CJ('"');
							this.state = this.previousState;
							continue;
						}
						
						else if (this.state == 9)
						{
							parameters.r(new FormatExpression(buffer.ToString(), evalContext));
							buffer.U(0);
							this.state = 4;
							continue;
						}
						
						break;
					
					default: 
						break;
					
				}
				
				// Characters not consumed above are appended; after a backslash that matched
				// nothing the backslash is kept, so "\x" stays two characters.
				if (this.state == 2 || this.state == 10)
				{
					buffer.CJ("\\" + c);
					this.state = this.previousState;
				}
				else 
				{
					buffer.CJ(c);
				}
			}
		}
		
		private void Complete ()
		{
			// Parsing must end in plain text, so an unterminated bracket or a trailing backslash
			// is reported as malformed.
			if (this.state != 1)
			{
				throw new ScriptException("rsb:format", "Malformed formatter. Evaluating " + this.source, evalContext);
			}
			if (hasFormatters == false)
			{
				staticValue = buffer.ToString();
			}
			if (buffer.m() > 0)
			{
				this.segments.r(buffer.ToString());
			}
			buffer = null;
		}
	}
}
