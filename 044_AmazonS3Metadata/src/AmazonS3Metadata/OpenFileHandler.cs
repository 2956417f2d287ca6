/*
 * Reads a file with an OPEN request that has no extra query pairs. When JJ does not hold for
 * WriteToFile, a FileSink from FileStreamFactory.e receives the body through HdfsHttpClient's file
 * mode, and a FileStream object in the context is handed to the request through Ye; either way G
 * performs the call and no Output is produced. Otherwise the bytes from y go through yV when
 * Encoding matches BASE64 under ks, or through yk, and reach wh as Output.
 */
using System;

namespace AmazonS3Metadata
{
	internal class OpenFileHandler : ActionBase
	{
		private FileSink fileSink;
		private HdfsRequestBuilder builder = new HdfsRequestBuilder();

		public void Handle(IActionContext context)
		{
			this.builder.Initialize(context, OperationNames.fT.OPEN);
			this.builder.AddQueryParams(new string[0], new string[0]);
			if (!ResponseDecoder.JJ(this.builder.GetWriteToFile()))
			{
				((S3Connection)context.pr("connection")).u(ReportLevel.Y, context.pk("operationName"));
			}
			// The body goes to the file or stream instead of being returned as Output.
			bool flag = !ResponseDecoder.JJ(this.builder.GetWriteToFile());
			HdfsHttpClient client;
			if (flag)
			{
				if (!ResponseDecoder.JJ(this.builder.GetWriteToFile()))
				{
					try
					{
						this.fileSink = FileStreamFactory.e(this.builder.GetWriteToFile(), true);
					}
					catch (Exception e)
					{
						throw HdfsErrorMessages.CreateException(e);
					}
				}
				client = new HdfsHttpClient(context, this.fileSink);
			}
			else
			{
				client = new HdfsHttpClient(context);
			}
			client.i("", this.builder.GetUrl());
			if (this.builder.GetFileStream() != null)
			{
				client.Y.Ye(this.builder.GetFileStream());
				flag = true;
			}
			if (flag)
			{
				client.G("get");
			}
			else
			{
				byte[] buffer_ = client.y("get");
				string text = ResponseDecoder.ks(this.builder.GetEncoding(), "BASE64") ? ResponseDecoder.yV(buffer_) : ResponseDecoder.yk(buffer_);
				context.wh("Output", text);
			}
			context.Ob();
		}

		public string GetTag()
		{
			string text = "";
			return text;
		}
	}
}
