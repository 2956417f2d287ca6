/*
 * Rewrites a parsed query tree for the target table while recording which secondary indexes its
 * conditions touch. v stores the query kind and hands the query to base.OS. The Ou overrides then
 * reshape conditions (index capture, missing-value handling, pattern translation, literal typing,
 * presence checks), turn column references into attribute paths, and quote table names with an
 * optional index suffix. indexName, indexUsage and indexedConditions fill during that walk, so R,
 * E and g are meaningful only after v.
 */
using System;

namespace dds240O
{
	internal class OAy : XO
	{
		private readonly yk         columns;
		private readonly LCj        table;
		private readonly char       separator;
		/// <summary>
		/// Set by v from query.s(); gtU.H selects fullpath and plain names in the column override.
		/// </summary>
		private gtU                 queryKind;
		/// <summary>
		/// Counts, per index name, how many conditions hit a column that lists that index.
		/// </summary>
		private gUk<string, int>    indexUsage;
		/// <summary>
		/// Either given to the constructor or captured from a SecondaryIndexName condition. When
		/// set, table names are written with it appended.
		/// </summary>
		private string              indexName;
		private bool                trackIndexes;
		private int                 indexedConditions = 0;


		public OAy(LCj table, yk columns, char separator, bool trackIndexes, string indexName)
		{
			this.columns = columns;
			this.table = table;
			this.separator = separator;
			this.trackIndexes = trackIndexes;
			this.indexName = indexName;
			this.indexUsage = new gUk<string, int>();
		}

		public bool v(LzX query)
		{
			queryKind = query.s();
			bool result = base.OS(query);
			return result;
		}

		protected override LAy Ou(LAy node)
		{
			LAy     result;
			// Nodes visited while azx equals LsA.P are dropped by returning null.
			bool    keep = !(azx == LsA.P);
			if (!keep)
			{
				result = null;
			}
			else
			{
				result = base.Ou(node);
			}
			return result;
		}

		protected override Lym Ou(Lym condition)
		{
			Lye         comparison;
			LAP         column;
			LAy         value;
			gtX         literal;
			ggg         columnInfo;
			string[]    indexes;
			int         count;
			Lsy         op;
			Lye         missing;
			LPn         logical;
			Lym         pattern;
			Lye         present;
			// Only comparison conditions (Lye) visited while azx equals LsA.BE are reshaped;
			// everything else goes straight to the base.
			bool        skip = azx != LsA.BE || !(condition is Lye);
			if (!skip)
			{
				comparison = (Lye)condition;
				// The column may sit on either side of the comparison. Whichever side reports Sb()
				// is taken as the value, and the other side as the column.
				column = (LAP)(comparison.g().Sb() ? comparison.C() : comparison.g());
				value = (comparison.g().Sb() ? comparison.g() : comparison.C());
				literal = value.SN();
				columnInfo = (ggg)OAm.n(columns, column.P(), queryKind).d(1);

				// Index counting needs tracking turned on, column metadata found, indexName
				// passing jd.tP and the column's other:index value failing it. Each entry jd.Is
				// splits from that value by "," then gains one use; for example, "a,b" seen twice
				// gives a=2 and b=2.
				skip = !trackIndexes || columnInfo == null || !jd.tP( indexName ) || jd.tP( columnInfo.uj("other:index") );
				if ( !skip )
				{
					indexedConditions++;
					indexes = jd.Is( columnInfo.uj("other:index"), ",");
					foreach ( string index in indexes )
					{
						skip = this.indexUsage.ContainsKey( index );
						if ( !skip )
						{
							this.indexUsage.F( index, 1 );
						}
						else
						{
							count = this.indexUsage.T( index );
							this.indexUsage.F( index, ++count );
						}
					}
				}
				else
				{
					// A column that jd.We matches to SecondaryIndexName is consumed: its literal
					// becomes indexName, and returning null removes the condition from the tree.
					skip = !jd.We(column.P(), "SecondaryIndexName");
					if (!skip)
					{
						indexName = literal.P("");
						return null;
					}
				}

				op = comparison.R();

				// Comparisons using Lsy.CE or Lsy._A against a gtB.V literal are expanded here.
				skip = op != Lsy.CE && op != Lsy._A || literal == null || !(literal.B() == gtB.V);
				if (!skip)
				{
					// For a column whose info reports Z() under Lsy.CE, the condition becomes the
					// constant comparison 1 Lsy.N 2.
					skip = columnInfo == null || !columnInfo.Z() || op != Lsy.CE;
					if (!skip)
					{
						return new Lye(new LPU("1"), Lsy.N, new LPU("2"));
					}
					
					// Otherwise the original comparison is paired with the same operator against a
					// MISSING literal, joined by LPn.R for Lsy.CE and by LPn.P for Lsy._A.
					missing = new Lye(Ou(column), comparison.R(), new gtV(gtB.yI, "MISSING"));

					logical = op == Lsy.CE ? LPn.R : LPn.P;
					return new LyU(base.Ou(condition), logical, missing);
				}
				
				skip = !(op == Lsy.fJ);
				if (!skip)
				{
					// Lsy.fJ comparisons are replaced when TranslateLike recognises the pattern. A
					// null result falls through to the remaining steps.
					pattern = TranslateLike(column, literal.P(""));
					skip = pattern == null;
					if (!skip)
					{
						return pattern;
					}

				}

				skip = columnInfo == null;
				if (!skip)
				{
					// Literal types are aligned to the column's declared type, item by item for
					// LPI lists.
					skip = !(value is LPI);
					if (!skip)
					{
						foreach (LAy item in ((LPI) value).T())
						{
							AlignLiteralType(columnInfo, item);
						}
					}
					else
					{
						AlignLiteralType(columnInfo, value);
					}
				}

				// Adds a companion check (column Lsy._A a gtX.w() literal) joined with LPn.P,
				// unless ContainsCondition already finds an identical comparison in azy.Su().
				present = new Lye(column, Lsy._A, new gtV(gtX.w()));
				skip = !NeedsPresenceCheck(op, comparison.C()) || this.ContainsCondition(azy.Su(), present);
				if (!skip)
				{
					return new LyU(base.Ou(comparison), LPn.P, Ou(present));
				}
			}
			return base.Ou(condition);
		}

