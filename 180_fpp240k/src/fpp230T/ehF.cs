/*
 * Forms a capacity-bound collection of eQy items. It calls U on the item found for a key passed to
 * Kl, and on every item in the map passed to Kq.
 */
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
	internal class ehF : ehs<eQy>
	{
		public ehF(int capacity) : base(capacity)
		{
		}

        protected internal override void Kl(string key)
        {
            eQy item = this.G(key);
            if (item != null)
            {
                item.U();
            }
        }

        protected internal override void Kq(GKL<string, eQy> items)
        {
            foreach (eQy item in items.G())
            {
                item.U();
            }
        }
	}
}
