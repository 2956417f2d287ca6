/*
 * Runs an LDAP search driven by named inputs. OW copies dn, scope, filter, sort order, page size,
 * time limit, returned-attribute limits and the value-return flag onto a new dN bound to this
 * object, then calls l, m and finally Q. Per-column push formats and encodings are collected into
 * two Mxo maps keyed by lowercased column name. A mismatched count of paired inputs throws before
 * the filter is set or m is called. T becomes true only when the result code from Y is zero.
 */
using System;
namespace gallaZa
{
	internal class MtF : MHH, dw
	{
		public string qs()
		{
			// The descriptor inserts cew after the opening tag. Inputs whose names end in # are
			// repeated, and OW reads them with yc for the count and qi for each item. The declared
			// defaults are filter objectClass=*, scope BASEOBJECT and pageSize 250.
			string result = "<rsb:info desc='Search the directory server using the base object specified in dn, using filter.'>" + this.cew + "<input name=authdn             desc='The Distinguished Name of a user with search permissions. Needed only if anonymous searching is not allowed.' source=ldap_authdn /><input name=password           desc='The password for the authdn user. Needed only if providing authdn.' source=ldap_password /><input name=dn                 desc='The path on the server to perform the search operation on.  Leaving this attribute empty will cause the operation to do a DSE Search (Directory Specific Entries).' default='' /><input name=filter             desc='The filter to use for searching.'  required=true default='objectClass=*'/><input name=sortAttributes     desc='The string of attribute names to sort on. Example: age -cn' /><input name=limitAttributes#   desc='Limits search results so only the specified attributes will be returned.' /><input name=returnValues       desc='Whether or not to return attribute values, or just the attribute name.' values='TRUE,FALSE' default='TRUE'/><input name=scope              desc='Controls the scope of LDAP search operations. Values can be BASEOBJECT, SINGLELEVEL, WHOLESUBTREE.' values='BASEOBJECT,SINGLELEVEL,WHOLESUBTREE' default='BASEOBJECT' required=true/><input name=pageSize           desc='The maximum number of results per page. This is done internally, and simply determines how many records get returned by the server at a time.  A value of 0 will attempt to get all the records back in a single page.' default='250' /><input name=sizeLimit          desc='Maximum number of entries that can be returned by the next search operation.  A value of 0 means that no size limits are in effect for the search.' default='0'/><input name=timeLimit          desc='A time limit for the next search operation (in seconds).  A value of 0 means that no time limits are in effect for the search.' default='0'/><input name=pushDataFormat#    desc='The format to push the data in.' options='HASH,DELIMITED,BYCOLUMN'/><input name=pushDataFormatCol# desc='The corresponding columnName for the pushDataFormat.' /><input name=encodingType#      desc='The encoding type of the corresponding encodingColumn' options='BASE64,UTF8' /><input name=encodingCol#       desc='The encoding column of the corresponding encodingType' /><input name=delimiter          desc='If pushing data as delimited, this sets the delimiter character' default=';' /><output name=*                 desc='Attribute values.  If there is more than one value, the attribute names are followed by an index that specifies their position in the value list.'/><output name=dn                desc='The Distinguished Name of the entry.'/></rsb:info>";
			return result;
		}

		public void OW(MKF input)
		{
			// A fresh dN is created on every call, so settings from an earlier search on this
			// object are not carried into S.
			this.a = input;
			this.S = new dN(this);
			this.cen = "search";
			this.d(this.cen);
			this.x();
			this.S.C(input.yX("dn"));
			// Scope is matched without regard to case: "WholeSubtree" lowercases to "wholesubtree"
			// and sets 2, and "SingleLevel" sets 1. BASEOBJECT, an empty string or any unknown
			// text falls through to 0.
			string scope = MaN.Yl(input.yX("scope").ToLower(), "");
			bool flag = scope.Equals("singlelevel");
			if (flag)
			{
				this.S.m(1);
			}
			else
			{
				flag = scope.Equals("wholesubtree");
				if (flag)
				{
					this.S.m(2);
				}
				else
				{
					this.S.m(0);
				}
			}
			// Push formats are optional, but when present each pushDataFormat item needs a
			// pushDataFormatCol partner at the same position. Example: column "Mail" with format
			// "DELIMITED" stores key "mail" with value "DELIMITED"; two formats with one column
			// throw instead.
			flag = (input.yc("pushDataFormat") > 0);
			if (flag)
			{
				flag = (input.yc("pushDataFormat") != input.yc("pushDataFormatCol"));
				if (flag)
				{
					throw MHz.P("LDAP Search Entries Exception", "pushDataFormat and pushDataFormatCol must be the same length.", new object[0]);
				}
				this.ces = new Mxo();
				for (int i = 0; i < input.yc("pushDataFormat"); i++)
				{
					this.ces.R(input.qi("pushDataFormatCol", i).ToLower(), input.qi("pushDataFormat", i));
				}
			}
			// Encodings follow the same pairing rule, with the lowercased encodingCol as key and
			// encodingType as value.
			flag = (input.yc("encodingType") > 0);
			if (flag)
			{
				flag = (input.yc("encodingType") != input.yc("encodingCol"));
				if (flag)
				{
					throw MHz.P("LDAP Search Entries Exception", "encodingType and encodingCol must be the same length.", new object[0]);
				}
				this.ceu = new Mxo();
				for (int j = 0; j < input.yc("encodingType"); j++)
				{
					this.ceu.R(input.qi("encodingCol", j).ToLower(), input.qi("encodingType", j));
				}
			}
			// The three numeric limits are read through MaN.Q under the same "ldap:search" label.
			// The size limit is kept in field n, while the time limit and page size go only to S.
			int timeLimit = MaN.Q(input, "timeLimit", "ldap:search");
			int pageSize = MaN.Q(input, "pagesize", "ldap:search");
			this.n = MaN.Q(input, "sizeLimit", "ldap:search");
			string sortAttributes = MaN.Yl(input.yX("sortAttributes"), "");
			string filter = MaN.Yl(input.yX("filter"), "");
			this.S.KG(sortAttributes);
			this.S.Ks(timeLimit);
			this.S.o(pageSize);
			this.S.Q(MaN.Yk(input.yX("returnValues"), true));
			// Each limit attribute is added to S and also written with a trailing tab, between a
			// header call and a closing empty call.
			this.Y("LDAP Search: LimitAttributes: ", 3, true, false, true);
			for (int k = 0; k < input.yc("limitAttributes"); k++)
			{
				this.S.G(input.qi("limitAttributes", k));
				this.Y(input.qi("limitAttributes", k) + "\t", 3, false, false, false);
			}
			this.Y("", 3, true, false, false);
			this.Y(string.Concat(new object[]
			{
				"LDAP Search: Filter='",
				filter,
				"' Sort='",
				sortAttributes,
				"' PageSize='",
				pageSize,
				"' SearchSize='",
				this.n,
				"' TimeLimit='",
				timeLimit,
				"'"
			}), 3, true, false, true);
			// The filter is set last, after every other option, and then l and m run before the
			// result code is checked.
			this.S.Kd(filter);
			this.l();
			this.m();
			// A zero result code from S.Y marks success in T; any other code leaves T as it was.
			bool flag2 = this.S.Y() == 0;
			if (flag2)
			{
				this.T = true;
			}
			this.Q();
		}

		internal MxE U = new MxE();
	}
}
