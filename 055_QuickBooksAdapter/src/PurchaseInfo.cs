/*
 * Groups the purchase side of an item: cost, description, date, preferred vendor, and expense,
 * COGS and asset accounts. The constructor creates every field with this as owner and N/A as the
 * tag name. Getters and setters pass straight through to those fields. The references have a
 * list-ID pair, a name pair using GetFullName, and a further set of FullName getters that use
 * GetRawValue instead.
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {
	internal sealed class PurchaseInfo : System.ICloneable {

		public System.Object Clone() {
			// This is a shallow copy, so the clone shares all seven field objects with the
			// original and a setter on either changes both.
			object copy = MemberwiseClone();
			return copy;
		}
		
		/// <summary>
		/// All seven fields start as null and are replaced by the constructor, so they are non-null
		/// once construction ends.
		/// </summary>
		internal DollarAmountField purchaseCost = null;
		internal StringField purchaseDescription = null;
		internal DateField purchaseDate = null;
		internal ReferenceField preferredVendor = null;
		internal ReferenceField expenseAccount = null;
		internal ReferenceField cogsAccount = null;
		internal ReferenceField assetAccount = null;

		public PurchaseInfo() {
			purchaseDate = new DateField((object)this, "", "PurchaseDate", "N/A", 0, 0, 2);
			purchaseCost = new DollarAmountField((object)this, "", "PurchaseCost", "N/A", 0, 0, 2);
			purchaseDescription = new StringField((object)this, "", "PurchaseDescription", "N/A", 0, 0, 2);
			preferredVendor = new ReferenceField(this, "", "PurchasePreferredVendor", "N/A", 0, 0, 2);
			// The expense account is the only field created with 2 rather than 0 in this argument
			// position.
			expenseAccount = new ReferenceField(this, "", "PurchaseExpenseAccount", "N/A", 0, 2, 2);
			cogsAccount = new ReferenceField(this, "", "PurchaseCOGSAccount", "N/A", 0, 0, 2);
			assetAccount = new ReferenceField(this, "", "PurchaseAssetAccount", "N/A", 0, 0, 2);
			return;
		}

		public string GetPurchaseCost() {
			string value = purchaseCost.GetText();
			return value;
		}

		public string GetPurchaseDate() {
			string value = purchaseDate.GetValue();
			return value;
		}

		public string GetPurchaseDescription() {
			string value = purchaseDescription.GetValue();
			return value;
		}

		public string GetAssetAccountRef() {
			string value = assetAccount.GetListId();
			return value;
		}

		public string GetAssetAccountName() {
			string value = assetAccount.GetFullName();
			return value;
		}

		public string GetCogsAccountRef() {
			string value = cogsAccount.GetListId();
			return value;
		}

		public string GetCogsAccountName() {
			string value = cogsAccount.GetFullName();
			return value;
		}

		public string GetExpenseAccountRef() {
			string value = expenseAccount.GetListId();
			return value;
		}

		public string GetExpenseAccountName() {
			string value = expenseAccount.GetFullName();
			return value;
		}

		public string GetVendorRef() {
			string value = preferredVendor.GetListId();
			return value;
		}

		public string GetVendorName() {
			string value = preferredVendor.GetFullName();
			return value;
		}

		public void SetAssetAccountRef(string value) {
			assetAccount.SetListId(value);
			return;
		}

		public void SetAssetAccountName(string value) {
			assetAccount.SetFullName(value);
			return;
		}

		public void SetCogsAccountRef(string value) {
			cogsAccount.SetListId(value);
			return;
		}

		public void SetCogsAccountName(string value) {
			cogsAccount.SetFullName(value);
			return;
		}

		public void SetExpenseAccountRef(string value) {
			expenseAccount.SetListId(value);
			return;
		}

		public void SetExpenseAccountName(string value) {
			expenseAccount.SetFullName(value);
			return;
		}

		public void SetVendorRef(string value) {
			preferredVendor.SetListId(value);
			return;
		}

		public void SetVendorName(string value) {
			preferredVendor.SetFullName(value);
			return;
		}

		public void SetPurchaseDescription(string value) {
			// Description and date go through ParseValue, while cost uses SetValue and the
			// references use SetListId or SetFullName.
			purchaseDescription.ParseValue(value);
			return;
		}

		public void SetPurchaseDate(string value) {
			purchaseDate.ParseValue(value);
			return;
		}

		public void SetPurchaseCost(string value) {
			purchaseCost.SetValue(value);
			return;
		}

		public string GetAssetAccountFullName() {
			// Reads GetRawValue, a different call from the GetFullName used by
			// GetAssetAccountName. The COGS, expense and vendor FullName getters below follow the
			// same pattern.
			string value = assetAccount.GetRawValue();
			return value;
		}

		public string GetCogsAccountFullName() {
			string value = cogsAccount.GetRawValue();
			return value;
		}

		public string GetExpenseAccountFullName() {
			string value = expenseAccount.GetRawValue();
			return value;
		}

		public string GetVendorFullName() {
			string value = preferredVendor.GetRawValue();
			return value;
		}
	}
}
