/*
 * Declares two internal classes whose constructors only pass a name and owner to their base
 * classes.
 */
namespace mivavik170g
{
	internal sealed class CfP : mivavik170g.Cfu
	{
		public CfP(string name, mivavik170g.CfT owner) : base(name, owner)
		{
		}
		
		public static string v = "VALUEOFFUNC";
		
	}
	
	internal abstract class CYW : mivavik170g.CfJ, mivavik170g.CfT, mivavik170g.CfY
	{
		public CYW(string name, mivavik170g.CfT owner) : base(name, owner)
		{
		}
		
		/// <summary>
		/// Always returns null unless a subclass overrides it.
		/// </summary>
		protected override mivavik170g.Pm aP()
		{
			mivavik170g.Pm result = null;
			return result;
		}
		
	}
}
