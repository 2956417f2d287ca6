/*
 * Applies a named formatter, or a static function, to values taken from an item and returns the
 * text. Each entry point first runs EvaluateParameters, which turns the LfN argument expressions
 * into strings in parameterValues. It then picks a formatter object from the context by
 * formatterName, or A falls back to one of three shared defaults. A chooses what to format from
 * mode. Any exception, including an LVE raised inside, is rethrown as an LVE quoting the
 * formatter, its re-evaluated arguments and the trimmed expression.
 */
using System;
using System.Web.Security;
using System.Web.SessionState;

namespace dxo150O {
	internal sealed class LfG{
		/// <summary>
		/// The three defaults are shared by every instance, and A uses them only when formatterName
		/// is null.
		/// </summary>
		private static PU defaultValueFormatter = new LxL();
		private static LDZ defaultFeedFormatter = new Lxr();
		private static LxD defaultItemFormatter = new Lxx();
		private LGY parameters;
		/// <summary>
		/// Overwritten on each EvaluateParameters call. It stays null when parameters is null, and
		/// formatters then get a null argument array.
		/// </summary>
		private string[] parameterValues;
		private string formatterName;
		private Lkm node;
		string expression = "";
		public LfG(Lkm element, string text) {
			node = element;
			expression = text;
		}

		public LfG(string name, LGY args, string text, Lkm element) {
			bool valid = name != null && name.Length > 0;
			if(!valid) {
				throw new LVE("rsb:format", "Malformed formatter, null formatter.", element);
			}
			node = element;
			formatterName = name;
			parameters = args;
			expression = text;
		}

		private void EvaluateParameters(LOW context) {
			bool noParameters = (parameters == null);
			if(noParameters) {
				return ;
			}
			parameterValues = new string[parameters.R()];
			int f;
			for(f = 0; f < parameters.R(); f++) {
				parameterValues[f] = ((LfN)parameters.c(f)).d(context);
			}
		}

		/// <summary>
		/// Mode 2 formats the attribute named by attribute, 3 the whole item and 4 a feed held in
		/// that attribute; any other mode returns the empty string.
		/// </summary>
		public string A(LOW context, LVs item, bool option, string attribute, int mode) {
			string result;
			try {
				result = "";
				EvaluateParameters(context);
				if(mode == 2) {
					LDN reference = LDC.Fc(attribute);
					if(reference == null) {
						throw new LVE("rsb:format", "Attempt to reference the value of an attribute using an invalid name " + attribute, node);
					}
					bool isItem = reference.o;
					if(isItem) {
						LxD itemFormatter = (formatterName == null ? defaultItemFormatter : (LxD)context.g(formatterName));
						LVs target = null;
						// && binds tighter than ||. When option is set and v or K is something
						// other than *, the item is passed whole; otherwise the view from
						// item.vo(attribute, option) is used.
						bool useItem = option && (reference.v != null && !reference.v.Equals("*") || !reference.K.Equals("*"));
						if(useItem){
							target = item;
						}
						else{
							target = item.vo(attribute, option);
						}
						result = itemFormatter.KB(new LOE(target), parameterValues);
					} else {
						PU valueFormatter = (formatterName == null ? defaultValueFormatter : (PU)context.w(formatterName));
						string attributeName = (reference.v == null ? reference.K : reference.v + ":" + reference.K);
						LGY values = item.vy(attributeName, option);
						string[] arr = null;
						bool isIndexed = reference.M;
						if(!isIndexed) {
							bool noValues = (values == null);
							if(noValues) {
								arr = new string[]{null};
							} else {
								arr = new string[values.R()];
								for(int k = 0; k < values.R(); k++) {
									arr[k] = (string)values.c(k);
								}
							}
						} else {
							// reference.b counts from 1. With values a, b, c, b = 2 gives b and b
							// = 4 gives {null}. b = -1 passes the count, here 3, and is out of
							// range only when values is null.
							bool outOfRange = (values == null || values.R() < reference.b);
							if(outOfRange) {
								arr = new string[]{null};
							} else {
								arr = new string[1];
								if(reference.b == - 1) {
									if(reference.u != null) {
										throw new LVE("rsb:format", "Invalid array suffix " + reference.u, node);
									}
									arr[0] = string.Concat(values.R());
								} else{
									arr[0] = (string)values.c(reference.b - 1);
								}
							}
						}
						result = valueFormatter.Kq(arr, parameterValues);
					}
				} else {
					bool isItemMode = (mode == 3);
					if(isItemMode) {
						LxD itemFormatter = (formatterName == null ? defaultItemFormatter : (LxD)context.g(formatterName));
						result = itemFormatter.KB(new LOE(item), parameterValues);
					} else {
						bool isFeedMode = (mode == 4);
						if(isFeedMode) {
							LDZ feedFormatter = (formatterName == null ? defaultFeedFormatter : (LDZ)context.c(formatterName));
							// With three items the result is KT(first, parameterValues) +
							// HI(second) + HI(third) + me(). An empty or missing feed throws.
							LGY feed = (LGY)context.r.x(item.g(attribute));
							bool noFeed = (feed == null || feed.R() == 0);
							if(noFeed) {
								throw new LVE("rsb:format", "No feed url found in :" + attribute, node);
							}
							result = feedFormatter.KT(new LOE((LVs)feed.c(0)), parameterValues);
							int sl;
							for(sl = 1; sl < feed.R(); sl++) {
								result += feedFormatter.HI(new LOE((LVs)feed.c(sl)));
							}
							result += feedFormatter.me();
						}
					}
				}
			} catch(System.Exception error) {
				// Builds a label such as [ price | money("2") ]; without a formatter name the
				// bracket closes first, giving [ price ]("2"). Arguments are evaluated again here,
				// and one that throws shows as its LfN text between FAILED markers instead of
				// aborting the message.
				bool closed = false;
				string description = "[ " + attribute;
				bool noName = (formatterName == null);
				if(noName) {
					description += " ]";
					closed = true;
				} else {
					description = description + " | " + formatterName;
				}
				string arguments = "";
				bool noParameters = (parameters == null);
				if(!noParameters) {
					arguments += "(";
					for(int v = 0; v < parameters.R(); v++) {
						bool first = (v == 0);
						if(first) {
							arguments += "\"";
						} else {
							arguments += ", \"";
						}
						try {
							arguments += ((LfN)parameters.c(v)).d(context);
						} catch(System.Exception) {
							arguments = arguments + " FAILED -> " + ((LfN)parameters.c(v)).ToString() + " <- FAILED ";
						}
						arguments += "\"";
					}
					arguments += ")";
				}
				description += arguments;
				bool isClosed = closed;
				if(!isClosed) {
					description += " ]";
				}
				throw new LVE("rsb:format", "Formatter " + description + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + LkV.U(error), node);
			}
			return result;
		}

