/*
 * Chooses the operation object for a request. With a statement, the context's table type decides:
 * 1 gives fNc for Attachments and fYT otherwise, 4 gives fYQ, and 3 gives fNR. With no statement,
 * or another table type, the lower-cased "operationname" property decides, and the name is also
 * written back as "operation". Unknown names throw oLT.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fNd : fMk
	{
		public fMh BY(oYh conn, xNc statement, fMY context)
		{
			fMh operation = null;
			if (statement != null) {
				xRo tableType = context.a().W();
				if (tableType == (xRo)1) {
					if (oLz.Tv(statement.a().P(), "Attachments")) {
						operation = new fNc();
					} else {
						operation = new fYT();
					}
				} else if (tableType == (xRo)4) {
					operation = new fYQ();
				} else if (tableType == (xRo)3) {
					operation = new fNR();
				}
			}
			if (operation == null) {
				// A missing name becomes "" and reaches the final error branch.
				String operationName = oLz.Tn(context.G().HZ("operationname"), "").ToLower();
				context.G().iK("operation", operationName);
				if (operationName.Equals("testconnection")) {
					operation = new fYE();
				} else if (operationName.Equals("downloadattachment")) {
					operation = new fNc();
				} else if (operationName.Equals("sendmailmessage")) {
					operation = new fYp();
				} else if (operationName.Equals("getoauthaccesstoken") || operationName.Equals("refreshoauthaccesstoken") || operationName.Equals("getoauthauthorizationurl")) {
					operation = new fYg();
				} else if (operationName.Equals("listtables")) {
					operation = new fYU();
				} else if (operationName.Equals("listtablecolumns")) {
					operation = new fYf();
				} else {
					throw new oLT("Could not execute operation.");
				}
			}

			return operation;
		}


	}
}
