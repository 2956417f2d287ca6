/*
 * Dispatches a named stored operation to its handler through context.DV, passing the shared
 * settings G. The three OAuth operations run regardless of permissions. Every other operation
 * needs the connection to allow insert, update or delete as tested by css.Wb. An unknown name or a
 * missing permission ends in an hb error naming the operation.
 */
namespace fn220P
{
	internal class Iyk : Iyx, Mj
	{
		private bool canInsert;
		private bool canUpdate;
		private bool canDelete;

		public void Ao(kwM context)
		{
			t(context);
			canInsert = css.Wb(bS.p);
			canUpdate = css.Wb(bS.b);
			canDelete = css.Wb(bS.h);
			string operation = context.fl("operationName");
			if (fc.wO(operation, "GetOAuthAccessToken"))
			{
				// UseNewOAuthVersion picks the handler, and the new token request also adds
				// client_id and client_secret to sensitiveurlparams.
				if (fc.wI(G.TD("UseNewOAuthVersion")))
				{
					G.Ry("sensitiveurlparams", G.TD("sensitiveurlparams") + ",client_id,client_secret");
					context.DV(new Iyt(), G);
				}
				else
				{
					context.DV(new Iyq(), G);
				}
			}
			else if (fc.wO(operation, "GetOAuthAuthorizationURL"))
			{
				context.DV(new Iyz(), G);
			}
			else if (fc.wO(operation, "RefreshOAuthAccessToken"))
			{
				if (fc.wI(G.TD("UseNewOAuthVersion")))
				{
					context.DV(new Iuk(), G);
				}
				else
				{
					context.DV(new IuN(), G);
				}
			}
			else if (fc.wO(operation, "UploadReceiptImage") && canInsert)
			{
				context.DV(new IuR(), G);
			}
			else if (fc.wO(operation, "SubscribeToCompanyNotifications") && canInsert)
			{
				// Subscribe and unsubscribe share the Iyw handler but need insert and delete
				// permission respectively.
				context.DV(new Iyw(), G);
			}
			else if (fc.wO(operation, "UnsubscribeFromCompanyNotifications") && canDelete)
			{
				context.DV(new Iyw(), G);
			}
			else if (fc.wO(operation, "SubmitExpenseReport") && canInsert)
			{
				context.DV(new IuI(), G);
			}
			else if (fc.wO(operation, "CancelTrip") && canDelete)
			{
				context.DV(new Iyd(), G);
			}
			else if (fc.wO(operation, "CreateTripFromFile") && canInsert)
			{
				context.DV(new Iyb(), G);
			}
			else if (fc.wO(operation, "UpdateTripFromFile") && canUpdate)
			{
				context.DV(new Iuh(), G);
			}
			else if (fc.wO(operation, "CreateExceptionToReport") && canInsert)
			{
				context.DV(new IyM(), G);
			}
			else if (fc.wO(operation, "PostExpenseReportWorkFlowAction") && canInsert)
			{
				context.DV(new Iux(), G);
			}
			else
			{
				// UpdateTripApprovalStatus, which needs update permission, is the last accepted
				// name; anything else throws.
				if (!fc.wO(operation, "UpdateTripApprovalStatus") || !canUpdate)
				{
					throw new hb("500", fc.gc("The provider does not allow the \"{0}\" operation.", operation));
				}
				context.DV(new IuP(), G);
			}
		}

		public string yS()
		{
			string result = "";
			return result;
		}
	}
}
