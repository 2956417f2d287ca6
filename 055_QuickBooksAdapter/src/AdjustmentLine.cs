/*
 * Models one inventory adjustment line: typed field objects hold the line id, item, site location,
 * quantities, values, lot and serial numbers, and BuildRequestXml turns the fields that were set
 * into a request fragment. Both constructors call g with the element name, and the string
 * constructor then passes its XML to kr. InitializeLineFields creates the fields and lists them in
 * apb. The public setters write into the fields, and some of them blank a rival field so that only
 * one of a pair carries a value. BuildRequestXml branches on base.K: when K equals 1 it requires
 * the line id, and otherwise it requires the item and picks one adjustment block.
 */
using System;


namespace QuickBooksAdapter
{
    /// <summary>
    /// This is the AdjustmentLine class.  It represents an InventoryAdjustmentLine complex type in a 2.0 QBXML parentType document.
    /// </summary>
    internal sealed class AdjustmentLine : LineBase, System.ICloneable
    {
        private StringField lotNumber;
        
        private StringField serialNumber;
        
        private StringField addSerialNumber;
        
        private StringField removeSerialNumber;
        
        private StringField serialNumberAddedOrRemoved;
        
        private ReferenceField item;
        
        private ReferenceField siteLocation;
        
        /// <summary>
        /// newQuantity and quantityDifference are alternatives: each of their setters blanks the
        /// other before storing its own value.
        /// </summary>
        private DecimalField newQuantity;
        
        private DecimalField quantityDifference;
        
        /// <summary>
        /// newValue and valueDifference form a second pair. SetNewValue blanks valueDifference, and
        /// BuildRequestXml writes valueDifference ahead of newValue.
        /// </summary>
        private DollarAmountField newValue;
        
        private DollarAmountField valueDifference;

        public AdjustmentLine()
        {
            g("AdjustmentLine", 1, 1, 2);
        }
        
        public AdjustmentLine(string xml)
        {
            g("AdjustmentLine", 1, 1, 2);
            // kr runs only after g has been called with the same arguments the parameterless
            // constructor uses.
            kr(xml);
        }

        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, so reference-typed members are shared with the
            // original rather than duplicated.
            object copy = MemberwiseClone();
            return copy;
        }
        
        public override string GetRetElementName()
        {
            string name = "AdjustmentLineRet";
            return name;
        }
        
