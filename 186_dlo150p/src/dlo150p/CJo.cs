/*
 * Applies formatters and static functions to values taken from a context during template
 * evaluation. Each instance holds an optional formatter name, a list of parameter expressions and
 * the source expression used in error text. Every public method first evaluates the parameters,
 * then passes the values to a formatter or function looked up on the thread. k chooses its path
 * from pos, F formats one given string, and m calls a static function. Any exception is rethrown
 * as a Cad with code rsb:format that names the formatter, its parameters and the expression.
 */
using System;

namespace dlo150p
{
	internal sealed class CJo
	{
		/// <summary>
		/// These defaults are used only by k, and only when formatterName is null.
		/// </summary>
		private static CCx defaultValueFormatter = new CfZ();
		private static Cfl defaultFeedFormatter = new Cfq();
		private static CoS defaultAttributesFormatter = new CoC();
		private ObjectList parameters;
		private string[] parameterValues;
		private string formatterName;
		private Cxe element;
		private string expression = "";

		/// <summary>
		/// Keep in mind that the value attribute should have been evaluated.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="v"></param>
		public CJo(Cxe parent, string v)
		{
			// This constructor leaves formatterName and parameters null, so k falls back to the
			// default formatters and EvaluateParameters returns at once.
			element = parent;
			expression = v;
		}

		public CJo(string FormatterFunction, ObjectList parameters, string value, Cxe parent)
		{
			if ((FormatterFunction == null) || (FormatterFunction.Length <= 0))
				throw new Cad("rsb:format", "Malformed formatter, null formatter.", parent);

			element = parent;
			formatterName = FormatterFunction;
			this.parameters = parameters;
			expression = value;	
		}

		/// <summary>
		/// Evaluates all the formatter parameters.
		/// </summary>
		/// <param name="r"></param>
		private void EvaluateParameters(ChJ r)
		{
			if (parameters == null)
				return;

			// The array is rebuilt on each call, in the same order as parameters. Each entry is
			// cast to CJa and J is called on it with the current thread.
			parameterValues = new string[parameters.t()];
			for (int i = 0; i < this.parameters.t(); i++)
			{
				parameterValues[i] = ((CJa)this.parameters.u(i)).J(r);
			}
		}


		public string k(ChJ thr, Cat context, bool watch, string matching, int pos)
		{
			string returnValue = "";

			try
			{
				//Evaluate the parameters if any
				this.EvaluateParameters(thr);

				if (pos == 2) //Value of attribute
				{
					Cfa colon = Cff.cc(matching);

					if (colon == null)
						throw new Cad("rsb:format", "Attempt to reference the value of an attribute using an invalid" 
							+ " name " + matching, element);

					if (colon.d == true)
					{
						CoS formatter = (this.formatterName == null) ? defaultAttributesFormatter : thr.r(this.formatterName);
						Cat tmp = null;
						// The context is narrowed through Rf with the full reference unless watch
						// is set and both A and any K prefix are "*". In that case the whole
						// context goes to the formatter unchanged.
						if (!watch || ((colon.K != null) && !colon.K.Equals("*")) || !colon.A.Equals("*"))
						{
							tmp = context.Rf(matching, watch);
						}
						else
						{
							tmp = context;
                        }

						returnValue = formatter.RM(new Chd(tmp), this.parameterValues);
					}
					else
					{
						CCx formatter = (this.formatterName == null) ? defaultValueFormatter : thr.Q(this.formatterName);

						//Now get the values
						String expr = colon.K == null ? colon.A : colon.K + ":" + colon.A;
						ObjectList tmpVals = context.OV(expr, watch);

						//Now get from-to from the Array definition
						string[] tmpValsStr = null;
						// Without an array suffix every value is passed on. A null list becomes a
						// single null entry, so the formatter always gets at least one element.
						if (!colon.b)
						{
							if (tmpVals == null)
							{
								tmpValsStr = new string[1];
								tmpValsStr[0] = null;
							}
							else
							{
								tmpValsStr = new string[tmpVals.t()];
								for (int i = 0; i < tmpVals.t(); i++)
								{
									tmpValsStr[i] = (string)tmpVals.u(i);
								}
							}
						}
						else
						{
							// With a suffix exactly one element is passed. For example, with three
							// values, C = 2 gives the second value, C = 4 gives null, and C = -1
							// gives the count "3", which is refused when M is also set.
							if (tmpVals == null || tmpVals.t() < colon.C)
							{
								tmpValsStr = new string[1];
								tmpValsStr[0] = null;
							}
							else
							{
								tmpValsStr = new string[1];
								if (colon.C == -1)
								{
									if (colon.M != null)
									{
										throw new Cad("rsb:format", "Invalid array suffix " + colon.M, this.element);
									}

									tmpValsStr[0] = "" + (tmpVals.t());

								}
								else
									tmpValsStr[0] = (string)tmpVals.u(colon.C - 1);
							}
						}
						returnValue = formatter.Vz(tmpValsStr, parameterValues);
					}
				}
				else if (pos == 3) //Set of attributes
				{
					CoS formatter = (this.formatterName == null) ? defaultAttributesFormatter : thr.r(this.formatterName);
					returnValue = formatter.RM(new Chd(context), this.parameterValues);
				}
				else if (pos == 4) // attribute value of an attribute.
				{
					Cfl formatter = (this.formatterName == null) ? defaultFeedFormatter : thr.p(this.formatterName);
					// The value at matching is used as a key into thr.S, and the result must be a
					// non-empty list of Cat entries. The first entry is formatted with Rj and the
					// parameters, the rest with bN, and bW is appended at the end.
					ObjectList feeds = (ObjectList)thr.S.D(context.m(matching));
					if (feeds == null || (feeds.t() == 0))
						throw new Cad("rsb:format", "No feed url found in :" + matching, this.element);

					returnValue = formatter.Rj(new Chd(((Cat)feeds.u(0))), this.parameterValues);

					for (int i = 1; i < feeds.t(); i++)
					{
						returnValue += formatter.bN(new Chd(((Cat)feeds.u(i))));
					}
					returnValue += formatter.bW();
				}
			}
			catch (Exception x)
			{
				// The error label mirrors the reference. For example, matching x, formatter f and
				// parameters a and b give [ x | f("a", "b") ]; with no formatter name it reads [ x
				// ]("a", "b"). Parameters are evaluated again, and any that fail are shown between
				// FAILED markers.
				string funcName = "[ " + matching;
				bool isDynamic = false;
				if (formatterName == null)
				{
					funcName += " ]";
					isDynamic = true;
				}
				else
				{
					funcName += " | " + formatterName;
				}
				string tmp = "";
				if (this.parameters != null)
				{
					tmp += "(";
					for (int i = 0; i < this.parameters.t(); i++)
					{
						if (i == 0)
						{
							tmp += "\"";
						}
						else
						{
							tmp += ", \"";
						}
						try
						{
							tmp += ((CJa)this.parameters.u(i)).J(thr);
						}
						catch (Exception)
						{
							tmp += " FAILED -> " + this.parameters.u(i).ToString() + " <- FAILED ";
						}

						tmp += "\"";
					}
					tmp += ")";
				}
				funcName += tmp;

				if (!isDynamic)
				{
					funcName += " ]";
				}

				throw new Cad("rsb:format", ("Formatter " + funcName
						+ " failed in the evaluation of " + this.expression.Trim()
						+ ". The error was:\n"
						+ CxP.p(x)), element);
			}

			return returnValue;
		}

