/*
 * Turns a stored function or procedure call into executable command text and runs it. The static
 * factories ll, lJ and lF read the target name and arguments from a parsed statement or raw text,
 * load candidate signatures from the cache or the connection, pick the first signature whose
 * definitions account for every supplied argument, and emit CALL for procedures or SELECT * FROM
 * otherwise, followed by the bound values. Each instance keeps the text, cursor flags and output
 * definitions; bl executes it and, when flagged columns return cursor names, follows up with FETCH
 * commands over those cursors.
 */
using System;
using System.Collections.Generic;
using frp240r;

namespace frp240r {
	internal abstract class YJH {
		/// <summary>
		/// Set true by YJM and YJc and false by YJK; eU and eo report its negation.
		/// </summary>
		private bool isProcedureCall;
		private bool hasCursorResults;
		private JzM parsedStatement;
		private string commandText;
		private OGV connection;
		/// <summary>
		/// One entry per result column; a non-zero entry marks a column whose value is a cursor
		/// name that bl fetches from.
		/// </summary>
		private int[] cursorFlags;
		private JMJ<TOr> outputParameters;

		protected internal YJH(OGV connection, string commandText, bool isProcedureCall, bool hasCursorResults, int[] cursorFlags, JMJ<TOr> outputParameters) {
			this.connection = connection;
			this.commandText = commandText;
			this.isProcedureCall = isProcedureCall;
			this.hasCursorResults = hasCursorResults;
			this.cursorFlags = cursorFlags;
			this.outputParameters = outputParameters;
		}

		private void ParseStatement() {
			if (this.parsedStatement == null) {
				this.parsedStatement = JzM.V(this.commandText, new YdK());
			}
		}

		/// <summary>
		/// A literal with no value maps to null; Boolean, Date, Double and Decimal literals go
		/// through their type-specific conversions, with a DateTime value wrapped in HX, and any
		/// other type returns its raw value.
		/// </summary>
		private static object ConvertLiteral(TdM literal) {
			if (literal.n() == null) {
				return null;
			}
			Tdr type = literal.s();
			if (type == Tdr.Boolean) {
				return literal.bC(false);
			}
			if (type == Tdr.Date) {
				object value = literal.n();
				if (value is DateTime) {
					return new HX((DateTime) value);
				}
				return literal.bi(null);
			}
			if (type == Tdr.Double) {
				return literal.bb((object) 0d);
			}
			if (type == Tdr.Null) {
				return null;
			}
			if (type == Tdr.Decimal) {
				return literal.bQ(null);
			}
			return literal.n();
		}

		/// <summary>
		/// Outputs are ordered by mm() through es, and each position whose definition carries the
		/// iscursor property gets 1. For outputs with mm() 3 (cursor) and 1 (not), the order
		/// becomes 1, 3 and the flags 0, 1.
		/// </summary>
		private static int[] BuildCursorFlags(JMJ<TOr> outputs) {
			int[] flags = new int[outputs.Ty()];
			TOr[] sorted = outputs.t(typeof(TOr));
			Array.Sort<TOr>(sorted, new YJH.es());
			int index = 0;
			foreach (TOr output in sorted) {
				if (output.bb("iscursor") != null) {
					flags[index] = 1;
				}
				index++;
			}
			return flags;
		}

