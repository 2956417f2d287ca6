using System;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>
  /// A price level record; its fields are registered in a fixed order that the base class uses for
  /// request and parse order.
  /// </summary>
  internal sealed class PriceLevelRecord: RecordBase {
    #region Fields (11)

    private StringField listId;
    private StringField timeCreated;
    private StringField timeModified;
    private StringField editSequence;
    private StringField priceLevelName;
    private BoolField isActive;
    private EnumField priceLevelType;
    private StringField fixedPercentage;
    private PerItemField perItems;
    private ReferenceField currencyRef;
    private int lastFieldIndex;

    #endregion Fields

    #region Constructors (1)

    public PriceLevelRecord(object parent, Object parentOrder) : base(parentOrder) {
      if (parent is PriceLevelQueryRequest) {
        // The query request is linked only when the parent is a PriceLevelQueryRequest; any other
        // parent leaves alw unset.
        this.alw=(PriceLevelQueryRequest) parent;
      }
      InitializeFields();
    }
    #endregion Constructors

    #region Methods (16)

    // Protected Methods (2) 

    internal override String GetTypeName() {
      String result = "PriceLevel"; return result;
    }

    /// <summary>All subclasses must implement this method.</summary>
    protected internal override void InitializeFields() {
      // The array holds exactly the ten fields added below; adding a field means enlarging this
      // size as well.
      base.S = new FieldDescriptor[10];
      listId = new StringField((object)this, "", "Id", "ListID", 2, 0, 2);
      timeCreated = new StringField((object)this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
      timeModified = new StringField((object)this, "", "TimeModified", "TimeModified", 2,
        2, 0);
      editSequence = new StringField((object)this, "", "EditSequence", "EditSequence", 2,
        0, 2);
      priceLevelName = new StringField((object)this, "", "Name", "Name", 0, 1, 2);
      isActive = new BoolField(
        this, true,
        "IsActive", "IsActive", 1, 1, 2);
      priceLevelType = new EnumField(
        this, 0, 
        "PriceLevelType", "PriceLevelType", 2, 2, 0,2);
      fixedPercentage = new StringField((object)this, "", "FixedPercentage", "PriceLevelFixedPercentage",
        1, 1, 2);
      perItems = new PerItemField(this,
        "PriceLevelPerItem", "", "PriceLevelPerItemRet",
        "", 1, 1, 2);
      currencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
      // Option 0 is an empty name, so type 0 means that no price level type has been set.
      priceLevelType.SetOption("", 0);
      priceLevelType.SetOption("FixedPercentage", 1);
      priceLevelType.SetOption("PerItem", 2);
      currencyRef.W("8.0");
      currencyRef.c();
      anp = 0;
      base.S[anp++] = this.listId;
      base.S[anp++]=this.timeCreated;
      base.S[anp++] = this.timeModified;
      base.S[anp++] = this.editSequence;
      base.S[anp++] = this.priceLevelName;
      base.S[anp++]=this.isActive;
      base.S[anp++] = this.priceLevelType;
      base.S[anp++] = this.fixedPercentage;
      base.S[anp++]=this.perItems;
      base.S[anp++] = this.currencyRef;
      // Saves the index of the last filled slot, 9 when all ten fields are present.
      this.lastFieldIndex = anp-1;

      // Runs the 4.0 check as soon as the record is built, so a lower session version fails here
      // with error 752.
      ValidateVersion("4.0");
    }

    // Public Methods (11) 

    /// <summary>Overrides the base version check to prevent QBXMLVersion mismatches for this element.</summary>
    public override void ValidateVersion(String newQBXMLVersion) {
      // Rejects any version below 4.0 before the base class performs its own checks.
      if (!QuickBooksSession.CompareVersions(newQBXMLVersion, "4.0")) {
        throw new RequestException(752, "The PriceLevel component requires that "
          + "QBXMLVersion be 4.0 or higher.");
      }
      base.ValidateVersion(newQBXMLVersion);
    }

    /// <summary>Obtains the unique ID of the price level.</summary>
    /// <returns>The ListID of the price level.</returns>
    public String GetListId() {
      String result = listId.GetValue(); return result;
    }

    /// <summary>Retrieve a value which indicates whether the price level's
    /// status is Active.</summary>
    public bool GetIsActive() {
      bool result = isActive.GetValue(); return result;
    }

    /// <summary>Obtains the type of the price level.</summary>
    public int GetPriceLevelType() {
      // The cast makes the call go through IntField's GetValue.
      int result = ((IntField)priceLevelType).GetValue(); return result;
    }

    /// <summary>Retrieves the percentage adjustment of the price level.</summary>
    public String GetFixedPercentage() {
      String result = fixedPercentage.GetValue(); return result;
    }

    /// <summary>Retrieves the name of the price level.</summary>
    public String GetName() {
      String result = priceLevelName.GetValue(); return result;
    }

    /// <summary>Set the IsActive status of the price level.</summary>
    public void SetIsActive(bool value) {
      isActive.AssignValue(value);
    }

    /// <summary>Sets the type of the price level.</summary>
    public void SetPriceLevelType(int value) {
      priceLevelType.SetValue(value);
    }

    /// <summary>Sets the percentage adjustment of the price level.</summary>
    /// <param name="value">A string representation of the price level's fixed percentage</param>
    public void SetFixedPercentage(String value) {
      // Fixed percentage and per-item pricing are alternatives, so setting a percentage clears
      // every per-item line first.
      perItems.GetLines().Clear();
      fixedPercentage.SetLimitedValue(value);
    }

    /// <summary>Sets the name of the price level.</summary>
    public void SetName(String value) {
      priceLevelName.SetLimitedValue(value);
    }

    /// <summary>Retrieve data about the PriceLevelPerItems this PriceLevel has.</summary>
    /// <returns>A special Array structure that allows random management.</returns>
    public ItemList GetPerItemList() {
      ItemList aRef;

      aRef = perItems.GetLines();
      return aRef;
    }

    // Protected Methods (3) 

    internal override String BuildIdQueryTail() {
      // Closes a ListID query element for this type, for example "</ListID></PriceLevelQueryRq>".
      String result = "</ListID></" + GetTypeName() + "QueryRq>"; return result;
    }

    internal override String BuildNameQueryTail() {
      String result = "</FullName></" + GetTypeName() + "QueryRq>"; return result;
    }

    protected internal override void ApplyModifiedFilter(QbXmlParser parentIs) {
      perItems.l(parentIs);
    }

    #endregion Methods
  }
}
