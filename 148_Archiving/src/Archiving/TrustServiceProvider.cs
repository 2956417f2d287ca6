/*
 * Record of one trust service provider: its name, trade name, URI and list of TrustService
 * objects. TrustListImporter.ParseProviders creates one per provider entry, sets the three strings
 * and adds each service once its certificates are collected. Every field starts as an empty string
 * or an empty list.
 */
using System;

namespace Archiving {
////////////////////////////////////////////////////////////////////////////////
// This class represents a trust service provider.
////////////////////////////////////////////////////////////////////////////////
internal sealed class TrustServiceProvider {
    ////////////////////////////////////////////////////////////////////////////////
    // Class variables
    private String providerName;		// Name
    private String tradeName;		// TradeName
    private String uri;	// URI
    /// <summary>
    /// ResetState replaces this with a new empty list, dropping any services added earlier.
    /// </summary>
    private ObjectList services;	// Services

    ////////////////////////////////////////////////////////////////////////////////
    // Public constructors, properties, and methods

    ////////////////////////////////////////////////////////////////////////////////
    // This constructor creates a TrustServiceProvider object.
    public TrustServiceProvider ()
    {
        // Initialize the class variables
        ResetState();
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method resets this object to its initial state.
    public void ResetState ()
    {
        providerName = "";
        tradeName = "";
        uri = "";
        services = new ObjectList();
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method sets the TSP name for this provider.
    public void SetProviderName (String value)
    {
        // The setters store the value as given, including null.
        providerName = value;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method sets the TSP trade name for this provider.
    public void SetTradeName (String value)
    {
        tradeName = value;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method sets the TSP URI for this provider.
    public void SetUri (String value)
    {
        uri = value;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method adds a service to this provider.
    public void AddService (TrustService service)
    {
        // No duplicate check is made here.
        services.Add(service);
    }
}
} // namespace Archiving
