/*
 * Holds connection settings for loading service schema metadata and gives static lookups of cached
 * elements, messages and port types by key. F must run first: it records the source name, identity
 * and connection key, derives the cache key, and runs an MfW generator with this object only when
 * nothing is cached under that key. WE writes errors to the log file only at verbosity 5 or more.
 */
using System;

namespace jwo220B
{

	internal class Mrx : MrI
	{
		private JGI properties = null;
		private JID identity = null;
		private String connectionKey = null;
		private String sourceName = null;
		private String explicitKey = null;
		private String cacheKey = null;
		private String metadataFolder = null;

		public void F(JGI properties, oC connection, String name, JID identity, String key)
		{
			this.sourceName = name;
			explicitKey = key;
			this.identity = identity;
			this.properties = properties;
			connectionKey = MrN.X(connection);
			metadataFolder = connection.MN("metadatafolder");
			// With no explicit key, source "S" and connection key "C" give the cache key "S | C".
			cacheKey = tx.hB(explicitKey) ? this.sourceName + " | " + connectionKey : explicitKey;
			if (k(cacheKey) == null) {
				MfW generator = new MfW();
				generator.F(properties, this, false);
			}
		}

		public MD bN()
		{
			MD descriptor = new MD(identity);
			descriptor.Sh("NONE");
			return descriptor;
		}

		public String Wh(String name)
		{
			String result = "";
			return result;
		}

		public String bP()
		{
			String folder = metadataFolder;
			return folder;
		}

		public String ba()
		{
			String key;
			if (tx.hB(explicitKey)) {
				// Unlike the cache key, the key here is built with Moq.F when there is no explicit
				// key.
				key = Moq.F(sourceName, connectionKey);
			} else {
				key = explicitKey;
			}
			return key;
		}

		public String bf()
		{
			String key = cacheKey;
			return key;
		}

		public bool bW()
		{
			bool result = false;
			return result;
		}

		public static JSY<String, MfC> k(String key)
		{
			JSY<String, MfC> elements = MfP.z(key);
			return elements;
		}

		public static JhS<Mff> B(String key)
		{
			JhS<Mff> messages = MfW.X(key);
			return messages;
		}

		public static JhS<Mff> v(String key)
		{
			JhS<Mff> portTypes = MfW.p(key);
			return portTypes;
		}

		public void WE(System.Exception error)
		{
			// Verbosity falls back to 1 when unset, and any failure while logging is swallowed, so
			// WE never throws.
			try {
				String logFile = properties.aM("logfile");
				int verbosity = tx.Ys(properties.aM("verbosity"), 1);
				if (!tx.hB(logFile) && verbosity >= 5) {
					UP.w(logFile).O(verbosity, tx.Lj(error));
				}
			}
			catch (System.Exception) {
			}
		}

		public int bo()
		{
			int result = 46;
			return result;
		}
	}
}
