/*
 * Creates or deletes a BigQuery dataset through REST calls, based on the statement the SQL parser
 * produced. A separate branch instead forwards the request to BigQueryInsertCommand with Action
 * set to Get. Both dataset operations resolve the project and dataset IDs, build the API path,
 * send through JobRequestSender, and always close the HTTP session. On success they set a success
 * flag on the connection and call YF.
 */
using System;

namespace BigQueryConnector {

	internal class DatasetJob : QueryResponseHandler, IBigQueryActivity, IDocumentHandler {
		internal static Byte[] ResponseBuffer;

		public string GetDescription() {
			String description = "";
			return description;
		}

		public void Execute(ConnectionContext context) {
			ConfigRecord arguments = BigQueryCommand.CreateArguments(context, false);
			SqlParser parser = (SqlParser) context.qM("query");
			Connection = context;
			// When DbTypeMapper.c reports true, the statement is not inspected at all. Otherwise
			// each request type is checked separately.
			bool isGet = DbTypeMapper.c(context);
			bool flag = !isGet;
			if (!flag) {
				arguments.dV("Action", "Get");
				context.dj(new BigQueryInsertCommand(), arguments);
			} else {
				flag = !(parser.k() is CreateDatasetRequest);
				if (!flag) {
					CreateDataset(parser, arguments);
				}

				flag = !(parser.k() is DeleteDatasetRequest);
				if (!flag) {
					DeleteDataset(parser, arguments);
				}

			}
		}

		private void CreateDataset(SqlParser parser, ConfigRecord arguments) {
			CreateDatasetRequest request = parser.v();
			String projectId = null;
			String datasetId = null;
			bool ignoreExisting = false;
			bool flag = request == null;
			if (!flag) {
				projectId = StringUtils.BP(arguments.qV("dataprojectId"), Connection.qd("projectId"));
				BigQueryCommand.ResolveProjectAndDataset(arguments, null, null, true);
				datasetId = request.b();
				ignoreExisting = request.r();
			}

			bool useLegacySql = StringUtils.Bv(Connection.qd("UseLegacySQL"), true);
			// The split takes the resolved projectId and the dataset name, and its first two parts
			// overwrite both values. A dataset name given as "proj.ds" can therefore supply the
			// project itself.
			String[] parts = QueryResponseHandler.SplitTableName(projectId, datasetId, "", useLegacySql);
			projectId = parts[0];
			datasetId = parts[1];
			flag = !StringUtils.bJ(projectId);
			if (!flag) {
				throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.", new Object[0]);
			}

			flag = !StringUtils.bJ(datasetId);
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "DatasetId required to create a schema");
			}

			JsonRequestWriter writer = new JsonRequestWriter();
			// The body is
			// {"kind":"bigquery#dataset","datasetReference":{"projectId":...,"datasetId":...}},
			// and CloseOpenScopes closes the outer object.
			writer.WriteStartObject().WriteProperty("kind").WriteString("bigquery#dataset").WriteProperty("datasetReference").WriteStartObject().WriteProperty("projectId").WriteString(projectId).WriteProperty("datasetId").WriteString(datasetId).WriteEnd();
			writer.CloseOpenScopes();
			String path = StringUtils.bM(projectId) + "/datasets";
			WebRequestInfo httpRequest = CreateApiRequest(path, "application/json");
			HttpClientSession call = new HttpClientSession(httpRequest);
			JobRequestSender sender = new JobRequestSender();
			JsonResponseParser responseParser = new JsonResponseParser(Connection);
			call.X(writer.ToString());
			call.L(new NoOpJsonListener());

