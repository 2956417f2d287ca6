/*
 * Lists and downloads the attachments of a Gmail message. Bi either runs a select through fNz, or,
 * when statement.r() is true, fetches one message by MessageId for download. The fMM interpreter
 * calls wT for each row under rowPath. wT either collects attachment identifiers into three
 * parallel lists, queues continuation labels, emits rows, or keeps an attachment's "data" field.
 * In download mode Bi then walks the lists, and for each match DownloadAttachment fetches the body
 * and SaveAttachment writes it to a file or a stream. The listing, data, attachmentId and fileName
 * fields carry state from wT to the later steps.
 */
using System;
using dlo220N;
using System.IO;

namespace dlo220N
{
	class fNc : fMh, oTk
	{
		private oYh connection;
		private xgx continuation;
		private Qjg output;
		private string attachmentId;
		private string requestedAttachmentId;
		/// <summary>
		/// Default row path selects each message part; for a single attachment it becomes "/json",
		/// because that response is the attachment object itself.
		/// </summary>
		private String rowPath = "/json/payload/parts";
		private String downloadLocation = null;
		private String bodyAttachmentId = null;
		/// <summary>
		/// bodyAttachmentIds, fileNames and attachmentIds are appended together in wT and read by
		/// the same index in Bi, so they must stay the same length.
		/// </summary>
		private readonly xiR<String> bodyAttachmentIds = new xiR<String>();
		private readonly xiR<String> fileNames = new xiR<String>();
		private String messageId = null;
		private String fileName;
		/// <summary>
		/// True while wT parses message parts, false while it parses an attachment body; wT
		/// branches on it.
		/// </summary>
		private bool listing = true;
		private bool includeAttachmentData = true;
		private bool downloading = false;
		private readonly xiR<String> attachmentIds = new xiR<String>();
		private String data = null;
		private int fileTarget = 1;
		private int streamTarget = 2;
		private int noTarget = 3;
		private QcL fileStream;
		private int targetType;

		public void Bi(oYh conn, xNc statement, fMY context)
		{
			this.connection = conn;
			this.output = context.G();
			string query;
			// True selects the download path; otherwise this is a select on the Attachments table.
			if (statement.r()) {
				this.messageId = output.HZ("MessageId");
				this.downloadLocation = output.HZ("DownloadLocation");
				this.fileStream = (QcL)output.gR("stream:FileStream");
				this.requestedAttachmentId = output.HZ("attachmentid");
				this.targetType = GetTargetType();
				if (this.targetType == fileTarget) {
					conn.O(xSS.i, "DownloadAttachments");
				} else if (this.targetType == streamTarget) {
					// A stream target needs an explicit attachment id; an empty one raises error
					// 500 before any request is made.
					if (oLz.hN(requestedAttachmentId)) {
						throw new oEj("500", "When using FileStream input the property AttachmentID needs to be specified!");
					}
				}
				this.downloading = true;
				query = "https://www.googleapis.com/gmail/v1/users/me/messages/" + this.messageId;
			} else {
				Qoo deploymentResults = oRR.y(conn, statement.a().P(), true);
				ozE bin = oRR.I(conn, statement.a().P());
				this.continuation = context.F();
				string label = context.k();
				// An empty continuation label means the first pass, which lists the parts. A
				// non-empty label is a string queued by wT. For example
				// "id=A1|xid=X|filename=f.pdf" splits into three bits: label becomes "id=A1",
				// Substring(4) strips "xid=" to give "X", and Substring(9) strips "filename=" to
				// give "f.pdf".
				this.listing = oLz.hN(label);
				if (!this.listing) {
					string[] bits = oLz.Ib(label, "|");
					label = bits[0];
					this.attachmentId = bits[1].Substring(4);
					this.fileName = bits[2].Substring(9);
					bodyAttachmentId = label;
					this.rowPath = "/json";
				}
				fNz select = new fNz(statement.a(), bin);
				// select.J sees the "id=" prefix and adds an id filter; an empty label becomes an
				// empty page token, which fNz ignores.
				select.J(label);
				select.P(deploymentResults);
				select.h(statement.W());
				select.I();
				query = "https://www.googleapis.com/gmail/v1/" + select.b();
				this.messageId = ((fMp)select.O().O("messageid")).e();
				this.includeAttachmentData = select.J();
			}

			oTp request = oRR.Gh(conn);
			fYx.c(conn, request);
			request.st(fYx.y());
			request.lI(query);
			// this is the row callback, so interpreter.r() sends the request and calls wT for each
			// row found at rowPath.
			opp msg = new opp(output);
			msg.D(opf.N);
			msg.O(this);
			msg.G(true);
			msg.L(this.rowPath);
			fMM interpreter = new fMM(request, msg);
			interpreter.x(new fNY());
			interpreter.r();

			// Runs after the parts request has filled the lists; an empty requestedAttachmentId
			// downloads every attachment, otherwise only the matching id.
			if (this.downloading) {
				for (int i = 0; i < bodyAttachmentIds.CU(); i++) {
					bodyAttachmentId = this.bodyAttachmentIds.qd(i);
					this.attachmentId = this.attachmentIds.qd(i);
					this.fileName = this.fileNames.qd(i);
					// Forces wT into its attachment-body branch for the following request.
					this.listing = false;
					if (oLz.Tv(this.requestedAttachmentId, this.attachmentId) || oLz.hN(this.requestedAttachmentId)) {
						DownloadAttachment(msg);
					}
				}
			}
		}

