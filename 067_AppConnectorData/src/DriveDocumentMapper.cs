/*
 * Translates between user-facing Drive document fields and the lowercase keys the requests use, in
 * both directions. MapInputs copies DocumentType (uppercased), Title, FolderId and FolderName onto
 * type, name, folderid and foldername, each only when present. MapOutputs maps the results back to
 * Id, DocumentType, FolderId and FolderName, unquoting the identifiers.
 */
using System;
using System.Collections.Generic;

namespace App.Connector.Data
{
    class DriveDocumentMapper : SheetMapperBase
    {
        protected internal override void MapInputs(RequestParameters connectionConfig)
        {
            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("DocumentType")))
            {
                connectionConfig.SetValue("type", connectionConfig.GetValue("DocumentType").ToUpper());
            }
            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("Title")))
            {
                connectionConfig.SetValue("name", connectionConfig.GetValue("Title"));
            }
            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("FolderId")))
            {
                connectionConfig.SetValue("folderid", IdFormatter.Unquote(connectionConfig.GetValue("FolderId")));
            }

            if (!StringSplitter.IsEmpty(connectionConfig.GetValue("FolderName")))
            {
                connectionConfig.SetValue("foldername", IdFormatter.Unquote(connectionConfig.GetValue("FolderName")));
            }
        }

        protected internal override void MapOutputs(RequestParameters errorList)
        {
            errorList.SetValue("Id", IdFormatter.Unquote(errorList.GetValue("Id")));
            errorList.SetValue("DocumentType", errorList.GetValue("kind"));
            // Folder fields are set only when a parent is reported. The raw ggl: parent entries
            // are then removed, so each value appears once in the output.
            if (!StringSplitter.IsEmpty(errorList.GetValue("parentid")))
            {
                errorList.SetValue("FolderId", IdFormatter.Unquote(errorList.GetValue("parentid")));
                errorList.Remove("ggl:parentid");
            }
            if (!StringSplitter.IsEmpty(errorList.GetValue("parentname")))
            {
                errorList.SetValue("FolderName", IdFormatter.Unquote(errorList.GetValue("parentname")));
                errorList.Remove("ggl:parentname");
            }
        }
    }
}
