/*
 * Updates an existing inventory adjustment. It requires an id and runs an InventoryAdjustmentQuery
 * round for that id. It then maps the header fields and line items onto the same envelope, runs an
 * InventoryAdjustmentMod round, and writes the items out. Execute calls Ey before the
 * serialization. Each round is opened by a v call, closed by a v call in a finally block, and
 * followed by Y with l(). Any exception reaches the caller as a ProcessingException.
 */
namespace QuickBooksAdapter {
    internal class InventoryAdjustmentHandler2 : TransactionRequestMapper, IRequestHandler {
        public void Execute(RequestContext param) {
            InvoiceRequestEnvelope fmISerXml = new InvoiceRequestEnvelope();
            try {
                this.Ey(param, fmISerXml);
                this.performPrimeUSerialization(param, fmISerXml);
            } catch (System.Exception ex) {
                throw new ProcessingException(ex);
            }
        }

        public string GetRequestName() {
            string output = "";
            return output;
        }

        private void performPrimeUSerialization(RequestContext param, InvoiceRequestEnvelope ser) {
            string id = param.DZ("id");
            System.Exception ex;
            if (!StringHelper2.No(param.DZ("includeretelements"))) {
                ser.wO("IncludeRetElements=" + param.DZ("includeretelements"));
            }

            // The id check comes before the query round, so a missing id throws before v or Hm
            // run.
            if (StringHelper2.No(id)) {
                throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] { "InventoryAdjustment" });
            }

            this.v(param, "InventoryAdjustmentQuery", (string)null);
            try {
                ser.wf(id);
                this.Hm(ser);
            } catch (System.Exception ex1) {
                ex = ex1;
                throw new ProcessingException(ex);
            } finally {
                this.v(param, (string)null, ser.q());
            }

            this.Y(param, "InventoryAdjustmentQuery", ser.l());
            // Header and line mapping run between the two rounds, on the same envelope the query
            // round used.
            this.MapHeaderFields(param, ser);
            this.MapLineItems(param, ser);
            this.v(param, "InventoryAdjustmentMod", (string)null);
            try {
                ser.wO("UpdateAdjustInventory");
                this.Hm(ser);
            } catch (System.Exception ex1) {
                ex = ex1;
                throw new ProcessingException(ex);
            } finally {
                this.v(param, (string)null, ser.q());
            }

            this.Y(param, "InventoryAdjustmentMod", ser.l());
            this.WriteAllItems(param, ser);
        }

        protected internal override int GetPriority() {
            int obj = 1;
            return obj;
        }
    }
}
