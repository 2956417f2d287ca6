/*
 * Fills an RSBItem with OAuth, SSO and connection settings, renders filter expressions as
 * SQL-style condition text, runs listing and table or view metadata operations, and adapts
 * streamed characters to delimited readers, file output and document builders. dqG.Qt sets up the
 * item in a fixed order: QP binds the connection and item, ul adds grant-specific OAuth settings
 * through ddW, ua adds SSO settings for access-token mode, and PZ lets subclasses finish. The
 * operation classes share one shape: Exec prepares request state, a subclass hook adds details,
 * and the request is sent with the operation as its own callback, so results come back through
 * FireItem. The ddt subclasses receive setup, character chunks and a final flush through
 * overridden hooks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Transactions;
using System.Web;
using System.Text;
using System.IO;
using MelmeTro;
namespace dwo200f
{
    /// <summary>
    /// Base for connection setup that copies validated connection properties and OAuth settings
    /// onto the item built for a request. p selects the grant handling and defaults to Implicit; X
    /// and B reach ddW as the client id and secret arguments, and Q is the callback used when
    /// neither the item nor the connection gives one.
    /// </summary>
    internal abstract class dqG : dqS
	{
		protected internal string f;
		protected internal string y;
		protected internal string t;
		protected internal string I;
		protected internal ro c;
		protected internal RSBItem U;

		/// <summary>
		/// QP must run first, because ul, ua and PZ all read the c and U fields that it assigns. ua
		/// runs only when p is Access_Token.
		/// </summary>
		public virtual void Qt(RSBContext context, ro connection, RSBItem item)
		{
			QP(context, connection, item);
			ul();
			if (p == dqG.CI.Access_Token)
				ua();
			PZ();
		}

		public virtual void QP(RSBContext context, ro connection, RSBItem item)
		{
			this.c = connection;
			U = item;
			ok.E(item, connection);
		}

		public virtual void ul()
		{
			// Every grant type gets this flag, but only Implicit and Refresh_Token get URLs and
			// tokens. None and Access_Token set nothing more here.
			U.SetAttr("useEvdeFenCallback", Hv.xS(J));
			if (p == dqG.CI.Implicit)
			{
				ddW.q(this.c, U, X, B, Q);
				U.SetAttr("access_token_url", this.t);
				U.SetAttr("authorize_url", f);
			}
			else if (p == dqG.CI.Refresh_Token)
			{
				ddW.E(this.c, U, X, B, Q);
				U.SetAttr("authorize_url", f);
				U.SetAttr("request_token_url", y);
				U.SetAttr("access_token_url", this.t);
				U.SetAttr("scope", this.I);
			}
		}

		public virtual void ua()
		{
			// Each SSO property goes through W with preferItem set, so an item attribute is used
			// only when the connection also has a value for that name.
			tw("usesso");
			tw("SSOProvider");
			tw("SSOLoginUrl");
			tw("SSOUser");
			tw("SSOPassword");
			try
			{
				// Every key parsed from SSOProperties becomes its own item attribute. Any
				// exception is swallowed, so attributes already copied before the failure remain
				// on the item.
				qyj properties = ok.Y(this.c.QC("SSOProperties"));
				qoZ keys = properties.q();
				while (keys.Pn())
				{
					string key = (string)keys.Py();
					string value = (string)properties.b(key);
					U.SetAttr(key, value);
				}
			}
			catch (Exception)
			{
			}
		}

		public virtual void PZ()
		{
		}

		/// <summary>
		/// Start of a chain of overloads, each filling in a default: tw becomes D(name, false),
		/// then m with no allowed list and no slash trimming, then W with no default and preferItem
		/// true. Each returns true when an attribute was written.
		/// </summary>
		protected internal bool tw(string name)
		{
			bool found = D(name, false);
			return found;
		}

		protected internal bool L(string name, string allowed)
		{
			bool found = this.Qu(name, false, allowed);
			return found;
		}

		protected internal bool D(string name, bool required)
		{
			bool found = this.m(name, required, null, false);
			return found;
		}

		protected internal bool Qu(string name, bool required, string allowed)
		{
			bool found = this.m(name, required, allowed, false);
			return found;
		}

		protected internal bool m(string name, bool required, string allowed, bool trimSlash)
		{
			bool found = this.m(name, required, allowed, trimSlash, null);
			return found;
		}

		protected internal bool m(string name, bool required, string allowed, bool trimSlash, string defaultValue)
		{
			bool found = this.W(name, required, allowed, trimSlash, defaultValue, true);
			return found;
		}

		/// <summary>
		/// Decides only from the connection's value whether Hv.xz passes it. If it does not, the
		/// stored value is the item attribute when preferItem is set and Hv.xz is false for that
		/// attribute; otherwise it is the connection value. That value is trimmed, checked against
		/// allowed and stored under tS(name). If the connection value fails the check, a required
		/// property throws error 500, a usable default is stored, or the method returns false and
		/// sets nothing.
		/// </summary>
		protected internal bool W(string name, bool required, string allowed, bool trimSlash, string defaultValue, bool preferItem)
		{
			bool result = true;
			if (!Hv.xz(this.c.QC(name)))
			{
				string value = preferItem && !Hv.xz(U.GetAttr(name)) ? U.GetAttr(name) : this.c.QC(name);
				value = this.m(value, trimSlash);
				dqG.QF(name, value, allowed);
				U.SetAttr(this.tS(name), value);
				return result;
			}
			if (required)
			{
				throw djf.p("500", "{0} connection property is required.", new string [] {name});
			}
			if (!Hv.xz(defaultValue))
			{
				U.SetAttr(this.tS(name), defaultValue);
				return result;
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Removes at most one trailing slash per call, because the check does not repeat. A value
		/// ending in two slashes keeps one of them.
		/// </summary>
		protected internal virtual string m(string value, bool trimSlash)
		{
			string result;
			if (trimSlash)
			{
				if (value.EndsWith("/"))
				{
					result = qyo.b(value, 0, value.Length - 1);
					return result;
				}
			}
			result = value;
			return result;
		}

		/// <summary>
		/// Returns the property name unchanged. Subclasses can override it to store the value under
		/// a different attribute name.
		/// </summary>
		protected internal virtual string tS(string name)
		{
			string result = name;
			return result;
		}

		/// <summary>
		/// A null allowed list skips validation. Otherwise allowed is split on commas through
		/// Hv.DJ, and the value must match at least one option under Hv.of. If none matches, error
		/// 500 is thrown with the value and the property name.
		/// </summary>
		private static void QF(
			string name,
			string value,
			string allowed)
		{
			if (allowed != null)
			{
				bool valid = false;
				string[] options = Hv.DJ(allowed, ",");
				for (int i = 0; i < options.Length; i++)
				{
					string option = options[i];
					valid = valid || Hv.of(option, value);
                }
				if (!valid)
				{
					throw djf.p("500", "The specified value: [{0}] is not valid for property: [{1}].", new string [] {value, name});
				}
            }
		}

		protected internal CI p = CI.Implicit;
		protected internal string X = null;
		protected internal string B = null;
		protected internal bool J = false;
		protected internal string Q = ddW.M;

		protected internal enum CI
		{
			Implicit = 0,
			Refresh_Token = 1,
			None = 2,
			Access_Token = 3
		}
	}

    internal class dqW : dqm
	{
		public dqW()
		{
		}
	}

    /// <summary>
    /// Operation that prepares through tw(context) and the uo hook, then hands the context to ok.r
    /// with an empty map. ul is overridden as empty, so grant-specific OAuth attributes are never
    /// added for this operation.
    /// </summary>
    internal abstract class dqN : dqW, RSBOperation
	{
		public virtual void Exec(RSBContext context)
		{
			tw(context);
			uo();
			ok.r(context, new qpy<string, RSBIterator>(), new object());
		}

		public override void ul()
		{
		}

		public virtual void uo()
		{
		}

		public string Info()
		{
			string info = "";
			return info;
		}
	}

    /// <summary>
    /// Holds one filter condition: the column name, comparison operator, value, column metadata and
    /// a range. Each accessor reads or writes a single field.
    /// </summary>
    internal class dqZ
	{
		public dqZ()
		{
		}

		public dqZ(
			   string columnName,
			   string value,
			   pHq op,
			   pyW columnInfo)
		{
			name = columnName;
			comparison = op;
			filterValue = value;
			column = columnInfo;
		}

		public pyW f()
		{
			pyW result = this.column;
			return result;
		}

		public void r(pyW columnInfo)
		{
			column = columnInfo;
		}

		public string p()
		{
			string result = name;
			return result;
		}

		public void x(string columnName)
		{
			name = columnName;
		}

		public void q(pHq op)
		{
			comparison = op;
		}

		public string q()
		{
			string result = filterValue;
			return result;
		}

		public void k(string value)
		{
			filterValue = value;
		}

		public string U()
		{
			string result = alias;
			return result;
		}

		public pri c()
		{
			pri result = range;
			return result;
		}

		public void Y(pri value)
		{
			range = value;
		}

		private pyW column = null;
		private string name = null;
		private string filterValue = null;
		private pHq comparison = default(pHq);
		private string alias = null;
		private pri range = null;
	}

    /// <summary>
    /// Listing operation. PK records the "/" path, the "get" method, the item's rows@next attribute
    /// in G and the context's PageProvider in w. uj then lets uy adjust state before l receives q,
    /// L and I, and the request is sent with this object as callback.
    /// </summary>
    internal abstract class ddU : dqW, RSBOperation, ddH, RSBCallback
	{
		public virtual void Exec(RSBContext context)
		{
			PK(context);
			uj();
		}

		public virtual void PK(RSBContext context)
		{
			tw(context);
			L = "/";
			I = "get";
			G = this.x.GetAttr("rows@next");
			w = (Np)e.GetObject("PageProvider");
		}

		public virtual void uj()
		{
			uy();
			l.RL(this.q);
			l.Pe(L);
			l.Pd(I);
			this.c(this.cou, this.x, this, l);
		}

		public string Info()
		{
			string info = null;
			return info;
		}

		/// <summary>
		/// Called for each returned item. S counts items before the hooks run, so it includes the
		/// current item when Po, PQ and Pj see it. Only Pj pushes output by default, so an override
		/// that skips e.PushItem drops the row.
		/// </summary>
		public virtual void FireItem(RSBItem item)
		{
			S++;
			Po(item);
			PQ(item);
			Pj(item);
		}

		public virtual void PQ(RSBItem item)
		{
		}

		public virtual void Po(RSBItem item)
		{
		}

		public virtual void Pj(RSBItem item)
		{
			e.PushItem();
		}

		public abstract void uy();

		protected internal int S = 0;
        protected internal string G;
        protected internal Np w = null;
	}

    /// <summary>
    /// Turns a parsed filter expression into condition text. Parts that cannot be expressed are
    /// added to the unsupported list.
    /// </summary>
    internal class ddB
	{
		protected internal readonly Sv p;
		private readonly pUx expression;

		/// <summary>
		/// Returns null when rendering throws RSBException, so callers must handle a null result as
		/// well as text.
		/// </summary>
		public override string ToString()
		{
			try
			{
				return A(expression, false);
			}
			catch (RSBException)
			{
				return null;
			}
		}

		/// <summary>
		/// AND keeps whichever side rendered, so a condition with one unsupported side still
		/// narrows the result. OR and any other operator need both sides, or the whole branch
		/// becomes null. For example, a = 1 AND x, where x cannot be rendered, gives "(a = 1)",
		/// while a = 1 OR x gives null. The negate flag is passed down unchanged to both children
		/// of a binary node.
		/// </summary>
		protected internal virtual string A(pUx expr, bool negate)
		{
			qyl sb = new qyl();
			if (expr is pUW)
			{
				pUW binary = (pUW)expr;
				sb.CZ("(");
				string left = A(binary.N(), negate);
				string right = A(binary.O(), negate);
				pcE op = binary.s();
				if (op == pcE.And)
				{
					if (left != null || right != null)
					{
						if (left == null)
						{
							sb.CZ(right);
						}
						else if (right == null)
						{
							sb.CZ(left);
						}
						else
						{
							sb.CZ(left).CZ(" AND ").CZ(right);
						}
					}
					else
					{
						return null;
					}
				}
				else if (op == pcE.Or)
				{
					if (left != null && right != null)
					{
						sb.CZ(left).CZ(" OR ").CZ(right);
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
				sb.CZ(")");
			}
			else if (expr is pUi)
			{
				// A negation node renders its inner expression with negate set to true. No NOT
				// keyword is written; the negated operators chosen by h carry the meaning.
				string inner = A(((pUi)expr).O(), true);
				if (inner != null)
				{
					sb.CZ(inner);
				}
			}
			else if (expr is pUt)
			{
				// A comparison that W cannot render is recorded as unsupported and adds nothing to
				// the text.
				qyl condition = W((pUt)expr, negate);
				if (condition != null)
				{
					sb.CZ(condition);
				}
				else
				{
					unsupported.Add(new ddo(expr, pSk.Other));
				}
			}
			else
			{
				unsupported.Add(new ddo(expr, pSk.Other));
			}
			// An empty builder becomes null, which the AND and OR handling above treats as "not
			// rendered".
			return ((sb.PX() == 0) ? null : sb.ToString());
		}

		/// <summary>
		/// Writes "column op value" using the column's other:internalname attribute. IS NULL and IS
		/// NOT NULL take no value. If h has no text for the operator, or ok.t does not resolve the
		/// comparison, the method returns null.
		/// </summary>
		protected internal virtual qyl W(pUt comparison, bool negate)
		{
			qyl sb = new qyl();
			pHq op = comparison.N();
			string opText = h(op, negate);
			if (opText != null)
			{
				lr column = new lr();
				lr value = new lr();
				if (ok.t(comparison, column, value, this.p, op, ""))
				{
					string columnName = column.yC().de("other:internalname");
					string valueText = this.N(value, column.yC());
					sb.CZ(columnName).CZ(" ").CZ(opText);
					if (op != pHq.IsNull && op != pHq.IsNotNull)
					{
						sb.CZ(" ").CZ(valueText);
					}
				}
			}
			return ((sb.PX() == 0) ? null : sb);
		}

		/// <summary>
		/// A single value is written alone; a list is written as a comma-separated group in
		/// parentheses. Columns that Y marks are quoted, with embedded apostrophes doubled, so
		/// O'Neil becomes 'O''Neil'. Columns that D marks are first passed through m.
		/// </summary>
		protected internal virtual string N(lr value, pyW column)
		{
			qyl sb = new qyl();
			pjk<string> values = value.yt();
			bool quoted = Y(column);
			bool escape = D(column);
			if (values == null)
			{
				string text = escape ? m(value.yM()) : value.yM();
				sb.CZ((quoted ? "'" : "")).CZ(quoted ? QuoteLiteral(text) : text).CZ((quoted ? "'" : ""));
			}
			else
			{
				sb.CZ("(");
				int i = 0;
				for (i = 0; i < values.dP(); i++)
				{
					string text = escape ? m(values.XM(i)) : values.XM(i);
					if (i != 0)
					{
						sb.CZ(",");
					}
					sb.CZ((quoted ? "'" : "")).CZ(quoted ? QuoteLiteral(text) : text).CZ((quoted ? "'" : ""));
				}
				sb.CZ(")");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Maps each supported operator to its text for both the plain and the negated case. Any
		/// other operator gives null, which leads W to return null.
		/// </summary>
		protected internal static string h(pHq op, bool negate)
		{
			string result;
			if (op == pHq.Equals)
			{
				result = negate ? "<>" : "=";
				return result;
			}
			if (op == pHq.NotEqual)
			{
				result = negate ? "=" : "<>";
				return result;
			}
			if (op == pHq.Greater)
			{
				result = negate ? ">" : "<=";
				return result;
			}
			if (op == pHq.GreaterOrEqual)
			{
				result = negate ? ">=" : "<";
				return result;
			}
			if (op == pHq.Less)
			{
				result = negate ? "<" : ">=";
				return result;
			}
			if (op == pHq.LessOrEqual)
			{
				result = negate ? "<=" : ">";
				return result;
			}
			if (op == pHq.IsNull)
			{
				result = negate ? "IS NOT NULL" : "IS NULL";
				return result;
			}
			if (op == pHq.IsNotNull)
			{
				result = negate ? "IS NULL" : "IS NOT NULL";
				return result;
			}
			if (op == pHq.In)
			{
				result = negate ? "NOT IN" : "IN";
				return result;
			}
			if (op == pHq.NotIn)
			{
				result = negate ? "IN" : "NOT IN";
				return result;
			}
			result = null;
			return result;
		}

		protected internal static bool Y(pyW column)
		{
			// Quoting applies when column.r() is 16, 6 or 5; escaping in D applies only for 6 and
			// 5.
			bool quoted = column.r() == 16 || column.r() == 6 || column.r() == 5;
			return quoted;
		}

		protected internal static string m(string value)
		{
			ax escaper = ax.c(value, false, true);
			string result = escaper.Ka("");
			return result;
		}

		protected internal static bool D(pyW column)
		{
			bool escape = column.r() == 5 || column.r() == 6;
			return escape;
		}

		private static string QuoteLiteral(string text)
		{
			return text == null ? null : text.Replace("'", "''");
		}

		private pjk<ddo> unsupported;
	}

    /// <summary>
    /// Table-listing operation that runs only when ok.Fn accepts the context. After the un request
    /// completes, ud emits one TABLE row for each entry in N.
    /// </summary>
    internal abstract class ddS : dqW, RSBOperation, RSBCallback
	{
		public virtual void Exec(RSBContext context)
		{
			bool supported = ok.Fn(context);
			if (supported)
			{
				PQ(context);
				un();
				ud();
			}
		}

		public virtual void PQ(RSBContext context)
		{
			base.tw(context);
			I = "get";
			L = "/";
		}

		public virtual void un()
		{
			uX();
			l.RL(this.q);
			l.Pe(L);
			l.Pd(I);
			this.c(this.cou, this.x, this, l);
		}

		public virtual void ud()
		{
			// A missing schema or catalog is filled from coq before output, so each row carries
			// both names. Each table's extra properties from ud() become more output columns
			// before the row is pushed.
			foreach (dda table in N)
			{
				if (Hv.xz(table.un()))
				{
					table.PK(coq.QM());
				}
				if (Hv.xz(table.uX()))
				{
					table.PQ(coq.Qe());
				}
				e.SetOutput("BaseCatalogName", table.uX());
				e.SetOutput("BaseSchemaName", table.un());
				e.SetOutput("TableName", table.uj());
				e.SetOutput("Description", table.uy());
				e.SetOutput("TableType", "TABLE");
				qoZ keys = table.ud().q();
				while (keys.Pn())
				{
					string key = (string)keys.Py();
					e.SetOutput(key, (string)table.ud().b(key));
				}
				e.PushItem();
			}
		}

		public string Info()
		{
			string info = null;
			return info;
		}

		public abstract void uX();

		public abstract void FireItem(RSBItem item);

		protected internal pjk<dda> N = new pjk<dda>();
	}

    /// <summary>
    /// View-listing counterpart of ddS. It is gated by ok.Fp and emits one row per entry in S with
    /// TableType VIEW.
    /// </summary>
    internal abstract class ddG : dqW, RSBOperation, RSBCallback, ddH
	{
		public virtual void Exec(RSBContext context)
		{
			bool supported = ok.Fp(context);
			if (supported)
			{
				PK(context);
				uj();
				un();
			}
		}

		public virtual void PK(RSBContext context)
		{
			base.tw(context);
			I = "get";
			L = "/";
		}

		public virtual void uj()
		{
			uy();
			l.RL(this.q);
			l.Pe(L);
			l.Pd(I);
			this.c(this.cou, this.x, this, l);
		}

		public string Info()
		{
			string info = null;
			return info;
		}

		public virtual void un()
		{
			foreach (dda view in S)
			{
				if (Hv.xz(view.un()))
				{
					view.PK(coq.QM());
				}
				if (Hv.xz(view.uX()))
				{
					view.PQ(coq.Qe());
				}
				e.SetOutput("BaseCatalogName", view.uX());
				e.SetOutput("BaseSchemaName", view.un());
				e.SetOutput("TableName", view.uj());
				e.SetOutput("Description", view.uy());
				e.SetOutput("TableType", "VIEW");
				qoZ keys = view.ud().q();
				while (keys.Pn())
				{
					string key = (string)keys.Py();
					e.SetOutput(key, (string)view.ud().b(key));
				}
				e.PushItem();
			}
		}

		public abstract void uy();

		public abstract void FireItem(RSBItem item);

		protected internal IList<dda> S = new pjk<dda>();
	}

    /// <summary>
    /// Static helpers that copy OAuth settings from the connection and item onto the item.
    /// </summary>
    internal class ddW
	{
		public ddW()
		{
		}

		/// <summary>
		/// Sets up the version 1.0 flow. The token and token secret come from the connection
		/// property, or from its _persist_ variant when Hv.xz is true for the first.
		/// </summary>
		public static void E(ro connection, RSBItem item, string clientId, string clientSecret, string callbackUrl)
		{
			item.SetAttr("version", "1.0");
			string tokenSecret = connection.QC("oauthaccesstokensecret");
			if (Hv.xz(tokenSecret))
			{
				tokenSecret = connection.QC("_persist_oauthaccesstokensecret");
			}
			item.SetAttr("token_secret", tokenSecret);
			string token = connection.QC("oauthaccesstoken");
			if (Hv.xz(token))
			{
				token = connection.QC("_persist_oauthaccesstoken");
			}
			item.SetAttr("token", token);
			ddW.N(connection, item, clientId, clientSecret, callbackUrl);
		}

		public static void J(ro connection, RSBItem item, string clientId, string clientSecret)
		{
			ddW.q(connection, item, clientId, clientSecret, ddW.M);
		}

		/// <summary>
		/// Sets up the version 2.0 flow. For the access and refresh tokens, the item's attribute
		/// takes precedence over the connection's property.
		/// </summary>
		public static void q(ro connection, RSBItem item, string clientId, string clientSecret, string callbackUrl)
		{
			if (!Hv.xz(item.GetAttr("OAuthAccessToken")))
			{
				item.SetAttr("token", item.GetAttr("OAuthAccessToken"));
			}
			else if (!Hv.xz(connection.QC("OAuthAccessToken")))
			{
				item.SetAttr("token", connection.QC("OAuthAccessToken"));
			}
			if (!Hv.xz(item.GetAttr("OAuthRefreshToken")))
			{
				item.SetAttr("refresh_token", item.GetAttr("OAuthRefreshToken"));
			}
			else if (!Hv.xz(connection.QC("OAuthRefreshToken")))
			{
				item.SetAttr("refresh_token", connection.QC("OAuthRefreshToken"));
			}
			item.SetAttr("version", "2.0");
			ddW.N(connection, item, clientId, clientSecret, callbackUrl);
		}

		/// <summary>
		/// encryptedId and encryptedSecret are decoded with Uk.m and the fixed key only when
		/// encryptedId passes Hv.xz as false. A decoding failure becomes an RSBException. The
		/// callback URL comes from the item's CallbackUrl, then the connection's, then the
		/// callbackUrl argument. Client credentials on the connection override the decoded pair,
		/// and the decoded pair is used only when both connection values are absent.
		/// </summary>
		public static void N(ro connection, RSBItem item, string encryptedId, string encryptedSecret, string callbackUrl)
		{
			byte[] key = Encoding.UTF8.GetBytes("OAUTH_KEY_PLACEHOLDER");
			string clientId = "";
			string clientSecret = "";
			if (!Hv.xz(encryptedId))
			{
				try
				{
					clientId = Hv.bo(Uk.m(Hv.bo(key), encryptedId));
					clientSecret = Hv.bo(Uk.m(Hv.bo(key), encryptedSecret));
				}
				catch (Exception ex)
				{
					throw new RSBException("", Hv.bi(ex));
				}
			}
			if (Hv.xz(item.GetAttr("scope")) && !Hv.xz(connection.QC("scope")))
			{
				item.SetAttr("scope", connection.QC("scope"));
			}
			if (!Hv.xz(connection.QC("OAuthLaunchBrowserCmd")))
			{
				item.SetAttr("launch_browser_cmd", connection.QC("OAuthLaunchBrowserCmd"));
			}
			if (!Hv.xz(item.GetAttr("CallbackUrl")))
			{
				item.SetAttr("callback_url", item.GetAttr("CallbackUrl"));
			}
			else if (!Hv.xz(connection.QC("CallbackUrl")))
			{
				item.SetAttr("callback_url", connection.QC("CallbackUrl"));
			}
			else
			{
				item.SetAttr("callback_url", callbackUrl);
			}
			if (!Hv.xz(connection.QC("oauthclientid")))
			{
				item.SetAttr("client_id", connection.QC("oauthclientid"));
			}
			if (!Hv.xz(connection.QC("oauthclientsecret")))
			{
				item.SetAttr("client_secret", connection.QC("oauthclientsecret"));
			}
			if (Hv.xz(connection.QC("oauthclientid")) && Hv.xz(connection.QC("oauthclientsecret")))
			{
				item.SetAttr("client_id", clientId);
				item.SetAttr("client_secret", clientSecret);
				item.SetAttr("IsEvdeFenOAuth", "true");
				// With the built-in credentials and this flag on, the chosen callback is moved
				// into state and a fixed callback URL replaces it.
				if (Hv.ol(item.GetAttr("UseEvdeFenCallback"), false))
				{
					item.SetAttr("state", item.GetAttr("callback_url"));
					item.SetAttr("callback_url", "https://oauth.vendor.example/oauth/");
				}
			}
			if (!Hv.xz(connection.QC("")))
			{
				item.SetAttr("authscheme", connection.QC(""));
			}
			ddW.U(connection, item);
		}

		/// <summary>
		/// Copies the JWT settings that are present. Setting a certificate forces oauth_use_jwt to
		/// true, even if oauthusejwt was set otherwise, because that step runs later.
		/// </summary>
		public static void U(ro connection, RSBItem item)
		{
			if (!Hv.xz(connection.QC("oauthusejwt")))
			{
				item.SetAttr("oauth_use_jwt", connection.QC("oauthusejwt"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTIssuer")))
			{
				item.SetAttr("jwt_issuer", connection.QC("OAuthJWTIssuer"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTSubject")))
			{
				item.SetAttr("jwt_subject", connection.QC("OAuthJWTSubject"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTValidityTime")))
			{
				item.SetAttr("jwt_validity_time", connection.QC("OAuthJWTValidityTime"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTCertType")))
			{
				item.SetAttr("jwt_cert_store_type", connection.QC("OAuthJWTCertType"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTCert")))
			{
				item.SetAttr("jwt_cert_store", connection.QC("OAuthJWTCert"));
				item.SetAttr("oauth_use_jwt", "true");
			}
			if (!Hv.xz(connection.QC("OAuthJWTCertPassword")))
			{
				item.SetAttr("jwt_cert_store_password", connection.QC("OAuthJWTCertPassword"));
			}
			if (!Hv.xz(connection.QC("OAuthJWTCertSubject")))
			{
				item.SetAttr("jwt_cert_subject", connection.QC("OAuthJWTCertSubject"));
			}
		}

		/// <summary>
		/// Copies token response fields to their OAuth names and clears the matching ggl:
		/// attributes.
		/// </summary>
		public static void Y(RSBItem item)
		{
			if (!Hv.xz(item.GetAttr("authtoken")))
			{
				item.SetAttr("OAuthAccessToken", item.GetAttr("authtoken"));
				item.ClearAttrs("ggl:authtoken");
			}
			if (!Hv.xz(item.GetAttr("refresh_token")))
			{
				item.SetAttr("OAuthRefreshToken", item.GetAttr("refresh_token"));
				item.ClearAttrs("ggl:refresh_token");
			}
			if (!Hv.xz(item.GetAttr("expires_in")))
			{
				item.SetAttr("ExpiresIn", item.GetAttr("expires_in"));
				item.ClearAttrs("ggl:expires_in");
			}
			if (!Hv.xz(item.GetAttr("url")))
			{
				item.SetAttr("URL", item.GetAttr("url"));
				item.ClearAttrs("ggl:url");
			}
		}

		
		/// <summary>
		/// Maps option attributes to request fields, upper-casing mode, prompt, response type and
		/// access type. When qyo.U matches authmode with APP, access_type is set to OFFLINE even if
		/// AccessType gave another value. callback_url takes precedence over CallbackURL, and
		/// refresh_token over OAuthRefreshToken.
		/// </summary>
		public static void U(RSBItem item)
		{
			if (!Hv.xz(item.GetAttr("AuthMode")))
			{
				item.SetAttr("authmode", item.GetAttr("AuthMode").ToUpper());
			}
			if (!Hv.xz(item.GetAttr("Scope")))
			{
				item.SetAttr("scope", item.GetAttr("Scope"));
			}
			if (!Hv.xz(item.GetAttr("callback_url")))
			{
				item.SetAttr("redirect_uri", item.GetAttr("callback_url"));
			}
			else if (!Hv.xz(item.GetAttr("CallbackURL")))
			{
				item.SetAttr("redirect_uri", item.GetAttr("CallbackURL"));
			}
			if (!Hv.xz(item.GetAttr("Prompt")))
			{
				item.SetAttr("prompt", item.GetAttr("Prompt").ToUpper());
			}
			if (!Hv.xz(item.GetAttr("ResponseType")))
			{
				item.SetAttr("response_type", item.GetAttr("ResponseType").ToUpper());
			}
			if (!Hv.xz(item.GetAttr("AccessType")))
			{
				item.SetAttr("access_type", item.GetAttr("AccessType").ToUpper());
			}
			if (!Hv.xz(item.GetAttr("authmode")))
			{
				string authMode = item.GetAttr("authmode");
				if (qyo.U(authMode, "APP"))
				{
					item.SetAttr("access_type", "OFFLINE");
				}
			}
			if (!Hv.xz(item.GetAttr("refresh_token")))
			{
				item.SetAttr("refreshToken", item.GetAttr("refresh_token"));
			}
			else if (!Hv.xz(item.GetAttr("OAuthRefreshToken")))
			{
				item.SetAttr("refreshToken", item.GetAttr("OAuthRefreshToken"));
			}
			if (!Hv.xz(item.GetAttr("Verifier")))
			{
				item.SetAttr("code", item.GetAttr("Verifier"));
			}
		}

		public static string M = "http://localhost:33333";
	}
}
namespace dwo200f
{
    /// <summary>
    /// Parses delimited text with one UU reader, which Po creates on its first call and keeps for
    /// later calls.
    /// </summary>
    internal class ddN : ddt
    {
        private UU reader = null;

        public override void PQ(string text)
        {
        }

        public override void Po(RSBContext context)
        {
            // Defaults are a comma delimiter, no space trimming, a double-quote quote character, a
            // NUL escape character and skipping comments at the start. A QuoteChar of NONE turns
            // quoting off by setting it to NUL.
            string delimiter = Hv.om(context.GetInput("Delimiter"), ",");
            bool trimSpaces = Hv.ol(context.GetInput("TrimSpaces"), false);
            string rowDelimiter = context.GetInput("RowDelimiter");
            string quoteChar = Hv.om(context.GetInput("QuoteChar"), "\"");
            string escapeChar = Hv.om(context.GetInput("QuoteEscapeChar"), "\0");
            bool ignoreComments = Hv.ol(context.GetInput("IgnoreCommentsAtStartOfFile"), true);

            if (Hv.of(Hv.om(context.GetInput("QuoteChar"), "\""), "NONE"))
            {
                quoteChar = "\0";
            }

            if (reader == null)
            {
                reader = new UU(new Ua(context), delimiter, trimSpaces, rowDelimiter);
                reader.U(ignoreComments);
                reader.T(quoteChar[0]);
                reader.W(escapeChar[0]);
            }
        }

        public override void Pj(object value)
        {
            if (value is Uj)
            {
                reader.s((Uj)value);
            }
        }

        public override void uX()
        {
        }

        public override void Qu(char[] buffer, int offset, int count)
        {
            reader.g(buffer, offset, count);
        }

        /// <summary>
        /// Any failure in the reader's final step is rethrown as an RSBException with code 300.
        /// </summary>
        public override void ud()
        {
            try
            {
                reader.B();
            }
            catch (Exception ex)
            {
                throw new RSBException("300", Hv.bi(ex), ex);
            }
        }
    }

    /// <summary>
    /// Writes each character chunk to the output opened from path and also feeds it to a. Each
    /// chunk is converted with the current encoding, so a Pd call affects only chunks written after
    /// it.
    /// </summary>
    internal class ddZ : ddt
    {
        private daZ output = null;
        protected internal HU a = new HU();
        private string encoding = "utf-8";

        public ddZ(RSBContext context, string path) : base(context)
        {
            try
            {
                this.output = dHd.Y(path, true);
            }
            catch (FileNotFoundException ex)
            {
                // A missing file is rethrown as Hk.
                throw new Hk(ex);
            }
        }

        public void Pd(string charset)
        {
            encoding = charset;
            a.A(charset);
        }

        public override void PQ(string text)
        {
        }

        public override void Po(RSBContext context)
        {
        }

        public override void Pj(object value)
        {
        }

        public override void uX()
        {
        }

        public override void Qu(char[] buffer, int offset, int count)
        {
            output.Pt(Hv.Aq(new string(buffer, offset, count), encoding));
            a.r(Hv.Aq(new string(buffer, offset, count), encoding));
        }
        public override void ud()
        {
            try
            {
                output.ny();
            }
            catch (IOException ex)
            {
                throw new RSBException("500", Hv.bi(ex), ex);
            }
        }
    }

    /// <summary>
    /// Feeds characters into a dZ builder. Po creates the builder only if none exists, so it is
    /// reused across later calls.
    /// </summary>
    internal class djH : ddt
    {
        public djH()
        {
        }

        public djH(RSBContext context) : base(context)
        {
        }

        public override void un()
        {

            base.un();
            I.bA(cpw);
        }

        public override void PQ(string text)
        {
            I.p(text);
        }

        public override void Po(RSBContext context)
        {
            b(context);
            if (I == null)
            {
                I = new dZ(context);
            }
            K.p(this.N);

        }

        public override void Pj(object value)
        {
            if (value != null && value is dr)
            {
                ((di)I).N((dB)value);
            }
        }

        /// <summary>
        /// Each entry of M is added to v before v is passed to I, so entries in M are included with
        /// v's values.
        /// </summary>
        public override void uX()
        {
			I.aM(K);
			if (M.E() > 0)
			{
				qoZ keys = M.q();
				while (keys.Pn())
				{
					string key = (string)keys.Py();
					string value = (string)M.b(key);
					this.v.q(key, value);
				}
			}
			I.aV(this.v);
		}

        public override void Qu(char[] buffer, int offset, int count)
        {
            I.r(buffer, offset, count);
        }

        public override void ud()
        {
            if (I != null)
            {
                I.T();
            }
        }

        public override string ue()
        {
            string result = I.m();
            return result;
        }
        public dZ I = null;
    }

    /// <summary>
    /// Chooses its builder on the first Po call: di when M is empty, otherwise dZ, which is then
    /// also given M.
    /// </summary>
    internal class djU : ddt
    {
        public djU()
        {
        }

        public djU(RSBContext context) : base(context)
        {
        }

        public override void un()
        {
            base.un();
            e.bA(cpw);
        }

        public override void PQ(string text)
        {
            e.p(text);
        }

        public override void Po(RSBContext context)
        {
            b(context);
            if (e == null)
            {
                if (M.E() == 0)
                {
                    e = new di(context);
                }
                else
                {
                    e = new dZ(context);
                }
            }
            K.p(this.N);
            if (M.E() > 0)
            {
                e.aV(M);
            }
        }

        public override void Pj(object value)
        {
            if (value != null && value is dr)
            {
                e.N((dB)value);
            }
        }

        public override void uX()
        {
            e.aM(K);
            // v is passed after K, and Po has already passed M when it had entries.
            e.aV(this.v);
        }

        public override void Qu(char[] buffer, int offset, int count)
        {
            e.r(buffer, offset, count);
        }

        public override void ud()
        {
            if (e != null)
            {
                e.T();
            }
        }

        public override string ue()
        {
            string result = e.m();
            return result;
        }
        public di e = null;
    }
}
