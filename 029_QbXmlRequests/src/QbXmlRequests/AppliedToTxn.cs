/*
 * Models one transaction that an amount is applied to, with payment, credit, discount and
 * read-only descriptive fields, and renders it as an AppliedToTxn element. OnInitialize creates
 * eleven fields and registers them in Fields. The accessors each read or write one field. BuildXml
 * writes the request form and uses currentContext to choose the mod or the plain tags. Text stored
 * through SetRawXml takes over both HasAnyValue and BuildXml, which then ignore the fields.
 */
namespace QbXmlRequests{

using System;

internal sealed class AppliedToTxn : AddModField, System.ICloneable {
    private StringField txnId;
    private StringField txnType;
    private StringField refNumber;
    private StringField creditMemoId;
    private AmountField balanceRemaining;
    private AmountField amount;
    private AmountField discountAmount;
    private AmountField creditAppliedAmount;
    private AmountField paymentAmount;
    private DateField txnDate;
    private ReferenceField discountAccountRef;
    /// <summary>
    /// When this holds text, HasAnyValue and BuildXml use it as it stands instead of the fields.
    /// </summary>
    private string rawXml;

    public AppliedToTxn (  ) {
        this.Configure ( "AppliedToTxn", 0, 1, 2 );
    }

    public AppliedToTxn ( string xml ) {
        this.Configure ( "AppliedToTxn", 0, 1, 2 );
        this.SetValue ( xml );
    }

    public object Clone (  ) {
        object copy = this.MemberwiseClone ();
        return copy;
    }

    public override string GetElementName (  ) {
        string name = "AppliedToTxnRet";
        return name;
    }

    protected internal override void OnInitialize (  ) {
        this.txnId = new StringField ( null, "", "Id", "TxnID", 0, 0, 2 );
        this.paymentAmount = new AmountField ( null, "", "PaymentAmount", "PaymentAmount", 1, 1,
                            2 );
        this.creditMemoId = new StringField ( null, "", "CreditMemoId", "CreditTxnID", 1, 1, 2 );
        this.creditAppliedAmount = new AmountField ( null, "", "CreditMemoAppliedAmount", "AppliedAmount",
                          1, 1, 2 );
        this.discountAmount = new AmountField ( null, "", "DiscountAmount", "DiscountAmount", 1, 1,
                            0 );
        this.discountAccountRef = new ReferenceField ( null, "", "DiscountAccount", "DiscountAccountRef",
                            1, 1, 0 );
        this.txnType = new StringField ( null, "", "TransactionType", "TxnType", 2, 2, 0 );
        this.txnDate = new DateField ( null, "", "TransactionDate", "TxnDate", 2, 2, 0 );
        this.refNumber = new StringField ( null, "", "RefNumber", "RefNumber", 2, 2, 0 );
        this.balanceRemaining = new AmountField ( null, "", "BalanceRemaining", "BalanceRemaining", 2,
                          2, 0 );
        this.amount = new AmountField ( null, "", "Amount", "Amount", 2, 2, 0 );
        this.FieldCount = 0;
        // Sized for the eleven appends below; the append order sets the order of Fields.
        this.Fields = new RequestField[11];
        this.Fields[this.FieldCount++] = this.txnId;
        this.Fields[this.FieldCount++] = this.paymentAmount;
        this.Fields[this.FieldCount++] = this.creditMemoId;
        this.Fields[this.FieldCount++] = this.creditAppliedAmount;
        this.Fields[this.FieldCount++] = this.discountAmount;
        this.Fields[this.FieldCount++] = this.discountAccountRef;
        this.Fields[this.FieldCount++] = this.txnType;
        this.Fields[this.FieldCount++] = this.txnDate;
        this.Fields[this.FieldCount++] = this.refNumber;
        this.Fields[this.FieldCount++] = this.balanceRemaining;
        this.Fields[this.FieldCount++] = this.amount;
        // Starts empty so the field-based path is used until SetRawXml stores text.
        this.rawXml = "";
    }

    /// <summary>
    /// Reports a value whenever raw text is stored, even if every field is empty; otherwise it
    /// defers to the base check over the fields.
    /// </summary>
    internal override bool HasAnyValue (  ) {
        bool result;
        bool hasRaw = this.rawXml.Length > 0;
        if ( hasRaw ) {
            result = true;
        } else {
            result = base.HasAnyValue ();
        }
        return result;
    }

