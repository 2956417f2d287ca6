/*
 * Loads rows from a reader into BigQuery through four EER strategies: batched JSON insert requests
 * with quota retries (Exq), a single upload call (ExS), a file staged in a GCS bucket and then
 * loaded (Exh), and a generated DML query (ExK). In the batched path, EEm turns each column value
 * into JSON text and EEZ gathers dotted column names into nested objects before the row joins a
 * batch. Exq keeps parallel per-batch lists of calls, bodies, results and row counts, limits how
 * many calls run at once, and reports results to k in send order. When a is set, the strategies
 * publish @affectedrows through A. ExE is a completion listener that Exh polls, and Exx saves and
 * restores settings per connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlTypes;
using System.Globalization;
using System.Web;

namespace dbo230h {
	/// <summary>
	/// Holds one target column's name (g), type code (i), type name (Q), zone flag (X) and raw flag
	/// (O); qw builds these with X(columns, false) and reads g and i directly.
	/// </summary>
	internal class EEm {
		public readonly string g;
		public readonly int i;
		public readonly string Q;
		public readonly bool X;
		public readonly bool O;

		public EEm(string name, int dataType, string typeName, bool withZone, bool isRaw) {
			g = name;
			i = dataType;
			Q = typeName;
			X = withZone;
			O = isRaw;
		}

		/// <summary>
		/// Appends the JSON text for one value to output. Tests run in order: null, the raw flag,
		/// an INTERVAL type name, then the type code; the first match wins, so a raw INTERVAL
		/// column is written verbatim. A null value always becomes null, most branches also turn an
		/// empty string into null, but the final fallback hands an empty string to aa.ER unchanged.
		/// </summary>
		public void I(string value, KKl output) {
			string text; 
			bool matched = (value == null);
			if (matched) {
				output.at("null");
			} else {
				matched = O;
				if (matched) {
					matched = value.Equals("");
					if (matched) {
						output.at("null");
					} else {
						output.at(value);
					}
				} else {
					matched = aa.PV(Q, "INTERVAL");
					if (matched) {
						matched = value.Equals("");
						if (matched) {
							output.at("null");
						} else {
							// INTERVAL values are escaped with EKW.G and wrapped in double quotes
							// here instead of going through aa.ER.
							output.at("\"").at(EKW.G(value)).at("\"");
						}
					} else {
						matched = (i == 6);
						if (matched) {
							matched = value.Equals("");
							if (matched) {
								output.at("null");
							} else {
								matched = X;
								if (matched) {
									// With the zone flag set, the parsed value is formatted with a
									// pattern that includes fractional seconds and an offset;
									// without it, yj gets an empty pattern.
									text = Pa.H(value, false, true).yj("yyyy-MM-dd'T'HH:mm:ss.FFFFFFzzz");
								} else {
									text = Pa.H(value, false, true).yj("");
								}
								aa.ER(text, true, output);
							}
						} else {
							matched = (i == 5);
							if (matched) {
								matched = value.Equals("");
								if (matched) {
									output.at("null");
								} else {
									text = Pa.H(value, false, true).yj("yyyy-MM-dd");
									aa.ER(text, true, output);
								}
							} else {
								matched = (i == 17);
								if (matched) {
									matched = value.Equals("");
									if (matched) {
										output.at("null");
									} else {
										text = Pa.H(value, false, true).yj("");
										aa.ER(text, true, output);
									}
								} else {
									matched = (i == 3);
									if (matched) {
										matched = value.Equals("");
										if (matched) {
											output.at("null");
										} else {
											// aa.Pg reads the text as a boolean, and the result is
											// rewritten as the literal true or false.
											text = (aa.Pg(value, false) != false) ? "true" : "false";
											aa.ER(text, true, output);
										}
									} else {
										matched = (i == 8);
										if (matched) {
											// This branch tests for emptiness with aa.SZ instead
											// of Equals("") like the others.
											matched = aa.SZ(value);
											if (matched) {
												output.at("null");
											} else {
												// The value is parsed with the current culture and
												// printed with the invariant one, so under a culture
												// that uses a decimal comma, 1,5 becomes 1.5. Text
												// that does not parse throws FormatException out of
												// I.
												text = double.Parse(value, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
												aa.ER(text ?? "", true, output);
											}
										} else {
											matched = (i == 12);
											if (matched) {
												matched = value.Equals("");
												if (matched) {
													output.at("null");
												} else {
													aa.ER(value ?? "", true, output);
												}
											} else {
												aa.ER(value, true, output);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects one row's dotted column names into nested objects. The part before the first dot
	/// names a group, each group owns one xD, and the rest of the name becomes a path inside it.
	/// </summary>
	internal class EEZ {
		private hlD<string, xD> groups = new hlD<string, xD>();

		private string GetGroupName(string column) {
			int dotIndex = column.IndexOf('.');
			string groupName;
			bool noDot = (dotIndex == -1);
			if (noDot) {
				groupName = null;
			} else {
				groupName = KKa.I(column, 0, dotIndex);
			}
			return groupName;
		}

		/// <summary>
		/// The text KKa.m returns from just after the first dot has every dot turned into a slash
		/// under /json/, so a remainder of city.name gives /json/city/name.
		/// </summary>
		private string GetPath(string column) {
			int dotIndex = column.IndexOf('.');
			string path = "/json/" + KKa.m(column, dotIndex + 1).Replace(".", "/");
			return path;
		}

		/// <summary>
		/// Runs H on every group's xD. qw calls this right after P, once per row, and the groups
		/// stay in the map across rows.
		/// </summary>
		public void Y() {
			foreach (string groupName in groups.J()) {
				groups.k(groupName).H();
			}
		}

		public bool H(string column) {
			bool isNested = column.Contains(".");
			return isNested;
		}

		/// <summary>
		/// A new group's xD gets k(false) once, before its first value; later values for that group
		/// land in the same object under their own paths.
		/// </summary>
		public void I(string column, string value) {
			string groupName = this.GetGroupName(column);
			bool exists = groups.ContainsKey(groupName);
			if (!exists) {
				groups.k(groupName, new xD());
				groups.k(groupName).k(false);
			}
			groups.k(groupName).k(GetPath(column), value);
		}

		/// <summary>
		/// Writes each group as "name": followed by its xD text. first says whether the row has no
		/// flat column yet; it is cleared after the first group, so every later group gets a
		/// leading comma.
		/// </summary>
		public void P(KKl output, bool first) {
			foreach (string groupName in groups.J()) {
				bool isFirst = first;
				if (!isFirst) {
					output.at(",");
				}
				output.at("\"").at(groupName).at("\": ");
				output.at(groups.k(groupName).ToString());
				first = false;
			}
		}
	}

	/// <summary>
	/// Sends rows as JSON insert-request batches over concurrent calls, at most maxPending at once.
	/// Batches that fail with Nb are resent with doubling delays.
	/// </summary>
	internal sealed class Exq : EER {
		private string batchPrefix;
		private int maxPending;
		private int retryDelay;
		private int maxRetries;
		private int maxRows;
		private int maxBytes;

		/// <summary>
		/// requests, bodies, results and rowCounts are parallel lists that SendBatch grows
		/// together, so one index names one batch. A null request slot means that batch has
		/// finished.
		/// </summary>
		private SlR<KqD> requests;
		private SlR<SlR<Kqf>> results;
		private SlR<int> rowCounts;

		/// <summary>
		/// Count of outstanding calls. SendBatch increments it; whoever called WaitForBatch
		/// decrements it, never WaitForBatch itself.
		/// </summary>
		private int pending;
		private int batchCount;
		/// <summary>
		/// Index of the next batch to report; batches are reported strictly in send order.
		/// </summary>
		private int nextBatch;
		private int affectedRows;
		private SlR<string> bodies;
		/// <summary>
		/// Starts at the reader's row count and drops when a batch completes or is rejected. What
		/// remains after a final quota failure is reported as never sent.
		/// </summary>
		private int unsentRows;
		/// <summary>
		/// True while quota-failed batches are being resent. It stays true when retries run out,
		/// which makes qw stop reading.
		/// </summary>
		private bool retrying;
		private bool[] quotaFailed;

		/// <summary>
		/// Defaults allow 10000 rows and 2621440 bytes per batch; Q and d override them.
		/// </summary>
		public Exq(hmx connection, Kqf settings, ba mode, string batchId, int maxRequests, int delay, int retries)
		: base(connection, settings, mode) {
			batchPrefix = batchId;
			maxPending = maxRequests;
			retryDelay = delay;
			maxRetries = retries;
			maxBytes = 2621440;
			maxRows = 10000;
		}

		public void Q(int value) {
			maxRows = value;
		}

		public void d(int value) {
			maxBytes = value;
		}

		/// <summary>
		/// Starts one insert call for a finished body. Outside retry mode it appends to the
		/// parallel lists, so the new batch's index is batchCount minus one. During retries the
		/// caller puts the call into the existing slot and the saved body and count are reused.
		/// </summary>
		private KqD SendBatch(string batchId, string body, int rowCount) {
			Kqf request = A.aV();
			aa.KK(U, request, true);
			request.nD("Request", body);
			request.nD("LoggingBatchId", batchId);
			KqD call = A.DC(new EEl(), request);
			call.af(10000);
			call.aq(1);
			int timeout = aa.PP(U.Ca("Timeout"), 60);
			call.ar(timeout);
			call.aw(0);
			if (!retrying) {
				requests.Add(call);
				bodies.Add(body);
				results.Add(new SlR<Kqf>());
				rowCounts.Add(rowCount);
			}
			pending++;
			return call;
		}

		/// <summary>
		/// Polls every unfinished call until one finishes, handles only that one and returns, so
		/// the caller must decrement pending once per return. Result rows are drained as they
		/// arrive.
		/// </summary>
		private void WaitForBatch() {
			while (true) {
				for (int index = 0; index < requests.xV(); index++) {
					KqD call = requests.nj(index);
					SlR<Kqf> rows = results.nj(index);
					if (call == null) {
						continue;
					}
					bool quotaExceeded = false;
					try {
						while (call.aw(10)) {
							rows.Add(call.aZ());
						}
					} catch (Exception ex) {
						if (aa.RS(ex, typeof(Nb)) != null) {
							quotaExceeded = true;
						} else {
							for (int row = 0; row < rowCounts.nj(index); row++) {
								Kqf failure = A.aV();
								failure.nD("message", aa.KD(ex));
								failure.nD("index", row.ToString());
								rows.Add(failure);
							}
						}
					}
					// A quota failure keeps the body for resending and leaves unsentRows alone; a
					// normal finish drops the body and counts the batch's rows as sent.
					if (quotaExceeded || call.eK()) {
						requests.qg(index, null);
						call.ew();
						if (quotaExceeded) {
							if (retrying) {
								quotaFailed[index] = true;
							} else {
								// The first quota failure switches to retry mode inline; quota
								// failures during retry are only flagged.
								this.RetryFailedBatches(index);
							}
							return;
						}
						unsentRows -= rowCounts.nj(index);
						bodies.qg(index, null);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Turns one batch's result rows into statuses and returns its created count. No result
		/// rows means every row succeeded; if any row comes back, the batch counts zero. Example: a
		/// 500-row batch with no results adds 500, and one with a single error row adds 0. Without
		/// k, any failure throws instead.
		/// </summary>
		private int ReportResults(SlR<Kqf> rows, int rowCount) {
			SlR<KhD> statuses = new SlR<KhD>();
			using (IEnumerator<Kqf> rowEnumerator = rows.R()) {
				while (rowEnumerator.MoveNext()) {
					Kqf row = rowEnumerator.Current;
					string message = row.Ca("message");
					bool failed = !aa.SZ(message);
					string index = row.Ca("index");
					int position = aa.PP(index, -1);
					if (failed && k == null) {
						throw new PP("BigQuery", "Could not process bulk insert request: " + message);
					}
					KhD status = failed ? Exu.s(message, row.Ca("errors_debuginfo")) : Exu.J("CREATED", "1");
					status.Add(index);
					// Statuses are placed by their reported index and padded with null, so they
					// reach k in row order.
					while (position >= statuses.xV()) {
						statuses.Add(null);
					}
					statuses.qg(position, status);
				}
			}
			int created = (rows.xV() == 0) ? rowCount : 0;
			if (k == null) {
				return created;
			}

			if (rows.xV() == 0) {
				for (int i = 0; i < rowCount; i++) {
					KhD createdStatus = Exu.J("CREATED", "1");
					createdStatus.Add(i + "");
					k.X(ba.r, createdStatus);
				}
			} else {
				using (IEnumerator<KhD> statusEnumerator = statuses.R()) {
					while (statusEnumerator.MoveNext()) {
						k.X(ba.r, statusEnumerator.Current);
					}
				}
			}
			return created;
		}

		/// <summary>
		/// Reports finished batches in send order from nextBatch. With all false it stops at the
		/// first batch still running, so a later batch that finished early waits; with all true it
		/// reports every batch up to batchCount.
		/// </summary>
		private void ProcessFinished(bool all) {
			while ((nextBatch < batchCount) && (all || (requests.nj(nextBatch) == null))) {
				try {
					affectedRows += ReportResults(results.nj(nextBatch), rowCounts.nj(nextBatch));
				} catch (Exception ex) {
					throw new PP("BigQuery", aa.KD(ex), ex);
				}
				results.qg(nextBatch, null);
				nextBatch++;
			}
		}

		/// <summary>
		/// Entered from WaitForBatch on the first quota failure. It drains every other outstanding
		/// call, flagging any further quota failures, then resends flagged batches one at a time
		/// for up to maxRetries rounds.
		/// </summary>
		private void RetryFailedBatches(int failedIndex) {
			retrying = true;
			// Drops the failed call from the count so the drain loop below waits only for the
			// others.
			pending--;
			quotaFailed = new bool[requests.xV()];
			quotaFailed[failedIndex] = true;

			while (pending > 0) {
				this.WaitForBatch();
				pending--;
			}

			int failedCount = 0;
			for (int i = 0; i < quotaFailed.Length; i++) {
				if (quotaFailed[i]) {
					failedCount++;
				}
			}

			int delay = retryDelay;
			// The delay doubles each round: with retryDelay 1000 and maxRetries 3, the sleeps are
			// 1000, 2000 and 4000 ms.
			for (int attempt = 0; (failedCount != 0) && (attempt < maxRetries); attempt++) {
				System.Threading.Thread.Sleep(delay);
				delay = delay * 2;
				for (int i = 0; i < quotaFailed.Length; i++) {
					if (quotaFailed[i]) {
						string retryId = batchPrefix + ":retry-batch-" + (i + 1);
						KqD call = this.SendBatch(retryId, bodies.nj(i), rowCounts.nj(i));
						requests.qg(i, call);
						quotaFailed[i] = false;
						this.WaitForBatch();
						// A batch that fails again ends this round; it and any later flagged
						// batches wait for the next, longer sleep.
						if (quotaFailed[i]) {
							break;
						}
						failedCount--;
					}
				}
			}

			// Leaves one call counted so that the caller's decrement after WaitForBatch returns
			// brings pending to zero.
			pending = 1;
			// When retries run out without k, the insert throws. With k, the rows of each
			// still-failed batch are reported as rejected, all batches are reported, and then the
			// rows never sent get their own statuses indexed from zero.
			if (failedCount > 0) {
				if (k == null) {
					throw new PP("BigQuery", "Batch insert failed because the project quota limit was exceeded");
				}

				for (int i = 0; i < quotaFailed.Length; i++) {
					if (quotaFailed[i]) {
						SlR<Kqf> rows = results.nj(i);
						for (int row = 0; row < rowCounts.nj(i); row++) {
							Kqf rejected = A.aV();
							rejected.nD("message", "This row was rejected because the project quota limit was exceeded.");
							rejected.nD("index", row.ToString());
							rows.Add(rejected);
						}
						unsentRows -= rowCounts.nj(i);
					}
				}
				this.ProcessFinished(true);

				SlR<Kqf> unsent = new SlR<Kqf>();
				for (int row = 0; row < unsentRows; row++) {
					Kqf skipped = A.aV();
					skipped.nD("message", "This row was never sent to BigQuery because the project quota limit was exceeded.");
					skipped.nD("index", row.ToString());
					unsent.Add(skipped);
				}

				try {
					ReportResults(unsent, unsentRows);
				} catch (Exception ex) {
					throw new PP("BigQuery", "Could not report failed batch status: " + aa.KD(ex), ex);
				}
			} else {
				// Success ends retry mode and resumes normal in-order reporting.
				retrying = false;
				quotaFailed = null;
				this.ProcessFinished(false);
			}
		}

		/// <summary>
		/// Throttles sending: once maxPending calls are out, it waits for one to finish before
		/// another starts.
		/// </summary>
		private void WaitIfFull() {
			if (pending == maxPending) {
				this.WaitForBatch();
				pending--;
				this.ProcessFinished(false);
			}
		}

		/// <summary>
		/// Reads every row, builds its JSON, packs rows into batches bounded by maxRows and
		/// maxBytes, sends them, then waits for all calls and reports. reader.ri() gives the total
		/// row count, which marks the last row and seeds unsentRows.
		/// </summary>
		public override void qw(bW reader, int[] columnIndexes, SZu[] columns) {
			this.X();
			string header = "{\"kind\":\"bigquery#tableDataInsertAllRequest\",\"rows\":[";
			string footer = "]}";
			KKl batch = new KKl();
			KKl value = new KKl();
			KKl row = new KKl();
			requests = new SlR<KqD>();
			rowCounts = new SlR<int>();
			results = new SlR<SlR<Kqf>>();
			bodies = new SlR<string>();
			nextBatch = 0;
			pending = 0;
			affectedRows = 0;
			unsentRows = reader.ri();
			retrying = false;
			string batchIdPrefix = batchPrefix + ":batch-";
			batchCount = 0;
			int rowsInBatch = 0;
			int rowsLeft = reader.ri();
			EEZ nested = new EEZ();
			EEm[] writers = this.X(columns, false);
			while (reader.rM()) {
				rowsLeft--;
				rowsInBatch++;
				row.Y(0);
				if (rowsInBatch == 1) {
					batch.at(header);
				}
				row.at("{\"json\":{");
				bool first = true;
				for (int i = 0; i < columnIndexes.Length; i++) {
					value.Y(0);
					EEm column = writers[i];
					string text;
					try {
						if (column.i == 1) {
							text = EER.c(reader, columnIndexes[i]);
						} else {
							text = reader.rt(columnIndexes[i]);
						}
					} catch (Exception ex) {
						throw new PP("BigQuery", aa.KD(ex), ex);
					}
					column.I(text, value);
					// Dotted names are held back and written after the flat columns as nested
					// group objects.
					if (nested.H(column.g)) {
						nested.I(column.g, value.ToString());
					} else {
						if (!first) {
							row.at(",");
						}
						first = false;
						row.at("\"").at(column.g).at("\":");
						row.at(value.ToString());
					}
				}
				nested.P(row, first);
				nested.Y();
				row.at("}}");

				bool send = false;
				bool includeRow = false;
				// The size check counts the row, the open batch and the footer. Going over
				// maxBytes sends the open batch without this row, and the row then starts the next
				// batch; a row alone in its batch is sent anyway. Reaching maxRows sends the batch
				// with the row included.
				if ((row.W() + batch.W() + footer.Length) > maxBytes) {
					send = true;
					includeRow = (rowsInBatch == 1);
				} else if (rowsInBatch == maxRows) {
					send = true;
					includeRow = true;
				}

				if (includeRow || !send) {
					if (rowsInBatch > 1) {
						batch.at(",");
					}
					batch.at(row.ToString());
					row.Y(0);
				}

				if (send) {
					WaitIfFull();
					// If retries ran out with k set, retrying stays true; reading stops here and
					// the remaining rows were already reported as never sent.
					if (retrying) {
						break;
					}
					if (!includeRow) {
						rowsInBatch--;
					}
					batch.at(footer);
					batchCount++;
					SendBatch(batchIdPrefix + batchCount, batch.ToString(), rowsInBatch);
					batch.Y(0);
					if (!includeRow) {
						// The held-back row opens the next batch after a header; setting
						// rowsInBatch to 1 makes the next row add a comma and no second header.
						batch.at(header).at(row.ToString());
						row.Y(0);
						rowsInBatch = 1;
					} else {
						rowsInBatch = 0;
					}
				}

				// After the last counted row, whatever is still buffered is closed and sent.
				if (((batch.W() > 0 || row.W() > 0) && rowsLeft == 0)) {
					WaitIfFull();
					if (retrying) {
						break;
					}
					if (batch.W() == 0) {
						batch.at(header);
					}
					if (row.W() > 0) {
						batch.at(row.ToString());
						rowsInBatch++;
					}
					batch.at(footer);
					batchCount++;
					SendBatch(batchIdPrefix + batchCount, batch.ToString(), rowsInBatch);
				}
			}

			while (pending > 0) {
				this.WaitForBatch();
				pending--;
			}

			// When retries ran out, RetryFailedBatches has already reported every batch.
			if (!retrying) {
				this.ProcessFinished(true);
			}

			if (a) {
				A.Dx("@affectedrows", affectedRows + "");
				A.ap();
			}
		}
	}

	internal sealed class ExS : EER {
		public ExS(hmx connection, Kqf settings, ba mode)
		: base(connection, settings, mode) {
		}

		public override void qw(bW reader, int[] columnIndexes, SZu[] columns) {
			this.X();
			KKl data = new KKl();
			int rowCount = Y(reader, columnIndexes, columns, data);
			U.nD("UploadData", data.ToString());
			Kqf[] response = A.Dp(new EED(), U);
			string jobId = response[0].Ca("JobId");
			string region = response[0].Ca("Region");

			bool completed;
			if (ekh) {
				completed = X(jobId, region, rowCount);
			} else {
				c(jobId, region, rowCount);
				completed = true;
			}

			if (a) {
				A.Dx("@affectedrows", completed ? rowCount + "" : "0");
				A.ap();
			}
		}
	}

	/// <summary>
	/// Stages the serialized rows as a file in a GCS bucket and starts a NEWLINE_DELIMITED_JSON
	/// load job that appends to TableId without creating it. The staged file is deleted after the
	/// load, and upload.k() runs at the end in every case.
	/// </summary>
	internal sealed class Exh : EER {
		public Exh(hmx connection, Kqf settings, ba mode)
		: base(connection, settings, mode) {
		}

		public override void qw(bW reader, int[] columnIndexes, SZu[] columns) {
			X();
			KKl data = new KKl();
			int rowCount = Y(reader, columnIndexes, columns, data);

			KKY content = new KKY(aa.Kv(data.ToString()));
			string folder = aa.PJ(U.Ca("GCSBucketFolder"), "");
			// A folder of just / counts as no folder.
			if (folder.Equals("/")) {
				folder = "";
			}
			string fileName = U.Ca("FixedGCSFileName");
			bool hasValue = !aa.SZ(fileName);
			if (!hasValue) {
				// Without FixedGCSFileName, each call stages under a name built from aa.J().
				fileName = "evdefen_stage_" + aa.J() + ".json";
			}

			Eqx storage = new Eqx();
			storage.D = U.Ca("OAuthAccessToken");
			storage.F = U.Ca("GCSBucket");
			storage.T = folder;
			storage.v = fileName;
			hasValue = !aa.SZ(storage.F);
			if (!hasValue) {
				throw new PP("GoogleBigQuery", "A GCSBucket must be provided in GCSStaging mode");
			}
			
			KZj upload = KZj.X(storage, (YS)A.Cx("connection"));
			try {
				ExE listener = new ExE();
				upload.X(listener);
				try {
					upload.c(content);
					upload.Le();
				} catch (PP) {
					throw;
				} catch (Exception ex) {
					throw new PP("GoogleBigQuery", aa.KD(ex), ex);
				}
				// Waiting on the listener ensures listener.n holds any upload error before it is
				// read.
				listener.Y();
				string uploadError = listener.n;
				hasValue = !aa.SZ(uploadError);
				if (hasValue) {
					if (k != null) {
						KhD status = Exu.s("Unable to upload rows into GCS", uploadError);
						status.Add("");
						status.Add("");
						try {
							k.X(ba.r, status);
						} catch (Exception ex) {
							throw new PP("BigQuery", aa.KD(ex), ex);
						}
					} else {
						throw new PP("GoogleBigQuery", "Could not upload rows into GCS: " + uploadError);
					}
					// After an upload error nothing is loaded and @affectedrows is not set.
					return;
				}

				KKl sourceUri = new KKl();
				// Example: bucket b with folder stage or /stage/ gives b/stage/ followed by the
				// file name; with no folder it gives b/ followed by the file name.
				sourceUri.at("").at(storage.F);
				hasValue = !aa.SZ(folder);
				if (hasValue) {
					if (!folder.StartsWith("/")) {
						sourceUri.at("/");
					}

					sourceUri.at(folder);
					if (!folder.EndsWith("/")) {
						sourceUri.at("/");
					}
				} else {
					sourceUri.at("/");
				}

				sourceUri.at(fileName);
				U.nD("SourceURIs", sourceUri.ToString());
				U.nD("DestinationTable", U.Ca("TableId"));
				U.nD("SourceFormat", "NEWLINE_DELIMITED_JSON");
				U.nD("CreateDisposition", "CREATE_NEVER");
				U.nD("WriteDisposition", "WRITE_APPEND");

				PP loadError = null;
				string jobId = "";
				string region = "";
				bool loaded;
				try {
					try {
						Kqf[] response = A.Dp(new EKZ(), U);
						jobId = response[0].Ca("JobId");
						region = response[0].Ca("Region");
						loaded = X(jobId, region, rowCount);
					} catch (PP ex) {
						loaded = false;
						loadError = ex;
					}
				} finally {
					// The staged file is deleted with a fresh listener even when the load failed.
					// A load error goes to k or is rethrown; a delete error throws only when the
					// load succeeded.
					listener = new ExE();
					upload.X(listener);
					upload.LL();
					listener.Y();

					if (loadError != null) {
						if (k != null) {
							KhD status = Exu.s("Unable to load rows from GCS to BigQuery", aa.KD(loadError));
							status.Add(jobId);
							status.Add(region);
							try {
								k.X(ba.r, status);
							} catch (PP) {
								throw;
							} catch (Exception ex) {
								throw new PP("GoogleBigQuery", aa.KD(ex), ex);
							}
						} else {
							throw loadError;
						}
					} else {
						hasValue = !aa.SZ(listener.n);
						if (hasValue) {
							throw new PP("GoogleBigQuery", "Could not delete staged rows from GCS: " + listener.n);
						}
					}
				}

				if (a) {
					A.Dx("@affectedrows", loaded ? rowCount + "" : "0");
					A.ap();
				}
			} finally {
				upload.k();
			}
		}
	}

	/// <summary>
	/// Inserts by running a generated query: EWK builds SQL from the reader and columnMap for the
	/// target table, and EKb runs it as a standard-SQL interactive job. The first response row
	/// carries the job reference, and the second carries the affected row count.
	/// </summary>
	internal sealed class ExK : EER {
		private Sfv table;
		private hlD<string, ma> columnMap;
		public ExK(hmx connection, Kqf settings, ba mode, Sfv target, hlD<string, ma> columns)
		: base(connection, settings, mode) {
			table = target;
			columnMap = columns;
		}

		public override void qw(bW reader, int[] columnIndexes, SZu[] columns) {
			X();
			string query;
			EWK builder;

			try {
				builder = new EWK(Sfi.k("MySQL"));
			} catch (PP) {
				throw;
			} catch (Exception ex) {
				throw new PP("BigQuery", aa.KD(ex), ex);
			}
			builder.E(reader);
			builder.d(columnMap);
			builder.N(U.Ca("DataProjectId"));
			builder.k(U.Ca("DatasetId"));

			try {
				builder.H(table);
				query = builder.v();
			} catch (PP) {
				throw;
			} catch (Exception ex) {
				throw new PP("BigQuery", aa.KD(ex), ex);
			}

			builder.P();

			string destination = table.xe().Q();
			U.nD("DestinationTable", destination);
			U.nD("Query", query);
			U.nD("useLegacySql", "false");
			U.nD("priority", "INTERACTIVE");

			string jobId = null;
			string location = null;
			// Stays 0 when the call fails or returns no second row.
			string affected = "0";
			string error = null;
			try {
				Kqf[] response = A.Dp(new EKb(), U); 
				if (response.Length > 0) {
					jobId = response[0].Ca("jobReference_jobId");
					location = response[0].Ca("jobReference_location");
				}
				if (response.Length > 1) {
					affected = response[1].Ca("affectedrows");
				}
			} catch (Exception ex) {
				error = aa.KD(ex);
			}

			bool succeeded = (error == null);
			if (k != null) {
				KhD status = succeeded ?
				Exu.J("CREATED", affected) :
				Exu.s("Failed to insert rows using DML", error);
				status.Add(jobId);
				status.Add(location);
				try {
					k.X(ba.r, status);
				} catch (Exception ex) {
					throw new PP("BigQuery", aa.KD(ex), ex);
				}
			} else {
				if (!succeeded) {
					throw new PP("GoogleBigQuery", "Could not process bulk insert request: " + error);
				}
			}

			if (a) {
				A.Dx("@affectedrows", affected);
				A.ap();
			}
		}
	}

	/// <summary>
	/// Completion listener: Li and Mg mark done, Ly and LK store the error text in n and then mark
	/// done, and Y blocks until done. The fields are volatile so Y's polling loop sees the
	/// callbacks' writes.
	/// </summary>
	internal sealed class ExE : EqW {
		public volatile bool p = false;
		public volatile string n = null;
		public void Lb() {
		}

		public void Li() {
			p = true;
		}

		public void Ly(Exception error) {
			n = aa.KD(error);
			p = true;
		}

		public void LK(Exception error) {
			n = aa.KD(error);
			p = true;
		}

		public void LZ() {
		}

		public void Mg() {
			p = true;
		}

		/// <summary>
		/// Polls p every 250 via Exu.I. n is written before p, so once p is seen, any error text is
		/// already visible.
		/// </summary>
		public void Y() {
			object waitHandle = new object();
			while (!p) {
				Exu.I(waitHandle, 250);
			}
		}
	}

	internal class Exx : jO {
		private readonly int attempts;
		private hlD<string, string> values;

		/// <summary>
		/// attempts is only stored here and returned by d().
		/// </summary>
		public Exx(int count) {
			attempts = count;
			values = new hlD<string, string>();
		}

		public static Exx W(hmx connection) {
			Exx retry = (Exx)jD.Tk(connection).DV("bigquery_retry");
			return retry;
		}

		public static void G(hmx connection) {
			jD.Tk(connection).Dp("bigquery_retry");
		}

		public void U(hmx connection) {
			jD.Tk(connection).fC("bigquery_retry", this);
		}

		public void l(Kqf settings) {
			I(settings, "ReadLimit");
			I(settings, "JobId");
			I(settings, "Region");
			I(settings, "DestinationTable");
			I(settings, "BillingProjectId");
			I(settings, "DataProjectId");
			W(settings, "TypeOverrideAlias");
			W(settings, "TypeOverrideType");
			W(settings, "KeyColumns");
			W(settings, "FieldSchemaMeta");
			W(settings, "TypeSchemaMeta");
			W(settings, "ModeSchemaMeta");
			W(settings, "ArraySchemaMeta");
			W(settings, "FieldQueryMeta");
			W(settings, "TableQueryMeta");
			W(settings, "ColumnQueryMeta");
			W(settings, "KeyIndexQueryMeta");
		}

		public void d(string key, string value) {
			values.k(key, value);
		}

		public void I(Kqf settings, string key) {
			values.k(key, settings.Ca(key));
		}

		/// <summary>
		/// Each value of a multi-valued key is saved under a numbered name, so KeyColumns with two
		/// values becomes KeyColumns#1 and KeyColumns#2. T writes these numbered names back as they
		/// are.
		/// </summary>
		public void W(Kqf settings, string key) {
			int count = settings.Ce(key);
			if (count == 0) {
				return;
			}

			for (int i = 0; i < count; i++) {
				string indexedKey = key + "#" + (i + 1);
				values.k(indexedKey, settings.nS(key, i));
			}
		}

		public int d() {
			return attempts;
		}

		public void T(Kqf settings) {
			Kht keys = aa.EK<string, string>(values);
			while (keys.en()) {
				string key = (string)keys.eD();
				settings.nD(key, values.k(key));
			}
		}

		public void rL() {
		}
	}
}
