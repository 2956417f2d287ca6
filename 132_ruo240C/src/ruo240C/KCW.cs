/*
 * Rewrites two-argument SUBSTRING(s, start) as SUBSTRING(s, start, LEN(s)), whose length always
 * reaches the end; 'abcde' from 3 becomes SUBSTRING('abcde', 3, 5), yielding 'cde'. Other argument
 * counts stay unchanged.
 */
namespace ruo240C
{
	internal sealed class KCW : KCP
	{
		private string functionName = "SUBSTRING";

		public KCW()
		{
			this.t = this.functionName;
		}

		public override vdB RM(vdd function)
		{
			vsl<vdB> arguments = ((vds)function).f();
			vdB result;
			if (arguments.H() == 2)
			{
				vsl<vdB> newArguments = new vsl<vdB>(3);
				vsl<vdB> lengthArguments = new vsl<vdB>(1);
				lengthArguments.Add(arguments.x(0));
				vds length = new vds("LEN", lengthArguments);
				newArguments.Add(arguments.x(0));
				newArguments.Add(arguments.x(1));
				newArguments.Add(length);
				result = new vds("SUBSTRING", function.x(), newArguments);
			}
			else
			{
				result = base.RM(function);
			}
			return result;
		}
	}
}
