/*
 * Supplies translated error messages and builds errors. Ys looks a message up in the table only
 * when the category equals FKJ.a, and U creates an Fiq through FKJ.o using the shared instance k.
 */
using System;
using System.Data.Common;
using evdefen.argument;
using evdefen.util;
using dpg;

namespace cx160D
{
	internal class FbW : vs
	{
		protected internal FbW()
		{
			this.translations = new FoE<string, string>();
			// Both keys map to null, and Ys keeps the original message when the lookup gives null.
			// So these messages come back unchanged.
			this.translations.J("Column {0} is required", null);
			this.translations.J("Operator {0} not supported", null);
		}

		public string Ys(string category, string message)
		{
			string text = message;
			if (category.Equals(FKJ.a))
			{
				string text2 = this.translations.F(message);
				if (text2 != null)
				{
					text = text2;
				}
			}
			return text;
		}

		public static Fiq U(string code, string message, params object[] array)
		{
			return FKJ.o(FbW.k, code, message, array);
		}

		public static FbW k = new FbW();

		private FoE<string, string> translations = null;
	}
}
