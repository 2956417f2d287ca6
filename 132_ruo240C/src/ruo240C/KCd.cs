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
		/// CHAR_LENGTH maps to DATALENGTH, which counts bytes, so double-byte strings report twice
		/// their character count.
		/// </summary>
		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 1)
			{
				result = new vds("DATALENGTH", function.x(), arguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
