/*
 * Maps SQL-style table operations and OAuth steps onto HTTP calls against a remote JSON API, and
 * turns the responses back into rows. A static registry in gLd binds operation keys to handler
 * classes. Each table handler fills the shared clk settings (url, requesttype, postdata, paging
 * values) and hands them to gLV, which performs the request and streams parsed rows back through
 * rO. gLW turns a parsed query's table, WHERE conditions, ORDER BY and LIMIT into a URL for the
 * SQUARE_SELECT and SQUARE_DELETE values, and is reached through gLr and gLH. gLC, gLj and gLm
 * obtain an OAuth token, build an authorization URL or renew a token, and gLe builds the errors
 * the other classes throw.
 */
using System;
using System.Management;
using System.Collections.Generic;

namespace obritec {
internal class gLF:gLg, QW {

	/// <summary>
	/// Returns the operation's description markup, which lists its inputs and the URL output, built
	/// line by line with gAT.
	/// </summary>
	public string at() {
		gAT builder = new gAT();
		builder.VI("<rsb:info    desc='Gets an AuthURL from square. You will request the auth token from this URL.'>");
		builder.VI("<input name='CallbackUrl' description='The URL the user will be redirected to after authorizing your application. This value must match the Site URL and App Domain in the square app settings.'/>");
		builder.VI("<input name='Permissions' description='A comma-separated list of permissions to request from the user. Please check the square API for a list of available permissions.'  default='ITEMS_READ ITEMS_WRITE PAYMENTS_READ PAYMENTS_WRITE MERCHANT_PROFILE_READ BANK_ACCOUNTS_READ SETTLEMENTS_READ ORDERS_READ ORDERS_WRITE'/>");
		builder.VI("<output name='URL' desc='The authorization URL, entered into a Web browser to obtain the verifier token and authorize your app.'/>");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	/// <summary>
	/// Copies the caller's CallbackUrl, auth_mode, Permissions and grant_type inputs into clk under
	/// lower-case names; scope and grant_type are the names gLj.U reads. It then runs gLj through
	/// H, and any exception from that call is rethrown wrapped in grm.
	/// </summary>
	public void rc(gFX request) {
		clk = request.II();
		clk.au("callback_url", request.Ie("CallbackUrl"));
		clk.au("auth_mode", request.Ie("auth_mode"));
		clk.au("scope", request.Ie("Permissions"));
		clk.au("grant_type", request.Ie("grant_type"));
		P(request);
		try {
			((gFz) H).uq(new gLj(), clk);
		} catch(System.Exception ex) { throw new grm(ex); }
	}
}
internal class gLP:gLg, QW {

	public void rc(gFX request) {
		P(request);
		string text = i.qm("Table");
		string text2 = "";
		gIC<string> gic = new gIC<string>();
		// T(text, false) gives a URL template for the table. When there is one, each {columnname}
		// placeholder, matched in lower case, is filled from the input of that column, and the
		// column is recorded in gic. Example: template items/{id} with input id=7 gives C +
		// items/7 and gic = [id].
		if(!grI.TY(T(text, false))) {
			gTn[] columns = K(text);
			string text3 = T(text, false);
			text2 = C + text3;
			for(int n = 0; n < columns.Length; ++n) {
				gTn column = columns[n];
				string text4 = "{" + column.qm("columnname").ToLower() + "}";
				if(text3.Contains(text4)) {
					gic.Add(column.qm("columnname"));
					text2 = text2.Replace(text4, H.Ie(column.qm("columnname")));
				}
			}
		} else {
			// Without a template, the table name itself is the path after the base C.
			text2 = C + text;
		}
		clk.au("url", text2);
		// The columns already used in the URL go to l together with the table, and l's result
		// becomes the POST body.
		clk.au("postdata", l(text, gic));
		clk.au("requesttype", "POST");
		H.uq(new gLV(), clk);
	}

	public string at() {
		gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Hubspot.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='id'             desc='Id of the returned entity.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}
}
internal class gLm:gLg, QW, BV {