    internal override string BuildXml (  ) {
        TextBuffer buffer = new TextBuffer ();
        string result;
        bool check = this.rawXml.Length > 0;
        // Raw text is appended without any of the checks below, so a line built this way never
        // throws here.
        if ( check ) {
            buffer.Append ( this.rawXml );
        } else {
            // A context of 1 opens with the mod tag. The matching close is chosen by the same test
            // further down, so both tags always agree.
            check = base.currentContext == 1;
            if ( check ) {
                buffer.Append ( this.OpenModTag () );
            } else {
                buffer.Append ( this.OpenTag () );
            }
            check = this.txnId.HasAnyValue ();
            // TxnID is required whenever the fields are used; without it the method throws error
            // 201.
            if ( ! check ) {
                throw new
                QbRequestException ( 201,
                     "You must set a RefId for each AppliedTo line." );
            }
            buffer.Append ( this.txnId.BuildXml () );
            // The payment amount field is used unless the context is 1 and that field is empty. In
            // that case the amount field is wrapped as PaymentAmount instead. For example, in
            // context 1 with an empty payment amount and an amount of "10.00", the output is a
            // PaymentAmount element built from the amount's safe XML. If the amount is also empty,
            // nothing is written.
            check = base.currentContext != 1 || this.paymentAmount.HasAnyValue ();
            if ( ! check ) {
                check = this.amount.HasAnyValue ();
                if ( check ) {
                    buffer.Append ( "<PaymentAmount>" + this.amount.GetSafeXml () +
                           "</PaymentAmount>" );
                }
            } else {
                buffer.Append ( this.paymentAmount.BuildRequiredValue ( base.currentContext ) );
            }
            // The credit pair is checked only when at least one of the two fields is set. If
            // exactly one is set, the method throws error 201. If both are set, they are written
            // together inside SetCredit.
            check = this.creditMemoId.HasAnyValue () == true || this.creditAppliedAmount.HasAnyValue () == true;
            if ( check ) {
                check = ( this.creditMemoId.HasAnyValue () == true && this.creditAppliedAmount.HasAnyValue () ==
                       true ) || ( this.creditMemoId.HasAnyValue () == false &&
                                   this.creditAppliedAmount.HasAnyValue () == false );
                if ( ! check ) {
                    throw new
                    QbRequestException ( 201,
                         "CreditMemoId and CreditMemoAppliedAmount must either both be present, or neither be present in an AppliedTo line." );
                }
                buffer.Append ( "<SetCredit>" );
                buffer.Append ( this.creditMemoId.BuildXml () );
                buffer.Append ( this.creditAppliedAmount.BuildXml () );
                buffer.Append ( "</SetCredit>" );
            }
            // Discount amount and discount account always go through BuildRequiredValue with the
            // current context. What each one emits is decided by that method.
            buffer.Append ( this.discountAmount.BuildRequiredValue ( base.currentContext ) );
            buffer.Append ( this.discountAccountRef.BuildRequiredValue ( base.currentContext ) );
            check = base.currentContext == 1;
            if ( check ) {
                buffer.Append ( this.CloseModTag () );
            } else {
                buffer.Append ( this.CloseTag () );
            }
        }
        result = buffer.GetText ();
        return result;
    }

    /// <summary>
    /// Returns the amount field's text.
    /// </summary>
    public string BuildBody (  ) {
        string value = this.amount.GetAmountText ();
        return value;
    }

    /// <summary>
    /// Returns the balance remaining text and changes no state.
    /// </summary>
    public string MarkValidated (  ) {
        string value = this.balanceRemaining.GetAmountText ();
        return value;
    }

    /// <summary>
    /// Returns the credit applied amount text.
    /// </summary>
    public string IsOwnerPresent (  ) {
        string value = this.creditAppliedAmount.GetAmountText ();
        return value;
    }

    /// <summary>
    /// Returns the credit memo id text.
    /// </summary>
    public string GetCategory (  ) {
        string value = this.creditMemoId.GetText ();
        return value;
    }

    public string GetDiscountAccountFullName (  ) {
        string value = this.discountAccountRef.GetFullName ();
        return value;
    }

    public string GetDiscountAccountListId (  ) {
        string value = this.discountAccountRef.GetListId ();
        return value;
    }

    /// <summary>
    /// Returns the discount amount text.
    /// </summary>
    public string HasReferenceValue (  ) {
        string value = this.discountAmount.GetAmountText ();
        return value;
    }

    /// <summary>
    /// Returns the payment amount text.
    /// </summary>
    public string IsOwnerSerializable (  ) {
        string value = this.paymentAmount.GetAmountText ();
        return value;
    }

    public string GetTxnId (  ) {
        string value = this.txnId.GetText ();
        return value;
    }

    /// <summary>
    /// Returns the reference number text.
    /// </summary>
    public string GetItemName (  ) {
        string value = this.refNumber.GetText ();
        return value;
    }

    /// <summary>
    /// Returns the transaction type text.
    /// </summary>
    public string GetOwner (  ) {
        string value = this.txnType.GetText ();
        return value;
    }

    public string GetTransactionDate (  ) {
        string value = this.txnDate.GetText ();
        return value;
    }

    /// <summary>
    /// Sets the credit applied amount. BuildXml throws unless the credit memo id is also set.
    /// </summary>
    public void SetOverrideName ( string value ) {
        this.creditAppliedAmount.SetAmountText ( value );
    }

    public void SetCreditMemoId ( string value ) {
        this.creditMemoId.AssignText ( value );
    }

    /// <summary>
    /// Sets the discount account's list id; no version is involved.
    /// </summary>
    public void SetMinVersion ( string value ) {
        this.discountAccountRef.SetListId ( value );
    }

    /// <summary>
    /// Sets the discount account's full name.
    /// </summary>
    public void SetValueText ( string value ) {
        this.discountAccountRef.SetFullName ( value );
    }

    public void SetDiscountAmount ( string value ) {
        this.discountAmount.SetAmountText ( value );
    }

    public void SetPaymentAmount ( string value ) {
        this.paymentAmount.SetAmountText ( value );
    }

    /// <summary>
    /// Sets TxnID, which BuildXml requires.
    /// </summary>
    public void SetPrefix ( string value ) {
        this.txnId.AssignText ( value );
    }

    public void SetRawXml ( string value ) {
        this.rawXml = value;
    }
}

}
