/*
 * A sealed account type that adds no members beyond its base.
 */
namespace rno150J 
{
	sealed class BankAccount : TA
	{
		/// <summary>
		/// Passes id and name unchanged to the base constructor.
		/// </summary>
		public BankAccount(int id, string name) : base(id, name) {}
		

	}

}
