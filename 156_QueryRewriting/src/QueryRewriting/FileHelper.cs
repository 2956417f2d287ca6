/*
 * Shared helpers for the file operations. They raise errors through ExceptionConverter, produce a
 * timestamp from DateValue, and round-trip strings through a named encoding.
 */
using System;
using System.Text;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal sealed class FileHelper
    {
        public static string GetErrorMessage(System.Exception exception)
        {
            string message = exception.Message;
            return message;
        }
        public static string GetTimestamp()
        {
            string text = DateValue.c().gu("s");
            return text;
        }
        /// <summary>
        /// Always throws, so caller code after a ThrowError call only runs when the guarding
        /// condition was false.
        /// </summary>
        public static void ThrowError(string message)
        {
            throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord(message));
        }
        public static void ThrowWrapped(System.Exception exception, string message)
        {
            throw ExceptionConverter.AsBaseException(exception, new EvdeFen.Sql.ErrorRecord(message));
        }
        /// <summary>
        /// Encodes and then decodes with the same encoding. With UTF-8, an unpaired surrogate comes
        /// back as U+FFFD, and a null value throws ArgumentNullException from GetBytes.
        /// </summary>
        public static string NormalizeEncoding(string value, string encodingName)
        {
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
            byte[] bytes = encoding.GetBytes(value);
            string text = FileHelper.DecodeBytes(bytes, encodingName);
            return text;
        }
        public static string DecodeBytes(byte[] bytes, string encodingName)
        {
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
            string str = encoding.GetString(bytes);
            return str;
        }
    }
}
