/*
 * pBF passes every node on to base.az after looking at comparison nodes, and the constructor used
 * picks its mode. Built with a criteria map, it records each column comparison it finds as a pBS
 * entry under the lowercase column name. Built with a column, value and count, it returns a
 * replacement for a comparison that uses jkz.L on that key column. The replacement comes from a
 * generated select on table t, either an IN list or a single quoted value.
 */
using System;
using evdefen.util;
using evdefen.core.meta.jpp;
using evdefen.core.meta.jqj;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.meta.soap;
using evdefen.core.odata.protocol;
using evdefen.core.meta.util;
namespace fn200a
{
	internal sealed class pBF : va
	{
		public pBF(WjL<string, pBS> criteria)
		{
			this.criteria = criteria;
		}
		public pBF(string column, string value, int count)
		{
			keyColumn = column;
			this.keyValue = value;
			this.valueCount = count;
		}
		protected override jSQ az(jSQ node)
		{
			if (node is jSE)
			{
					jSE comparison = (jSE) node;
					jkz op = comparison.S();
					string column = null;
					string value = null;
					// Three operand shapes are read. In the first two the column is on one side
					// and the other side is not jvW. In the third the column is on the left and
					// the right side is jvW, and dF.X gathers its values; value is kept only when
					// exactly one is found and otherwise stays null.
					if (comparison.Q() is jvk && !(comparison.h() is jvW))
					{
							column = ((jvk) comparison.Q()).Fu();
							jSh operand = comparison.h();
							value = operand.Fd().U((string) null);
					}
					else if (comparison.h() is jvk && !(comparison.Q() is jvW))
					{
							column = ((jvk) comparison.h()).Fu();
							jSh operand = comparison.Q();
							value = operand.Fd().U((string) null);
					}
					else if (comparison.Q() is jvk && comparison.h() is jvW)
					{
							column = ((jvk) comparison.Q()).Fu();
							jBS<string> values = new jBS<string>();
							dF.X((jSh) comparison, values, column, -1);
							if (values.ts() == 1)
							{
									value = values.gj(0);
							}
					}
					if (this.criteria != null)
					{
							if (column != null)
							{
									pBS entry = new pBS();
									entry.rc(column);
									entry.rV(value);
									entry.rE(op);
									// Keying by ToLower() means TripId and tripid share the key
									// tripid.
									this.criteria.Hg(column.ToLower(), entry);
							}
					}
					else
					{
							if (op == jkz.L && FO.mj(column, keyColumn))
							{
									// When valueCount is above zero, keyValue is used as the IN
									// list. Otherwise single quotes in it are doubled and it is
									// compared as one literal, so O'Hara becomes 'O''Hara'.
									if (this.valueCount > 0)
									{
											return jhv.p("select * from t where [" + keyColumn + "] IN (" + this.keyValue + ")").U().tk();
									}
									return jhv.p("select * from t where [" + keyColumn + "]='" + (this.keyValue == null ? null : this.keyValue.Replace("'", "''")) + "'").U().tk();
							}
					}
			}
			return base.az(node);
		}
		private string keyColumn;
		private string keyValue;
		private int valueCount;
		private WjL<string, pBS> criteria;
	}

}
