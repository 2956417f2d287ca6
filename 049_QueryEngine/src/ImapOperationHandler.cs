/*
 * Runs one IMAP mail operation, chosen by the request's "operation" parameter, and hands the work
 * to an ImapRequestHandler built from the same request. Write operations first pass
 * RequireCapability, which throws a 403 error when the connection does not grant the needed flag.
 * An operation name that matches no branch does nothing.
 */
using QueryEngine;

using System;
using EvdeFen.Raldebex;

namespace QueryEngine {
	internal class ImapOperationHandler : MailRequestProcessorBase, ICommand {

        /// <summary>
        /// Returns the output of the handler
        /// </summary>
        /// <returns></returns>
        public string GetOutput()
        {
            // Always null; this handler has no output of its own.
            string inputQuery = null;

            return inputQuery;
        }
		public void ProcessRequest(RequestContext2 req) {
			// Called before the handler is built and before parameters is read.
			Initialize(req);
			ImapRequestHandler handler = new ImapRequestHandler(req);
			string operation;
			if (StringUtil.QX(req.Qz("isgmailspecial"), false)) {
				handler.SetGmailMode(true);
			}
			operation = parameters.eo("operation");
			
			if(StringUtil.Qn(operation, "imapGetPart")) {
				handler.GetMessagePart();
			}else if(StringUtil.Qn(operation, "connect")) {
				handler.Report();
				req.HA("Status", "Successfully connected.");
				req.Nb();
			}else if(StringUtil.Qn(operation, "imapDisconnect")) {
				string status = handler.DisconnectAll();
				req.HA("Status", status);
				req.Nb();
			}else if (StringUtil.Qn(operation, "imapSetFlags")) {
				RequireCapability(CacheOperationFlags.UpdateFlag);
				// Lowercased, so "Add", "ADD" and "add" all match; any other value leaves the
				// flags untouched.
				string input = req.Qz("operationtype").ToLower();
				if (input.ToLower().Equals("add")) {
					handler.ReportSslDetails();
				} else if (input.ToLower().Equals("replace")) {
					handler.SetFlags();
				} else if (input.ToLower().Equals("remove")) {
					handler.RemoveFlags();
				}
			}else if (StringUtil.Qn(operation, "imapSetLabels")) {
				RequireCapability(CacheOperationFlags.UpdateFlag);
				string input = req.Qz("operationtype").ToLower();
				if (input.ToLower().Equals("add")) {
					handler.AddLabels();
				} else if (input.ToLower().Equals("replace")) {
					handler.SetLabels();
				} else if (input.ToLower().Equals("remove")) {
					handler.RemoveLabels();
				}
			}else if(StringUtil.Qn(operation, "imapMoveEmails")) {
				RequireCapability(CacheOperationFlags.UpdateFlag);
				handler.MoveMessages();
			}else if(StringUtil.Qn(operation, "imapCreateMailbox")) {
				// Creating a mailbox needs the insert capability, while renaming and deleting
				// below are not gated.
				RequireCapability(CacheOperationFlags.InsertFlag);
				handler.CreateMailbox();
			}else if(StringUtil.Qn(operation, "imapGetMailboxInfo")) {
				handler.ReportErrors();
			}else if(StringUtil.Qn(operation, "imapListMailboxes")) {
				handler.ListMailboxes();
			}else if(StringUtil.Qn(operation, "imapRenameMailbox")) {
				handler.RenameMailbox();
			}else if(StringUtil.Qn(operation, "imapDeleteMailbox")) {
				handler.DeleteMailbox();
			}else if(StringUtil.Qn(operation, "imapSearch")) {
				handler.ListMailboxTree();
			}else if(StringUtil.Qn(operation, "imapPut")) {
				handler.PutMessage();
			}else if(StringUtil.Qn(operation, "imapDelete")) {
				handler.DeleteMessage();
			}else if(StringUtil.Qn(operation, "imapListMessages")) {
				bool uidMode = NumberParser.X(req.Qz("uidmode"));
				string startId = req.Qz("startid");
				// The thrown text matches a key in ErrorMessageCatalog, so it can be replaced for
				// the Japanese culture.
				if(uidMode && !StringUtil.yv(startId)) {
					throw ErrorMessageCatalog.CreateError("List Messages", "'startid' is only valid when 'uidmode' is FALSE.");
				}
				// A fresh handler replaces the one built above. Gmail mode takes precedence, and
				// the msg-id-only setting applies only when the isgmailspecial check fails.
				handler = new ImapRequestHandler(req);
				if (StringUtil.QX(req.Qz("isgmailspecial"), false)) {
					handler.SetGmailMode(true);
				} else if(StringUtil.QX(req.Qz("isoutlookspecial"),false)) {
					handler.SetShowMsgIdOnly(true);
				}
				handler.ListMessages(StringUtil.QX(req.Qz(""), true));

			}
		}
		/// <summary>
		/// Throws an exception if the requested operation is not supported by this provider
		/// </summary>
		/// <param name="capability"></param>
		public void RequireCapability(uint capability) {
			// The connection is cast to DataConnection, so it must be one; the error message names
			// this.host.
			bool methodIsAvailable = ((DataConnection)connection).xb(capability);
			
			if (!methodIsAvailable) {
				throw ErrorFactory.q(
					"403" ,
					"The provider does not allow the \"{0}\" operation." ,
					new Object[] {this.host}
				);
			}
		}
}
}
