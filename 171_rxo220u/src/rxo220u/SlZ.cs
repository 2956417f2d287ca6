/*
 * Abstract base that turns connection settings into request properties. Ir fixes the order of
 * steps: Iv stores connection C and properties A and runs IV.f, and ct writes mode-specific URLs
 * through SdR for modes Pe.O and Pe.p. Next, b copies SSO settings, but only in mode Pe.x, and cB
 * is an empty hook that runs last. The helpers U, m, f, i, h and d all end in v. v copies one
 * named setting from C into A, optionally checks it against a comma-separated list, trims a
 * trailing slash from URLs and renames it through JP.
 */
using System;

namespace rxo220u
{
	internal abstract class SlZ : Slk
	{
		protected internal string J;

		protected internal string dey;

		protected internal string Q;

		protected internal string w;

		protected internal Xl C;

		protected internal cOA A;

		public virtual void Ir(cef context, Xl connection, cOA properties)
		{
			this.Iv(context, connection, properties);
			this.ct();
			if (this.j == SlZ.Pe.x)
			{
				this.b();
			}
			this.cB();
		}

		public virtual void Iv(cef context, Xl connection, cOA properties)
		{
			this.C = connection;
			this.A = properties;
			IV.f(properties, connection);
		}

		/// <summary>
		/// Writes useEvdeFenCallback from n in every mode; modes other than Pe.O and Pe.p add no
		/// URLs.
		/// </summary>
		public virtual void ct()
		{
			this.A.NI("useEvdeFenCallback", pO.Wk(this.n));
			if (this.j == SlZ.Pe.O)
			{
				SdR.B(this.C, this.A, this.dez, this.t, this.K);
				this.A.NI("access_token_url", this.Q);
				this.A.NI("authorize_url", this.J);
			}
			else if (this.j == SlZ.Pe.p)
			{
				SdR.q(this.C, this.A, this.dez, this.t, this.K);
				this.A.NI("authorize_url", this.J);
				this.A.NI("request_token_url", this.dey);
				this.A.NI("access_token_url", this.Q);
				this.A.NI("scope", this.w);
			}
		}

		public virtual void b()
		{
			this.U("usesso");
			this.U("SSOProvider");
			this.U("SSOLoginUrl");
			this.U("SSOUser");
			this.U("SSOPassword");
			try
			{
				cut ssoProperties = IV.n(this.C.DJ("SSOProperties"));
				cuV enumerator = ssoProperties.K();
				while (enumerator.Ft())
				{
					string key = (string)enumerator.FB();
					string value = (string)ssoProperties.U(key);
					this.A.NI(key, value);
				}
			}
			catch (System.Exception)
			{
			}
		}

		public virtual void cB()
		{
		}

		protected internal bool U(string name)
		{
			return this.f(name, false);
		}

		protected internal bool m(string name, string allowedValues)
		{
			return this.i(name, false, allowedValues);
		}

		protected internal bool f(string name, bool required)
		{
			return this.h(name, required, null, false);
		}

		protected internal bool i(string name, bool required, string allowedValues)
		{
			return this.h(name, required, allowedValues, false);
		}

		protected internal bool h(string name, bool required, string allowedValues, bool isUrl)
		{
			return this.d(name, required, allowedValues, isUrl, null);
		}

		protected internal bool d(string name, bool required, string allowedValues, bool isUrl, string defaultValue)
		{
			return this.v(name, required, allowedValues, isUrl, defaultValue, true);
		}

		/// <summary>
		/// Returns true when a value or a default was written, and false when the setting is absent
		/// and has no default. With preferExisting, a value already in A wins over C's, but only
		/// when C also has the setting. A required setting with neither a value nor a default
		/// throws a 500 error naming it.
		/// </summary>
		protected internal virtual bool v(string name, bool required, string allowedValues, bool isUrl, string defaultValue, bool preferExisting)
		{
			bool result = true;
			if (!pO.YF(this.C.DJ(name)))
			{
				string value = preferExisting && !pO.YF(this.A.MH(name)) ? this.A.MH(name) : this.C.DJ(name);
				value = this.q(value, isUrl);
				SlZ.b(name, value, allowedValues);
				this.A.NI(this.JP(name), value);
			}
			else
			{
				if (required && pO.YF(defaultValue))
				{
					throw SVB.G("500", "{0} connection property is required.", new string[]
					{
						name
					});
				}
				if (!pO.YF(defaultValue))
				{
					this.A.NI(this.JP(name), defaultValue);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Non-URL values, and URLs that do not end in a slash, are returned as given; a URL ending
		/// in a slash is shortened by one character.
		/// </summary>
		protected internal virtual string q(string value, bool isUrl)
		{
			string result;
			if (!isUrl)
			{
				result = value;
			}
			else if (value.EndsWith("/"))
			{
				result = cuZ.m(value, 0, value.Length - 1);
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Virtual hook for the key used in A; the base class keeps the connection's name
		/// unchanged.
		/// </summary>
		protected internal virtual string JP(string name)
		{
			string result = name;
			return result;
		}

		/// <summary>
		/// A null allowedValues accepts any value. Otherwise the value must match one of the
		/// comma-separated options through pO.QN, or a 500 error names the value and the property.
		/// </summary>
		protected internal static void b(string name, string value, string allowedValues)
		{
			if (allowedValues != null)
			{
				bool found = false;
				string[] options = pO.bE(allowedValues, ",");
				for (int index = 0; index < options.Length; index++)
				{
					string option = options[index];
					found = (found || pO.QN(option, value));
				}
				if (!found)
				{
					throw SVB.G("500", "The specified value: [{0}] is not valid for property: [{1}].", new string[]
					{
						value,
						name
					});
				}
			}
		}

		/// <summary>
		/// Mode that chooses the branches in ct and Ir; it starts as Pe.O.
		/// </summary>
		protected internal SlZ.Pe j = SlZ.Pe.O;

		protected internal string dez = null;

		protected internal string t = null;

		protected internal bool n = false;

		protected internal string K = SdR.Y;

		protected internal enum Pe
		{
			O,
			p,
			x = 3
		}
	}
}
