/*
 * Internal pair type adding no members of its own to PairBase.
 */
namespace App.Pairs
{
	internal class PairHolder : PairBase
	{
		/// <summary>
		/// Both objects go unchanged, in order, to PairBase's constructor.
		/// </summary>
		public PairHolder(object first, object second) : base(first, second)
		{
		}
	}
}
