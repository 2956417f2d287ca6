/*
 * Chooses and configures the response parser, authentication and accept type for the list
 * requests. A parser is built from defaultcontenttype and built again when a content-type header
 * arrives. XML gets a gpu parser and anything else a gkm parser, each given a next-page path.
 * Authentication prefers a token, falls back to signing by CosEndpointResolver, and otherwise
 * throws; a 404 becomes ResourceNotFoundException.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Linq.Expressions;

namespace AmazonS3Metadata
{
	internal class PagedResponseHandler : RequestHandlerBase
	{
		/// <summary>
		/// Starts true and CreateParser can only clear it. Once cleared, every later parser built
		/// by this instance skips page-provider paging.
		/// </summary>
		private bool pagingEnabled = true;

		public PagedResponseHandler() : base()
		{
		}

		public override IResponseHandler ResolveResponseParser()
		{
			IResponseHandler result;

			bool noContentType = ResponseDecoder.JJ(Q.pk("defaultcontenttype")) || ResponseDecoder.JJ(Q.pk(""));
			if (!noContentType)
			{
				// Reached when JJ is false for both lookups. The list requests here set
				// defaultcontenttype to xml or json.
				result = CreateParser(Q.pk("defaultcontenttype"));
			}
			else
			{
				result = base.ResolveResponseParser();
			}

			return result;
		}

		public override void SetHeader(string name, string value)
		{
			try
			{
				// A content-type header replaces P with a parser for its value, so the header
				// overrides defaultcontenttype. A FlattenException from that step is kept in hku
				// instead of thrown, and base.SetHeader runs for every header.
				bool notContentType = !ResponseDecoder.ks(name, "content-type");
				if (!notContentType)
				{
					P = CreateParser(value);
				}
			}
			catch (FlattenException error)
			{
				hku = error;
			}

			base.SetHeader(name, value);
		}

		private IResponseHandler CreateParser(string contentType)
		{
			IResponseHandler result;

			bool check;
			// Page-provider paging needs Q to be non-null, pr to return a PAGEPROVIDER entry, and
			// kl to read disablePageProvider as false; failing any of these clears pagingEnabled.
			check = Q != null && Q.pr("PAGEPROVIDER") != null && !ResponseDecoder.kl(Q.pk("disablePageProvider"), false);
			if (!check)
			{
				pagingEnabled = false;
			}

			// A match of contentType with xml in VV builds gpu with the NextContinuationToken
			// path. Anything else, json included, builds gkm with /json/next_url.
			check = !ResponseDecoder.VV(contentType, "xml", true);
			if (!check)
			{
				gpu xmlParser = new gpu(Q);
				ConfigurePaging(xmlParser, "/ListBucketResult/NextContinuationToken");
				xmlParser.g.c('_');
				xmlParser.QCd();
				xmlParser.zE(this);
				result = xmlParser;
			}
			else
			{
				gkm jsonParser = new gkm(Q);
				ConfigurePaging(jsonParser, "/json/next_url");
				jsonParser.QCd();
				result = jsonParser;
			}

			return result;
		}

		/// <summary>
		/// With paging on, nextPath goes to the gpu or gkm parser's own member. With paging off, it
		/// is paired with rows@next on parser.b, the name ResourceInstanceListRequest checks to
		/// build its next URL.
		/// </summary>
		private void ConfigurePaging(IResponseHandler parser, string nextPath)
		{
			bool check = !pagingEnabled;
			if (!check)
			{
				check = !(parser is gpu);
				if (!check)
				{
					((gpu)parser).g.e(nextPath);
				}
				else
				{
					check = !(parser is gkm);
					if (!check)
					{
						((gkm)parser).j.o(nextPath);
					}
				}
			}
			else
			{
				parser.b.B((object)nextPath, (object)"rows@next");
			}
		}

		/// <summary>
		/// A token gives a Bearer value. Failing that, AccessKey, SecretKey and Region must all be
		/// present to sign through CosEndpointResolver.SignRequest; missing any of them throws 500.
		/// ibm-service-instance-id is added after either path.
		/// </summary>
		public override void ApplyAuthentication()
		{
			bool missing = ResponseDecoder.JJ(Q.pk("token"));
			if (!missing)
			{
				Y.IV("Bearer " + Q.pk("token"));
			}
			else
			{
				missing = ResponseDecoder.JJ(Q.pk("AccessKey")) || ResponseDecoder.JJ(Q.pk("SecretKey")) || ResponseDecoder.JJ(Q.pk("Region"));
				if (!missing)
				{
					CosEndpointResolver.SignRequest(Y, Y.EY(), Q.pk("AccessKey"), Q.pk("SecretKey"), Q.pk("Region"));
				}
				else
				{
					throw ServiceErrors.CreateError("500", "Access Token is null.");
				}
			}

			missing = ResponseDecoder.JJ(Q.pk("ibm-service-instance-id"));
			if (!missing)
			{
				Y.N("ibm-service-instance-id", Q.pk("ibm-service-instance-id"));
			}
		}

		public override void SetAcceptType()
		{
			// When kl reads isJobs as true, application/json is passed to IP; otherwise
			// application/xml, whatever defaultcontenttype holds.
			bool notJobs = !ResponseDecoder.kl(Q.pk("isJobs"), false);
			if (!notJobs)
			{
				Y.IP("application/json");
			}
			else
			{
				Y.IP("application/xml");
			}
		}

		public override void HandleError(Exception error)
		{
			// A 404 from q.Wv() throws ResourceNotFoundException before the error itself is
			// examined. A null error, or one whose yp text contains Interrupted, is dropped; only
			// other errors reach base.HandleError.
			bool check = !(q.Wv() == 404);
			if (!check)
			{
				throw new ResourceNotFoundException("The resource you tried to select was not found");
			}

			check = error == null || ResponseDecoder.yp(error).Contains("Interrupted");
			if (!check)
			{
				base.HandleError(error);
			}
		}
	}

}
