/*
 * Server-side counterpart of the client relay: it forwards a subset of engine events to an
 * As4ServerSink and adds server response configuration keys to EbmsComponent. The sink is kept
 * only when it has that type, and each forwarding override skips the sink while the field is null.
 * processConfigOption reads or writes its own keys and hands every other key to the base class.
 * ApplyResponse and ResetReceiveState adjust the shared base state between exchanges.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class As4ServerEventRelay : EbmsComponent
	{
		/// <summary>
		/// These defaults are what name-only reads return before any value has been set.
		/// </summary>
		private bool usePrintWriter = true;

		private string responseToFile = "";

		private bool responseToString = false;

		private string responseHeaders = "";

		private string responseBody = "";

		private string requestFile = "";

		private bool updateOriginalSoapMessage = false;

		private bool useResponseEnd = false;

		public As4ServerEventRelay(Object sink, Object context) : base("AS4Server", sink, context)
		{
			// Any other sink type leaves the field null, which silences the Fire calls while the
			// base still gets the object.
			bool flag = !(sink is As4ServerSink);
			if (!flag) {
				this.sink = (As4ServerSink) sink;
			}
		}

		protected internal override string processConfigOption(SettingEntry entry)
		{
			// A name-only entry reads a value, with booleans returned as True or False. An entry
			// with a value sets it, and the method then returns an empty string.
			bool flag = !entry.MatchesKey("UsePrintWriter");
			if (!flag) {
				flag = !entry.IsNameOnly();
				if (!flag) {
					return Convert.ToString(this.usePrintWriter);
				}

				this.usePrintWriter = entry.GetBool();
			} else {
				flag = !entry.MatchesKey("responseToFile");
				if (!flag) {
					flag = !entry.IsNameOnly();
					if (!flag) {
						return this.responseToFile ?? "";
					}

					this.responseToFile = entry.GetValueAsString();
				} else {
					flag = !entry.MatchesKey("responseToString");
					if (!flag) {
						flag = !entry.IsNameOnly();
						if (!flag) {
							return Convert.ToString(this.responseToString);
						}

						// Turning responseToString on also sets content transfer encoding 2
						// through the base; turning it off leaves the encoding as it was.
						this.responseToString = entry.GetBool();
						flag = !this.responseToString;
						if (!flag) {
							SetContentTransferEncoding(2);
						}
					} else {
						flag = !entry.MatchesKey("responseHeaders");
						if (!flag) {
							flag = !entry.IsNameOnly();
							if (!flag) {
								return this.responseHeaders ?? "";
							}

							this.responseHeaders = entry.GetValueAsString();
						} else {
							flag = !entry.MatchesKey("responseBody");
							if (!flag) {
								flag = !entry.IsNameOnly();
								if (!flag) {
									return this.responseBody ?? "";
								}

								this.responseBody = entry.GetValueAsString();
							} else {
								flag = !entry.MatchesKey("RequestFile");
								if (!flag) {
									flag = !entry.IsNameOnly();
									if (!flag) {
										return this.requestFile ?? "";
									}

									this.requestFile = entry.GetValueAsString();
								} else {
									flag = !entry.MatchesKey("updateOriginalSoapMessage");
									if (!flag) {
										flag = !entry.IsNameOnly();
										if (!flag) {
											return Convert.ToString(this.updateOriginalSoapMessage);
										}

										this.updateOriginalSoapMessage = entry.GetBool();
									} else {
										flag = !entry.MatchesKey("UseResponseEnd");
										if (!flag) {
											flag = !entry.IsNameOnly();
											if (!flag) {
												return Convert.ToString(this.useResponseEnd);
											}

											this.useResponseEnd = entry.GetBool();
										} else {
											// Every key not listed above is resolved by the base
											// class, including its return value.
											return base.processConfigOption(entry);
										}
									}
								}
							}
						}
					}
				}
			}

			return "";
		}

		protected internal override void ResetReceiveState()
		{
			// After the base reset, the pull message id and timestamp are cleared, so a later
			// exchange does not see the previous pull request's values.
			base.ResetReceiveState();
			this.PullMessageId = "";
			this.PullTimestamp = "";
		}

		public override void WriteLog(string category, string message)
		{
			// Logging reaches the base first and then the sink, whereas signing and encryption
			// below notify the sink before the base runs.
			base.WriteLog(category, message);
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireLog(category, message);
			}
		}

		public override void PrepareSigning(string certStore, string certSubject, string algorithm, string description)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireSigning(certStore, certSubject, algorithm, description);
			}

			base.PrepareSigning(certStore, certSubject, algorithm, description);
		}

		public override void PrepareEncryption(string certStore, string certSubject, string algorithm, byte[] data)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireEncryption(certStore, certSubject, algorithm, data);
			}

			base.PrepareEncryption(certStore, certSubject, algorithm, data);
		}

		/// <summary>
		/// Failure and signature-part events go only to the sink, with no base call.
		/// </summary>
		public override void raiseFailure(int code, string description)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireFailure(code, description);
			}
		}

		public override void PrepareSignatureParts(string reference, string[] parts, string algorithm, bool[] flags)
		{
			bool flag = this.sink == null;
			if (!flag) {
				this.sink.FireSignatureParts(reference, parts, algorithm, flags);
			}
		}

		public void ApplyResponse(string response)
		{
			// The response text is applied through SetStringSettings, the same route the client
			// relay uses for saved response headers.
			SetStringSettings(response);
		}

		private As4ServerSink sink = null;
	}
}
