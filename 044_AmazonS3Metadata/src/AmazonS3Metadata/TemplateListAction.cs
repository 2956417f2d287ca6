/*
 * Lists list templates. Execute clears the collected entries, calls GetListTemplates and, after
 * Complete, writes one template/description output and message for each collected TemplateEntry.
 * Entries come only from AddTemplateEntry, which keeps just the name and description. The other
 * Receive callbacks are empty, so data sent through them is dropped.
 */
namespace AmazonS3Metadata
{
    internal class TemplateListAction : ActionBase, IListItemSink
    {
        private ListRequestBuilder client;
        private IActionContext context;

        public void Execute(IActionContext input)
        {
            context = input;
            this.client = new ListRequestBuilder(this);
            RequestHelper.Configure(input, this.client);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                this.client.Config("UsePlatformHTTPClient=true");
            }
            // Clearing first prevents entries from an earlier Execute on the same instance from
            // being written again.
            templates.Clear();
            try
            {
                this.client.GetListTemplates();
            }
            catch (ClientException ex)
            {
                RequestHelper.Cleanup(input, this.client, ex);
                RequestHelper.ReportError(input, ex);
            }
            catch (FlattenException ex)
            {
                RequestHelper.Cleanup(input, this.client, ex);
                throw;
            }
            RequestHelper.Complete(input, this.client);
            // Entries are written in the order they were added, only after Complete has run.
            for (int i = 0; i < templates.Size(); i++)
            {
                this.WriteTemplate((TemplateEntry)templates.GetAt(i));
            }
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        public void ReceiveIndexedValue(int index, string value)
        {
        }

        public void ReceiveTemplateFlags(string name, string title, string type, bool hidden, string description)
        {
        }

        public void ReceiveTemplateStrings(string name, string title, string type, string image, string description)
        {
        }

        public void ReceiveTemplateCounts(string name, string title, string type, string description, int count)
        {
        }

        public void ReceiveTemplateDetails(string name, int type, int baseType, string title, string description, string image, string category, int order, string url)
        {
        }

        public void ReceiveTemplateName(string name, string title)
        {
        }

        /// <summary>
        /// The id and type are dropped; only the name and description are stored for output.
        /// </summary>
        public void AddTemplateEntry(string id, string name, string type, string description)
        {
            TemplateEntry entry = new TemplateEntry(name, description);
            templates.Add(entry);
        }

        /// <summary>
        /// Entries that are null are skipped rather than written as empty outputs.
        /// </summary>
        private void WriteTemplate(TemplateEntry entry)
        {
            if (entry != null)
            {
                context.SetOutput("template", entry.Name);
                context.SetOutput("description", entry.Description);
                context.WriteMessage(entry.Name, entry.Description);
            }
        }

        /// <summary>
        /// Shared by AddTemplateEntry, which fills it during the request, and Execute, which reads
        /// it afterwards.
        /// </summary>
        private ObjectList templates = new ObjectList();
    }

    /// <summary>
    /// Plain holder for one template's name and description. The parameterless constructor leaves
    /// both fields null.
    /// </summary>
    internal sealed class TemplateEntry
    {
        public string Name;
        public string Description;

        internal TemplateEntry()
        {
        }

        internal TemplateEntry(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }
}
