/*
 * Collects the text of elements whose paths match entries in watchedPaths, keyed by unprefixed
 * element path. J appends each start tag's local name to the path buffer m and starts capturing
 * when yfr.r(watched, path) holds for any entry. OZ and IC add text while capturing. U stores the
 * captured text under the current path, stops capturing and trims the path back.
 */
using System;
using dyo150R;

namespace dyo150R
{
    internal class ywS : MQ
    {
        protected internal yfB m = new yfB(); //element path
        protected internal yfB Y = new yfB(); //read accumulator
        protected internal bool X = false; //capturing
        protected internal yfB cjr = new yfB(); //any errors
        private yfA<string> watchedPaths = new yfA<string>();
        private yfd<string, yfA<string>> capturedValues = new yfd<string, yfA<string>>();
        private string charset = "utf-8";

        public virtual void J(string uri, string name, string qualifiedName, bool isEmpty)
        {
            name = l(name);
            m.Tk("/").Tk(name);
            string path = m.ToString();
            // The loop stops at the first match. Capture then stays on until the next end tag,
            // which may belong to a child.
            foreach (string watched in watchedPaths)
            {
                if (yfr.r(watched, path))
                {
                    X = true;
                    break;
                }
            }
        }

        public virtual void U(string uri, string name, string qualifiedName, bool isEmpty)
        {
            name = l(name);
            // Each capture appends one value, so repeated matching elements at one path build an
            // ordered list. The finally block resets capture and the accumulator even if storing
            // fails.
            if (X)
            {
                try
                {
                    string path = m.ToString();
                    if (capturedValues.ContainsKey(path))
                    {
                        capturedValues.n(path).Add(Y.ToString());
                    }
                    else
                    {
                        yfA<string> values = new yfA<string>();
                        values.Add(Y.ToString());
                        capturedValues.B(path, values);
                    }
                }
                finally
                {
                    X = false;
                    Y = new yfB();
                }
            }
            // Cuts m by the local name plus its slash, which relies on the ending name matching
            // the last name J appended.
            int length = m.B() - (name.Length + 1);
            m.s(length);
        }

        /// <summary>
        /// Byte data is decoded with charset and passed through yIA.nj. A yJx error is added to cjr
        /// as text rather than thrown.
        /// </summary>
        public void IC(byte[] data)
        {
            if (X)
            {
                try
                {
                    Y.Tk(yIA.nj(yIA.kf(data, charset)));
                }
                catch (yJx error)
                {
                    cjr.Tk(yIA.me(error));
                }
            }
        }

        public void RV(string text)
        {
        }

        public void Rx(string text)
        {
        }

        public void Ok(int kind, string text)
        {
        }

        public void OC(string name, string[] values)
        {
        }

        public void Rq(string text)
        {
        }

        public void RI(string text)
        {
        }

        public void RR(string text)
        {
        }

        public void OZ(string name, string data)
        {
            if (X)
            {
                Y.Tk(data);
            }
        }

        public void Vq(string name, string text)
        {
        }

        /// <summary>
        /// Everything up to the first colon is removed, so "ns:item" gives "item" and a name
        /// without a colon is returned as it is.
        /// </summary>
        protected internal string l(string name) //strip the namespace prefix
        {
            int colon = name.IndexOf(':');
            string result;
            if (colon > -1)
            {
                result = yfr.u(name, colon + 1);
            }
            else
            {
                result = name;
            }

            return result;
        }
    }
}
