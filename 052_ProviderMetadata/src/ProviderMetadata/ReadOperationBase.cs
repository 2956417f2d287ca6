/*
 * Reads a uri or inline text and feeds its content to whichever consumer is set: Receiver first,
 * then Fallback, or else a BufferLimitWriter that only counts characters. Errors raised while
 * content is processed are kept in Error rather than thrown, and ProcessSource throws them from
 * its finally block. Complete runs the result-code checks and the consumer's finishing step once,
 * guarded by Completed. Finish can end a read early; it sets socketDone, so a later exception from
 * the transfer is swallowed instead of reported.
 */
using System;

namespace ProviderMetadata
{
	
	/// <summary>
	/// Contains logic for opening a resource and exposing the data for out
	/// pass as a stream, using the json pull library provided.
	/// </summary>
	internal class ReadOperationBase {

		protected internal xcF Receiver;
		
		protected internal JsonRowParser Fallback;
		
		internal ResponseHeaderCollector ResponseHandler;
		

		private xcb execContext;
		/// <summary>
		/// Set only for uri reads; close releases it.
		/// </summary>
		protected internal qmL Response = null;
		/// <summary>
		/// Keeps the first error only; later errors are dropped.
		/// </summary>
		protected internal ConnectorException Error = null;
		private bool socketDone = false;
		/// <summary>
		/// When false, consumers are wrapped in xNr, and Complete is not called automatically.
		/// </summary>
		protected internal bool RunSynchronously = true;
		protected internal bool Completed = false;

		/// <summary>
		/// Reads the given uri, or the text attribute when no uri is given.
		/// </summary>
		/// <param name="getOp"> </param>
		/// <param name="uri"> </param>
		protected internal void ProcessSource(ActionContext getOp, string uri) {
			
			ConnectionSettings conn = (ConnectionSettings) getOp.uF("connection");
			string fileLocation = getOp.uO("filelocation");
			string text = getOp.uO("text");
			bool ignoreContentType = StringUtil.fG(getOp.uO("ignorecontenttype"), false);
			// This is the negation of 'parsedata', so the counting writer is attached only when
			// the response is not parsed.
			bool parseResponse = !StringUtil.fG(getOp.uO("parsedata"), true);
			socketDone = false;
			if (StringUtil.Jf(uri) && StringUtil.Jf(text)) {
				throw new OperationException("The uri or text attribute must be specified.");
			}
			if (!StringUtil.Jf(uri)) {
				bool isLocalFile = false;
				try {
					qDD connState = qFj.G(uri, conn);
					if (connState == qDD.Unresolved) {
						throw new OperationException("Could not resolve URI " + uri + ", check that a file exists there");
					}				
					
					// For local files, the uri is rebuilt from the 'filelocation' value and the
					// given uri.
					if (connState == qDD.LocalFile) {
						uri = StringUtil.S(fileLocation, StringUtil.J(uri));
					}

					
					HttpRequest xReq = getOp.gv();
					StringUtil.Tn(getOp.gs(), xReq, false);
					xReq.OL("URI", uri);

					
					ConnectionHelper.R(xReq, conn); 
					
					CommonSettings.h(getOp, xReq, conn);
					
					qFx session = new qFx(getOp, xReq);
					if (Receiver != null) {
						// The result-code, success-code and error-message paths are copied under
						// these names before the execution context is built from the request.
						xReq.Ot("errorcodepath", xReq.uu("resultcodexpath"));
						xReq.Ot("successcodepath", xReq.uu("resultsuccesscode"));
						xReq.Ot("errormessagepath", xReq.uu("errormsgxpath"));
						
						execContext = new xcb(xReq);
						
						Receiver.AB(execContext);
						if (RunSynchronously) {
							session.U((xcA) Receiver);
						} else {
							session.U((xcA) new xNr(Receiver));
						}
					} else if (Fallback != null) {
						if (RunSynchronously) {
							session.U((xcA) Fallback);
						} else {
							session.U((xcA) new xNr(Fallback));
						}
					} else {
						if (parseResponse) {
							session.U((xcA) new BufferLimitWriter(this));
						}
					}
					
					// Response headers are collected only for HTTP and HTTPS; the collector's
					// callback is Receiver, or Fallback when Receiver is null.
					if (connState == qDD.Http || connState == qDD.Https) {
						if (Receiver != null) {
							
							ResponseHandler = new ResponseHeaderCollector(session, Receiver);
						} else {
							
							ResponseHandler = new ResponseHeaderCollector(session, Fallback);
						}
						
						ResponseHandler.SetIgnoreContentType(ignoreContentType);
						Response = qFu.X().Q(session, ResponseHandler);
					} else {
						Response = qFu.X().y(session);
					}
					
					qDF request = new qDF(session.V(), session.B());
					Response.mpk(request);
					// Runs the final checks right after the request is sent.
					if (RunSynchronously) {
						Complete();
					}
				} catch (System.Exception x) {
					isLocalFile = true;
					// After Finish has run, the exception is swallowed, and only a stored Error is
					// thrown from finally. A ConnectorException is rethrown as it is, and any
					// other exception is wrapped.
					if (socketDone) {
						isLocalFile = false;
					} else if (x is ConnectorException) {
						throw;
					} else {
						throw new OperationException(x);
					}
				} finally {
					close();
					if (!isLocalFile && Error != null) {
						throw Error;
					}
				}
			} else {
				ProcessText(text);
				if (RunSynchronously) {
					Complete();
				}
			}
		}

		private void close() {
			if (Response != null) {
				Response.Lj();
			}
		}

		/// <summary>
		/// </summary>
		public void Finish() {
			// Guards against repeated calls, for example when the character limit is reached by
			// more than one write.
			if (socketDone) {
				return;
			}
			try {
				socketDone = true;
				Complete();
				if (Response != null) {
					Response.mpu();
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// Text goes to both Receiver and Fallback when both are set. Only the first
		/// ConnectorException is kept.
		/// </summary>
		public void ProcessText(string data) {

			
			try {
				if (Receiver != null) {
					Receiver.i(data);
				}
				if (Fallback != null) {
					Fallback.M(data);
				}
			} catch (ConnectorException e) {
				if (Error == null) {
					Error = e;
				}
			}
		}

		public void Complete() {
			try {
				if (Receiver != null) {
					// The result-code checks run only while no error is stored.
					if (Error == null) {
						if (execContext != null) {
							ConnectorException x = execContext.P();
							if (x != null) {
								throw x;
							}
						} else if (Receiver is WqF) {
							if (StringUtil.Jf(((WqF) Receiver).D("resultcodexpath")) == false) {
								if (StringUtil.fB(((WqF) Receiver).D("resultcodexpath"), ((WqF) Receiver).D("resultsuccesscode")) == false) {
									throw new ConnectorException("JSONGetOps", ((WqF) Receiver).D("errormsgxpath"));
								}
							} else if (StringUtil.Jf(((WqF) Receiver).D("errormsgxpath")) == false) {
								throw new ConnectorException("JSONGetOps", ((WqF) Receiver).D("errormsgxpath"));
							}
						}
					}

					// Completed makes the finishing step run once. When Receiver finishes,
					// Fallback's finishing step is skipped.
					if (!Completed) {
						Receiver.C();
						Completed = true;
					}
				}
				if (Fallback != null && !Completed) {
					Fallback.R();
					Completed = true;
				}
			} catch (ConnectorException e) {
				if (Error == null) {
					Error = e;
				}
			}

			
			catch (System.Exception e) {
				if (Error == null) {
					Error = new OperationException(e);
				}
			}
		}
	}
}
