/*
 * Turns JSON text into table rows as it streams through a tokenizer that calls back into this
 * class. Setup (f) must run first: it builds the tokenizer and normalizes the column and row
 * paths. Feeding (T) may then repeat, and the final flush (c) ends the run; E runs all three in
 * order. The start callback (Cq) and the end callback (Cx) grow and shrink three paths in step: a
 * concrete path with real indexes, a generic path with "[i]", and a match path used for wildcard
 * rows. Values are written to the current row or a detail row through SetColumn. CloseElement
 * queues finished rows, and PushRows copies values found outside any row into every row it emits.
 */
using System;
using EvdeFen.Misc;
namespace rno150J
{
	class XYM : XYY, Xbq
	{
		/// <summary>
		/// Throws XeW on a null context before any field is set. Both the current row and the
		/// detail row come from context.BB(). When r() holds, v(true) is applied at once.
		/// </summary>
		public XYM(XqY context)
		{
			checked
			{
				bool flag = context == null;
				if (flag)
				{
					throw new XeW("JsonBase", "The context must be specified for JsonBase to create items.");
				}
				this.context = context;
				this.currentRow = context.BB();
				this.detailRow = context.BB();
				bool flag2 = this.r();
				if (flag2)
				{
					this.v(true);
				}
			}
		}
		/// <summary>
		/// Sends the same flag to both working rows and then to p.
		/// </summary>
		public void v(bool enabled)
		{
			this.currentRow.CI(enabled);
			this.detailRow.CI(enabled);
			this.p(enabled);
		}
		/// <summary>
		/// A single-path call with no explicit columns and automatic column naming turned on.
		/// </summary>
		public void c(string text, string path)
		{
			this.O(text, null, path, true);
		}
		/// <summary>
		/// Wraps the one path in a list so the rest of the work goes through the list-based E.
		/// </summary>
		public void O(string text, XFA columns, string path, bool autoColumns)
		{
			XFU<string> pathList = new XFU<string>();
			pathList.Add(path);
			this.E(text, columns, pathList, autoColumns);
		}
		/// <summary>
		/// The order matters: setup creates the tokenizer that T feeds, and c flushes whatever row
		/// is still open.
		/// </summary>
		public void E(string text, XFA columns, XFU<string> paths, bool autoColumns)
		{
			this.f(columns, paths, autoColumns);
			this.T(text);
			this.c();
		}
		/// <summary>
		/// Each call builds a fresh tokenizer with this object as both of its callback targets. The
		/// three tokenizer calls run before any text is fed. Column keys are normalized by l, so
		/// lookups during parsing compare against paths in the "/json/..." form.
		/// </summary>
		public void f(XFA columns, XFU<string> paths, bool autoColumns)
		{
			checked
			{
				this.tokenizer = new XTF(this, this);
				this.tokenizer.f(false);
				this.tokenizer.A(false);
				this.cft = autoColumns;
				this.pathColumns = this.l(columns);
				// With no paths given, the whole document root "/json" is the row path.
				bool flag = paths.X() == 0;
				if (flag)
				{
					this.rowPaths.c("/json", "/json");
				}
				else
				{
					XFF<string, string> normalizedPaths = new XFF<string, string>();
					XFN<string> enumerator = paths.D();
					try
					{
						while (enumerator.MoveNext())
						{
							string current = enumerator.Current;
							bool flag2 = current.EndsWith("/*");
							if (flag2)
							{
								this.wildcardRowPaths.c(current, current);
							}
							else
							{
								// Every other path is normalized by u. The new set replaces
								// rowPaths only in this branch.
								string text = this.u(current);
								normalizedPaths.c(text, text);
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					this.rowPaths = normalizedPaths;
				}
				this.tokenizer.u(true);
			}
		}
		/// <summary>
		/// The callbacks catch exceptions into parseError instead of throwing, so an error from
		/// earlier text is raised here before more text is fed.
		/// </summary>
		public void T(string text)
		{
			this.CheckParseError();
			this.tokenizer.y(text);
		}
		/// <summary>
		/// Flushes the run. The still-open current row is queued only when G accepts it, then every
		/// queued row is pushed. The list is replaced afterwards so the next run starts empty.
		/// </summary>
		public void c()
		{
			checked
			{
				this.CheckParseError();
				bool flag = this.G(this.currentRow);
				if (flag)
				{
					this.completedRows.Add(this.currentRow);
				}
				this.PushRows();
				this.completedRows = new XFU<XCW>();
			}
		}
		public void D(bool trackIndexes)
		{
			this.trackArrayIndexes = trackIndexes;
		}
		/// <summary>
		/// Normalizes a user path into the form the parser builds. Example: "orders[i].name" keeps
		/// "[i]", turns '.' into '/', gets a leading "/" and then the "/json" prefix, giving
		/// "/json/orders[i]/name".
		/// </summary>
		public string u(string path)
		{
			string result;
			checked
			{
				// An empty path returns "" with no "/json" prefix.
				bool flag = path.Length <= 0;
				if (flag)
				{
					result = "";
				}
				else
				{
					XOW builder = new XOW();
					XOW indexText = new XOW();
					bool flag2 = false;
					int i = 0;
					while (i < path.Length)
					{
						// Text between '[' and ']' is collected on its own and is not copied into
						// builder straight away.
						bool flag3 = path[i] == '[';
						if (flag3)
						{
							flag2 = true;
							indexText.m(0);
						}
						else
						{
							bool flag4 = path[i] == ']';
							if (flag4)
							{
								flag2 = false;
								// Bracket text that passes XUG.DK, or that is "i" in any case,
								// keeps its brackets. Any other bracket text is kept without them.
								bool flag5 = XUG.DK(indexText.ToString()) || indexText.ToString().ToLower().Equals("i");
								if (flag5)
								{
									builder.CB('[').CB(indexText.ToString()).CB(']');
								}
								else
								{
									builder.CB(indexText.ToString());
								}
								indexText.m(0);
							}
							else
							{
								bool flag6 = flag2;
								if (flag6)
								{
									indexText.CB(path[i]);
								}
								else
								{
									// Backslashes and dots both become '/' path separators.
									bool flag7 = path[i] == '\\' || path[i] == '.';
									if (flag7)
									{
										builder.CB('/');
									}
									else
									{
										// A '/' that follows another '/' is skipped, so "a//b"
										// becomes "a/b".
										bool flag8 = i > 0 && path[i] == '/' && path[i - 1] == '/';
										if (!flag8)
										{
											builder.CB(path[i]);
										}
									}
								}
							}
						}
						i++;
					}
					path = builder.ToString();
					bool flag9 = !path.StartsWith("/");
					if (flag9)
					{
						path = "/" + path;
					}
					string lowerPath = path.ToLower();
					// The "/json" prefix is added only when the path is not already "/json" or a
					// child of it.
					bool flag10 = !(lowerPath == "/json" || lowerPath.StartsWith("/json/") || lowerPath.StartsWith("/json["));
					if (flag10)
					{
						path = "/json" + path;
					}
					bool flag11 = path.EndsWith("/");
					if (flag11)
					{
						path = XFY.E(path, 0, path.Length - 1);
					}
					// Every "[0]" is dropped, so "/json/items[0]/id" and "/json/items/id" become
					// the same key. Cq likewise adds no index for the first array entry.
					path = path.Replace("[0]", "");
					result = path;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns a new map and never changes the input. A null input gives an empty map. Each key
		/// is normalized by u and each value is copied unchanged.
		/// </summary>
		public XFA l(XFA columns)
		{
			XFA normalized = new XFA();
			bool flag = columns == null;
			XFA result;
			if (flag)
			{
				result = normalized;
			}
			else
			{
				XFG keys = columns.i();
				while (keys.Ld())
				{
					string text = (string)keys.LY();
					string text2 = (string)columns.j(text);
					normalized.v(this.u(text), text2);
				}
				result = normalized;
			}
			return result;
		}
		public void X(YU handler)
		{
			this.rowHandler = handler;
		}
		/// <summary>
		/// The input is lowercased first. Only "xml" and "json" are accepted; any other value
		/// leaves rawFormat unchanged.
		/// </summary>
		public void S(string format)
		{
			format = format.ToLower();
			bool flag = format.Equals(XYM.cfe) || format.Equals(XYM.cfd);
			if (flag)
			{
				this.rawFormat = format.ToLower();
			}
		}
		/// <summary>
		/// An XeW error is rethrown as it is. Any other exception is wrapped in a new XeW.
		/// </summary>
		private void CheckParseError()
		{
			bool flag = this.parseError != null;
			if (flag)
			{
				checked
				{
					bool flag2 = !(this.parseError is XeW);
					if (flag2)
					{
						throw new XeW("JSON parsing error.", XUG.Wx(this.parseError));
					}
					throw ((XeW)this.parseError);
				}
			}
		}
		/// <summary>
		/// Emits each queued row through the context. Each row first receives every shared value
		/// collected outside any row.
		/// </summary>
		private void PushRows()
		{
			checked
			{
				// Runs only when r() holds and at least one row is queued; the first row's LJ() is
				// handed to XUG.v.
				bool flag = this.r() && this.completedRows.X() > 0;
				if (flag)
				{
					XUG.v((XFA)this.completedRows.v(0).LJ());
					this.sharedValues = XYY.S(this.sharedValues);
					this.sharedDelimitedValues = XYY.D(this.sharedDelimitedValues);
				}
				for (int i = 0; i < this.completedRows.X(); i++)
				{
					// A new context row is filled from the queued row by LO("*") and LZ before the
					// shared values are added.
					XCW row = this.context.Be();
					bool flag2 = this.r();
					if (flag2)
					{
						row.CI(true);
					}
					row.LO("*");
					row.LZ(this.completedRows.v(i));
					XFG keys = this.sharedValues.T();
					while (keys.Ld())
					{
						string text = (string)keys.LY();
						// A shared column with several values gets one ee call per value, in list
						// order.
						foreach (string current in this.sharedValues.c(text))
						{
							row.ee(text, current);
						}
					}
					keys = this.sharedDelimitedValues.T();
					while (keys.Ld())
					{
						string text2 = (string)keys.LY();
						// A delimited shared column is written once, as its whole joined text.
						row.ee(text2, this.sharedDelimitedValues.c(text2).ToString());
					}
					// Without a row handler the context's own BL() is called; otherwise the
					// handler receives the context.
					bool flag3 = this.rowHandler == null;
					if (flag3)
					{
						this.context.BL();
					}
					else
					{
						this.rowHandler.hV(this.context);
					}
				}
			}
		}
		/// <summary>
		/// Derives an automatic column name from the current path and then maps separators to
		/// separatorChar.
		/// </summary>
		private string BuildColumnName()
		{
			string text = "/";
			bool flag = this.insideDetail;
			checked
			{
				if (flag)
				{
					// Inside a detail, the name is the part of genericPath that follows rowPath
					// and its slash.
					bool flag2 = this.detailPath.Length <= this.genericPath.j();
					if (flag2)
					{
						text = XFY.f(this.genericPath, this.rowPath.Length + 1);
					}
				}
				else
				{
					bool flag3 = this.insideRow;
					if (flag3)
					{
						string text2 = this.concretePath.ToString();
						int num = this.rowPath.LastIndexOf('/');
						int num2 = text2.LastIndexOf('/');
						// Inside a row, the concrete path is used only when it has a segment
						// beyond the row's last slash and does not end in '/'. Two XFY.A cuts
						// remove the part up to and including the row segment.
						bool flag4 = num2 > num && num2 != text2.Length - 1;
						if (flag4)
						{
							text = XFY.A(text2, num + 1);
							text = XFY.A(text, text.IndexOf('/') + 1);
						}
					}
				}
				// Each '/' and '[' becomes separatorChar, and '.' and ']' are dropped. Example:
				// "/items[3]" becomes "_items_3", and the default "/" becomes "_".
				char[] array = new char[text.Length];
				int num3 = 0;
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					if (c == '/' || c == '[')
					{
						array[num3] = this.separatorChar;
						num3++;
					}
					else
					{
						if (c != '.' && c != ']')
						{
							array[num3] = c;
							num3++;
						}
					}
				}
				string result = new string(array, 0, num3);
				return result;
			}
		}
		/// <summary>
		/// Strips one pair of surrounding quotes. An empty value is returned as it is.
		/// </summary>
		public string o(string value)
		{
			// The length check needs at least two characters, so a lone '"' is returned unchanged.
			bool flag = value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"';
			string result;
			checked
			{
				if (flag)
				{
					result = XFY.E(value, 1, value.Length - 1);
				}
				else
				{
					result = value;
				}
			}
			return result;
		}
		/// <summary>
		/// Value callback. It does nothing once an error has been recorded, and it stores any
		/// exception in parseError instead of throwing.
		/// </summary>
		public void Ck(string value)
		{
			bool flag = this.parseError != null;
			if (!flag)
			{
				try
				{
					string text = "";
					// While capturing raw in JSON format the token is kept verbatim. While
					// capturing raw in XML format text stays "", because the XML writer reads
					// currentValue later.
					bool flag2 = this.capturingRaw && !this.rawFormat.Equals(XYM.cfd);
					if (!flag2)
					{
						string text2 = value;
						// Only the literal token null is treated as a JSON null; any other token
						// is passed to XUG.WP and unquoted by o.
						bool flag3 = !text2.Equals("null");
						if (flag3)
						{
							text = this.o(XUG.WP(text2));
							this.valueIsNull = false;
						}
						else
						{
							text = null;
							this.valueIsNull = true;
						}
					}
					else
					{
						bool flag4 = this.rawFormat.Equals(XYM.cfe);
						if (flag4)
						{
							text = value;
						}
					}
					checked
					{
						// Several values at one place build up with the delimiter between them: 1
						// and then 2 give "1,2". A null still adds the delimiter after earlier
						// text, but no text of its own.
						bool flag5 = this.currentValue.j() > 0;
						if (flag5)
						{
							this.currentValue.CB(this.delimiter);
						}
						bool flag6 = text != null;
						if (flag6)
						{
							this.currentValue.CB(text);
						}
					}
				}
				catch (Exception ex)
				{
					this.parseError = ex;
				}
			}
		}
		/// <summary>
		/// Start callback, called for a member name or a container opening. It extends the three
		/// paths, detects row, detail and raw-capture starts, and flushes any pending value.
		/// </summary>
		public void Cq(string token)
		{
			bool flag = this.parseError != null;
			if (!flag)
			{
				try
				{
					string text = "";
					checked
					{
						// num is the current depth: one less than the tokenizer's b() count.
						int num = this.tokenizer.i().b() - 1;
						bool flag2 = this.IsInArray(num);
						if (flag2)
						{
							// num2 is the number the tokenizer holds one level up, and it is used
							// as the bracketed index. Example: concrete "/json/a" with num2 = 2
							// becomes "/json/a[2]", while generic and match become "/json/a[i]".
							int num2 = this.tokenizer.m().G(num - 1);
							bool flag3 = this.trackArrayIndexes;
							if (flag3)
							{
								bool flag4 = token.Equals("[");
								if (flag4)
								{
									// Each path extension saves the earlier lengths first.
									// PopPaths takes the last saved length of each path, so every
									// push here must be matched by exactly one pop in Cx.
									this.concretePathLengths.Add(this.concretePath.j());
									this.genericPathLengths.Add(this.genericPath.j());
									this.matchPathLengths.Add(this.matchPath.j());
									bool flag5 = this.IsInNestedArray(num);
									if (flag5)
									{
										this.concretePath.CB("/");
										this.genericPath.CB("/");
										this.matchPath.CB("/");
									}
									this.concretePath.CB("[").CB(num2).CB("]");
									this.genericPath.CB("[i]");
									this.matchPath.CB("[i]");
								}
								else
								{
									bool flag6 = this.IsInNestedArray(num);
									if (flag6)
									{
										this.concretePathLengths.Add(this.concretePath.j());
										this.concretePath.CB("/").CB("[").CB(num2).CB("]");
										this.genericPathLengths.Add(this.genericPath.j());
										this.genericPath.CB("/[i]");
										this.matchPathLengths.Add(this.matchPath.j());
										this.matchPath.CB("/[i]");
									}
									else
									{
										// For an entry in a plain array the lengths are saved only
										// when num2 > 0 and the concrete path is not the row path.
										// The first entry therefore adds no index, matching u's
										// removal of "[0]". Only the concrete path gains "[n]",
										// and not when it equals detailPath.
										bool flag7 = num2 > 0 && !this.concretePath.ToString().Equals(this.rowPath);
										if (flag7)
										{
											this.concretePathLengths.Add(this.concretePath.j());
											bool flag8 = !this.concretePath.ToString().Equals(this.detailPath);
											if (flag8)
											{
												this.concretePath.CB("[").CB(num2).CB("]");
											}
											this.genericPathLengths.Add(this.genericPath.j());
											this.matchPathLengths.Add(this.matchPath.j());
										}
									}
								}
							}
						}
						else
						{
							bool flag9 = !token.Equals("{") && !token.Equals("[");
							if (flag9)
							{
								text = this.concretePath + "/*";
								this.concretePathLengths.Add(this.concretePath.j());
								this.concretePath.CB("/").CB(token);
								this.genericPathLengths.Add(this.genericPath.j());
								this.genericPath.CB("/").CB(token);
								this.matchPathLengths.Add(this.matchPath.j());
								this.matchPath.CB("/").CB(token);
							}
						}
						bool flag10 = !this.insideRow;
						if (flag10)
						{
							bool flag11 = this.wildcardRowPaths.ContainsKey(text);
							if (flag11)
							{
								this.wildcardPath = text;
								this.matchPath.m(0);
								this.matchPathLengths.Clear();
								this.matchPathLengths.S(this.concretePathLengths);
								this.matchPathLengths.Add(this.concretePath.j());
								this.matchPath.CB(text);
								this.rowPath = this.genericPath.ToString();
								this.insideRow = true;
							}
							else
							{
								// An exact row path matches either the concrete form (with
								// indexes) or the generic form (with [i]).
								bool flag12 = this.rowPaths.ContainsKey(this.concretePath.ToString()) || this.rowPaths.ContainsKey(this.genericPath.ToString());
								if (flag12)
								{
									this.insideRow = true;
									this.rowPath = this.genericPath.ToString();
								}
							}
						}
						bool flag13 = this.genericPath.ToString().Equals(this.detailPath);
						if (flag13)
						{
							this.insideDetail = true;
						}
						// Raw capture starts only inside a row, when a raw column is keyed by the
						// generic or the match path. rawStartDepth marks where CaptureRawValue
						// begins building its relative path.
						bool flag14 = !this.capturingRaw && this.insideRow && this.rawColumns.c() > 0;
						if (flag14)
						{
							bool flag15 = this.rawColumns.ContainsKey(this.genericPath.ToString()) || this.rawColumns.ContainsKey(this.matchPath.ToString());
							if (flag15)
							{
								this.capturingRaw = true;
								this.rawStartDepth = num;
								bool flag16 = this.rawFormat.Equals(XYM.cfd);
								if (flag16)
								{
									this.rawXmlWriter = new XMp();
									this.rawXmlWriter.j(false);
									this.rawXmlWriter.H(true);
								}
								else
								{
									bool flag17 = this.rawFormat.Equals(XYM.cfe);
									if (flag17)
									{
										this.rawJsonWriter = new XYZ();
										this.rawJsonWriter.p(this.rawWriterOption);
									}
								}
							}
						}
						// A container opening while text is still pending writes that text to an
						// automatic column. When indexes are tracked and the path ends in ']', the
						// trailing "_n" is cut at the last '_'.
						bool flag18 = this.currentValue.j() > 0 && (token.Equals("{") || token.Equals("["));
						if (flag18)
						{
							string text3 = this.BuildColumnName();
							bool flag19 = this.trackArrayIndexes && this.concretePath.Q(this.concretePath.j() - 1) == ']';
							if (flag19)
							{
								text3 = XFY.E(text3, 0, text3.LastIndexOf('_'));
							}
							this.SetColumn(text3, this.currentValue.ToString());
						}
						this.valueIsNull = true;
					}
				}
				catch (Exception ex)
				{
					this.parseError = ex;
				}
			}
		}
		/// <summary>
		/// End callback. The tokens "]", "}" and "json" close containers; any other token closes a
		/// named value.
		/// </summary>
		public void Cx(string token)
		{
			bool flag = this.parseError != null;
			if (!flag)
			{
				checked
				{
					int num = this.tokenizer.i().b() - 1;
					bool flag2 = token.Equals("]") || token.Equals("}") || token.Equals("json");
					if (flag2)
					{
						bool flag3 = this.IsInArray(num);
						if (flag3)
						{
							// Inner arrays of nested arrays only undo the extra path segment
							// pushed for them in Cq.
							bool flag4 = this.trackArrayIndexes && this.IsInNestedArray(num);
							if (flag4)
							{
								this.PopPaths();
							}
							else
							{
								bool flag5 = !this.capturingRaw;
								if (flag5)
								{
									try
									{
										// While raw capture is active, row and detail closing is
										// skipped.
										bool flag6 = this.CloseElement(token);
										if (flag6)
										{
											this.valueIsNull = true;
										}
									}
									catch (Exception ex)
									{
										this.parseError = ex;
									}
								}
								bool flag7 = token.Equals("]");
								if (flag7)
								{
									// In delimited mode, closing an array flushes the joined
									// values when XUG.DB(previousToken) holds.
									bool flag8 = this.arrayMode == XYM.PushAsDelimitedMode && XUG.DB(this.previousToken);
									if (flag8)
									{
										try
										{
											this.SetColumn(this.BuildColumnName(), this.currentValue.ToString());
										}
										catch (Exception ex2)
										{
											this.parseError = ex2;
										}
									}
									bool flag9 = this.trackArrayIndexes;
									if (flag9)
									{
										this.PopPaths();
									}
								}
								else
								{
									// Mirrors the push condition in Cq: only entries with an index
									// of 1 or more outside the row path pushed lengths, so only
									// they are popped.
									bool flag10 = this.trackArrayIndexes && this.tokenizer.m().G(num - 1) >= 1 && !this.concretePath.ToString().Equals(this.rowPath);
									if (flag10)
									{
										this.PopPaths();
									}
								}
							}
						}
						// A delimited array closing right after an empty token adds currentValue
						// to the accumulator of the detail, the row or the shared scope, in that
						// order of precedence.
						bool flag11 = this.arrayMode == XYM.PushAsDelimitedMode && token.Equals("]") && this.previousToken.Length == 0 && this.delimitedColumns.ContainsKey(this.genericPath.ToString());
						if (flag11)
						{
							string text = (string)this.delimitedColumns.j(this.genericPath.ToString());
							bool flag12 = this.insideDetail;
							if (flag12)
							{
								bool flag13 = this.detailDelimitedValues.ContainsKey(text);
								if (flag13)
								{
									this.detailDelimitedValues.c(text).CB(this.delimiter).CB(this.currentValue.ToString());
								}
								else
								{
									this.detailDelimitedValues.c(text, new XOW(this.currentValue.ToString()));
								}
							}
							else
							{
								bool flag14 = this.insideRow;
								if (flag14)
								{
									bool flag15 = this.rowDelimitedValues.ContainsKey(text);
									if (flag15)
									{
										this.rowDelimitedValues.c(text).CB(this.delimiter).CB(this.currentValue.ToString());
									}
									else
									{
										this.rowDelimitedValues.c(text, new XOW(this.currentValue.ToString()));
									}
								}
								else
								{
									bool flag16 = this.sharedDelimitedValues.ContainsKey(text);
									if (flag16)
									{
										this.sharedDelimitedValues.c(text).CB(this.delimiter).CB(this.currentValue.ToString());
									}
									else
									{
										this.sharedDelimitedValues.c(text, new XOW(this.currentValue.ToString()));
									}
								}
							}
						}
						this.previousName = ((num > 0) ? this.tokenizer.i().G(num - 1) : "");
						this.previousToken = token;
					}
					else
					{
						// When the token passes XUG.DB, the name is taken from the tokenizer at
						// this depth. startsArray is true only when that name is "[".
						string tokenText = XUG.DB(token) ? this.tokenizer.i().G(num) : token;
						bool startsArray = XUG.DB(token) && tokenText.Equals("[");
						string concretePathText = this.concretePath.ToString();
						string genericPathText = this.genericPath.ToString();
						try
						{
							string columnName = null;
							// Lookup order: pathColumns by concrete path, then genericPathColumns,
							// then delimitedColumns by generic path, then pathColumns by generic
							// path inside a detail only, and finally an automatic name.
							bool flag18 = this.pathColumns.ContainsKey(concretePathText);
							if (flag18)
							{
								// A name equal to previousName is treated as a repeat and is not
								// assigned here.
								bool flag19 = !this.previousName.Equals(token);
								if (flag19)
								{
									columnName = (string)this.pathColumns.j(concretePathText);
									// Outside a row, a mapped value goes to sharedValues and
									// columnName is cleared, so it reaches rows only through
									// PushRows.
									bool flag20 = !this.insideRow;
									if (flag20)
									{
										bool flag21 = !this.sharedValues.ContainsKey(columnName);
										if (flag21)
										{
											this.sharedValues.c(columnName, new XFW<string>());
										}
										else
										{
											// When an array starts in delimited mode, an existing
											// shared list is cleared, so it holds only the values
											// from that array.
											bool flag22 = startsArray && this.arrayMode == XYM.PushAsDelimitedMode;
											if (flag22)
											{
												this.sharedValues.c(columnName).Clear();
											}
										}
										this.sharedValues.c(columnName).Add(this.currentValue.ToString());
										columnName = null;
									}
								}
							}
							else
							{
								bool flag23 = this.genericPathColumns.ContainsKey(genericPathText);
								if (flag23)
								{
									bool flag24 = !this.previousName.Equals(token);
									if (flag24)
									{
										columnName = (string)this.genericPathColumns.j(genericPathText);
										bool flag25 = !this.insideRow;
										if (flag25)
										{
											bool flag26 = !this.sharedValues.ContainsKey(columnName);
											if (flag26)
											{
												this.sharedValues.c(columnName, new XFW<string>());
											}
											else
											{
												bool flag27 = startsArray && this.arrayMode == XYM.PushAsDelimitedMode;
												if (flag27)
												{
													this.sharedValues.c(columnName).Clear();
												}
											}
											this.sharedValues.c(columnName).Add(this.currentValue.ToString());
											columnName = null;
										}
									}
								}
								else
								{
									bool flag28 = this.delimitedColumns.ContainsKey(genericPathText);
									if (flag28)
									{
										bool flag29 = !this.previousName.Equals(token);
										if (flag29)
										{
											columnName = (string)this.delimitedColumns.j(genericPathText);
											bool flag30 = this.insideDetail;
											if (flag30)
											{
												// Values of a delimited column are joined, except
												// for the array-opening token in delimited mode.
												bool flag31 = !startsArray || this.arrayMode != XYM.PushAsDelimitedMode;
												if (flag31)
												{
													bool flag32 = this.detailDelimitedValues.ContainsKey(columnName);
													if (flag32)
													{
														this.detailDelimitedValues.c(columnName).CB(this.delimiter).CB(this.currentValue.ToString());
													}
													else
													{
														this.detailDelimitedValues.c(columnName, new XOW(this.currentValue.ToString()));
													}
												}
											}
											else
											{
												bool flag33 = this.insideRow;
												if (flag33)
												{
													bool flag34 = !startsArray || this.arrayMode != XYM.PushAsDelimitedMode;
													if (flag34)
													{
														bool flag35 = this.rowDelimitedValues.ContainsKey(columnName);
														if (flag35)
														{
															this.rowDelimitedValues.c(columnName).CB(this.delimiter).CB(this.currentValue.ToString());
														}
														else
														{
															this.rowDelimitedValues.c(columnName, new XOW(this.currentValue.ToString()));
														}
													}
												}
												else
												{
													bool flag36 = !startsArray || this.arrayMode != XYM.PushAsDelimitedMode;
													if (flag36)
													{
														bool flag37 = this.sharedDelimitedValues.ContainsKey(columnName);
														if (flag37)
														{
															this.sharedDelimitedValues.c(columnName).CB(this.delimiter).CB(this.currentValue.ToString());
														}
														else
														{
															this.sharedDelimitedValues.c(columnName, new XOW(this.currentValue.ToString()));
														}
													}
												}
											}
											columnName = null;
										}
									}
									else
									{
										bool flag38 = this.insideDetail && this.pathColumns.ContainsKey(genericPathText);
										if (flag38)
										{
											columnName = (string)this.pathColumns.j(genericPathText);
										}
										else
										{
											// Automatic names apply only inside a row, with cft
											// set and no raw capture active.
											bool flag39 = this.cft && this.insideRow && !this.capturingRaw;
											if (flag39)
											{
												columnName = this.BuildColumnName();
												bool flag40 = !tokenText.Equals("[");
												if (flag40)
												{
													int num2 = this.tokenizer.m().G(num - 1);
													this.indexSuffix.m(0);
													// Example: auto name "tags_2" with index 2 gives the
													// suffix "_2", whose length is cut off to leave
													// "tags". Index 0 cuts nothing.
													this.indexSuffix.CB('_').CB(num2);
													bool flag41 = num2 > 0;
													if (flag41)
													{
														columnName = XFY.E(columnName, 0, columnName.Length - this.indexSuffix.j());
													}
												}
											}
										}
									}
								}
							}
							bool flag42 = this.capturingRaw;
							if (flag42)
							{
								// During raw capture the value goes to the raw writer, not to a
								// column.
								this.CaptureRawValue(token, startsArray);
							}
							else
							{
								bool flag43 = !XUG.DB(columnName);
								if (flag43)
								{
									bool flag44 = this.arrayMode == XYM.PushAsDelimitedMode;
									if (flag44)
									{
										bool flag45 = XUG.DB(token);
										if (!flag45)
										{
											// Delimited mode skips empty tokens and repeated names
											// whose value is null. Each column write also records
											// the column name under "json:repeatElementOrder".
											bool flag46 = this.previousName.Equals(token) && this.valueIsNull;
											if (!flag46)
											{
												this.SetColumn(columnName, this.valueIsNull ? null : this.currentValue.ToString());
												this.SetColumn("json:repeatElementOrder", columnName);
											}
										}
									}
									else
									{
										bool flag47 = this.arrayMode == XYM.PushEachEntryMode;
										if (flag47)
										{
											bool flag48 = this.previousName.Equals(token) && !tokenText.Equals(this.previousToken) && !startsArray;
											if (!flag48)
											{
												this.SetColumn(columnName, this.valueIsNull ? null : this.currentValue.ToString());
												this.SetColumn("json:repeatElementOrder", columnName);
											}
										}
									}
								}
							}
							// A plain closing token, where the name came from the token itself,
							// also gets the row and detail closing logic; its result is ignored.
							bool flag49 = tokenText.Equals(token);
							if (flag49)
							{
								this.CloseElement(token);
							}
						}
						catch (Exception ex3)
						{
							this.parseError = ex3;
						}
						// In delimited mode an empty token keeps currentValue, so entries of one
						// array go on joining; every other case resets it.
						bool flag50 = token.Equals("") && !this.capturingRaw && this.arrayMode != XYM.PushEachEntryMode;
						if (!flag50)
						{
							this.currentValue.m(0);
							this.valueIsNull = true;
						}
						// An array opening pushed nothing in Cq, so the pop is skipped for it.
						bool flag51 = !startsArray;
						if (flag51)
						{
							this.PopPaths();
							// After a "}" that closed a repeated name, previousName is cleared so
							// the next same-named value is not seen as a repeat.
							bool flag52 = this.previousName.Equals(token) && this.previousToken.Equals("}");
							if (flag52)
							{
								this.previousName = "";
							}
							else
							{
								this.previousName = tokenText;
							}
						}
						else
						{
							this.previousName = ((num > 0) ? this.tokenizer.i().G(num - 1) : "");
						}
						this.previousToken = token;
					}
				}
			}
		}
		/// <summary>
		/// True when the token one level up is "["; depth 0 is never inside an array.
		/// </summary>
		private bool IsInArray(int depth)
		{
			bool result;
			checked
			{
				bool flag = depth < 1;
				if (flag)
				{
					result = false;
				}
				else
				{
					bool flag2 = this.tokenizer.i().G(depth - 1).Equals("[");
					if (flag2)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Same test two levels up, so it needs a depth of at least 2.
		/// </summary>
		private bool IsInNestedArray(int depth)
		{
			bool result;
			checked
			{
				bool flag = depth < 2;
				if (flag)
				{
					result = false;
				}
				else
				{
					bool flag2 = this.tokenizer.i().G(depth - 2).Equals("[");
					if (flag2)
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes to detailRow while inside a detail, otherwise to currentRow. The name passes
		/// through XUG.Dx when r() does not hold.
		/// </summary>
		private void SetColumn(string name, string value)
		{
			XCW row = this.currentRow;
			bool flag = this.insideDetail;
			if (flag)
			{
				row = this.detailRow;
			}
			bool flag2 = !this.r();
			if (flag2)
			{
				name = XUG.Dx(name);
			}
			// The namespace prefix is added only to names without ':', so
			// "json:repeatElementOrder" is never prefixed.
			bool flag3 = !XUG.DB(this.namespacePrefix) && !name.Contains(":");
			if (flag3)
			{
				row.ee(this.namespacePrefix + ":" + name, value);
			}
			else
			{
				row.ee(name, value);
			}
			// Every write consumes the pending value: the text is reset and it is marked null
			// again.
			this.currentValue.m(0);
			this.valueIsNull = true;
		}
		/// <summary>
		/// Returns true only when the generic path is the row path or the detail path; any other
		/// path only returns false.
		/// </summary>
		private bool CloseElement(string token)
		{
			string text = this.genericPath.ToString();
			bool flag = text.Equals(this.rowPath);
			checked
			{
				bool result;
				if (flag)
				{
					bool flag2 = this.r();
					if (flag2)
					{
						this.rowDelimitedValues = XYY.D(this.rowDelimitedValues);
					}
					// Row-level delimited values become columns before the row is queued, and then
					// they are cleared.
					XFG keys = this.rowDelimitedValues.T();
					while (keys.Ld())
					{
						string text2 = (string)keys.LY();
						this.SetColumn(text2, this.rowDelimitedValues.c(text2).ToString());
					}
					this.rowDelimitedValues.Clear();
					// The row is left only when the concrete path ends with the closing token and
					// the token does not pass XUG.DB.
					bool flag3 = this.concretePath.ToString().EndsWith(token) && !XUG.DB(token);
					if (flag3)
					{
						this.insideRow = false;
					}
					bool flag4 = this.pendingDetailRows.X() > 0;
					if (flag4)
					{
						// When detail rows are waiting, each is combined with the current row
						// through XUG.VV and queued instead of the current row itself.
						XFN<XCW> enumerator = this.pendingDetailRows.D();
						try
						{
							while (enumerator.MoveNext())
							{
								XCW current = enumerator.Current;
								XUG.VV(this.currentRow, current, false);
								this.completedRows.Add(current);
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						this.pendingDetailRows = new XFU<XCW>();
					}
					else
					{
						// Otherwise the current row is queued when still inside the row or when G
						// accepts it. This does not happen when the path is the wildcard's own
						// parent container.
						bool flag5 = (this.insideRow || this.G(this.currentRow)) && (XUG.DB(this.wildcardPath) || !(this.rowPath + "/*").Equals(this.wildcardPath));
						if (flag5)
						{
							this.completedRows.Add(this.currentRow);
						}
					}
					// A new current row is obtained from f, passing the context and the old row.
					this.currentRow = this.f(this.context, this.currentRow);
					result = true;
				}
				else
				{
					bool flag6 = text.Equals(this.detailPath);
					if (flag6)
					{
						bool flag7 = this.r();
						if (flag7)
						{
							this.detailDelimitedValues = XYY.D(this.detailDelimitedValues);
						}
						XFG keys2 = this.detailDelimitedValues.T();
						while (keys2.Ld())
						{
							string text3 = (string)keys2.LY();
							this.SetColumn(text3, this.detailDelimitedValues.c(text3).ToString());
						}
						this.detailDelimitedValues.Clear();
						// The detail is left only when the generic path ends with the token. The
						// detail row waits in pendingDetailRows until its parent row closes.
						bool flag8 = text.EndsWith(token);
						if (flag8)
						{
							this.insideDetail = false;
						}
						bool flag9 = this.insideDetail || this.G(this.detailRow);
						if (flag9)
						{
							this.pendingDetailRows.Add(this.detailRow);
							this.detailRow = this.f(this.context, this.detailRow);
						}
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Writes the current value into the raw writer under a path relative to rawStartDepth, and
		/// ends the capture at the raw column's own path.
		/// </summary>
		private void CaptureRawValue(string token, bool startsArray)
		{
			checked
			{
				int num = this.tokenizer.i().b() - 1;
				// Path writing is skipped for a repeated name whose counter at this depth is above
				// 0.
				bool flag = this.previousName.Equals(token) && this.tokenizer.m().G(num) > 0;
				if (!flag)
				{
					this.rawPath.m(0);
					int num2 = this.rawStartDepth;
					while (num2 <= num)
					{
						// "{" levels add nothing. A "[" level adds "/Row" only at the current
						// depth when its parent is not "[". Names add "/name", or "/~empty~" when
						// the name passes XUG.DB. Example: levels "order", "{", "id" with zero
						// counters give "/order/id".
						bool flag2 = this.tokenizer.i().G(num2).Equals("{");
						if (!flag2)
						{
							bool flag3 = this.tokenizer.i().G(num2).Equals("[");
							if (flag3)
							{
								bool flag4 = num2 == num && !this.tokenizer.i().G(num2 - 1).Equals("[");
								if (flag4)
								{
									this.rawPath.CB("/Row");
								}
							}
							else
							{
								this.rawPath.CB("/");
								bool flag5 = XUG.DB(this.tokenizer.i().G(num2));
								if (flag5)
								{
									this.rawPath.CB("~empty~");
								}
								else
								{
									this.rawPath.CB(this.tokenizer.i().G(num2));
								}
							}
							bool flag6 = this.tokenizer.m().G(num2) > 0;
							if (flag6)
							{
								// Counters above 0 are added as "[n]" after the level's segment.
								this.rawPath.CB("[").CB(this.tokenizer.m().G(num2)).CB("]");
							}
						}
						num2++;
					}
					bool flag7 = this.rawFormat.Equals(XYM.cfd);
					if (flag7)
					{
						this.rawXmlWriter.v(this.rawPath.ToString(), this.currentValue.ToString());
					}
					else
					{
						bool flag8 = this.rawFormat.Equals(XYM.cfe);
						if (flag8)
						{
							bool flag9 = startsArray;
							if (flag9)
							{
								this.rawJsonWriter.aO(this.rawPath.ToString(), this.currentValue.ToString(), XYS.t);
							}
							else
							{
								// In JSON format, array openings and values that close a repeated
								// array or object use aO with an XYS mode; all other values use c.
								bool flag10 = this.previousToken.Equals("]") && this.previousName.Equals(token);
								if (flag10)
								{
									this.rawJsonWriter.aO(this.rawPath.ToString(), this.valueIsNull ? null : this.currentValue.ToString(), XYS.t);
								}
								else
								{
									bool flag11 = this.previousToken.Equals("}") && this.previousName.Equals(token);
									if (flag11)
									{
										this.rawJsonWriter.aO(this.rawPath.ToString(), this.valueIsNull ? null : this.currentValue.ToString(), XYS.I);
									}
									else
									{
										this.rawJsonWriter.c(this.rawPath.ToString(), this.currentValue.ToString());
									}
								}
							}
						}
					}
				}
				string text = this.genericPath.ToString();
				string text2 = this.matchPath.ToString();
				// Capture ends when the current generic or match path is a raw column and the
				// token is not an array opening. The generic key is checked before the match key,
				// and the writer's text becomes that column's value.
				bool flag12 = this.insideRow && !startsArray && (this.rawColumns.ContainsKey(text) || this.rawColumns.ContainsKey(text2));
				if (flag12)
				{
					bool flag13 = this.rawFormat.Equals(XYM.cfd);
					if (flag13)
					{
						bool flag14 = this.rawColumns.ContainsKey(text);
						if (flag14)
						{
							this.SetColumn((string)this.rawColumns.j(text), this.rawXmlWriter.ToString());
						}
						else
						{
							this.SetColumn((string)this.rawColumns.j(text2), this.rawXmlWriter.ToString());
						}
					}
					else
					{
						bool flag15 = this.rawFormat.Equals(XYM.cfe);
						if (flag15)
						{
							bool flag16 = this.rawColumns.ContainsKey(text);
							if (flag16)
							{
								this.SetColumn((string)this.rawColumns.j(text), this.rawJsonWriter.ToString());
							}
							else
							{
								this.SetColumn((string)this.rawColumns.j(text2), this.rawJsonWriter.ToString());
							}
						}
					}
					this.capturingRaw = false;
				}
			}
		}
		/// <summary>
		/// Undoes one push on all three paths together. It relies on every path extension in Cq
		/// having saved a length on all three lists.
		/// </summary>
		private void PopPaths()
		{
			checked
			{
				int i = this.concretePathLengths.b() - 1;
				this.concretePath.m(this.concretePathLengths.G(i));
				this.concretePathLengths.D(i);
				i = this.genericPathLengths.b() - 1;
				this.genericPath.m(this.genericPathLengths.G(i));
				this.genericPathLengths.D(i);
				i = this.matchPathLengths.b() - 1;
				this.matchPath.m(this.matchPathLengths.G(i));
				this.matchPathLengths.D(i);
			}
		}
		public void eV(int position, string text)
		{
		}
		public void CW(string text)
		{
		}
		/// <summary>
		/// Accepted raw capture formats; S compares against them in lowercase.
		/// </summary>
		public static string cfd = "xml";
		public static string cfe = "json";
		public static string s = "pusheachentry";
		public static string cff = "pushasdelimited";
		/// <summary>
		/// Array handling modes; arrayMode starts as push-each-entry.
		/// </summary>
		private static int PushEachEntryMode = 0;
		private static int PushAsDelimitedMode = 1;
		/// <summary>
		/// Holds the first exception from any callback. Later callbacks then do nothing, and T or c
		/// raise it.
		/// </summary>
		protected internal System.Exception parseError;
		protected internal XFA pathColumns;
		protected internal XFA genericPathColumns = new XFA();
		/// <summary>
		/// Values mapped while outside any row, keyed by column. PushRows copies them into every
		/// emitted row.
		/// </summary>
		protected internal XFF<string, XFW<string>> sharedValues = new XFF<string, XFW<string>>();
		protected internal XFF<string, string> rowPaths = new XFF<string, string>();
		protected internal XFF<string, string> wildcardRowPaths = new XFF<string, string>();
		protected internal XCW currentRow;
		protected internal XCW detailRow;
		/// <summary>
		/// Rows ready for PushRows, which c clears after each flush.
		/// </summary>
		protected internal XFU<XCW> completedRows = new XFU<XCW>();
		/// <summary>
		/// Detail rows waiting for their parent row to close.
		/// </summary>
		protected internal XFU<XCW> pendingDetailRows = new XFU<XCW>();
		protected internal string rowPath;
		protected internal string encoding = "utf-8";
		protected internal XOW currentValue = new XOW();
		protected internal bool valueIsNull = true;
		protected internal string detailPath;
		/// <summary>
		/// Path with real indexes such as "[2]". genericPath uses "[i]", and matchPath follows
		/// genericPath except inside wildcard rows.
		/// </summary>
		protected internal XOW concretePath = new XOW(1024);
		protected internal XOW genericPath = new XOW(1024);
		protected internal XOW matchPath = new XOW(1024);
		/// <summary>
		/// Saved lengths, one per push, read and removed by PopPaths.
		/// </summary>
		protected internal XFW<int> concretePathLengths = new XFW<int>();
		protected internal XFW<int> genericPathLengths = new XFW<int>();
		protected internal XFW<int> matchPathLengths = new XFW<int>();
		protected internal bool insideRow = false;
		protected internal bool insideDetail = false;
		protected internal string wildcardPath;
		public bool cft = true;
		protected internal int level = 0;
		protected internal bool trackArrayIndexes = true;
		protected internal string namespacePrefix = null;
		protected internal XqY context;
		internal XFA delimitedColumns = new XFA();
		internal XFF<string, XOW> sharedDelimitedValues = new XFF<string, XOW>();
		internal XFF<string, XOW> rowDelimitedValues = new XFF<string, XOW>();
		internal XFF<string, XOW> detailDelimitedValues = new XFF<string, XOW>();
		internal XTF tokenizer;
		/// <summary>
		/// Joins repeated values in currentValue and in the delimited accumulators.
		/// </summary>
		private string delimiter = ",";
		private string rawFormat = XYM.cfe;
		private XFA rawColumns = new XFA();
		private bool capturingRaw = false;
		private int rawStartDepth = 0;
		private bool rawWriterOption = true;
		/// <summary>
		/// Name and token from the previous end callback, used to spot repeated entries.
		/// </summary>
		private string previousName = "";
		private string previousToken = "";
		private char separatorChar = '_';
		internal XOW indexSuffix = new XOW();
		internal XOW rawPath = new XOW();
		protected internal YU rowHandler;
		private XMp rawXmlWriter;
		private XYZ rawJsonWriter;
		private int arrayMode = XYM.PushEachEntryMode;
	}
}
