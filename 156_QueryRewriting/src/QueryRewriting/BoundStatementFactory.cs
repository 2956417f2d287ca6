/*
 * Creates a fresh ProviderConnection for each requested name and, when a connection is stored,
 * attaches the option setter given at construction as its listener.
 */
namespace QueryRewriting {
	#region Using directives


	#endregion

	#region Class
internal class BoundStatementFactory : IItemStore2 {
		
#region Field
    private IOptionSetter optionSetter;

#endregion

		
#region Constructors
    public BoundStatementFactory(IOptionSetter optionSetter)
		: 	base() {
        this.optionSetter = optionSetter;
    }

#endregion

		
#region Public methods
    public ProviderConnection Find(string name) {
        // Nothing is cached, so repeated lookups of one name return distinct objects.
        ProviderConnection connection = new ProviderConnection(name);
        return connection;
    }

    public void Store(ProviderConnection connection) {
        connection.SetListener(optionSetter);
    }
#endregion

	}
	#endregion
	
}
