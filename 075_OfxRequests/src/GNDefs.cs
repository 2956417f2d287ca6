/*
 * Holds one OFX statement transaction and one statement account as sets of text buffers with
 * string getters. The StatementTransaction constructor fills two parallel static tables of
 * transaction type codes and display names. Parse then reads the transaction's fields from an
 * OfxReader in a fixed order, keeps the owning OfxSession, and turns the type text into an index
 * into those tables. Plain getters return buffer text, while the amount and date getters format it
 * through the stored session and return an empty string until Parse has set one.
 */
using System;

namespace OfxRequests
{
internal sealed class StatementTransaction : OfxElementBase
{
public StatementTransaction()
{
  // The tables are parallel: typeCodes[i] is the code Parse matches and typeNames[i] is the name
  // GetTransactionTypeName returns for it. The nineteen pairs written here fill both 19-slot
  // arrays exactly.
  int index = 0;
  
  typeCodes[index] = "CREDIT";
  typeNames[index++] = "Credit";
  typeCodes[index] = "DEBIT";
  typeNames[index++] = "Debit";
  typeCodes[index] = "INT";
  typeNames[index++] = "Interest";
  typeCodes[index] = "DIV";
  typeNames[index++] = "Dividend";
  typeCodes[index] = "FEE";
  typeNames[index++] = "FI Fee";
  typeCodes[index] = "SRVCHG";
  typeNames[index++] = "Service Charge";
  typeCodes[index] = "DEP";
  typeNames[index++] = "Deposit";
  typeCodes[index] = "ATM";
  typeNames[index++] = "ATM";
  typeCodes[index] = "POS";
  typeNames[index++] = "Point of Sale";
  typeCodes[index] = "XFER";
  typeNames[index++] = "Transfer";
  typeCodes[index] = "CHECK";
  typeNames[index++] = "Check";
  typeCodes[index] = "PAYMENT";
  typeNames[index++] = "Payment";
  typeCodes[index] = "CASH";
  typeNames[index++] = "Cash Withdrawal";
  typeCodes[index] = "DIRECTDEP";
  typeNames[index++] = "Direct Deposit";
  typeCodes[index] = "DIRECTDEBIT";
  typeNames[index++] = "Direct Debit";
  typeCodes[index] = "REPEATPMT";
  typeNames[index++] = "Repeat Payment";
  typeCodes[index] = "LATE";
  typeNames[index++] = "Late Fee";
  typeCodes[index] = "ADVANCE";
  typeNames[index++] = "Cash Advance (adds to Principal Balance)";
  typeCodes[index] = "BALLOON";
  typeNames[index++] = "Payment of Balloon Amount";
}

/// <summary>
/// Fields are read in this order, starting after accountKey is filled from reader.o(). TRNAMT,
/// DTPOSTED and FITID go through ReadRequiredField and every other field through ReadField.
/// </summary>
public void Parse(OfxReader reader, OfxSession owner)
{
  session = owner;
  accountKey.N(reader.o());
	OfxElementBase.ReadRequiredField(reader,"TRNAMT",amount);
	OfxElementBase.ReadField(reader,"CHECKNUM",checkNumber,false);
	OfxElementBase.ReadField(reader,"DTUSER",userDate,false);
	OfxElementBase.ReadRequiredField(reader,"DTPOSTED",postedDate);
	OfxElementBase.ReadRequiredField(reader,"FITID",fitId);
	OfxElementBase.ReadField(reader,"CORRECTFITID",correctFitId,false);
	OfxElementBase.ReadField(reader,"CORRECTACTION",correctAction,false);
	OfxElementBase.ReadField(reader,"MEMO",memo,false);
  // IMAGEREF and IMAGEREFTYPE are read between the two reader.l calls. When this branch is not
  // taken, both image buffers are given "" so their getters have a value.
  if (reader.P("IMAGEDATA"))
  {
  	reader.l("IMAGEDATA");
    OfxElementBase.ReadField(reader,"IMAGEREF",imageRef,false);
    OfxElementBase.ReadField(reader,"IMAGEREFTYPE",imageRefType,false);
  	reader.l("..");
  }
  else
  {
    imageRef.N("");
    imageRefType.N("");
  }
	OfxElementBase.ReadField(reader,"NAME",payeeName,false);
  // The PAYEE/NAME path is tried only when NAME gave a w() of zero. The extra reader.l("..") runs
  // only when that second read gave a non-zero w().
  if (payeeName.w() == 0)
	{
		OfxElementBase.ReadField(reader,"PAYEE/NAME",payeeName,false);
    if (payeeName.w() > 0)
    {
    	reader.l("..");    	
    }
	}
  TextBuffer typeBuffer = new TextBuffer();
  if (reader.P("TRNTYPE"))
  {
  	OfxElementBase.ReadField(reader,"TRNTYPE",typeBuffer,true);
  }
  else if (reader.P(""))
	{
		OfxElementBase.ReadField(reader,"LOANTRNTYPE",typeBuffer,true);
	}
  // "OTHER" maps to the 255 sentinel. Any other text is compared with the codes in table order,
  // and the first match wins. For example, "XFER" matches at index 9, so the name is "Transfer".
  // If no code matches, typeIndex keeps its previous value, which on a new instance is 255 and
  // reads as "Other".
  if (typeBuffer.d("OTHER"))
  {
  	typeIndex = (255);
  }
  else
  {
    int index = 0;
    while (index < 19)
    {
      if (typeBuffer.d(typeCodes[index]))
      {
        typeIndex = index;
        break;
      }
      index++;
    }
  }
	
	// The principal, interest and escrow amounts are read only inside this block, which ends with
	// reader.l(".."). Without it, those buffers keep their initial contents.
	if (reader.P("LOANTRNAMT"))
	{
		OfxElementBase.ReadField(reader,"LOANTRNAMT/PRINAMT",principalAmount,true);
		OfxElementBase.ReadField(reader,"INTAMT",interestAmount,true);
		OfxElementBase.ReadField(reader,"ESCRWAMT/ESCRWTOTAL",escrowAmount,false);
		reader.l("..");
	}
}

public String GetAccountKey()
{
	return accountKey.v();
}

public String GetCheckNumber()
{
	return checkNumber.v();
}

public String GetFitId()
{
	return fitId.v();
}

public String GetCorrectFitId()
{
	return correctFitId.v();
}

public String GetCorrectAction()
{
	return correctAction.v();
}

public String GetImageReference()
{
	return imageRef.v();
}

public String GetImageReferenceType()
{
	return imageRefType.v();
}

public String GetMemo()
{
	return memo.v();
}

public String GetPayeeName()
{
	return payeeName.v();
}

/// <summary>
/// Amount and date getters depend on the session set by Parse. Before Parse they return "" instead
/// of calling FormatAmount or FormatDateText.
/// </summary>
public String GetAmount()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatAmount(amount.v());
}

public String GetPrincipalAmount()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatAmount(principalAmount.v());
}

