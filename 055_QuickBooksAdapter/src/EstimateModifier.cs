/*
 * Updates an existing estimate in up to three rounds labelled EstimateQuery, CustomerQuery and
 * EstimateMod, and all of them share one envelope. The EstimateQuery round looks up the estimate
 * by its required id. The CustomerQuery round runs only when a customer name or id is given. The
 * EstimateMod round is built from the request fields, the line items and the billing and shipping
 * addresses. Execute runs Eu on a fresh envelope before serializeSourceEntities. Each round is
 * opened by a v call, closed by a v call in a finally block, and followed by Y. Any exception
 * reaches the caller as a ProcessingException.
 */
namespace QuickBooksAdapter {
    internal class EstimateModifier : EstimateAdapter, IRequestHandler {
        /// <summary>
        /// Any exception from Eu or the serialization reaches the caller wrapped in a
        /// ProcessingException, including the bad-request error for a missing id.
        /// </summary>
        public void Execute(RequestContext param) {
            RequestEnvelopeItem fmEsSerXml = new RequestEnvelopeItem();
            try {
                this.Eu(param, fmEsSerXml);
                this.serializeSourceEntities(param, fmEsSerXml);
            } catch (System.Exception ex) {
                throw new ProcessingException(ex);
            }
        }

        public string GetRequestName() {
            string output = "";
            return output;
        }

        private void serializeSourceEntities(RequestContext param, RequestEnvelopeItem fmEsSerXml) {
            CustomerQueryBuilder customerSerializer = new CustomerQueryBuilder();
            string addressType2Element, addressType3Element;
            System.Exception ex;
            string customerName, customerId;
            // IncludeRetElements is passed to the envelope only when StringHelper2.No reports
            // false for that parameter.
            if (!StringHelper2.No(param.DZ("includeretelements"))) {
                fmEsSerXml.QI("IncludeRetElements=" + param.DZ("includeretelements"));
            }

            // The id is checked before any v or HK call, so a missing id throws before any round
            // starts.
            if (StringHelper2.No(param.DZ("id"))) {
                throw QueryErrorFactory.CreateBadRequest("500", "Please enter the ID of the {0} you want to update.", new object[] { "Estimate" });
            }

            this.v(param, "EstimateQuery", (string)null);
            try {
                fmEsSerXml.Qr(param.DZ("id"));
                this.HK(fmEsSerXml);
            } catch (System.Exception ex1) {
                ex = ex1;
                throw new ProcessingException(ex);
            } finally {
                // This closing v call runs in finally, so it still receives we() when HK throws.
                this.v(param, (string)null, fmEsSerXml.we());
            }

            this.Y(param, "EstimateQuery", fmEsSerXml.wA());
            customerName = param.DZ("customername");
            customerId = param.DZ("customerid");
            // Addresses come from the customer lookup when a customer name or id is given.
            // Otherwise they are read from the envelope that the estimate query filled.
            if (!StringHelper2.No(customerName) || !StringHelper2.No(customerId)) {
                this.En(param, customerSerializer);
                this.v(param, "CustomerQuery", (string)null);
                try {
                    // A name takes precedence over an id. When both are given, only customerName
                    // is used for the lookup and copied onto the envelope.
                    if (!StringHelper2.No(customerName)) {
                        customerSerializer.Ym(customerName);
                        fmEsSerXml.ae(customerName);
                    } else {
                        customerSerializer.Yt(customerId);
                        fmEsSerXml.aS(customerId);
                    }

                    this.f(customerSerializer);
                } catch (System.Exception ex1) {
                    ex = ex1;
                    throw new ProcessingException(ex);
                } finally {
                    this.v(param, (string)null, customerSerializer.wt());
                }

                this.Y(param, "CustomerQuery", customerSerializer.wp());
                addressType2Element = customerSerializer.f();
                addressType3Element = customerSerializer.wd();
            } else {
                addressType2Element = fmEsSerXml.A();
                addressType3Element = fmEsSerXml.QI("ShippingAddress");
            }

            fmEsSerXml.aU(this.s(param, "billing", addressType2Element));
            // The shipping address is written only when wH() matches none of the six listed
            // strings and StringHelper2.A, given 8d, yields at least 7. For example, if wH()
            // returns "UK3.0", this step is skipped.
            if (!fmEsSerXml.wH().Equals("CA2.0") && !fmEsSerXml.wH().Equals("CA3.0") && !fmEsSerXml.wH().Equals("UK2.0") && !fmEsSerXml.wH().Equals("UK3.0") && !fmEsSerXml.wH().Equals("OZ2.0") && !fmEsSerXml.wH().Equals("AU3.0") && !(StringHelper2.A(fmEsSerXml.wH(), 8d, System.Globalization.CultureInfo.InvariantCulture) < 7d)) {
                fmEsSerXml.QI("ShippingAddress=" + this.s(param, "shipping", addressType3Element));
            }

            this.ApplyRequestFields(param, fmEsSerXml);
            this.ApplyLineItems(param, fmEsSerXml);
            this.v(param, "EstimateMod", (string)null);
            try {
                // wd() is called on the envelope before the second HK call, which belongs to the
                // EstimateMod round.
                fmEsSerXml.wd();
                this.HK(fmEsSerXml);
            } catch (System.Exception ex1) {
                ex = ex1;
                throw new ProcessingException(ex);
            } finally {
                this.v(param, (string)null, fmEsSerXml.we());
            }

            this.Y(param, "EstimateMod", (string)null);
            // Custom fields and the response are handled only after the EstimateMod round
            // completes without an exception.
            this.ApplyCustomFields(param, fmEsSerXml);
            this.ReadEstimateResponse(param, fmEsSerXml);
        }

        protected internal override int GetPriority() {
            int obj = 1;
            return obj;
        }
    }
}
