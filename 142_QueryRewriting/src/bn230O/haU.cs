/*
 * Holds small state helpers: O maps a length to a capped bucket, and Xy steps a single number V
 * between fixed values.
 */
using bn230O.haJ;
using System.Runtime.CompilerServices;
using bn230O;


namespace bn230O
{
	internal abstract class haU
	{
		protected haU()
		{
		}

		/// <summary>
		/// Subtracts 2 and caps at 3, so 2 gives 0, 5 gives 3 and 9 gives 3; lengths below 2 wrap
		/// around as unsigned and also give 3.
		/// </summary>
		public static uint O(uint length)
		{
			length -= 2u;
			bool small = length < 4u;
			uint result;
			if (small)
			{
				result = length;
			}
			else
			{
				result = 3u;
			}
			return result;
		}

		public struct Xy
		{
			public void O()
			{
				this.V = 0u;
			}

			/// <summary>
			/// Below 4 resets to 0, 4 to 9 drops by 3, and 10 or more drops by 6; for example 8
			/// becomes 5 and 11 becomes 5.
			/// </summary>
			public void y()
			{
				bool low = this.V < 4u;
				if (low)
				{
					this.V = 0u;
				}
				else
				{
					bool middle = this.V < 10u;
					if (middle)
					{
						this.V -= 3u;
					}
					else
					{
						this.V -= 6u;
					}
				}
			}

			public void R()
			{
				this.V = ((this.V < 7u) ? 7u : 10u);
			}

			public void T()
			{
				this.V = ((this.V < 7u) ? 8u : 11u);
			}

			public void p()
			{
				this.V = ((this.V < 7u) ? 9u : 11u);
			}

			public bool C()
			{
				bool result = this.V < 7u;
				return result;
			}

			public uint V;
		}
	}
}