		/// <summary>
		/// Groups cached columns by their sp::procId property, skipping ids that cJ.vm flags, and
		/// builds one signature per group from its first column. Only when the cache yields nothing
		/// is the connection asked through rr, and an empty answer there raises an exception.
		/// </summary>
		private static TNV<TOc, TOr[]> LoadSignatures(string schema, string name, OGV connection, Fc cache) {
			TNV<string, JMJ<TOr>> byProcedure = null;
			if (cache != null) {
				TOr[] columns = cache.GZ(null, schema, name);
				if (columns != null) {
					foreach (TOr column in columns) {
						string procedureId = column.bb("sp::procId");
						if (!cJ.vm(procedureId)) {
							if (byProcedure == null) {
								byProcedure = new TNV<string, JMJ<TOr>>();
							}
							JMJ<TOr> group;
							if (byProcedure.ContainsKey(procedureId)) {
								group = byProcedure.t(procedureId);
							}
							else {
								group = new JMJ<TOr>();
								byProcedure.u(procedureId, group);
							}
							group.Add(column);
						}
					}
				}
			}
			TNV<TOc, TOr[]> signatures = null;
			if (byProcedure != null) {
				foreach (JMJ<TOr> group in byProcedure.Values) {
					if (group.Ty() == 0) {
						continue;
					}
					TOr first = group.XC(0);
					string procedureType = first.bb("sp::procType");
					string procedureSource = first.bb("sp::procSource");
					JMJ<string> properties = null;
					// Properties become a flat list of name and value pairs with the sp:: prefix
					// removed, so sp::procType with value F adds procType then F; the list stays
					// null when the column has no keys at all.
					string[] keys = first.my();
					if (keys.Length > 0) {
						properties = new JMJ<string>();
						foreach (string key in keys) {
							if (key.StartsWith("sp::")) {
								properties.Add(OKV.u(key, "sp::".Length));
								properties.Add(first.bb(key));
							}
						}
					}
					TOc procedure = new TOc(first.mo(), first.mS(), first.mw(), procedureType, procedureSource, (IList<string>) properties);
					if (signatures == null) {
						signatures = new TNV<TOc, TOr[]>();
					}
					signatures.u(procedure, group.t(typeof(TOr)));
				}
			}
			if (signatures == null) {
				signatures = new TNV<TOc, TOr[]>();
				// The same dictionary passed to rr is returned; the array rr returns only decides
				// whether to throw.
				TOc[] found = connection.rr(schema, name, signatures, true, true);
				if (found == null || found.Length == 0) {
					throw new Exception("Unknown stored function/procedure " + name);
				}
			}
			return signatures;
		}

		internal JMJ<TOr> eb() {
			JMJ<TOr> toReturn = this.outputParameters;
			return toReturn;
		}

		internal bool eC() {
			bool toReturn = this.outputParameters != null;
			return toReturn;
		}

