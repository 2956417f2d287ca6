/*
 * Specializes QueryExecutor2 for paged XML and JSON replies. It picks a writer from the content
 * type, either at the start from defaultcontenttype or when a content-type status arrives, and
 * gives each writer the path of the next-page marker. It also sets the request's authorization and
 * content type and filters errors.
 */
namespace DataProvider
{
	internal class PagedResponseHandler : QueryExecutor2
	{
		/// <summary>
		/// Starts true and is only ever set to false, by CreatePagingWriter, when no PAGEPROVIDER
		/// object is present or tX accepts disablePageProvider.
		/// </summary>
		private bool pagingEnabled = true;

		public PagedResponseHandler()
		{
		}

		public override OutputWriter CreateWriter()
		{
			OutputWriter result;
			if (!StringUtil.vO(this.dsc.La("defaultcontenttype")) && !StringUtil.vO(this.dsc.La("")))
			{
				result = CreatePagingWriter(dsc.La("defaultcontenttype"));
			}
			else
			{
				result = base.CreateWriter();
			}
			return result;
		}

		public override void OnStatusUpdate(string name, string value)
		{
			try
			{
				if (StringUtil.tA(name, "content-type"))
				{
					base.Writer = CreatePagingWriter(value);
				}
			}
			catch (DetailedException ex)
			{
				// A failure to build the writer is stored in LastError instead of thrown, and the
				// base handler still receives the status.
				LastError = ex;
			}
			base.OnStatusUpdate(name, value);
		}

		private OutputWriter CreatePagingWriter(string contentType)
		{
			// This runs before SetNextPagePath, which reads pagingEnabled.
			if (!(dsc != null && dsc.Lk("PAGEPROVIDER") != null && !StringUtil.tX(dsc.La("disablePageProvider"), false)))
			{
				pagingEnabled = false;
			}
			if (StringUtil.tC(contentType, "xml", true))
			{
				ChunkWriteCommand chunkWriter = new ChunkWriteCommand(dsc);
				SetNextPagePath(chunkWriter, "/ListBucketResult/NextContinuationToken");
				chunkWriter.Writer.F('_');
				chunkWriter.BeginWrite();
				chunkWriter.AttachTarget(this);
				return chunkWriter;
			}
			CommandWriter commandWriter = new CommandWriter(dsc);
			SetNextPagePath(commandWriter, "/json/next_url");
			commandWriter.BeginWrite();
			return commandWriter;
		}

		private void SetNextPagePath(OutputWriter writer, string path)
		{
			if (pagingEnabled)
			{
				if (writer is ChunkWriteCommand)
				{
					((ChunkWriteCommand)writer).Writer.I(path);
				}
				else if (writer is CommandWriter)
				{
					((CommandWriter)writer).Writer.A(path);
				}
			}
			else
			{
				// Without paging, the next-page path is paired with the rows@next name, which is
				// the name ListResourceInstancesOperation reads to build its next URL.
				writer.ElementMap.U(path, "rows@next");
			}
		}

		public override void ApplyAuthorization()
		{
			// A token takes priority over key-based signing. With no token and not all of
			// AccessKey, SecretKey and Region present, the call throws.
			if (!StringUtil.vO(dsc.La("token")))
			{
				Settings.SetAuthorization("Bearer " + dsc.La("token"));
			}
			else if (!StringUtil.vO(dsc.La("AccessKey")) && !StringUtil.vO(dsc.La("SecretKey")) && !StringUtil.vO(dsc.La("Region")))
			{
				RegionEndpoints.SignGetRequest(Settings, Settings.GetUrl(), dsc.La("AccessKey"), dsc.La("SecretKey"), dsc.La("Region"));
			}
			else
			{
				throw ErrorMessageFactory.CreateError("500", "Access Token is null.");
			}
			if (!StringUtil.vO(dsc.La("ibm-service-instance-id")))
			{
				Settings.SetHeader("ibm-service-instance-id", dsc.La("ibm-service-instance-id"));
			}
		}

		public override void SetContentType()
		{
			if (StringUtil.tX(dsc.La("isJobs"), false))
			{
				Settings.SetContentType("application/json");
			}
			else
			{
				Settings.SetContentType("application/xml");
			}
		}

		public override void ThrowIfError(System.Exception error)
		{
			// A 404 is reported as not found even when error is null; errors whose xB text
			// contains Interrupted are not passed on.
			if (Sender.GetStatusCode() == 404)
			{
				throw new HttpStatusException("The resource you tried to select was not found");
			}
			if (error != null && !StringUtil.xB(error).Contains("Interrupted"))
			{
				base.ThrowIfError(error);
			}
		}
	}
}
