/*
 * Collects upload requests stored by index in the execution context and uploads each resulting
 * file through DocumentUploader. The key/value pairs returned for every file are assembled into
 * one XML string, which is published as XMLBatchContent. ExecuteBatchUpload drives the flow: it
 * calls Initialize, walks the indexed inputs, and fills a BatchEntry list in which each file
 * carries its own running batch number. BuildBatchXml then emits one sObjects element per batch
 * number, and AppendElement writes each name/value pair inside it.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;

namespace SalesforceConnector
{
    internal class BatchUploadOperation : SalesforceCommand, IOperation
    {
        public void ExecuteBatchUpload(IExecutionContext executionContext)
        {
            Initialize(executionContext);
            int index = 0;
            // batchIndex counts uploaded files across all indexes, not input objects, so a folder
            // holding three files yields three batch numbers under one index.
            int batchIndex = 0;
            ItemList<String[]> files = new ItemList<String[]>();
            ItemList<BatchUploadOperation.BatchEntry> entries = new ItemList<BatchUploadOperation.BatchEntry>();
            // Inputs are read at positions 0, 1, 2 and so on. The loop ends at the first index
            // whose FolderId makes Pd return true, so a gap in the numbering hides every later
            // object.
            while (!SafeStringUtil.Pd(executionContext.sV("FolderId", index)))
            {
                String folderPath = executionContext.sV("FolderPath", index);
                // flag is false only when Pd returns false for both FolderPath and FullPath, so
                // giving both rejects this object after lower indexes have already been uploaded.
                bool flag = SafeStringUtil.Pd(folderPath) || SafeStringUtil.Pd(executionContext.sV("FullPath", index));
                if (!flag)
                {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath and not both for object with index [" + index + "].");
                }
                // This check throws only when Pd returns true for all three of base64data,
                // FolderPath and FullPath.
                flag = !SafeStringUtil.Pd(executionContext.sV("base64data", index)) || !SafeStringUtil.Pd(folderPath) || !SafeStringUtil.Pd(executionContext.sV("FullPath", index));
                if (!flag)
                {
                    throw new SalesforceJobException("Please specify either a folderpath or fullpath for object with index [" + index + "].");
                }
                // FolderId, Base64Data and isBatchUpload stay fixed for this index, while Name and
                // FullPath are overwritten for each file in the inner loop.
                IOptionBag uploadOptions = executionContext.Ih();
                uploadOptions.Ts("FolderId", executionContext.sV("FolderId", index));
                uploadOptions.Ts("Base64Data", executionContext.sV("Base64Data", index));
                uploadOptions.Ts("isBatchUpload", "true");
                flag = SafeStringUtil.Pd(folderPath);
                if (!flag)
                {
                    // The folder listing replaces the list. Element 0 of each entry is used as
                    // Name and element 1 as FullPath.
                    files = AttachmentBatchOperation.ListFilesInFolder(folderPath);
                }
                else
                {
                    files.Add(new String[] { executionContext.sV("Name", index), executionContext.sV("FullPath", index) });
                }
                for (int fileIndex = 0; fileIndex < files.Pk(); fileIndex++)
                {
                    uploadOptions.Ts("Name", files.lM(fileIndex)[0]);
                    uploadOptions.Ts("FullPath", files.lM(fileIndex)[1]);
                    // Only the first returned option bag is read, and each of its keys becomes one
                    // entry tagged with this file's batchIndex.
                    IOptionBag[] results = executionContext.sF(new DocumentUploader(), uploadOptions);
                    String[] keys = results[0].IX();
                    for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
                    {
                        String key = keys[keyIndex];
                        // A value that makes Pd return true aborts the whole operation, so no XML
                        // is produced from entries already collected.
                        flag = SafeStringUtil.Pd(results[0].Gk(key));
                        if (!flag)
                        {
                            entries.Add(new BatchUploadOperation.BatchEntry(key, results[0].Gk(key), batchIndex));
                        }
                        else
                        {
                            throw new SalesforceJobException("There was an error reading your request, make sure there an no empty files in the request.");
                        }
                    }
                    batchIndex++;
                }
                // The FullPath branch appends rather than assigns, so without this the next index
                // would upload this file again.
                files.Clear();
                index++;
            }
            String batchContent = BuildBatchXml(entries, "Document");
            executionContext.su("XMLBatchContent", batchContent);
            executionContext.IM();
        }

        private void AppendElement(String name, String value, QueryTextBuilder builder)
        {
            bool flag = SafeStringUtil.Pd(name) || SafeStringUtil.Pd(value);
            if (!flag)
            {
                builder.GD("<ns:").GD(name).GD(">").GD(value).GD("").GD(name).GD(">");
            }
        }

        /// <summary>
        /// Entries arrive in rising BatchIndex order, so a change in BatchIndex starts a new
        /// sObjects element. For entries tagged 0, 0, 1, the output is one element holding two
        /// pairs, then a second holding one. With no entries, only the closing tag is written.
        /// </summary>
        private String BuildBatchXml(ItemList<BatchUploadOperation.BatchEntry> entries, String objectType)
        {
            QueryTextBuilder builder = new QueryTextBuilder();
            // Batch numbers start at 0, so -1 makes the first entry always open an element. The
            // earlier element is closed only when builder.p() is above zero.
            int currentBatch = -1;
            int position = 0;
            while (position < entries.Pk())
            {
                bool sameBatch = entries.lM(position).BatchIndex == currentBatch;
                if (!sameBatch)
                {
                    currentBatch = entries.lM(position).BatchIndex;
                    sameBatch = builder.p() > 0;
                    if (sameBatch)
                    {
                        builder.GD("</sObjects>");
                    }
                    builder.GD("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "' xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
                }
                AppendElement(entries.lM(position).ElementName, entries.lM(position).ElementValue, builder);
                position++;
            }
            builder.GD("</sObjects>");
            String xml = builder.ToString();
            return xml;
        }
        public String GetEmptyText()
        {
            String text = "";
            return text;
        }
        public sealed class BatchEntry
        {
            public string ElementName;
            public string ElementValue;
            public int BatchIndex;

            public BatchEntry(string elementName, string elementValue, int batchIndex)
            {
                ElementName = elementName;
                ElementValue = elementValue;
                BatchIndex = batchIndex;
            }
        }
    }
}
