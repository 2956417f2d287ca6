namespace ruo240C
{
	internal sealed class KCd : KCP
	{
		private string functionName = "CHAR_LENGTH";

		public KCd()
		{
			this.t = this.functionName;
		}

		/// <summary>
		/// CHAR_LENGTH maps to LEN of the text with each blank replaced, so trailing blanks count
		/// and double-byte strings report their character count.
		/// </summary>
		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 1)
			{
				vsl<vdB> replaceArguments = new vsl<vdB>(3);
				replaceArguments.Add(arguments.x(0));
				replaceArguments.Add(new GHm(GHJ.kA, " "));
				replaceArguments.Add(new GHm(GHJ.kA, "_"));
				vsl<vdB> lengthArguments = new vsl<vdB>(1);
				lengthArguments.Add(new vds("REPLACE", replaceArguments));
				result = new vds("LEN", function.x(), lengthArguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
