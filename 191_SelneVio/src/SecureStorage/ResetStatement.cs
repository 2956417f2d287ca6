/*
 * Parses the two RESET forms. RESET SCHEMA CACHE sets IsSchema. RESET MAX CONNECTIONS n sets
 * MaxConnections. Any other word after RESET raises a syntax error that names it.
 */
using System;
using System.Data.SqlTypes;
using SecureStorage;

namespace SecureStorage {
    internal class ResetStatement : QueryBuilder
    {
        public bool IsSchema = false;

        /// <summary>
        /// -1 stands for no connection limit having been given by this statement.
        /// </summary>
        public int MaxConnections = -1;

        public ResetStatement()
        {
        }

        public ResetStatement(SqlTokenizer tokenizer)
        {
            ReadOption(tokenizer);
        }

        public void ReadOption(SqlTokenizer tokenizer)
        {
            Token token = tokenizer.PeekToken();

            // The option word is peeked and is consumed only once it is recognised.
            if (token.Equals("SCHEMA"))
            {
                tokenizer.ReadToken();
                tokenizer.ExpectKeyword("CACHE");
                IsSchema = true;
            }
            else if (token.Equals("MAX"))
            {
                tokenizer.ReadToken();
                tokenizer.ExpectKeyword("CONNECTIONS");
                // A value that is not an integer, or that lies outside the int range such as
                // 3000000000, is turned into a syntax error naming the token. An error raised
                // while reading the token is reported the same way.
                try
                {
                    token = tokenizer.ReadToken();
                    MaxConnections = int.Parse(token.Text);
                    return;
                }
                catch (System.Exception)
                {
                    throw tokenizer.CreateError(ErrorFactory.Format("Syntax error near [{0}]. Expected an integer value.", token.Text));
                }
            }
            else
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Syntax error near [{0}]", token.Text));
            }
        }
    }
}
