/*
 * Holds one SVB instance, g, which the static factories pass to pJ.f to build Af errors. j has no
 * arguments, G takes a code and arguments, and f always uses code "500". L looks up a translation
 * in the messages table only for the language pJ.E.
 */
using System;
namespace rxo220u
{
	internal class SVB : Y
	{
		public static SVB g;
		/// <summary>
		/// The static constructor runs before any use of g, so the factories always pass an
		/// instance that has been built.
		/// </summary>
		static SVB()
		{
			g = new SVB();
		}
		private clp<string, string> messages = null;
		protected internal SVB()
		{
			// The table is created empty here.
			this.messages = new clp<string, string>();
		}
		public static Af j(string code, string message)
		{
			Af c = G(code, message, new object[0]);
			return c;
		}
		public static Af G(string code, string message, object[] args)
		{
			Af d = pJ.f(g, code, message, args);
			return d;
		}
		public static Af f(string message, params object[] args)
		{
			Af c = pJ.f(g, "500", message, args);
			return c;
		}
		/// <summary>
		/// L returns the original message unless language equals pJ.E and the lookup returns a
		/// value that pO.YF does not treat as empty.
		/// </summary>
		public string L(string language, string message)
		{
			string result = message;
			if (language.Equals(pJ.E))
			{
				string translated = this.messages.m(message);
				if (!pO.YF(translated))
				{
					result = translated;
				}
			}
			return result;
		}
	}
}
