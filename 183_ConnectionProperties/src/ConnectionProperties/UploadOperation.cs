/*
 * Runs attachment procedures: upload, update and delete. ExecuteUpload works out the file content
 * from FileContents, a "stream:content" value or FileLocation, checks that the required inputs are
 * present, and fills urlPath from the requiredId columns. For update and delete it first sends a
 * GET for the parent with its attachments expanded. While loadingAttachment is true,
 * ReadCreatedLink takes the matching attachment's self link from that response into attachmentUrl.
 * The main request then sends the JSON body from BuildPostData with the method from GetHttpMethod,
 * and a delete ends by writing a Success row.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class UploadOperation : BatchRequestProcessor, CallDefinition, IRowSource
	{
		/// <summary>
		/// True only during the lookup GET. It tells ReadCreatedLink to look for the attachment
		/// link instead of emitting rows.
		/// </summary>
		private bool loadingAttachment = false;
		/// <summary>
		/// The self href of the attachment whose attacheddocumentid matches the request's. Update
		/// and delete send to it.
		/// </summary>
		private string attachmentUrl = null;

		public string GetInfoText()
		{
			string info = null;
			return info;
		}

		public void ExecuteUpload(ContextHandle handle)
		{
			this.Initialize(handle);

			string procName = handle.Cd("procName");
			string urlPath = handle.Cd("urlPath");
			string operationName = handle.Cd("operationname");
			string fileName = handle.Cd("FileLocation");
			bool isUpload = PropertyNameValidator.KR(operationName, "upload");
			string fileContents = handle.Cd("filecontents");
			byte[] contentBytes = null;

			// FileContents supplied directly needs only FileName. Otherwise the content comes from
			// a FileLocation read, or from a stream that needs FileName on upload. An upload with
			// none of the listed sources fails.
			if(PropertyNameValidator.aE(fileContents))
			{
				StreamValue content = (StreamValue) handle.Co("stream:content");

				if(!PropertyNameValidator.aE(fileName))
				{
					if(PropertyNameValidator.KR(operationName, "upload"))
						connection.y(pl.v, "Upload");
					else if(PropertyNameValidator.KR(operationName, "update"))
						connection.y(pl.v, "Update");

					content = (StreamValue) fBv.s(
						handle,
						fileName,
						2);
				}
				else if(content != null
					|| !PropertyNameValidator.aE(fileContents))
				{
					fileName = handle.Cd("FileName");

					if(isUpload && PropertyNameValidator.aE(fileName))
						throw ErrorMessages2.CreateError(
							"500",
							"Column {0} is required to execute this Stored Procedure.",
							new Object[] { "(Content AND FileName)." });
				}
				else if(isUpload
					&& PropertyNameValidator.aE(handle.Cd("FileUrl"))
					&& PropertyNameValidator.aE(handle.Cd("Url"))
					&& PropertyNameValidator.aE(handle.Cd("Uri"))
					&& PropertyNameValidator.aE(handle.Cd("UploadedText")))
					throw ErrorMessages2.CreateError(
						"500",
						"Column {0} is required to execute this Stored Procedure.",
						new Object[] { "FileLocation OR (Content AND FileName) OR FileUrl OR Url OR URI OR UploadedText OR (FileContents AND FileName)." });

				// Stream content is turned into fileContents through PropertyNameValidator.w and
				// OC.
				if(content != null)
				{
					contentBytes = PropertyNameValidator.w(content);
					fileContents = PropertyNameValidator.OC(
						contentBytes);
				}
			}
			else
			{
				fileName = handle.Cd("FileName");

				if(isUpload && PropertyNameValidator.aE(fileName))
					throw ErrorMessages2.CreateError(
						"500",
						"Column {0} is required to execute this Stored Procedure.",
						new Object[] { "FileContents AND FileName." });
			}

			string requiredId = handle.Cd("requiredId");

			if(!PropertyNameValidator.aE(requiredId))
			{
				SqlTextBuilder idBuilder = new SqlTextBuilder();

				// Each comma-listed column in requiredId adds its handle value followed by ":".
				// The result then goes through hU with ":" and, together with urlPath, through hz.
				foreach(string idColumn in PropertyNameValidator.hU(
					requiredId,
					","))
						idBuilder
							.SS(handle.Cd(idColumn))
							.SS(":");

				if(idBuilder.H() > 0)
				{
					idBuilder.K(idBuilder.H() - 1);
					urlPath = PropertyNameValidator.hz(
						urlPath,
						PropertyNameValidator.hU(
							idBuilder.ToString(),
							":"));
				}
			}

			if(PropertyNameValidator.KR(operationName, "update")
				|| PropertyNameValidator.KR(operationName, "delete"))
			{
				this.loadingAttachment = true;

				string parentUrlParam = this.request.Sm("parenturlparam");

				// The lookup url is built from parts of the request. For example, with
				// parenturlparam "Id" and an Id value of 42, it ends in
				// "<parentPathName>?expand=<attachmentpathname>&q=Id=42".
				this.request.IB("url", this.request.Sm("hosturl")
					+ "/crmRestApi/resources/latest/"
					+ this.request.Sm("parentPathName")
					+ "?expand="
					+ this.request.Sm("attachmentpathname")
					+ "&q="
					+ parentUrlParam
					+ "="
					+ this.request.Sm(parentUrlParam));

				this.request.IB("requesttype", "GET");
				this.request.IB("repeatElementXpath", "/json/items/" + this.request.Sm("attachmentpathname"));

				context.If(
					new RequestExecutor(this),
					this.request);
			}

			ProcedureArgument[] arguments = TypeMapper.x(
				handle,
				procName);

			string postData = this.BuildPostData(
				arguments,
				handle,
				fileName,
				fileContents);

			this.request.IB("postdata", PropertyNameValidator.aE(postData) ? "{}" : postData);
			// Update and delete go to the attachment url found by the lookup; upload goes to the
			// resources path plus urlPath.
			this.request.IB("url", this.loadingAttachment
				? attachmentUrl
				: this.request.Sm("hosturl")
					+ "/crmRestApi/resources/latest"
					+ urlPath);
			this.request.IB("requesttype", this.GetHttpMethod(operationName));
			this.request.IB("repeatElementXpath", "/json");

			// Cleared only after the url is chosen, so items from the main request take the
			// emitting branch of ReadCreatedLink.
			this.loadingAttachment = false;

			context.If(
				new RequestExecutor(this),
				this.request);

			if(PropertyNameValidator.KR(
				operationName,
				"delete"))
			{
				// Delete writes a single row with Success set to "True" after the request.
				handle.on().IB(
					"Success",
					"True");

				handle.op();
			}
		}

		public string GetHttpMethod(
			string operationName)
		{
			// "upload" maps to POST and "update" to PATCH; any other name, delete included, maps
			// to DELETE.
			return PropertyNameValidator.KR(
					operationName,
					"upload") ?
				"POST" :
				PropertyNameValidator.KR(
						operationName,
						"update") ?
					"PATCH" :
					"DELETE";
		}

		public string BuildPostData(
			ProcedureArgument[] arguments,
			ContextHandle handle,
			string fileName,
			string fileContents)
		{
			JsonPayloadBuilder payload = new JsonPayloadBuilder();

			foreach(ProcedureArgument argument in arguments)
			{
				// Arguments flagged "other:urlparam" are kept out of the body.
				if(PropertyNameValidator.Kp(
					argument.hA("other:urlparam"), false))
						continue;

				string value = handle
					.Cd(argument.dd());

				int jsonType = TypeMapper.RU(
					argument.dk(),
					JsonKindConstants<JsonValueKind>.B);

				// Arguments whose dk() is 6 have their value, when aE fails for it, parsed by
				// DateTimeValue and written again with DateFormat.
				if(argument.dk() == 6
					&& !PropertyNameValidator.aE(value))
					value = DateTimeValue
						.O(value, false, true)
						.fq(BatchRequestProcessor.DateFormat);

				string name = PropertyNameValidator.KM(
					argument.hA(BatchRequestProcessor.InternalNameOption),
					argument.dd());

				// FileLocation, values that test aE and arguments flagged "IsResultOutput" are
				// left out. Each other argument is written under its internal name, or under dd()
				// when there is none.
				if(!PropertyNameValidator.KR(name, "FileLocation")
					&& !PropertyNameValidator.aE(value)
						&& !PropertyNameValidator.Kp(
							argument.hA("IsResultOutput"), false))
					payload.N(
						"/json/" + name,
						value,
						jsonType);
			}

			// When no DatatypeCode is given, a URL sets it to "WEB_PAGE", or else UploadedText
			// sets it to "TEXT".
			if(!PropertyNameValidator.aE(handle.Cd("URL"))
				&& PropertyNameValidator.aE(handle.Cd("DatatypeCode")))
								payload.N(
					"/json/DatatypeCode",
					"WEB_PAGE",
					JsonKindConstants<JsonValueKind>.B);
			else if(!PropertyNameValidator.aE(handle.Cd("UploadedText"))
				&& PropertyNameValidator.aE(handle.Cd("DatatypeCode")))
								payload.N(
					"/json/DatatypeCode",
					"TEXT",
					JsonKindConstants<JsonValueKind>.B);

			if(!PropertyNameValidator.aE(fileContents))
				try
				{
					// File contents without a FileName fail with code "500".
					if(PropertyNameValidator.aE(fileName))
						throw ErrorMessages2.CreateError(
							"500",
							PropertyNameValidator.hz(
								"Column {0} is required",
								new string[] { "FileName" }),
							new Object[0]);

					payload.N(
						"/json/FileName",
						PropertyNameValidator.a(fileName),
						JsonKindConstants<JsonValueKind>.B);

					payload.N(
						"/json/FileContents",
						fileContents,
						JsonKindConstants<JsonValueKind>.B);
				}
				catch(IOException e)
				{
					// An IOException here becomes a QueueException with code "500".
					throw new QueueException(
						"500",
						PropertyNameValidator.rO(
							e));
				}

			return payload.ToString();
		}

		public void ReadCreatedLink(ContextHandle handle)
		{
			IItem item = handle.on();

			if(this.loadingAttachment)
			{
				// Only the attachment whose id matches the request's attacheddocumentid is used.
				// Its first "self" rel gives the href at the same index, and no row is emitted
				// during the lookup.
				if(PropertyNameValidator.KR(item.Sm("attacheddocumentid"),
					this.request.Sm("attacheddocumentid")))
				{
					for(int index = 0;
						index < item.SY("links.rel");
						index++)
						if(PropertyNameValidator.KR(item.IJ("links.rel", index),
							"self"))
							{
								this.attachmentUrl = item.IJ("links.href", index);
								break;
							}
				}
			}
			else
			{
				// Every "*context.*" key except "@context.key" is removed from the output item
				// through od() before it is emitted.
				foreach(string key in item.Sf("*context.*"))
				if(!PropertyNameValidator.KR(
					key, "@context.key"))
					handle.on()
						.od()
						.Remove(
							key);

				handle.op();
			}
		}

	}
}
