namespace mivavik170g
{
	public class Cya : System.Object
	{
		/// <summary>
		/// Indicates the type of object expression.
		/// </summary>
		public CdA Mg {
			get;
			// Only Cya itself can assign this, so even subclasses read it only.
			private set;
		}

		/// <summary>
		/// Object value.
		/// </summary>
		public global::System.Object O {
			get;
			// Subclasses may assign the value; outside code can only read it.
			protected set;
		}

	}
	
	public class CfF : mivavik170g.AZG
	{
		/// <summary>
		/// Represents the target column.
		/// </summary>
		public mivavik170g.Cfk Le {
			get;
			protected set;
		}

	}
	
	public class CE4 : mivavik170g.CdP
	{

		/// <summary>
		/// SQL source response object.
		/// </summary>
		public CXc oY {
			get;
			protected set;
		}

	}
	
	public abstract class Cs8 : System.Object
	{
		/// <summary>
		/// The <see cref="CAV"/> that manages initialization and shutdown of this connection.
		/// </summary>
		public CAV CL {
			get;
			set;
		}

	}
}
