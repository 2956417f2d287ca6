using System;
using System.Transactions;
namespace NetSuiteConnector{
/// <summary>
/// Writer that sets its value back to zero both when it is built and after every Reset, so a reused
/// instance starts from the same point as a new one.
/// </summary>
internal sealed class ResetWriter : ChunkedBase{


    public ResetWriter(Object owner, Object properties):base(owner, properties){
	
	s(0);	
    }

    /// <summary>
    /// Resets the component so it can be reused.  
    /// </summary>	
    public override void Reset()
    {
	
	base.Reset();
	// This runs after base.Reset so the zero is not overwritten by whatever the base class
	// restores.
	s(0);

    }

}
}
