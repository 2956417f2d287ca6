/*
 * Maps iSY client types to client classes. T builds an inA for Default or an iLB for Extended. j
 * tells whether an existing client fits a type: Default accepts any client, Extended only an iLB.
 * Any other type throws in both methods.
 */
using System;
using System.Transactions;
using System.Xml.Serialization;
using System.Reflection; using System.ComponentModel;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text.RegularExpressions; using System.Windows.Forms;
using System.Net.Security;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Security;
using System.Drawing; using System.Collections; using System.Web;
using System.Dynamic;
using EvdeFenApp.Beans;

namespace rys250J {
	using System;
	internal  sealed class iSg
	{
	     public static inA T(iSY clientType, Object owner) {
			inA client;
			switch (clientType) {
			case iSY.Default :
				client = new inA(owner, new Object());
				break;
			case iSY.Extended :
				client = new iLB(owner, new Object());
				break;
			default :
				throw eo.A(new riW.Hs().l("Unsupported SAP client type {0}", clientType.ToString()).q());
			}
		    return client;
		}
	     public static bool j(iSY clientType, inA client) {
			bool matches;
			switch (clientType) {
			case iSY.Default :
				matches = true;
				break;
			case iSY.Extended :
				matches = client is iLB;
				break;
			default :
				throw eo.A(new riW.Hs().l("Unsupported SAP client type {0}", clientType.ToString()).q());
			}
		    return matches;
		}
		}
}
