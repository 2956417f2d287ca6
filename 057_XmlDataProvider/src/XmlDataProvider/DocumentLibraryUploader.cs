/*
 * Runs a command that adds a local file to a named document library through a client built around
 * this command, taking every setting from the execution context passed to Execute. Execute first
 * hands the library value to the client, then checks the file and name values, and finally passes
 * the file, name and comment to the client. It writes a "result" of "true" back to the context on
 * success.
 */
using System;
using System.IO;

namespace XmlDataProvider
{
    internal class DocumentLibraryUploader : ICommand, IDocumentUploader
    {
        private IExecutionContext context;

        public void Execute(IExecutionContext pstrOwner)
        {
            this.context = pstrOwner;

            ISharePointClient listService = new ISharePointClient(this);

            SharePointHelper.w(pstrOwner, listService);
            SharePointHelper.H("library", pstrOwner);

            bool usePlatformClient = StringHelper.P();

            // The client gets the "UsePlatformHTTPClient=true" setting before the library is
            // passed to it.
            if (usePlatformClient)
            {
                StringHelper.at(pstrOwner, null);
                listService.SD("UsePlatformHTTPClient=true");
            }

            // On failure, the helpers receive the client and the exception, and the exception is
            // rethrown wrapped in ConnectorException, so the file values are never read.
            try
            {
                listService.MX(pstrOwner.Ys("library"));
            }
            catch (Exception e)
            {
                SharePointHelper.L(pstrOwner, listService, e);
                throw new ConnectorException(e);
            }

            string file = pstrOwner.Ys("file");
            string name = pstrOwner.Ys("name");
            string comment = SharePointHelper.V("comment", pstrOwner, "");

            // The file is checked before the name, because an empty name is filled in from the
            // file.
            if (StringHelper.LJ(file))
            {
                throw ExceptionFactory.ov("SharePoint Exception", "The local filename is invalid.", new object[0]);
            }

            // A missing name is taken from the file through the context's "file.service" object,
            // and an IOException from it is rethrown wrapped in ConnectorException.
            if (StringHelper.LJ(name))
            {
                IFileService fileService = (IFileService)pstrOwner.YX("file.service");

                try
                {
                    name = fileService.WN(file);
                }
                catch (IOException e)
                {
                    throw new ConnectorException(e);
                }
            }

            // This block has no throw of its own, unlike the library step. Any exception goes to L
            // and T, and "result" is set to "true" only after every earlier call succeeds.
            try
            {
                listService.T(file);
                listService.y(name, comment);

                SharePointHelper.n(pstrOwner, listService);

                pstrOwner.Jf("result", "true");
                pstrOwner.JU("Successfully added the document to document library " + pstrOwner.Ys("library"), null);
            }
            catch (Exception e)
            {
                SharePointHelper.L(pstrOwner, listService, e);

                SharePointHelper.T(pstrOwner, e);
            }
        }

        public string GetDefaultComment()
        {
            string text = "";
            return text;
        }

        public void ApplyUploadOptions(string url, string user, string password, string archiveName, string archiveNodeID, string destinationTypeName, string destinationFieldName, bool overwrite)
        {
        }

        public void ApplyDocumentLimits(string specificType, string specificName, string definitionType, long definitionTotalSize, string definitionName, string comment)
        {
        }
    }
}
