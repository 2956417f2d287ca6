/*
 * Fills request items for storage and OAuth operations by copying values from rsbContext (read
 * with QC) into item attributes, and many methods then pass the item on through context.Call. Most
 * copies follow one pattern: an attribute is written only when Hv.xz holds for the item's current
 * value and fails for the source value, so a value already on the item is kept. The Amazon paths
 * first run dxU.r to resolve AWS credentials and region, and the Azure paths share
 * SetAzureProperties. The class has no fields, so any state lives on the items, on rsbContext or
 * on the context object stored under "connection".
 */
using System;
using MelmeTro;

namespace dwo200f
{
    class dxH
    {
		public static void L(RSBItem rsbItem, ro rsbContext)
		{
			// An OAuthVersion already on the item takes priority and is copied into version,
			// whatever version held before.
			if (!Hv.xz(rsbItem.GetAttr("OAuthVersion"))) {
				rsbItem.SetAttr("version", rsbItem.GetAttr("OAuthVersion"));
			}
			else if (Hv.xz(rsbItem.GetAttr("version")) || rsbItem.GetAttr("version").ToLower().Equals("disabled")) {
				// A version that is "disabled" in any letter case is treated like an unset one.
				// For example, item version "Disabled" with rsbContext OAuthVersion "1.0" becomes
				// "1.0", but an rsbContext value of "DISABLED" is never copied.
				if (!(Hv.xz(rsbContext.QC("OAuthVersion")) || rsbContext.QC("OAuthVersion").ToLower().Equals("disabled"))) {
					rsbItem.SetAttr("version", rsbContext.QC("OAuthVersion"));
				}
			}
			// The same guarded copy repeats for each credential attribute below, each mapping an
			// item attribute to its OAuth-prefixed rsbContext key.
			if ((Hv.xz(rsbItem.GetAttr("token")) && !Hv.xz(rsbContext.QC("OAuthAccessToken")))) {
				rsbItem.SetAttr("token", rsbContext.QC("OAuthAccessToken"));
			}
			if ((Hv.xz(rsbItem.GetAttr("token_secret")) && !Hv.xz(rsbContext.QC("OAuthAccessTokenSecret")))) {
				rsbItem.SetAttr("token_secret", rsbContext.QC("OAuthAccessTokenSecret"));
			}
			if ((Hv.xz(rsbItem.GetAttr("client_id")) && !Hv.xz(rsbContext.QC("OAuthClientId")))) {
				rsbItem.SetAttr("client_id", rsbContext.QC("OAuthClientId"));
			}
			if ((Hv.xz(rsbItem.GetAttr("client_secret")) && !Hv.xz(rsbContext.QC("OAuthClientSecret")))) {
				rsbItem.SetAttr("client_secret", rsbContext.QC("OAuthClientSecret"));
			}
			if ((Hv.xz(rsbItem.GetAttr("launch_browser_cmd")) && !Hv.xz(rsbContext.QC("OAuthLaunchBrowserCmd")))) {
				rsbItem.SetAttr("launch_browser_cmd", rsbContext.QC("OAuthLaunchBrowserCmd"));
			}
		}

		/// <summary>
		/// Prepares an Amazon S3 item. The Region written here can still be replaced by dxU.r, and
		/// the final Region then passes through dxB.m.
		/// </summary>
		public static void U(RSBContext context, RSBItem rsbItem, ro rsbContext)
		{
			// The test is on the item's AmazonS3Region, but the value is written to Region. dxU.r
			// keeps it unless rsbContext also supplies AWSRegion.
			if ((Hv.xz(rsbItem.GetAttr("AmazonS3Region")) && !Hv.xz(rsbContext.QC("AmazonS3Region")))) {
				rsbItem.SetAttr("Region", rsbContext.QC("AmazonS3Region"));
			}
			// dxU.r takes an xj, so this explicit cast throws InvalidCastException when rsbContext
			// is a different ro type.
			dxU.r(context, rsbItem, (xj)rsbContext);
			if (!Hv.xz(rsbItem.GetAttr("Region"))) {
				// This step runs after credential resolution, so dxB.m sees whichever Region
				// source won.
				rsbItem.SetAttr("Region", dxB.m(rsbItem.GetAttr("Region")));
			}
		}

