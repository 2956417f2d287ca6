/*
 * Evaluates a small subset of XPath against a node handler whose current position is shared by
 * every call. ParseRelative splits an expression into dGZ steps, each with a name r, an attribute
 * flag M and bracket texts K. Locate walks those steps, resolving constrained steps through
 * FindMatchingIndex, and passes the final path to handler.t. The three public methods build on
 * this to read a value, test existence, or list matching paths. Constraints are tested by
 * MatchesConstraints and ValuesEqual, which can call p again for child paths. Because of that,
 * most methods hand a saved path back to handler.t after moving.
 */
using System;
using MelmeTro;

namespace dwo200f {
	/// <summary>
	/// XPath工具类
	/// </summary>
	internal sealed class dGv {

		/// <summary>
		/// 取选定结点的XPath的值。若结点不存在或选定结点不是元素结点，则返回null。
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="xpath">XPath表达式</param>
		/// <returns>取选定结点的XPath的值。若结点不存在或选定结点不是元素结点，则返回null。</returns>
		public static string p(dyN handler, string xpath) {
			// A null handler throws even when xpath would have been rejected on the next line.
			if (handler == null) throw new RSBException("XPathHelper", "XPath handler must be set");
			if (Hv.xz(xpath)) return null;

			// Parse returns null only for the same Hv.xz case already handled above. A non-null
			// empty list is left for Locate, which returns false for it.
			qoN<dGZ> parts = Parse(xpath);
			if (parts == null) return null;

			// When Locate returns true, it has already passed the found path to handler.t, so the
			// reads below use that position.
			if (!Locate(handler, parts)) return null;

			// AppendPart never lets a step follow an attribute step, so an attribute step can only
			// be this last one.
			dGZ last = parts.v(parts.b() - 1);
			// For an attribute step, Locate stopped at the owning element, and r is the attribute
			// name given to handler.Fd.
			if (last.M == 1) {
				// 如果是属性结点，则返回对应的属性值。
				return handler.Fd(last.r);
			}

			return handler.t();
		}

		/// <summary>
		/// 判断选定结点是否存在
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="xpath">XPath表达式</param>
		/// <returns>如果选定结点存在，则返回true; 否则返回false。</returns>
		public static bool O(dyN handler, string xpath) {
			if (handler == null) throw new RSBException("XPathHelper", "XPath handler must be set");
			if (Hv.xz(xpath)) return false;
			// Locate also returns false when Parse yields null. On success the handler is left at
			// the found path, and this method does not restore the earlier position.
			return Locate(handler, Parse(xpath));
		}

