/*
 * Holds writer-side options and output settings. Option keys are read or set through
 * ReadWriterOption, and password and prefix are stored after conversion by base.B. Replacing the
 * output stream or saving closes any pending closer. WriteData hands a byte slice to x together
 * with jid and O.
 */
namespace DataProvider
{
    using System;

    internal sealed class ArchiveStreamWriter2:ArchiveComponentCore, IArchiveSink
    {
        public ArchiveStreamWriter2(object settings, object owner):base(owner)
        {
            if (settings is WriterSettings)
            {
                base.Q = (WriterSettings)settings;
            }
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        /// <summary>
        /// A bare key reads the option; otherwise the boolean value is stored and an empty string
        /// returned. Other keys go to the base.
        /// </summary>
        protected internal override string ReadWriterOption(ConfigEntry entry)
        {
            string value;
            if (entry.KeyIs("writetoprogressevent"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + this.bq();
                }
                else
                {
                    base.m(entry.GetBoolean());
                    value = "";
                }
            }
            else if (entry.KeyIs("MergeExtractedData"))
            {
                if (entry.IsBareKey())
                {
                    value = "" + mergeExtractedData;
                }
                else
                {
                    mergeExtractedData = entry.GetBoolean();
                    value = "";
                }
            }
            else
            {
                value = base.ReadWriterOption(entry);
            }

            return value;
        }

        /// <summary>
        /// Refused with error 125 while u is 2.
        /// </summary>
        public void SetPassword(string value)
        {
            if (u == 2)
            {
                o(125, "Component is busy.");
            }

            password = base.B(value);
        }

        public override void SaveTo(string path)
        {
            base.SaveTo(path);
            CloseReader();
        }

        public override void SetOutputStream(StreamWrapper stream)
        {
            c = stream;
            CloseReader();
        }

        public override void SetInputStream(StreamWrapper stream)
        {
            jhx = stream;
        }

        /// <summary>
        /// Appends the separator jia unless the value is empty or already ends in / or \. For
        /// example, docs gets jia added while docs/ is kept. The test looks at the raw value, but
        /// the result is built from the converted one.
        /// </summary>
        public void SetPrefix(string value)
        {
            prefix = base.B(value);
            if (!((value.Equals("")) || (EndsWithSeparator(value))))
            {
                prefix = prefix + ArchiveComponentCore.jia;
            }
        }

        /// <summary>
        /// The finally block sets closer to null even when bbV throws, so a failed close is not
        /// repeated and the error surfaces as an ArchiveException.
        /// </summary>
        protected internal override void CloseReader()
        {
            if (closer != null)
            {
                try
                {
                    closer.bbV();
                }
                catch (Exception e)
                {
                    throw new ArchiveException(e);
                }
                finally
                {
                    closer = null;
                }
            }
        }

        /// <summary>
        /// A slice is copied only when offset is non-zero; with offset 0 the caller's array is
        /// passed as is, and length says how much of it is used. For example, offset 4 and length
        /// 10 give a new 10-byte array.
        /// </summary>
        public void WriteData(byte[] data, int offset, int length)
        {
            byte[] slice = data;
            if (offset != 0)
            {
                slice = new byte[length];
                Array.Copy(data, offset, slice, 0, length);
            }

            this.x(slice, length, jid, O);
        }

        private bool EndsWithSeparator(string value)
        {
            bool result;
            if (value.Length == 0)
            {
                result = false;
            }
            else
            {
                char last;
                last = value[value.Length - 1];
                result = (last == '/') || (last == '\\');
            }

            return result;
        }

        private bool mergeExtractedData = false;
        private string password = "";
        private string prefix = "";
        private ArchiveCloser closer = null;
        private int level = 0;
    }
}
