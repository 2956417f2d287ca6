/*
 * Runs one OFX listing procedure chosen by the "operation" input. Run maps the name to a procedure
 * object and builds its parameter map from the context's inputs and connection options. When
 * OFXReadFile is set, it fills missing connection keys with "N/A", then hands the procedure to
 * context.rF with this object as the row callback. OnRow sets each row's id by the same operation
 * name and pushes the row. operationName and rowCounter link Run to OnRow.
 */
using System;			   // for Exception

namespace OfxRequests
{
    /// <summary>
    /// A wrapper for the ofx ado provider.
    /// </summary>
	class OfxOperation : IProcedure, IOperation
	{
		protected internal ResultBag resultSet = new ResultBag();
		protected internal ProcedureContext context;
		protected internal string operationName = null;

		protected internal IProcedure operation;

		/// <summary>
		/// Used only by the positions and balances operations. It is never reset, so numbering
		/// continues if the instance runs again.
		/// </summary>
		protected internal int rowCounter = 0;

		/// <summary>
		/// Root tag of Table OfxOperation.
		/// </summary>
		/// <returns>The info.</returns>
		public virtual string DescribeXml()
		{
			DescriptionBuilder info = new DescriptionBuilder();

			info.Wh("<rsb:info                     desc='Perform an OfxOps operation.'>");
			info.Wh("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.Wh("<output name='id'             desc='Id of the returned entity.' />");
			info.Wh("<output name='*'              desc='Entities may be returned with many values.' />");
			info.Wh("</rsb:info>");

			string ret = info.ToString();

			return ret;
		}

		/// <summary>
		/// For Table OfxOperation: Wraps the OFXADO Provider.
		/// </summary>
		/// <param name="context">The procedure context to act on.</param>
		public virtual void Run(ProcedureContext context){

			this.context = context;

			operationName = context.JK("operation");

			// A name matching none of these throws before any parameters are built.
			if (TextUtil.v(operationName, "ofxListAccounts")) {
				operation = new AmexOfxConnector();
			} else if (TextUtil.v(operationName, "ofxListBankClosingDetails")) {
				operation = new ClosingDetailsRequest();
			} else if (TextUtil.v(operationName, "ofxListBankTransactions")) {
				operation = new TransactionsRequest();
			} else if (TextUtil.v(operationName, "ofxListCCClosingDetails")) {
				operation = new CardClosingDetailsConnector();
			} else if (TextUtil.v(operationName, "ofxListCCTransactions")) {
				operation = new CardTransactionsConnector();
			} else if (TextUtil.v(operationName, "ofxListInvBalances")) {
				operation = new InvBalancesRequest();
			} else if (TextUtil.v(operationName, "ofxListInvOpenOrders")) {
				operation = new OpenOrdersRequest();
			} else if (TextUtil.v(operationName, "ofxListInvPositions")) {
				operation = new PositionsRequest();
			} else if (TextUtil.v(operationName, "ofxListInvTransactions")) {
				operation = new InvTransactionsCommand();
			} else if (TextUtil.v(operationName, "ofxListLoanClosingDetails")) {
				operation = new LoanClosingCommand();
			} else if (TextUtil.v(operationName, "ofxListLoanTransactions")) {
				operation = new ListTransactionsProcedure();
			} else {
				throw new OfxException("OfxAdoGetOfxData", "The operation [" + operationName + "] has not been mapped.");
			}

			ParameterMap parentContext = context.JJ();

			// outputagg and the connection options are written after this call, so they are
			// applied last where keys overlap.
			parentContext.SG(context.Jh());

			parentContext.aW("outputagg", "TRUE");

			// Add native OFX Connection Details
			ConnectionOptionMapper.CopyOptions(context, parentContext);

			// With OFXReadFile set, every listed connection key left blank gets "N/A", so the
			// procedure finds them all filled. ofxversion, ClientUID and usemanagedsecurityapi get
			// no default.
			if (!StringUtil.UL(parentContext.Sy("OFXReadFile"))) {
				if (StringUtil.UL(parentContext.Sy("user"))) {
					parentContext.aW("user", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("password"))) {
					parentContext.aW("password", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("appid"))) {
					parentContext.aW("appid", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("appversion"))) {
					parentContext.aW("appversion", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("fi_url"))) {
					parentContext.aW("fi_url", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("fi_id"))) {
					parentContext.aW("fi_id", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("fi_orgname"))) {
					parentContext.aW("fi_orgname", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("ccnumber"))) {
					parentContext.aW("ccnumber", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("accountid"))) {
					parentContext.aW("accountid", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("accounttype"))) {
					parentContext.aW("accounttype", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("bankid"))) {
					parentContext.aW("bankid", "N/A");
				}
				if (StringUtil.UL(parentContext.Sy("brokerid"))) {
					parentContext.aW("brokerid", "N/A");
				}
			}
			 

			// Passing this makes OnRow the row callback, and OnRow relies on operationName set
			// above.
			context.rF(operation, parentContext, this);
		}

		/// <summary>
		/// Assigns the row id and pushes the row.
		/// </summary>
		public virtual void OnRow(ParameterMap row) {

			// For account lists, id falls back to listid only when id is blank.
			if (operationName.Equals("ofxListAccounts")) {
				if (StringUtil.UL(row.Sy("id"))) {
					row.aW("id",row.Sy("listid"));
				}
			} else if (operationName.Equals("ofxListInvPositions") || operationName.Equals("ofxListInvBalances")) {
				// rowCounter is incremented before use, so the first row's id is "1", the next
				// "2", and so on.
				int oldTrandCount = rowCounter = rowCounter + 1;
				row.aW("id", StringUtil.Ud(oldTrandCount));
			} else {
				// Other operations take id from fitid when it is present. Otherwise the row's id
				// is left as it came.
				if (!StringUtil.UL(row.Sy("fitid"))) {
					row.aW("id",row.Sy("fitid"));
				}
			}

			// Investment transactions also copy ofx:date into dateposted.
			if (operationName.Equals("ofxListInvTransactions")) {
				if (!StringUtil.UL(row.Sy("ofx:date"))) {
					row.aW("dateposted",row.Sy("ofx:date"));
				}
			}
			
			// Called once per row, after id and dateposted are settled.
			this.context.JS();
		}
	}
}
