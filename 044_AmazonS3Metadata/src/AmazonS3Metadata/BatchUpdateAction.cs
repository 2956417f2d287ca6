/*
 * Runs a batch update of list items through a BatchClient and writes one output row for each batch
 * result. Execute checks the required inputs and then builds rows in one of two modes. When
 * "itemcount" is set, it builds that many rows whose fields come from the repeated "fieldname"
 * inputs. Otherwise it builds a single row keyed by "ID" from "itemid", followed by the name/value
 * pairs. This action is registered as the client's handler before ExecuteBatch. WriteBatchResult
 * reads the itemCount field that Execute sets and uses it to choose which outputs to write.
 */
using System;

namespace AmazonS3Metadata
{
    internal class BatchUpdateAction : ActionBase, IExecutable
    {
        public void Execute(IActionContext input)
        {
            // The action passes itself to the client, and is registered again as the handler just
            // before ExecuteBatch.
            BatchClient client = new BatchClient(this);
            RequestHelper.Configure(input, client);
            // Platform configuration has to be applied before any request is sent, so it comes
            // right after the shared connection settings.
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                client.Config("UsePlatformHTTPClient=true");
            }
            // Both "list" and "itemid" are required in both modes, even though the itemcount mode
            // never reads "itemid".
            RequestHelper.RequireInput("list", input);
            RequestHelper.RequireInput("itemid", input);
            try
            {
                client.SetListName(input.GetInput("list"));
                // "continueonerror" is passed through as a raw config string, so its value reaches
                // the client exactly as given.
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("continueonerror")))
                {
                    client.Config("ContinueOnError=" + input.GetInput("continueonerror"));
                }
            }
            catch (ClientException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
            catch (FlattenException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                throw;
            }
            // This check runs in both modes. For example, three "name" inputs and two "value"
            // inputs throw before any row is built.
            int nameCount = input.GetInputCount("name");
            int valueCount = input.GetInputCount("value");
            if (nameCount != valueCount)
            {
                throw ErrorMessages.CreateException("SharePoint Exception", "Your parameter names and values must contain the same number of entries.");
            }
            try
            {
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("itemcount")))
                {
                    // An itemcount that cannot be parsed becomes -1. The loop then runs zero
                    // times, and WriteBatchResult falls into its single-item branch.
                    itemCount = ResponseDecoder.ParseInt(input.GetInput("itemcount"), -1);
                    for (int row = 0; row < itemCount; row++)
                    {
                        client.AddRow();
                        // Every row gets the same field list, one field for each "fieldname"
                        // input, so field f is named by the f-th fieldname.
                        client.SetFieldCount(row, input.GetInputCount("fieldname"));
                        for (int field = 0; field < client.GetFieldCount(row); field++)
                        {
                            client.SelectField(row, field);
                            string fieldName = input.GetInputAt("fieldname", field);
                            client.SetFieldName(row, fieldName);
                            // If an input keyed "attr_" plus the field name exists, values are
                            // read from that key instead. For example, fieldname "Title" with an
                            // "attr_Title" input reads "attr_Title" at index row.
                            if (input.GetInputs().FindKeys("attr_" + fieldName).Length > 0)
                            {
                                fieldName = "attr_" + fieldName;
                            }
                            // Values are indexed by row, so the value for row r comes from the
                            // r-th entry of the input named after the field.
                            string value = input.GetInputAt(fieldName, row);
                            value = !ResponseDecoder.IsNullOrEmpty(value) ? ResponseDecoder.Decode(value) : "";
                            // Formats are indexed by field, not by row, so every row uses the same
                            // format for a given column.
                            string format = ResponseDecoder.DefaultIfEmpty(input.GetInputAt("format", field), "String");
                            if (!ResponseDecoder.IsNullOrEmpty(format))
                            {
                                format = format.ToLower();
                                // Datetime conversion is skipped for empty values. A boolean value
                                // that is empty or cannot be parsed becomes "0".
                                if (format.Equals("datetime") && !ResponseDecoder.IsNullOrEmpty(value))
                                {
                                    value = RequestHelper.FormatDate(value);
                                }
                                else if (format.Equals("boolean"))
                                {
                                    value = ResponseDecoder.ParseBool(value, false) ? "1" : "0";
                                }
                            }
                            client.SetFieldValue(row, value);
                        }
                    }
                }
                else
                {
                    client.AddRow();
                    // The newly added row is the last one, so its index is the row count minus
                    // one.
                    int row = client.GetRowCount() - 1;
                    // The count is valueCount + 1 because field 0 holds the "ID" and the
                    // name/value pairs start at field 1.
                    client.SetFieldCount(row, valueCount + 1);
                    client.SelectField(row, 0);
                    client.SetFieldName(row, "ID");
                    client.SetFieldValue(row, input.GetInput("itemid"));
                    for (int i = 0; i < valueCount; i++)
                    {
                        // Each value is formatted with the format at the same index i, defaulting
                        // to "String".
                        string value = RequestHelper.FormatValue(input.GetInputAt("value", i), ResponseDecoder.DefaultIfEmpty(input.GetInputAt("format", i), "String"));
                        client.SelectField(row, i + 1);
                        client.SetFieldName(row, input.GetInputAt("name", i));
                        client.SetFieldValue(row, value);
                    }
                }
                client.SetHandler(this);
                client.ExecuteBatch();
            }
            catch (ClientException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                // In itemcount mode, an error with code 909 is cleaned up but not reported. In
                // single-item mode, every ClientException is reported.
                if (ResponseDecoder.IsNullOrEmpty(input.GetInput("itemcount")) || ex.GetCode() != 909)
                {
                    RequestHelper.ReportError(input, ex);
                }
            }
            catch (FlattenException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                throw;
            }
            RequestHelper.Complete(input, client);
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        /// <summary>
        /// Called for each result record. It always outputs "id" from "ows_id". In itemcount mode,
        /// Success depends on whether "errortext" is empty, and any error text is copied to
        /// ErrorMessage.
        /// </summary>
        public void WriteBatchResult(IActionContext output)
        {
            IPropertyBag record = output.GetCurrentRecord();
            output.SetOutput("id", output.GetCurrentRecord().GetValue("ows_id"));
            if (itemCount > -1)
            {
                if (ResponseDecoder.IsNullOrEmpty(record.GetValue("errortext")))
                {
                    output.SetOutput("Success", "true");
                }
                else
                {
                    output.SetOutput("Success", "false");
                    output.SetOutput("ErrorMessage", record.GetValue("errortext"));
                }
            }
            else
            {
                // Single-item mode reports the title and a fixed affected-row count of 1.
                output.SetOutput("title", record.GetValue("ows_title"));
                output.SetOutput("@affectedrows", "1");
                output.SetOutput("result", "true");
            }
            output.WriteRow();
        }

        /// <summary>
        /// -1 marks single-item mode. Only Execute changes it, and only when an "itemcount" input
        /// is present.
        /// </summary>
        private int itemCount = -1;
    }
}
