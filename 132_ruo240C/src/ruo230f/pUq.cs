/*
 * Rewrites DATE_TRUNC2(part, value) into DATEADD(part, DATEDIFF(part, anchor, value), anchor),
 * which counts whole units from an anchor and adds them back. The part text comes from the first
 * argument and must match supportedParts, or the call throws. Any argument count other than two is
 * left unchanged. For example, truncating 10:30:45.250 to second yields 10:30:45.000.
 */
using System;
using System.Runtime.CompilerServices;
using System.Data.Common;
namespace ruo230f
{
	internal sealed class pUq : pUp
	{
		private string functionName = "DATE_TRUNC2";

		private string[] supportedParts = new string[]
		{
			"year",
			"yyyy",
			"yy",
			"quarter",
			"qq",
			"q",
			"month",
			"mm",
			"m",
			"day",
			"dd",
			"d",
			"hour",
			"hh",
			"minute",
			"mi",
			"n",
			"second",
			"ss",
			"s",
			"millisecond",
			"ms"
		};

		/// <summary>
		/// For these parts the anchor is midnight of the value's own day rather than the time-only
		/// literal, which keeps DATEDIFF's integer count small for fine units.
		/// </summary>
		private string[] timeParts = new string[]
		{
			"second",
			"ss",
			"s",
			"millisecond",
			"ms"
		};

		public pUq()
		{
			this.J = this.functionName;
		}

		public override XUK DE(XUm node)
		{
			XUd<XUK> args = ((XtL)node).t();
			XUK result;
			if (args.V() == 2)
			{
				string text = ((XtY)args.e(0)).t();
				bool flag = false;
				string[] array = this.supportedParts;
				for (int i = 0; i < array.Length; i++)
				{
					string candidate = array[i];
					if (qr.cj(text, candidate))
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					throw new Exception("Unsupported date type: " + text);
				}
				bool flag2 = false;
				array = this.timeParts;
				for (int i = 0; i < array.Length; i++)
				{
					string candidate = array[i];
					if (qr.cj(text, candidate))
					{
						flag2 = true;
						break;
					}
				}
				// The literal anchor converts to a fixed base point. The other branch builds
				// CONVERT(varchar, CAST(value AS date), 23), the value's day as a yyyy-mm-dd
				// string.
				XUK right;
				if (!flag2)
				{
					right = new XrG(Xrj.V, "00:00:00");
				}
				else
				{
					XUd<XUK> castArgs = new XUd<XUK>(2);
					castArgs.Add(args.e(1));
					castArgs.Add(new XrG(Xrj.Z, "date"));
					XtL cast = new XtL("CAST", castArgs);
					XUd<XUK> convertArgs = new XUd<XUK>(3);
					convertArgs.Add(new XtK("varchar"));
					convertArgs.Add(cast);
					convertArgs.Add(new XrG(Xrj.Z, "23"));
					right = new XtL("CONVERT", convertArgs);
				}
				XUd<XUK> diffArgs = new XUd<XUK>(3);
				diffArgs.Add(args.e(0));
				diffArgs.Add(right);
				diffArgs.Add(args.e(1));
				XtL diff = new XtL("DATEDIFF", diffArgs);
				XUd<XUK> addArgs = new XUd<XUK>(3);
				addArgs.Add(args.e(0));
				addArgs.Add(diff);
				addArgs.Add(right);
				result = new XtL("DATEADD", node.l(), addArgs);
			}
			else
			{
				result = base.DE(node);
			}
			return result;
		}
	}
}
