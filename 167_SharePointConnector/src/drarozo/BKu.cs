/*
 * Sends the operation named by operationName to a handler class through input.IM, always with the
 * filled dzc settings. A name that matches no branch does nothing.
 */
namespace drarozo {
	class BKu: BMy, yB
	{
		public string qf() {
			string pz = null;
			return pz;
		}
		public void Xv(AyI input) {
			D(input);
			BuG.D(dzj, input, dzc);
			string schemaName = input.kj("operationName");
			if (lT.DW(schemaName, "GetOAuthAccessToken")) {
				// The CLIENT grant type, or a dzj.WX("") value of SharePointOAuth, goes to BuO;
				// every other token request goes to Buw.
				if (lT.DW(dzc.jW("granttype"), "CLIENT") || lT.DW(dzj.WX(""), "SharePointOAuth")) {
					input.IM(new BuO(), dzc);
				}
				else {
					input.IM(new Buw(), dzc);
				}
			}
			else if (lT.DW(schemaName, "GetOAuthAuthorizationURL")) {
				input.IM(new Buy(), dzc);
			}
			else if (lT.DW(schemaName, "RefreshOAuthAccessToken")) {
				// A refresh goes to the same Buw handler, only with granttype forced to REFRESH.
				dzc.YY("granttype", "REFRESH");
				input.IM(new Buw(), dzc);
			}
			else if (lT.DW(schemaName, "DownloadDocument")) {
				input.IM(new BuK(), dzc);
			}
			else if (lT.DW(schemaName, "DownloadAttachment")) {
				input.IM(new BuE(), dzc);
			}
			else if (lT.DW(schemaName, "GetCurrentUser")) {
				input.IM(new BuN(), dzc);
			}
			else if (lT.DW(schemaName, "CreateFolder")) {
				input.IM(new BuM(), dzc);
			}
			else if (lT.DW(schemaName, "UploadDocument")) {
				input.IM(new BNT(), dzc);
			}
			else if (lT.DW(schemaName, "DeleteDocument")) {
				input.IM(new Bur(), dzc);
			}
			else if (lT.DW(schemaName, "CheckInDocument")) {
				input.IM(new Bul(), dzc);
			}
			else if (lT.DW(schemaName, "CheckOutDocument")) {
				input.IM(new Bud(), dzc);
			}
			else if (lT.DW(schemaName, "CopyDocument")) {
				input.IM(new Buv(), dzc);
			}
			else if (lT.DW(schemaName, "DiscardCheckOutDocument")) {
				input.IM(new Buq(), dzc);
			}
			else if (lT.DW(schemaName, "AddAttachment")) {
				input.IM(new Buh(), dzc);
			}
			else if (lT.DW(schemaName, "DeleteAttachment")) {
				input.IM(new Bup(), dzc);
			}
			else if (lT.DW(schemaName, "MoveAttachmentOrDocument") || lT.DW(schemaName, "RenameAttachmentOrDocument")) {
				input.IM(new BuZ(), dzc);
			}
		}
	}
}
