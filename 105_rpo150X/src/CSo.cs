/*
 * Applies a named or default formatter to an attribute, a whole item or a feed, and calls
 * functions by class and function name, turning any failure into a format error. Every public
 * method first evaluates the parameter expressions against the context into parameterValues, then
 * looks up a formatter from the context by formatterName or falls back to one of the static
 * defaults. k picks its path by mode: 2 formats an attribute reference, 3 the whole item and 4 a
 * feed; a formats one string; P calls a function. Error messages quote the formatter, its
 * re-evaluated parameters and the trimmed source text, and attach the element.
 */
namespace rpo150X {
	using System;

	internal sealed class CSo {

		/// <summary>
		/// Shared defaults for the value, feed and item cases, used by k when no formatter name was
		/// given.
		/// </summary>
		private static fi defaultValueFormatter = new Ceb();

		private static Ceg defaultFeedFormatter = new Cen();

		private static Cef defaultItemFormatter = new Cez();

		private CHM parameters;

		/// <summary>
		/// Refilled by EvaluateParameters on each call with one string per parameter expression, in
		/// order; it stays null when there are no parameters.
		/// </summary>
		private string[] parameterValues;

		private string formatterName;

		private CyH element;

		private string source = "";

		public CSo(CyH b, string c) : base() {
			this.element = b;
			this.source = c;
		}
		public CSo(string b, CHM c, string d, CyH e) : base() {
			// A null or empty formatter name is rejected here, so instances built by this
			// constructor always carry a name.
			bool valid = b != null && b.Length > 0;
			if (!valid) {
				throw new Coy("rsb:format", "Malformed formatter, null formatter.", e);
			}
			this.element = e;
			this.formatterName = b;
			this.parameters = c;
			this.source = d;
		}
		private void EvaluateParameters(Caa context) {
			if (this.parameters == null) {
				return;
			}
			// Evaluated again on every call because the expressions depend on the context passed
			// in.
			this.parameterValues = new string[this.parameters.N()];
			for (int i = 0; i < this.parameters.N(); i++) {
				this.parameterValues[i] = ((CSS)this.parameters.M(i)).Q(context);
			}
		}
		public string k(Caa context, Col item, bool flag, string name, int mode) {
			try {
				string result = "";
				this.EvaluateParameters(context);
				if (mode == 2) {
					// Mode 2 requires Ceq.HE to return a reference for the name; a null result is
					// reported as an invalid attribute name.
					CeS reference = Ceq.HE(name);
					if (reference == null) {
						throw new Coy("rsb:format", "Attempt to reference the value of an attribute using an invalid name " + name, this.element);
					}
					// A reference with m set is formatted as an item: the item itself is passed
					// when flag is true, h is null or "*", and A is "*"; otherwise the sub-item
					// from Ui is passed.
					if (reference.m) {
						Cef formatter = this.formatterName == null ? defaultItemFormatter : context.y(this.formatterName);
						Col target = null;
						if (!flag || (reference.h != null && !reference.h.Equals("*")) || !reference.A.Equals("*")) {
							target = item.Ui(name, flag);
						}
						else {
							target = item;
						}
						result = formatter.Uw(new Cay(target), this.parameterValues);
					}
					else {
						fi formatter = this.formatterName == null ? defaultValueFormatter : context.J(this.formatterName);
						// The attribute is addressed as A alone, or as h:A when h is present.
						string attribute = reference.h == null ? reference.A : reference.h + ":" + reference.A;
						CHM values = item.UL(attribute, flag);
						string[] arguments = null;
						// Without u, every value becomes one argument in list order; a null list
						// gives a single null argument.
						if (!reference.u) {
							if (values == null) {
								arguments = new string[1];
								arguments[0] = null;
							}
							else {
								arguments = new string[values.N()];
								for (int i = 0; i < values.N(); i++) {
									arguments[i] = (string)values.M(i);
								}
							}
						}
						else {
							// With u, one value is chosen by the 1-based index k, and a null list
							// or too few values give a null argument, e.g. k=2 with values a, b, c
							// passes "b".
							if (!(values != null && values.N() >= reference.k)) {
								arguments = new string[1];
								arguments[0] = null;
							}
							else {
								arguments = new string[1];
								// An index of -1 passes the count of values as text, e.g. "3" for
								// three values, and is refused when B is set.
								if (reference.k == -1) {
									if (reference.B != null) {
										throw new Coy("rsb:format", "Invalid array suffix " + reference.B, this.element);
									}
									arguments[0] = "" + values.N();
								}
								else {
									arguments[0] = (string)values.M(reference.k - 1);
								}
							}
						}
						result = formatter.vE(arguments, this.parameterValues);
					}
				}
				else if (mode == 3) {
					Cef formatter = this.formatterName == null ? defaultItemFormatter : context.y(this.formatterName);
					result = formatter.Uw(new Cay(item), this.parameterValues);
				}
				else if (mode == 4) {
					Ceg formatter = this.formatterName == null ? defaultFeedFormatter : context.P(this.formatterName);
					// The item's value for name is resolved through the context's btb into a list;
					// the first entry goes through Ub with parameters, each later one through DR,
					// and mo's text is appended, so three entries give Ub+DR+DR+mo.
					CHM feed = (CHM)context.btb.a(item.f(name));
					if (feed == null || feed.N() == 0) {
						throw new Coy("rsb:format", "No feed url found in :" + name, this.element);
					}
					result = formatter.Ub(new Cay((Col)feed.M(0)), this.parameterValues);
					for (int i = 1; i < feed.N(); i++) {
						result += formatter.DR(new Cay((Col)feed.M(i)));
					}
					result += formatter.mo();
				}
				// Modes other than 2, 3 and 4 return the empty string.
				return result;
			}
			catch (System.Exception ex) {
				// Builds a description such as [ title | fmt("a", "b") ]; without a formatter name
				// it becomes [ title ] followed by any parameter list. A parameter that fails
				// again is shown by its text between FAILED markers, so the message is still
				// produced.
				bool closed = false;
				string description = "[ " + name;
				if (this.formatterName == null) {
					description += " ]";
					closed = true;
				}
				else {
					description = description + " | " + this.formatterName;
				}
				string arguments = "";
				if (this.parameters != null) {
					arguments += "(";
					for (int i = 0; i < this.parameters.N(); i++) {
						if (i == 0) {
							arguments += "\"";
						}
						else {
							arguments += ", \"";
						}
						try {
							arguments += ((CSS)this.parameters.M(i)).Q(context);
						}
						catch (System.Exception) {
							arguments = arguments + " FAILED -> " + ((CSS)this.parameters.M(i)).ToString() + " <- FAILED ";
						}
						arguments += "\"";
					}
					arguments += ")";
				}
				description += arguments;
				if (!closed) {
					description += " ]";
				}
				throw new Coy("rsb:format", "Formatter " + description + " failed in the evaluation of " + this.source.Trim() + ". The error was:\n" + Cyk.u(ex), this.element);
			}
		}
		public string a(Caa context, string value) {
			try {
				this.EvaluateParameters(context);
				// Here the formatter is always looked up by name, with no default.
				fi formatter = context.J(this.formatterName);
				string[] values = new string[1];
				values[0] = value;
				return formatter.vE(values, this.parameterValues);
			}
			catch (System.Exception ex) {
				// The placeholder name is stored in the field, so later errors from this instance
				// also show it.
				if (this.formatterName == null) {
					this.formatterName = "[] - ValueOf";
				}
				string arguments = "";
				if (this.parameters != null) {
					for (int i = 0; i < this.parameters.N(); i++) {
						try {
							arguments += "\n";
							arguments += ((CSS)this.parameters.M(i)).Q(context);
						}
						catch (System.Exception) {
							arguments = arguments + "Unable to evaluate: " + ((CSS)this.parameters.M(i)).ToString();
						}
					}
				}
				throw new Coy("rsb:format", "Formatter " + this.formatterName + " failed in the evaluation of " + this.source.Trim() + ". The error was:\n" + Cyk.u(ex) + "\nValue: " + value + "\nParameters: " + arguments, this.element);
			}
		}
		public string P(Caa context, string className, string functionName) {
			string result;
			try {
				this.EvaluateParameters(context);
				// A given class name is joined to itself with a dot before the call, e.g. "Util"
				// becomes "Util.Util"; without one a fixed class name is used.
				if (className != null) {
					className = className + "." + className;
				}
				else {
					className = "MelmeTro.RsbOps.RSBFunctions";
				}
				object returned = context.g(className, functionName, this.parameterValues);
				// A null result becomes the empty string; any other result is converted with
				// ToString.
				if (returned == null) {
					result = "";
				}
				else {
					result = returned.ToString();
				}
			}
			catch (System.Exception ex) {
				string description = "[ " + className + "." + functionName;
				string arguments = "";
				// Parameters are listed as in k, with any that fail between FAILED markers.
				if (this.parameters != null) {
					arguments += "(";
					for (int i = 0; i < this.parameters.N(); i++) {
						if (i == 0) {
							arguments += "\"";
						}
						else {
							arguments += ", \"";
						}
						try {
							arguments += ((CSS)this.parameters.M(i)).Q(context);
						}
						catch (System.Exception) {
							arguments = arguments + " FAILED -> " + ((CSS)this.parameters.M(i)).ToString() + " <- FAILED ";
						}
						arguments += "\"";
					}
					arguments += ")";
				}
				description += arguments;
				description += " ]";
				throw new Coy("rsb:format", "Static function " + description + " failed in the evaluation of " + this.source.Trim() + ". The error was:\n" + Cyk.u(ex), this.element);
			}
			return result;
		}
	}
}
