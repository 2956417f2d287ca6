/*
 * pBS holds one comparison recorded by pBF: rc sets the column name, rV the compared value and rE
 * the operator. value can be null, because pBF passes null when the jvW case yields other than
 * exactly one value.
 */
using evdefen.util;
using evdefen.core.meta.jqj;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.meta.odata.json;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.common.oauth;
using evdefen.core.meta.soap;
using evdefen.core.odata.protocol;
namespace fn200a
{
	internal class pBS
	{
		public pBS()
		{
		}
		public void rc(string column)
		{
			name = column;
		}
		public void rE(jkz op)
		{
			this.op = op;
		}
		public void rV(string text)
		{
			this.value = text;
		}
		private string name;
		private string value;
		private jkz op;
	}

}