		/// <summary>
		/// 查询XPath表达式指定的结点，并返回结点XPath集合。
		/// 如果没有结点满足查询条件，则返回一个长度为0的List。
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="xpath">XPath表达式</param>
		/// <param name="selectAll">是否查询所有满足条件的结点</param>
		/// <returns>查询XPath表达式指定的结点，并返回结点XPath集合。
		/// 如果没有结点满足查询条件，则返回一个长度为0的List。</returns>
		public static qoN<string> p(dyN handler, string xpath, bool selectAll) {
			if (handler == null) throw new RSBException("XPathHelper", "XPath handler must be set");
			qoN<string> result = new qoN<string>();

			if (Hv.xz(xpath)) {
				return result;
			}

			string path = xpath;
			if (path.Length > 1 && path.EndsWith("/*")) {
				path = path.Substring(0, path.Length - 1);
			}

			// The bare root gives the single path "/[1]/" without consulting the handler.
			if ("/".Equals(path)) {
				result.Add("/[1]/");
				return result;
			}

			// currentPath is the starting position, and the finally block hands it back to
			// handler.t whatever happens.
			string currentPath = Hv.om(handler.C(), "/");
			bool absolute = path.StartsWith("/");

			qoN<dGZ> currentParts = null;
			qoN<dGZ> targetParts = null;
			// A relative path under a non-root position is resolved onto the current steps.
			// ParseRelative appends into the list it receives. With selectAll the steps are copied
			// first, so currentParts stays unchanged for the prefix comparison further down.
			if (!absolute && !currentPath.Equals("/")) {
				currentParts = Parse(currentPath);
				if (selectAll) {
					targetParts = new qoN<dGZ>();
					foreach (dGZ part in currentParts) {
						targetParts.Add(part);
					}

					targetParts = ParseRelative(path, targetParts);
				} else {
					targetParts = ParseRelative(path, currentParts);
				}
			} else {
				// A relative path at the root is treated as absolute. It is seeded with an
				// empty-named root step, and AppendPart refuses ".." when only that step remains.
				if (!absolute) {
					absolute = true;
					targetParts = new qoN<dGZ>();
					dGZ root = new dGZ();
					root.r = "";
					targetParts.Add(root);
				}

				targetParts = ParseRelative(path, targetParts);
			}

			if (targetParts == null || targetParts.b() <= 0) {
				return result;
			}

			try {
				if (selectAll) {
					// 若要查询XML所有结点，则需要生成多条XPath表达式。
					int index = 0;
					string basePath = currentPath;

					// Absolute scanning starts at "/[1]/". Step 0 is the empty root step and step
					// 1 must be either a bare "[1]" or match the root element. For example,
					// "/root/item" parses to "", "root", "item", so "root" is checked here and
					// scanning continues from "item" at index 2.
					if (absolute) {
						handler.t(basePath = "/[1]/");
						dGZ part = targetParts.m(1);
						if (!((part.M == 0 && "[1]".Equals(part.r) && (part.K == null || part.K.b() <= 0)) || MatchesNode(handler, basePath, part))) {
							//若不是"/[1]/"则表明指定的路径不对。
							return result;
						}
						index = 2;
					} else {
						// This counts the leading steps shared with the current position, using
						// dGZ.Equals. At least the root step and one element must be shared,
						// otherwise nothing is returned.
						while (index < currentParts.b() && index < targetParts.b() && currentParts.m(index).Equals(targetParts.m(index))) {
							index++;
						}

						if (index < 2) {
							return result;
						}

						// 计算和当前路径相同的部分，之后只需要扫描下一层节点即可，避免重复扫描。
						if (index < currentParts.b()) {
							joj builder = new joj();
							for (int i = 0; i < index; i++) {
								builder.wd(currentParts.m(i).r).wd("/");
							}
							handler.t(basePath = builder.O());
						} else{
							if (!basePath.EndsWith("/")) {
								basePath = basePath + "/";
							}
						}
					}

					// A request ending in "/" gets an extra step with a null name. MatchesNode
					// accepts any element for such a step, so "a/" selects every child of each
					// match of a.
					if (path.EndsWith("/")) {
						dGZ empty = new dGZ();
						empty.r = null;
						targetParts.Add(empty);
					}

					qoN<string> previous = new qoN<string>();
					result.Add(basePath);
					// The search is breadth first. Each round replaces result with the children of
					// the previous round's paths that match the current step, and it ends early as
					// soon as a round finds nothing.
					for (; index < targetParts.b() && result.b() > 0; index++) {
						previous.Clear();
						previous = result;
						result = new qoN<string>();
						dGZ part = targetParts.m(index);
						// A step counts as indexed when it has no constraints and its name ends in
						// a bracket whose content Hv.bF accepts. Indexed steps are probed directly
						// instead of scanning siblings.
						bool indexed = (part.M == 0 && part.r != null && (part.K == null || part.K.b() <= 0) && 
							(part.r.Contains("[") && part.r.EndsWith("]")) && Hv.bF(qyo.b(part.r, part.r.IndexOf('[') + 1, part.r.Length - 1)));
						for (int i = 0; i < previous.b(); i++) {
							string parent = previous.m(i);
							handler.t(parent);
							if (indexed) {
								// 如果是指定具体下标，类似a[1]/
								if (handler.P(part.r)) {
									result.Add(parent + part.r + "/");
								}
							} else {
								// 如果不是下标格式，则逐个扫描同名结点
								int position = 1;
								xpath = "[1]";
								while (handler.P(xpath)) {
									handler.t(xpath);
									basePath = parent + xpath + "/";
									if (MatchesNode(handler, basePath, part)) {
										result.Add(basePath);
									}
									handler.t("..");
									xpath = "[" + (++position) + "]";
								}
							}
						}
					}
					previous.Clear();
					// The loop only stops short of the last step when a round came up empty. In
					// that case the result returned is empty.
					if (index < targetParts.b()) {
						result.Clear();
					}
				} else {
					// Without selectAll, only the first match is located. Its path is then given
					// the same trailing-slash form as the request.
					if (Locate(handler, targetParts)) {
						string found = handler.C();
						char last = path[path.Length - 1];
						char foundLast = found[found.Length - 1];
						// If the request ends in "/" and the found path does not, a slash is
						// appended. If the found path ends in "/" and the request does not, the
						// slash is removed.
						if (last != foundLast) {
							if (foundLast == '/') {
								// 删除最后的斜杠/
								found = qyo.b(found, 0, found.Length - 1);
							} else if (last == '/') {
								// 添加斜杠
								found = found + '/';
							}
						}
						// A request ending in "]" already names one node, so the found path is
						// returned alone.
						if (path.EndsWith("]")) {
							result.Add(found);
						} else {
							// Otherwise sibling indices are enumerated. Without a trailing slash,
							// "[1]" is added unconditionally and probing starts at 2. For example,
							// with found "x/b" and [2] accepted but [3] rejected, the result is
							// "x/b[1]", "x/b[2]".
							int position = 1;
							if (last != '/') {
								result.Add(found + "[1]");
								position = 2;
							}

							while(true) {
								string candidate = found + "[" + (position++) + "]";
								if (handler.P(candidate)) {
									result.Add(candidate);
								} else {
									break;
								}
							}
						}
					}
				}
			} finally {
				// The starting position is handed back to handler.t even when scanning throws.
				handler.t(currentPath);
			}
			return result;
		}

