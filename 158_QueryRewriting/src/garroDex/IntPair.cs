#region Using directives
using System.Web;

#endregion



namespace garroDex {
/// <summary>
/// Mutable holder for two integers exposed as public fields.
/// </summary>
internal sealed class IntPair
{
	public int First;
	public int Second;

    /// <summary>
    /// Sets nothing, so First and Second start at zero.
    /// </summary>
    public IntPair() {
        
    }
}
}