	public void rc(gFX request) {
		P(request);
		// The client_id kept in clk is part of the renewal path.
		string uri = "https://connect.squareup.com/oauth2/clients/" + clk.qm("client_id") + "/access-token/renew";
		string text = clk.qm("refresh_token");
		string postdata = "{\"access_token\":\"" + text + "\"}";
		gBT httpClient = new gBT(clk);
		// Authenticates with the configured OAuth client secret in a Client Authorization header,
		// and both sends and accepts JSON.
		httpClient.U("Authorization","Client " + M.qm("oauthclientsecret"));
		httpClient.eD("application/json");
		httpClient.ee("application/json");
		httpClient.P(postdata);
		string info = httpClient.x(uri);
		// Registers this object with the parser, so that items parsed from the response under
		// /json are reported back to rO.
		gBd parser = new gBd(request);
		parser.d(this);
		parser.A(info, "/json");
	}

	public string at() {
        gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Hubspot.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	/// <summary>
	/// ExpiresIn is the whole number of seconds from now until expires_at. An expiry 3600.7 seconds
	/// away is written as 3600, because the long cast drops the fraction, and an expiry already
	/// past gives a negative number.
	/// </summary>
	public void rO(gFX request) {
		gTn item = request.Ia();
		request.ur("OAuthAccessToken", item.qm("access_token"));
		request.ur("OAuthRefreshToken", item.qm("access_token"));
		string str = item.qm("expires_at");
		grF expiresAt = grF.H(str);
		grF now = grF.C();
		long num = (long)((expiresAt.Z() - now.Z()).TotalSeconds);
		request.ur("ExpiresIn", "" + num);
		request.ur("MerchantId", item.qm("merchant_id"));
		request.Iq();
	}
}
internal class gLT:gLg, QW {

	public void rc(gFX request) {
		P(request);

		string text = i.qm("Table");

		// A Limit of -1 means no limit, and gLV treats -1 the same way.
		int num = -1;
		if(!grI.TY(i.qm("Limit"))) {
			num = int.Parse(i.qm("Limit"));
		}
		string text2 = "0";
		string text3 = "";
		// When an earlier page stored rows@next as url|count, the request continues from that URL
		// with count rows already returned. Otherwise the first page uses the URL resolved for
		// SQUARE_SELECT. Example: U|200 gives url U and resultsSoFar 200.
		if(!grI.TY(H.Ie("rows@next"))) {
			string[] array = grI.Rq(H.Ie("rows@next"), "|");
			text2 = array[1];
			text3 = array[0];
		} else {
			text3 = i.qm("SQUARE_SELECT");
		}
		clk.au("query:table", text);
		clk.au("sysresults", "TRUE");
		clk.au("connectionobject", M.qm("connectionobject"));
		// Reads the table's column metadata. Each column with an other:aggregate path adds one
		// aggregatexpaths#/aggregatenames# pair, which gLV reads back by index.
		gTn[] columns = H.uV(new QV(), clk);
		for(int n = 0; n < columns.Length; ++n) {
			string text4 = columns[n].qm("other:aggregate");
			if(!grI.TY(text4)) {
				clk.au("aggregatexpaths#", text4);
				clk.au("aggregatenames#", columns[n].qm("columnname"));
			}
		}
		// gLg.x gives the repeating element path for the table; when it is not empty, gLV uses it
		// in place of /json.
		clk.au("repeatElementXpath", gLg.x(text));
		clk.au("url", text3);
		clk.au("resultsSoFar", text2);
		clk.au("limit", "" + num);
		clk.au("requesttype", "GET");
		H.uq(new gLV(), clk);
	}

	public string at() {
		gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Hubspot.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}
}
/// <summary>
/// Delegates both members to a private gLW and adds nothing of its own.
/// </summary>
internal class gLH:LI {

	public override gIC<string> aj() {
		gIC<string> gic = resolver.aj();
		return gic;
	}

	public override string cc(string name, Yj query) {
		string text = resolver.cc(name, query);
		return text;
	}

	private gLW resolver = new gLW();
}
internal class gLI : gLg, QW {

	/// <summary>
	/// Tests the connection with a GET on the categories path below the base C, run through
	/// request.uV rather than H.uq.
	/// </summary>
	public void rc(gFX request) {
		P(request);
		clk.au("requesttype", "GET");
		clk.au("url", C + "categories");
		request.uV(new gLV(), clk);
	}

	public string at() {
		gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Square.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}
}
internal class gLA:gLg, QW {

