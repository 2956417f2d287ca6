/*
 * Represents an inventory adjustment transaction: a header (ids, timestamps, account, site, date,
 * reference number, customer, class and memo) plus a list of AdjustmentLine entries held in
 * adjustments. OnReset builds the thirteen fields in Fields, and their order matters: SendMod
 * reorders three of them while it runs, and GetSecondLineIndex points at the last slot. The
 * getters and setters each read or write one header field, and ReadSpecialField maps option names
 * onto the header site and onto individual lines. Version checks reject a QBXML version below 2.0
 * when it is set and refuse updates unless CheckVersion accepts 9.0.
 */
namespace QuickBooksAdapter
{
    /// <summary>
    /// This is the InventoryAdjustment class.  It represents an InventoryAdjustment complex type in a 2.0 QBXML parentType document.
    /// </summary>
    internal sealed class InventoryAdjustment : TransactionRecord
    {
        private StringField txnId;
        
        private StringField timeCreated;
        
        private StringField timeModified;
        
        private StringField editSequence;
        
        private IntField txnNumber;
        
        private ReferenceField account;
        
        private ReferenceField inventorySite;
        
        private DateField txnDate;
        
        private StringField refNumber;
        
        private ReferenceField customer;
        
        private ReferenceField classRef;
        
        private StringField memo;
        
        private DefaultLineList adjustments;
        
        /// <summary>
        /// This is the index of adjustments in Fields, 12 after OnReset, and GetSecondLineIndex
        /// returns it.
        /// </summary>
        private int lastFieldIndex;

            internal override string EntityTag()
            {
                string tag = "InventoryAdjustment";
                return tag;
            }
        
        
        public InventoryAdjustment(object data, object owner)
            : base(owner)
        {
            // Only a RequestData argument is kept as Callback; any other object, including null,
            // is ignored.
            if (data is RequestData)
            {
                Callback = (RequestData)data;
            }
            // OnReset runs at the end of construction, so the fields exist before any getter or
            // setter is called.
            OnReset();
        }
        
