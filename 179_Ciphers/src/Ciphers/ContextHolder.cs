/*
 * Stores four BigNumber values passed in at construction and hands each back through its own
 * getter, with no checks or changes in between.
 */
namespace Ciphers
{
	internal sealed class ContextHolder : CryptoBase
	{
		/// <summary>
		/// Arguments are kept as given, including null; nothing in this sealed class reassigns the
		/// fields after construction.
		/// </summary>
		public ContextHolder(BigNumber primary, BigNumber secondary, BigNumber alternate, BigNumber fallback)
		{
			this.fallback = null;
			this.primary = primary;
			this.secondary = secondary;
			this.alternate = alternate;
			this.fallback = fallback;
		}

		public BigNumber GetPrimary()
		{
			return this.primary;
		}

		public BigNumber GetSecondary()
		{
			return this.secondary;
		}

		public BigNumber GetAlternate()
		{
			return this.alternate;
		}

		public BigNumber GetFallback()
		{
			return this.fallback;
		}

		private BigNumber primary;

		private BigNumber secondary;

		private BigNumber alternate;

		private BigNumber fallback;
	}
}
