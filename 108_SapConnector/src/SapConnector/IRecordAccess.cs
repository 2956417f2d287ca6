/*
 * Declares one wide accessor over a record. Options are applied from an HTTP forwarder, and named
 * setters store record, field, entry and pair values. Named getters return text, value, blob,
 * path, tag and user strings, while parameterless readers return lines, headers, counts, bytes, a
 * stream and name-value stores. The rest of the interface is getter and setter pairs for
 * descriptive, encoding, size, status, range, limit and message settings.
 */
using System;

namespace SapConnector
{
    interface IRecordAccess
    {
        /// <summary>
        /// Options arrive as a whole forwarder object, not as separate named values.
        /// </summary>
        void ApplyOptions(IHttpForwarder options);
        void SetRecord(String name, String value);
        void SetField(String name, String value);
        void SetEntry(String name, String value);
        String ReadLine();
        String GetText(string name);
        String ReadText();
        String GetValue(string name);
        String ReadAll();
        String GetBlob(string name);
        String ReadHeader();
        String GetPath(string name);
        String ReadFooter();
        String GetTag(string name);
        String GetUser(string name);
        void Flush();
        String ReadName();
        int ReadCount();
        String ReadQuery();
        String ReadLabel();
        String ReadHost();
        byte[] ReadBytes();
        /// <summary>
        /// Returns a System.IO.Stream, and the contract says nothing about who closes it.
        /// </summary>
        System.IO.Stream OpenStream();
        NameValueStore ReadBlock();
        NameValueStore ReadPart();
        String ReadTitle();
        String ReadUser();
        String ReadDescription();
        void SetDescription(string value);
        String ReadEncoding();
        void SetEncoding(string value);
        /// <summary>
        /// ReadFile and WriteFile exchange a whole NameValueStore, not single values.
        /// </summary>
        NameValueStore ReadFile();
        void WriteFile(NameValueStore store);
        String ReadInfo();
        void SetInfo(string value);
        String ReadKey();
        void SetKey(string value);
        String ReadExtra();
        void SetExtra(string value);
        String ReadOwner();
        void SetOwner(string value);
        int ReadSize();
        void SetSize(int value);
        String ReadFormat();
        void SetFormat(string value);
        String ReadMode();
        void SetMode(string value);
        String ReadStatus();
        void SetStatus(string value);
        String ReadCode();
        void SetCode(string value);
        void SetZone(string value);
        String ReadZone();
        /// <summary>
        /// From here the pairs use Get and Put naming, not Read and Set.
        /// </summary>
        String GetSection();
        void PutSection(string value);
        int GetLimit();
        void PutLimit(int value);
        void PutRange(string value);
        String GetRange();
        void PutAlias(string value);
        String GetAlias();
        String GetQuota();
        void PutQuota(string value);
        NameValueStore GetStream();
        void PutStream(NameValueStore store);
        void SetPair(String name, String value);
        int GetLevel();
        void PutLevel(int value);
        String GetMessage();
        void PutMessage(string value);
        String GetSubject();
        void PutSubject(string value);
        String GetBody();
        void PutBody(string value);
        /// <summary>
        /// GetPrefix has no setter in this interface, unlike the GetSuffix and PutSuffix pair
        /// below.
        /// </summary>
        String GetPrefix();
        bool IsEnabled();
        void SetEnabled(bool value);
        String GetSuffix();
        void PutSuffix(string value);
    }
}
