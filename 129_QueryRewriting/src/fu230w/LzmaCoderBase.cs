/*
 * Tracks the LZMA coder's state index from 0 to 11, which moves on after each literal, match, rep
 * or short-rep, and maps a match length to one of four length-to-position slots.
 */
namespace fu230w
{
	internal abstract class LzmaCoderBase
	{
		public struct State
		{
			public uint Index;

			public void Init()
			{
				this.Index = 0u;
			}

			public void UpdateChar()
			{
				// States 0 to 3 fall to 0, states 4 to 9 drop by 3 and states 10 to 11 drop by 6,
				// so 8 and 11 both become 5.
				if (this.Index < 4u)
				{
					this.Index = 0u;
				}
				else
				{
					if (this.Index < 10u)
					{
						this.Index -= 3u;
					}
					else
					{
						this.Index -= 6u;
					}
				}
			}

			public void UpdateMatch()
			{
				this.Index = (uint)((this.Index < 7u) ? 7 : 10);
			}

			public void UpdateRep()
			{
				this.Index = (uint)((this.Index < 7u) ? 8 : 11);
			}

			public void UpdateShortRep()
			{
				this.Index = (uint)((this.Index < 7u) ? 9 : 11);
			}

			public bool IsCharState()
			{
				return this.Index < 7u;
			}
		}

		public static uint GetLenToPosState(uint len)
		{
			// Lengths 2 to 5 give slots 0 to 3 and any longer length gives 3; a length under 2
			// wraps as unsigned and also gives 3.
			len -= 2u;
			uint result;
			if (len < 4u)
			{
				result = len;
			}
			else
			{
				result = 3u;
			}
			return result;
		}

    }
}