	/// <summary>
	/// Sends a PUT to the URL resolved for SQUARE_DELETE, with a body built by l from the table and
	/// an empty column list.
	/// </summary>
	public void rc(gFX request) {
		P(request);
		string text = i.qm("Table");
		string text2 = i.qm("SQUARE_DELETE");
		clk.au("url", text2);
		clk.au("postdata", l(text, new gIC<string>()));
		clk.au("requesttype", "PUT");
		H.uq(new gLV(), clk);
	}

	public string at() {
		gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Hubspot.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}
}
internal class gLd
{
	public static bool Y = false;

	public static bool e = true;

	public static string[] N;

	public static string[] s = new string[0];

	public static gId<string, System.Type> B = new gId<string, System.Type>();

	public static gId<string, System.Type> A;

	public static KY cll = new KY();

	/// <summary>
	/// Runs once, before gLd is first used. It registers gLr with Bm, adds three connection
	/// property defaults to cll, and fills B with the operation key for each handler type.
	/// </summary>
	static gLd()
	{
		Bm.o(new gLr());
		gLd.cll.R("UseOAuth=*");
		gLd.cll.R("UseOAuthForSchemaQuery=true");
		gLd.cll.R("HasEmbeddedOAuthToken=True");
		gLd.B.W("MELMETRO.SQUAREADOOPS.SELECT", typeof(gLT));
		gLd.B.W("MELMETRO.SQUAREADOOPS.INSERT", typeof(gLP));
		gLd.B.W("MELMETRO.SQUAREADOOPS.DELETE", typeof(gLn));
		gLd.B.W("MELMETRO.SQUAREADOOPS.UPDATE", typeof(gLA));
		gLd.B.W("MELMETRO.SQUAREADOOPS.GETOAUTHACCESSTOKEN", typeof(gLO));
		gLd.B.W("MELMETRO.SQUAREADOOPS.GETOAUTHAUTHORIZATIONURL", typeof(gLF));
		gLd.B.W("MELMETRO.SQUAREADOOPS.REFRESHOAUTHACCESSTOKEN", typeof(gLm));
		gLd.B.W("MELMETRO.SQUAREADOOPS.TESTCONNECTION", typeof(gLI));
	}
}
/// <summary>
/// Turns a parsed statement into a request URL. The list x and urlTemplate are instance state
/// shared by the builders below, so each select or templated delete starts from a fresh x.
/// </summary>
internal class gLW:LA
{
	/// <summary>
	/// Name/value pairs collected from the statement, in the order they were added. ApplyTemplate
	/// removes the pairs it places in the path, and BuildQueryString writes the rest.
	/// </summary>
	public gIC<ij> x;

	/// <summary>
	/// Adds the two pseudo-column names this resolver can compute on top of the base list.
	/// </summary>
	public override gIC<string> aj()
	{
		gIC<string> gic = base.aj();
		gic.Add("SQUARE_DELETE");
		gic.Add("SQUARE_SELECT");
		gIC<string> gic2 = gic;
		return gic2;
	}

	/// <summary>
	/// Returns the built URL. It falls back to the base resolver when BuildUrl gives null or empty,
	/// which happens for any name other than the two added in aj, and for SQUARE_DELETE without a
	/// WHERE clause.
	/// </summary>
	public override string cc(string name, Yj query)
	{
		string text = BuildUrl(name, query);
		string result;
		if ((text == null || text.Length <= 0))
		{
			text = base.cc(name, query);
		}
		result = text;
		return result;
	}

	/// <summary>
	/// When bho.E() holds and parameters is not null, the value is looked up by name through Ye.v
	/// and turned into a string; a missing parameter or a null value gives the empty string. In
	/// every other case, including E() with a null list, bho.P itself is returned.
	/// </summary>
	private static string ResolveValue(SH comparison, gIC<YQ> parameters)
	{
		string empty = string.Empty;
		if ((comparison.bho.E() && parameters != null))
		{
			YQ yQ = Ye.v(parameters, comparison.bho.P);
			if ((yQ != null && yQ.bbf != null))
			{
				empty = "" + yQ.bbf;
			}
		}
		else
		{
			empty = comparison.bho.P;
		}
		string result;
		result = empty;
		return result;
	}

