namespace DataProvider {
    /// <summary>
    /// Holds MIME attachment part settings and forwards written parts to a message sink.
    /// </summary>
    internal sealed class MimeAttachmentWriter: DnsHttpTransportBase
    {
        private MessageSink sink = null;
        private ItemList receivedParts = new ItemList();
        private string contentType = null;
        private string attachmentId = null;
        private string mimeType = null;
        private ItemList parts = new ItemList();
        private int selectedPart = -1;
        private string contentId = null;
        private CertStoreSettings certificate = null;
        private string response = null;
        private BerBuffer berBuffer = null;

        public MimeAttachmentWriter(object p_Delegate, object p_Parent):base(p_Delegate,p_Parent)
        {
            // The BER buffer gets no delegate, only the parent. It is created in mode 3 with
            // strict checking.
            this.berBuffer = new BerBuffer(null, p_Parent);
            this.berBuffer.SetMode(3);
            this.berBuffer.SetStrict(true);
            // A sink is kept only when the delegate is a MessageSink. Without one, every
            // Write*Part call below does nothing.
            if (p_Delegate is MessageSink)
            {
                this.sink = (MessageSink)p_Delegate;
            }
        }

        public void SetContentType(string p_ContentType)
        {
            this.contentType = p_ContentType;
        }

        public void SetAttachmentId(string p_AttachmentId)
        {
            this.attachmentId = p_AttachmentId;
        }

        public void SetMimeType(string p_MimeType)
        {
            this.mimeType = p_MimeType;
        }

        public void AddPart(int p_Count)
        {
            // This resizes the part list to the given count. It does not append a single part.
            this.parts.Resize(p_Count);
        }

        public void SelectPart(int p_Index)
        {
            this.selectedPart = p_Index;
        }

        public void SetPartValue(string p_Value)
        {
            // Part setters work only on a selected index inside the current list. A selectedPart
            // of -1, meaning nothing is selected, or an index past the end is silently ignored.
            if (this.selectedPart < this.parts.Count && this.selectedPart >= 0)
            {
                ((AttachmentPart)this.parts[this.selectedPart]).SetValue(p_Value);
            }
        }

        public void SetPartName(string p_Name)
        {
            if (this.selectedPart < this.parts.Count && this.selectedPart >= 0)
            {
                ((AttachmentPart)this.parts[this.selectedPart]).SetName(p_Name);
            }
        }

        public void SetPartType(string p_Type)
        {
            if (this.selectedPart < this.parts.Count && this.selectedPart >= 0)
            {
                ((AttachmentPart)this.parts[this.selectedPart]).SetType(p_Type);
            }
        }

        public void SetContentId(string p_ContentId)
        {
            this.contentId = p_ContentId;
        }

        public override void ResetAll()
        {
            this.ClearState();
        }

        protected internal override string GetHeaderValue(ConfigEntry p_Entry)
        {
            string return_value;
            // For the "Response" key, a bare key reads the stored response. A key with a value
            // stores that value instead and returns an empty string.
            if (p_Entry.KeyIs("TransferredHeaders") && p_Entry.IsBareKey())
            {
                return_value = this.GetTransferredHeaders();
            }
            else if (p_Entry.KeyIs("Response"))
            {
                if (p_Entry.IsBareKey())
                {
                    return_value = this.response;
                }
                else
                {
                    this.response = p_Entry.GetValue();
                    return_value = "";
                }
            }
            else
            {
                return_value = base.GetHeaderValue(p_Entry);
            }
            return return_value;
        }

        public void WriteBinaryPart(string p_Name, string p_Type, byte[] p_Data)
        {
            if (this.sink != null)
            {
                this.sink.WriteBinaryPart(p_Name, p_Type, p_Data);
            }
        }

        public void WriteStructuredPart(string p_First, string p_Second, string p_Third, string p_Fourth, string p_Fifth, string p_Sixth)
        {
            if (this.sink != null)
            {
                this.sink.WriteStructuredPart(p_First, p_Second, p_Third, p_Fourth, p_Fifth, p_Sixth);
            }
        }

        public void WriteTextPart(string p_Name, string p_Type, string p_Text)
        {
            if (this.sink != null)
            {
                this.sink.WriteTextPart(p_Name, p_Type, p_Text);
            }
        }

        public override void WriteNumberPart(int p_Number, string p_Name, string p_Text)
        {
            if (this.sink != null)
            {
                this.sink.WriteNumberPart(p_Number, p_Name, p_Text);
            }
        }

        public override void WriteIntegerText(int p_Number, string p_Text)
        {
            if (this.sink != null)
            {
                this.sink.WriteIntegerText(p_Number, p_Text);
            }
        }

        public override void WriteBooleanPart(string p_Name, bool[] p_Values)
        {
            if (this.sink != null)
            {
                this.sink.WriteBooleanPart(p_Name, p_Values);
            }
        }

        protected internal override void ClearState()
        {
            base.ClearState();
            this.contentType = null;
            this.attachmentId = null;
            // Fresh lists are allocated here instead of clearing the existing ones, so any
            // ItemList a caller obtained earlier keeps its old contents.
            this.receivedParts = new ItemList();
            this.mimeType = null;
            this.parts = new ItemList();
            this.selectedPart = -1;
            this.contentId = null;
            this.certificate = null;
            this.response = null;
        }

        private sealed class AttachmentPart
        {
            private string value = null;
            private string name = null;
            private string type = null;
            private ItemList children = new ItemList();

            /// <summary>
            /// A new part starts with empty strings rather than nulls for its value, name and type.
            /// </summary>
            public AttachmentPart()
            {
                this.value = "";
                this.name = "";
                this.type = "";
            }

            public void SetName(string p_Name)
            {
                this.name = p_Name;
            }

            public void SetValue(string p_Value)
            {
                this.value = p_Value;
            }

            public void SetType(string p_Type)
            {
                this.type = p_Type;
            }
        }
    }
}