		public string F(ChJ thr, string matching)
		{
			try
			{
				//Evaluate the parameters if any
				this.EvaluateParameters(thr);

				CCx formatter = thr.Q(formatterName);

				string[] values = new string[1];
				values[0] = matching;
				return formatter.Vz(values, parameterValues);
			}
			catch (Exception x)
			{
				// When no name was set, the name field itself takes a placeholder label for the
				// message. Parameters are listed one per line, and failures are marked as unable
				// to evaluate.
				if (this.formatterName == null)
				{
					this.formatterName = "[] - ValueOf";
				}
				string tmp = "";
				if (this.parameters != null)
				{
					for (int i = 0; i < this.parameters.t(); i++)
					{
						try
						{
							tmp += "\n";
							tmp += ((CJa)this.parameters.u(i)).J(thr);

						}
						catch (Exception)
						{
							tmp += "Unable to evaluate: " + this.parameters.u(i).ToString();
						}
					}
				}

				throw new Cad("rsb:format", ("Formatter " + this.formatterName
						+ " failed in the evaluation of " + this.expression.Trim()
						+ ". The error was:\n"
						+ CxP.p(x))
						+ "\nValue: " + matching
					+ "\nParameters: " + tmp, element);
			}
		}

		public string m(ChJ r, string matching, string pos)
		{
			object q = null;

			try
			{
				// evaluates the parameters.
				this.EvaluateParameters(r);

				// The class name, pos and parameter values go to r.g, and a null result is
				// returned as an empty string.
				if (matching == null)
					matching = "MelmeTro.RsbOps.RSBFunctions";
				else
					matching = matching + "." + matching;

				q = r.g(matching, pos, this.parameterValues);
				if (q == null)
					return "";
				else
					return q.ToString();
			}
			catch (Exception x)
			{
				string funcName = "[ " + matching + "." + pos;
				string tmp = "";
				if (this.parameters != null)
				{
					tmp += "(";
					for (int i = 0; i < this.parameters.t(); i++)
					{
						if (i == 0)
						{
							tmp += "\"";
						}
						else
						{
							tmp += ", \"";
						}
						try
						{
							tmp += ((CJa)this.parameters.u(i)).J(r);
						}
						catch (Exception)
						{
							tmp += " FAILED -> " + this.parameters.u(i).ToString() + " <- FAILED ";
						}

						tmp += "\"";
					}
					tmp += ")";
				}
				funcName += tmp;
				funcName += " ]";

				throw new Cad("rsb:format", ("Static function " + funcName
						+ " failed in the evaluation of " + this.expression.Trim()
						+ ". The error was:\n"
						+ CxP.p(x)), element);
			}
		}
	}
}
