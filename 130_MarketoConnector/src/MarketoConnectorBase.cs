/*
 * Shared state and behaviour for the Marketo connectors: the request, client, writer and parser
 * fields, plus static descriptor fragments that describe connector inputs. As a listener it does
 * work in only two callbacks, and only when their state argument is 1: ProcessResponse passes the
 * received bytes to ResultParser and forwards the parser's output to ResultWriter, and
 * FlushResults calls into ResultWriter. Neither lets a ConnectorException escape; the error is
 * kept in LastError. BuildColumnMap turns the paired colAttributeName and colName inputs into a
 * lookup whose values are lower-cased column names.
 */
using MarketoConnector;
using System;

namespace MarketoConnector
{
	internal class MarketoConnectorBase : CertificateValidator, IHttpListener
	{
		protected internal ExecutionContext Request;

		protected internal HttpRequestClient HttpClient;

		/// <summary>
		/// Used by both FlushResults and ProcessResponse, so it must be assigned before either runs
		/// with state 1; only ConnectorException is caught there, so a null writer would escape.
		/// </summary>
		protected internal ResponseProcessor ResultWriter;

		protected internal JsonResponse RowSet;

		protected internal bool HasPendingResult;

		/// <summary>
		/// The arguments are ignored; of the methods in this class, only FlushResults,
		/// ProcessResponse and BuildColumnMap have bodies.
		/// </summary>
		public void BeginSession(int code, string text)
		{
		}

		public void AddColumnValue(string name, int index, string value)
		{
		}

		public void SetStatusMessage(int code, string message)
		{
		}

		public void FlushResults(int state)
		{
			if (state == 1)
			{
				try
				{
					ResultWriter.F();
				}
				catch (ConnectorException error)
				{
					// The exception is stored, not rethrown, so the failure shows only through
					// LastError.
					LastError = error;
				}
			}
		}

		public void SetErrorText(int code, string text)
		{
		}

		public void SetTableName(string name, string alias)
		{
		}

		public void SetNullFlags(string name, bool[] flags)
		{
		}

		public void WriteBinaryRow(byte[] data, string name, string type, string value, bool[] flags)
		{
		}

		public void SetCursorName(string name)
		{
		}

		public void AddRowFilter(string column, string op, string value, string type, string format, bool enabled)
		{
		}

		public void SetRowLimit(int limit)
		{
		}

		public void AddSortColumn(string name, int index, string direction)
		{
		}

		public void ProcessResponse(int state, long length, int offset, byte[] data)
		{
			if (state == 1)
			{
				try
				{
					// Parsing and writing share one try block, so a ConnectorException from the
					// parser also skips the write.
					ResultParser.d(data);
					ResultWriter.Y(ResultParser.Q());
				}
				catch (ConnectorException error)
				{
					LastError = error;
				}
			}
		}

		protected internal ParameterMap<string, string> BuildColumnMap(ExecutionContext context)
		{
			var map = new ParameterMap<string, string>();
			// Entries are paired by index, so the n-th colAttributeName becomes the key for the
			// n-th colName, lower-cased; for example "Company Name" paired with "Company" maps to
			// "company".
			for (int index = 0; index < context.DW("colAttributeName"); index++)
			{
				map.j(context.BD("colAttributeName", index), context.BD("colName", index).ToLower());
			}
			return map;
		}

		/// <summary>
		/// Created inline, so ProcessResponse can use it without any setup call.
		/// </summary>
		protected internal XmlResultParser ResultParser = new XmlResultParser();

		/// <summary>
		/// Null until a ConnectorException is caught; each later failure overwrites it, and nothing
		/// here clears it.
		/// </summary>
		protected internal ConnectorException LastError = null;

		public static string NamespaceDeclaration = "<ns name=http://www.connector.example/ns?MarketoOps/v1/>";

		/// <summary>
		/// Descriptor inputs for timeout, proxy, firewall and log file settings, written in the
		/// same input element form used in BuildConnectorDescription.
		/// </summary>
		public static string ConnectionInputs = "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>";

		public static string OAuthInputs = "<input name='token' desc='The request token for OAuth.'/><input name='client_id' desc='The client Id.'/><input name='client_secret' desc='The client secret.'/>";
	}
}
