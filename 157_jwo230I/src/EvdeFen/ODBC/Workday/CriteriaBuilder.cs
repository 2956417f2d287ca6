/*
 * Converts a selection's expression tree into a flat list of Wzs criteria, then writes chosen
 * criteria into XML request fragments. Build walks the tree. RiP nodes other than Or recurse into
 * both sides, while an Or discards everything collected. A comparison between an Rkt and an xYQ or
 * an RkA list adds one entry per value, tagged Reference, ReferenceId, Data or Parameter.
 * BuildReference and DataReference match entries to the child columns of a composite request type
 * and emit them through OutputCriteria, whose per-call ordinal map numbers repeated paths.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	class CriteriaBuilder
	{
		private xjF<string, xxY> prompts;
		/// <summary>
		/// Reused by every Build call: it is cleared at the start and returned as the result.
		/// </summary>
		private RCR<Wzs> results;
		private string locale;
		private bool convert;

		public CriteriaBuilder(xjF<string, xxY> prompts, string locale, bool convert)
		{
			this.prompts = prompts;
			this.locale = locale;
			this.convert = convert;
			this.results = new RCR<Wzs>();
		}

		public RCR<Wzs> Build(RzP selection)
		{
			// When prompts.V() is 0, Build returns null and leaves results as it was.
			if (prompts.V() == 0)
			{
				return null;
			}

			this.results.Clear();

			// The walk's boolean result is ignored, so entries added before a false return stay in
			// results.
			WalkCriteriaExpression((RLN)selection.ci());

			return this.results;
		}

		/// <summary>
		/// type is a code chosen by the caller. Codes other than the four handled return value
		/// unchanged, so the default 16 used for non-string prompts passes values through.
		/// </summary>
		private string ApplyLocale(string value, int type, bool toCanonical)
		{
			if (type == 6) // DateTime
			{
				var format = toCanonical ? "yyyy-MM-dd'T'HH:mm:ss.fffffffZ" : "yyyy-MM-dd'T'HH:mm:ss.ffffffzzzz";
				return Mv.C(value, this.locale, this.convert).gO(format);
			}
			else if (type == 5) // Date
			{
				return Mv.C(value, this.locale, this.convert).gO("yyyy-MM-dd");
			}
			else if (type == 17) // Time
			{
				return Mv.C(value, this.locale, this.convert).gO(Wzs.cH);
			}
			else if (type == 3) // Boolean
			{
				return sR.RY(value, false) ? "true" : "false";
			}
			else
			{
				return value;
			}
		}

		private bool WalkCriteriaExpression(RLN expression)
		{
			if (expression is RiP)
			{
				var logical = (RiP)expression;
				// An Or anywhere clears every entry collected so far, including entries from
				// sibling comparisons already walked.
				if (logical.k() == RkB.Or)
				{
					this.results.Clear();
					return false;
				}

				// Both sides are walked before they are combined. The right side therefore still
				// runs, and may add entries, after the left side returns false.
				var r = WalkCriteriaExpression(logical.I());
				var e = WalkCriteriaExpression(logical.x());

				return r && e;
			}
			else if (expression is Rij)
			{
				var comparison = (Rij)expression;

				Rkt column;
				RLN valueExpression;

				if (comparison.n() is Rkt)
				{
					column = (Rkt)comparison.n();
					valueExpression = comparison.f();
				}
				else if (comparison.f() is Rkt)
				{
					column = (Rkt)comparison.f();
					valueExpression = comparison.n();
				}
				else
				{
					return false;
				}

				// The lowercased column name is both the lookup key for the prompt and the key
				// stored in each Wzs.
				string promptName = column.T();
				var key = promptName.ToLower();
				var icd = prompts.Y(key);

				var hasOperator = WiA.f(icd);

				var isStringLike = WiA.w(icd) || WiA.V(icd) || WiA.D(icd);

				var op = comparison.k();

				// Only Equal, In and Like go further. Other operators throw for string-like
				// prompts and are skipped for all other prompts.
				if (op != RNN.Equal && op != RNN.In && op != RNN.Like)
				{
					if (isStringLike)
					{
						throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { promptName, Rij.e(op) });
					}

					return false;
				}

				if (!hasOperator && !isStringLike)
				{
					return false;
				}

				Wzs.cQ field;

				// The kinds are checked in priority order. Parameter is reached only when WiA.D
				// holds and none of WiA.f, WiA.w or WiA.V does, because the check above requires f
				// or a string-like test.
				if (WiA.f(icd))
				{
					field = Wzs.cQ.Reference;
				}
				else if (WiA.w(icd))
				{
					field = Wzs.cQ.ReferenceId;
				}
				else if (WiA.V(icd))
				{
					field = Wzs.cQ.Data;
				}
				else
				{
					field = Wzs.cQ.Parameter;
				}

				// Default for string type.
				int length = 16;

				if (isStringLike)
				{
					length = icd.s();
				}

				// This branch is taken when the Rkt is on the f side and an RkA on the n side.
				// With the Rkt on the n side, a list lands in the else branch and is rejected
				// there because it is not xYQ.
				if (comparison.f() is Rkt && comparison.n() is RkA)
				{
					if (comparison.k() != RNN.In)
					{
						return false;
					}

					var rnode = (RkA)valueExpression;
					if (isStringLike && !sR.RY(icd.KO("other:ismultivalue"), false))
					{
						throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { promptName, Rij.e(op) });
					}

					var values = rnode.P();
					// Each list element adds one entry, all under the same key. An element that is
					// not xYQ stops the walk, but entries for earlier elements remain.
					foreach (RLN rhsExpression in values)
					{
						if (!(rhsExpression is xYQ))
						{
							return false;
						}

						var rhsValue = rhsExpression.cO().R((string)null);
						rhsValue = ApplyLocale(rhsValue, length, false);
						var rhsCanonicalValue = ApplyLocale(rhsValue, length, true);

						this.results.Add(new Wzs(field, key, rhsValue, rhsCanonicalValue));
					}
				}
				else
				{
					if (!(valueExpression is xYQ))
					{
						return false;
					}

					var rnode = (xYQ)valueExpression;

					if (op != RNN.Equal && op != RNN.Like)
					{
						if (!isStringLike)
						{
							return false;
						}

						throw WiL.n("Prompt [{0}] does not support the {1} operator.", new string[] { promptName, Rij.e(op) });
					}

					var name = promptName.ToLower();
					var value = rnode.cO().R((string)null);
					value = ApplyLocale(value, length, false);
					var canonicalValue = ApplyLocale(value, length, true);

					this.results.Add(new Wzs(field, name, value, canonicalValue));
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false for a null list; otherwise returns true as soon as one entry's M equals
		/// type.
		/// </summary>
		public bool Has(RCR<Wzs> criteria, Wzs.cQ type)
		{
			if (criteria == null)
			{
				return false;
			}

			var enumerator = criteria.T();
			try
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.M == type)
					{
						return true;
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

			return false;
		}

		public string BuildReference(xWP prompt, xjF<string, ARt> columns, RCR<Wzs> criteria)
		{
			// Returns null unless the list holds at least one Reference or ReferenceId entry,
			// which also rules out a null list.
			if (!Has(criteria, Wzs.cQ.Reference) &&
				!Has(criteria, Wzs.cQ.ReferenceId))
			{
				return null;
			}

			var incrementLookup = prompt.KO("other:requesttype");
			if (incrementLookup == null)
			{
				return null;
			}

			var sb = new tW();
			sb.T(false);

			var aggregates = new xjF<string, AggregateCriteriaXmlBuilder>();
			var ordinals = new xjF<string, int>();
			var hasCriteria = false;

			var refc = columns.Y(incrementLookup);
			var field = WiA.B(columns, refc);
			// When the result is not ARM, or is an ARM with no child columns, hasCriteria stays
			// false and the method returns null.
			if (field is ARM)
			{
				foreach (ARt icd in ((ARM)field).k)
				{
					hasCriteria = true;
					// index restarts for each child column, so request reference indexes count
					// from 0 per column.
					var index = 0;

					var enumerator = criteria.T();
					try
					{
						while (enumerator.MoveNext())
						{
							var item = enumerator.Current;
							if (item.M != Wzs.cQ.Reference && item.M != Wzs.cQ.ReferenceId)
							{
								continue;
							}

							var prompt2 = this.prompts.Y(item.dtk);
							// A null lookup result fails both matchers, so a criterion whose dtk
							// finds no prompt is skipped.
							if (MatchesXPath(icd, prompt2))
							{
								OutputCriteria(sb, item, prompt2, aggregates, ordinals);
							}
							else if (MatchesRequestRef(icd, prompt2))
							{
								var requestref = prompt2.KO("other:requestref");
								var enumattrvalue = prompt2.KO("other:enumattrvalue");
								// Example: requestref "X" at index 0 writes the enumattrvalue at
								// "bsvc:X[0]/bsvc:ID@bsvc:type" and the criterion value at
								// "bsvc:X[0]/bsvc:ID".
								sb.e("bsvc:" + requestref + "[" + index + "]/bsvc:ID@bsvc:type", enumattrvalue);
								sb.e("bsvc:" + requestref + "[" + index + "]/bsvc:ID", item.k);
								index++;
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
				}
			}

			if (!hasCriteria)
			{
				return null;
			}

			return "<bsvc:Request_References>" +
				sb.ToString() +
				"</bsvc:Request_References>";
		}

		public string DataReference(xWP prompt, xjF<string, ARt> columns, RCR<Wzs> criteria)
		{
			var sb = new tW();
			sb.T(false);

			var typeValue = prompt.KO("other:requesttype");
			if (typeValue == null)
			{
				return null;
			}

			var requestType = columns.Y(typeValue);

			var compositeRequestType = WiA.h(columns, requestType);

			var aggregates = new xjF<string, AggregateCriteriaXmlBuilder>();
			var groupIndices = new xjF<string, int>();

			if (compositeRequestType is ARM)
			{
				foreach (ARt r in ((ARM)compositeRequestType).k)
				{
					var enumerator = criteria.T();
					try
					{
						while (enumerator.MoveNext())
						{
							var item = enumerator.Current;
							if (item.M != Wzs.cQ.Data)
							{
								continue;
							}

							var icd = this.prompts.Y(item.dtk);
							if (!MatchesXPath(r, icd))
							{
								continue;
							}

							OutputCriteria(sb, item, icd, aggregates, groupIndices);
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}

			// Unlike BuildReference, this returns sb.ToString() even when no Data entry matched,
			// never null after the requesttype check.
			return sb.ToString();
		}

		private bool MatchesXPath(ARt column, xxY prompt)
		{
			if (prompt == null)
			{
				return false;
			}

			var xpath = prompt.KO("other:xpath");
			return sR.wr(xpath, "bsvc:" + column.W, false);
		}

		private bool MatchesRequestRef(ARt column, xxY prompt)
		{
			if (prompt == null)
			{
				return false;
			}

			var requestRef = prompt.KO("other:requestref");
			// Case-sensitive string equality; a null requestref gives false.
			return column.W.Equals(requestRef);
		}

		private void OutputCriteria(tW sb, Wzs criteria, xxY prompt, xjF<string, AggregateCriteriaXmlBuilder> aggregates, xjF<string, int> ordinals)
		{
			string path = prompt.KO("other:xpath");
			string typeValue = null;

			// The text after the first '@' is written separately as a bsvc:type attribute.
			// Example: "bsvc:A/bsvc:ID@T" becomes path "bsvc:A/bsvc:ID" with type "T".
			int atPos = path.IndexOf('@');
			if (atPos != -1)
			{
				typeValue = path.Substring(atPos + 1);
				path = path.Substring(0, atPos);
			}

			int ordinal = 0;
			if (ordinals.ContainsKey(path))
			{
				ordinal = ordinals.Y(path);
			}

			// Ordinals are counted per path across the whole calling method. Two criteria on
			// "bsvc:A[x]/bsvc:B" get "bsvc:A[0]/bsvc:B" and then "bsvc:A[1]/bsvc:B". A path
			// without [x] is counted but left unchanged.
			ordinals.j(path, ordinal + 1);
			path = path.Replace("[x]", "[" + ordinal + "]");

			var aggregateType = prompt.KO("other:criteriaaggregatetype");
			var value = criteria.k;

			if (!sR.TV(aggregateType))
			{
				// There is one builder per prompt per call. A second value for the same prompt
				// throws inside AddValue unless the prompt's xpath contains "[x]".
				if (!aggregates.ContainsKey(prompt.C()))
				{
					aggregates.j(prompt.C(), new AggregateCriteriaXmlBuilder(prompt));
				}

				var builder = aggregates.Y(prompt.C());
				builder.AddValue(value);

				var values = builder.GetResultValue();
				var qualifiers = builder.GetResultQualifiers();

				for (int i = 0; i < values.iU(); i++)
				{
					sb.R(path + "[" + i + "]", values.tX(i), false);

					var attrs = qualifiers.tX(i);
					for (int j = 0; j < attrs.Length; j += 2)
					{
						sb.e(path + "[" + i + "]@bsvc:" + attrs[j], attrs[j + 1]);
					}
				}
			}

			// The raw criterion value is written at path whether or not aggregate rows were
			// written.
			sb.e(path, value);

			if (typeValue != null)
			{
				sb.e(path + "@bsvc:type", typeValue);
			}
		}
	}
}
