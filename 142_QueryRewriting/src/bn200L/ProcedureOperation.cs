/*
 * Runs a named operation: it first passes constraintType and operationName to the connection
 * object, then sends the settings to one of six handlers chosen by matching operationName through
 * Ha.eT. Any other name does nothing beyond that first step.
 */
using BT;
using Hg;
using System;
namespace bn200L {
	
	
	internal class ProcedureOperation : OperationBase, OU {
		public ProcedureOperation() {
		}
		
		public void NN(iTG operationContext) {
			Initialize(operationContext);
			System.String operationName = operationContext.vI("operationName");
			// The same "connection" entry that Initialize reads as de is read here as eK.
			eK connectionInfo = ((eK)(operationContext.YL("connection")));
			connectionInfo.w(operationContext.vI("constraintType"), operationName);
			if (Ha.eT(operationName, "GetOAuthAccessToken")) {
				operationContext.aO(new KMl(), settings);
			}
			else {
				if (Ha.eT(operationName, "RefreshOAuthAccessToken")) {
					operationContext.aO(new KvH(), settings);
				}
				else {
					if (Ha.eT(operationName, "GetOAuthAuthorizationUrl")) {
						operationContext.aO(new KMN(), settings);
					}
					else {
						if (Ha.eT(operationName, "AddToCart")) {
							operationContext.aO(new KGS(), settings);
						}
						else {
							if (Ha.eT(operationName, "SubmitOrder")) {
								operationContext.aO(new KGp(), settings);
							}
							else {
								if (Ha.eT(operationName, "CreateSchema")) {
									operationContext.aO(new KGy(), settings);
								}
							}
						}
					}
				}
			}
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
	}
}