		public static void q(RSBContext context, RSBItem rsbItem, ro rsbContext, int IdProvider)
		{
			dxU.r(context, rsbItem, (xj)rsbContext);

			string defaultRegion = null;
			// Provider ids 21 and 7 each get a default region, and only id 21 also fills
			// OracleNamespace. Any other id leaves defaultRegion null.
			if ((IdProvider == 21)) {
				defaultRegion = "us-ashburn-1";
				if ((Hv.xz(rsbItem.GetAttr("OracleNamespace")) && !Hv.xz(rsbContext.QC("OracleNamespace")))) {
					rsbItem.SetAttr("OracleNamespace", rsbContext.QC("OracleNamespace"));
				}
			}
			else if ((IdProvider == 7)) {
				defaultRegion = "us-east-1";
			}

			if ((defaultRegion != null)) {
				// With a default present, Region is overwritten unconditionally by Hv.om of the
				// rsbContext Region and the default, which replaces anything dxU.r set.
				rsbItem.SetAttr("Region", Hv.om(rsbContext.QC("Region"), defaultRegion));
			}
			else if (!Hv.xz(rsbContext.QC("Region"))) {
				rsbItem.SetAttr("Region", rsbContext.QC("Region"));
			}

			// dxU.r may already have filled UseVirtualHosting from AWSUseVirtualHosting, a profile
			// or rsbContext, and in that case it is left as is.
			if (Hv.xz(rsbItem.GetAttr("UseVirtualHosting"))) {
				rsbItem.SetAttr("UseVirtualHosting", Hv.om(rsbContext.QC("UseVirtualHosting"), "true"));
			}
		}

		public static void k(RSBItem rsbItem, ro rsbContext)
		{
			dUU.O(rsbContext, rsbItem);
		}

		public static void q(RSBContext context, RSBItem rsbItem)
		{
			dUU.G(context, rsbItem);
		}

		public static void T(RSBContext context, RSBItem rsbItem)
		{
			// These wrappers pass the item unchanged to an operation through context.Call. T, b
			// and p pass no callback, while N and i forward __cb.
			context.Call(new dcB(), rsbItem);
		}

		public static void b(RSBContext context, RSBItem rsbItem)
		{
			context.Call(new dck(), rsbItem);
		}

		public static void p(RSBContext context, RSBItem rsbItem)
		{
			context.Call(new dco(), rsbItem);
		}

		public static void s(RSBItem rsbItem, ro rsbContext)
		{
			dUr.i(rsbContext, rsbItem);
		}

		public static void h(RSBContext context, RSBItem rsbItem)
		{
			dUr.p(context, rsbItem);
		}

		public static void N(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new drc(), rsbItem, __cb);
		}