        protected internal override void OnReset()
        {
            // Thirteen slots match the thirteen stores below.
            Fields = new FieldDescriptor[13];
            txnId = new StringField(
                (object)this, "", "Id", "TxnID", 2, 0, 0);
            timeCreated = new StringField(
                (object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
            timeModified = new StringField(
                (object)this, "", "TimeModified", "TimeModified", 2, 2, 0);
            // editSequence, refNumber and memo are built with one extra trailing argument (16, 20
            // and 4095) that the other string fields do not take.
            editSequence = new StringField(
                (object)this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
            txnNumber = new IntField(
                (object)this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
            account = new ReferenceField(
                this, "", "Account", "AccountRef", 0, 1, 2);
            inventorySite = new ReferenceField(
                this, "", "InventorySite", "InventorySiteRef", 1, 1, 2);
            txnDate = new DateField(
                (object)this, "", "TransactionDate", "TxnDate", 1, 1, 2);
            refNumber = new StringField(
                (object)this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
            customer = new ReferenceField(
                this, "", "Customer", "CustomerRef", 1, 1, 2);
            classRef = new ReferenceField(
                this, "", "Class", "ClassRef", 1, 1, 2);
            memo = new StringField(
                (object)this, "", "Memo", "Memo", 1, 1, 2, 4095);
            adjustments = new DefaultLineList(this, "InventoryAdjustmentLine", "", "InventoryAdjustmentLineRet", "", 0, 1, 2);

            FieldCount = 0;
            Fields[FieldCount++] = txnId;
            Fields[FieldCount++] = timeCreated;
            Fields[FieldCount++] = timeModified;
            Fields[FieldCount++] = editSequence;
            Fields[FieldCount++] = txnNumber;
            // This order fixes each field's index: account is 5, txnDate 6, refNumber 7 and
            // inventorySite 8. SendMod relies on these positions.
            Fields[FieldCount++] = account;
            Fields[FieldCount++] = txnDate;
            Fields[FieldCount++] = refNumber;
            Fields[FieldCount++] = inventorySite;
            Fields[FieldCount++] = customer;
            Fields[FieldCount++] = classRef;
            Fields[FieldCount++] = memo;
            Fields[FieldCount++] = adjustments;
            lastFieldIndex = FieldCount - 1;
        }
        
        public override void SetQbxmlVersion(string version)
        {
            // A version below 2.0 is rejected with RequestException 752 before the base class
            // stores it.
            bool supported = QuickBooksSession.CompareVersions(version, "2.0");
            if (!supported)
            {
                throw new RequestException(752, "The AdjustInventory component requires that QBXMLVersion be 2.0 or higher.");
            }
            base.SetQbxmlVersion(version);
        }

        protected internal override void RejectUpdate()
        {
            // Updates are refused with 752 unless CheckVersion accepts "9.0".
            bool supported = CheckVersion("9.0");
            if (!supported)
            {
                throw new RequestException(752, "QBXMLVersion must be 9.0 or higher to modify Checks.");
            }
        }
        
        public string GetTxnId()
        {
            string value = txnId.GetValue();
            return value;
        }
        
        /// <summary>
        /// Returns the account reference's full name.
        /// </summary>
        public string GetRootElementName()
        {
            string value = account.GetFullName();
            return value;
        }

        public string GetAccountListId()
        {
            string value = account.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the class reference's list id.
        /// </summary>
        public string HasSessionTickets()
        {
            string value = classRef.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the class reference's full name.
        /// </summary>
        public string CreateRequestXml()
        {
            string value = classRef.GetFullName();
            return value;
        }

        /// <summary>
        /// Returns the customer reference's full name.
        /// </summary>
        public string GetMessageFooter()
        {
            string value = customer.GetFullName();
            return value;
        }

        /// <summary>
        /// Returns the customer reference's list id.
        /// </summary>
        public string IsDebugTrace()
        {
            string value = customer.GetListId();
            return value;
        }

        /// <summary>
        /// Returns the memo text.
        /// </summary>
        public string IsEnforceMaxLength()
        {
            string value = memo.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the reference number.
        /// </summary>
        public string IsQbPos()
        {
            string value = refNumber.GetValue();
            return value;
        }

        /// <summary>
        /// Returns the transaction date as text.
        /// </summary>
        public string ParseConnectionString()
        {
            string value = txnDate.GetValue();
            return value;
        }

        public void SetAccountFullName(string value)
        {
            account.SetFullName(value);
        }

        public void HandleResponse(string value)
        {
            // Sets the account reference's list id.
            account.SetListId(value);
        }

        public void HasXPathMatch(string value)
        {
            // Sets the class reference's list id.
            classRef.SetListId(value);
        }

        public void SetClassFullName(string value)
        {
            classRef.SetFullName(value);
        }

        public void SetCustomerFullName(string value)
        {
            customer.SetFullName(value);
        }

        public void FindFieldIndex(string value)
        {
            // Sets the customer reference's list id.
            customer.SetListId(value);
        }

        public void NavigateTo(string value)
        {
            // Stores the reference number through Assign.
            refNumber.Assign(value);
        }

        public void SetTransactionDate(string value)
        {
            txnDate.Assign(value);
        }

        public void SetMemo(string value)
        {
            memo.Assign(value);
        }

        internal override int GetFirstLineIndex()
        {
            // -1 is returned here, while GetSecondLineIndex returns the position of adjustments.
            int index = -1;
            return index;
        }

        internal override int GetSecondLineIndex()
        {
            int index = lastFieldIndex;
            return index;
        }

        public ItemList GetLines()
        {
            ItemList lines = adjustments.GetLines();
            return lines;
        }

        protected internal override string ReadSpecialField(ConnectionOptions options)
        {
            int index;
            if (options.i("Adjustments.LotNumber"))
            {
                // The line index is read before branching. An entry that is not an AdjustmentLine
                // makes the cast throw InvalidCastException.
                index = options.c();
                // When options.m() is true the line's lot number is returned; otherwise the lot
                // number is set from options.d() and an empty string is returned. The two
                // site-location options below follow the same pattern.
                if (options.m())
                {
                    return ((AdjustmentLine)adjustments.GetLines().v(index)).GetLotNumber();
                }
                ((AdjustmentLine)adjustments.GetLines().v(index)).SetLotNumber(options.d());
                return "";
            }
            if (options.i("Adjustments.InventorySiteLocationId"))
            {
                index = options.c();
                if (options.m())
                {
                    return ((AdjustmentLine)adjustments.GetLines().v(index)).GetSiteLocationListId();
                }
                ((AdjustmentLine)adjustments.GetLines().v(index)).SetSiteLocationListId(options.d());
                return "";
            }
            if (options.i("Adjustments.InventorySiteLocationName"))
            {
                index = options.c();
                if (options.m())
                {
                    return ((AdjustmentLine)adjustments.GetLines().v(index)).GetSiteLocationFullName();
                }
                ((AdjustmentLine)adjustments.GetLines().v(index)).SetSiteLocationFullName(options.d());
                return "";
            }
            // Add and remove serial numbers are handled only when options.m() is false. When it is
            // true, these names fail the later tests and reach the base class.
            if (options.i("Adjustments.AddSerialNumber") && !options.m())
            {
                ((AdjustmentLine)adjustments.GetLines().v(options.c())).SetAddSerialNumber(options.d());
                return "";
            }
            if (options.i("Adjustments.RemoveSerialNumber") && !options.m())
            {
                ((AdjustmentLine)adjustments.GetLines().v(options.c())).SetRemoveSerialNumber(options.d());
                return "";
            }
            if (options.i("Adjustments.SerialNumber"))
            {
                if (options.m())
                {
                    return ((AdjustmentLine)adjustments.GetLines().v(options.c())).GetSerialNumber();
                }
                ((AdjustmentLine)adjustments.GetLines().v(options.c())).SetSerialNumber(options.d());
                return "";
            }
            // SerialNumberAddedOrRemoved is handled only when options.m() is true; otherwise it
            // passes through to the base class.
            if (options.i("Adjustments.SerialNumberAddedOrRemoved") && options.m())
            {
                return ((AdjustmentLine)adjustments.GetLines().v(options.c())).GetSerialNumberAddedOrRemoved();
            }
            // These two options act on the header's inventorySite, not on a line.
            if (options.i("InventorySiteName"))
            {
                if (options.m())
                {
                    return inventorySite.GetFullName();
                }
                inventorySite.SetFullName(options.d());
                return "";
            }
            if (options.i("InventorySiteId"))
            {
                if (options.m())
                {
                    return inventorySite.GetListId();
                }
                inventorySite.SetListId(options.d());
                return "";
            }
            // When options.m() is true, this option triggers SendMod and returns an empty string.
            if (options.i("UpdateAdjustInventory") && options.m())
            {
                SendMod();
                return "";
            }
            // Any other option name is passed to the base implementation.
            return base.ReadSpecialField(options);
        }

        public override void SendMod()
        {
            try
            {
                // While base.SendMod runs, inventorySite sits at index 6, txnDate at 7 and
                // refNumber at 8, instead of 8, 6 and 7.
                Fields[7] = txnDate;
                Fields[8] = refNumber;
                Fields[6] = inventorySite;
                base.SendMod();
            }
            finally
            {
                // The finally block restores the OnReset order even if base.SendMod throws, so
                // later code again finds txnDate at 6, refNumber at 7 and inventorySite at 8.
                Fields[6] = txnDate;
                Fields[7] = refNumber;
                Fields[8] = inventorySite;
            }
        }
    }
}
