/*
 * Groups a transaction ID and an amount into one request element that a check transaction can
 * carry. The constructor creates both child fields and registers them in the base Fields array in
 * the order TxnID, then Amount. It also marks the group with a minimum version of "7.0" and marks
 * it validated. OpenTag and CloseTag supply the ApplyCheckToTxnAdd tag pair, while OpenModTag and
 * CloseModTag supply the ApplyCheckToTxnMod pair around the children.
 */
namespace QbXmlRequests
{
    //////////////////////////////////////////////////////////////////////////////
    internal sealed class ApplyCheckToTxnGroup : FieldGroup
    {

        //---------------------------------------------------
        // Field declarations.
        //---------------------------------------------------
        internal AmountField Amount;
        internal StringField TxnId;


            //---------------------------------------------------
            // Constructor.
            //--------------------------------------------------- 
            public ApplyCheckToTxnGroup(object owner, string name, string xmlName, int addMode, int modMode, int queryMode) :
                base(owner, name, xmlName, addMode, modMode, queryMode)
            {

                TxnId = new StringField((object)this, "", "TxnID", "TxnID", 0, 0, 2);
                Amount = new AmountField((object)this, "", "Amount", "Amount", 1, 1, 2);

                // Fields is sized to exactly the two children added below, so a third child would
                // throw IndexOutOfRangeException unless the array is enlarged. The order of the
                // two assignments fixes the child order: TxnID first, then Amount.
                base.Fields = new RequestField[2];
                base.Fields[FieldCount++] = TxnId;
                base.Fields[FieldCount++] = Amount;

                SetMinVersion("7.0");

                this.MarkValidated();
            }


            //---------------------------------------------------
            // Virtual method overrides.
            //---------------------------------------------------
            //---------------------------------------------------
            public override string OpenTag()
            {
                // The Add and Mod tag pairs must stay matched, since renaming one side of a pair
                // without the other yields unbalanced XML.
                string tag = "<ApplyCheckToTxnAdd>";
                return tag;
            }


            //---------------------------------------------------
            public override string CloseTag()
            {
                string tag = "</ApplyCheckToTxnAdd>";
                return tag;
            }


            //---------------------------------------------------
            public override string OpenModTag()
            {
                string tag = "<ApplyCheckToTxnMod>";
                return tag;
            }


            //---------------------------------------------------
            public override string CloseModTag()
            {
                string tag = "</ApplyCheckToTxnMod>";
                return tag;
            }

    }   // End of Subclass 
}
