/*
 * Wraps one parsed statement node together with its source text and a statement-kind tag, and
 * provides the static entry points that turn query text into such wrappers. The parsing entry
 * points first ask Emw.H for a ready result, and only when that returns null do they tokenize with
 * Eqb and parse through Emw.g. The many typed accessors cast the held node with "as", so each
 * returns null when the node is of another kind. U runs a normalization visitor through Q,
 * rethrows fatal normalization errors and logs other failures as warnings.
 */
using System;

namespace eg220n
{
	/// <summary>
	/// This class contains attributes and methods to manage the parsing, validating and
	/// semantic resolving of SQL queries.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal sealed class ERD : Enf
	{

		/// <summary>
		/// Shared by every instance; M(string) and s(string) pass its current value as the cIP, and
		/// V returns it.
		/// </summary>
		private static cIP scopeFactory = null;

		private string ddlQuery;
		private EnZ sqlDefinition;

		/// <summary>
		/// Error recorded against this statement; D stops collecting further statements as soon as
		/// a parsed result reports one through s(), and XS copies the reference into the clone.
		/// </summary>
		public System.Exception eqj = null;

		private EqR type = default(EqR);

		/// <summary>
		/// Takes the kind tag as given instead of deriving it from the node's class, which lets XS
		/// keep the tag unchanged.
		/// </summary>
		public ERD(string ddlQuery, EnZ statement, EqR type)
		{
			this.sqlDefinition = statement;
			this.ddlQuery = ddlQuery;
			this.type = type;
		}

		/// <summary>
		/// Tests the runtime class in a fixed order and the first match wins, so for a class
		/// deriving from two listed types the earlier branch decides. A null statement, or a class
		/// with no branch (Eoc, EoV and EIc have accessors below but no branch, unless they derive
		/// from a listed type), gets UNKNOWN. The source text is left null.
		/// </summary>
		public ERD(EnZ statement)
		{
			sqlDefinition = statement;
			ddlQuery = null;

			if (statement is ERu)
			{
				type = EqR.INSERT;
			}
			else if (statement is ERR)
			{
				type = EqR.SELECT;
			}
			else if (statement is Eob)
			{
				type = EqR.MERGE;
			}
			else if (statement is EoD)
			{
				type = EqR.UPDATE;
			}
			else if (statement is Eqf)
			{
				type = EqR.BATCH;
			}
			else if (statement is EqP)
			{
				type = EqR.CALL;
			}
			else if (statement is ERc)
			{
				type = EqR.REPLACE;
			}
			else if (statement is EIP)
			{
				type = EqR.CREATE;
			}
			else if (statement is EIX)
			{
				type = EqR.EXPLAIN;
			}
			else if (statement is ERq)
			{
				type = EqR.IF;
			}
			else if (statement is EoR)
			{
				type = EqR.REPEAT;
			}
			else if (statement is EoS)
			{
				type = EqR.WHILE;
			}
			else if (statement is ERb)
			{
				type = EqR.GRANT;
			}
			else if (statement is Eom)
			{
				type = EqR.REVOKE;
			}
			else if (statement is ERl)
			{
				type = EqR.LOAD;
			}
			else if (statement is EoP)
			{
				type = EqR.DROP;
			}
			else if (statement is EIf)
			{
				type = EqR.ALTER;
			}
			else if (statement is EoK)
			{
				type = EqR.ALTER_SESSION;
			}
			else if (statement is Eoa)
			{
				type = EqR.RENAME;
			}
			else if (statement is EIR)
			{
				type = EqR.BEGIN_TRANSACTION;
			}
			else if (statement is Eqo)
			{
				type = EqR.ROLLBACK;
			}
			else if (statement is EIK)
			{
				type = EqR.COMMIT;
			}
			else if (statement is EqX)
			{
				type = EqR.SET;
			}
			else if (statement is EIZ)
			{
				type = EqR.USE;
			}
			else
			{
				type = EqR.UNKNOWN;
			}
		}

		public static cIP V()
		{
			return scopeFactory;
		}

		public EnZ R()
		{
			return this.sqlDefinition;
		}

		public string Y()
		{
			return this.ddlQuery;
		}

		public EqR M()
		{
			return type;
		}

		/// <summary>
		/// It determines if it represents a function or a procedure
		/// </summary>
		/// <returns> True if it is a query for a function or a procedure, otherwise it returns False. </returns>
		public bool e()
		{
			// A CREATE tag does not count here; CREATE_PROCEDURE is never assigned by the
			// node-class constructor, so only the three-argument constructor can produce it.
			bool result = EqR.ALTER == type || EqR.DROP == type || EqR.CREATE_PROCEDURE == type;
			return result;
		}

		public System.Exception s()
		{
			return this.eqj;
		}

		/// <summary>
		/// Each typed accessor returns null both when the node is null and when it is of another
		/// class.
		/// </summary>
		public ERR a()
		{
			return this.sqlDefinition as ERR;
		}

		public ERu K()
		{
			return this.sqlDefinition as ERu;
		}

		public EoK x()
		{
			return this.sqlDefinition as EoK;
		}

		public Eoc B()
		{
			return this.sqlDefinition as Eoc;
		}

		public EIR g()
		{
			return this.sqlDefinition as EIR;
		}

		public Eoa dV()
		{
			return this.sqlDefinition as Eoa;
		}

		public Eob dd()
		{
			return this.sqlDefinition as Eob;
		}

		public EoD @do()
		{
			return this.sqlDefinition as EoD;
		}

		public Eqf dR()
		{
			return this.sqlDefinition as Eqf;
		}

		public EqP dJ()
		{
			return this.sqlDefinition as EqP;
		}

		public ERc dY()
		{
			return this.sqlDefinition as ERc;
		}

		public EIP dM()
		{
			return this.sqlDefinition as EIP;
		}

		public ERq de()
		{
			return this.sqlDefinition as ERq;
		}

		public EoR du()
		{
			return this.sqlDefinition as EoR;
		}

		public EoS dh()
		{
			return this.sqlDefinition as EoS;
		}

		public ERl dP()
		{
			return this.sqlDefinition as ERl;
		}

		public EoP ds()
		{
			return this.sqlDefinition as EoP;
		}

		public EIf dF()
		{
			return this.sqlDefinition as EIf;
		}

		public ERb dC()
		{
			return this.sqlDefinition as ERb;
		}

		public EoV da()
		{
			return this.sqlDefinition as EoV;
		}

		public Eom dI()
		{
			return this.sqlDefinition as Eom;
		}

		public Eqo dK()
		{
			return this.sqlDefinition as Eqo;
		}

		public EIK dx()
		{
			return this.sqlDefinition as EIK;
		}

		public EIc dW()
		{
			return this.sqlDefinition as EIc;
		}

		public EIX dl()
		{
			return this.sqlDefinition as EIX;
		}

		public EqX dB()
		{
			return this.sqlDefinition as EqX;
		}

		public object XS()
		{
			// The node is deep-copied through its own XS, while the text, the kind tag and the
			// error reference are shared with the original.
			ERD cc = new ERD(this.ddlQuery, this.sqlDefinition == null ? null : (EnZ)sqlDefinition.XS(), type);
			cc.eqj = eqj;
			return cc;
		}

		/// <summary>
		/// A cXD whose message matches the fatal-normalization text is rethrown with its stack
		/// intact; any other cXD is logged at level 2, and any other exception is logged at level 2
		/// with the EXEC and Normlz tags. When definition.Fl() returns null, a non-fatal failure is
		/// dropped without a trace.
		/// </summary>
		public static void U(ERD statement, cnP definition, cyb controller, EnD visitor)
		{
			try
			{
				statement.Q(visitor, controller);
			}
			catch (cXD exception)
			{
				if (cwn.@is("Fatal error on normalization", exception.f()))
				{
					throw;
				}
				else
				{
					cyG lg = definition.Fl();
					if (null != lg)
					{
						lg.yb(2, "", EVb.e("Warning: {0}", new object[] {cwn.aF(exception)}));
					}
				}
			}
			catch (Exception exception)
			{
				cyG lg = definition.Fl();
				if (null != lg)
				{
					lg.z(2, "[ |Q-Id]\t[EXEC|Normlz] ", EVb.e("Warning: {0}", new object[] {cwn.aF(exception)}), "EXEC", "Normlz");
				}
			}
		}

		public void Q(EnD visitor, cyb controller)
		{
			EVf push = new EVf();

			// The node is replaced by the visitor's result before the error check, so the new node
			// stays in place even when an error is then thrown.
			this.sqlDefinition = push.g(visitor, this.sqlDefinition, controller);

			if (null != push.p())
			{
				throw push.p();
			}
		}

		public static ERD M(string ddlQuery)
		{
			return i(ddlQuery, scopeFactory);
		}

		/// <summary>
		/// Parses one statement from the start of the token stream; the tokenizer receives ps.D()
		/// only when ps is not null.
		/// </summary>
		public static ERD i(string ddlQuery, cIP ps)
		{
			ERD result = Emw.H(ddlQuery, ps);

			if (null != result)
			{
				return result;
			}

			Eqb st = null;

			if (null != ps)
			{
				st = new Eqb(ddlQuery, ps.D());
			}
			else
			{
				st = new Eqb(ddlQuery);
			}

			result = Emw.g(st, ps);

			return result;
		}

		public static ERD[] s(string ddlQuery)
		{
			return D(ddlQuery, scopeFactory);
		}

		/// <summary>
		/// Same shortcut as i, in which case the result holds exactly one element; otherwise
		/// statements are parsed one after another from a single tokenizer.
		/// </summary>
		public static ERD[] D(string ddlQuery, cIP ps)
		{
			EDh<ERD> result = new EDh<ERD>();
			ERD parsed = Emw.H(ddlQuery, ps);

			if (null != parsed)
			{
				result.Add(parsed);
			}
			else
			{
				Eqb st = null;

				if (null != ps)
				{
					st = new Eqb(ddlQuery, ps.D());
				}
				else
				{
					st = new Eqb(ddlQuery);
				}

				while (!st.p())
				{
					EqE nextToken = st.i();

					// Tokens for which j() is true are stepped over with B() rather than parsed;
					// if the stream is already exhausted the loop ends instead.
					if (nextToken.j())
					{
						if (st.p())
						{
							break;
						}

						st.B();
						continue;
					}

					parsed = Emw.g(st, ps);

					// A null parse result is dropped and the loop re-checks the stream.
					if (null == parsed)
					{
						continue;
					}

					result.Add(parsed);

					// Once a statement carries an error, any text after it is not parsed and the
					// array ends with that failing statement.
					if (null != parsed.s())
					{
						break;
					}
				}

				// Reached, for example, when the text holds only tokens skipped above, so the
				// caller gets a tokenizer error instead of an empty array.
				if (0 == result.Xb())
				{
					throw st.Y(EVb.e("Empty statement.", new object[0]));
				}
			}

			return result.R(typeof(ERD));
		}
	}

}
