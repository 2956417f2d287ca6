/*
 * Rewrites a two-argument DATE_TRUNC2(part, value) call into T-SQL that moves the value back to
 * the start of the given part. It counts the whole parts since an anchor with DATEDIFF and adds
 * them back to that same anchor with DATEADD. The part name must appear in supportedParts, and
 * whether it also appears in subMinuteParts decides the anchor. Calls with any other argument
 * count go to KCP.RM, which returns them unchanged.
 */
using System;

namespace ruo240C
{
	internal sealed class KCB : KCP
	{
		private string functionName = "DATE_TRUNC2";

		/// <summary>
		/// Part names accepted as the first argument, each matched in turn with UK.Xd; any other
		/// name makes RM throw.
		/// </summary>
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
		/// These parts anchor on the value's own date rather than a fixed time, which keeps
		/// DATEDIFF counts small: milliseconds within one day stay below 86,400,000.
		/// </summary>
		private string[] subMinuteParts = new string[]
		{
			"second",
			"ss",
			"s",
			"millisecond",
			"ms"
		};

		public KCB()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 2)
			{
				string part = ((vqP)arguments.x(0)).I();
				bool isSupported = false;
				string[] array = this.supportedParts;
				for (int i = 0; i < array.Length; i++)
				{
					string candidate = array[i];
					if (UK.Xd(part, candidate))
					{
						isSupported = true;
						break;
					}
				}
				if (!isSupported)
				{
					throw new Exception("Unsupported date type: " + part);
				}
				bool isSubMinute = false;
				array = this.subMinuteParts;
				for (int i = 0; i < array.Length; i++)
				{
					string candidate = array[i];
					if (UK.Xd(part, candidate))
					{
						isSubMinute = true;
						break;
					}
				}
				vdB anchor;
				if (!isSubMinute)
				{
					anchor = new GHm(GHJ.Time, "00:00:00");
				}
				else
				{
					vsl<vdB> castArguments = new vsl<vdB>(2);
					castArguments.Add(arguments.x(1));
					castArguments.Add(new GHm(GHJ.String, "date"));
					vds cast = new vds("CAST", castArguments);
					vsl<vdB> convertArguments = new vsl<vdB>(3);
					convertArguments.Add(new vqN("varchar"));
					convertArguments.Add(cast);
					convertArguments.Add(new GHm(GHJ.String, "23"));
					anchor = new vds("CONVERT", convertArguments);
				}
				vsl<vdB> diffArguments = new vsl<vdB>(3);
				diffArguments.Add(arguments.x(0));
				diffArguments.Add(anchor);
				diffArguments.Add(arguments.x(1));
				vds diff = new vds("DATEDIFF", diffArguments);
				vsl<vdB> addArguments = new vsl<vdB>(3);
				addArguments.Add(arguments.x(0));
				addArguments.Add(diff);
				addArguments.Add(anchor);
				result = new vds("DATEADD", function.x(), addArguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
