/*
 * Turns a statement's conditions into name and value criteria for columns found in two
 * lowercase-keyed maps, request-reference columns and prompt columns, and renders those criteria
 * as request XML. t walks the condition tree through k, filling one list that is cleared and
 * reused on each call. V and R test items for their A flag, H builds a Request_References block
 * from requestColumns, and the three-argument t writes values to prompt XPaths.
 */
using System;
using System.Xml.Xsl;
using evdefen.util;
namespace jwo230I
{
	class Dlj
	{
		KI context;
		fgH<string, Ezf> requestColumns;
		fgH<string, Ezf> promptColumns;
		/// <summary>
		/// Shared buffer: t hands out this same instance, so a list returned earlier changes when t
		/// runs again.
		/// </summary>
		Egx<Dlx> criteria;
		public Dlj(KI contextValue, fgH<string, Ezf> requestColumnMap, fgH<string, Ezf> promptColumnMap)
		{
			context = contextValue;
			requestColumns = requestColumnMap;
			promptColumns = promptColumnMap;
			criteria = new Egx<Dlx>();
		}
		public Egx<Dlx> t(ENI statement)
		{
			Egx<Dlx> result;
			// With no request or prompt columns nothing can match, so the result is null rather
			// than an empty list.
			if (requestColumns.b() == 0 && promptColumns.b() == 0)
			{
				result = null;
			}
			else
			{
				criteria.Clear();
				k(statement.cw());
				result = criteria;
			}
			return result;
		}
		bool k(ERU expression)
		{
			bool result;
			if (expression is EcI)
			{
				EcI logical = (EcI)expression;
				// An OR anywhere clears every criterion gathered so far and reports false.
				// Criteria from conditions visited later, such as the right side of an enclosing
				// AND, are still added.
				if (logical.U() == EUY.Or)
				{
					criteria.Clear();
					result = false;
					return result;
				}
				bool left = k(logical.e());
				bool right = k(logical.S());
				result = left && right;
				return result;
			}
			else
			{
				if (expression is Ecf)
				{
					Ecf comparison = (Ecf)expression;
					EcU column;
					ERU operand;
					if (comparison.V() is EcU)
					{
						column = (EcU)comparison.V();
						operand = comparison.H();
					}
					else
					{
						if (!(comparison.H() is EcU))
						{
							result = false;
							return result;
						}
						column = (EcU)comparison.H();
						operand = comparison.V();
					}
					// Because the name is lowercased, map keys must be lowercase for a column to
					// be found. For example, Name = 'a' matches the key "name".
					string columnName = column.X().ToLower();
					bool isRequest = requestColumns.ContainsKey(columnName);
					bool isPrompt = promptColumns.ContainsKey(columnName);
					Eow op = comparison.J();
					// Operators other than =, == and IN throw for prompt columns. For any other
					// column they only keep it from becoming a criterion.
					if (op != Eow.Symbol_Equal && op != Eow.Symbol_EqualEqual && op != Eow.In)
					{
						if (isPrompt)
						{
							string text = "Prompt [{0}] does not support the {1} operator.";
							string[] args = new string[2];
							args[0] = column.X();
							args[1] = Ecf.b(op);
							throw DND.H(text, args);
						}
						result = false;
						return result;
					}
					else
					{
						if (!isPrompt && !isRequest)
						{
							result = false;
							return result;
						}
						// The list form needs the column on the H side and an Eco on the V side.
						// Each ENM item adds one criterion, so status IN ('a','b') yields two
						// entries for "status". A prompt must be multivalue to accept a list, and
						// a non-literal item returns false after the earlier items were already
						// added.
						if (comparison.H() is EcU && comparison.V() is Eco)
						{
							Eco list = (Eco)operand;
							if (comparison.J() != Eow.In)
							{
								result = false;
								return result;
							}
							if (isPrompt)
							{
								Ezf prompt = promptColumns.t(columnName);
								bool isMultiValue = Hw.Hs(prompt.Lr("other:ismultivalue"), false);
								if (!isMultiValue)
								{
									string text = "Prompt [{0}] does not support the {1} operator.";
									string[] args = new string[2];
									args[0] = column.X();
									args[1] = Ecf.b(op);
									throw DND.H(text, args);
								}
							}
							ERU[] items = list.f();
							for (int i = 0; i < items.Length; i++)
							{
								ERU item = items[i];
								if (!(item is ENM))
								{
									result = false;
									return result;
								}
								string value = item.sm().H(null);
								criteria.Add(new Dlx(isRequest, columnName, value));
							}
							return true;
						}
						if (!(operand is ENM))
						{
							result = false;
							return result;
						}
						ENM literal = (ENM)operand;
						// Here op can still be IN with a single literal, which throws for prompts
						// and is passed over for other columns.
						if (op != Eow.Symbol_Equal && op != Eow.Symbol_EqualEqual)
						{
							if (isPrompt)
							{
								string text = "Prompt [{0}] does not support the {1} operator.";
								string[] args = new string[2];
								args[0] = column.X();
								args[1] = Ecf.b(op);
								throw DND.H(text, args);
							}
							result = false;
							return result;
						}
						else
						{
							string name = column.X().ToLower();
							string value = literal.sm().H(null);
							criteria.Add(new Dlx(isRequest, name, value));
						}
					}
				}
				else
				{
					result = false;
					return result;
				}
			}
			result = true;
			return result;
		}
		/// <summary>
		/// V and R look for an item whose A flag is set or clear, respectively. Both return false
		/// for null or empty input.
		/// </summary>
		public bool V(Egx<Dlx> items)
		{
			bool result;
			if (items == null)
			{
				result = false;
			}
			else
			{
				Dfl<Dlx> enumerator = items.I();
				try
				{
					while (enumerator.MoveNext())
					{
						if (enumerator.Current.A)
						{
							result = true;
							return result;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				result = false;
			}
			return result;
		}
		public bool R(Egx<Dlx> items)
		{
			bool result;
			if (items == null)
			{
				result = false;
			}
			else
			{
				Dfl<Dlx> enumerator = items.I();
				try
				{
					while (enumerator.MoveNext())
					{
						if (!enumerator.Current.A)
						{
							result = true;
							return result;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
				result = false;
			}
			return result;
		}
		public string H(fIq table, fgH<string, DMI> requestTypes, DfS<DMD> types, Egx<Dlx> items)
		{
			string result;
			if (!V(items))
			{
				result = null;
			}
			else
			{
				string text = table.Lr("other:requesttype");
				if (text == null)
				{
					result = null;
				}
				else
				{
					DDv builder = new DDv();
					DMI request = requestTypes.t(text);
					// found turns true once Request_References has any child, even if no item
					// matches it, so the wrapper can come back with nothing inside.
					bool found = false;
					if (request.N is DME)
					{
						foreach (DMI element in ((DME)request.N).D)
						{
							if (element.d.Equals("Request_References") && element.N is DME)
							{
								builder.Kh("    <bsvc:Request_References>\r\n");
								DME references = (DME)element.N;
								foreach (DMI reference in references.D)
								{
									found = true;
									using (Dfl<Dlx> enumerator = items.I())
									{
										while (enumerator.MoveNext())
										{
											Dlx item = enumerator.Current;
											if (!item.A)
											{
												continue;
											}
											Ezf column = requestColumns.t(item.V);
											string referenceName = column.Lr("other:requestref");
											if (!reference.d.Equals(referenceName))
											{
												continue;
											}
											string attributeValue = column.Lr("other:enumattrvalue");
											builder.Kh("").Kh(referenceName).Kh(">\r\n");
											builder.Kh("").Kh(attributeValue).Kh("\">").Kh(item.B).Kh("");
											builder.Kh("").Kh(referenceName).Kh(">\r\n");
										}
									}
								}
								builder.Kh("    </bsvc:Request_References>\r\n");
								break;
							}
						}
					}
					if (found)
					{
						result = builder.ToString();
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}
		public string t(Egx<Dlx> items, string dateSetting, bool dateFlag)
		{
			vK writer = new vK();
			writer.O(false);
			fgH<string, int> counters = new fgH<string, int>();
			using (Dfl<Dlx> enumerator = items.I())
			{
				while (enumerator.MoveNext())
				{
					Dlx current = enumerator.Current;
					if (current.A)
					{
						// Repeated items for one column get rising indexes. The first replaces [x]
						// with [0] and the second with [1].
						int index = 0;
						if (counters.ContainsKey(current.V))
						{
							index = counters.t(current.V);
						}
						counters.xK(current.V, index + 1);
						Ezf column = promptColumns.t(current.V);
						string path = column.Lr("other:xpath");
						string typeName = null;
						// Any text after @ in the xpath is cut off the path and later passed to
						// writer.y under path@bsvc:type.
						int at = path.IndexOf('@');
						if (at != -1)
						{
							typeName = DDE.vj(path, at + 1);
							path = DDE.M(path, 0, at);
						}
						path = path.Replace("[x]", "[" + index + "]");
						int dataType = column.y();
						string value = current.B;
						// Types 6, 5 and 17 go through ww.V with dateSetting and dateFlag and then
						// @is, using "yyyy-MM-dd" for type 5 and an empty argument otherwise. Type
						// 3 becomes the literal true or false, and all other types pass through as
						// given.
						if (dataType == 6)
						{
							value = ww.V(value, dateSetting, dateFlag).@is("");
						}
						else
						{
							if (dataType == 5)
							{
								value = ww.V(value, dateSetting, dateFlag).@is("yyyy-MM-dd");
							}
							else
							{
								if (dataType == 17)
								{
									value = ww.V(value, dateSetting, dateFlag).@is("");
								}
								else
								{
									if (dataType == 3)
									{
										value = (Hw.Hs(value, false) ? "true" : "false");
									}
								}
							}
						}
						writer.y(path, value);
						if (typeName != null)
						{
							writer.y(path + "@bsvc:type", typeName);
						}
					}
				}
			}
			return writer.ToString();
		}
	}
}
