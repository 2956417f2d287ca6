/*
 * Declares a writer for attributes, elements, and indented, plain, line and raw text and byte
 * ranges, with flushing, an indent level, a closed flag, an emptiness check and access to the
 * written content.
 */
namespace QueryEngine {
internal interface IOutputWriter {
void WriteAttribute(string name, string value);

void WriteElement(string name, string value);

void Flush();

void WriteIndented(int indent, string text);

bool IsEmpty();

void SetIndent(int indent);

int GetIndent();

void WriteText(string text);

void WriteLine(string text);

void WriteRaw(string text);

void WriteBytes(byte[] buffer, int offset, int count);

void SetClosed(bool closed);

string GetContent();
}
}
