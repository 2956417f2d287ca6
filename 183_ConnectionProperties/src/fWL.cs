/*
 * Declares contracts only: fWL, made up mostly of string and string-array members with S and o
 * overloaded, and fWa, which returns an array from U(), a string per key from U(key), and takes
 * key and value pairs in y.
 */
using System.Collections.Generic; namespace eo160p{internal interface fWL{bool j();bool n(string types);string E();string[] S();string D(string prefix);string I();string[] N();string o(string keyword);string G();string r();string P();string b(string tables);string[] d();
int B();string w();string C();string K();string m();fya X();string S(string keywords);string[] f();string[] g(string table);string x(string literal);string Q(string objects);string[] v();string[] a();string t();string o();void F(string restrictions);}internal interface fWa{string[] U();string U(string key);void y(string key,string host);}}
