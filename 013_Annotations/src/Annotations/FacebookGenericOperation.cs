/*
 * Runs a general FacebookOps operation. Execute initializes from the context, loads columns and
 * field values, optionally lets ConnectionHelper.y adjust Entity, then runs an ObjectQuery through
 * PrepareResults and finishes with ProcessRecords. Records given to AddRecord are unwrapped and
 * collected in Results.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace Annotations
{
    internal class FacebookGenericOperation : ConnectorBase, DataQuery, ExecutionOptions
    {
        public void Execute(ExecutionContext context) //Execute
        {
            Initialize(context);
            LoadColumns();
            MapFieldValues();
            // ConnectionHelper.y runs only when ConnectionHelper.r accepts the connection, and it
            // comes before PrepareResults so its changes to Entity are part of the request.
            if (ConnectionHelper.r(Connection))
            {
                ConnectionHelper.y(Context, Connection, Entity);
            }

            try
            {
                PrepareResults(new ObjectQuery(), Entity, this);
            }
            catch (ConnectorRuntimeException ex)
            {
                // Only ConnectorRuntimeException is caught. An access-token message first triggers
                // ConnectionHelper.B, the error is then rethrown wrapped, and ProcessRecords is
                // skipped on any failure.
                if (ex.Message.Contains("Error validating access token"))
                {
                    ConnectionHelper.B(Connection);
                }

                throw new ConnectorRuntimeException(ex);
            }

            ProcessRecords();
        }

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Jm("<rsb:info                     desc='Performs a FacebookOps operation.'>");
            builder.Jm("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
            builder.Jm("<output name='id'             desc='Id of the returned entity.' />");
            builder.Jm("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.Jm("</rsb:info>");

            string description = builder.ToString();
            return description;
        }

        public void AddRecord(Record2 record)
        {
            // Results holds Record, so each incoming Record2 is converted through IRecordWrapper.y
            // before it is added.
            Record result = ((IRecordWrapper)record).y();
            Results.Add(result);
        }
    }

}
