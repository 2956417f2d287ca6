/*
 * Base for Facebook requests that fetch a URL and map the JSON response onto records. Subclasses
 * set the base XPath, optional relative path, path parts and XPath-to-name mappings through the
 * setters before calling ExecuteRequest. ExecuteRequest builds a ResponseProcessor from those
 * settings and the context's aggregate inputs, then runs it on the fetched text. A failure that
 * leaves response text on the reader is turned into a Facebook error message through
 * ThrowFacebookError.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Annotations
{
    internal abstract class FacebookRequestBase : FacebookOperationBase
    {
        public void SetBasePath(string path)
        {
            basePath = path;
        }

        public void AddPathPart(string part)
        {
            pathParts.Add(part);
        }

        public void SetRelativePath(string path)
        {
            relativePath = path;
        }

        public void AddResponseMapping(string xpath, string name)
        {
            responseMappings.i(xpath, name);
        }

        public void AddOutputMapping(string xpath, string name)
        {
            outputMappings.i(xpath, name);
        }

        public void ExecuteRequest(ExecutionContext context, string requestUrl)
        {
            // Context is stored first because ThrowFacebookError builds its ResponseProcessor from
            // it.
            Context = context;
            JsonReader reader = new JsonReader(Context.QY());
            string response = null;
            try
            {
                response = reader.d(requestUrl);
                ResponseProcessor processor = new ResponseProcessor(context);
                // The error message and next-page mappings are added on every call, beside
                // whatever the subclass registered.
                responseMappings.i("/json/error/message", "errormessage");
                responseMappings.i("/json/data/paging/next", "Nextpage");
                //Used so that when the top level object doesn't end with /data it will still get the Nextpage.
                responseMappings.i("/json/paging/next", "Nextpage");
                processor.q(ResponseProcessor.cch);
                if (!StringHelper.Um(context.Qh("AggregateFormat")))
                {
                    processor.p(context.Qh("AggregateFormat"));
                }

                ParameterMap aggregatePaths = new ParameterMap();
                // Each aggregate path is prefixed with basePath and mapped to the name at the same
                // index; basePath /json/data with path likes gives /json/data/likes.
                for (int i = 0; i < context.Qn("RelativeAggregateXPaths"); i++)
                {
                    aggregatePaths.i(basePath + "/" + context.YF("RelativeAggregateXPaths", i), context.YF("RelativeAggregateXPathName", i));
                }

                processor.c(aggregatePaths);
                processor.r(outputMappings);
                if (!StringHelper.Um(relativePath))
                {
                    // relativePath is appended as is, so /items gives /json/data/items; a value
                    // without a leading slash would be joined directly to basePath.
                    processor.t(basePath + relativePath);
                }

                // basePath goes to the front of pathParts so the processor receives it ahead of
                // the subclass parts.
                pathParts.Insert(0, basePath);
                processor.O(response, responseMappings, pathParts, true);
            }
            catch (Exception ex)
            {
                // When Um is false for reader.G(), that text goes to ThrowFacebookError with the
                // exception text as the fallback message; otherwise the exception is wrapped as
                // is.
                if (!StringHelper.Um(reader.G()))
                {
                    ThrowFacebookError(reader.G(), StringHelper.nn(ex));
                }
                else
                {
                    throw new ConnectorRuntimeException(ex);
                }
            }
            finally
            {
                // The finally block runs whether or not the request failed, including when
                // ThrowFacebookError has thrown.
                if (!reader.t())
                {
                    reader.f();
                }
            }
        }

        protected FacebookRequestBase()
        {
        }

        /// <summary>
        /// Default base XPath, used unless SetBasePath changes it, and prefixed onto aggregate and
        /// relative paths.
        /// </summary>
        private string basePath = "/json/data";

        private PathList<string> pathParts = new PathList<string>();

        private string relativePath = "";

        private ParameterMap responseMappings = new ParameterMap();

        private ParameterMap outputMappings = new ParameterMap();
    }

}