public String GetInterestAmount()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatAmount(interestAmount.v());
}

public String GetEscrowAmount()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatAmount(escrowAmount.v());
}

public String GetUserDate()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatDateText(userDateText,userDate.v());
}

public String GetPostedDate()
{
  if (session == null)
  {
    return "";
  }
  return session.FormatDateText(postedDateText,postedDate.v());
}

/// <summary>
/// The 255 sentinel lies outside the table range 0–18, so it is checked before the array is
/// indexed.
/// </summary>
public String GetTransactionTypeName()
{
	if (typeIndex == (255))
  {
    return "Other";
  }
  else
  {
    return typeNames[typeIndex];
  }
}

/// <summary>
/// Static, so all instances share one pair of tables, and each constructor writes the same values
/// into them again.
/// </summary>
static String[] typeCodes = new String[19];
static String[] typeNames = new String[19];

TextBuffer accountKey = new TextBuffer();
TextBuffer amount = new TextBuffer();
TextBuffer checkNumber = new TextBuffer();
TextBuffer userDate = new TextBuffer();
TextBuffer userDateText = new TextBuffer();
TextBuffer postedDate = new TextBuffer();
TextBuffer postedDateText = new TextBuffer();
TextBuffer fitId = new TextBuffer();
TextBuffer correctFitId = new TextBuffer();
TextBuffer correctAction = new TextBuffer();
TextBuffer memo = new TextBuffer();
TextBuffer payeeName = new TextBuffer();
TextBuffer imageRef = new TextBuffer();
TextBuffer imageRefType = new TextBuffer();
/// <summary>
/// Starts at the 255 sentinel, so a transaction whose type was never matched reports "Other".
/// </summary>
int typeIndex = (255);
TextBuffer principalAmount = new TextBuffer();
TextBuffer interestAmount = new TextBuffer();
TextBuffer escrowAmount = new TextBuffer();
OfxSession session = null;
}

/// <summary>
/// Holds account identification fields, each exposed as a string getter over its buffer. No parsing
/// method is defined in this class.
/// </summary>
internal sealed class StatementAccount : OfxElementBase
{
public StatementAccount()
{
  bankId.o();
  branchId.o();
  accountNumber.o();
  accountType.o();
  brokerId.o();
  routingNumber.o();
  accountSubtype.o();
  accountCategory.o();
  // The currency buffer gets "US" through N, while every other buffer here gets o().
  currencyCode.N("US");
  accountAlias.o();
  openDate.o();
  closeDate.o();
  statusCode.o();
}

public String GetBankId()
{
	return bankId.v();
}

public String GetBranchId()
{
	return branchId.v();
}

public String GetAccountNumber()
{
	return accountNumber.v();
}

public String GetAccountType()
{
    return accountType.v();
}

public String GetBrokerId()
{
	return brokerId.v();
}

public String GetRoutingNumber()
{
    return routingNumber.v();
}

public String GetAccountSubtype()
{
	return accountSubtype.v();
}

public String GetAccountCategory()
{
    return accountCategory.v();
}

public String GetCurrencyCode()
{
    return currencyCode.v();
}

public String GetAccountAlias()
{
    return accountAlias.v();
}

public String GetOpenDate()
{
    return openDate.v();
}

public String GetCloseDate()
{
    return closeDate.v();
}

public String GetStatusCode()
{
    return statusCode.v();
}

TextBuffer bankId = new TextBuffer();
TextBuffer branchId = new TextBuffer();
TextBuffer accountNumber = new TextBuffer();
TextBuffer accountType = new TextBuffer();
TextBuffer brokerId = new TextBuffer();
TextBuffer routingNumber = new TextBuffer();
TextBuffer accountSubtype = new TextBuffer();
TextBuffer accountCategory = new TextBuffer();
TextBuffer currencyCode = new TextBuffer();
TextBuffer accountAlias = new TextBuffer();
TextBuffer openDate = new TextBuffer();
TextBuffer closeDate = new TextBuffer();
TextBuffer statusCode = new TextBuffer();
}

}
