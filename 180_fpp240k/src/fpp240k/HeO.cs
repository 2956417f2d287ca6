/*
 * Request of kind Hey.Ho that carries a flag, two settable integers and a row list, and runs
 * authentication exchanges. A SCRAM-SHA-256 exchange is started by L(mechanisms) through an HKs
 * and continued by K and g. A kerberos5 exchange runs through an NGr created on the first m call.
 * Names and credentials come from the connection.
 */
using System;
using System.Collections.Generic;

namespace fpp240k
{
    internal class HeO : HeH
    {
        private bool flag;
        private int firstNumber;
        private int secondNumber;
        private LpZ<string[]> rows = new LpZ<string[]>();
        private HKs scram;
        private NGr kerberos;

        public HeO(NBq connection, bool flag)
            : base(Hey.Ho, false, true, connection, null)
        {
            this.flag = flag;
        }

        public bool n()
        {
            return flag;
        }

        public LpZ<string[]> B()
        {
            return rows;
        }

        public void n(int value)
        {
            firstNumber = value;
        }

        public void B(int value)
        {
            secondNumber = value;
        }

        public int L()
        {
            return firstNumber;
        }

        public int K()
        {
            return secondNumber;
        }

        public byte[] L(HashSet<string> mechanisms)
        {
            // The offered set must contain SCRAM-SHA-256, or this throws. L must run before K,
            // g(byte[]) or g(), since they all use scram.
            if (!mechanisms.Contains("SCRAM-SHA-256"))
            {
                throw new Exception("Not supported authentication mechanisms");
            }
            scram = HKs.S("SCRAM-SHA-256", T().Oh());
            return scram.K(T().p());
        }

        public byte[] K(byte[] challenge)
        {
            try
            {
                // Any failure, including a rejected challenge, is rethrown as a plain "Broken SASL
                // messaging" exception without the original.
                return scram.C(challenge, T().OC());
            }
            catch (Exception)
            {
                throw new Exception("Broken SASL messaging");
            }
        }

        public void g(byte[] data)
        {
            scram.B(data);
        }

        /// <summary>
        /// Hides HeH.g, which returns connection.Oh(); a call through a HeH-typed reference gets
        /// that value instead of scram.al().
        /// </summary>
        public new string g()
        {
            return scram.al();
        }

        public byte[] m(byte[] token)
        {
            // The NGr is created and given connection.SW() once, and later calls reuse it for each
            // token.
            if (kerberos == null)
            {
                kerberos = NGr.p("kerberos5");
                HDy credentials = T().SW();
                kerberos.y(credentials);
            }

            return kerberos.FP(token);
        }
    }
}
