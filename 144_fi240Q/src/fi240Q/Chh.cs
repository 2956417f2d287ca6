/*
 * Steps through the rows of an Arrow-based result set. WK lazily builds a reader P from a fetched
 * row set, either inline batches (ChI) or download links (ChK), advances one row per call and
 * counts returned rows in eaf. An expired link triggers a refetch from eaf + 1; an exhausted P is
 * dropped and the next row set fetched. JK converts the current row's values.
 */
using EvdeFen.ADO.NET.Cli.Driver.RPC.Thrift;
using FS.Util.Buffer;
using EvdeFen.ADO.NET.Cli.Driver.Data.Types;
using fi240Q;
using EvdeFen.ODBC.ApacheHive.TSRPC;
namespace fi240Q {
	internal partial class Chh : ChF {
		private static bool HasResultLinks(TRowSet rowSet) {
			if (rowSet == null) {
				return false;
			}
			return rowSet.n() != null && rowSet.n().Count > 0;
		}

		/// <summary>
		/// Inline batches take precedence over links; a null row set, or one with neither, gives
		/// null, which WK treats as the end of the result.
		/// </summary>
		private ChC CreateBatchReader(TRowSet rowSet) {
			if (rowSet == null) {
				return null;
			}
			if (rowSet.x() != null && rowSet.x().Count > 0) {
				OGI<TSparkArrowBatch> batches = (OGI<TSparkArrowBatch>)rowSet.x();
				hAL schema = BuildSchema(dzu);
				y(2, "ArrowResultSet", string.Concat("Received ", batches.fU(), " ArrowBatches"));
				return new ChI(base.C, batches, schema, C);
			}
			if (rowSet.n() != null && rowSet.n().Count > 0) {
				hIA settings = OdA.F();
				NB.B(settings, (RI)base.C);
				hs downloader = new hs(settings, base.C.dW());
				OGI<TSparkArrowResultLink> links = (OGI<TSparkArrowResultLink>)rowSet.n();
				y(2, "ArrowResultSet", string.Concat("Received ", links.fU(), " ResultLinks, details: "));
				for (int index = 0; index < links.fU(); index++) {
					y(2, "ArrowResultSet", links.US(index).ToString());
				}
				return new ChK(this, base.C, links, downloader, C);
			}
			return null;
		}

		private TRowSet FetchFirstRowSet() {
			// With j false there is nothing to fetch; without W only a row set carrying links is
			// accepted, so an inline-only reply also ends the result.
			if (!j) {
				return null;
			}
			if (!this.W) {
				TRowSet rowSet = FetchRowSet(eaa, false, -1L);
				return HasResultLinks(rowSet) ? rowSet : null;
			}
			return eac != null ? eac.j(eaa) : null;
		}

		public override bool WK() {
			if (this.P == null) {
				this.P = CreateBatchReader(FetchFirstRowSet());
				if (this.P == null) {
					return false;
				}
			}
			ChG batch = this.P.F();
			// When the current batch is non-null and B() is false, it is advanced with n() and no
			// fetch happens.
			if (batch != null && !batch.B()) {
				batch.n();
				eaf++;
				return true;
			}
			while (true) {
				try {
					batch = this.P.it();
					if (batch == null) {
						break;
					}
				}
				catch (tW ex) {
					// Only DOWNLOAD_LINK_EXPIRED is recovered: downloads stop, rows are refetched
					// from eaf + 1 (after 40 returned rows, offset 41), and a reply without links
					// is an error.
					if (!ex.j().Equals("DOWNLOAD_LINK_EXPIRED")) {
						throw;
					}
					this.P.iY();
					TRowSet rowSet = FetchRowSet(eaa, true, eaf + 1L);
					if (!HasResultLinks(rowSet)) {
						throw new tW("ArrowResultSet", string.Concat("Failed to fetch rows from the offset ", eaf + 1L));
					}
					this.P = CreateBatchReader(rowSet);
					return this.WK();
				}
				if (!batch.B()) {
					batch.n();
					eaf++;
					return true;
				}
			}
			// P is exhausted, so it is released and WK starts over with a fresh fetch through
			// FetchFirstRowSet.
			this.P.iY();
			this.P = null;
			return this.WK();
		}

