/*
 * Deletes entities, either with one request or in batches. ExecuteStatement prepares statement
 * type 3, which turns JSON mode off. When the parser's rv statement exists and its U() is null, it
 * deletes a single entity by id through SM and sets @affectedrows to 1. Otherwise it takes the
 * batched Process path, where AddRequest builds each row's URL from its keys and records the row
 * in changeRows for ProcessResponses.
 */
using System;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;

namespace DataProviderCore
{
#pragma warning disable CS0108 // Suppress warning about hiding inherited regular methods
	internal class DeleteBatchOperation : BatchOperationBase
	{
		public override void ExecuteStatement(ConverterContext context) {
			base.Prepare(context, (nDo) 3);
			SqlParser parser = (SqlParser) context.Ko("query");
			this.dxn.Jh("useidurl", "" + this.G);
			ResourceInfo resource = ODataBatchRoot.j(this.dxr, context, this.dxn, parser.s().EI().D(), parser.s().EI().U(), parser.s().D(), true);
			bool condition = parser.rv() == null || parser.rv().U() != null;
			if (!condition) {
				parser.rv().Eb();
				string id = this.P(parser.rv().EJ(), resource, this.O());
				// entityId replaces the computed id unless StringUtil.xf flags it.
				this.dxn.Jh("id", !StringUtil.xf(this.entityId) ? this.entityId : id);
				this.H(this.dxn);
				this.P(this.dxn, resource);
				try {
					this.SM(new mSa(), null);
				} catch(MetadataException ex) {
					// Four not-found style messages are rethrown as DmZ; any other
					// MetadataException is rethrown unchanged.
					condition = !StringUtil.iH(ex).Contains("Resource not found for the segment") && !StringUtil.iH(ex).Contains("The specified entity does not exist.") && !StringUtil.iH(ex).Contains("Resource could not be discovered.") && !StringUtil.iH(ex).Contains("Id is malformed.");
					if (!condition) {
						throw new DmZ(StringUtil.iH(ex));
					}
					throw;
				}

				context.bZ("@affectedrows", "1");
				context.dF();
			} else {
				this.Process(context);
			}
		}

		protected internal string entityId = "";

		protected internal override string GetHttpMethod() {
			string method = StringUtil.oN(this.dxn.cM(""), "DELETE");
			return method;
		}

		protected internal ValueList changeRows = new ValueList();

		protected internal override void ProcessResponses(jD connection, XmlNodeBuilder[] responses) {
			base.j(this.dxm, connection, this.queryOptions, responses, this.G, this.changeRows);
		}

		/// <summary>
		/// When G is set, the row is recorded by its Id. Otherwise it is recorded by each
		/// queryOptions column found lower-cased in the reader with a non-null value. Each call
		/// adds one row, even an empty one.
		/// </summary>
		protected internal override void AddRequest(int index, string contentType, mPS batch, ql reader, qC rowContext, string url) {
			XmlNodeBuilder keys = ODataBatchRoot.MP(this.dxm, reader, rowContext);
			string id = this.R(this.requestParameters, this.request, this.O(), false, keys, "");
			base.AddRequest(index, contentType, batch, reader, rowContext, StringUtil.oN(url, id + this.V()));
			NameMap row = new NameMap();
			bool skip = !this.G;
			if (!skip) {
				skip = id == null;
				if (!skip) {
					row.k("Id", id);
				}
			} else {
				JsonIterator names = this.queryOptions.r();
				while (names.QG()) {
					string name = (string) names.dZ();
					string column = this.queryOptions.D(name);
					skip = reader.FQ(column.ToLower()) <= -1;
					if (!skip) {
						string value = reader.Fh(reader.FQ(column.ToLower()));
						skip = value == null;
						if (!skip) {
							row.k(column, value);
						}
					}
				}
			}

			this.changeRows.Add((object) row);
		}
	}
#pragma warning restore CS0108
}