        protected internal override void InitializeLineFields()
        {
            // The line id is stored in the inherited q field, not in a member of this class.
            // BuildRequestXml requires it when K equals 1.
            base.q = new StringField(
                (object)null, "", "LineId", "TxnLineID", 2, 0, 0);
            item = new ReferenceField(null, "", "Item", "ItemRef", 0, 1, 2);
            siteLocation = new ReferenceField(null, "", "InventorySiteLocation", "InventorySiteLocationRef", 1, 1, 2);
            newQuantity = new DecimalField(
                (object)null, "", "NewQuantity", "NewQuantity", 1, 2, 1);
            newValue = new DollarAmountField(
                (object)null, "", "NewValue", "NewValue", 1, 2, 1);
            lotNumber = new StringField(
                (object)null, "", "LotNumber", "LotNumber", 1, 1, 2);
            quantityDifference = new DecimalField(
                (object)null, "", "QuantityDifference", "QuantityDifference", 1, 1, 2);
            valueDifference = new DollarAmountField(
                (object)null, "", "ValueDifference", "ValueDifference", 1, 1, 2);
            serialNumber = new StringField(
                (object)null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
            addSerialNumber = new StringField(
                (object)null, "", "AddSerialNumber", "AddSerialNumber", 1, 2, 1);
            removeSerialNumber = new StringField(
                (object)null, "", "RemoveSerialNumber", "RemoveSerialNumber", 1, 2, 1);
            serialNumberAddedOrRemoved = new StringField(
                (object)null, "", "SerialNumberAddedOrRemoved", "SerialNumberAddedOrRemoved", 1, 1, 0);

            // The array is sized for exactly the twelve stores below. Adding a field without
            // enlarging it makes the extra apc++ store throw IndexOutOfRangeException.
            apb = new FieldDescriptor[12];
            apc = 0;
            apb[apc++] = base.q;
            apb[apc++] = item;
            apb[apc++] = siteLocation;
            apb[apc++] = newQuantity;
            apb[apc++] = newValue;
            apb[apc++] = lotNumber;
            apb[apc++] = quantityDifference;
            apb[apc++] = valueDifference;
            apb[apc++] = serialNumber;
            apb[apc++] = addSerialNumber;
            apb[apc++] = removeSerialNumber;
            apb[apc++] = serialNumberAddedOrRemoved;

            // W is called on eight of the fields. The two difference fields share one argument,
            // lotNumber and the four serial-number fields share another, and siteLocation gets its
            // own.
            quantityDifference.W("10.0");
            valueDifference.W("10.0");
            siteLocation.W("12.0");
            lotNumber.W("11.0");
            serialNumber.W("11.0");
            addSerialNumber.W("11.0");
            removeSerialNumber.W("11.0");
            serialNumberAddedOrRemoved.W("11.0");
        }
        
        public string GetItemListId()
        {
            string value = item.GetListId();
            return value;
        }

        public string GetItemFullName()
        {
            string value = item.GetFullName();
            return value;
        }

        public string GetSiteLocationListId()
        {
            string value = siteLocation.GetListId();
            return value;
        }

        public string GetSiteLocationFullName()
        {
            string value = siteLocation.GetFullName();
            return value;
        }

        public string GetQuantityDifference()
        {
            string value = this.quantityDifference.GetValue();
            return value;
        }

        public string GetValueDifference()
        {
            // The dollar fields are read with GetText, while the decimal and string fields are
            // read with GetValue.
            string value = valueDifference.GetText();
            return value;
        }

        public string GetNewValue()
        {
            string value = newValue.GetText();
            return value;
        }

        public string GetNewQuantity()
        {
            string value = newQuantity.GetValue();
            return value;
        }

        public string GetLotNumber()
        {
            string value = lotNumber.GetValue();
            return value;
        }

        public string GetSerialNumber()
        {
            string value = serialNumber.GetValue();
            return value;
        }

        public string GetSerialNumberAddedOrRemoved()
        {
            string value = serialNumberAddedOrRemoved.GetValue();
            return value;
        }
        
        public void SetItemListId(string value)
        {
            item.SetListId(value);
        }

        public void SetItemFullName(string value)
        {
            item.SetFullName(value);
        }

        public void SetSiteLocationListId(string value)
        {
            siteLocation.SetListId(value);
        }

        public void SetSiteLocationFullName(string value)
        {
            siteLocation.SetFullName(value);
        }

        public void SetLotNumber(string value)
        {
            // The lot and serial setters go through SetLimitedValue, while the dollar setters use
            // AssignValue and the decimal setters use SetValue.
            lotNumber.SetLimitedValue(value);
        }

        public void SetAddSerialNumber(string value)
        {
            addSerialNumber.SetLimitedValue(value);
        }

        public void SetRemoveSerialNumber(string value)
        {
            removeSerialNumber.SetLimitedValue(value);
        }

        public void SetSerialNumber(string value)
        {
            serialNumber.SetLimitedValue(value);
        }

        public void SetValueDifference(string value)
        {
            valueDifference.AssignValue(value);
        }

        public void SetQuantityDifference(string value)
        {
            // Blanking newQuantity first matters because both quantity branches of BuildRequestXml
            // test newQuantity before quantityDifference.
            newQuantity.SetValue("");
            quantityDifference.SetValue(value);
        }

        public void SetNewValue(string value)
        {
            // Blanking valueDifference matters because BuildRequestXml writes valueDifference
            // whenever it passes kN, ahead of newValue.
            valueDifference.AssignValue("");
            newValue.AssignValue(value);
        }

        public void SetNewQuantity(string value)
        {
            // This is the same pairing in reverse: the difference is blanked before the new
            // quantity is stored.
            quantityDifference.SetValue("");
            newQuantity.SetValue(value);
        }

        internal override string BuildRequestXml()
        {
            ConnectionStringBuilder xml = new ConnectionStringBuilder();
            // K equal to 1 builds the My()/MQ() form, which carries the line id, an optional
            // serial or lot number, the site location and the two differences. Any other K builds
            // the MH()/Ma() form, which is keyed by the item.
            if (base.K == 1)
            {
                xml.aN(this.My());
                // Without a line id, RequestException 201 is thrown and the partly filled builder
                // is discarded.
                if (!base.q.IsModified())
                {
                    throw new RequestException(201, "Required field Adjustment LineId not specified.");
                }
                xml.aN(base.q.ToXmlElement());
                // The serial number takes precedence; lotNumber is written only when serialNumber
                // fails kN.
                if (serialNumber.kN(base.K))
                {
                    xml.aN(serialNumber.ToXmlElement());
                }
                else if (lotNumber.IsModified())
                {
                    xml.aN(lotNumber.ToXmlElement());
                }
                if (siteLocation.kN(base.K))
                {
                    xml.aN(siteLocation.ToXmlElement());
                }
                if (quantityDifference.IsModified())
                {
                    xml.aN(quantityDifference.ToXmlElement());
                }
                if (valueDifference.HasChanged())
                {
                    xml.aN(valueDifference.ToXml());
                }
                xml.aN(MQ());
            }
            else
            {
                xml.aN(this.MH());
                if (!item.IsModified())
                {
                    throw new RequestException(201, "Required field Adjustment ItemRef not specified.");
                }
                xml.aN(item.ToXmlElement());
                // The blocks are tried in a fixed order (value, serial number, quantity, lot
                // number), and only the first that matches is written. If none matches, the output
                // holds just the item reference between MH() and Ma(). For example, with
                // NewQuantity "5" and a lot number set, and no value or serial field passing its
                // test, the quantity block is written with the lot number inside it.
                if (valueDifference.kN(base.K) || newValue.HasChanged())
                {
                    xml.aN("<ValueAdjustment>");
                    // Inside the value block a new quantity wins over a quantity difference, and
                    // the difference is written only if it passes kN.
                    if (newQuantity.IsModified())
                    {
                        xml.aN(newQuantity.ToXmlElement());
                    }
                    else if (quantityDifference.kN(base.K))
                    {
                        xml.aN(quantityDifference.ToXmlElement());
                    }
                    // If valueDifference fails kN, the block was entered only because
                    // newValue.HasChanged() returned true, so the else branch writes the new
                    // value.
                    if (valueDifference.kN(base.K))
                    {
                        xml.aN(valueDifference.ToXml());
                    }
                    else
                    {
                        xml.aN(newValue.ToXml());
                    }
                    xml.aN("</ValueAdjustment>");
                }
                else if (addSerialNumber.kN(base.K) || removeSerialNumber.kN(base.K))
                {
                    xml.aN("<SerialNumberAdjustment>");
                    // The add takes precedence over the remove, so when both are set only the add
                    // is sent.
                    if (addSerialNumber.IsModified())
                    {
                        xml.aN(addSerialNumber.ToXmlElement());
                    }
                    else
                    {
                        xml.aN(removeSerialNumber.ToXmlElement());
                    }
                    if (siteLocation.kN(base.K))
                    {
                        xml.aN(siteLocation.ToXmlElement());
                    }
                    xml.aN("</SerialNumberAdjustment>");
                }
                else if (newQuantity.IsModified() || quantityDifference.IsModified())
                {
                    xml.aN("<QuantityAdjustment>");
                    // This inner test repeats the outer condition, so one of NewQuantity or
                    // QuantityDifference is written, with the new quantity first. After it come
                    // the serial number or lot number, then the site location.
                    if (newQuantity.IsModified())
                    {
                        xml.aN(newQuantity.ToXmlElement());
                    }
                    else if (quantityDifference.IsModified())
                    {
                        xml.aN(quantityDifference.ToXmlElement());
                    }
                    if (serialNumber.kN(base.K))
                    {
                        xml.aN(serialNumber.ToXmlElement());
                    }
                    else if (lotNumber.kN(base.K))
                    {
                        xml.aN(lotNumber.ToXmlElement());
                    }
                    if (siteLocation.kN(base.K))
                    {
                        xml.aN(siteLocation.ToXmlElement());
                    }
                    xml.aN("</QuantityAdjustment>");
                }
                else if (lotNumber.IsModified())
                {
                    // This block is reached only when no value, serial or quantity field matched;
                    // the site location inside it is optional.
                    xml.aN("<LotNumberAdjustment>");
                    xml.aN(lotNumber.ToXmlElement());
                    if (siteLocation.kN(base.K))
                    {
                        xml.aN(siteLocation.ToXmlElement());
                    }
                    xml.aN("</LotNumberAdjustment>");
                }
                xml.aN(Ma());
            }
            // xml.g() yields the accumulated text as the returned string.
            return xml.g();
        }
    }
}
