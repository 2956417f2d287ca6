/*
 * Writes script text: comments, keywords, assignments with an operator and quoting flag,
 * identifiers, indented text, lists, named blocks, literals, pairs, conditions that can be
 * negated, and aliases.
 */
using System.Security.Cryptography;

namespace AccessDataProvider {
    internal interface IScriptWriter {
        void WriteComment(string text);
        void WriteKeyword(string keyword);
        void WriteAssignment(string name, string op, string value, bool quoted);
        void WriteIdentifier(string identifier);
        void WriteIndented(int indent, string text);
        void WriteList(string name, string[] items);
        /// <summary>
        /// BeginBlock and EndBlock both take the block name, so an end can be matched to its start
        /// by name.
        /// </summary>
        void BeginBlock(string name);
        void EndBlock(string name);
        void WriteLiteral(string literal);
        void WritePair(string name, string value);
        void WriteCondition(string left, string op, string right, bool negate);
        void WriteAlias(string name, string alias);
    }
}
