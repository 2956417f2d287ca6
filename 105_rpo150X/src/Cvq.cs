/*
 * Rejects the rsb:pipe keyword: both building and running it throw an error telling script authors
 * to use rsb:call.
 */
namespace rpo150X
{
	/// <summary>
	/// This class implements the rsb:pipe method.
	/// </summary>
	internal sealed class Cvq: CoC , Cql , CqS
	{		
		public Cvq(CyH element)
		{
			throw new Coy("deprecated", "The rsb:pipe keyword has been deprecated. Please change the script to use rsb:call.", bpv);
		}
	
		public override void DC (Caa context)
		{
			throw new CoT ("deprecated", "The "+"rsb:pipe"+" keyword has been deprecated. Please change the script to use rsb:call."); 
		}
	}
}
