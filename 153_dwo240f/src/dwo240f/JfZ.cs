using System;
using MelmeTro;

namespace dwo240f
{
	/// <summary>
	/// This object represents an abstract OAuth object.
	/// </summary>
	abstract class JfZ : Jfh
	{
		/// <summary>
		/// This class represents the authentication apps that are supported.
		/// </summary>
		internal enum qm : int
		{

			/// <summary>
			/// Standard OAuth web-based application.
			/// </summary>
			h = 0,

			/// <summary>
			/// OAuth web-based application using a request token URL and scope.
			/// </summary>
			i = 1,

			/// <summary>
			/// OAuth application that loads the SSO connection properties.
			/// </summary>
			j = 3,
		}

		protected internal string y = null;

		protected internal string I = null;

		protected internal string r = null;

		protected internal string k = null;

		protected internal qm s = qm.h;

		protected internal RSBContext dho = null;

		protected internal string w = null;

		protected internal string P = null;

		protected internal bool dhq = false;

		protected internal kE A;

		protected internal RSBItem dhp;

		protected internal string D = Jfs.X;

		/// <summary>
		/// The constructor method for the OAALObject.
		/// </summary>
		protected JfZ()
		{
		}

		/// <summary>
		/// This class will set internal context variables for use during the OAuth process based on the driver configuration and the passed context.
		/// </summary>
		/// <param name="context">The RSBContext object.</param>
		/// <param name="pConfig">The driver configuration.</param>
		/// <param name="pOutput">An output item to store response information.</param>
		public virtual void Ws(RSBContext context, kE pConfig, RSBItem pOutput)
		{
			this.Wg(context, pConfig, pOutput);
			fL();
			if (this.s == qm.j)
			{
				j();
			}
			this.fE();
		}

		/// <summary>
		/// This method will set internal context variables for use during the OAuth process based on the driver configuration and the passed context.
		/// </summary>
		/// <param name="context">The RSBContext object.</param>
		/// <param name="pconfig">The driver configuration</param>
		/// <param name="pOutput">An output item to store response information.</param>
		/// <exception cref="System.Exception">Thrown in the case there is an underlying issue.</exception>
		public virtual void Wg(RSBContext context, kE pconfig, RSBItem pOutput)
		{
			this.dho = context;
			this.A = pconfig;
			this.dhp = pOutput;
			IO.a(pOutput, pconfig);
		}

		/// <summary>
		/// Called to set OAuth variables up for an OAuth flow.
		/// </summary>
		public virtual void fL()
		{
			dhp.SetAttr("useEvdeFenCallback", LA.Gi(dhq));

			if (s == qm.h)
			{
				Jfs.m(this.A, dhp, w, P, D);

				dhp.SetAttr("access_token_url", r);
				dhp.SetAttr("authorize_url", y);
			}
			else if (s == qm.i)
			{
				Jfs.d(this.A, dhp, w, P, D);

				dhp.SetAttr("authorize_url", y);
				dhp.SetAttr("request_token_url", I);
				dhp.SetAttr("access_token_url", r);
				dhp.SetAttr("scope", k);
			}
		}

