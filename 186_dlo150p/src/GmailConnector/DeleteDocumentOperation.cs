/*
 * Deletes a Docs item found by id or by name. Execute requires one of the two and resolves it with
 * ResolveDocumentId, which uses the id input directly when present and otherwise searches by exact
 * title. It sends a delete to DocsFeedUrl + "/" + id + "?delete=true" through the inherited a,
 * with an If-Match header. The outputs echo the name and id inputs rather than anything read from
 * the reply.
 */
using System;
namespace GmailConnector
{
    class DeleteDocumentOperation : DocsOperationBase, IOperation {
        public void Execute(IRequestContext context) {
            string id = context.tE("id"), name = context.tE("name");
            if (OperationHelper.S())
            {
                OperationHelper.KT(context, null);
            }
            w = context;
            if (OperationHelper.Bh(name) && OperationHelper.Bh(id)) {
                throw ErrorFactory.r("DocsDeleteException", "You must specify either name or Id.", new object[0]);
            }
            // auth is requested only after the name-or-id check, so a call missing both fails
            // before c is reached.
            string auth = c(context, DocsOperationBase.DocsServiceName);
            string url = DocsOperationBase.DocsFeedUrl;
            // isfolder only changes how a name is searched; when an id input is present it has no
            // effect.
            bool isFolder = OperationHelper.j(context.tE("isfolder"), false);
            string sResourceId = ResolveDocumentId(context, name, isFolder);
            url += "/" + OperationHelper.BX(sResourceId) + "?delete=true";
            string response = null;
            try {
                JsonObject headers = new JsonObject();
                // With no etag the header is "*", which under HTTP If-Match matches any current
                // version. A supplied etag limits the delete to an item that still carries that
                // etag.
                if (OperationHelper.Bh(context.tE("etag"))) {
                    headers.g("If-Match", "*");
                } else {
                    headers.g("If-Match", context.tE("etag"));
                }
                response = a(DocsConstants.o, "", auth, url, headers, "3.0");
            } catch (GoogleApiException Exception) {
                if (response != null && !response.Equals("")) {
                    throw new OperationException(response);
                }
                throw new OperationException(Exception);
            }
            // Null inputs are reported as empty strings, so both outputs always exist after a
            // successful delete.
            context.ps("name", name ?? "");
            context.ps("id", id ?? "");
            context.ps("success", "true");
            context.pv("Document deleted", null);
        }



        public string GetDescriptor() {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Deletes the specified document from Google Docs.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='name'          desc='Name of the document to be deleted. Required if &apos;id&apos; is not specified.' />");
            builder.Dt("<input name='id'            desc='The ID of the document to be deleted. Required if &apos;name&apos; is not specified. Providing this reducing the traffic to the Google server.' />");
            builder.Dt("<input name='etag'          desc='The etag value for the document. This prevents deleting a documented updated since the etag value was retreived.' />");
            builder.Dt("<input name='isfolder'      desc='Set if delete a folder.' value='FALSE,TRUE' def='FALSE' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name=id             desc='The ID of the deleted document. Based on operation input.' />");
            builder.Dt("<output name=name           desc='The name of the deleted document. Based on operation input.' />");
            builder.Dt("<output name=success        desc='Indication that the operation was successfully completed.'  />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
