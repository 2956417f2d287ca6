/*
 * Wraps one BigQuery Storage Read message and handles its gRPC plumbing. It chooses the RPC method
 * name and routing header from the message type, builds an HTTP/2 call with a length-prefixed gRPC
 * frame, and decodes replies into a new wrapper. Static helpers turn grpc-status trailers and
 * error frames into typed BigQuery exceptions.
 */
using System;

namespace BigQueryConnector {

	internal class StorageRequest {
		public readonly IHasDescriptor request;

		public StorageRequest(IHasDescriptor message) {
			request = message;
		}

		/// <summary>
		/// A direct cast, so a mismatched T throws InvalidCastException.
		/// </summary>
		public T CastTo<T>() where T : IHasDescriptor {
			T result = (T) request;
			return result;
		}

		public string GetMethodName() {
			string name;
			bool notMatched = !(((Object)request) is ReadSessionRequest);
			if (!notMatched) {
				name = "CreateReadSession";
			} else {
				notMatched = !(((Object)request) is ReadRowsRequest);
				if (!notMatched) {
					name = "ReadRows";
				} else {
					name = "";
				}
			}
			return name;
		}

		/// <summary>
		/// Returns null for a missing or "0" status, which means success to every caller. Any
		/// BigQueryException raised while logging is ignored.
		/// </summary>
		public static BigQueryException CreateStatusException(string message, String statusCode, System.Exception cause, ConnectionContext context) {
			ILogger logger;
			BigQueryException result;
			bool flag;
			try {
				logger = ((BigQueryConnection) context.qM("connection")).SS();
				flag = logger == null;
				if (!flag) {
					logger.o(2, LogCategory.Ym, "gRPC status code: " + statusCode, new object[0]);
				}
			} catch (BigQueryException) {
			}

			flag = statusCode != null && !statusCode.Equals("0");
			if (!flag) {
				result = null;
			} else {
				flag = !StringUtils.bJ(message);
				if (!flag) {
					message = "Server error detected but no error message available";
				} else {
					message = "GRPC service reported error: " + message;
					flag = !message.Contains("Unsupported field type: RANGE");
					if (!flag) {
						message += ". The Arrow format currently does not support the RANGE data type.";
					}
				}

				// gRPC code 14 (UNAVAILABLE), or a message that matches "unavailable", becomes a
				// rate-limit exception. Code 16 (UNAUTHENTICATED) becomes a service exception.
				// BigQueryStreamReader skips its final flush for both of these types.
				flag = !statusCode.Equals("14") && !StringUtils.DW(message, "unavailable", true);
				if (!flag) {
					result = new BigQueryRateLimitException(message);
				} else {
					flag = !statusCode.Equals("16");
					if (!flag) {
						result = new BigQueryServiceException("BigQuery", message);
					} else {
						result = new BigQueryException("BigQuery", message, cause);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reads the 5-byte gRPC message prefix. An empty frame, or a non-zero grpc-status header,
		/// is first turned into a status exception when one can be built.
		/// </summary>
		public static int ReadMessageLength(Byte[] frame, ConnectionProperties headers, System.Exception cause, ConnectionContext context) {
			String message, statusCode;
			BigQueryException error;
			String encoding;
			int length;
			bool flag = frame.Length != 0 && (!headers.ContainsKey("grpc-status") || ((String) headers.Q("grpc-status")).Equals("0"));
			if (!flag) {
				flag = !(headers == null);
				if (!flag) {
					headers = new ConnectionProperties();
				}

				message = null;
				statusCode = null;
				flag = !headers.ContainsKey("grpc-message");
				if (!flag) {
					message = (string) headers.Q("grpc-message");
				}

				flag = !headers.ContainsKey("grpc-status");
				if (!flag) {
					statusCode = (string) headers.Q("grpc-status");
				}

				error = CreateStatusException(message, statusCode, cause, context);
				flag = error == null;
				if (!flag) {
					throw error;
				}
			}

			try {
				// A first byte of 1 means the message is compressed. Compression is rejected, with
				// the grpc-encoding value when the header is present.
				flag = !(frame[0] == (Byte) 1);
				if (!flag) {
					flag = headers == null || !headers.ContainsKey("grpc-encoding");
					if (!flag) {
						encoding = (string) headers.Q("grpc-encoding");
						throw new BigQueryException("BigQuery", "Unsupported GRPC compression scheme: " + encoding, cause);
					}

					throw new BigQueryException("BigQuery", "Invalid response, compression flag is set but no method is specified", cause);
				}

				// Bytes 1 to 4 hold the length in big-endian order, so 00 00 00 01 2C gives 300. A
				// frame shorter than 5 bytes fails here and is rethrown as a BigQueryException.
				length = (int) (4278190080L & (frame[1] << 24) | (16711680 & (frame[2] << 16)) | (65280 & (frame[3] << 8)) | (255 & frame[4]));
			} catch (System.Exception ex) {
				throw new BigQueryException("BigQuery", StringUtils.sA(ex), cause);
			}

			return length;
		}

		public static RpcStatus TryParseMessage(Byte[] data, int offset, int length) {
			try {
				RpcStatus status = new RpcStatus();
				MessageSerializer.p(status, data, offset, length);
				return status;
			} catch (System.Exception ) {
				return null;
			}
		}

		/// <summary>
		/// Always throws. When a status message can be parsed from the frame, its message is used.
		/// Otherwise the cause is rethrown, or wrapped if it is not a BigQueryException. Exceptions
		/// from ReadMessageLength are discarded here.
		/// </summary>
		public static void ThrowResponseError(Byte[] frame, ConnectionProperties headers, System.Exception cause, ConnectionContext context) {
			RpcStatus status = null;
			int length;
			try {
				length = ReadMessageLength(frame, headers, cause, context);
				status = TryParseMessage(frame, 5, length);
			} catch (System.Exception ) {
			}

			String message;
			bool flag = !(status == null);
			if (!flag) {
				message = StringUtils.sA(cause);
				flag = !(cause is BigQueryException);
				if (!flag) {
					throw (BigQueryException) cause;
				}

				throw new BigQueryException("GoogleBigQuery", message, cause);
			}

			message = status.Message;
			throw new BigQueryException("GoogleBigQuery", "Received error from service: " + message, cause);
		}

		/// <summary>
		/// The reply type follows the request type: a ReadSessionRequest is decoded as
		/// ReadSessionResponse and a ReadRowsRequest as Request2.
		/// </summary>
		public StorageRequest DecodeResponse(Byte[] data, int offset, int length) {
			IHasDescriptor response = null;
			StorageRequest result;
			bool notMatched = !(((Object)request) is ReadSessionRequest);
			if (!notMatched) {
				response = new ReadSessionResponse();
			} else {
				notMatched = !(((Object)request) is ReadRowsRequest);
				if (!notMatched) {
					response = new Request2();
				} else {
					throw new BigQueryException("GoogleBigQuery", "Could not find decoder for unexpected request type");
				}
			}

			MessageSerializer.p(response, data, offset, length);
			result = new StorageRequest(response);
			return result;
		}

		/// <summary>
		/// The resource name is encoded with StringUtils.lB and then "%2F" is turned back into "/",
		/// so the header carries readable resource paths.
		/// </summary>
		public string GetRoutingHeader() {
			String tableName;
			String streamName;
			String header;
			bool notMatched = !(((Object)request) is ReadSessionRequest);
			if (!notMatched) {
				tableName = this.CastTo<ReadSessionRequest>().y.u;
				header = "read_session.table=" + StringUtils.lB(tableName, true).Replace("%2F", "/");
			} else {
				notMatched = !(((Object)request) is ReadRowsRequest);
				if (!notMatched) {
					streamName = this.CastTo<ReadRowsRequest>().v;
					header = "read_stream=" + StringUtils.lB(streamName, true).Replace("%2F", "/");
				} else {
					header = "";
				}
			}

			return header;
		}

		public static StorageRequest CreateReadRowsRequest(String streamName, long offset) {
			ReadRowsRequest readRows = new ReadRowsRequest();
			readRows.v = streamName;
			readRows.J = offset;
			StorageRequest result = new StorageRequest(readRows);
			return result;
		}

		/// <summary>
		/// The RPC URL is the service base plus GetMethodName(). When PrivateEndpointName is set,
		/// ".googleapis.com" becomes "-name.p.googleapis.com".
		/// </summary>
		public HttpClientSession BuildCall(ConnectionContext context, ConfigRecord config) {
			String routingHeader = GetRoutingHeader();
			String accessToken = StringUtils.BP(config.qV("OAuthAccessToken"), "");
			WebRequestInfo httpRequest = new WebRequestInfo(config, DbTypeMapper.kr(context));
			httpRequest.HN("2.0");
			String baseUrl = "https://bigquerystorage.googleapis.com:443/google.cloud.bigquery.storage.v1.BigQueryRead/";
			bool noPrivateEndpoint = StringUtils.bJ(((BigQueryConnection) context.qM("connection")).Sn("PrivateEndpointName"));
			if (!noPrivateEndpoint) {
				String endpointName = ((BigQueryConnection) context.qM("connection")).Sn("PrivateEndpointName");
				baseUrl = StringUtils.DH(baseUrl, ".googleapis.com", "-" + endpointName + ".p.googleapis.com");
			}

			httpRequest.xZ(baseUrl + GetMethodName());
			httpRequest.dJ("application/grpc");
			httpRequest.dw("Bearer " + accessToken);
			httpRequest.Bd("grpc-csharp/3.5");
			httpRequest.ds("AllowNTLMFallback=false");
			httpRequest.ds("AllowHTTPCompression=false");
			httpRequest.ds("HTTP2LocalWindowSize=0x0fffffff");
			httpRequest.t("grpc-accept-encoding", "identity");
			httpRequest.t("x-goog-request-params", routingHeader);
			// "te: trailers" and identity encoding are gRPC requirements, and the status only
			// arrives later as trailers that are delivered to OnMetadata.
			httpRequest.t("te", "trailers");
			QueryResponseHandler.ApplyUserAgent(httpRequest, config.qV("ApplicationName"), config.qV("Edition"));
			HttpClientSession call = new HttpClientSession(httpRequest);
			Byte[] payload = MessageSerializer.A(request);

			try {
				GrpcFrameWriter frameWriter = new GrpcFrameWriter();
				// Writes the gRPC frame: a compression byte of 0, the payload length, then the
				// serialized message.
				frameWriter.YY(0);
				frameWriter.gR(payload.Length);
				frameWriter.gK(MessageSerializer.A(request));
				call.G(frameWriter.la());
			} catch (System.Exception ex) {
				throw new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
			}

			HttpClientSession result = call;
			return result;
		}
	}
}
