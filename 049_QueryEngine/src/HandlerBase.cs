/*
 * Five command handlers, each an ICommand built on HandlerBase, check the option values read from
 * a RequestContext2 through Qz, then build a PopCore from that same context and call one operation
 * on it. The checks run in a fixed order, and the first one that fails throws a TimeParseException
 * whose message lists the accepted values. When that happens no PopCore is created. The handlers
 * differ only in which values they require and which PopCore method they call. Three of them then
 * pass a result key and text to HA and call Nb.
 */
namespace QueryEngine
{
	/// <summary>
	/// Has no members, so it adds no state or behaviour to the handlers that derive from it.
	/// </summary>
	internal class HandlerBase
	{
	}

	/// <summary>
	/// Checks the four option values, then calls PopCore.Report and records a fixed success text
	/// under "Status".
	/// </summary>
	internal class TestConnectionHandler : HandlerBase, ICommand
	{
		/// <summary>
		/// Returns an empty string, as GetDescription does in every handler here.
		/// </summary>
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(RequestContext2 rsmd)
		{
			// Each option check passes when yv on the value returns true or when Qn matches one of
			// the listed words; otherwise the exception below is thrown. For example, with sslmode
			// equal to "IMPLICIT" the third operand matches and the chain stops there.
			bool flag = StringUtil.yv(rsmd.Qz("sslmode")) || StringUtil.Qn(rsmd.Qz("sslmode"), "NONE") || StringUtil.Qn(rsmd.Qz("sslmode"), "IMPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "EXPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "AUTO");
			if (!flag)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}
			flag = (StringUtil.yv(rsmd.Qz("firewall_type")) || StringUtil.Qn(rsmd.Qz("firewall_type"), "NONE") || StringUtil.Qn(rsmd.Qz("firewall_type"), "TUNNEL") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS4") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			// Same pattern as the sslmode and firewall_type checks, with TRUE and FALSE as the
			// listed words.
			flag = (StringUtil.yv(rsmd.Qz("showlog")) || StringUtil.Qn(rsmd.Qz("showlog"), "TRUE") || StringUtil.Qn(rsmd.Qz("showlog"), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showlog should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.yv(rsmd.Qz("")) || StringUtil.Qn(rsmd.Qz(""), "TRUE") || StringUtil.Qn(rsmd.Qz(""), "FALSE"));
			bool flag2 = !flag;
			if (flag2)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			// This point is reached only after every check above has passed, so PopCore is built
			// from a context whose listed option values have all been accepted.
			PopCore core = new PopCore(rsmd);
			core.Report();
			// Report is called before this line, so if Report throws, the success status is never
			// recorded and Nb is not called.
			rsmd.HA("Status", "Successfully connected.");
			rsmd.Nb();
		}
	}

	/// <summary>
	/// Runs the same four option checks, then requires "id" before calling PopCore.DeleteMessage
	/// and recording "success" as "true".
	/// </summary>
	internal class ReleaseHandler : HandlerBase, ICommand
	{
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(RequestContext2 rsmd)
		{
			bool flag = StringUtil.yv(rsmd.Qz("sslmode")) || StringUtil.Qn(rsmd.Qz("sslmode"), "NONE") || StringUtil.Qn(rsmd.Qz("sslmode"), "IMPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "EXPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "AUTO");
			if (!flag)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}
			flag = (StringUtil.yv(rsmd.Qz("firewall_type")) || StringUtil.Qn(rsmd.Qz("firewall_type"), "NONE") || StringUtil.Qn(rsmd.Qz("firewall_type"), "TUNNEL") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS4") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			flag = (StringUtil.yv(rsmd.Qz("showlog")) || StringUtil.Qn(rsmd.Qz("showlog"), "TRUE") || StringUtil.Qn(rsmd.Qz("showlog"), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showlog should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.yv(rsmd.Qz("")) || StringUtil.Qn(rsmd.Qz(""), "TRUE") || StringUtil.Qn(rsmd.Qz(""), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			// The flag is the negation of yv on the "id" value, so the handler throws when yv
			// returns true.
			flag = !StringUtil.yv(rsmd.Qz("id"));
			if (!flag)
			{
				throw new TimeParseException("id is required.");
			}
			PopCore core = new PopCore(rsmd);
			core.DeleteMessage();
			// Runs only if DeleteMessage returned without throwing.
			rsmd.HA("success", "true");
			rsmd.Nb();
		}
	}

	/// <summary>
	/// Runs the shared option checks with no required values, then records the string returned by
	/// DisconnectAllSessions under "Status".
	/// </summary>
	internal class StatusHandler : HandlerBase, ICommand
	{
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(RequestContext2 rsmd)
		{
			bool flag = StringUtil.yv(rsmd.Qz("sslmode")) || StringUtil.Qn(rsmd.Qz("sslmode"), "NONE") || StringUtil.Qn(rsmd.Qz("sslmode"), "IMPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "EXPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "AUTO");
			if (!flag)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}
			flag = (StringUtil.yv(rsmd.Qz("firewall_type")) || StringUtil.Qn(rsmd.Qz("firewall_type"), "NONE") || StringUtil.Qn(rsmd.Qz("firewall_type"), "TUNNEL") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS4") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			flag = (StringUtil.yv(rsmd.Qz("showlog")) || StringUtil.Qn(rsmd.Qz("showlog"), "TRUE") || StringUtil.Qn(rsmd.Qz("showlog"), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showlog should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.yv(rsmd.Qz("")) || StringUtil.Qn(rsmd.Qz(""), "TRUE") || StringUtil.Qn(rsmd.Qz(""), "FALSE"));
			bool flag2 = !flag;
			if (flag2)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			PopCore core = new PopCore(rsmd);
			// The text comes from PopCore unchanged and becomes the "Status" value passed to HA.
			string text = core.DisconnectAllSessions();
			rsmd.HA("Status", text);
			rsmd.Nb();
		}
	}

