/*
 * Stores user, password and realm strings, each empty by default. Clone returns a memberwise copy
 * that shares those strings.
 */
namespace QueryRewriting
{
	internal sealed class NameTriple : KeyBase
	{
		public NameTriple()
		{
			this.user = "";
			this.password = "";
			this.realm = "";
		}

		public NameTriple(string _user, string _pass, string _realm)
		{
			this.user = _user;
			this.password = _pass;
			this.realm = _realm;
		}

		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		private string user;

		private string password;

		private string realm;
	}
}
