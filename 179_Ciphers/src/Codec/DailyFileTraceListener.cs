/*
 * Writes trace output to a file and, once the file has aged past a set number of days, moves it to
 * a dated archive and deletes archives older than a retention period. The constructor stores the
 * path parts and day counts in a shared record and runs a first rollover check. Write and
 * WriteLine repeat that check under a lock before handing text to the base writer. The check
 * records today's date and returns early for the rest of that day.
 */
using System;
using System.Diagnostics;
using System.IO;
using MelmeTro.core;

namespace Codec
{
    internal sealed class DailyFileTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Makes rollover and writing one step, so no text is written while the file is being
        /// moved.
        /// </summary>
        private object syncRoot;
        private string extension;
        /// <summary>
        /// Also used by length to cut the date back out of archive names.
        /// </summary>
        private static string dateFormat;
        /// <summary>
        /// Holds roll days in FirstIndex, retention days in LastIndex, the full path in Text, its
        /// directory in Prefix, its bare name in Suffix, and the date of the last check in Expiry.
        /// </summary>
        private RecordView.Record record;

        public DailyFileTraceListener(string fileName, int rollDays, int retentionDays) : base(fileName)
        {
            record = new RecordView.Record();
            syncRoot = new object();

            record.FirstIndex = rollDays;
            record.LastIndex = retentionDays;

            record.Text = fileName;
            record.Prefix = Path.GetDirectoryName(record.Text);
            record.Suffix = Path.GetFileNameWithoutExtension(record.Text);
            extension = Path.GetExtension(record.Text);
            // Kept without the leading dot; a fixed fallback is used when the file name has none.
            extension = string.IsNullOrEmpty(extension) ? BlockTransformer.DecodeString(208576900, null, 15, 6) : extension.Substring(1);

            this.RollOverIfNeeded();
            // The base constructor opens the writer, and a rollover here closes it and sets it to
            // null, so construction then fails.
            if (this.Writer == null)
            {
                throw new FileNotFoundException(ConfigSetting.Ⴅ(7, 233230774, typeof(EncodedTextValue)) + fileName + AssemblyLoader.DecodeSecondary('\u009A', 695922704, 2, retentionDays));
            }
        }

        private void RollOverIfNeeded()
        {
            // Example: a check at 09:00 stores today at 00:00; a write at 23:00 is 23 hours later
            // and returns, and the first write after midnight goes on.
            if (record.Expiry.HasValue)
            {
                TimeSpan sinceLastCheck = DateTime.Now - record.Expiry.Value;
                if (sinceLastCheck.TotalDays < 1d)
                {
                    return;
                }
            }

            if (record.FirstIndex > 0 && File.Exists(record.Text))
            {
                DateTime created = File.GetCreationTime(record.Text).Date;
                DateTime lastWrite = File.GetLastWriteTime(record.Text);
                // A last write earlier than the creation date means the creation time is not
                // reliable, so the age is counted from the last write.
                if (lastWrite < created)
                {
                    try
                    {
                        File.SetCreationTime(record.Text, lastWrite);
                    }
                    catch (Exception)
                    {
                    }
                    created = lastWrite.Date;
                }

                TimeSpan age = DateTime.Now - created;
                // Example: with one roll day, a file created yesterday is at least one day old and
                // is archived.
                if (age.TotalDays >= record.FirstIndex)
                {
                    try
                    {
                        // Uses the date of the last check, or the file's last write time on the
                        // first check.
                        DateTime stamp = record.Expiry.HasValue ? record.Expiry.GetValueOrDefault() : File.GetLastWriteTime(record.Text);

                        if (this.Writer != null)
                        {
                            this.Writer.Close();
                            this.Writer = null;
                        }

                        string archiveName = string.Concat(new string[]
                        {
                            record.Suffix,
                            BlockTransformer.DecodeString(208576906, null, 10, 2),
                            stamp.ToString(dateFormat),
                            CollectionVisitor.DecodeString(1539191423, 0, 3, 'U'),
                            extension
                        });
                        File.Move(record.Text, Path.Combine(record.Prefix, archiveName));
                        // Recreates an empty file with a fresh creation time, so its age counts
                        // from now.
                        File.Create(record.Text).Close();
                        File.SetCreationTime(record.Text, DateTime.Now);
                    }
                    catch
                    {
                    }
                }
            }

            if (record.LastIndex > 0)
            {
                // A bare file name has an empty directory, which means the current one.
                string directory = string.IsNullOrEmpty(record.Prefix) ? "." : record.Prefix;
                string[] files = Directory.GetFiles(directory, string.Concat(record.Suffix, StringResolver.Decode(8, typeof(ConvertedItem), 2007796654, null), extension), SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    string file = files[i];
                    try
                    {
                        string name = Path.GetFileNameWithoutExtension(file);
                        // Names that do not end in a parseable date throw and are skipped by the
                        // catch.
                        string datePart = name.Substring(name.Length - dateFormat.Length);
                        DateTime date = DateTime.Parse(datePart);
                        TimeSpan fileAge = DateTime.Now.Date - date;
                        // Example: with seven retention days, an archive dated eight days ago is
                        // deleted and one dated seven days ago is kept.
                        if (fileAge.TotalDays > record.LastIndex)
                        {
                            File.Delete(file);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            record.Expiry = DateTime.Now.Date;
        }

        public override void Write(string b)
        {
            lock (syncRoot)
            {
                this.RollOverIfNeeded();
                base.Write(b);
            }
        }

        public override void WriteLine(string b)
        {
            lock (syncRoot)
            {
                this.RollOverIfNeeded();
                base.WriteLine(b);
            }
        }

        static DailyFileTraceListener()
        {
            // Runs before the date format is resolved on the next line.
            PacketCodec.RegisterResourceResolver();
            dateFormat = ConfigSetting.Ⴅ(8, 233230732, typeof(ActionBase));
        }
    }

}
