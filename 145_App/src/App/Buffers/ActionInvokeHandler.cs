/*
 * Sends one action call to a REST endpoint for the current request row: Invoke stores the row
 * source, reads the operation, procedure, url and optional required-id names from it, folds those
 * ids' values into the url, then calls Dispatch, which posts or deletes.
 */
namespace App.Buffers {
	using System.Runtime.CompilerServices;

    /// <summary>
    /// Support Oracle ERP RPC invocation
    /// </summary>
    internal class ActionInvokeHandler : GeneratorBase, IItemHandler {
        // row source of the current call
        private IRowSource source;

        /// <inherits/>
        public void Invoke(IRequestContext connection, IRequestTarget query, RequestContext context) {
            // Stored because Dispatch and Finish use it later, so Invoke must run first on each
            // instance.
            source = context.GetRequest();
            string operation = source.Hu("_op");
            string procedure = source.Hu("procName");
            string url = source.Hu("url");
            string requiredIds = source.Hu("requiredId");
            if (!StringHelper.Uh(requiredIds)) {
                // fill the values of the required ids into the url
                StringBuilderWrapper ids = new StringBuilderWrapper();
                string[] names = StringHelper.ye(requiredIds, ",");
                for (int index = 0; index < names.Length; index++) {
                    string name = (string)(names[index]);
                    // Each value gets a trailing ':', so names "a,b" with values 7 and 9 give
                    // "7:9:".
                    ids.sT(source.Hu(name)).sT(":");
                }
                if (ids.S() > 0) {
                    ids.v(ids.S() - 1);
                    url = StringHelper.yZ(url, StringHelper.ye(ids.ToString(), ":"));
                }
            }
            this.Dispatch(operation, connection, url, procedure);
        }

        /// <inherits/>
        public void Dispatch(string operation, IRequestContext connection, string url, string procedure) {
            FieldMetadata[] fields = QueryFactory.m(source, procedure);
            IHttpUrl client = RestDataService.CreateRestClient(connection, url, true);
            client.x("application/vnd.oracle.adf.action+json");
            ResourceDescriptor descriptor = RestDataService.CreateSqlQuery(source, this, "/json/", false);
            HttpRequestSender sender = new HttpRequestSender(client, ((IResponseWriter)descriptor));
            sender.SetListener(new DefaultErrorHandler());
            sender.SetBody(RestPayloadBuilder.BuildJsonFieldMap(fields, source, operation));
            // Procedures that StringHelper.bH matches against "attachment" go out as DELETE with a
            // Success=True row written at once; others are POSTed and their response text reaches
            // the descriptor set as the sender's sink.
            if (StringHelper.bH(procedure, "attachment", true)) {
                sender.Delete();
                source.jw("Success", "True");
                source.fX();
            } else {
                // process response elements
                sender.Post();
            }
        }

        /// <inherits/>
        public void Finish(IRowSource row) {
            // Uses the source stored by Invoke, not the row argument.
            source.fX();
        }
    }
}
