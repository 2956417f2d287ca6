/*
 * Supplies ConnectorBase with new request, response and error objects and exposes three stored
 * lists as its input, output and header buffers. Attribute lookups for GoogleProjectId and
 * OAuthAuthorization are handled here, and every other attribute falls through to the base class.
 * The remaining overrides forward record, field and comment writes to the object held in E, and do
 * nothing while E is null.
 */
using EvdeFen.Raldebex.System.IO;
using EvdeFen.Raldebex.System.Data;
using EvdeFen.Raldebex.System.Data.Common;
using EvdeFen.Raldebex;
using EvdeFen.Raldebex.System;
using uip4;
using gic;
using dds230s;
using dds230n;
using QueryEngine;
using EvdeFen.Raldebex.System.Reflection;
namespace QueryEngine {
	internal sealed class CloudAuthConnector : ConnectorBase<ts, tu, tc> {
		// Methods
		protected internal override ts CreateRequest() {
			ts request = new ts();
			return request;
		}
		protected internal override tu CreateResponse() {
			tu response = new tu();
			return response;
		}
		protected internal override tc CreateError() {
			tc error = new tc();
			return error;
		}
		protected internal override ExtensionList GetInputBuffer() {
			// Each buffer getter returns the stored list itself rather than a copy, so whatever a
			// caller adds or removes changes the connector's own list.
			ExtensionList list = this.u;
			return list;
		}
		protected internal override ExtensionList GetOutputBuffer() {
			ExtensionList list = this.H;
			return list;
		}
		protected internal override ExtensionList GetHeaderBuffer() {
			ExtensionList list = this.bon;
			return list;
		}
		/// <summary>
		/// Both special names follow one pattern. When attribute.I() is true, the result comes from
		/// M() or f(). Otherwise attribute.d() is passed to n() or X() and the result is an empty
		/// string. Names are matched with attribute.A, and an unmatched name goes to base.y so the
		/// base class still resolves its own attributes.
		/// </summary>
		protected internal override string y(AttributeSource attribute) {
			string result;
			bool notMatched = !attribute.A("GoogleProjectId");
			if (!notMatched) {
				notMatched = !attribute.I();
				if (!notMatched) {
					result = this.M();
				} else {
					this.n(attribute.d());
					result = "";
				}
			} else {
				notMatched = !attribute.A("OAuthAuthorization");
				if (!notMatched) {
					notMatched = !attribute.I();
					if (!notMatched) {
						result = this.f();
					} else {
						this.X(attribute.d());
						result = "";
					}
				} else {
					result = base.y(attribute);
				}
			}

			return result;
		}
		/// <summary>
		/// This overload and the eleven-argument a overload cast E to GG before calling it, while
		/// the other forwards call E directly. A non-null E that is not a GG therefore makes these
		/// two throw InvalidCastException.
		/// </summary>
		public override void WriteRecord(string first, string second, string third, string fourth) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				((GG) this.E).s(first, second, third, fourth);
			}
		}
		public override void y(int first, int second, bool[] result) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				this.E.s(first, second, result);
			}
		}
		public override void WriteField(string name, string value) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				this.E.J(name, value);
			}
		}
		public override void a(string first, string second, string third, long size, string fifth, string sixth, string seventh, string eighth, string ninth, bool firstFlag, bool secondFlag) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				((GG) this.E).E(first, second, third, size, fifth, sixth, seventh, eighth, ninth, firstFlag, secondFlag);
			}
		}
		public override void a(int code, string second, string third, long size, string fifth, string sixth, string seventh) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				this.E.E(code, second, third, size, fifth, sixth, seventh);
			}
		}
		public override void WriteComment(string name, string value) {
			bool noTarget = this.E == null;
			if (!noTarget) {
				this.E.w(name, value);
			}
		}
	}
}