	/// <summary>
	/// Runs the shared option checks, then requires "id", "server", "user" and "password" in that
	/// order before calling PopCore.FetchAttachmentPart.
	/// </summary>
	internal class LoginHandler : HandlerBase, ICommand
	{
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(RequestContext2 rsmd)
		{
			bool flag = StringUtil.yv(rsmd.Qz("sslmode")) || StringUtil.Qn(rsmd.Qz("sslmode"), "NONE") || StringUtil.Qn(rsmd.Qz("sslmode"), "IMPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "EXPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "AUTO");
			if (!flag)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}
			flag = (StringUtil.yv(rsmd.Qz("firewall_type")) || StringUtil.Qn(rsmd.Qz("firewall_type"), "NONE") || StringUtil.Qn(rsmd.Qz("firewall_type"), "TUNNEL") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS4") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			flag = (StringUtil.yv(rsmd.Qz("showlog")) || StringUtil.Qn(rsmd.Qz("showlog"), "TRUE") || StringUtil.Qn(rsmd.Qz("showlog"), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showlog should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.yv(rsmd.Qz("")) || StringUtil.Qn(rsmd.Qz(""), "TRUE") || StringUtil.Qn(rsmd.Qz(""), "FALSE"));
			bool flag2 = !flag;
			if (flag2)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			flag = !StringUtil.yv(rsmd.Qz("id"));
			if (!flag)
			{
				throw new TimeParseException("id is required.");
			}
			// Each required value is checked on its own, so the message names the first one that
			// fails, taken in the order id, server, user, password.
			flag = !StringUtil.yv(rsmd.Qz("server"));
			if (!flag)
			{
				throw new TimeParseException("server is required.");
			}
			flag = !StringUtil.yv(rsmd.Qz("user"));
			if (!flag)
			{
				throw new TimeParseException("user is required.");
			}
			flag = !StringUtil.yv(rsmd.Qz("password"));
			if (!flag)
			{
				throw new TimeParseException("password is required.");
			}
			PopCore core = new PopCore(rsmd);
			// Unlike the Test, Release and Status handlers, no HA or Nb call follows here; the
			// handler ends after this call.
			core.FetchAttachmentPart();
		}
	}

	/// <summary>
	/// Runs the shared option checks, requires "server", "user" and "password" but not "id", then
	/// picks one of two PopCore fetch methods based on "dateafter".
	/// </summary>
	internal class QueryHandler : HandlerBase, ICommand
	{
		public string GetDescription()
		{
			string text = "";
			return text;
		}

		public void Execute(RequestContext2 rsmd)
		{
			bool flag = StringUtil.yv(rsmd.Qz("sslmode")) || StringUtil.Qn(rsmd.Qz("sslmode"), "NONE") || StringUtil.Qn(rsmd.Qz("sslmode"), "IMPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "EXPLICIT") || StringUtil.Qn(rsmd.Qz("sslmode"), "AUTO");
			if (!flag)
			{
				throw new TimeParseException("sslmode should be set to one of these values: NONE,IMPLICIT,EXPLICIT,AUTO");
			}
			flag = (StringUtil.yv(rsmd.Qz("firewall_type")) || StringUtil.Qn(rsmd.Qz("firewall_type"), "NONE") || StringUtil.Qn(rsmd.Qz("firewall_type"), "TUNNEL") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS4") || StringUtil.Qn(rsmd.Qz("firewall_type"), "SOCKS5"));
			if (!flag)
			{
				throw new TimeParseException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
			}
			flag = (StringUtil.yv(rsmd.Qz("showlog")) || StringUtil.Qn(rsmd.Qz("showlog"), "TRUE") || StringUtil.Qn(rsmd.Qz("showlog"), "FALSE"));
			if (!flag)
			{
				throw new TimeParseException("showlog should be set to one of these values: TRUE,FALSE");
			}
			flag = (StringUtil.yv(rsmd.Qz("")) || StringUtil.Qn(rsmd.Qz(""), "TRUE") || StringUtil.Qn(rsmd.Qz(""), "FALSE"));
			bool flag2 = !flag;
			if (flag2)
			{
				throw new TimeParseException("showsslstatus should be set to one of these values: FALSE,TRUE");
			}
			flag = !StringUtil.yv(rsmd.Qz("server"));
			if (!flag)
			{
				throw new TimeParseException("server is required.");
			}
			flag = !StringUtil.yv(rsmd.Qz("user"));
			if (!flag)
			{
				throw new TimeParseException("user is required.");
			}
			flag = !StringUtil.yv(rsmd.Qz("password"));
			if (!flag)
			{
				throw new TimeParseException("password is required.");
			}
			// PopCore is created before "dateafter" is examined, so both branches use the same
			// instance.
			PopCore core = new PopCore(rsmd);
			// The flag is the negation of yv on "dateafter": when yv returns true the flag is
			// false and FetchMessages runs, otherwise FetchByDate runs.
			flag = !StringUtil.yv(rsmd.Qz("dateafter"));
			if (!flag)
			{
				// Taken when yv on "dateafter" returned true.
				core.FetchMessages();
			}
			else
			{
				// Taken when yv on "dateafter" returned false.
				core.FetchByDate();
			}
		}
	}
}
