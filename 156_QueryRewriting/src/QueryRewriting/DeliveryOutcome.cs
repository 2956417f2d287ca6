/*
 * Outcome value used in two directions. For sending, SetOutcomeCode picks one of four kinds, and
 * dyQ passes the matching D value and fields before running the base encoding. For reading,
 * OutcomeIndex turns cA() into an index, and each getter returns data only for its own index. The
 * reject and modified setters throw unless SetInEventHandler(true) was called first, and dyg
 * clears everything, including that permission.
 */
namespace QueryRewriting
{
    internal sealed class DeliveryOutcome : EncodedValue
    {
        /// <summary>
        /// These fields hold outgoing values only; dyQ encodes them, while RejectCondition and the
        /// other readers ignore them and use k(0) to k(2) instead.
        /// </summary>
        private string rejectCondition = "";
        private string rejectDescription = "";
        private bool deliveryFailed = false;
        private bool undeliverableHere = false;
        private string annotationsJson = "";
        private int outcomeCode = 0;
        private bool inEventHandler = false;

        /// <summary>
        /// Maps 0x24 to 0x27 onto 0 to 3, the same numbers as the outcome codes that dyQ turns into
        /// D(36) to D(39) (0x24 to 0x27), so a value built with code 1 reads back as index 1. 0x23
        /// gives 4, which dyQ never produces, and any other value gives -1.
        /// </summary>
        public int OutcomeIndex()
        {
            switch ((int) this.cA())
            {
                case 0x23:
                    return 4;

                case 0x24:
                    return 0;

                case 0x25:
                    return 1;

                case 0x26:
                    return 2;

                case 0x27:
                    return 3;
            }
            return -1;
        }

        /// <summary>
        /// Codes 0 and 2 pass only D(36) or D(38) and 0x45 to c; codes 1 and 3 pass 0xc0 and then
        /// fields with indexes 0 to 2. Any other outcomeCode skips the switch, so only base.dyQ
        /// runs.
        /// </summary>
        public override byte[] dyQ()
        {
            switch (this.outcomeCode)
            {
                case 0:
                    W(EncodedValue.D(36L));
                    base.c(0x45);
                    break;

                case 1:
                    W(EncodedValue.D(37L));
                    base.c(0xc0);
                    this.c(new ErrorCondition(this.rejectCondition, this.rejectDescription), 0);
                    break;

                case 2:
                    W(EncodedValue.D(38L));
                    base.c(0x45);
                    break;

                case 3:
                {
                    W(EncodedValue.D(39L));
                    base.c(0xc0);
                    this.c(EncodedValue.F(this.deliveryFailed), 0);
                    this.c(EncodedValue.F(this.undeliverableHere), 1);
                    // Annotations are added only when StringHelper2.Ha returns false for
                    // annotationsJson; otherwise nothing is passed with index 2.
                    if (!StringHelper2.Ha(this.annotationsJson))
                    {
                        EncodedValue annotations = new EncodedValue();
                        annotations.kD(this.annotationsJson);
                        // If annotations.N() is false after kD receives the JSON text, the method
                        // throws code 0xca before base.dyQ runs, so this call returns no bytes.
                        if (annotations.N())
                        {
                            this.c(annotations, 2);
                        }
                        else
                        {
                            throw new PgpException(0xca, "Invalid JSON supplied for modified message annotations.");
                        }
                    }
                    break;
                }
            }
            return base.dyQ();
        }

        /// <summary>
        /// Clears the base first, then returns every field to its initial value; because
        /// inEventHandler also goes back to false, each guarded setter throws again until
        /// SetInEventHandler(true) is called.
        /// </summary>
        public override void dyg()
        {
            base.dyg();
            this.rejectCondition = "";
            this.rejectDescription = "";
            this.deliveryFailed = false;
            this.undeliverableHere = false;
            this.annotationsJson = "";
            this.outcomeCode = 0;
            this.inEventHandler = false;
        }

        public void SetRejectCondition(string g)
        {
            // The name passed to the guard is the one that appears in the exception text.
            EnsureInEventHandler("RejectErrorCondition");
            this.rejectCondition = g;
        }

        public void SetRejectDescription(string g)
        {
            EnsureInEventHandler("RejectErrorDescription");
            this.rejectDescription = g;
        }

        public void SetDeliveryFailed(bool g)
        {
            EnsureInEventHandler("ModifiedDeliveryFailed");
            this.deliveryFailed = g;
        }

        public void SetUndeliverableHere(bool g)
        {
            EnsureInEventHandler("ModifiedUndeliverableHere");
            this.undeliverableHere = g;
        }

        public void SetAnnotations(string g)
        {
            EnsureInEventHandler("ModifiedMessageAnnotations");
            this.annotationsJson = g;
        }

        /// <summary>
        /// Not guarded by EnsureInEventHandler, so the outcome kind can be chosen at any time.
        /// </summary>
        public void SetOutcomeCode(int g)
        {
            this.outcomeCode = g;
        }

        public string RejectCondition()
        {
            // Index 1 is the kind produced by outcome code 1; for any other index, or when
            // FromFrame returns null for k(0), the result is "".
            if (this.OutcomeIndex() != 1)
            {
                return "";
            }
            ErrorCondition condition = ErrorCondition.FromFrame(base.k(0));
            if (condition != null)
            {
                return condition.Condition();
            }
            return "";
        }

        public string RejectDescription()
        {
            if (this.OutcomeIndex() != 1)
            {
                return "";
            }
            ErrorCondition condition = ErrorCondition.FromFrame(base.k(0));
            if (condition != null)
            {
                return condition.Description();
            }
            return "";
        }

        public bool IsDeliveryFailed()
        {
            bool flag = false;
            if (this.OutcomeIndex() == 3)
            {
                // A missing position 0 in an incoming outcome with descriptor 0x27 reads as false.
                flag = I(base.k(0), false);
            }
            return flag;
        }

        public bool IsUndeliverableHere()
        {
            bool flag = false;
            // Reads k(1) only for index 3, the kind that dyQ case 3 builds with this flag at index
            // 1.
            if (this.OutcomeIndex() == 3)
            {
                flag = I(base.k(1), false);
            }
            return flag;
        }

        public string GetAnnotations(bool g)
        {
            string text = "";
            // Returns "" unless the kind is 3 and k(2) is not null; g goes straight to kS.
            if (this.OutcomeIndex() == 3 && base.k(2) != null)
            {
                text = base.k(2).kS(g);
            }
            return text;
        }

        public void SetInEventHandler(bool g)
        {
            this.inEventHandler = g;
        }

        /// <summary>
        /// Throws code 0x25e naming the property unless SetInEventHandler(true) was called after
        /// the last dyg.
        /// </summary>
        private void EnsureInEventHandler(string s)
        {
            if (!this.inEventHandler)
            {
                throw new PgpException(0x25e, s + " cannot be set outside of the MessageIn event handler.");
            }
        }

        public DeliveryOutcome()
        {
        }
    }
}
