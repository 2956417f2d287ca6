/*
 * Declares twelve void token writes with the same signatures, in the same order, as IPathWriter.
 * Six take one string; the rest are a flagged record, an indexed token, a string list and
 * name-value pairs.
 */
namespace App.Failures {
  internal interface ITokenWriter {
    void WriteTokenA(string token);
    void WriteTokenB(string token);
    void WriteTokenRecord(string name,string value,string text,bool flag);
    void WriteTokenC(string token);
    void WriteTokenIndexed(int index,string token);
    void WriteTokenList(string name,string[] values);
    void WriteTokenD(string token);
    void WriteTokenE(string token);
    void WriteTokenF(string token);
    void WriteTokenPair(string name,string value);
    void WriteTokenFlagged(string name,string value,string text,bool flag);
    void WriteTokenNamed(string name,string value);
  }
}
