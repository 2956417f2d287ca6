/*
 * Builds a CreditCardChargeAdd request from a RequestContext: Execute runs the custom step and
 * then the standard step on one ChargeQueryRequest, and wraps any failure in ProcessingException.
 */
namespace QuickBooksAdapter {


		internal partial class ChargeRequestProcessor: TransactionXmlBuilder, IRequestHandler {
			static internal char[] Delimiters;
			#region IRequestHandler Members

			public void Execute(RequestContext qbvXml) {
				ChargeQueryRequest thisBlkReq = new ChargeQueryRequest();
				//Central error handler for the QuickBooks requests..generate the individual QbRq Xml request
				try {
					GenerateCustomQbRqRequest(qbvXml, thisBlkReq);
					GenerateQbRqRequest(qbvXml, thisBlkReq);
				}
				catch (System.Exception e) {
					throw new ProcessingException(e);
				}
			}

			public string GetEmptyText() {
				string text = "";
				return text;
			}

			private void GenerateQbRqRequest(RequestContext qbvXml, ChargeQueryRequest thisBlkReq) {
				ApplyAccountFields(qbvXml, thisBlkReq);
				StartXmlRqBlk(qbvXml,"CreditCardChargeAdd",(string)null);
				// Only when the writetofile setting is empty is the stored request written to file
				// and the block closed and filled.
				if (StringHelper2.IsEmpty(qbvXml.CommonData("writetofile")))
				{
				try{
				try{
				thisBlkReq.GetStoredQbRqXml();
				WriteReqToFile(thisBlkReq);
				}
				catch (System.Exception e) {
					throw new ProcessingException(e);
				}
				}
				finally {
				// This runs even if writing fails, so the appended method list reaches the block
				// before the ProcessingException propagates.
				StartXmlRqBlk(qbvXml,(string)null,thisBlkReq.GetListOfRqMethodsAppended());
				}
				EndXmlRqBlk(qbvXml,"CreditCardChargeAdd",(string)null);
				ApplyCustomFields(qbvXml, thisBlkReq);
				WriteRows(qbvXml, thisBlkReq);
				}
				else
				{
				// In this branch the opened block is not closed; the appended method list goes to
				// UpdateXmlRequest instead.
				thisBlkReq.SetCommonData("FullRequest=True");
				UpdateXmlRequest(qbvXml,thisBlkReq.GetListOfRqMethodsAppended());
				}
	}

			protected internal override int GetResultCode()
			{
				int FldCount = 0;
				return FldCount;
			}
			#endregion
		}
}
