/*
 * Turns a parsed statement into a REST path plus query string. wJ adds four targets, and UU tries
 * BuildUrl first and falls back to the base class when BuildUrl returns null or empty text. For
 * ETRADE_SELECT, BuildUrl gathers count, a detailFlag and condition parameters into the shared
 * parameters list. The write targets take no condition parameters. FillTemplate puts matching
 * parameters into a template from lKP.j and removes them from the list, and BuildQueryString
 * appends the rest.
 */
using melmetro;
using rsscommon;
using System;
using cy160x;

namespace cy160x
{
	internal class lKS : KG
	{
		public override lHl<string> wJ()
		{
			lHl<string> targets = base.wJ();
			targets.Add("ETRADE_SELECT");
			targets.Add("ETRADE_INSERT");
			targets.Add("ETRADE_UPDATE");
			targets.Add("ETRADE_DELETE");
			lHl<string> result = targets;
			return result;
		}

		public override string UU(string target, jV query)
		{
			// Targets outside the four ETRADE ones give empty text, so the base class handles
			// them.
			string text = this.BuildUrl(target, query);
			bool flag = text != null && text.Length > 0;
			if (!flag)
			{
				text = base.UU(target, query);
			}
			string result = text;
			return result;
		}

		private string BuildUrl(string target, jV query)
		{
			uN statement = query.P.G();
			bool flag = lHR.j(target, "ETRADE_SELECT");
			string result;
			if (flag)
			{
				int count = statement.u;
				flag = count != -1;
				if (flag)
				{
					// statement.u of -1 adds no count parameter.
					this.parameters.Add(new lKS.Parameter("count", count.ToString()));
				}
				// Only the first of these table matches sets detailFlag; a table matching none
				// adds no detailFlag.
				flag = lcK.Qj(statement.H, "quotes");
				if (flag)
				{
					this.parameters.Add(new lKS.Parameter("detailFlag", "ALL"));
				}
				else
				{
					flag = lcK.Qj(statement.H, "fundamentals");
					if (flag)
					{
						this.parameters.Add(new lKS.Parameter("detailFlag", "FUNDAMENTAL"));
					}
					else
					{
						flag = lcK.Qj(statement.H, "intraday");
						if (flag)
						{
							this.parameters.Add(new lKS.Parameter("detailFlag", "INTRADAY"));
						}
						else
						{
							flag = lcK.Qj(statement.H, "options");
							if (flag)
							{
								this.parameters.Add(new lKS.Parameter("detailFlag", "OPTIONS"));
							}
							else
							{
								flag = lcK.Qj(statement.H, "week52");
								if (flag)
								{
									this.parameters.Add(new lKS.Parameter("detailFlag", "WEEK_52"));
								}
							}
						}
					}
				}
				flag = statement.p != null;
				if (flag)
				{
					this.AddConditionParameters(statement.p, query.O);
				}
				// Counts fromDate and toDate parameters. For example, TransactionDate = A together
				// with TransactionDate > B yields two fromDate entries and throws.
				int fromDates = 0;
				int toDates = 0;
				lHV<lKS.Parameter> enumerator = this.parameters.u();
				try
				{
					while (enumerator.MoveNext())
					{
						lKS.Parameter current = enumerator.Current;
						flag = "toDate".Equals(current.Name);
						if (flag)
						{
							toDates++;
						}
						flag = "fromDate".Equals(current.Name);
						if (flag)
						{
							fromDates++;
						}
					}
				}
				finally
				{
					flag = enumerator != null;
					if (flag)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				flag = fromDates <= 1 && toDates <= 1;
				if (!flag)
				{
					throw lKe.t("500", "Begin time and end time cannot be set more than once", new object[0]);
				}
				result = this.FillTemplate(statement.H, "ETRADE_SELECT");
			}
			else
			{
				flag = lHR.j(target, "ETRADE_INSERT");
				if (flag)
				{
					statement = query.P.h();
					result = this.FillTemplate(statement.H, "ETRADE_INSERT");
				}
				else
				{
					flag = lHR.j(target, "ETRADE_UPDATE");
					if (flag)
					{
						statement = query.P.R();
						result = this.FillTemplate(statement.H, "ETRADE_UPDATE");
					}
					else
					{
						flag = lHR.j(target, "ETRADE_DELETE");
						if (flag)
						{
							statement = query.P.u();
							result = this.FillTemplate(statement.H, "ETRADE_DELETE");
						}
						else
						{
							result = "";
						}
					}
				}
			}
			return result;
		}

		private void AddConditionParameters(uQ condition, lHl<jy> values)
		{
			bool flag = !(condition is uj);
			if (flag)
			{
				uu comparison = (uu)condition;
				string column = comparison.Q.K;
				string op = comparison.n;
				string value = lKS.GetConditionValue(comparison, values);
				flag = lcK.Qj(column, "TransactionDate");
				if (flag)
				{
					string format = "MMddyyyy";
					flag = op.Equals("=");
					if (flag)
					{
						// For =, fromDate is formatted after date.f(-1), and toDate after
						// date.f(2) on the same object, so toDate reflects both calls.
						lcS date = lcS.G(value);
						date.f(-1);
						this.parameters.Add(new lKS.Parameter("fromDate", lcK.xB(date.TG(format))));
						date.f(2);
						this.parameters.Add(new lKS.Parameter("toDate", lcK.xB(date.TG(format))));
					}
					else
					{
						flag = op.Equals("<");
						if (flag)
						{
							this.parameters.Add(new lKS.Parameter("toDate", lcK.xB(lcS.G(value).TG(format))));
						}
						else
						{
							flag = op.Equals(">");
							if (flag)
							{
								this.parameters.Add(new lKS.Parameter("fromDate", lcK.xB(lcS.G(value).TG(format))));
							}
							else
							{
								throw lKe.t("500", "Operator {0} not supported", new object[]
								{
									op
								});
							}
						}
					}
				}
				else
				{
					// Columns other than TransactionDate accept only =, and the value is stored
					// under the column name as given.
					flag = !op.Equals("=");
					if (!flag)
					{
						this.parameters.Add(new lKS.Parameter(column, value));
					}
					else
					{
						throw lKe.t("500", "Operator {0} not supported", new object[]
						{
							op
						});
					}
				}
			}
			else
			{
				uj composite = (uj)condition;
				// The left part J is added before the operator check. So a composite whose A is
				// not GP.lj throws only after J's parameters are already in the list.
				this.AddConditionParameters(composite.J, values);
				bool flag2 = composite.A != GP.lj;
				if (flag2)
				{
					throw lKe.t("500", "Operator {0} not supported", new object[]
					{
						composite.A
					});
				}
				this.AddConditionParameters(composite.N, values);
			}
		}

		private static string GetConditionValue(uu comparison, lHl<jy> values)
		{
			string text = "";
			// The literal is used when v.V() is false or no values list exists. Otherwise the
			// named value is looked up, and a missing value gives empty text.
			bool flag = !comparison.v.V() || values == null;
			if (flag)
			{
				text = comparison.v.K;
			}
			else
			{
				jy parameter = jf.R(values, comparison.v.K);
				bool flag2 = parameter != null && parameter.J != null;
				if (flag2)
				{
					text = parameter.J.ToString();
				}
			}
			// Every space is removed, so AB C becomes ABC.
			text = text.Replace(" ", "");
			string result = text;
			return result;
		}

		/// <summary>
		/// Leftover parameters become ?name=value pairs joined by &amp;, for example
		/// ?count=10&amp;detailFlag=ALL. An empty list gives no question mark.
		/// </summary>
		private string BuildQueryString()
		{
			string text = "";
			int count = this.parameters.t();
			bool flag = count > 0;
			if (flag)
			{
				text += "?";
			}
			for (int i = 0; i < count; i++)
			{
				string pair = this.parameters.x(i).Name + "=" + this.parameters.x(i).Value;
				bool flag4 = i == count - 1;
				if (flag4)
				{
					text += pair;
				}
				else
				{
					text = text + pair + "&";
				}
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// Tries each template in order until one has no braces left. A placeholder is the
		/// parameter name lowercased in braces, so parameter Symbol with value ABC turns {symbol}
		/// into ABC.
		/// </summary>
		private string FillTemplate(string table, string target)
		{
			string text = "";
			string[] templates = lKP.j(table, target);
			for (int i = 0; i < templates.Length; i++)
			{
				text = templates[i];
				lHl<lKS.Parameter> used = new lHl<lKS.Parameter>();
				int j = 0;
				while (j < this.parameters.t())
				{
					lKS.Parameter parameter = this.parameters.x(j);
					string placeholder = "{" + parameter.Name.ToLower() + "}";
					bool flag4 = text.IndexOf(placeholder) != -1;
					if (flag4)
					{
						text = text.Replace(placeholder, parameter.Value);
						used.Add(parameter);
						// j does not advance after a removal, because the next parameter shifts
						// into slot j.
						this.parameters.Remove(parameter);
					}
					else
					{
						j++;
					}
				}
				// A fully filled template stops the loop, and its parameters stay removed so they
				// do not repeat in the query string.
				bool flag5 = text.IndexOf('{') == -1 && text.IndexOf('}') == -1;
				if (flag5)
				{
					break;
				}
				// A failed template returns its used parameters to the end of the list, so the
				// next template can use them again.
				lHV<lKS.Parameter> enumerator = used.u();
				try
				{
					while (enumerator.MoveNext())
					{
						lKS.Parameter current = enumerator.Current;
						this.parameters.Add(current);
					}
				}
				finally
				{
					bool flag6 = enumerator != null;
					if (flag6)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			// Remaining braces after the last template throw. If there are no templates at all,
			// text stays empty and only the query string is returned.
			bool flag7 = text.IndexOf('{') != -1 && text.IndexOf('}') != -1;
			if (flag7)
			{
				throw lKe.t("500", "Not enough parameters in the condition", new object[0]);
			}
			string result = text + this.BuildQueryString();
			return result;
		}

		/// <summary>
		/// This list is shared through a build: BuildUrl and AddConditionParameters fill it, and
		/// FillTemplate and BuildQueryString consume it.
		/// </summary>
		public lHl<lKS.Parameter> parameters = new lHl<lKS.Parameter>();

		public sealed class Parameter
		{
			public Parameter(string name, string value)
			{
				this.Name = name;
				this.Value = value;
			}

			public string Name;

			public string Value;
		}
	}
}
