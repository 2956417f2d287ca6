/*
 * Two listing delegates, one for stored procedure parameters and one for stored procedures, each
 * hand the provider and a new ODataRequest to their base class; both report an empty content type.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using EvdeFen.Ddo.DynamicsNA.Utilities;

    // Lists the parameters of the stored procedures
    class ProcedureParametersDelegate : ODataProcedureParameters, IDelegate
    {
        public void Execute(IProvider provider)
        {
            this.ListParameters(provider, new ODataRequest());
        }

        public string GetContentType()
        {
            return "";
        }
    }

    // Lists the stored procedures
    class ProceduresDelegate : ODataProcedures, IDelegate
    {
        public void Execute(IProvider provider)
        {
            ListProcedures(provider, new ODataRequest());
        }

        public string GetContentType()
        {
            return "";
        }
    }
}