		/// <summary>
		/// 检查XPath路径对应的节点是否存在
		/// </summary>
		/// <param name="handler">节点操作接口，封装具体读节点操作</param>
		/// <param name="parts">值路径</param>
		/// <returns>路径对应的节点是否存在</returns>
		private static bool Locate(dyN handler, qoN<dGZ> parts) {
			if (handler == null) throw new RSBException("XPathHelper", "XPath handler must be set");
			// A null or empty step list never matches, and the handler is not moved in that case.
			if (parts == null || parts.b() == 0) {
				return false;
			}

			joj path = new joj();

			for (int i = 0; i < parts.b(); i++) {
			 	dGZ part = parts.v(i);

				// An attribute step is only allowed last, and it counts as present whenever its
				// element is found. The attribute itself is not checked here.
				if (part.M == 1) {
					if (i != parts.b() - 1) {
						throw new RSBException("XPathHelper", "@Attribute should at end of xpath");
					}

					//如果是属性结点，则将其所在元素结点存在，即视为该属性结点存在。
					break;
				}

				string step = part.r;

				// A constrained step is replaced by the "[n]" index returned for the path built so
				// far. If no sibling qualifies, the lookup stops with false.
				if (part.K != null && part.K.b() > 0) {
					// 如果有属性约束，则找到满足条件的元素结点,找不到则返回false
					step = FindMatchingIndex(handler, path.O(), part);
					if (Hv.xz(step)) return false;
				}

				path.wd(step).wd("/");
			}

			// Only the fully built path is checked by handler.P. Unconstrained intermediate steps
			// are not probed one by one, and the handler moves only on success.
			if (!handler.P(path.O())) return false;

			handler.t(path.O());
			return true;
		}

		/// <summary>
		/// 从指定路径同名结点中，查找第一个满足属性条件约束的结点，同时返回对应的下标
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="path">XPath绝对路径</param>
		/// <param name="part">带属性约束的元素结点</param>
		/// <returns>从指定路径同名结点中，查找第一个满足属性条件约束的结点，
		/// 同时返回对应的下标，若找不到则返回null。默认下标从1开始，
		/// 返回下标如"[1]、[2]"</returns>
		private static string FindMatchingIndex(dyN handler, string path, dGZ part) {
			if (handler == null) throw new RSBException("XPathHelper", "XPath handler must be set");
			// Constraints apply only to element steps. Attribute steps and a null step throw here.
			if (part == null || part.M != 0) throw new RSBException("XPathHelper", "Node must be element type");

			//如果没有设置属性，则返回当前结点的xpath
			if (part.K == null || part.K.b() <= 0) {
				return part.r;
			}

			// The name-qualified path is probed once as a quick rejection before scanning
			// positions.
			if (!handler.P(path + part.r)) {
				return null;
			}

			try {
				//如果有属性约束，则找到满足所有属性约束的结点
				for (int index = 1; ;index++) {
					string step = "[" + index + "]";
					string candidate = path + step;
					if (handler.P(candidate)) {
						handler.t(candidate);
						if (part.r.Equals(handler.V()) && MatchesConstraints(handler, candidate, part.K)) {
							return step;
						}
					} else {
						break;
					}
				}
			} finally {
				handler.t(path);
			}
			return null;
		}

