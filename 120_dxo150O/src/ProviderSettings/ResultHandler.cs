/*
 * Hooks tenant slicing into detail expansion. When slicing is enabled and the planned term is a
 * SELECT, TableDescriptor.ApplySliceFilters adds slice conditions to the request before the base
 * expansion runs.
 */
using System.Data;
using System.Reflection;
namespace ProviderSettings
{
    class ResultHandler : DetailsFilterBase
    {
        private ConnectionContext connection;
        private bool slicingEnabled;
        private bool autoExpandDetails;

        public ResultHandler(ConnectionContext connectionContext, ContextOptions options, bool enableSlicing)
          : base(connectionContext, options)
        {
            connection = connectionContext;
            slicingEnabled = enableSlicing;
            try
            {
                // This value is passed on as the autoSlice flag of ApplySliceFilters, so
                // auto-sliced tables are narrowed only when it is on. An unreadable value counts
                // as false.
                autoExpandDetails = NameEncoder.ToBool(connectionContext.GetProperty("AutoExpandDetails"), false);
            }
            catch (XeroException)
            {
                autoExpandDetails = false;
            }
        }

        public override ProcessResult ApplyExpansion(RequestContext context, ProcessingState state, int index)
        {
          QueryTerm term = context.GetPlanItem().GetTerm();
          if (this.slicingEnabled && term.GetKind() == FilterKind.Select)
          {
            QueryRequest request = term.GetRequest();
            TableDescriptor.ApplySliceFilters(connection, request, autoExpandDetails);
          }
          return base.ApplyExpansion(context, state, index);
        }
    }
}
