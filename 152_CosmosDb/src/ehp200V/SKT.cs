/*
 * Static helpers shared by the handlers: string cleanup, writing column schema rows into a gMn,
 * copying one gfd into another, and the reflection SKp uses to build and de-duplicate handler
 * instances.
 */
using System;
using System.Globalization;

namespace ehp200V
{
	internal class SKT
	{
		private static CT helper = new CT();

		public static bool V = false;

		public static string c(string s)
		{
			gBS builder = new gBS();
			// Every char in the Unicode CurrencySymbol category and every '%' is dropped, and the
			// rest keep their order: "$1,200%" becomes "1,200".
			for (int i = 0; i < s.Length; i++)
			{
				char value = s[i];
				if (char.GetUnicodeCategory(value) != UnicodeCategory.CurrencySymbol && value != '%')
				{
					builder.Md(value);
				}
			}
			return builder.ToString();
		}

		public static void v(gMn dBParms, nYU column)
		{
			gfd item = dBParms.Mn();
			item.yT("@isschema", "true");
			// Catalog and schema names are written only when dZ.rK is false for them; the other
			// fields are always written, flags as "true" or "false", and My is called once the row
			// is complete.
			if (!dZ.rK(column.o()))
			{
				item.yT("CatalogName", column.o());
			}
			if (!dZ.rK(column.G()))
			{
				item.yT("SchemaName", column.G());
			}
			item.yT("TableName", column.m());
			item.yT("ColumnName", column.c());
			item.yT("DataTypeName", column.Z());
			item.yT("Description", column.Yc());
			item.yT("IsKey", column.Yd() ? "true" : "false");
			item.yT("IsNullable", column.Yr() ? "true" : "false");
			item.yT("Ordinal", string.Concat(column.Y()));
			dBParms.My();
		}

		public static void w(gfd input, gfd output)
		{
			// HH(null) runs before the copy; each attribute name is then copied with all its
			// indexed values, and each value keeps its index j.
			output.HH(null);
			output.HO(input.MW());
			string[] array = input.Mi();
			foreach (string text in array)
			{
				for (int j = 0; j < input.Hi(text); j++)
				{
					output.dT(text, input.yb(text, j), j);
				}
			}
		}

		public static object G(Type type)
		{
			try
			{
				// A type with no public parameterless constructor makes GetConstructor return
				// null, so Invoke fails; that failure, like one thrown by the constructor, comes
				// out as CQ with code "500".
				return type.GetConstructor(new Type[0]).Invoke(new object[0]);
			}
			catch (Exception e)
			{
				throw new CQ("500", dZ.AE(e));
			}
		}

		public static bool x(object[] items, Type type)
		{
			// Exact runtime types are compared, so an instance of a subclass does not match; an
			// empty array gives false.
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i].GetType().Equals(type))
				{
					return true;
				}
			}
			return false;
		}
	}
}
