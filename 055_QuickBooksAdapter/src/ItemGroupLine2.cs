/*
 * Models one line of a grouped item as three fields: an item reference, a quantity and a unit of
 * measure, kept in that order in the field table. ApplyInventoryMode switches the line between two
 * naming modes. Group mode uses ItemGroupLine names and an ItemRef reference tag. Assembly mode
 * uses ItemInventoryAssemblyLine names and ItemInventoryRef. Open and close tags for reading and
 * for writing are the same strings, both built from MX().
 */
#region

using System;

#endregion
namespace QuickBooksAdapter {
	internal sealed class ItemGroupLine2 : LineBase, System.ICloneable {

		private ReferenceField itemRef;

		public ItemGroupLine2()
			: base() {
			g("ItemGroupLine", 1, 1, 2);
		}

		public ItemGroupLine2(string xml, bool inventoryAssembly)
			: this() {
			// The mode is applied before kr reads the XML, so whatever it sets is already in place
			// while the text is handled.
			this.ApplyInventoryMode(inventoryAssembly);
			kr(xml);
			return;
		}

		public System.Object Clone() {
			// This is a shallow copy, so the clone shares the same field objects as the original
			// and a set on either one shows on both.
			object copy = MemberwiseClone();
			return copy;
		}

		protected internal override void InitializeFields() {
			itemRef = new ReferenceField(null, "", "Item", "ItemRef", 1, 0, 2);
			apd = new DecimalField((object)null, "", "Quantity", "Quantity", 1, 1, 2);
			T = new StringField((object)null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			apc = 0;
			// There are three slots, filled in the order item, quantity, unit, so apc ends at 3
			// and has to match the number of slots used.
			apb = new FieldDescriptor[3];
			apb[apc++] = itemRef;
			apb[apc++] = apd;
			apb[apc++] = T;
			T.W("7.0");
			// This has to come after itemRef is created above, because it renames that reference.
			// Passing false leaves the line in group mode until a caller passes true.
			ApplyInventoryMode(false);
			return;
		}

		public string GetQuantity() {
			string value = apd.GetRawValue();
			return value;
		}

		public string GetItemName() {
			string value = itemRef.GetFullName();
			return value;
		}

		public string GetItemRef() {
			string value = itemRef.GetListId();
			return value;
		}

		public string GetUnitOfMeasure() {
			string value = T.GetValue();
			return value;
		}

		public void SetQuantity(string value) {
			apd.SetValue(value);
			return;
		}

		public void SetItemName(string value) {
			itemRef.SetFullName(value);
			return;
		}

		public void SetItemRef(string value) {
			itemRef.SetListId(value);
			return;
		}

		public void SetUnitOfMeasure(string value) {
			T.Assign(value);
			return;
		}

		public void ApplyInventoryMode(bool inventoryAssembly) {
			bool groupLine = (!inventoryAssembly);
			// True selects the assembly names. False falls to the group branch, which is the same
			// state InitializeFields leaves.
			if ((!groupLine)) {
				this.A("ItemInventoryAssemblyLine");
				this.l("ItemInventoryAssemblyLine");
				itemRef.J("ItemInventoryRef");
			} else {
				this.A("ItemGroupLine");
				this.l("ItemGroupLine");
				itemRef.J("ItemRef");
			}
			return ;
		}

		public override string OpenTag() {
			string tag = (("<" + MX()) + ">");
			return tag;
		}

		public override string CloseTag() {
			string tag = (("</" + MX()) + ">");
			return tag;
		}

		public override string OpenTagForWrite() {
			string tag = OpenTag();
			return tag;
		}

		public override string CloseTagForWrite() {
			string tag = CloseTag();
			return tag;
		}
	}
}
