/*
 * Property value built with D(0x73) and 192, using indexes 0 to 12. String setters pass null when
 * StringHelper2.Ha returns true, the time setters and SetGroupSequence pass null for negative
 * input, and getters return "" or -1 for an index that yields nothing. Most strings go through kc,
 * while reply-to and correlation id use kj and are read back with F instead of k.
 */
namespace QueryRewriting
{
    internal sealed class MessageProperties : EncodedValue
    {
        public MessageProperties()
        {
            W(EncodedValue.D(0x73L));
            c(192);
        }

        /// <summary>
        /// Reads index 0, the index SetContentType uses. Returns "" when k(0) is null or E() is
        /// 0x40; values with E() 0xa1 or 0xb1 go through cM(), and every other value goes through
        /// kS with g.
        /// </summary>
        public string Content(bool g)
        {
            EncodedValue k = this.k(0);
            if ((k != null) && (k.E() != 0x40))
            {
                if ((k.E() != 0xa1) && (k.E() != 0xb1))
                {
                    return k.kS(g);
                }
                return k.cM();
            }
            return "";
        }

        public string MessageId()
        {
            return this.k(this.k(2), "");
        }

        public string UserId()
        {
            return this.k(this.k(3), "");
        }

        public string To()
        {
            return this.k(this.k(4), "");
        }

        public string Subject()
        {
            return this.k(this.k(5), "");
        }

        public string ReplyTo()
        {
            return this.F(this.k(6), "");
        }

        public string CorrelationId()
        {
            return this.F(this.k(7), "");
        }

        /// <summary>
        /// Both time getters default to -1 and pair with setters that use kW and pass null for a
        /// negative argument.
        /// </summary>
        public long AbsoluteExpiryTime()
        {
            return this.N(this.k(8), -1L);
        }

        public long CreationTime()
        {
            return this.N(this.k(9), -1L);
        }

        public string GroupId()
        {
            return this.k(this.k(10), "");
        }

        /// <summary>
        /// Defaults to -1; SetGroupSequence accepts 0 to 4294967295.
        /// </summary>
        public long GroupSequence()
        {
            return this.W(this.k(11), -1L);
        }

        public string ReplyToGroupId()
        {
            return this.k(this.k(12), "");
        }

        /// <summary>
        /// Reads index 1, which SetContent fills with bytes from StringHelper2.aY; returns "" when
        /// k(1) is null or E() is 0x40, and otherwise kO and StringHelper2.aU turn it back into a
        /// string.
        /// </summary>
        public string ContentType()
        {
            if ((this.k(1) == null) || (this.k(1).E() == 0x40))
            {
                return "";
            }
            return StringHelper2.aU(this.kO(this.k(1)));
        }

        public void SetContentType(string g)
        {
            // When StringHelper2.Ha returns true for g, null is passed with index 0 instead of a
            // string value; the other string setters follow the same pattern.
            if (StringHelper2.Ha(g))
            {
                this.c(null, 0);
            }
            else
            {
                this.c(EncodedValue.kc(g), 0);
            }
        }

        public void SetContent(string g)
        {
            if (StringHelper2.Ha(g))
            {
                this.c(null, 1);
            }
            else
            {
                this.c(EncodedValue.kL(StringHelper2.aY(g)), 1);
            }
        }

        public void SetMessageId(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 2);
            }
            else
            {
                this.c(EncodedValue.kc(s), 2);
            }
        }

        public void SetUserId(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 3);
            }
            else
            {
                this.c(EncodedValue.kc(s), 3);
            }
        }

        public void SetTo(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 4);
            }
            else
            {
                this.c(EncodedValue.kc(s), 4);
            }
        }

        public void SetSubject(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 5);
            }
            else
            {
                this.c(EncodedValue.kc(s), 5);
            }
        }

        public void SetReplyTo(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 6);
            }
            else
            {
                // Uses kj rather than kc, as SetCorrelationId does; ReplyTo reads it back with F.
                this.c(EncodedValue.kj(s), 6);
            }
        }

        public void SetCorrelationId(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 7);
            }
            else
            {
                this.c(EncodedValue.kj(s), 7);
            }
        }

        public void SetAbsoluteExpiryTime(long g)
        {
            if (g < 0L)
            {
                this.c(null, 8);
            }
            else
            {
                this.c(EncodedValue.kW(g), 8);
            }
        }

        public void SetCreationTime(long g)
        {
            if (g < 0L)
            {
                this.c(null, 9);
            }
            else
            {
                this.c(EncodedValue.kW(g), 9);
            }
        }

        public void SetGroupId(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 10);
            }
            else
            {
                this.c(EncodedValue.kc(s), 10);
            }
        }

        public void SetGroupSequence(long v)
        {
            // 4294967295 is accepted and 4294967296 throws code 0xca; any negative value, such as
            // -1, passes null with index 11.
            if (v > 0xffffffffL)
            {
                throw new PgpException(0xca, "The maximum valid GroupSequence is 4294967295.");
            }
            if (v < 0L)
            {
                this.c(null, 11);
            }
            else
            {
                this.c(EncodedValue.S(v), 11);
            }
        }

        public void SetReplyToGroupId(string s)
        {
            if (StringHelper2.Ha(s))
            {
                this.c(null, 12);
            }
            else
            {
                this.c(EncodedValue.kc(s), 12);
            }
        }
    }
}