			try {
				sender.r(call, "POST");
			} catch (System.Exception ) {
				// A 409 conflict is ignored only when the statement asked to ignore an existing
				// dataset. A 403 body is parsed for its message and reason, with this object
				// registered on the parser, before the original exception is rethrown. Every other
				// error is rethrown unchanged.
				flag = call.jP() != 409 || !ignoreExisting;
				if (!flag) {
				} else {
					flag = !(call.jP() == 403);
					if (!flag) {
						String errorBody = sender.t();
						responseParser.y(this);
						ConnectionProperties mappings = new ConnectionProperties();
						mappings.h("/json/error/message", "message");
						mappings.h("/json/error/errors[0]/reason", "reason");
						responseParser.t(mappings);
						responseParser.f(errorBody, mappings, "/json/error", true);
						throw;
					} else {
						throw;
					}
				}
			} finally {
				call.Z();
			}

			Connection.BZ("Success", "True");
			Connection.YF();
		}

		private void DeleteDataset(SqlParser parser, ConfigRecord arguments) {
			DeleteDatasetRequest request = parser.m();
			String projectId = null;
			String datasetId = null;
			bool ignoreMissing = false;
			bool flag = request == null;
			if (!flag) {
				projectId = StringUtils.BP(arguments.qV("dataprojectId"), Connection.qd("projectId"));
				BigQueryCommand.ResolveProjectAndDataset(arguments, null, null, true);
				datasetId = request.y();
				ignoreMissing = request.X();
			}

			bool useLegacySql = StringUtils.Bv(Connection.qd("UseLegacySQL"), true);
			String[] parts = QueryResponseHandler.SplitTableName(projectId, datasetId, "", useLegacySql);
			// Unlike CreateDataset, the split results are combined through StringUtils.BP with the
			// values read earlier, instead of replacing them outright.
			projectId = StringUtils.BP(projectId, parts[0]);
			datasetId = StringUtils.BP(datasetId, parts[1]);
			flag = !StringUtils.bJ(projectId);
			if (!flag) {
				throw BigQueryMessages.CreateException("GoogleBigQueryCore", "Could not determine data ProjectId for the operation. Please see the documentation for the ProjectId property.", new Object[0]);
			}

			flag = !StringUtils.bJ(datasetId);
			if (!flag) {
				throw new BigQueryException("GoogleBigQuery", "DatasetId required to delete a schema");
			}

			String path = StringUtils.bM(projectId) + "/datasets/" + StringUtils.bM(datasetId);
			WebRequestInfo httpRequest = CreateApiRequest(path, null);
			HttpClientSession call = new HttpClientSession(httpRequest);
			JobRequestSender sender = new JobRequestSender();
			JsonResponseParser responseParser = new JsonResponseParser(Connection);
			call.L(new NoOpJsonListener());

			try {
				sender.r(call, "DELETE");
			} catch (BigQueryException ) {
				// A 404 is tolerated only with the ignore-missing option. This catch handles only
				// BigQueryException, whereas CreateDataset catches any exception.
				flag = call.jP() != 404 || !ignoreMissing;
				if (!flag) {
				} else {
					flag = !(call.jP() == 403);
					if (!flag) {
						String errorBody = sender.t();
						responseParser.y(this);
						ConnectionProperties mappings = new ConnectionProperties();
						mappings.h("/json/error/message", "message");
						mappings.h("/json/error/errors[0]/reason", "reason");
						responseParser.t(mappings);
						responseParser.f(errorBody, mappings, "/json/error", true);
						throw;
					} else {
						throw;
					}
				}
			} finally {
				call.Z();
			}

			Connection.BZ("success", "true");
			Connection.YF();
		}

		/// <summary>
		/// Converts a parsed error row into an exception. The reason "rateLimitExceeded" maps to
		/// BigQueryRateLimitException, and every other reason maps to a plain BigQueryException
		/// carrying the row's message.
		/// </summary>
		public void HandleFailure(ConnectionContext context) {
			ConfigRecord error = context.Yu();
			String reason = error.qV("reason");
			String message = error.qV("message");
			bool flag = !reason.Equals("rateLimitExceeded");
			if (!flag) {
				throw new BigQueryRateLimitException("BigQuery", message);
			} else {
				throw new BigQueryException("BigQuery", message);
			}
		}

		public void HandleResponse(ItemList<ConfigRecord> rows) {
		}
	}
}
