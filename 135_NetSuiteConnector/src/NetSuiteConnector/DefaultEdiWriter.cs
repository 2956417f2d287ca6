using System;
namespace NetSuiteConnector{
/// <summary>
/// Writer that calls kaL(1) once on construction and otherwise behaves the same as EdiWriter.
/// </summary>
sealed class DefaultEdiWriter : EdiWriter{


/// <summary>
/// Instantiates a writer that reports its events to the given listener.  
/// </summary>
/// <param name="listener">
/// the listener that receives events
/// </param>
/// <param name="properties">
/// a list of coupling properties 
/// </param>
    public DefaultEdiWriter(Object listener, Object properties):base(listener, properties){
	
	// This runs after the base constructor has applied its defaults.
	kaL(1);
    }

}

}
