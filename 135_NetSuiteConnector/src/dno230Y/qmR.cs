namespace dno230Y {
	/// <summary>
	/// Methods for executing a named operation.
	/// </summary>
	internal class qmR : qmf, Vc, Aey {
		/// <summary>
		/// Executes the operation named in the request.
		/// </summary>
		/// <param name="request">The request object.</param>
		public void FE(hKf request) {
			Vc operation;

			operation = nK(request.wm("operationname"));

			// For these three operation types the request is signed and sent straight through Nc,
			// and the method returns early, so no result rows are collected or written.
			if ((operation is qJq) || (operation is qJt) || (operation is qJu)) {
				s(request, false);

				// Determine if we need to specify the authorization realm. If OAuthVersion = 1.0 then realm is required
				if( wn.er("1.0", N.oG("OAuthVersion")) )
				{
				  string realm;
				  realm = N.oG(qyP.T);
                  realm = qmf.a(realm);
				  dhh.PP("param:realm", realm);
				}
			  
				qmq signer = new qmq(N);

				signer.xL(request, N, dhh);

				request.Nc(operation, dhh);
				return;

			} else {
				J(request);

				if (operation is quJ) {
					N.n(KI.M, "ExecuteSoapRequest");
					N.n(KI.f, "ExecuteSoapRequest");
					N.n(KI.bnj, "ExecuteSoapRequest");
				} else if (operation is qus) {
					N.n(KI.f, "Detach");
					N.n(KI.bnj, "Detach");
				} else if (operation is quf) {
					N.n(KI.f, "Attach");
				} else if (operation is qLA) {
					N.n(KI.D, "UploadFile");
					N.n(KI.M, "UploadFile");
				} else if (operation is quP) {
					N.n(KI.D, "DownloadFile");
				} else if (operation is quX) {
					N.n(KI.f, "DetachRelationship");
					N.n(KI.bnj, "DetachRelationship");
				} else if (operation is quo) {
					N.n(KI.f, "AttachRelationship");
				} else if (operation is qyn) {
					N.n(KI.D, "InitializeVendorBill");
					N.n(KI.M, "InitializeVendorBill");
				}
		
			}

			// Drop results left from an earlier call; GT appends into C during d, and M writes
			// everything in C.
			C.Clear();

			d(operation, request, dhh, this);

			M();
		}

		/// <summary>
		/// Iterates over all of the result sets from the data store.
		/// </summary>
		public void M() {
			for (int i = 0; i < C.C(); i++) {
				qeR result = C.l(i);
				string[] names = result.jB("*");
				for (int j = 0; j < names.Length; j++) {
					string columnName = names[j];
					string fieldName = names[j];
					// A field can carry several values, so each value index k is passed to oc with
					// the column name.
					for (int k = 0; k < result.jh(fieldName); k++) {
						c.oc(columnName, result.PN(fieldName, k), k);
					}
				}
				c.yK();
			}
		}

		public string GD() {
			return "";
		}

		public void GT(qeR result) {
			C.Add(result);
		}
	}
}
