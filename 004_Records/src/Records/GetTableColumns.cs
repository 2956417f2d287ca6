/*
 * Command that configures an HttpRequest from the 'server' value through CommandBase helpers and
 * hands the text it obtains to a ResultFormatter mapped so that each /name path becomes a
 * tablename output. Execute stores the request in cds, prepares the pipeline, optionally switches
 * it to the platform HTTP client, then formats. Any failure is passed to CommandBase.l together
 * with the pipeline and rethrown wrapped in PluginException. GetDescription returns whatever the
 * overridable BuildDescriptionXml produces.
 */
using System;

namespace Records
{
    /// <summary>
    /// Lists the tables (buckets) on the server.
    /// </summary>
    internal class GetTableColumns : ICommand
    {
        private IRequest cds = null;

        public void Execute(IRequest context)
        {
            this.cds = context;
            HttpRequest pipeline = new HttpRequest();
            ResultFormatter cdr = new ResultFormatter (this.cds);
            ValueMap args = new ValueMap();
            CommandBase.s(this.cds, pipeline);
            
            // The platform HTTP client option is set only when ArgumentHelper.g() holds, and it is
            // set before the server address is applied.
            if (ArgumentHelper.g()) {
                ArgumentHelper.je(this.cds, null);
                pipeline.Pc("UsePlatformHTTPClient=true");
            }
                        
            try
            {
                // The address comes from the 'server' value combined with CommandBase.cdn, whereas
                // the document commands use CommandBase.cdo.
                pipeline.PO (CommandBase.v (this.cds.Dq("server"), CommandBase.cdn));
                pipeline.PK(pipeline.n());
                CommandBase.Q(this.cds, pipeline);
                // source is the text that cdr.d receives below, after ArgumentHelper.WX has been
                // applied to pipeline.X().
                string source = ArgumentHelper.WX(pipeline.X());

                // The /name to tablename mapping is registered with cdr.v before cdr.d is given
                // the text, so the mapping is already in place when the text is parsed.
                args.e("/name", "tablename");
                cdr.v(args, "/", false);
                
                cdr.d(source);
                cdr.d ();
            }
            catch (Exception ex)
            {
                // The error is reported through CommandBase.l with the pipeline first, and then
                // rethrown so that callers see a PluginException.
                CommandBase.l(this.cds, pipeline, ex);
                throw new PluginException(ex);
            }
        }

        /// <summary>
        /// Returns a resources string for the input type being handled.
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            string to = BuildDescriptionXml();
            return to;
        }
    
        protected internal virtual string BuildDescriptionXml()
        {
            string to = "<rsb:info desc='Gets fields from the specified bucket on the Couchbase server.'>"+CommandBase.g+"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=server                desc='The address of the Couchbase server.'/><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
            return to;
        }
    }
}
