using System.Timers;

namespace fi240Q
{
    internal sealed class KKR
    {
	    /// <summary>
	    /// Holds public fields with defaults and no logic; callers read and write them directly.
	    /// </summary>
	    public bool e = true;

	    public long I = 0L;

	    public CLY E = null;

	    public string D = "";

	    public string b = "";

	    public string u = "";

	    public string J = "";

	    public bool W = false;    

	    public KKR() { }
    }
}
