/*
 * A KeyOnlyFilter whose one flag comes from vE.Ij, with false as the second argument, when exactly
 * one parameter is given; null or any other count builds it with false.
 */
using System;
using fendavel;
namespace fendavel
{
	internal sealed class Rof :Rcx
	{
		private bool keyOnlyValue;

		public Rof(bool keyOnlyValue):base()
		{
			this.keyOnlyValue = keyOnlyValue;
		}

		public static Rof G(UfJ<string> parameters)
		{
			Rof filter;
			bool invalid = parameters == null || !(parameters.hg() == 1);
			if (!invalid)
			{
				filter = new Rof(vE.Ij(parameters.cc(0), false));
			}
			else
			{
				filter = new Rof(false);
			}
			return filter;
		}

		public override string Kt()
		{
			Rhx json = new Rhx();
			// The flag is written in lowercase but inside quotes.
			json.So("{\"type\":\"KeyOnlyFilter\",\"value\":\"").So(vE.DV(keyOnlyValue).ToLower()).So("\"}");
			string result = json.ToString();
			return result;
		}
	}
}
