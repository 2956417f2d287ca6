/*
 * Builds a ResultData from an array of IRecord items. Build and BuildNamed both delegate to
 * BuildWithOptions with headers off. BuildWithOptions feeds an ArgsBuilder with fixed settings,
 * the optional reference and message, and then each record's fields. It then copies the builder's
 * byte output and name into the result.
 */
using System;

namespace GmailConnector
{
	internal class ResponseBuilder
	{
        public static ResultData Build(IRecord[] items)
        {
            // Passes headers as false, with no message and no reference.
            ResultData rc = BuildWithOptions(items, false, null, null);
            return rc;
        }

        public static ResultData BuildNamed(IRecord[] items, String src)
        {
            // src goes into the msg slot, so it reaches the builder through wtr.X.
            ResultData rc = BuildWithOptions(items, false, src, null);
            return rc;
        }
                
        /// <summary>
        /// Writes the passed items and returns the resulting bytes together with their name.
        /// </summary>
        public static ResultData BuildWithOptions(IRecord[] items, bool headers, String msg, String msgref)
        {            
            ResultData pkg = new ResultData();
            ArgsBuilder wtr = new ArgsBuilder();

            // This setting is written for every call, before any optional setting.
            wtr.a("GUIAvailable=false");

            if (headers)
            {
                wtr.a("IncludeHeaders=true");
            }

            // The reference goes in before the message, and each is written only when
            // OperationHelper.Bh returns false for it.
            if (!OperationHelper.Bh(msgref))
            {
                wtr.V(msgref);
            }

            if (!OperationHelper.Bh(msg))
            {
                wtr.X(msg);
            }

            // A null items array throws at items.Length; an empty array writes no records.
            for (int i = 0; i < items.Length;i++)
            {
                // wtr.g() opens each record before any of its fields are written.
                wtr.g();
                IRecord item = items[i];

                // Each field call carries i, the record's zero-based position, so the third record
                // passes 2. F is written for every record, r only when not null, and the rest only
                // when Bh returns false.
                wtr.F(i, item.F());
                if (item.r() != null)
                {
                    wtr.L(i, item.r());
                }
                if (!OperationHelper.Bh(item.T()))
                {
                    wtr.j(i, item.T());
                }

                if (!OperationHelper.Bh(item.j()))
                {
                    wtr.S(i, item.j());
                }

                if (!OperationHelper.Bh(item.m()))
                {
                    wtr.P(i, item.m());
                }

                if (!OperationHelper.Bh(item.N()))
                {
                    wtr.y(i, item.N());
                }

                if (!OperationHelper.Bh(item.g()))
                {
                    wtr.K(i, item.g());
                }

                if (!OperationHelper.Bh(item.K()))
                {
                    wtr.q(i, item.K());
                }

                if (!OperationHelper.Bh(item.S()))
                {
                    wtr.o(i, item.S());
                }

                if (!OperationHelper.Bh(item.NS()))
                {
                    wtr.V(i, item.NS());
                }
            }

            // This runs once, after all records and before the bytes and name are read from the
            // builder.
            wtr.K();

            pkg.SetBytes(wtr.S());
            pkg.SetName(wtr.N());

            return pkg;
        }
    }


    internal class ParserBase
    {
    }

    /// <summary>
    ///  Holds the built bytes and their name.
    /// </summary>
    internal class ResultData
    {
        /// <summary>
        /// Stays null until SetBytes is called.
        /// </summary>
        private byte[] bytes;

        /// <summary>
        /// Stays null until SetName is called.
        /// </summary>
        private String name;

        public byte[] GetBytes()
        {
            byte[] rc = this.bytes;
            return rc;
        }

        public void SetBytes(byte[] data)
        {
            this.bytes = data;
        }

        public String GetName()
        {
            String rc = this.name;
            return rc;
        }

        public void SetName(String value)
        {
            this.name = value;
        }
    }
}
