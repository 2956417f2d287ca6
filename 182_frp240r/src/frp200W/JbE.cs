/*
 * Renders SQL text for a dialect that quotes identifiers with double quotes, and rewrites CAST
 * calls so their target type names fit the dialect, using a static name table. A flag set by yW or
 * r switches which JxR value JM reports, and once set it stays set for the instance.
 */
using System;

namespace frp200W
{
	internal class JbE : UbQ
	{
		private bool useAlternateStyle = false;

		/// <summary>
		/// Keys are upper-case type names. Values begin with a space because the CAST writer
		/// appends them directly after " AS".
		/// </summary>
		private static PUT<string, string> CastTypes;

		static JbE()
		{
			JbE.CastTypes = new PUT<string, string>();
			JbE.CastTypes.Y("DOUBLE", " DOUBLE PRECISION");
			JbE.CastTypes.Y("TINYINT", " BIT");
			JbE.CastTypes.Y("FLOAT", " REAL");
			JbE.CastTypes.Y("DATETIME", " TIMESTAMP");
		}

		public override string iC(string name, string prefix, string suffix)
		{
			// Embedded double quotes are doubled. The prefix and suffix arguments are not used.
			string result = bV.yb(name) ? name : name.Replace("\"", "\"\"");
			return result;
		}

		public override string yW(UTV parameter)
		{
			if (parameter.n)
			{
				this.useAlternateStyle = true;
			}
			string result = base.yW(parameter);
			return result;
		}

		public override char Jv()
		{
			char result = '"';
			return result;
		}

		public override Uba JM()
		{
			Uba result = this.useAlternateStyle ? JxR.ckc : JxR.ckd;
			return result;
		}

		public override string yU(Uob expression)
		{
			string result;
			object node = expression;
			if (node is Ucn)
			{
				Ucn function = (Ucn)node;
				// Only CAST is rewritten here, and any other function call yields null.
				if (bV.KL("CAST", function.w()))
				{
					PHR builder = new PHR();
					builder.vR("CAST(");
					UoP<Uob> arguments = function.c();
					if (arguments != null && arguments.F() >= 2)
					{
						UbI formatter = UbI.OC("PgSQL_Int");
						builder.vR(formatter.dT(arguments.Y(0)));
						builder.vR(" AS");
						object target = arguments.Y(1);
						if (target is UWJ)
						{
							// The type name is uppercased before lookup. For example, CAST(x AS
							// double) finds DOUBLE and becomes "CAST(x AS DOUBLE PRECISION)",
							// while an unlisted type such as varchar is written as " VARCHAR".
							string typeName = arguments.Y(1).kT().F("").ToUpper();
							if (JbE.CastTypes.ContainsKey(typeName))
							{
								builder.vR(JbE.CastTypes.p(typeName));
							}
							else
							{
								builder.vR(" " + typeName);
							}
						}
					}
					builder.vR(")");
					result = builder.ToString();
				}
				else
				{
					result = null;
				}
			}
			else
			{
				result = base.yU(expression);
			}
			return result;
		}

		public void r()
		{
			this.useAlternateStyle = true;
		}
	}
}