		/// <summary>
		/// Reuses the caller's message handler but resets its row path to "/json" so that wT
		/// receives the attachment object; a stream target also hands fileStream to the request.
		/// </summary>
		private void DownloadAttachment(opp partMsg)
		{
			string query = "https://www.googleapis.com/gmail/v1/users/me/messages/" + messageId + "/attachments/" + bodyAttachmentId;
			oTp request = oRR.Gh(connection);
			fYx.c(connection, request);
			request.st(fYx.y());
			request.lI(query);
			if (this.targetType == this.streamTarget) {
				request.JR(this.fileStream);
			}
			partMsg.L("/json");

			fMM interpreter = new fMM(request, partMsg);
			interpreter.x(new fNY());
			interpreter.r();

			// Depends on wT having stored data during the request just run.
			this.SaveAttachment(downloadLocation, fileName);
		}

		private void SaveAttachment(string location, string name)
		{
			try {
				if (this.targetType == this.fileTarget) {
					String fullpath = GetAttachmentPath(location, name);
					xQo.G(output, oLz.tB(this.data), fullpath, 2, false);
				} else if (this.targetType == this.streamTarget) {
					output.Ml().MA().Clear();
				}
				// Reached for each saved attachment, including the no-target case, which writes
				// nothing.
				output.iK("Success", "true");
				output.MC();
			} catch (System.Exception e) {
				throw new oEj("500", oLz.mo(e));
			}
		}

		/// <summary>
		/// Strips directories from name with Path.GetFileName, joins the result to location, then
		/// resolves both paths. The resolved file must start with the folder plus one separator
		/// (compared case-insensitively), or error 500 is raised. Trimming and re-adding the
		/// separator makes "C:\out" and "C:\out\" both become "C:\out\".
		/// </summary>
		private static string GetAttachmentPath(string location, string name)
		{
			String fullpath = oLz.s(location, Path.GetFileName(name));
			String folder = Path.GetFullPath(location).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(fullpath).StartsWith(folder, StringComparison.OrdinalIgnoreCase)) {
				throw new oEj("500", "Invalid attachment file name: " + name);
			}
			return fullpath;
		}

		public void Yi(QzN row, fMY context)
		{
		}

		public bool Aj(fMY context)
		{
			bool processed = false;
			return processed;
		}

		/// <summary>
		/// In listing mode only parts with a body.attachmentId count. For those, headers.0,
		/// headers.1, ... are copied as row attributes until a name is empty, which makes
		/// X-Attachment-Id readable. The Id is that header, falling back to partid.
		/// </summary>
		public void wT(Qjg qjg)
		{
			Qzk qzk = qjg.Ml();
			if (this.listing) {
				if (!oLz.hN(qzk.gn("body.attachmentId"))) {
					int index = 0;
					while (oLz.hN(qzk.gn("headers." + index + ".name")) == false) {
						qzk.iA(qzk.gn("headers." + index + ".name"), qzk.gn("headers." + index + ".value"));
						index++;
					}
					// With attachment data included, the part is queued for download. Outside
					// download mode a continuation label is also queued, so the engine calls Bi
					// again for each attachment. Without attachment data, only a MessageId/Id row
					// is emitted.
					if (this.includeAttachmentData) {
						this.bodyAttachmentIds.Add(qzk.gn("body.attachmentId"));
						this.fileNames.Add(qzk.gn("filename"));
						this.attachmentIds.Add(oLz.Tn(qzk.gn("X-Attachment-Id"), qzk.gn("partid")));
						if (this.downloading == false) {
							continuation.wH("id=" + qzk.gn("body.attachmentId") + "|xid=" + oLz.Tn(qzk.gn("X-Attachment-Id"), qzk.gn("partid")) + "|filename=" + qzk.gn("filename"));
						}
					} else {
						qjg.iK("MessageId", this.messageId);
						qjg.iK("Id", oLz.Tn(qzk.gn("X-Attachment-Id"), qzk.gn("partid")));
						qjg.MC();
					}
				}
			} else {
				this.data = qzk.gn("data");
				qjg.iK("AttachmentId", attachmentId);
				qjg.iK("MessageId", messageId);
				qjg.iK("Filename", fileName);
				// In download mode the row is left for SaveAttachment, which adds Success and
				// emits it.
				if (this.downloading == false) {
					qjg.iK("Id", attachmentId);
					qjg.MC();
				}
			}
		}

		/// <summary>
		/// DownloadLocation takes precedence over FileStream; with neither, the result is noTarget.
		/// </summary>
		private int GetTargetType()
		{
			int streamType;
			if (oLz.hN(downloadLocation) == false) {
				streamType = fileTarget;
			} else if (fileStream != null) {
				streamType = streamTarget;
			} else {
				streamType = noTarget;
			}

			return streamType;
		}

	}

}