		/// <summary>
		/// Uses only the formatter named formatterName and has no default. On failure a null name
		/// is replaced by "[] - ValueOf" in the field itself, so it stays on this instance, and the
		/// arguments are listed one per line.
		/// </summary>
		public string c(LOW context, string value) {
			try {
				EvaluateParameters(context);
				PU valueFormatter = (PU)context.w(formatterName);
				return valueFormatter.Kq(new string[]{value}, parameterValues);
			} catch(System.Exception error) {
				bool noName = (formatterName == null);
				if(noName) {
					formatterName = "[] - ValueOf";
				}
				string arguments = "";
				bool noParameters = (parameters == null);
				if(!noParameters) {
					for(int k = 0; k < parameters.R(); k++) {
						try {
							arguments += "\n";
							arguments += ((LfN)parameters.c(k)).d(context);
						} catch(System.Exception) {
							arguments = arguments + "Unable to evaluate: " + ((LfN)parameters.c(k)).ToString();
						}
					}
				}
				throw new LVE("rsb:format", "Formatter " + formatterName + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + LkV.U(error) + "\nValue: " + value + "\nParameters: " + arguments, node);
			}
		}

		/// <summary>
		/// A null className selects a fixed default class. Any other name is joined with itself
		/// around a dot, e.g. Foo becomes Foo.Foo. A null result gives the empty string; otherwise
		/// the result's ToString() is returned.
		/// </summary>
		public string V(LOW context, string className, string function) {
			object value;
			try {
				EvaluateParameters(context);
				bool hasClass = (className != null);
				if(hasClass) {
					className = className + "." + className;
				} else {
					className = "MelmeTro.RsbOps.RSBFunctions";
				}
				value = context.b(className, function, parameterValues);
				bool noValue = (value == null);
				if(noValue) {
					return "";
				}
			} catch(System.Exception error) {
				string description = "[ " + className + "." + function;
				string arguments = "";
				bool noParameters = (parameters == null);
				if(!noParameters) {
					arguments += "(";
					for(int k = 0; k < parameters.R(); k++) {
						bool first = (k == 0);
						if(first) {
							arguments += "\"";
						} else {
							arguments += ", \"";
						}
						try {
							arguments += ((LfN)parameters.c(k)).d(context);
						} catch(System.Exception) {
							arguments = arguments + " FAILED -> " + ((LfN)parameters.c(k)).ToString() + " <- FAILED ";
						}
						arguments += "\"";
					}
					arguments += ")";
				}
				description = description + arguments + " ]";
				throw new LVE("rsb:format", "Static function " + description + " failed in the evaluation of " + expression.Trim() + ". The error was:\n" + LkV.U(error), node);
			}
			return value.ToString();
		}
	}
}
