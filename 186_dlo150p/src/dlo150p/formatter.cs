/*
 * Parses bracketed formatter templates into literal text and item references, evaluates them
 * against a runtime context, and repeats child tasks over attribute values, list entries or
 * ranges. FormattedString scans its text once with a character state machine and builds an ordered
 * list of literal strings and FormatterItem objects. Item names, attribute names and arguments are
 * themselves FormattedStrings, so templates nest. FormatterItem resolves a target item and passes
 * the value through its CJo operations in order. EnumTask compiles its element's attributes once,
 * then on each run hands _value, _index, _attr, _count and _separator to a shared enum item before
 * running the child tasks.
 */
using System;
using System.Xml.XPath;

using sys = System;
using dlo150p;

namespace dlo150p {
	//####################################################################################################################
	//### Main Formatter Class ###########################################################################################
	//####################################################################################################################

	sealed internal class FormattedString {
		/// <summary>
		/// Parses and finishes at once, so an unbalanced template throws Cad while it is being
		/// built rather than when it is evaluated.
		/// </summary>
		public FormattedString(string text, Cxe element) : this (text, element, false)
		{
		}

		/// <summary>
		/// Collects every text passed to Parse; ToString returns it and error messages quote it.
		/// </summary>
		private string source = "";
		private FormatterItem currentItem = null;
		/// <summary>
		/// Pending operation name until its ')': the trimmed text before '(' after a pipe, or FUNC
		/// when '(' follows the item or attribute name directly.
		/// </summary>
		private string functionName = "";
		/// <summary>
		/// Arguments for the pending operation; a fresh list replaces it after each operation is
		/// recorded, so operations never share a list.
		/// </summary>
		private ObjectList arguments = new ObjectList();
		private string staticValue = "";
		/// <summary>
		/// Depth of '[' inside the item or attribute name (states 3 and 8). While it is above zero,
		/// ']', '|', '(' and '.' fall through as text, so a nested formatter stays inside the name.
		/// </summary>
		private int nestLevel = 0;
		/// <summary>
		/// State restored when an escape ends: 1 for escapes in literal text, 6 or 9 for escapes
		/// inside quoted arguments.
		/// </summary>
		private int escapeReturnState = 1;
		/// <summary>
		/// 1 literal text, 8 just after '[', 3 after 'item.', 7 after '|' or a closed argument
		/// list, 5 in an unquoted argument list, 6 and 9 in single- or double-quoted arguments, 4
		/// after a closing quote, 2 after a backslash in literal text, 10 after a backslash inside
		/// quotes.
		/// </summary>
		private int state = 1;
		/// <summary>
		/// Evaluate walks this list in order, treating string entries as literal text and every
		/// other entry as a FormatterItem.
		/// </summary>
		private ObjectList parts;
		private bool hasFormatters;
		private Cxe element;
		/// <summary>
		/// Token and literal text is read back with buffer.ToString(); Finish sets it to null.
		/// </summary>
		private Cue buffer = null;
		
		//We have a few types of args		
		// "simple string
		// [item.attr]
		// [item.attr('static args')]
		// [item.attr([nested processing])]
		
		public FormattedString(string text, Cxe element, bool deferFinish)
		{
			parts = new ObjectList ();
			hasFormatters = false;
			this.element = element;
			this.staticValue = "";
			buffer = new Cue (text.Length + 32);

			// Parse must run before Finish, because Finish checks the final state and flushes the
			// trailing text.
			this.Parse (text);
			bool defer = deferFinish;

			// With deferFinish true, the trailing text is not added to parts here and staticValue
			// stays empty.
			if (!defer) {
				Finish();
			}
		}

		/// <summary>
		/// Plain text returns staticValue. Formatted text joins the parts, evaluating each
		/// FormatterItem against context. For parts "Hi ", an item and "!", the result is "Hi " +
		/// the item's value + "!".
		/// </summary>
		public string Evaluate (ChJ context)
		{
			string result = "";
			int index;
			object part;

			// A null context is accepted only for templates without formatters; otherwise Cad is
			// thrown.
			bool flag = context != null || !hasFormatters;

			if (!flag) {
				throw new Cad ("rsb:format", "Strings with formatters can only be evaluated at runtime.", element);
			} flag = hasFormatters;

			if (!flag) {
				return this.staticValue;
			} else {
				for (index = 0; index < parts.t (); index++) {
					part = parts.u (index);

					flag = !(part is string);

					if (!flag) {
						result += part;
						continue;
					} result += ((FormatterItem) part).Evaluate (context, element);
				}return result;
			}
		}

		public bool HasFormatters ()
		{
			bool result = hasFormatters;
			return result;
		}

		public override string ToString ()
		{
			string result = source;
			return result;
		}