		/// <summary>
		/// Matches the statement's arguments against each signature in turn, and the first
		/// candidate for which every argument matched a definition is used. Without caller
		/// parameters the call is passed through as the quoted name with no cursor or output data.
		/// </summary>
		public static YJH ll(OGV connection, JST statement, TOV parameters, Fc cache) {
			string name = statement.k();
			string schema = statement.Cb().P();
			if (parameters == null) {
				return new YJc(connection, YJH.QuoteName(schema, name), false, null, null);
			}
			TNV<TOc, TOr[]> signatures = YJH.LoadSignatures(schema, name, connection, cache);
			JFY<JbG> arguments = statement.CC();
			TOc match = null;
			JMJ<TOr> outputs = null;
			JFY<JbG> matched = new JFY<JbG>();
			bool hasCursor = false;
			int[] cursorFlags = null;
			foreach (TOc candidate in signatures.t()) {
				matched = new JFY<JbG>();
				HashSet<JbG> positional = new HashSet<JbG>();
				TOr[] definitions = signatures.t(candidate);
				JMJ<TOr> candidateOutputs = new JMJ<TOr>();
				bool candidateHasCursor = false;
				bool isRecord = candidate.bb("isrecord") != null;
				// Output definitions (modes 2 and 4) and the cursor marker are gathered from every
				// definition, but only modes 1, 2 and 4 take part in argument matching.
				foreach (TOr definition in definitions) {
					int mode = definition.mD();
					if (mode == 2 || mode == 4) {
						candidateOutputs.Add(definition);
					}
					if (definition.bb("iscursor") != null) {
						candidateHasCursor = true;
					}
					if (mode != 1 && mode != 2 && mode != 4) {
						continue;
					}
					string definitionName = definition.mH();
					// Definitions that cJ.z pairs with "return " are skipped, and one leading $ is
					// dropped before names are compared.
					if (cJ.z(definitionName, "return ", false)) {
						continue;
					}
					if (definitionName.StartsWith("$")) {
						definitionName = OKV.u(definitionName, 1);
					}
					JFV<JbG> argumentEnumerator = arguments.P();
					try {
						while (argumentEnumerator.MoveNext()) {
							JbG argument = argumentEnumerator.get_Current();
							string argumentName = argument.I();
							// An unnamed literal argument claims the current definition
							// positionally, once only.
							if (argumentName == null && argument.CH() != null && argument.CH().CS()
								&& positional.Add(argument)) {
								matched.Add(argument);
								break;
							}
							if (argumentName == null) {
								continue;
							}
							// Named arguments drop one leading @ or $, so @id matches the
							// definition $id.
							if (argumentName.StartsWith("@") || argumentName.StartsWith("$")) {
								argumentName = OKV.u(argumentName, 1);
							}
							if (cJ.DE(argumentName, definitionName)) {
								matched.Add(argument);
								break;
							}
						}
					}
					finally {
						if (argumentEnumerator != null) {
							((IDisposable) argumentEnumerator).Dispose();
						}
					}
				}
				// The candidate is accepted when the matched list is as long as the argument list;
				// the first one accepted wins.
				if (matched.q() == arguments.q()) {
					match = candidate;
					outputs = candidateOutputs;
					hasCursor = candidateHasCursor;
					// Per-column flags are built only for record results that have a cursor and
					// outputs; a cursor-bearing result without them later gets the single flag 1.
					if (isRecord && candidateHasCursor && candidateOutputs.Ty() > 0) {
						cursorFlags = YJH.BuildCursorFlags(candidateOutputs);
					}
					break;
				}
			}
			if (match == null) {
				throw new Exception(string.Concat("Unknown stored function/procedure signature: ", name));
			}
			if (cursorFlags == null && hasCursor) {
				cursorFlags = new int[1] { 1 };
			}
			bool isProcedure = cJ.DE(match.R(), "PROCEDURE");
			string namespaceOid = match.bb("nsOid");
			string[] schemaPath = YJH.ResolveSchemaPath(namespaceOid, schema, connection);
			// With schema path s and name f, a procedure's text starts as CALL "s"."f"(.
			OKc stringBuilder = new OKc(isProcedure ? "CALL " : "SELECT * FROM ");
			if (schemaPath != null) {
				foreach (string part in schemaPath) {
					stringBuilder.NH("\"").NH(part).NH("\".");
				}
			}
			stringBuilder.NH("\"").NH(name).NH("\"(");
			JMJ<object> values = new JMJ<object>();
			object value = null;
			JFV<JbG> matchedEnumerator = matched.P();
			try {
				while (matchedEnumerator.MoveNext()) {
					JbG argument = matchedEnumerator.get_Current();
					value = null;
					if (argument == null) {
						throw new Exception(string.Concat("Unknown stored function/procedure signature: ", name));
					}
					// A parameter-reference argument takes its value from the caller's parameter
					// of the same name, ignoring a leading @. NULL is passed if no name matches.
					if (argument.CD()) {
						Tdc reference = (Tdc) argument.CH();
						string referenceName = reference.B();
						if (referenceName != null && referenceName.StartsWith("@")) {
							referenceName = OKV.u(referenceName, 1);
						}
						JFV<TOu> parameterEnumerator = parameters.P();
						try {
							while (parameterEnumerator.MoveNext()) {
								TOu parameter = parameterEnumerator.get_Current();
								string parameterName = parameter.mm();
								if (parameterName != null && parameterName.StartsWith("@")) {
									parameterName = OKV.u(parameterName, 1);
								}
								if (cJ.DE(parameterName, referenceName)) {
									value = parameter.mw();
									break;
								}
							}
						}
						finally {
							if (parameterEnumerator != null) {
								((IDisposable) parameterEnumerator).Dispose();
							}
						}
					}
					else {
						TdM literal = argument.CH() == null ? null : argument.CH().Cw();
						value = YJH.ConvertLiteral(literal);
					}
					// Values are collected in matched order, which follows the definition order of
					// the chosen signature.
					values.Add(value);
				}
			}
			finally {
				if (matchedEnumerator != null) {
					((IDisposable) matchedEnumerator).Dispose();
				}
			}
			// ObG.n receives the builder and the collected values before the closing parenthesis
			// is appended.
			ObG.n((ObG.uN) null, connection, stringBuilder, values);
			stringBuilder.NH(")");
			// Built as YJM, which marks the result as a procedure call.
			return new YJM(connection, stringBuilder.ToString(), hasCursor, cursorFlags, outputs);
		}