		private TRowSet FetchRowSet(TOperationHandle operation, bool fromOffset, long offset) {
			TFetchResultsReq request;
			if (fromOffset) {
				// Orientation 4 with an explicit start offset serves the refetch; orientation 0
				// just asks for the next rows. Both requests are capped at eae.
				request = new TFetchResultsReq(operation, (CFC)4, (long)eae);
				request.u(offset);
				y(2, "ArrowResultSet", string.Concat("Sending TFetchResultsReq: ", request.ToString()));
			}
			else {
				request = new TFetchResultsReq(operation, (CFC)0, (long)eae);
				y(2, "ArrowResultSet", "Sending TFetchResultsReq to fetch the next batch of rows");
			}
			TFetchResultsResp response;
			// Holding s.iR() keeps this call from overlapping others that lock the same object.
			lock (this.s.iR()) {
				response = this.s.iV().aX(request);
			}
			TStatus status = response.F();
			if (status.e() != (CFj)0) {
				throw new tW("ArrowResultSet", string.Concat("Unexpected status: ", status.ToString()));
			}
			return response.g();
		}

		/// <summary>
		/// Writes to the connection log as "[category] message", doing nothing when there is no
		/// logger.
		/// </summary>
		public void y(int level, string category, string message) {
			if (base.C.dW() != null) {
				base.C.dW().f(level, dW.WJ, string.Concat("[", category, "] ", message), new object[0]);
			}
		}

		public override void Wa() {
			if (this.P != null) {
				this.P.iY();
			}
			base.Wa();
		}

		private hAL BuildSchema(TTableSchema tableSchema) {
			OGI<TColumnDesc> columns = (OGI<TColumnDesc>)tableSchema.B();
			string[] names = new string[columns.fU()];
			het[] types = new het[columns.fU()];
			for (int index = 0; index < columns.fU(); index++) {
				TColumnDesc column = columns.US(index);
				// Only the first type entry of each column is used; names and types stay aligned
				// by index.
				TTypeEntry typeEntry = column.F().B()[0];
				names[index] = column.B();
				types[index] = ToArrowType(typeEntry);
			}
			return new hAL(names, types);
		}

		private het ToArrowType(TTypeEntry typeEntry) {
			TPrimitiveTypeEntry primitive = typeEntry.T();
			CFV typeId = primitive.B();
			switch (typeId) {
				case (CFV)16:
					return new hsB(null);
				case (CFV)0:
					return new heG(null);
				case (CFV)1:
					// Ids 1 to 4 map to hee.T(true, width) with widths 8, 16, 32 and 64.
					return hee.T(true, 8);
				case (CFV)2:
					return hee.T(true, 16);
				case (CFV)3:
					return hee.T(true, 32);
				case (CFV)4:
					return hee.T(true, 64);
				case (CFV)5:
					return new heA();
				case (CFV)6:
					return new heU();
				case (CFV)17:
					return new heV(null);
				case (CFV)9:
					return new hed(null);
				case (CFV)7:
				case (CFV)8:
				case (CFV)10:
				case (CFV)11:
				case (CFV)12:
				case (CFV)13:
				case (CFV)14:
				case (CFV)15:
				case (CFV)18:
				case (CFV)19:
					return new hsI(null);
				default:
					throw new System.Exception(string.Concat("Unsupported arrow type: ", typeId));
			}
		}

		public override object JK(int column, int targetType) {
			if (this.P.F() == null) {
				return null;
			}
			object value = this.P.F().D(column);
			if (value == null) {
				return null;
			}
			int sourceType = dzv[column].k();
			// -99 means convert to the column's own type.
			if (targetType == -99) {
				targetType = sourceType;
			}
			switch (sourceType) {
				case 6:
					// When e is set it is appended to the string value.
					value = e != null ? string.Concat((string)value, e) : value;
				break;
				case 5:
					// The int value goes through EpochDayConverter.I and is returned as is for
					// target 5 or 6; otherwise it is converted below from its string form.
					value = EpochDayConverter.I((int)value);
					if (targetType == 5 || targetType == 6) {
						return value;
					}
				break;
				case 8:
				case 14:
				case 15:
					if (targetType == sourceType) {
						return value;
					}
					if (targetType == 16) {
						return value.ToString();
					}
				break;
				case 1:
					if (targetType == 1) {
						return value;
					}
					if (targetType == 16) {
						return this.F.lJ(value);
					}
				break;
			}
			if (targetType == 6 && jF.on(w, "LOCAL")) {
				return tQ.s((string)value);
			}
			// Every case not returned above is converted from value.ToString(), using
			// j(targetType, column) and the column's h().
			return this.F.Ja(value.ToString(), j(targetType, column), dzv[column].h());
		}
	}
}
