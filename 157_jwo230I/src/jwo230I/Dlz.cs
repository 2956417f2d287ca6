/*
 * Keeps one connection's names, HTTP settings and logger, and shares a static DMH cache across all
 * instances. H stores the values and, when V returns null for the source, has a DMw loader fill
 * the cache. The static V, J and C then read parts of the cached entry for a key.
 */
using System;
using evdefen.util;
namespace jwo230I
{
	class Dlz : DNq
	{
		wD log = null;
		DIw settings = null;
		string name = null;
		string source = null;
		string category = null;
		static DMH cache = new DMH();
		public void H(fbM connection, DIw httpSettings, string schema, string nameValue, string categoryValue, string sourceValue)
		{
			this.name = nameValue;
			this.settings = httpSettings;
			this.category = categoryValue;
			this.log = lP.OD(connection);
			this.source = sourceValue;
			if (Dlz.V(this.source) == null)
			{
				DMw loader = new DMw();
				loader.b(connection, this, Dlz.cache, false);
			}
		}
		public Dc Nx()
		{
			// Each call builds a fresh request from the stored settings and log. H must run first,
			// otherwise both are still null.
			Dc request = new Dc(this.settings, this.log);
			request.I("NONE");
			return request;
		}
		public string TT(string value)
		{
			string result = "";
			return result;
		}
		public string NA()
		{
			string result = this.category;
			return result;
		}
		public string NG()
		{
			string result = this.name;
			return result;
		}
		public string Nq()
		{
			string result = this.source;
			return result;
		}
		public bool NP()
		{
			bool result = false;
			return result;
		}
		public static fgH<string, DMI> V(string key)
		{
			return Dlz.cache.g(key).C();
		}
		public static DfS<DMD> J(string key)
		{
			return Dlz.cache.g(key).l();
		}
		public static DfS<DMD> C(string key)
		{
			return Dlz.cache.g(key).g();
		}
		public void Tw(Exception error)
		{
			// Errors are dropped silently until H has set a logger.
			if (this.log == null)
			{
				return;
			}
			this.log.ux(5, "[Kafka] ", error);
		}
		public int Ni()
		{
			int result = 50;
			return result;
		}
	}
}
