/*
 * Maps an operation name to a new vb operation object. Only names starting with "qbipp" are
 * compared, and each exact match creates a fresh instance. Any other name, including an unlisted
 * qbipp one, leaves op null, and XUW is thrown.
 */
using System;



using System.Runtime.CompilerServices;

using EvdeFen.Remoting;
using EvdeFen.Data;

namespace rno150J {
	class XRb	{

		public vb r(string operationname)	{
			vb op = null;
			if (operationname.StartsWith("qbipp"))			{
				
				if (operationname
						.Equals("qbippAddObject")) {
					op = new XRl();
				}
				else if (operationname
						.Equals("qbippAuth")) {
					op = new XRN();
				}
				else if (operationname
						.Equals("qbippDeleteObject")) {
					op = new XRK();
				}
				else if (operationname
						.Equals("qbippDisconnect")) {
					op = new XRi();
				}
				else if (operationname
						.Equals("qbippGetObject")) {
					op = new XRD();
				}
				else if (operationname
						.Equals("qbippGetUserAuthorizationURL")) {
					op = new XRM();
				}
				else if (operationname
						.Equals("qbippRenewAuthToken")) {
					op = new XYX();
				}
				else if (operationname
						.Equals("qbippUpdateObject")) {
					op = new XYp();
				}
				else if (operationname
						.Equals("qbippUploadAttachment")) {
					op = new XYG();
				}
				else if (operationname
						.Equals("qbippDownloadAttachment")) {
					op = new XRv();
				}
			}
			
			// Every call creates a new object, so separate calls never share an operation
			// instance.
			if (op == null) {
				throw new XUW ("Unable to resolve an operation for " + operationname + ".");
			}
			return op;
		}
		
	}
	
}