		/// <summary>
		/// Only gtV literals change. The column's other:dynamodatatype is turned into a gtB type
		/// through OAH.n and OAm.P, and the literal is rebuilt with that type and the same text
		/// when its current type differs.
		/// </summary>
		private void AlignLiteralType(ggg columnInfo, LAy value)
		{
			gtX     literal;
			int     typeCode;
			gtB     type;
			bool    skip = !(value is gtV);
			if (!skip)
			{
				literal = value.SN();
				typeCode = OAH.n(columnInfo.uj("other:dynamodatatype"));
				type = OAm.P(typeCode);
				skip = literal == null || literal.B() == type;
				if (!skip)
				{
					((gtV) value).v(new gtX(type, literal.P(null)));
				}
			}
		}

		private bool NeedsPresenceCheck(Lsy op, LAy value)
		{
			bool    result;
			// True for Lsy.b against a gtV whose literal fails l(), or for Lsy.aL against an LPI
			// list; false otherwise.
			bool    skip = (op != Lsy.b || !(value is gtV) || ((gtV)value).SN().l()) && (op != Lsy.aL || !(value is LPI));
			if (!skip)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Maps the Fz.m pattern kind to a condition, using the text that Fz.x extracts. Kind N
		/// becomes a gtX.w() comparison and P becomes an Lsy.N string comparison. R becomes
		/// begins_with and cl becomes contains, each tested with Lsy.CE against gtX.o() and tagged
		/// PREDICT TRUE. Any other kind returns null.
		/// </summary>
		private Lym TranslateLike(LAy column, string pattern)
		{
			Fz.u    kind = Fz.m(pattern);
			string  text = Fz.x(pattern);
			string  function;
			Lyk<LAy>        arguments;
			LAz             call;
			gtV             truth;
			Lym             result;
			bool            skip = !(kind == Fz.u.N);
			if (!skip)
			{
				result = new Lye(column, Lsy._A, new gtV(gtX.w()));
			}
			else
			{
				skip = !(kind == Fz.u.P);
				if (!skip)
				{
					result = new Lye(column, Lsy.N, new gtV(gtB.gV, text));
				}
				else
				{
					skip = kind != Fz.u.R && !(kind == Fz.u.cl);
					if (!skip)
					{
						function = "begins_with";
						skip = !(kind == Fz.u.cl);
						if (!skip)
						{
							function = "contains";
						}
						arguments = new Lyk<LAy>();
						arguments.Add(column);
						arguments.Add(new gtV(gtB.gV, text));
						call = new LAz(function, arguments);
						truth = new gtV(gtX.o());
						result = new Lye(call, Lsy.CE, "PREDICT TRUE", truth);
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		private bool ContainsCondition(LAy node, Lye condition)
		{
			Lye     comparison;
			bool    result;
			// Recurses only through LyU nodes joined by LPn.P. Leaf comparisons match on LPF
			// column name via jd.We, on operator, and on literal text via jd.WQ; other node kinds
			// never match.
			bool    candidate = node is LyU && ((LyU) node).T() == LPn.P || node is Lye;
			if (!candidate)
			{
				result = false;
			}
			else
			{
				candidate = !(node is LyU);
				if (!candidate)
				{
					result = this.ContainsCondition(((LyU) node).n(), condition) || this.ContainsCondition(((LyU) node).i(), condition);
				}
				else
				{
					comparison = (Lye) node;
					result = condition.g() is LPF && comparison.g() is LPF && jd.We(((LPF) condition.g()).P(), ((LPF) comparison.g()).P()) && condition.R() == comparison.R() && jd.WQ(condition.SN().P(null), comparison.SN().P(null));
				}
			}
			return result;
		}

		protected override LAP Ou(LAP node)
		{
			string  path;
			LAy     qualifier;
			OkR     lookup;
			ggg     columnInfo;
			OFj     quotedPath, plainPath;
			gtX     literal;
			string  text;
			gC      parser;
			int     start;
			char[]  chars;
			int     i;
			WA      writer;
			LAP     result;
			// Column references become attribute paths. Known columns use other:fullpath under
			// gtU.H and the lookup's first entry otherwise. Unknown names are split by Oyt.T,
			// taking the plain form under gtU.H and the quoted form otherwise.
			bool    skip = !(node is LPF);
			if (!skip)
			{
				qualifier = node.Sq();
				lookup = OAm.n(columns, node.P(), queryKind);
				columnInfo = (ggg) lookup.d(1);
				skip = columnInfo == null;

				if (!skip)
				{
					skip = queryKind != gtU.H;
					if (!skip)
					{
						path = columnInfo.uj("other:fullpath");
					}
					else
					{
						path = (string) lookup.d(0);
					}
				}
				else
				{
					quotedPath = new OFj();
					plainPath = new OFj();
					Oyt.T(node.P(), plainPath, quotedPath, separator);
					skip = queryKind != gtU.H;
					if (!skip)
					{
						path = plainPath.ToString();
					}
					else
					{
						path = quotedPath.ToString();
					}
				}

				skip = node.Sq() == null;
				if (!skip)
				{
					literal = node.k();
					skip = literal == null;
					if (!skip)
					{
						text = literal.P("").Trim();
						// A qualified reference whose literal looks like a JSON object or array
						// ({...} or [{...}]) is rewritten when it parses and the checked /json
						// path is present. It then becomes an OAA holding that JSON re-serialised
						// with single quotes.
						skip = (!text.StartsWith("[{") || !text.EndsWith("}]")) && (!text.StartsWith("{") || !text.EndsWith("}"));
						if (!skip)
						{
							// Any parse or write failure is swallowed, and the reference falls
							// back to a plain LPF path.
							try
							{
								parser = new gC();
								parser.Y(true);
								parser.a(text);
								parser.v();
								skip = !parser.Z("/json/EvdefenJson");
								if (!skip)
								{
									// Finds the first { or [ after position 0; for [{"x":1}],
									// start is 1. When none exists, start stays 0 and the rewrite
									// is skipped.
									start = 0;
									chars = text.ToCharArray();
									for (i = 1; i < chars.Length; i++)
									{
										skip = chars[i] != '{' && chars[i] != '[';
										if (!skip)
										{
											start = i;
											break;
										}
									}
									skip = start == 0;
									if (!skip)
									{
										text = OFI.g(text, start, text.Length - 1);

										writer = new WA();
										writer.T(false);
										writer.Y('\'');
										writer.k(true);
										writer.F("/json", text);

										return new OAA(path, new gtV(gtB.yI, writer.ToString()));
									}
								}
							}
							catch (System.Exception)
							{
							}
						}
					}
				}

				// The rewritten reference keeps the original qualifier.
				result = new LPF(null, path, null, qualifier, false);
			}
			else
			{
				// A document(...) function reference becomes a gtR built from its SA() value.
				skip = !(node is LAz) || !jd.We(node.P(), "document");
				if (!skip)
				{
					result = new gtR(node.SA());
				}
				else
				{
					result = node;
				}
			}
			return result;
		}

		protected override gtt Ou(gtt name)
		{
			string  quoted;
			gtt     result;
			// Table names not flagged YP or Z are quoted. With indexName set the result is
			// "table"<separator>"index", for example "Orders"."ByDate" with separator '.'.
			// Otherwise the name is quoted after passing through Osy.
			bool    skip = name.YP() || name.Z();
			if (!skip)
			{
				skip = jd.tP(indexName);
				if (!skip)
				{
					result = gtt.T("\"" + name.m() + "\"" + separator + "\"" + indexName + "\"").d();
				}
				else
				{
					quoted = "\"" + new Osy(table, separator).P(name.m()).P() + "\"";
					result = gtt.T(quoted).d();
				}
			}
			else
			{
				result = base.Ou(name);
			}
			return result;
		}

		public string R()
		{
			string result = indexName;
			return result;
		}

		public gUk<string, int> E()
		{
			gUk<string, int> result = this.indexUsage;
			return result;
		}

		public int g()
		{
			int result = indexedConditions;
			return result;
		}

		public static LAV dry = new LAV("{0}", "@{0}", true, false, false, false, false, true);
	}
}