		/// <summary>
		/// Called after variables are set to load the SSO connection properties into the output item.
		/// </summary>
		public virtual void j()
		{
			U("usesso");
			U("SSOProvider");
			U("SSOLoginUrl");
			U("SSOUser");
			U("SSOPassword");
			try
			{
				JAC ssoProperties = IO.w(this.A.Wu("SSOProperties"));
				JAN it = ssoProperties.H();
				while (it.Tq())
				{
					string key = (string)it.TA();
					string value = (string)ssoProperties.S(key);
					dhp.SetAttr(key, value);
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Used to perform additional processing at the end of the overridden <see cref="Ws(RSBContext, kE, RSBItem)">Ws(RSBContext, kE, RSBItem)</see> methods.. 
		/// </summary>
		public virtual void fE()
		{
		}

		/// <summary>
		/// Loads a config connection property into OAuth.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool U(string config)
		{
			bool result = c(config, false);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool U(string config, string allowed)
		{
			bool result = Q(config, false, allowed);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth, throws a <see cref="System.Exception">Exception</see> if the property is required and not set.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="scope">Whether or not the connection property is required.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool c(string config, bool scope)
		{
			bool result = i(config, scope, null, false);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth, throws a <see cref="System.Exception">Exception</see> if the property is required and not set.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="scope">Whether or not the connection property is required.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool Q(string config, bool scope, string allowed)
		{
			bool result = i(config, scope, allowed, false);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth, throws a <see cref="System.Exception">Exception</see> if the property is required and not set.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="scope">Whether or not the connection property is required.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		/// <param name="projected">Whether or not a trailing '/' should be trimmed from the value.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool i(string config, bool scope, string allowed, bool projected)
		{
			bool result = j(config, scope, allowed, projected, null);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth, throws a <see cref="System.Exception">Exception</see> if the property is required and not set.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="scope">Whether or not the connection property is required.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		/// <param name="projected">Whether or not a trailing '/' should be trimmed from the value.</param>
		/// <param name="def">Default value to use if the config value is not set.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal bool j(string config, bool scope, string allowed, bool projected, string def)
		{
			bool result = i(config, scope, allowed, projected, def, true);
			return result;
		}

		/// <summary>
		/// Loads a config connection property into OAuth, throws a <see cref="System.Exception">Exception</see> if the property is required and not set.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="scope">Whether or not the connection property is required.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		/// <param name="projected">Whether or not a trailing '/' should be trimmed from the value.</param>
		/// <param name="def">Default value to use if the config value is not set.</param>
		/// <param name="useAttrs">Indicates whether requests should check for item attribute field value.</param>
		/// <returns>False if the value is empty or true if the value is set.</returns>
		/// <exception cref="System.Exception">Thrown when there is any underlying exception.</exception>
		protected internal virtual bool i(string config, bool scope, string allowed, bool projected, string def, bool useAttrs)
		{
			bool result = true;
			if (!LA.Gh(this.A.Wu(config)))
			{
				string val = useAttrs && !LA.Gh(dhp.GetAttr(config)) ? dhp.GetAttr(config) : this.A.Wu(config);

				val = Q(val, projected);

				S(config, val, allowed);

				dhp.SetAttr(c(config), val);
			}
			else if (scope && LA.Gh(def))
			{
				throw JYu.Q("500", "{0} connection property is required.", new string[] { config });
			}
			else if (!LA.Gh(def))
			{
				dhp.SetAttr(c(config), def);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sanitizes a URL value if neccessary.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		/// <param name="projected">Whether or not a trailing '/' should be trimmed from the value.</param>
		protected internal virtual string Q(string config, bool projected)
		{
			string str;
			if (!projected)
			{
				str = config;
			}
			else if (config.EndsWith("/"))
			{
				str = JqD.Q(config, 0, config.Length - 1);
			}
			else
			{
				str = config;
			}
			return str;
		}

		/// <summary>
		/// Maps config data to a different name.
		/// </summary>
		/// <param name="config">The connection property to populate.</param>
		protected internal virtual string c(string config)
		{
			var str = config;
			return str;
		}

		/// <summary>
		/// Checks for properties in a connection setting if necessary.
		/// </summary>
		/// <param name="id">The property id of the property.</param>
		/// <param name="value">The passed value on the connection property.</param>
		/// <param name="allowed">Comma-separated list of allowed values for the connection property.</param>
		protected internal static void S(string id, string value, string allowed)
		{
			if (allowed != null)
			{
				bool a = false;
				foreach (string av in LA.NS(allowed, ","))
				{
					a = a || LA.NL(av, value);
				}
				if (!a)
				{
					throw JYu.Q("500", "The specified value: [{0}] is not valid for property: [{1}].", new string[] { value, id });
				}
			}
		}
	}
}
