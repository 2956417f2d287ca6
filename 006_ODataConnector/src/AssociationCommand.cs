/*
 * Runs the association operation named by the operationname input, using one of three command
 * objects, against Query with a key filter under id. It then copies the rows it collected to the
 * host as output rows. While the command runs, CollectRow appends each record to Entries.
 * CopyRowsToContext then walks Entries, which is why Execute clears it first.
 */
namespace ODataConnector
{
    internal class AssociationCommand : ODataQueryBuilder, ICommand, IResultSink
    {
        public void Execute(ReaderContext context)
        {
            Initialize(context);
            ICommand command = null;
            string operationName = Host.Vi("operationname");
            // The operation name must match one of the three literal names exactly, because Equals
            // is case-sensitive.
            if (operationName.Equals("odataCreateAssociation"))
            {
                command = new CreateAssociation();
            }
            else if (operationName.Equals("odataListAssociations"))
            {
                command = new ListAssociations();
            }
            else if (operationName.Equals("odataRemoveAssociation"))
            {
                command = new RemoveAssociation();
            }
            Query.Ao("id", BuildKeyFilter(false, Query));
            // Entries is cleared so that rows left from an earlier call are not copied out again.
            Entries.Clear();
            context.WQ(command, Query, this);
            CopyRowsToContext();
        }

        public void CopyRowsToContext()
        {
            ServiceHost service = (ServiceHost)Host.rh("language.service");
            EntityRecord connectionItem = service.VN("_connection");
            for (int index = 0; index < Entries.I(); index++)
            {
                DataRow source = (DataRow)Entries.k(index);
                // Each source row gets its own new target row, and Host.Ve follows every copy.
                DataRow target = ((EntityRecordAccessor)Host.Vo()).X();
                target.O(source.w());
                target.C(source.H());
                Host.Ve();
            }
        }

        public string GetDescription()
        {
            TextBuilder description = new TextBuilder();
            description.rQ("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            description.rQ("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            description.rQ("<input name='*'               desc='Inputs may vary for various operations.' />");
            description.rQ("<output name='id'             desc='Id of the returned entity.' />");
            description.rQ("<output name='*'              desc='Entities may be returned with many values.' />");
            description.rQ("</rsb:info>");
            return description.ToString();
        }

        /// <summary>
        /// Sink callback: each record is converted to its DataRow and appended to Entries in the
        /// order it arrives.
        /// </summary>
        public void CollectRow(EntityRecord record)
        {
            DataRow row = ((EntityRecordAccessor)record).X();
            Entries.Add(row);
        }
    }
}
