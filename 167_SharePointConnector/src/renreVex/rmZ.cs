/*
 * Copies a document to another library and, when metadata names are given, copies those field
 * values onto the new item. Ln sends a spsCopyDocument request through rHY and then a select
 * through rHK, with this object as the row receiver for both; to() routes each row by the
 * readingMetadata flag. The ID captured during the copy is used when writing metadata, so the copy
 * must finish first.
 */
using System;
using rsswrap200b;
using rsswrap200m;
using rsswrap200t1;
using rsb200;

namespace renreVex {
	class rmZ : ob, FU {
		private string copiedId = "";
		private pJw metadataRow;
		private pQU pipeline;
		private bool readingMetadata = false;
		private bool returnId = false;

		/// <summary>
		/// During the copy each result row is output, with the extra identity fields only when
		/// ReturnID is true; during the metadata read the row is only stored, and a later row
		/// replaces an earlier one.
		/// </summary>
		public void to(pJw row) {
			if(!readingMetadata) {
				psb result = ((pJn)row).W();
				this.pipeline.Kc("result", result.D("result"));
				copiedId = result.D("ID");
				if(returnId) {
					this.pipeline.Kc("ID", copiedId);
					this.pipeline.Kc("_dlc_DocId", result.D("_dlc_DocId"));
					this.pipeline.Kc("_dlc_DocIdUrl", result.D("_dlc_DocIdUrl"));
					this.pipeline.Kc("vti_author", result.D("vti_author"));
					this.pipeline.Kc("vti_etag", result.D("vti_etag"));
					this.pipeline.Kc("FileRef", result.D("FileRef"));
				}
				this.pipeline.Fz();
			}
			else {
				metadataRow = row;
			}
		}

		public string tV() {
			string info=null;
			return info;
		}

		public void Ln(pQU context) {
			pipeline = context;
			string library=context.iB("library");
			Jt connection = (Jt)context.@in("connection");
			// _subsite is set from the source library for the copy and the lookup, and is switched
			// to the new library before the metadata is written.
			connection.dA("_subsite", rHw.W(library));
			readingMetadata = false;
			pJw request  = nrn.v();
			returnId = bw.YE(context.iB("ReturnID"), (bool)false);
			int metadataCount = context.iw("MetadataName");
			if(returnId) {
				request.SF("ReturnID", "True");
			}
			string newLibrary = context.iB("NewLibrary");
			string documentName = context.iB("DocumentName");
			request.SF("Library", library);
			request.SF("list", library);
			request.SF("DocumentName", documentName);
			request.SF("NewDocumentName", context.iB("NewDocumentName"));
			request.SF("NewLibrary", newLibrary);
			request.SF("NewList", newLibrary);
			request.SF("operationname", "spsCopyDocument");
			((pQI)context).uY(new rHY(), request, this);
			// The flag is set before the select, so rows from it are stored in metadataRow instead
			// of being output.
			readingMetadata = true;
			if(metadataCount > 0) {
				nrH<string> names = new nrH<string>();
				// A single MetadataName is split by rHw.Q; if that throws, the whole value is used
				// as one name.
				if(metadataCount == 1) {
					string metadataName = context.iB("MetadataName");
					try {
						string[] parts = rHw.Q(context, metadataName);
						for (int index = 0; index < parts.Length; index++) {
							names.Add(parts[index]);
						}
					} catch (Exception) {
						names.Add(metadataName);
					}
				}
				else {
					for (int index = 0; index < metadataCount; index++) {
						names.Add(context.KB("MetadataName", index));
					}
				}
				pwl<string,string> values = LoadMetadata(context, library, names, documentName);
				connection.dA("_subsite", rHw.W(newLibrary));
				rHw.U(context, newLibrary, values, copiedId);
			}
		}

		/// <summary>
		/// Builds a select for "Sqlite" of the requested columns from the source list's table, with
		/// a condition on the Name column and documentName. It passes the query text as the query
		/// parameter and reads each requested name from the returned row. Any failure is rethrown
		/// through rtw.J.
		/// </summary>
		private pwl<string,string> LoadMetadata(pQU context, string library, nrH<string> names, string documentName) {
			try {
				pJw request = nrn.v();
				string table = rHw.v(library);
				request.SF("operationname", "spsListItems");
				request.SF("table", table);
				nKr query = nKr.s("Sqlite");
				query.G(new nQx((DQ)null));
				nQG source = new nQG(table);
				nKs<nKH> columns = new nKs<nKH>();
				pml<string> nameEnumerator = names.a();
				try {
					while(nameEnumerator.MoveNext()) {
						columns.Add(new nbs(nameEnumerator.Current));
					}
				}
				finally {
					if(nameEnumerator != null) {
						((System.IDisposable)nameEnumerator).Dispose();
					}
				}
				query.y(source);
				query.v(columns);
				query.I(new nKI(new nbs("Name"),(nYA)1,new nss(new nsQ((nsD)2,documentName))));
				context.Kn("query", nQJ.h(query.v()));
				((pQI)context).uY(new rHK(), request, this);
				pwl<string,string> values = new pwl<string,string>();
				nameEnumerator = names.a();
				try {
					while(nameEnumerator.MoveNext()) {
						string name = nameEnumerator.Current;
						values.T(name, metadataRow.Fu(name));
					}
				}
				finally {
					if(nameEnumerator != null) {
						((System.IDisposable)nameEnumerator).Dispose();
					}
				}
				return values;
			}
			catch (System.Exception ex) {
				throw rtw.J("SharePoint Exception", pts.h(ex));
			}
		}
	}
}