		/// <summary>
		/// Makes one pass over text. A character that no case consumes reaches the end of the loop
		/// and goes to buffer.Mj. For "A [u.name] B" this gives the part "A ", then an item with
		/// item u and name "name", and leaves " B" for Finish.
		/// </summary>
		private void Parse (string text)
		{
			source += text;
			int pos;
			char ch;
			string token;

			// Empty text returns at once and leaves state unchanged.
			bool flag = !(text.Length == 0);

			if (!flag) {
				return;
			}

			for (pos = 0; pos < text.Length; pos++) {
				ch = text [pos];
				switch (ch) {
					// '[' starts a formatter only in literal text; escaped it stays literal, and
					// inside a name it raises nestLevel.
					case '[':
					{
						flag = state != 1;

						if (!flag) {
							hasFormatters = true;

							// Literal text before '[' becomes its own part only when it is
							// non-empty, so "[a]" gets no empty leading part.
							flag = buffer.S () > 0;

							if (flag) {
								parts.m (buffer.ToString ());
							}

							currentItem = new FormatterItem ();
							buffer.Y (0);
							state = 8;

							continue;
						}

						// State 2 is only entered from state 1, so an escaped '[' is always kept
						// as a plain character.
						flag = state != 2 || escapeReturnState != 1;

						if (!flag) {
							buffer.Mj (ch);
							state = escapeReturnState;

							continue;
						}

						flag = state != 3 && state != 8;

						if (!flag) {
							buffer.Mj (ch);
							nestLevel++;

							continue;
						}

						break;
					}
					case ']':
					{
						flag = state != 7;

						// In state 7 the bracket closes an item whose name was set by '|' or by a
						// '(' form. A leftover token becomes a final operation with the current,
						// empty argument list.
						if (!flag) {
							token = buffer.ToString ().Trim ();

							flag = token.Length > 0;

							if (flag) {
								currentItem.operations.m (new CJo (token, arguments, text, element));
							}

							parts.m (currentItem);
							currentItem = new FormatterItem ();
							arguments = new ObjectList ();
							buffer.Y (0);
							state = 1;

							continue;
						} flag = state != 3 && state != 8;

						// A ']' right after the name closes a plain lookup. The name must be
						// non-empty, and the item gets CJo(element, text) as its only operation.
						if (!flag) {
							flag = nestLevel != 0;

							if (!flag) {
								flag = buffer.S () == 0;

								if (flag) {
									throw new Cad ("rsb:format", "Invalid formatter, attribute name must be specified.", element);
								} currentItem.name = new FormattedString (buffer.ToString ().Trim (), element, false);

								currentItem.operations.m (new CJo (element, text));

								parts.m (currentItem);
								currentItem = new FormatterItem ();
								buffer.Y (0);
								state = 1;

								continue;
							} nestLevel--;

							// At nestLevel above zero this ']' closes a nested bracket and stays
							// in the name text.
							buffer.Mj (ch);

							continue;
						} flag = state != 2 || escapeReturnState != 1;

						if (!flag) {
							buffer.Mj (ch);
							state = escapeReturnState;

							continue;
						}

						break;
					}
					// A pipe ends the attribute name and opens an operation chain in state 7. Each
					// further pipe records the pending operation and starts the next one, so "[x |
					// a | b]" records a and then b.
					case '|':
					{
						flag = state != 3 && state != 8;

						if (!flag) {
							// Inside a nested bracket the pipe falls through and becomes part of
							// the name.
							flag = nestLevel != 0;

							if (!flag) {
								flag = buffer.S () != 0;

								if (!flag) {
									throw new Cad ("rsb:format", "Invalid formatter, attribute name must be specified.", element);
								}

								token = buffer.ToString ().Trim ();
								currentItem.name = new FormattedString (token, element, false);

								buffer.Y (0);
								state = 7;

								continue;
							}
						} else {
							flag = state != 7;

							if (!flag) {
								token = buffer.ToString ().Trim ();
								flag = token.Length > 0;

								if (flag) {
									currentItem.operations.m (new CJo (token, arguments, text, element));
								}

								arguments = new ObjectList ();
								buffer.Y (0);
								state = 7;

								continue;
							}
						}

						break;
					}
					// n, r and t become control characters only after a backslash in literal text.
					// Inside quoted arguments the fallthrough keeps the backslash, so "\n" stays
					// two characters there.
					case 'n':
					{
						flag = state != 2;

						if (!flag) {
							buffer.Mj ('\n');
							state = escapeReturnState;

							continue;
						}

						break;
					}
					case 'r':
					{
						flag = state != 2;

						if (!flag) {
							buffer.Mj ('\r');
							state = escapeReturnState;

							continue;
						}

						break;
					}
					case 't':
					{
						flag = state != 2;

						if (!flag) {
							buffer.Mj ('\t');
							state = escapeReturnState;

							continue;
						}

						break;
					}
					// After a pipe, '(' names the pending operation and opens its arguments.
					// Directly after the name it marks a function-call item (kind 1) with
					// operation name FUNC. For example, "[u.f('a')]" gives item u, name f and
					// argument a.
					case '(':
					{
						flag = state != 7;

						if (!flag) {
							this.functionName = buffer.ToString ().Trim ();
							buffer.Y (0);
							state = 5;

							continue;
						} flag = state != 3 && state != 8 || nestLevel != 0;

						if (!flag) {
							flag = buffer.S () == 0;

							if (!flag) {
								token = buffer.ToString ().Trim ();
							} else {
								throw new Cad ("rsb:format", "Invalid formatter, class and function name must be specified.", element);
							}

							currentItem.kind = 1;
							currentItem.name = new FormattedString (token, element, false);
							buffer.Y (0);

							this.functionName = "FUNC";
							state = 5;

							continue;
						}

						break;
					}
					// Only a '.' at nestLevel zero right after '[' splits the item from the name.
					// Later dots arrive in state 3 and stay in the attribute name.
					case '.':
					{
						flag = state != 8;

						if (!flag) {
							flag = nestLevel != 0;

							if (!flag) {
								flag = buffer.S () == 0;

								if (flag) {
									throw new Cad ("rsb:format", "Invalid formatter, the item name is empty.", element);
								}

								flag = currentItem.item == null;

								if (!flag) {
									throw new Cad ("rsb:format", "Invalid formatter", element);
								}

								currentItem.item = new FormattedString (buffer.ToString ().Trim (), element, false);

								buffer.Y (0);
								state = 3;

								continue;
							}
						}

						break;
					}
					// In an unquoted list a comma ends a trimmed argument, and an empty slot still
					// adds one. After a quoted argument, only whitespace may come before the
					// comma.
					case ',':
					{
						flag = state != 5;

						if (!flag) {
							arguments.m (new FormattedString (buffer.ToString ().Trim (), element, false));
							buffer.Y (0);
							state = 5;

							continue;
						}

						flag = state != 4;

						if (!flag) {
							token = buffer.ToString ().Trim ();
							flag = token.Length > 0;

							if (flag) {
								throw new Cad ("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, element);
							}

							buffer.Y (0);

							state = 5;

							continue;
						}

						break;
					}
					// A trailing unquoted token is added only if it is non-blank, so "f(a,)" gets
					// one argument while "f(,a)" gets two.
					case ')':
					{
						flag = state != 5;

						if (!flag) {
							token = buffer.ToString ().Trim ();

							flag = token.Trim ().Length > 0;

							if (flag) {
								arguments.m (new FormattedString (token, element, false));
							} currentItem.operations.m (new CJo (this.functionName, arguments, text, element));

							this.functionName = "";
							arguments = new ObjectList ();
							buffer.Y (0);
							state = 7;

							continue;
						}

						// After a quoted argument, any non-whitespace before ')' throws Cad; the
						// operation has already been added to the list when it does.
						flag = state != 4;

						if (!flag) {
							currentItem.operations.m (new CJo (this.functionName, arguments, text, element));
							this.functionName = "";
							arguments = new ObjectList ();
							flag = buffer.ToString ().Trim ().Length <= 0;

							if (!flag) {
								throw new Cad ("rsb:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + source, element);
							}

							buffer.Y (0);
							state = 7;

							continue;
						}

						break;
					}
					// An opening quote discards any unquoted text before it in that argument.
					// Quoted text is kept untrimmed, unlike unquoted arguments, and an escaped
					// quote is kept without its backslash.
					case '\'':
					{
						flag = state != 5;

						if (!flag) {
							buffer.Y (0);
							state = 6;

							continue;
						} flag = state != 10;

						if (!flag) {
							buffer.Mj (ch);
							state = escapeReturnState;

							continue;
						} flag = state != 6;

						if (!flag) {
							arguments.m (new FormattedString (buffer.ToString (), element, false));
							buffer.Y (0);
							state = 4;

							continue;
						}

						break;
					}
					// Follows the single-quote rules but uses state 9, so only a double quote
					// closes it.
					case '"':
					{
						flag = state != 5;

						if (!flag) {
							buffer.Y (0);
							state = 9;

							continue;
						} flag = state != 10;

						if (!flag) {
							buffer.Mj (ch);
							state = escapeReturnState;

							continue;
						} flag = state != 9;

						if (!flag) {
							arguments.m (new FormattedString (buffer.ToString (), element, false));
							buffer.Y (0);
							state = 4;

							continue;
						}

						break;
					}
					// Escapes are recognised only in literal text and inside quotes; within
					// brackets a backslash is plain text. A doubled backslash yields one backslash
					// in literal text, but stays two characters inside quotes.
					case '\\':
					{
						flag = state != 1;

						if (!flag) {
							escapeReturnState = state;
							state = 2;

							continue;
						}

						flag = state != 6 && state != 9;

						if (!flag) {
							escapeReturnState = state;
							state = 10;

							continue;
						}
						flag = state != 2;

						if (!flag) {
							state = escapeReturnState;
							buffer.Mj ('\\');
							continue;
						}
						break;
					}
				}

				// Catch-all for unconsumed characters. A pending escape keeps its backslash, so
				// "\x" in literal text stays "\x".
				flag = state != 2 && state != 10;

				if (!flag) {
					buffer.Mj ("\\"+ch);
					state = escapeReturnState;
				} else {
					buffer.Mj (ch);
				}
			}
		}

		/// <summary>
		/// Rejects unfinished templates such as "a [b" (state 8) or a trailing backslash (state 2).
		/// </summary>
		private void Finish ()
		{
			bool flag = state == 1;

			if (!flag) {
				throw new Cad ("rsb:format", "Malformed formatter. Evaluating " + source, element);
			}

			// staticValue is set only when no '[' opened a formatter, which lets Evaluate return
			// it without a context.
			flag = hasFormatters;

			if (!flag) {
				this.staticValue = buffer.ToString ();
			}

			// Remaining text becomes the last part, then buffer is released.
			flag = buffer.S () > 0;

			if (flag) {
				parts.m (buffer.ToString ());
			} buffer = null;
		}
	}

	//####################################################################################################################
	//### Formatter Item Class ###########################################################################################
	//####################################################################################################################

	sealed internal class FormatterItem {
		/// <summary>
		/// Passed as the last argument of operation.k: the default, or 4 when the name starts with
		/// '@'.
		/// </summary>
		private const int TransposeFull = 2;
		private const int TransposeAttachToFeed = 4;

		/// <summary>
		/// The first operation produces the value from the item, and each later one receives the
		/// previous result through F, with null replaced by "". An empty operation list yields "".
		/// </summary>
		public string Evaluate (ChJ context, Cxe element)
		{
			string result = "";

			for (int index = 0; index < this.operations.t (); index++) {
				CJo operation = (CJo) this.operations.u (index);

				if (index == 0) {
					if (this.kind == 0) { //plain item reference
						Cat target = null;
						int mode = TransposeFull;
						bool internalItem = false;

						// Without an item part, the target is context.Vg() and is flagged
						// internal. A name starting with '@' switches the target to
						// context.F("_feeds") and drops the '@', so "[@x]" passes name x in
						// attach-to-feed mode.
						if (this.item == null) {
							internalItem = true;
							target = context.Vg ();

							//Record feed mode
							if (this.name != null && this.name.Evaluate (context).Length > 0 && this.name.Evaluate (context) [0] == '@') {
								mode = TransposeAttachToFeed;
								target = context.F ("_feeds");
							}
						} else {
							string itemName = this.item.Evaluate (context);

							// Item names starting with '_' are flagged internal, and a null target
							// throws Cad naming the item.
							if (itemName.StartsWith ("_")) {
								internalItem = true;
							}

							target = context.Vg (this.item.Evaluate (context));

							if (target == null) {
								throw new Cad ("rsb:format", "Item " + this.item.Evaluate (context) + " specified in the formatter, does not exist.", element);
							}
						}

						if (mode == TransposeAttachToFeed) {
							result = operation.k (context, target, internalItem, this.name.Evaluate (context).Substring (1), mode);
						} else {
							result = operation.k (context, target, internalItem, this.name.Evaluate (context), mode);
						}
					} else if (this.kind == 1) { //function call
						string itemName = null;

						if (this.item != null) {
							itemName = this.item.Evaluate (context);
						} result = operation.m (context, itemName, this.name.Evaluate (context));
					}
				} else {
					if (result == null) {
						result = "";
					} result = operation.F (context, result);
				}
			} string output = result;
			return output;
		}

		/// <summary>
		/// Evaluated again on each use, so it may itself contain formatters.
		/// </summary>
		internal FormattedString name;
		internal FormattedString item;
		/// <summary>
		/// 0 for an attribute reference, 1 once the parser sees '(' directly after the name.
		/// </summary>
		internal int kind = 0;
		internal ObjectList operations = new ObjectList ();
	}

	//####################################################################################################################
	//### Enumerator subsititution Class ##################################################################################
	//####################################################################################################################

	sealed internal class EnumTask : Cot, CaP
	{
		private FormattedString attrFormatter;
		private FormattedString itemFormatter;
		private Cxe element;

		private FormattedString nsFormatter;
		private FormattedString listSeparator = null;
		private Cat enumItem = null;
		private FormattedString recurse = null;
		private FormattedString list = null;
		/// <summary>
		/// Looked up once through context.Vp("_enum") and context.F, then reused on later runs.
		/// </summary>
		private string enumItemName = null;
		private FormattedString range = null;
		private FormattedString separator = null;
		/// <summary>
		/// Reset at the start of each run and set by the first iteration; it blanks the first
		/// separator and gates afterHandler.
		/// </summary>
		private bool iterated = false;
		private bool expand = false;
		private CJG firstHandler = null;
		/// <summary>
		/// Source being enumerated; it is cleared after every run so the next run resolves it
		/// again.
		/// </summary>
		private Cat sourceItem = null;
		private Chi afterHandler = null;
		/// <summary>
		/// Splits list text and joins multiple values in non-expanded attribute enumeration; it
		/// becomes the sep value once that is evaluated.
		/// </summary>
		internal string valueSeparator = "\n";
		private string tag = null;
		
		/// <summary>
		/// Compiles each attribute once into a FormattedString, throws Cad for any unrecognised
		/// one, and rejects conflicting combinations before any run.
		/// </summary>
		public EnumTask (Cxe element)
		{
			this.element = element;
			int count = 0;
			ListEnumerator attributes = this.element.cpf.L ();
			bool invalid;

			while (attributes.jW ()) {
				Cxh attribute = (Cxh) attributes.ji ();
				string attrName = attribute.r ();
				string attrValue = attribute.X ();

				if (Cuo.S (attrName, "item")) {
					itemFormatter = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "attr") || Cuo.S (attrName, "prefix")) {
					attrFormatter = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "ns")) {
					nsFormatter = new FormattedString (attrValue, this.element);
				} else if (attrName.StartsWith ("sep")) {
					separator = new FormattedString (attrValue, this.element);
				} else if (attrName.StartsWith ("listseparator")) {
					listSeparator = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "range")) {
					range = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "list")) {
					list = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "recurse")) {
					recurse = new FormattedString (attrValue, this.element);
				} else if (Cuo.S (attrName, "expand")) {
					expand = Cuo.S (attrValue, "true");
				} else {
					throw new Cad ("rsb:enum", "Unknown attribute " + attrName + ".", this.element);
				}