		/// <summary>
		/// 查看指定路径下的结点是否满足属性条件。
		/// 路径的格式是如"a"， "a[last() = 1]"， "a[last() > 1]/b[last() > 1][c ! = '']"
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="path">XPath绝对路径</param>
		/// <param name="part">XPath路径节点</param>
		/// <returns>表示是否满足条件</returns>
		private static bool MatchesNode(dyN handler, string path, dGZ part) {
			// The null-named step that ParseRelative adds for a trailing slash matches any
			// element.
			if (part.M == 0 && part.r == null) {
				return true;
			}

			// The element name is compared with handler.V. Constraints are only evaluated after
			// the name matches.
			if (part.M == 0 && part.r.Equals(handler.V())) {
				// 如果当前不处理属性结点，则根据属性表达式，计算最后的元素结点的字符串值。
				if (part.K == null || part.K.b() <= 0) {
					return true;
				}

				return MatchesConstraints(handler, path, part.K);
			}

			// Attribute steps cannot be enumerated, so they throw instead of silently returning
			// false.
			if (part.M == 1) {
				throw new RSBException("XPathHelper", "@Attribute doesn't support for SelectNodes.");
			}

			return false;
		}


		#region XElement
		/// <summary>
		/// 检查该XPath表达式的属性是否都符合表达式约束
		/// </summary>
		/// <param name="handler">元素处理器</param>
		/// <param name="path">XPath绝对路径</param>
		/// <param name="constraints">属性约束列表，如["a = '1'","b = 'b'"]</param>
		/// <returns>该XPath表达式的属性是否都符合表达式约束</returns>
		private static bool MatchesConstraints(dyN handler, string path, qoN<string> constraints) {
			// i is declared outside the loop so that, after a break, it shows whether every
			// constraint was passed.
			int i = 0;
			for (; i < constraints.b(); i++) {
				string[] pair = SplitPair(constraints.v(i));
				string left = pair[0];
				string right = pair[1];

				// A constraint whose two sides are the same text is satisfied without reading the
				// document.
				if (left.Equals(right)) {
					continue;
				}

				// ValuesEqual can move the handler through recursive p calls, so each later
				// constraint starts again from path.
				if (i > 0) {
					// 将XElement恢复为初始位置，因为判断过else之后，结点可能已经发生了变化。
					handler.t(path);
				}

				// The first failing constraint stops the scan, which leaves i below the count.
				if (!ValuesEqual(handler, path, left, right)) {
					break;
				}
			}
			
			// 将XElement恢复为初始位置
			handler.t(path);

			// An empty constraint list passes. The handler is back at path whether or not the
			// check succeeded.
			return i >= constraints.b();	// 如果查询到了结果序列末尾，则返回true
		}

		/// <summary>
		/// 返回值对，若是{a,null}，则相当于有a属性
		/// </summary>
		/// <param name="text">值对字符串，如"a = '1'"</param>
		/// <returns>值对，若是{a,null}，则相当于有a属性</returns>
		private static string[] SplitPair(string text) {
			// A left side may be quoted, and an '=' inside the quotes does not split the pair. For
			// example, "'a=b'=c" splits at the second '='. text must be non-empty, because text[0]
			// is read unconditionally.
			bool quoted = text.StartsWith("\"") || text.StartsWith("'");
			char quote = text[0];
			int pos = quoted ? 1 : 0;
			for(; pos < text.Length; pos++) {
				char c = text[pos];
				if(quoted && c == quote) {
					quoted = false;
				} else if (!quoted && c == '=') {
					break;		// 等于号不会出现在不加引号的左值中
				}
			}

			// pos is the first unquoted '=' or text.Length when there is none. In the latter case
			// right stays null, which ValuesEqual treats as an existence test.
			string left = qyo.b(text, 0, pos);
			string right = null;
			if (pos < text.Length) {
				right = qyo.D(text, pos + 1);
			}
			string[] pair = { left, right };
			return pair;
		}

