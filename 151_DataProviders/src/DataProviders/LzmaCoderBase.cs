/*
 * Provides a length bucket and a state value, from 0 to 11, that tracks the kinds of recent
 * symbols.
 */
namespace DataProviders {
internal abstract class LzmaCoderBase
{
    
	protected LzmaCoderBase()
	{
	}
    
	
	public static uint GetLenToPosState(uint len)
	{
		// Lengths 2 to 5 map to 0 to 3 and longer ones to 3; a length below 2 wraps as uint and
		// also gives 3.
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
	
	public struct StateTracker
	{
		
		public uint State;
		
		public void Reset()
		{
			this.State = 0u;
		}
		
		public void UpdateLiteral()
		{
			// States below 7 follow a literal. A literal sends states 0-3 to 0, lowers 4-9 by 3 (7
			// becomes 4) and lowers 10-11 by 6.
			if (this.State < 4u)
			{
				this.State = 0u;
				return;
			}
			if (this.State < 10u)
			{
				this.State -= 3u;
				return;
			}
			this.State -= 6u;
		}
		
		public void UpdateMatch()
		{
			this.State = ((this.State < 7u) ? 7u : 10u);
		}
		
		public void UpdateRep()
		{
			this.State = ((this.State < 7u) ? 8u : 11u);
		}
		
		
		public void UpdateShortRep()
		{
			this.State = ((this.State < 7u) ? 9u : 11u);
		}
		
		public bool IsLiteralState()
		{
			return this.State < 7u;
		}
	}
}
}