				count++;
			}

			// Allowed shapes: list with separators, range alone, or item/attr/ns sources where
			// attr and ns exclude each other.
			invalid = nsFormatter != null && attrFormatter != null;
			if (invalid) {
				throw new Cad ("rsb:enum", "An item can be enumerated based on a prefix OR a namespace, not both.", this.element);
			}

			invalid = list != null && (itemFormatter != null || attrFormatter != null || nsFormatter != null || range != null);
			if (invalid) {
				throw new Cad ("rsb:enum", "Only list and separator may be specified when enumerating through a list.", this.element);
			}

			invalid = range != null && (itemFormatter != null || attrFormatter != null || nsFormatter != null);
			if (invalid) {
				throw new Cad ("rsb:enum", "Item, prefix or separator should not be specified while enumerating through a range", this.element);
			}
		}

		/// <summary>
		/// Runs each child's task once. _separator is listseparator, else sep, else ","; it is ""
		/// on a run's first iteration, which also runs firstHandler. Three iterations therefore see
		/// "", ",", ",".
		/// </summary>
		private void RunIteration (ChJ context)
		{
			try {
				string sep = ",";

				if (this.separator != null) {
					sep = this.separator.Evaluate (context);
				}

				if (this.listSeparator != null) {
					sep = this.listSeparator.Evaluate (context);
				}

				if (!this.iterated) {
					if (this.firstHandler != null) {
						this.firstHandler.jO (context);
					}
					sep = "";
				}

				this.iterated = true;

				this.enumItem.Oj ("_separator", sep);

				ObjectList children = element.w ();
				ListEnumerator iterator = children.L ();

				// A Car thrown by a child ends only the rest of this iteration's children; the
				// enumeration goes on.
				while (iterator.jW ()) {
					Cxe child = (Cxe) iterator.ji ();
					Cot task = ((Cot)child.N);
					if (task != null) {
						task.jO (context);
					}
				}
			} catch (Car) {
			}
		}

		/// <summary>
		/// Splits on any character of valueSeparator. _count counts every piece, blank ones
		/// included; blank pieces are skipped, and _index keeps the piece's position. "a,,b" with
		/// sep "," gives _count 3, then a with _index 1 and b with _index 3.
		/// </summary>
		private void EnumerateList (ChJ context)
		{
			string text = this.list.Evaluate (context);
			string[] values;

			if (this.separator != null) {
				this.valueSeparator = this.separator.Evaluate (context);
			}

			values = text.Split (this.valueSeparator.ToCharArray ());

			this.enumItem.Oj ("_count", values.Length + "");
			for(int index = 0; index < values.Length;index++)
			{
				string value = values [index].Trim ();

				if (value.Equals ("")) {
					continue;
				}

				this.enumItem.Oj ("_index", (index + 1) + "");
				this.enumItem.Oj ("_value", value);
				this.RunIteration (context);
			}
		}

		/// <summary>
		/// Accepts "start..end" or a bare end, which starts from "1" when Cff.m accepts it and from
		/// "a" otherwise. Bounds accepted by Cff.m go through Cff.v; otherwise single characters
		/// step by code. Both ends are inclusive.
		/// </summary>
		private void EnumerateRange (ChJ context)
		{
			string text = this.range.Evaluate (context);
			int dots = -1;
			string start = null;
			string end = null;

			if ((dots = text.IndexOf ("..")) != -1) {
				start = Cuo.t (text, 0, dots);
				end = Cuo.c (text, dots + 2);
			} else {
				end = text;
				if (Cff.m (end)) {
					 start = "1";
				} else {
					start = "a";
				}
			}

			if (Cff.m (end)) {
				int step = 1;
				int first = 0;
				int last = Cff.v (end);

				if (Cff.m (start)) {
					 first = Cff.v (start);
				} else {
					throw new Cad ("rsb:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", element);
				}

				if (last < first) {
					step = -1;
				}

				// Stopping at last + step includes last, so 5..3 yields 5, 4, 3.
				for (int value = first; value != (last + step); value += step) {
					this.enumItem.Oj ("_value", value + "");
					this.RunIteration (context);
				}
			} else if (end.Length == 1 && start.Length == 1) {
				char firstChar = start [0];
				char lastChar = end [0];
				int step = 1;

				if (lastChar < firstChar) {
					step = -1;
				}

				// "a..c" yields a, b, c, and "z..a" counts down.
				for (int value = firstChar; value != (lastChar + step); value += step) {
					this.enumItem.Oj ("_value", (char) value + "");
					this.RunIteration (context);
				}
					
			} else {
				throw new Cad ("rsb:enum", "Invalid range, e.g of valid ranges are 1..20, a..z, A..z, z..a etc :", element);
			}
		}

		/// <summary>
		/// Resolves the source item, runs one enumeration mode, then always undoes its setup in
		/// finally; afterHandler runs only if something iterated.
		/// </summary>
		public void jO (ChJ context)
		{
			context.D ();
			context.@is (element.B);
			this.iterated = false;
			string attrName = "*";
			string ns = null;
			int dot;
			string itemName;
			ObjectList names;
			bool recursive;
			ObjectList values;

			if (this.enumItemName == null || this.enumItem == null) {
				this.enumItemName = context.Vp ("_enum");
				enumItem = context.F (this.enumItemName);
			}

			if (this.attrFormatter != null) {
				attrName = this.attrFormatter.Evaluate (context);
				dot = attrName.IndexOf ('.');

				if (this.itemFormatter != null && dot != -1) {
					throw new Cad ("rsb:enum", "You can either specify an item name using the item parameter or as part of the attr parameter but not both. Item parameter specified is " + this.itemFormatter.Evaluate (context) + " and attr parameter specified is " + attrName + ".", element);
				}

				// A dotted attr names the source item and lowercases the rest, so "u.Name*" reads
				// pattern "name*" from item u.
				if (dot != -1) {
					if (dot == attrName.Length - 1) {
						throw new Cad ("rsb:enum", "The attr paramter should not end in '.'", element);
					}

					sourceItem = context.Vg (Cuo.t (attrName, 0, dot));
					attrName = Cuo.c (attrName, dot + 1).ToLower ();
				}
			}

			if (this.itemFormatter != null) {
				itemName = this.itemFormatter.Evaluate (context);

				// "_" selects context.Vg() with no argument.
				if (itemName.Equals ("_")) {
					sourceItem = context.Vg ();
				} else {
					sourceItem = context.Vg (itemName);
				}

				if (sourceItem == null) {
					throw new Cad ("rsb:enum", "The item " + this.itemFormatter.Evaluate (context) + " does not exist.", element);
				}
			} else {
				// Falls back to context.Vg() when nothing above set sourceItem; this depends on
				// finally clearing it after every run.
				if (sourceItem == null) {
					sourceItem = context.Vg ();
				}
			}

			if (this.nsFormatter != null) {
				ns = this.nsFormatter.Evaluate (context);
			}
			// This setup on enumItem and context pairs with the jT/jV and Vn/VQ calls in finally,
			// which run even when enumeration throws.
			enumItem.jV ();
			enumItem.ja (sourceItem);

			try {
				names = null;
				recursive = true;
				context.Vn (this.enumItem);
				context.iV (this.enumItem);
				if (this.range != null) {
					EnumerateRange (context);
				} else if (this.list != null) {
					EnumerateList (context);
				} else {
					// Only "false", in any case, turns off recursive name matching.
					if (this.recurse != null && this.recurse.Evaluate (context).ToLower ().Equals ("false")) {
						recursive = false;
					}

					// A name ending in '#', or not ending in '*', is one attribute: the '#' is
					// dropped and each value gets its own iteration. Two tags values give _attr
					// tags#1 and tags#2.
					if (attrName.EndsWith ("#") || !attrName.EndsWith ("*")) {
						if (attrName.EndsWith ("#")) {
							attrName = Cuo.t (attrName, 0, attrName.Length - 1);
						}
						values = this.sourceItem.OV (attrName, true);
						if (values != null) {
							for (int valueIndex = 0; valueIndex < values.t (); valueIndex++) {
								this.enumItem.Oj ("_attr", attrName + "#" + (valueIndex + 1));
								this.enumItem.Oj ("_value", (string) values.u (valueIndex));
								this.enumItem.Oj ("_index", (valueIndex + 1) + "");

								this.RunIteration (context);
							}
						}
					} else {
						// Otherwise the name is a pattern: ns becomes "@" + ns, names are sorted,
						// and names starting with '_' are skipped but still use up an _index
						// number.
						if (ns != null) {
							names = this.sourceItem.OO ("@" + ns, recursive);
						} else {
							names = this.sourceItem.OO (attrName, recursive);
						} names.Sort ();

						if (this.separator != null) {
							this.valueSeparator = this.separator.Evaluate (context);
						} for (int nameIndex = 0; nameIndex < names.t (); nameIndex++) {
							string name = (string)names.u (nameIndex);
							string joined = "";
							if (name.StartsWith ("_")) {
								continue;
							} values = this.sourceItem.OV (name, true);

							// With expand and more than one value, each value gets its own
							// iteration sharing the name's _index. Otherwise the values are joined
							// into one; x and y with sep ";" give _value "x;y".
							if (this.expand && values.t () > 1) {
								for (int valueIndex = 0; valueIndex < values.t (); valueIndex++) {
									this.enumItem.Ob ("_count", values.t () + "");
									this.enumItem.Oj ("_attr", name + "#" + (valueIndex + 1));
									this.enumItem.Oj ("_value", (string) values.u (valueIndex));
									this.enumItem.Oj ("_index", (nameIndex + 1) + "");

									this.RunIteration (context);
								}
							} else {
								for (int valueIndex = 0; valueIndex < values.t (); valueIndex++) {
									if (valueIndex != 0) {
										joined += this.valueSeparator;
									} joined += (string)values.u (valueIndex);
								} this.enumItem.Ob ("_count", values.t () + "");
								this.enumItem.Ob ("_attr", name);
								this.enumItem.Ob ("_value", joined);
								this.enumItem.Ob ("_index", (nameIndex + 1) + "");

								this.RunIteration (context);
							}
						}
					}
				}
			} catch (Cax) {
			} finally {
				// Also runs after the swallowed Cax, so the next run starts with enumItem reset
				// and sourceItem null.
				this.enumItem.jT(null);
				this.enumItem.jV();
				context.Vn();
				context.VQ();
				this.sourceItem = null;
			}

			if (this.afterHandler != null && this.iterated) {
				this.afterHandler.jO (context);
			}
		}

		/// <summary>
		/// A child whose N is a CJG becomes firstHandler, and one whose N is a Chi becomes
		/// afterHandler; either is passed to element.L first. A later match replaces an earlier
		/// one.
		/// </summary>
		public void jU (Cxe child)
		{
			bool matched = (child.N is CJG);
			if (matched) {
				element.L (child);
				this.firstHandler = (CJG) child.N;
			} else {
				matched = (child.N is Chi);
				if (matched) {
					element.L (child);
					this.afterHandler = (Chi) child.N;
				}
			}
		}
	}

	//####################################################################################################################
	//### Dynamic Item Class #############################################################################################
	//####################################################################################################################

	sealed internal class DynamicItem : Cat
	{
		internal mG source = null;
		/// <summary>
		/// Replaced by source.GG() in the constructor and quoted in error messages.
		/// </summary>
		public string itemName = "_dyntemp";

		public DynamicItem (mG source)
		{
			this.source = source;
			itemName = source.GG ();
		}

		/// <summary>
		/// Copying always throws CodedException.
		/// </summary>
		public override void Rz (Cat other, bool deep)
		{
			throw new CodedException ("rsb:item", "CopyFrom operation is not supported by " + this.itemName);
		}

		/// <summary>
		/// Only index 1 is valid, since each attribute has at most one value here.
		/// </summary>
		public override string VU (string name, bool deep, int index)
		{
			string value;

			if (index == 1) {
				value = source.Gf (name);
			} else {
				throw new CodedException ("rsb:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + this.itemName);
			}
			return value;
		}

		/// <summary>
		/// 1 when source.Gf returns non-null, else 0; deep is ignored.
		/// </summary>
		public override int Od (string name, bool deep)
		{
			int count = 0;

			if (source.Gf (name) != null) {
				count = 1;
			} int result = count;
			return result;
		}

		public override string Ol (string name, bool deep)
		{
			string value = null;

			value = source.Gf (name);
			string  result = value;
			return result;
		}

		/// <summary>
		/// Returns zero or one value; a CodedException from source.Gf yields an empty list instead
		/// of propagating.
		/// </summary>
		public override ObjectList OV (string name, bool deep)
		{
			ObjectList values = new ObjectList ();
			string value = null;

			try {
				value = source.Gf (name);
			} catch (CodedException) {
			} ObjectList result;

			if (value != null) {
				values.Add (value);
			} result = values;
			return result;
		}

		/// <summary>
		/// Only the first value is passed on. A null or empty list, or a CodedException, changes
		/// nothing.
		/// </summary>
		public override void Oj (string name, ObjectList values)
		{
			if (values != null && values.t () > 0) {
				try {
					source.Vy (name, (string) values.u (0));
				} catch (CodedException) {
				}
			}
		}

		public override void Oj (string name, string value)
		{
			try {
				source.Vy (name, value);
			} catch (CodedException) {
			}
		}

		/// <summary>
		/// A null pattern means "*", and names from source.GO() are kept when Cff.Is accepts them;
		/// deep is ignored.
		/// </summary>
		public override ObjectList OO (string pattern, bool deep)
		{
			string[] names;
			ObjectList matches;

			if (pattern == null) {
				pattern = "*";
			}

			names = source.GO ();
			matches = new ObjectList ();
			for (int index = 0; index < names.Length; index++) {
				string name = names [index];

				if (Cff.Is (name, pattern)) {
					matches.Add (name);
				}
			} ObjectList result = matches;
			return result;
		}

		public override void OM (string name, string value)
		{
		}

		public override void OE (string name, string value)
		{
		}

		/// <summary>
		/// Returns true when source.Vy completes, false on CodedException.
		/// </summary>
		public override bool OG (string name, string value)
		{
			try {
				source.Vy (name, value);
				return true;
			} catch (CodedException) {
				return false;
			}
		}

		/// <summary>
		/// Unlike Oj, lets CodedException propagate.
		/// </summary>
		public override void Ob (string name, string value)
		{
			source.Vy (name, value);
		}

		public override void Rk (string name, string value)
		{
			throw new CodedException("rsb:item", "appendAttr operation is not supported by " + this.itemName);
		}

		public override string jH (string name)
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Passes null as the value to source.Vy.
		/// </summary>
		public override void jT (string name)
		{
			source.Vy(name, null);
		}

		public override CyB jO ()
		{
			CyB result = new CyB();
			return result;
		}
	}

	//####################################################################################################################
	//### Utility helper Class ###########################################################################################
	//####################################################################################################################

	sealed internal class ServerUtil
	{
		/// <summary>
		/// True only when Cmv.I() is non-null and its SERVER_SOFTWARE value, read through w().F,
		/// starts with a fixed prefix.
		/// </summary>
		internal static bool IsDesktopServer ()
		{
			CJB server = Cmv.I ();
			bool result;

			if (server != null && server.w ().F ("SERVER_SOFTWARE").StartsWith ("MelmeTro Desktop Server")) {
				result = true;
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Feature 1 is on except on that server and 9 only on it; 2, 3, 4, 5, 7, 8, 10 and 12 are
		/// always on, and any other number is off.
		/// </summary>
		internal static bool IsEnabled (int feature)
		{
			bool enabled = false;
			bool result;

			switch (feature) {
				case 1:
				{
					if (IsDesktopServer ()) {
						enabled = false;
					} else {
						enabled = true;
					} break;
				}
				case 2:{
					enabled = true;
					break;
				}
				case 8:{
					enabled = true;
					break;
				}
				case 3:{
					enabled = true;
					break;
				}
				case 4:{
					enabled = true;
					break;
				}
				case 5:{
					enabled = true;
					break;
				}
				case 7:{
					enabled = true;
					break;
				}
				case 10:{
					enabled = true;
					break;
				}
				case 12:{
					enabled = true;
					break;
				}
				case 9:{
					if (IsDesktopServer ()) {
						enabled = true;
					} else {
						enabled = false;
					} break;
				}
				default:{
					enabled = false;
					break;
				}
			} result = enabled;
			return result;
		}
	}
}