		/// <summary>
		/// 检查相较于当前路径，对应的子路径或属性的值是否相等。
		/// </summary>
		/// <param name="handler">元素结点处理器</param>
		/// <param name="path">当前路径</param>
		/// <param name="left">左值，相对于当前路径的子路径，也可以是类似a、@a的属性或字符串常数</param>
		/// <param name="right">右值，子路径或属性或字符串常数，类似a、@a、'a'之类</param>
		/// <returns>是否相等</returns>
		private static bool ValuesEqual(dyN handler, string path, string left, string right) {
			string leftValue = null;

			// Each operand is one of four forms: a quoted literal, "@name" read through
			// handler.Fd, "." read through handler.t(), or otherwise a child path read by calling
			// p on path joined with that text.
			if (left.StartsWith("'") || left.StartsWith("\"")) {
				// 字符串常数
				leftValue = qyo.b(left, 1, left.Length - 1);
			} else if (left.StartsWith("@")) {
				// 属性
				leftValue = handler.Fd(qyo.D(left,1));
			} else if (left.Equals(".")) {
				// 数据，即自身节点
				leftValue = handler.t();
			} else {
				// 子路径
				leftValue = p(handler, path.EndsWith("/") ? path + left : path + "/" + left );
			}

			// With no right side, the constraint holds when the left value passes the Hv.xz check
			// negated. Quoted literals are not meaningful in this form.
			if(right == null) {
				// 只能应用于a，而不能应用于'a'，所以只能应用于属性和子路径。
				return !Hv.xz(leftValue);
			}

			// Reading the left side may have moved the handler, so it is reset before reading the
			// right side.
			handler.t(path);

			string rightValue = null;
			if (right.StartsWith("'") || right.StartsWith("\"")) {
				// 字符串常数
				rightValue = qyo.b(right, 1, right.Length - 1);
			} else if (right.StartsWith("@")) {
				// 属性
				rightValue = handler.Fd(qyo.D(right, 1));
			} else if (right.Equals(".")) {
				// 数据，即自身节点
				rightValue = handler.t();
			} else {
				// 子路径
				rightValue = p(handler, path.EndsWith("/") ? path + right : path + "/" + right);
			}

			// An empty or null left value never matches, even when the right value is empty as
			// well.
			return !Hv.xz(leftValue) && leftValue.Equals(rightValue);
		}
		#endregion

		#region 分析XPath字符串
		/// <summary>
		/// 解析XPath表达式，提取其中的父结点和结点属性约束条件。若解析失败，则返回null。
		/// </summary>
		/// <param name="xpath">XPath路径表达式</param>
		/// <returns>XPath路径列表</returns>
		private static qoN<dGZ> Parse(string xpath) {
			// Passing null makes ParseRelative start a fresh list. A leading "/" then produces an
			// empty-named first step.
			return ParseRelative(xpath, null);
		}

		/// <summary>
		/// 根据给定的相对XPath路径表达式，返回相对应的绝对XPath路径。注意最后一个元素
		/// 不能是属性类型，否则会抛异常。
		/// </summary>
		/// <param name="xpath">XPath相对路径表达式</param>
		/// <param name="baseParts">XPath的绝对路径结点列表，为null则表示取根路径。</param>
		/// <returns>XPath的绝对路径。如果绝对路径解析失败，则返回null。如果属性约束解析失败，
		/// 则将属性约束也当是xpath结点。</returns>
		private static qoN<dGZ> ParseRelative(string xpath, qoN<dGZ> baseParts) {
			// The steps are appended to baseParts itself, so the caller's list is changed in place
			// and also returned.
			if (Hv.xz(xpath)) return null;

			qoN<dGZ> parts = baseParts == null ? new qoN<dGZ>() : baseParts;

			joj name = new joj();
			dGZ part = new dGZ();

			for (int i = 0; i < xpath.Length; i++) {
				char c = xpath[i];
				switch (c) {
					// Every '/' closes the current step, even an empty one. A leading "/"
					// therefore yields an empty-named step, which the code treats as the root.
					case '/':
						part.r = name.O();
						AppendPart(parts, part);
						part = new dGZ();
						name.Y(0);
						break;
					case '[':
						joj condition = new joj();
						bool quoted = false;
						char quote = '\"';

						// This reads up to the closing ']' while skipping brackets inside single
						// or double quotes. i stays on the ']', and the outer loop's increment
						// moves past it. Without a ']', the condition runs to the end of the
						// string.
						for (++i; i < xpath.Length; i++) {
							char ch = xpath[i];

							if (quoted) {
								//处在单引号或双引号中，不进行任何判断。
								if (ch == quote) {
									quoted = false;	// 查找是否有与下一个单引号对应的单引号
								}
							} else {
								if (ch == ']') {
									break;
								} else if (ch == '\'' || ch == '\"') {
									// 下一个字符有可能不是单引号的，但是这样的话，查询肯定就是有语法错误的XPath了。
									quoted = true;
									quote = ch;	// 更新单引号或双引号类型
								}
							}
							condition.wd(ch);
						}
						// 多个属性约束写在一起的情况

						if (Hv.xp(condition.O())) {
							name.wd('[').wd(condition.O()).wd(']');
						} else {
							if (part.K == null) {
								part.K = new qoN<string>();
							}

							part.K.Add(condition.O());
						}
						break;
					// '@' only sets the attribute flag on the current step and is not kept in the
					// name. AppendPart then rejects anything that follows that step.
					case '@':
						//如果是属性，则只会是最后一个字符。
						part.M = 1;
						break;
					default:
						name.wd(c);
						break;
				}
			}

			// Text after the last '/' becomes the final step. A trailing '/' therefore adds no
			// extra step here.
			if (name.N() > 0) {
				part.r = name.O();
				AppendPart(parts, part);
			}

			return parts;
		}