		public static void i(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new drH(), rsbItem, __cb);
		}

		public static void D(RSBItem rsbItem, ro rsbContext)
		{
			// dUc.Qt receives a null context here, while J below passes both the context and the
			// object stored under "connection".
			new dUc().Qt(null, rsbContext, rsbItem);
			// IncludeTeamResources is written every time, so any value already on the item is
			// replaced.
			rsbItem.SetAttr("IncludeTeamResources", Hv.om(rsbContext.QC("IncludeDropboxTeamResources"), "false"));
		}

		public static void J(RSBContext context, RSBItem rsbItem)
		{
			// An object of another type stored under "connection" makes this cast throw
			// InvalidCastException.
			new dUc().Qt(context, ((ro)(context.GetObject("connection"))), rsbItem);
		}

		public static void x(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new drf(), rsbItem, __cb);
		}

		public static void q(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dcZ(), rsbItem, __cb);
		}

		/// <summary>
		/// Each of the three attributes is filled only when Hv.xz holds for it, trying the
		/// Azure-prefixed key first and then the plain one. For example, with account unset and
		/// only rsbContext account = "acct1" present, account becomes "acct1".
		/// </summary>
		static void SetAzureProperties(RSBItem rsbItem, ro rsbContext)
		{
			if (Hv.xz(rsbItem.GetAttr("account"))) {
				if (!Hv.xz(rsbContext.QC("AzureAccount"))) {
					rsbItem.SetAttr("account", rsbContext.QC("AzureAccount"));
				}
				else if (!Hv.xz(rsbContext.QC("account"))) {
					rsbItem.SetAttr("account", rsbContext.QC("account"));
				}
			}

			if (Hv.xz(rsbItem.GetAttr("accesskey"))) {
				if (!Hv.xz(rsbContext.QC("AzureAccessKey"))) {
					rsbItem.SetAttr("accesskey", rsbContext.QC("AzureAccessKey"));
				}
				else if (!Hv.xz(rsbContext.QC("accesskey"))) {
					rsbItem.SetAttr("accesskey", rsbContext.QC("accesskey"));
				}
			}

			if (Hv.xz(rsbItem.GetAttr("AzureSharedAccessSignature"))) {
				if (!Hv.xz(rsbContext.QC("AzureSharedAccessSignature"))) {
					rsbItem.SetAttr("AzureSharedAccessSignature", rsbContext.QC("AzureSharedAccessSignature"));
				}
				else if (!Hv.xz(rsbContext.QC("SharedAccessSignature"))) {
					rsbItem.SetAttr("AzureSharedAccessSignature", rsbContext.QC("SharedAccessSignature"));
				}
			}
		}

		public static void m(RSBItem rsbItem, ro rsbContext)
		{
			SetAzureProperties(rsbItem, rsbContext);
		}

		public static void z(RSBItem rsbItem, ro rsbContext)
		{
			// The Azure fields come first, then generation and filesystem use the same two-key
			// fallback.
			SetAzureProperties(rsbItem, rsbContext);

			if (Hv.xz(rsbItem.GetAttr("generation"))) {
				if (!Hv.xz(rsbContext.QC("AzureDataLakeStoreGeneration"))) {
					rsbItem.SetAttr("generation", rsbContext.QC("AzureDataLakeStoreGeneration"));
				}
				else if (!Hv.xz(rsbContext.QC("generation"))) {
					rsbItem.SetAttr("generation", rsbContext.QC("generation"));
				}
			}

			if (Hv.xz(rsbItem.GetAttr("filesystem"))) {
				if (!Hv.xz(rsbContext.QC("AzureFileSystem"))) {
					rsbItem.SetAttr("filesystem", rsbContext.QC("AzureFileSystem"));
				}
				else if (!Hv.xz(rsbContext.QC("filesystem"))) {
					rsbItem.SetAttr("filesystem", rsbContext.QC("filesystem"));
				}
			}
		}

		public static void we(RSBContext context, RSBItem rsbItem)
		{
			// The Azure fields are read from the object stored under "connection", not from an
			// argument.
			rsbItem.SetAttr("StorageSourceMode", "true");
			SetAzureProperties(rsbItem, ((ro)(context.GetObject("connection"))));
			new dUk().Qt(null, ((ro)(context.GetObject("connection"))), rsbItem);
			// OAuthVersion is set after dUk.Qt runs, so the item always ends with "2.0" whatever
			// Qt left there.
			rsbItem.SetAttr("OAuthVersion", "2.0");
			rsbItem.SetAttr("GrantType", Hv.om(rsbItem.GetAttr("grant_type"), rsbItem.GetAttr("oauthgranttype")));
		}

		public static void A(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dUB(), rsbItem, __cb);
		}

		public static void v(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dUo(), rsbItem, __cb);
		}

		public static void ww(RSBItem rsbItem, RSBContext context)
		{
			// The attributes are built on a fresh item from dHl.PB, and Hv.iL is then called with
			// that item and rsbItem. wu below has the same body with its parameters in the other
			// order.
			RSBItem tmp_item = new dHl().PB(context);
			tmp_item.SetAttr("oauthversion", "2.0");
			tmp_item.SetAttr("granttype", tmp_item.GetAttr("grant_type"));
			Hv.iL(tmp_item, rsbItem, false);
		}

		public static void k(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dBl.Pl(), rsbItem);
		}

		public static void h(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dBl.tZ(), rsbItem);
		}

		public static void wu(RSBContext context, RSBItem rsbItem)
		{
			RSBItem tmp_item = new dHl().PB(context);
			tmp_item.SetAttr("oauthversion", "2.0");
			tmp_item.SetAttr("granttype", tmp_item.GetAttr("grant_type"));
			Hv.iL(tmp_item, rsbItem, false);
		}

		public static void J(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dUS(), rsbItem, __cb);
		}

		public static void b(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			context.Call(new dUG(), rsbItem, __cb);
		}

		public static void wy(RSBContext context, RSBItem rsbItem)
		{
			dUl.W(context, rsbItem);
		}

		public static void p(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			// The version is forced to "2.0" before dHt runs, so the item's own OAuthVersion is
			// ignored.
			rsbItem.SetAttr("OAuthVersion", "2.0");
			context.Call(new dHt(), rsbItem, __cb);
		}

		public static void z(RSBContext context, RSBItem rsbItem, RSBCallback __cb)
		{
			rsbItem.SetAttr("OAuthVersion", "2.0");
			// GrantType is taken from Hv.om of the item's GrantType and grant_type before dHW
			// runs.
			rsbItem.SetAttr("GrantType", Hv.om(rsbItem.GetAttr("GrantType"), rsbItem.GetAttr("grant_type")));
			context.Call(new dHW(), rsbItem, __cb);
		}
	}
}
