/*
 * Proxy parameters that only carry a host. Every getHost overload returns the host given to the
 * constructor. The port is 0, there are no credentials or stream source, HTTPS-only is off, and
 * exceptions passed to handleException are dropped.
 */
using System;

namespace EvdeFen.ODBC.Workday
{
	internal sealed class CDAppProxySettings : HttpProxyParameters
	{
		private readonly string proxyHost;

		public CDAppProxySettings(string host)
		{
			proxyHost = host;
		}
		public string getHost(string url)
		{
			string value = proxyHost;
			return value;
		}
		public string getHost()
		{
			string value = proxyHost;
			return value;
		}
		public int getPort()
		{
			int value = 0;
			return value;
		}
		public string getUserName()
		{
			string value = null;
			return value;
		}
		public string getPassword()
		{
			string value = null;
			return value;
		}
		public CDStreamSource getSource()
		{
			CDStreamSource value = null;
			return value;
		}
		public void handleException(Exception exception)
		{
		}
		public bool isHttpsOnly()
		{
			bool value = false;
			return value;
		}
	}
}
