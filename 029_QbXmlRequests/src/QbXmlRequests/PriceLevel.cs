/*
 * Models a price-level record used in list queries. InitFields builds ten typed fields and
 * registers them in FieldTable in a fixed order. It then rejects message versions below 4.0.
 * Getters and setters read and write those fields, while the per-item price lines live in a
 * PriceLevelLineList that ApplyRet fills from the parser. Setting a fixed percentage clears the
 * per-item lines, so through these setters a record holds one pricing style at a time.
 */
namespace QbXmlRequests
{
	internal sealed class PriceLevel : ListQueryRequest
	{
		private StringField listId = null;

		private StringField timeCreated = null;

		private StringField timeModified = null;

		private StringField editSequence = null;

		private StringField name = null;

		private BooleanField isActive = null;

		private BillableStatusField priceLevelType = null;

		private StringField fixedPercentage = null;

		private PriceLevelLineList perItems = null;

		private ReferenceField currency = null;

		/// <summary>
		/// Index of the last FieldTable slot in use, set by InitFields; with ten fields registered
		/// it is 9.
		/// </summary>
		private int lastFieldIndex = 0;

		internal override string GetRecordName()
		{
			string result = "PriceLevel";
			return result;
		}

		public PriceLevel(object context, object parent) : base(parent)
		{
			// Only a SessionContext is stored as the context; any other object, including null,
			// leaves base.Context as the base constructor left it.
			bool isSession = context is SessionContext;
			if (isSession)
			{
				base.Context = (SessionContext)context;
			}
			this.InitFields();
		}

		protected internal override void InitFields()
		{
			// The array holds exactly the ten fields registered below, so adding a field means
			// enlarging it too.
			this.FieldTable = new RequestField[10];
			this.listId = new StringField(this, "", "Id", "ListID", 2, 0, 2);
			this.timeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.timeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.editSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2);
			this.name = new StringField(this, "", "Name", "Name", 0, 1, 2);
			this.isActive = new BooleanField(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.priceLevelType = new BillableStatusField(this, 0, "PriceLevelType", "PriceLevelType", 2, 2, 0, 2);
			this.fixedPercentage = new StringField(this, "", "FixedPercentage", "PriceLevelFixedPercentage", 1, 1, 2);
			this.perItems = new PriceLevelLineList(this, "PriceLevelPerItem", "", "PriceLevelPerItemRet", "", 1, 1, 2);
			this.currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			// Option indexes are the ints used by Get/SetPriceLevelType: "" is 0,
			// "FixedPercentage" 1, "PerItem" 2.
			this.priceLevelType.AddOption("", 0);
			this.priceLevelType.AddOption("FixedPercentage", 1);
			this.priceLevelType.AddOption("PerItem", 2);
			this.currency.SetMinVersion("8.0");
			this.currency.MarkValidated();
			this.FieldTableCount = 0;
			// Registration order sets each field's slot, from listId at 0 to currency at 9.
			this.FieldTable[this.FieldTableCount++] = this.listId;
			this.FieldTable[this.FieldTableCount++] = this.timeCreated;
			this.FieldTable[this.FieldTableCount++] = this.timeModified;
			this.FieldTable[this.FieldTableCount++] = this.editSequence;
			this.FieldTable[this.FieldTableCount++] = this.name;
			this.FieldTable[this.FieldTableCount++] = this.isActive;
			this.FieldTable[this.FieldTableCount++] = this.priceLevelType;
			this.FieldTable[this.FieldTableCount++] = this.fixedPercentage;
			this.FieldTable[this.FieldTableCount++] = this.perItems;
			this.FieldTable[this.FieldTableCount++] = this.currency;
			this.lastFieldIndex = this.FieldTableCount - 1;
			// Calls the override below with the constant "4.0", which passes the PriceLevel check
			// and then goes on to the base check.
			this.CheckVersion("4.0");
		}

		public override void CheckVersion(string version)
		{
			// Rejects versions below 4.0 with code 752 before the base check runs; for example
			// "3.0" throws here, while "4.0" continues to base.CheckVersion.
			bool isSupported = QbxmlMessage.IsVersionAtLeast(version, "4.0");
			if (!isSupported)
			{
				throw new QbRequestException(752, "The PriceLevel component requires that QBXMLVersion be 4.0 or higher.");
			}
			base.CheckVersion(version);
		}

		public string GetListId()
		{
			string result = this.listId.GetText();
			return result;
		}

		public bool GetIsActive()
		{
			bool result = this.isActive.GetBool();
			return result;
		}

		public int GetPriceLevelType()
		{
			int result = this.priceLevelType.GetIntValue();
			return result;
		}

		public string GetFixedPercentage()
		{
			string result = this.fixedPercentage.GetText();
			return result;
		}

		public string GetName()
		{
			string result = this.name.GetText();
			return result;
		}

		public void SetIsActive(bool value)
		{
			this.isActive.SetBool(value);
		}

		public void SetPriceLevelType(int value)
		{
			this.priceLevelType.SetIntValue(value);
		}

		public void SetFixedPercentage(string value)
		{
			// Clears the per-item lines before storing the percentage, so switching a level to a
			// fixed percentage drops any lines added earlier.
			this.perItems.GetAdditionalNoteCount().Clear();
			this.fixedPercentage.SetText(value);
		}

		public void SetName(string value)
		{
			this.name.SetText(value);
		}

		public ObjectList GetPerItems()
		{
			ObjectList result = this.perItems.GetAdditionalNoteCount();
			return result;
		}

		internal override string BuildListIdClose()
		{
			// Ends a ListID-filtered query; for this record it yields
			// "</ListID></PriceLevelQueryRq>".
			string result = "</ListID></" + this.GetRecordName() + "QueryRq>";
			return result;
		}

		internal override string BuildFullNameClose()
		{
			string result = "</FullName></" + this.GetRecordName() + "QueryRq>";
			return result;
		}

		protected internal override void ApplyRet(XmlMessageParser parser)
		{
			// Only the per-item lines are read from the parser in this override.
			this.perItems.ReadXml(parser);
		}
	}
}