		/// <summary>
		/// When the statement carries arguments, only its literal ones are kept and they replace
		/// the caller's parameters, named when the argument has a name and given an empty name
		/// otherwise; BuildCall then matches them.
		/// </summary>
		public static YJH lJ(OGV connection, JFT statement, TOV parameters, Fc cache) {
			JzF target = statement.Cb();
			if (parameters == null) {
				return new YJc(connection, YJH.QuoteName(target.P(), target.k()), false, null, null);
			}
			JFY<Tdc> arguments = statement.n();
			if (arguments != null) {
				TOV collected = new TOV();
				JFV<Tdc> enumerator = arguments.P();
				try {
					while (enumerator.MoveNext()) {
						Tdc argument = enumerator.get_Current();
						if (argument.CS()) {
							TdM literal = argument.Cw();
							string argumentName = argument.L() && argument.B() != null ? argument.B() : "";
							collected.Add(new TOu(argumentName, literal.j(), literal.n()));
						}
					}
				}
				finally {
					if (enumerator != null) {
						((IDisposable) enumerator).Dispose();
					}
				}
				parameters = collected;
			}
			return YJH.BuildCall(target.P(), target.k(), parameters, connection, cache);
		}

		/// <summary>
		/// Returns null for text that does not look like a call. Otherwise the text is parsed as
		/// the target of SELECT * FROM to extract schema and name, and a non-null cfd after parsing
		/// raises an exception.
		/// </summary>
		public static YJH lF(OGV connection, string text, TOV parameters, Fc cache) {
			text = text.Trim();
			if (!YJH.IsCallSyntax(text)) {
				return null;
			}
			if (parameters == null) {
				return new YJc(connection, text, false, null, null);
			}
			JzM parsed = JzM.R("SELECT * FROM " + text);
			if (parsed.cfd != null) {
				throw new Exception("Unknown stored function/procedure " + text);
			}
			JzF target = parsed.E().Cb();
			return YJH.BuildCall(target.P(), target.k(), parameters, connection, cache);
		}

		private static bool IsCallSyntax(string text) {
			// Needs a closing parenthesis at the end and the first opening one at index 2 or
			// later, so fn(1) qualifies while f(1) does not.
			bool toReturn = text.EndsWith(")") && text.IndexOf("(") > 1;
			return toReturn;
		}

		private static string QuoteName(string schema, string name) {
			string quotedName = "\"" + name + "\"";
			// Schema s and name f give "s"."f"; a schema that cJ.vm flags leaves just "f".
			string toReturn = cJ.vm(schema) ? quotedName : "\"" + schema + "\"." + quotedName;
			return toReturn;
		}

		private static void AddParameter(bool isProcedure, TOV bound, TOu parameter, TOr definition) {
			// Mode-4 definitions are bound only for procedures while Olc.K is false; every other
			// mode is always bound.
			bool add = (isProcedure && !Olc.K) || definition.mD() != 4;
			if (add) {
				bound.Add(parameter);
			}
		}

