/*
 * Holds one statement transaction. Parse reads its child elements from an OfxReader in a fixed
 * order into TextBuffer fields, keeps the OfxRequest, and matches the transaction type against two
 * parallel static tables. The plain getters return raw text through W. The Formatted getters send
 * amounts and dates through the stored request and return "" until Parse has run with a non-null
 * request. GetTypeLabel turns the stored index back into a readable label.
 */
namespace OfxStatements
{
	internal sealed class TransactionRecord:OfxElement
	{
		private TextBuffer transactionKey;
		private TextBuffer amount;
		private TextBuffer checkNumber;
		private TextBuffer userDate;
		private TextBuffer userDateFormat;
		private TextBuffer postedDate;
		private TextBuffer postedDateFormat;
		private TextBuffer fitId;
		private TextBuffer correctFitId;
		private TextBuffer correctAction;
		private TextBuffer memo;
		private TextBuffer payeeName;
		private TextBuffer imageRef;
		private TextBuffer imageRefType;
		private TextBuffer loanPrincipal;
		private TextBuffer interestAmount;
		private TextBuffer escrowAmount;
		/// <summary>
		/// 255 marks OTHER or an unmatched type, and GetTypeLabel turns it into "Other"; any other
		/// value must index TypeLabels.
		/// </summary>
		private int typeIndex;
		private OfxRequest request;
		/// <summary>
		/// TypeCodes and TypeLabels are parallel: entry i of one pairs with entry i of the other.
		/// The length 19 must equal both the number of entries the constructor writes and the scan
		/// bound in Parse.
		/// </summary>
		private static string[] TypeCodes = new string[19];
		private static string[] TypeLabels = new string[19];
		public TransactionRecord()
		{
			this.transactionKey = new TextBuffer();
			this.amount = new TextBuffer();
			this.checkNumber = new TextBuffer();
			this.userDate = new TextBuffer();
			this.userDateFormat = new TextBuffer();
			this.postedDate = new TextBuffer();
			this.postedDateFormat = new TextBuffer();
			this.fitId = new TextBuffer();
			this.correctFitId = new TextBuffer();
			this.correctAction = new TextBuffer();
			this.memo = new TextBuffer();
			this.payeeName = new TextBuffer();
			this.imageRef = new TextBuffer();
			this.imageRefType = new TextBuffer();
			this.loanPrincipal = new TextBuffer();
			this.interestAmount = new TextBuffer();
			this.escrowAmount = new TextBuffer();
			this.typeIndex = 255;
			this.request = null;
			// b advances only on the label line, so each code and its label share an index: with b
			// = 2, INT pairs with "Interest". Every instance rewrites these shared static tables
			// with the same 19 pairs.
			int b = 0;
			TypeCodes[b] = "CREDIT";
			TypeLabels[b++] = "Credit";
			TypeCodes[b] = "DEBIT";
			TypeLabels[b++] = "Debit";
			TypeCodes[b] = "INT";
			TypeLabels[b++] = "Interest";
			TypeCodes[b] = "DIV";
			TypeLabels[b++] = "Dividend";
			TypeCodes[b] = "FEE";
			TypeLabels[b++] = "FI Fee";
			TypeCodes[b] = "SRVCHG";
			TypeLabels[b++] = "Service Charge";
			TypeCodes[b] = "DEP";
			TypeLabels[b++] = "Deposit";
			TypeCodes[b] = "ATM";
			TypeLabels[b++] = "ATM";
			TypeCodes[b] = "POS";
			TypeLabels[b++] = "Point of Sale";
			TypeCodes[b] = "XFER";
			TypeLabels[b++] = "Transfer";
			TypeCodes[b] = "CHECK";
			TypeLabels[b++] = "Check";
			TypeCodes[b] = "PAYMENT";
			TypeLabels[b++] = "Payment";
			TypeCodes[b] = "CASH";
			TypeLabels[b++] = "Cash Withdrawal";
			TypeCodes[b] = "DIRECTDEP";
			TypeLabels[b++] = "Direct Deposit";
			TypeCodes[b] = "DIRECTDEBIT";
			TypeLabels[b++] = "Direct Debit";
			TypeCodes[b] = "REPEATPMT";
			TypeLabels[b++] = "Repeat Payment";
			TypeCodes[b] = "LATE";
			TypeLabels[b++] = "Late Fee";
			TypeCodes[b] = "ADVANCE";
			TypeLabels[b++] = "Cash Advance (adds to Principal Balance)";
			TypeCodes[b] = "BALLOON";
			TypeLabels[b++] = "Payment of Balloon Amount";
		}
		public void Parse(OfxReader b, OfxRequest c)
		{
			// The request is stored before any reads, and every Formatted getter depends on it.
			this.request = c;
			this.transactionKey.T(b.l());
			OfxElement.WriteElement(b, "TRNAMT", this.amount);
			OfxElement.WriteElement(b, "CHECKNUM", this.checkNumber, false);
			OfxElement.WriteElement(b, "DTUSER", this.userDate, false);
			OfxElement.WriteElement(b, "DTPOSTED", this.postedDate);
			OfxElement.WriteElement(b, "FITID", this.fitId);
			OfxElement.WriteElement(b, "CORRECTFITID", this.correctFitId, false);
			OfxElement.WriteElement(b, "CORRECTACTION", this.correctAction, false);
			OfxElement.WriteElement(b, "MEMO", this.memo, false);
			// Without IMAGEDATA both image fields receive T(""); otherwise they are read inside
			// the IMAGEDATA block.
			if (!b.e("IMAGEDATA"))
			{
				this.imageRef.T("");
				this.imageRefType.T("");
			}
			else
			{
				b.bb("IMAGEDATA");
				OfxElement.WriteElement(b, "IMAGEREF", this.imageRef, false);
				OfxElement.WriteElement(b, "IMAGEREFTYPE", this.imageRefType, false);
				// Each bb("IMAGEDATA") is matched by this bb("..") before the next element read.
				b.bb("..");
			}
			OfxElement.WriteElement(b, "NAME", this.payeeName, false);
			// PAYEE/NAME is tried only when NAME left r() at zero, and bb("..") follows only when
			// that fallback produced text.
			if (this.payeeName.r() == 0)
			{
				OfxElement.WriteElement(b, "PAYEE/NAME", this.payeeName, false);
				if (this.payeeName.r() > 0)
				{
					b.bb("..");
				}
			}
			// The type text lives in a local because only the resulting typeIndex is kept.
			TextBuffer eY = new TextBuffer();
			if (b.e("TRNTYPE"))
			{
				OfxElement.WriteElement(b, "TRNTYPE", eY, true);
			}
			else
			{
				if (b.e(""))
				{
					OfxElement.WriteElement(b, "LOANTRNTYPE", eY, true);
				}
			}
			// With no match after all 19 codes, typeIndex keeps its earlier value: 255 on a new
			// record, or the result of a previous Parse on this instance. Example: DIV matches at
			// index 3, which gives "Dividend".
			if (eY.k("OTHER"))
			{
				this.typeIndex = 255;
			}
			else
			{
				int num = 0;
				while (num < 19)
				{
					if (eY.k(TypeCodes[num]))
					{
						this.typeIndex = num;
						break;
					}
					num++;
				}
			}
			// The loan amounts are read only under LOANTRNAMT; otherwise those buffers keep their
			// state from construction.
			if (b.e("LOANTRNAMT"))
			{
				OfxElement.WriteElement(b, "LOANTRNAMT/PRINAMT", this.loanPrincipal, true);
				OfxElement.WriteElement(b, "INTAMT", this.interestAmount, true);
				OfxElement.WriteElement(b, "ESCRWAMT/ESCRWTOTAL", this.escrowAmount, false);
				b.bb("..");
			}
		}
		public string GetTransactionKey()
		{
			return this.transactionKey.W();
		}
		public string GetCheckNumber()
		{
			return this.checkNumber.W();
		}
		public string GetFitId()
		{
			return this.fitId.W();
		}
		public string GetCorrectFitId()
		{
			return this.correctFitId.W();
		}
		public string GetCorrectAction()
		{
			return this.correctAction.W();
		}
		/// <summary>
		/// Returns the IMAGEREF text, not the IMAGEREFTYPE text.
		/// </summary>
		public string GetImageData()
		{
			return this.imageRef.W();
		}
		public string GetImageRefType()
		{
			return this.imageRefType.W();
		}
		public string GetMemo()
		{
			return this.memo.W();
		}
		public string GetPayeeName()
		{
			return this.payeeName.W();
		}
		/// <summary>
		/// Before Parse, or after Parse with a null request, this returns "" and never calls
		/// FormatCurrency.
		/// </summary>
		public string GetFormattedAmount()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.amount.W());
			}
			return result;
		}
		public string GetFormattedLoanPrincipal()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.loanPrincipal.W());
			}
			return result;
		}
		public string GetFormattedInterestAmount()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.interestAmount.W());
			}
			return result;
		}
		public string GetFormattedEscrowAmount()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatCurrency(this.escrowAmount.W());
			}
			return result;
		}
		/// <summary>
		/// Both the format buffer and the raw date text go to the request, which produces the
		/// display form.
		/// </summary>
		public string GetFormattedUserDate()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.userDateFormat, this.userDate.W());
			}
			return result;
		}
		public string GetFormattedPostedDate()
		{
			string result;
			if (this.request == null)
			{
				result = "";
			}
			else
			{
				result = this.request.FormatDateValue(this.postedDateFormat, this.postedDate.W());
			}
			return result;
		}
		/// <summary>
		/// 255 maps to "Other", and any other index reads the matching label from the constructor's
		/// table.
		/// </summary>
		public string GetTypeLabel()
		{
			string result;
			if (this.typeIndex == 255)
			{
				result = "Other";
			}
			else
			{
				result = TypeLabels[this.typeIndex];
			}
			return result;
		}
	}
}
