/*
 * Prepares an OData read and post-processes its rows. bS turns connection options into Prefer
 * preferences, can switch on change tracking, and merges the preferences into an existing Prefer
 * header or adds a new one. nD removes the $filter parameter from a URL. With change tracking on,
 * the delta link and each row's reason are mapped to extra columns, a $deltatoken taken from the
 * query criteria is added to the URL, and vn marks rows as deleted or not. RD stores query, which
 * EnableChangeTracking, GetDeltaToken and LoadKeyColumns read.
 */
using System;
using System.Data.CData;
using System.Data.CData.CSCore;
using System.Data.CData.CSCore.Json;
using System.Data.CData.CSCore.Schema;
using System.Data.CData.CSCore.Transaction;

namespace ljo230d {
    partial class IHD : Ixm, Wl {
	public void RD(uWB context)
	{
		this.query = ((CxH) context.Aj("query")).g();
		this.e(context, new IHl());
	}
	protected internal override void bS()
	{
		this.includeFormattedValues = this.dxa.pu("IncludeFormattedValues", false);
		this.changeTracking = this.dxa.pu("EnableChangeTracking", false);
		bool includeLookupLogicalName = this.dxa.pu("IncludeLookUpLogicalName", false);
		// IncludeLookUpLogicalName requests every annotation (*), which also covers the formatted
		// value. Otherwise only the FormattedValue annotation is requested.
		string annotations = (includeLookupLogicalName) ? "*" : "OData.Community.Display.V1.FormattedValue";
		// A page size equal to the default of 5000 adds no odata.maxpagesize preference.
		int pageSize = this.dxa.pI("pagesize", 5000);
		if (pageSize != 5000)
		{
			this.preferences.K("odata.maxpagesize", vE.op(pageSize));
		}
		if (this.includeFormattedValues || includeLookupLogicalName)
		{
			// The annotation list is quoted, for example odata.include-annotations="*".
			this.preferences.K("odata.include-annotations", "\"" + annotations + "\"");
		}
		if (this.changeTracking)
		{
			this.EnableChangeTracking();
		}
		// Header slots are numbered from 1, as in header:name#1. If several slots are named
		// Prefer, each one replaces preferHeader, so only the last is rewritten with the missing
		// preferences added.
		int headerCount = this.dws.OE("header:name");
		int index = 1;
		int preferIndex = -1;
		while (index <= headerCount)
		{
			if (vE.pb(this.dws.OC("header:name#" + index), "Prefer"))
			{
				string preferValue = this.dws.OC("header:value#" + index);
				this.preferHeader = new Imm();
				this.preferHeader.OG(preferValue);
				this.AppendPreferences(preferValue);
				preferIndex = index;
			}
			index++;
		}
		// With no Prefer header, the preferences alone form the value, and it goes in slot
		// headerCount + 1. With two existing headers, for example, it becomes header:name#3.
		if (preferIndex == -1)
		{
			this.preferHeader = new Imm();
			this.AppendPreferences("");
		}
		if (!vE.qq(this.preferHeader.ToString()))
		{
			// Writes to the Prefer slot found above, or to a new slot after the last header.
			this.dws.lq("header:name#" + ((preferIndex == -1) ? (headerCount + 1) : preferIndex), "Prefer");
			this.dws.lq("header:value#" + ((preferIndex == -1) ? (headerCount + 1) : preferIndex), this.preferHeader.ToString());
		}
	}
	/// <summary>
	/// Rebuilds the query string without its $filter parameter and leaves other parameters in
	/// order. For example, ?$select=a&amp;$filter=x eq 1&amp;$top=5 becomes ?$select=a&amp;$top=5:
	/// $select is emitted at its =, =a at the next &amp;, $filter and its value are dropped, and
	/// then &amp;$top and =5 follow.
	/// </summary>
	public override string nD(string url)
	{
		string result;
		if (!vE.xK(url, "$filter", false))
		{
			result = url;
		}
		else
		{
			// Index 0 separates parameters, and index 1 separates a name from its value.
			char[] separators = new char[]{'&', '='};
			bool inParentheses = false;
			bool inValue = false;
			bool isFilter = false;
			bool hasParameter = false;
			string rewritten;
			try
			{
				Imm builder = new Imm();
				int queryStart = url.IndexOf('?') + 1;
				builder.OG(ImN.H(url, 0, queryStart));
				char[] chars = ImN.e(url, queryStart).ToCharArray();
				Imm token = new Imm();
				int position = 0;
				while (position < chars.Length)
				{
					char current = chars[position];
					// Separators inside parentheses stay in the token, so a value such as f(a=b&c)
					// is kept whole.
					if (current == '(')
					{
						inParentheses = true;
						token.OG(current);
					}
					else
					{
						if (current == ')')
						{
							inParentheses = false;
							token.OG(current);
						}
						else
						{
							// At a top-level &, a finished value is appended as =value unless it
							// belongs to $filter. An & with an empty token changes nothing.
							if (current == separators[0] && !inParentheses)
							{
								if (token.K() > 0)
								{
									inValue = false;
									if (!isFilter)
									{
										builder.OG(separators[1]).OG(token);
									}
									token = new Imm();
								}
							}
							else
							{
								// At the first top-level = after a name, the name is emitted,
								// preceded by & once a parameter has already been kept, unless the
								// name is $filter. Further = signs are kept as value text because
								// inValue is set.
								if (current == separators[1] && !inParentheses && !inValue)
								{
									if (token.K() > 0)
									{
										inValue = true;
										isFilter = vE.pb(token.ToString(), "$filter");
										if (!isFilter)
										{
											if (hasParameter)
											{
												builder.OG(separators[0]);
											}
											builder.OG(token);
											hasParameter = true;
										}
										token = new Imm();
									}
								}
								else
								{
									token.OG(current);
								}
							}
						}
					}
					position = position + 1;
				}
				// The last value has no trailing &, so it is flushed here.
				if (token.K() > 0 && !isFilter)
				{
					builder.OG(separators[1]).OG(token);
				}
				rewritten = builder.ToString();
			}
			catch (Exception)
			{
				// Any exception during the rewrite falls back to the original URL.
				rewritten = url;
			}
			result = rewritten;
		}
		return result;
	}
	private void EnableChangeTracking()
	{
		bool supported = IHl.K(this.dxa, this.query.x());
		bool hasToken;
		if (supported)
		{
			this.preferences.K("odata.track-changes", "");
			int elementIndex = this.dws.OE("elementmap:path");
			this.dws.EG("elementmap:name", "nextdeltatoken", elementIndex);
			this.dws.EG("elementmap:path", "[@odata.deltaLink]", elementIndex);
			this.dws.EG("elementmap:name", "deltaoperation", elementIndex + 1);
			this.dws.EG("elementmap:path", "value/reason", elementIndex + 1);
			string deltaToken;
			hasToken = (deltaToken = this.GetDeltaToken()) != null;
			if (hasToken)
			{
				int paramIndex = this.dws.OE("customurlparams");
				this.dws.EG("customurlparams", "$deltatoken=" + deltaToken, paramIndex);
			}
			this.deltaMode = ((deltaToken == null) ? IHD.Pb.yH : IHD.Pb.hY);
		}
		else
		{
			throw IHv.P("500", "The change tracking feature is not supported for the [{0}] table.", new object[]{this.query.x()});
		}
	}
	/// <summary>
	/// No criteria means a request without a token. Otherwise the criteria must pass IHl.P, and the
	/// $deltatoken parameter is taken from the query part of the link value. A link without ? or
	/// without $deltatoken throws.
	/// </summary>
	private string GetDeltaToken()
	{
		CQz criteria = this.query.Wb();
		string result;
		if (criteria == null)
		{
			result = null;
		}
		else
		{
			if (IHl.P(this.dxa, criteria, this.query.x()))
			{
				string deltaLink = ((Ctu) criteria).K().Xy().N(null);
				string token = null;
				int queryIndex = deltaLink.IndexOf("?");
				if (queryIndex != -1)
				{
					IIv names = new IIv();
					IIv values = new IIv();
					vE.xV(ImN.e(deltaLink, queryIndex + 1), names, values);
					int tokenIndex = names.IndexOf("$deltatoken");
					if (tokenIndex != -1)
					{
						token = (string) values.N(tokenIndex);
					}
				}
				if (token == null)
				{
					throw IHv.P("500", "Error when trying to retrieve the delta token. Error: {0}", new object[]{"-1"});
				}
				result = vE.qn(token);
			}
			else
			{
				throw IHv.P("500", "The filters are not supported when change tracking is enabled.", new object[0]);
			}
		}
		return result;
	}
	/// <summary>
	/// Appends each preference key that vE.xK does not find in existing, separated by commas, as
	/// key or key=value. For example, existing return=representation plus a page size of 100 gives
	/// return=representation,odata.maxpagesize=100.
	/// </summary>
	private void AppendPreferences(string existing)
	{
		IIr keys = this.preferences.F();
		while (keys.DE())
		{
			string key = (string) keys.DC();
			if (!vE.xK(existing, key, true))
			{
				if (!vE.qq(this.preferHeader.ToString()))
				{
					this.preferHeader.OG(",");
				}
				this.preferHeader.OG(key);
				string value;
				if (!vE.qq(value = this.preferences.o(key)))
				{
					this.preferHeader.OG("=").OG(value);
				}
			}
		}
	}
	/// <summary>
	/// Maps lower-cased response property names to lower-cased column names. With dwx set, all
	/// three etag spellings map to etag. When formatted values are on, _display columns map from
	/// the internal name plus the FormattedValue annotation. Other columns are skipped when the
	/// internal name is empty, starts with CData., is a navigation, or equals the column name. A
	/// slash becomes an underscore, so Address/City maps as address_city.
	/// </summary>
	public override uav<string, string> tp(uNu[] columns, bool keepEtag, bool flag)
	{
		uav<string, string> map = new uav<string, string>();
		if (this.dwx)
		{
			map.K("_@etag", "etag");
			map.K("entry:entry_etag", "etag");
			map.K("odata.etag", "etag");
		}
		int index = 0;
		while (index < columns.Length)
		{
			uNu column = columns[index];
			bool isDisplay = vE.z(column.c(), "_display", false);
			string internalName;
			if (isDisplay && this.includeFormattedValues)
			{
				internalName = column.kb("other:internalcolumnname") + "@OData.Community.Display.V1.FormattedValue";
				map.K(internalName.ToLower(), column.c().ToLower());
			}
			else
			{
				internalName = column.kb("other:internalcolumnname");
				if (!vE.qq(internalName) && !(internalName.IndexOf("CData.") == 0) && !vE.pl(column.kb("other:isnavigation"), false))
				{
					internalName = internalName.Replace("/", "_");
					if (!vE.pb(internalName, column.c()))
					{
						internalName = internalName.ToLower();
						// Etag-named properties are left out unless keepEtag is set, covering
						// exactly etag or etag followed by text that vE.np accepts.
						bool isEtag = !keepEtag && this.dwx && internalName.IndexOf("etag") == 0 && (internalName.Length == 4 || vE.np(ImN.e(internalName, 4)));
						if (!isEtag)
						{
							map.K(internalName.ToLower(), column.c().ToLower());
						}
					}
				}
			}
			index = index + 1;
		}
		return map;
	}
	public override void vn(ICF row)
	{
		// Only delta responses carry a reason. Rows whose deltaoperation is deleted get
		// deltaisdeleted=true and their id copied into the key column, and all other rows get
		// false.
		if (this.changeTracking && this.deltaMode == IHD.Pb.hY)
		{
			if (vE.pb(row.OC("deltaoperation"), "deleted"))
			{
				row.lq("deltaisdeleted", "true");
				this.SetDeletedKey(row, row.OC("id"));
			}
			else
			{
				row.lq("deltaisdeleted", "false");
			}
		}
		base.vn(row);
	}
	private void SetDeletedKey(ICF row, string id)
	{
		if (!vE.qq(id))
		{
			// Key columns are loaded once, on the first deleted row.
			if (this.keyColumns == null)
			{
				this.LoadKeyColumns();
			}
			// LoadKeyColumns stops once keyColumns.B() exceeds 1, and the id is copied only while
			// it stays at 1 or less.
			if (this.keyColumns.B() <= 1)
			{
				row.lq(this.keyColumns.Q(0).c().ToLower(), id);
			}
		}
	}
	private void LoadKeyColumns()
	{
		this.keyColumns = new CQa<uNu>();
		uNu[] columns = Hl.J(this.dxa, this.query.x());
		int index = 0;
		uNu column;
		while (index < columns.Length)
		{
			column = columns[index];
			if (column.hA())
			{
				this.keyColumns.Add(column);
			}
			if (this.keyColumns.B() > 1)
			{
				break;
			}
			index++;
		}
	}
	/// <summary>
	/// Prefer entries with optional values, filled by bS and EnableChangeTracking and merged by
	/// AppendPreferences.
	/// </summary>
	private uav<string, string> preferences = new uav<string, string>();
	private bool includeFormattedValues;
	private bool changeTracking;
	private IHD.Pb deltaMode;
	private CoN query;
	private CQa<uNu> keyColumns;
	private Imm preferHeader = null;
	public string vS()
	{
		string result = "";
		return result;
	}
    }
}