		/// <summary>
		/// For each candidate, each definition takes the parameter with the same name if there is
		/// one, else the next unused parameter whose name cJ.vm flags; a mode-4 definition with
		/// neither gets DummyParameter, which does not count as a match. The candidate wins when
		/// the match count equals the parameter count, and bound is cleared before the next
		/// candidate is tried.
		/// </summary>
		private static YJH BuildCall(string schema, string name, TOV parameters, OGV connection, Fc cache) {
			TNV<TOc, TOr[]> signatures = YJH.LoadSignatures(schema, name, connection, cache);
			TOV bound = new TOV();
			TOc match = null;
			JMJ<TOr> outputs = null;
			bool hasCursor = false;
			int[] cursorFlags = null;
			foreach (TOc candidate in signatures.t()) {
				TOr[] definitions = signatures.t(candidate);
				int matchedCount = 0;
				JMJ<TOr> candidateOutputs = new JMJ<TOr>();
				bool candidateHasCursor = false;
				bool isRecord = candidate.bb("isrecord") != null;
				bool isProcedure = cJ.DE(candidate.R(), "PROCEDURE");
				int nextPositional = 0;
				foreach (TOr definition in definitions) {
					int mode = definition.mD();
					if (mode == 2 || mode == 4) {
						candidateOutputs.Add(definition);
					}
					if (definition.bb("iscursor") != null) {
						candidateHasCursor = true;
					}
					if (mode != 1 && mode != 2 && mode != 4) {
						continue;
					}
					string definitionName = definition.mH();
					if (cJ.z(definitionName, "return ", false)) {
						continue;
					}
					if (definitionName.StartsWith("$")) {
						definitionName = OKV.u(definitionName, 1);
					}
					bool foundByName = false;
					for (int k = 0; k < parameters.q(); k++) {
						TOu parameter = parameters.O(k);
						string parameterName = parameter.mm();
						if (parameterName == null) {
							continue;
						}
						if (parameterName.StartsWith("@") || parameterName.StartsWith("$")) {
							parameterName = OKV.u(parameterName, 1);
						}
						if (cJ.DE(parameterName, definitionName)) {
							YJH.AddParameter(isProcedure, bound, parameter, definition);
							matchedCount++;
							foundByName = true;
							break;
						}
					}
					if (foundByName) {
						continue;
					}
					bool foundByPosition = false;
					// nextPositional moves past each parameter taken, so positional parameters are
					// consumed once and in order.
					for (int l = nextPositional; l < parameters.q(); l++) {
						TOu parameter = parameters.O(l);
						if (cJ.vm(parameter.mm())) {
							YJH.AddParameter(isProcedure, bound, parameter, definition);
							nextPositional = l + 1;
							matchedCount++;
							foundByPosition = true;
							break;
						}
					}
					if (!foundByPosition && mode == 4) {
						YJH.AddParameter(isProcedure, bound, YJH.DummyParameter, definition);
					}
				}
				// Parameters @x and @y against definitions $x and y both match by name, giving a
				// count of 2 and acceptance.
				if (matchedCount == parameters.q()) {
					match = candidate;
					outputs = candidateOutputs;
					hasCursor = candidateHasCursor;
					if (isRecord && candidateHasCursor && candidateOutputs.Ty() > 0) {
						cursorFlags = YJH.BuildCursorFlags(candidateOutputs);
					}
					break;
				}
				bound.Clear();
			}
			if (match == null) {
				throw new Exception(string.Concat("Unknown stored function/procedure signature: ", YJH.QuoteName(schema, name)));
			}
			if (cursorFlags == null && hasCursor) {
				cursorFlags = new int[1] { 1 };
			}
			bool isProcedureCall = cJ.DE(match.R(), "PROCEDURE");
			string namespaceOid = match.bb("nsOid");
			string[] schemaPath = YJH.ResolveSchemaPath(namespaceOid, schema, connection);
			OKc stringBuilder = new OKc(isProcedureCall ? "CALL " : "SELECT * FROM ");
			if (schemaPath != null) {
				foreach (string part in schemaPath) {
					stringBuilder.NH("\"").NH(part).NH("\".");
				}
			}
			stringBuilder.NH("\"").NH(name).NH("\"(");
			JMJ<object> values = new JMJ<object>();
			JFV<TOu> enumerator = bound.P();
			try {
				while (enumerator.MoveNext()) {
					TOu parameter = enumerator.get_Current();
					if (parameter == null) {
						throw new Exception(string.Concat("Unknown stored function/procedure signature: ", YJH.QuoteName(schema, name)));
					}
					values.Add(parameter.mw());
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable) enumerator).Dispose();
				}
			}
			ObG.n((ObG.uN) null, connection, stringBuilder, values);
			stringBuilder.NH(")");
			// Built as YJc, which also marks the result as a procedure call.
			return new YJc(connection, stringBuilder.ToString(), hasCursor, cursorFlags, outputs);
		}

		/// <summary>
		/// Returns null when cJ.vm flags the schema, leaving the call name unqualified; otherwise
		/// the connection's path for the namespace oid, or the schema alone when PD returns null.
		/// </summary>
		private static string[] ResolveSchemaPath(string namespaceOid, string schema, OGV connection) {
			if (cJ.vm(schema)) {
				return null;
			}
			string[] path = connection.PD(namespaceOid);
			if (path != null) {
				return path;
			}
			string[] toReturn = new string[1] { schema };
			return toReturn;
		}

		/// <summary>
		/// Parses the command text on first use and caches the result for later calls.
		/// </summary>
		public JzM em() {
			if (this.parsedStatement == null) {
				this.ParseStatement();
			}
			JzM toReturn = this.parsedStatement;
			return toReturn;
		}

		public bool eU() {
			bool toReturn = !this.isProcedureCall;
			return toReturn;
		}

		public bool eo() {
			bool toReturn = this.eU();
			return toReturn;
		}

		public bool eS() {
			bool toReturn = this.hasCursorResults;
			return toReturn;
		}

		/// <summary>
		/// Runs the command text, then scans every row for flagged columns holding a cursor name
		/// and, if any are found, runs one batch of FETCH commands and returns that reader instead
		/// of the first. The behavior flags pick how many rows each FETCH asks for. Any exception
		/// calls connection.er() before it is rethrown.
		/// </summary>
		public El bl(OSW command, int behavior) {
			string fetchRange = bJ.a(behavior) ? "FORWARD 1" : bJ.W(behavior) ? "FORWARD 0" : "ALL";
			try {
				// When el() reports anything other than None, AZ() is called before the command
				// runs.
				if (this.connection.el() != OSu.None) {
					this.connection.AZ();
				}
				OlS reader = (OlS) this.connection.z(this.commandText);
				reader.x(this.eb(), (TNV<string, OlS.uS>) null);
				TJz[] columns = reader.Je();
				OKc stringBuilder = new OKc();
				while (reader.Jv()) {
					for (int index = 0; index < columns.Length; index++) {
						if ((index < 0) || (index >= this.cursorFlags.Length) || (this.cursorFlags[index] == 0)) {
							continue;
						}
						object cursorName = reader.FF(index);
						if (!(cursorName is string)) {
							continue;
						}
						// Double quotes inside the cursor name are doubled, so my"c yields FETCH
						// ALL IN "my""c"; followed by a newline.
						stringBuilder.NH("FETCH ").NH(fetchRange).NH(" IN \"").NH(((string) cursorName).Replace("\"", "\"\"")).NH("\";\n");
					}
				}
				bool hasFetches = stringBuilder.O() > 0;
				if (!hasFetches) {
					return reader;
				}
				OlS cursorReader = (OlS) this.connection.x((OGu) this.connection, command, (hasFetches ? stringBuilder.ToString() : this.commandText), (TOV) null, 0, true);
				// The cursor reader receives the output definitions and whatever reader.h()
				// returns from the first reader.
				cursorReader.x(this.eb(), reader.h());
				return cursorReader;
			}
			catch (Exception) {
				this.connection.er();
				throw;
			}
		}

		/// <summary>
		/// Fills mode-4 slots with a null value when no parameter matched; one instance is shared
		/// by all calls.
		/// </summary>
		private static TOu DummyParameter = new TOu("dummy", (object) null);

		/// <summary>
		/// Orders definitions ascending by mm().
		/// </summary>
		public sealed class es: IComparer<TOr> {
			public int Compare(TOr first, TOr second) {
				int toReturn = first.mm() - second.mm();
				return toReturn;
			}
		}
	}

	internal class YJK : YJH {
		public YJK(OGV connection, string commandText) : base(connection, commandText, false, false, null, null) {
		}
	}

	internal class YJM : YJH {
		public YJM(OGV connection, string commandText, bool hasCursorResults, int[] cursorFlags, JMJ<TOr> outputParameters) : base(connection, commandText, true, hasCursorResults, cursorFlags, outputParameters) {
		}
	}

	internal class YJc : YJH {
		public YJc(OGV connection, string commandText, bool hasCursorResults, int[] cursorFlags, JMJ<TOr> outputParameters) : base(connection, commandText, true, hasCursorResults, cursorFlags, outputParameters) {
		}
	}
}
