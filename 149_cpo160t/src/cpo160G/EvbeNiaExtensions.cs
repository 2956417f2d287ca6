using System;

namespace cpo160g {
	class EvbeNiaExtensions {
		public static void wrapperConn(soT opts, ser wrapperConnOpts) {
			sKo clientConn = (sKo) opts.jG("language.service");
			ser connOpts = clientConn.jq("_connection");
			if(!saj.he(connOpts.GetAttr("ConnectionObject")))
				wrapperConnOpts.SetAttr("connectionobject", connOpts.GetAttr("ConnectionObject"));
			if(!saj.he(connOpts.GetAttr("URL"))) {
				string url = connOpts.GetAttr("URL");
				if(!url.StartsWith("http"))
					url = "http://" + url;
				wrapperConnOpts.SetAttr("URL", url);
			}
			if(!saj.he(connOpts.GetAttr("User")))
				wrapperConnOpts.SetAttr("User", saj.Wr(connOpts.GetAttr("User")));
			if(!saj.he(connOpts.GetAttr("Password")))
				wrapperConnOpts.SetAttr("Password", saj.Wr(connOpts.GetAttr("Password")));
			if(!saj.he(connOpts.GetAttr("AuthScheme")))
				wrapperConnOpts.SetAttr("AuthScheme", connOpts.GetAttr("AuthScheme"));
			if(!saj.he(connOpts.GetAttr("UseHTTPTestFile")))
				wrapperConnOpts.SetAttr("UseHTTPTestFile", connOpts.GetAttr("UseHTTPTestFile"));
			saj.YK(wrapperConnOpts, connOpts);
		}
	}
}
