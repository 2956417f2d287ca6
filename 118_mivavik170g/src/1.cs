namespace mivavik170g
{
	public class CGh : mivavik170g.CfF
	{
		/// <summary>
		/// The natural index.
		/// </summary>
		public global::System.Collections.Generic.List<mivavik170g.C12> Yc {
			get;
			// Only CGh can replace the list, but callers can still change its contents.
			private set;
		}

	}
	
	public sealed class CME : mivavik170g.CE4
	{
		/// <summary>
		/// Gets the result arguments.
		/// </summary>
		public global::System.Collections.Generic.IList<mivavik170g.Cxt> apJ {
			get;
			private set;
		}

	}
	
	public class Cx7 : mivavik170g.CDy
	{
		/// <summary>
		/// Result of aggregate function.
		/// </summary>
		public Cx6 Ah {
			get;
			private set;
		}

	}
}