	private string BuildUrl(string name, Yj query)
	{
		// Uses the first non-null statement kind from query.R, tried in the order K, C, o, T. The
		// code below reads statement.bhd and statement.bhc, so at least one of the four must be
		// present.
		BS statement = query.R.K();
		if ((statement == null))
		{
			statement = query.R.C();
			if ((statement == null))
			{
				statement = query.R.o();
				if ((statement == null))
				{
					statement = query.R.T();
				}
			}
		}
		string result;
		if ((gAF.P(name, "SQUARE_DELETE") && statement.bhd != null))
		{
			string text = BuildDeleteUrl(statement, query);
			result = text;
		}
		else
		{
			if ((gAF.P(name, "SQUARE_SELECT")))
			{
				string text = BuildSelectUrl(statement, query);
				result = text;
			}
			else
			{
				string text = "";
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns an empty string when x is empty, otherwise a question mark followed by the pairs.
	/// Example: [(limit,10),(order,ASC)] gives ?limit=10&amp;order=ASC.
	/// </summary>
	private string BuildQueryString()
	{
		string text = "";
		int num = x.y();
		if ((num > 0))
		{
			text += "?";
		}
		// Joins name=value pairs with '&' and adds no separator after the last pair; values are
		// appended as they are, since AddConditions has already escaped them.
		for (int i = 0; (i < num); i++)
		{
			string item2 = x.K(i).u;
			string item3 = x.K(i).c;
			string text2 = item2 + "=" + item3;
			if ((i == (num - 1)))
			{
				text += text2;
				continue;
			}
			text = text + text2 + "&";
		}
		string result;
		result = text;
		return result;
	}

	/// <summary>
	/// Moves each pair whose lower-cased name appears as {name} in urlTemplate into the path and
	/// drops it from x. i advances only when nothing was removed, because Remove shifts the later
	/// pairs down.
	/// </summary>
	private string ApplyTemplate()
	{
		int i = 0;
		while ((i < x.y()))
		{
			ij info = x.K(i);
			string text = "{" + info.u.ToLower() + "}";
			if ((urlTemplate.IndexOf(text) != -1))
			{
				urlTemplate = urlTemplate.Replace(text, info.c);
				x.Remove(info);
			}
			else
			{
				i++;
			}
		}
		// A { together with a } still in the template means a placeholder had no matching
		// condition.
		if ((urlTemplate.IndexOf('{') != -1 && urlTemplate.IndexOf('}') != -1))
		{
			throw gLe.C("500", "Not enough parameters in the condition");
		}
		string result;
		// If exactly one pair is left and its name matches idColumn, that pair becomes a path
		// segment; otherwise the leftovers go to the query string. Example: template
		// items/{category} with pairs (category,3) and (id,5) gives C + items/3/5.
		if ((x.y() != 1))
		{
			string text2 = gLg.C + urlTemplate + BuildQueryString();
			result = text2;
		}
		else
		{
			if ((!grI.RJ(x.K(0).u, idColumn)))
			{
				string text3 = gLg.C + urlTemplate + BuildQueryString();
				result = text3;
			}
			else
			{
				string text4 = gLg.C + urlTemplate + "/" + x.K(0).c;
				result = text4;
			}
		}
		return result;
	}

	/// <summary>
	/// A table with a template is resolved through ApplyTemplate. Otherwise the WHERE clause must
	/// be a single comparison on idColumn, and the URL is the lower-cased table, a slash and that
	/// comparison's value.
	/// </summary>
	private string BuildDeleteUrl(BS statement, Yj query)
	{
		if((!grI.TY(gLg.T(statement.bhc, false))))
		{
			urlTemplate = gLg.T(statement.bhc, false);
			x = new gIC<ij>();
			AddConditions(statement.bhd, query.m);
			return ApplyTemplate();
		}
		// Sm is the binary node that joins two conditions, as AddConditions shows, so only a lone
		// comparison gets past this check.
		if((statement.bhd is Sm))
		{
			throw gLe.C("500", "Multiple conditions are not supported");
		}
		SH comparison = (SH)statement.bhd;
		string p = comparison.bhn.P;
		if((!gAF.P(p, idColumn)))
		{
			throw gLe.C("500", "Column {0} is required", idColumn);
		}
		return gLg.C + statement.bhc.ToLower() + "/" + ResolveValue(comparison, query.m);
	}

	/// <summary>
	/// Collects order, limit and WHERE pairs into a fresh x and checks them against the filter
	/// rules. It then places them through the table's template or writes them as a query string.
	/// </summary>
	private string BuildSelectUrl(BS statement, Yj query)
	{
		x = new gIC<ij>();
		string text = GetOrder(statement, query);
		if((!grI.TY(text)))
		{
			x.Add(new ij("order", text));
		}
		// statement.g is the row limit, with -1 meaning that no limit was given.
		int num = statement.g;
		if((num != -1))
		{
			x.Add(new ij("limit", "" + num));
		}
		if((statement.bhd != null))
		{
			AddConditions(statement.bhd, query.m);
		}
		// num2 counts idColumn pairs, num3 counts begin_time and num4 counts end_time; the names
		// are matched exactly with String.Equals.
		int num2 = 0;
		int num3 = 0;
		int num4 = 0;
		gIe<ij> gie = x.J();
		try
		{
			while((gie.MoveNext()))
			{
				ij info = gie.Current;
				if((info.u.Equals(idColumn)))
				{
					num2++;
				}
				if((info.u.Equals("end_time")))
				{
					num4++;
				}
				if((info.u.Equals("begin_time")))
				{
					num3++;
				}
			}
		}
		finally
		{
			if((gie != null))
			{
				((IDisposable) gie).Dispose();
			}
		}
		// An id cannot be combined with a time bound and may appear only once; without an id, each
		// time bound may appear once. Example: created_at = X adds one begin_time and one end_time
		// and passes, but adding id = 5 throws.
		if((num2 > 0))
		{
			if((num3 > 0 || num4 > 0))
			{
				throw gLe.C("500", "Cannot filter by time and id");
			}
			if((num2 > 1))
			{
				throw gLe.C("500", "Cannot filter by multiple ids");
			}
		}
		else
		{
			if((num3 > 1 || num4 > 1))
			{
				throw gLe.C("500", "Begin time and end time cannot be set more than once");
			}
		}
		// The template is looked up by the lower-cased table name, and when one exists it takes
		// precedence over the plain table path.
		string text2 = statement.bhc.ToLower();
		if((!grI.TY(gLg.T(text2, true))))
		{
			urlTemplate = gLg.T(text2, true);
			string text3 = ApplyTemplate();
			return text3;
		}
		string text4 = gLg.C + text2 + BuildQueryString();
		return text4;
	}

	/// <summary>
	/// Returns an empty string when there is no ORDER BY. Only the eight tables listed accept
	/// ordering, and only by exactly one column named created_at. The result is the direction of
	/// the first entry in statement.bhf, or ASC when that list is empty.
	/// </summary>
	private string GetOrder(BS statement, Yj query)
	{
		gIC<SL> orderColumns = query.R.c.bhf;
		if((orderColumns.y() == 0))
		{
			return "";
		}
		if((grI.RJ(statement.bhc, "payments") || grI.RJ(statement.bhc, "settlements") || grI.RJ(statement.bhc, "refunds") || grI.RJ(statement.bhc, "employees") || grI.RJ(statement.bhc, "roles") || grI.RJ(statement.bhc, "timecards") || grI.RJ(statement.bhc, "cash_drawer_shifts") || grI.RJ(statement.bhc, "orders")))
		{
			if((orderColumns.y() > 1))
			{
				throw gLe.C("500", "You can order only using one column");
			}
			if((grI.RJ(orderColumns.K(0).C, "created_at")))
			{
				if((statement.bhf.y() == 0))
				{
					return "ASC";
				}
				// The loop returns on its first item, so only the first ORDER BY entry's direction
				// counts, and any direction other than Ascending maps to DESC.
				gIe<SL> gie = statement.bhf.J();
				try
				{
					while((gie.MoveNext()))
					{
						SL item = gie.Current;
						BB direction = item.m;
						string text;
						if((direction != BB.Ascending))
						{
							text = "DESC";
							return text;
						}
						text = "ASC";
						return text;
					}
				}
				finally
				{
					if((gie != null))
					{
						((IDisposable) gie).Dispose();
					}
				}
			}
			// Reached when the single order column is not created_at.
			throw gLe.C("500", "Column {0} is required", "created_at");
		}
		throw gLe.C("500", "This table does not support ordering");
	}

	/// <summary>
	/// Walks the condition tree left side first, then right. Binary nodes must use AND, but the
	/// left side is added before the operator is checked, so its pairs stay in x when a non-AND
	/// node throws.
	/// </summary>
	private void AddConditions(SP condition, gIC<YQ> parameters)
	{
		if((condition is Sm))
		{
			Sm binary = (Sm)condition;
			AddConditions(binary.d, parameters);
			if((binary.Q != SQ.And))
			{
				throw gLe.C("500", "Operator {0} not supported", binary.Q);
			}
			AddConditions(binary.l, parameters);
			return;
		}
		SH comparison = (SH)condition;
		string p = comparison.bhn.P;
		string s = comparison.S;
		string text = ResolveValue(comparison, parameters);
		// created_at becomes begin_time/end_time values in the yyyy-MM-ddTHH:mm:ss-plus-offset
		// format. A less-than comparison sets only end_time, a greater-than comparison sets only
		// begin_time, and any other operator except equals throws.
		if((grI.RJ(p, "created_at")))
		{
			string text2 = "yyyy-MM-dd'T'HH:mm:sszzzz";
			// For equals, J(-1) and then J(2) act on the same date object, so begin_time is
			// formatted one step before the value and end_time one step after it, giving a window
			// around the given time.
			if((s.Equals("=")))
			{
				grF date = grF.H(text);
				date.J(-1);
				x.Add(new ij("begin_time", grI.TA(date.U(text2))));
				date.J(2);
				x.Add(new ij("end_time", grI.TA(date.U(text2))));
				return;
			}
			if((s.Equals("<")))
			{
				x.Add(new ij("end_time", grI.TA(grF.H(text).U(text2))));
				return;
			}
			if((s.Equals(">")))
			{
				x.Add(new ij("begin_time", grI.TA(grF.H(text).U(text2))));
				return;
			}
			throw gLe.C("500", "Operator {0} not supported", s);
		}
		else
		{
			// Every other column supports only equals. Its value is percent-encoded with
			// Uri.EscapeDataString, and a null value becomes empty.
			if((s.Equals("=")))
			{
				x.Add(new ij(p, Uri.EscapeDataString(text ?? "")));
				return;
			}
			throw gLe.C("500", "Operator {0} not supported", s);
		}
	}

	/// <summary>
	/// Template being filled by ApplyTemplate, which overwrites it in place as placeholders are
	/// replaced.
	/// </summary>
	internal string urlTemplate = "";

	/// <summary>
	/// Name of the column treated as the entity key. It is used as a path segment and in the delete
	/// and filter checks.
	/// </summary>
	internal string idColumn = "id";
	/// <summary>
	/// Name/value pair: u is the parameter name and c is its already-prepared value.
	/// </summary>
	public sealed class ij
	{
		public string u;

		public string c;

		public ij(string a, string b)
		{
			u = a;
			c = b;
		}
	}
}
internal sealed class gLr : BF {

	/// <summary>
	/// Supplies a new gLH on each call.
	/// </summary>
	public override LI an() {
		LI resolver = new gLH();
		return resolver;
	}
}
internal class gLV:QW, BV, KF
{
	/// <summary>
	/// -1 means no limit; it is set from the limit input only for GET.
	/// </summary>
	internal int limit = -1;
	/// <summary>
	/// Rows that rO has seen on this page.
	/// </summary>
	internal int rowCount = 0;
	public static string t = "application/json";
	/// <summary>
	/// Rows returned by earlier pages, so that limit is counted across pages.
	/// </summary>
	internal int resultsSoFar = 0;
	internal gBT client;
	internal gBd parser;

	/// <summary>
	/// Called once per parsed row; rows past limit, counting earlier pages, are dropped. On the row
	/// whose count equals parser.W().y(), if more rows are still wanted, the link response header
	/// is checked for a rel='next' entry, and its URL is stored in rows@next together with the
	/// running total. This relies on rc having set client and parser.
	/// </summary>
	public void rO(gFX request)
	{
		rowCount++;
		if((rowCount + resultsSoFar <= limit || limit == -1))
		{
			if((parser.W().y() == rowCount))
			{
				if(((limit > 0 && rowCount + resultsSoFar < limit) || limit == -1))
				{
					gIA headers = client.d();
					if((headers.ContainsKey("link")))
					{
						string text = headers.U("link").ToString();
						if((text.Contains("rel='next'")))
						{
							// Takes the text between the first < and the following >, so <U>;
							// rel='next' gives U. Example: limit 250, resultsSoFar 100 and 100
							// rows on this page give 200 < 250, so rows@next becomes U|200.
							string[] array = grI.Rq(grI.Rq(text, "<")[1], ">");
							string text2 = array[0];
							request.ur("rows@next", text2 + "|" + (rowCount + resultsSoFar));
						}
					}
				}
			}
			gTn item = request.Ia();
			// When category_id holds more than one value, only the one stored under category_id#1
			// is kept, as a single value.
			if((item.qg("category_id") > 1))
			{
				string text3 = item.qm("category_id#1");
				item.qL("category_id");
				request.ur("category_id", text3);
			}
			request.Iq();
		}
	}

	/// <summary>
	/// Builds a bearer-token client from the connection's oauthaccesstoken and dispatches on
	/// requesttype. A requesttype other than GET, POST, PUT and DELETE leaves the response empty.
	/// client and parser are kept in fields because rO uses them while parsing.
	/// </summary>
	public void rc(gFX request)
	{
		gOQ languageService = (gOQ) request.Ip("language.service");
		gTn connection = languageService.II("_connection");
		client = new gBT(request.Iu());
		client.ee(t);
		client.eg("Bearer " + connection.qm("oauthaccesstoken"));
		string text = request.Ie("url");
		string text2 = request.Ie("requesttype");
		string text3 = "";
		parser = new gBd(request);
		string text4 = "/json";
		if((!text2.Equals("GET")))
		{
			if((!text2.Equals("POST")))
			{
				if((!text2.Equals("PUT")))
				{
					if((text2.Equals("DELETE")))
                    {
                        text3 = client.K(text);
                    }
				}
				else
				{
					client.eD(t);
					client.P(request.Ie("postdata"));
					client.J(text);
					text3 = client.F();
                }
			}
			else
			{
				client.eD(t);
				client.P(request.Ie("postdata"));
				text3 = client.x(text);
			}
		}
		else
		{
			if((!grI.TY(request.Ie("limit"))))
			{
                limit = int.Parse(request.Ie("limit"));
			}
			if((!grI.TY(request.Ie("resultsSoFar"))))
			{
                resultsSoFar = int.Parse(request.Ie("resultsSoFar"));
            }
			text3 = client.M(text);
			// A single JSON object is wrapped in brackets so that it parses like a one-element
			// array.
			if((text3.Trim()[0] == '{'))
			{
                text3 = "[" + text3 + "]";
			}
			// Registers this object for row callbacks and passes the aggregate xpath/name pairs,
			// both lower-cased, to the parser before the response is parsed.
			parser.d(this);
			parser.Q(false);
			parser.cor = true;
			parser.i("json");
			gIA aggregates = new gIA();
			for(int i = 0; i < request.If("aggregatexpaths"); i++)
			{
				aggregates.U(request.ua("aggregatexpaths", i).ToLower(), request.ua("aggregatenames", i).ToLower());
			}
			parser.A(aggregates);
			if((!grI.TY(request.Ie("repeatElementXpath"))))
			{
				text4 = request.Ie("repeatElementXpath");
			}
		}
		// POST, PUT and DELETE responses are parsed under /json, while GET may use
		// repeatElementXpath instead.
		parser.A(text3, text4);
	}

	public string at()
	{
		gAT builder = new gAT();
		builder.VI("<rsb:info                     desc='Executes a request against Hubspot.'>");
		builder.VI("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
		builder.VI("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	public void ra(gTn item)
	{
	}
}
internal class gLC:QW, BV
{
	public void rO(gFX request)
	{
	}

	public string at()
	{
		gAT builder = new gAT();
		builder.VI("<rsb:info desc='Get access token or get new access token by refresh token.'>");
		builder.VI("<input name='Scope' desc='The specific permissions request from the user.'/>");
		builder.VI("<input name='Extend_Access_Token' desc='Boolean indicating whether or not to automatically extend the access token. A client_id and client_secret must also be specified for this to work. Only available for OAUTH.' default='true'/>");
		builder.VI("<input name='AuthMode' desc='The mode to get auth request. If you choose the App mode. It will launch your browser and auth your account. Only available for OAUTH.' values='App,Web' def='Web'/>");
		builder.VI("<input name='verifier' desc='The verifier code.'/>");
		builder.VI("<input name='client_id' desc='The client id.'/>");
		builder.VI("<input name='client_secret' desc='The client secret'/>");
		builder.VI("<input name='callback_url' desc='The callback URL.'/>");
		builder.VI("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
		builder.VI("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
		builder.VI("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
		builder.VI("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
		builder.VI("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
		builder.VI("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
		builder.VI("<output name='OAuthAccessToken' desc='The access token.'/>");
		builder.VI("<output name='ExpiresIn' desc='The remaining lifetime on the access token.'/>");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	/// <summary>
	/// Writes the token outputs, with ExpiresIn computed as in gLm.rO from the expires_at value in
	/// oauth.ai(), then emits the row with Iq.
	/// </summary>
	public static void N(gFX request, gLz oauth)
	{
		request.ur("OAuthAccessToken", oauth.aP());
		string str = oauth.ai().U("expires_at").ToString();
		grF expiresAt = grF.H(str);
		grF now = grF.C();
		long num = (long) ((expiresAt.Z() - now.Z()).TotalSeconds);
		request.ur("ExpiresIn", "" + num);
		request.ur("OAuthRefreshToken", oauth.aP());
		request.Iq();
	}

	/// <summary>
	/// Sets up OAuth 2.0 with the token and authorize endpoints and the success and failure pages,
	/// lets gLB.C run the exchange, and reports the result through N.
	/// </summary>
	public void rc(gFX request)
	{
		gLz oauth = gLz.Fj(request);
		oauth.l("2.0");
		oauth.F("https://connect.squareup.com/oauth2/token");
		oauth.i("https://connect.squareup.com/oauth2/authorize");
		oauth.Fx("Square Authorization Successful!");
		oauth.Fp("Square Authorization Failed!");
		// auth_mode is compared after upper-casing: APP selects mode 1, and any other value,
		// including an empty one, selects mode 0.
		string text = request.Ie("auth_mode").ToUpper();
		if((grI.TY(text) || !text.Equals("APP")))
		{
			gLB.C(oauth, request, true, 0);
		}
		else
		{
			gLB.C(oauth, request, true, 1);
		}
		N(request, oauth);
	}
}
internal class gLj:QW
{
	public string at()
	{
		gAT builder = new gAT();
		builder.VI("<rsb:info desc='Generate user authorization url.'>");
		builder.VI("<input name='Scope' desc='The specific permissions request from the user.'/>");
		builder.VI("<input name='client_id' required='true' desc='The client id.'/>");
		builder.VI("<input name='callback_url' desc='The callback URL.'/>");
		builder.VI("<input name='grant_type' values='code,token' default='code' desc='Authorization grant type. Only available for OAUTH v2.0.'/>");
		builder.VI("<output name='url' desc='The URL used to be user authorization.'/>");
		builder.VI("</rsb:info>");
		string info = builder.ToString();
		return info;
	}

	public void rc(gFX request)
	{
		gLz oauth = gLz.Fj(request);
		request.ur("url", U(oauth, request));
		request.Iq();
	}

	/// <summary>
	/// Sets OAuth 2.0 and the authorize endpoint, and copies scope and grant_type (as
	/// response_type) into oauth.ai() only when they are supplied. gLB.H then composes the URL.
	/// </summary>
	public static string U(gLz oauth, gFX request)
	{
		oauth.l("2.0");
		oauth.i("https://connect.squareup.com/oauth2/authorize");
		if((!grI.TY(request.Ie("scope"))))
		{
			oauth.ai().U("scope", request.Ie("scope"));
		}
		if((!grI.TY(request.Ie("grant_type"))))
		{
			oauth.ai().U("response_type", request.Ie("grant_type"));
		}
		string result = gLB.H(oauth, request, true);
		return result;
	}
}
/// <summary>
/// Error factory: C builds gPn errors through grP.H, with the shared instance m as the message
/// source.
/// </summary>
internal class gLe:KB {

	private gId<string, string> messages = null;

	protected internal gLe() {
		messages = new gId<string, string>();
		messages.W("Column {0} is required", "");
		messages.W("Operator {0} not supported", "");
	}

	/// <summary>
	/// Replaces the message with its registered entry when the language equals grP.U and the lookup
	/// finds one; otherwise the message is returned unchanged.
	/// </summary>
	public string ct(string language, string message) {
		string text = message;
		if((language.Equals(grP.U))) {
			string str = messages.s(message);
			if((str != null)) {
				text = str;
			}
		}
		string result = text;
		return result;
	}

	public static gPn C(string code, string message, params object[] args) {
		gPn error = grP.H(m, code, message, args);
		return error;
	}

	/// <summary>
	/// Shared instance that C passes to grP.H.
	/// </summary>
	public static gLe m = new gLe();
}
}