		/// <summary>
		/// 将xpath路径片段添加到XPath路径列表中。
		/// </summary>
		/// <param name="parts">xpath路径列表</param>
		/// <param name="part">XPath路径片段</param>
		private static void AppendPart(qoN<dGZ> parts, dGZ part) {
			// Once an attribute step has been appended, no further step may follow it.
			dGZ last = parts.b() > 0 ? parts.m(parts.b() - 1) : null;
			if (last != null && last.M == 1) {
				throw new RSBException("XPathHelper", "@Attribute should at end of xpath.");
			}

			// "." is dropped and ".." removes the previous step. For example, "a/b/../c" yields a,
			// c. ".." is refused when the list is empty or holds only the empty root step.
			if (part.M == 1) {
				// 属性对象必须编码显式地放在路径的最后
				parts.Add(part);
			} else if (".".Equals(part.r)) {
				// 点，表示本结点，一般是处理/*这样子的表达式。
			} else if ("..".Equals(part.r)) {
				// 两个点，表示父结点
				if (parts.b() < 1 || (parts.b() == 1 && last.M == 0 && "".Equals(last.r))) {
					// 上面的if，避免出现"..", "/.."类似的表达式
					throw new RSBException("XPathHelper", "Invalid XPath.");
				}

				//下面的remove，可以避免出现"a/../"类似的表达式
				parts.x(parts.b() - 1);
			} else {
				parts.Add(part);
			}
		}
		#endregion
	}

	/// <summary>
	/// XPath路径节点类
	/// </summary>
	internal sealed class dGZ {
		/// <summary>
		///  省略了元素节点，用M == 0表示元素节点，M == 1表示属性节点，主要是为了节省内存空间。
		/// </summary>
		public int M = 0;

		/// <summary>
		/// 结点名称，也可以是表达式如".."、"."
		/// </summary>
		public string r = null;

		/// <summary>
		/// 属性约束集合，如结点{aaAttr = value1, bbAttr = value2, ccAttr = '', d = "abc"}
		/// </summary>
		public qoN<string> K = null;

		/// <summary>
		/// 是否相等
		/// </summary>
		/// <param name="other">比较的对象</param>
		/// <returns>是否相等</returns>
		public override bool Equals(object other) {
			// Two steps are equal when they have the same flag, the same name (including both
			// being null) and the same constraint texts in the same order. This is the comparison
			// used for the shared-prefix count in p.
			if (other is dGZ) {
				dGZ part = (dGZ)other;
				if (part.M != M) {
					return false;
				}

				if (part.r == null != (r == null)
					|| (part.r != null && !part.r.Equals(r))) {
					return false;
				}

				if (part.K == null != (K == null)
					|| (part.K != null && part.K.b() != K.b())) {
					return false;
				}

				if (part.K != null && part.K.b() > 0) {
					for (int i = 0; i < part.K.b(); i++) {
						if (!part.K.m(i).Equals(K.m(i))) {
							return false;
						}
					}
				}

				return true;
			} else {
				// Compared with a non-dGZ value, an element step is equal when its name equals
				// that value, so a step can be compared directly with a string name.
				return M == 0 && r != null && r.Equals(other);
			}
		}
	}
}
