// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This file cuts T-SQL text
// into tokens, so that the rewrite passes never look inside a quoted literal or name.

using System.Collections.Generic;
using System.Text;

namespace System.Data.SqlClient
{
	internal enum TokenKind
	{
		Word,           // keyword, name or function name; letters, digits, _, $ and any non-ASCII letter
		QuotedName,     // [name] or "name", already written as `name`
		String,         // '...' or N'...', already written as '...' with '' escapes
		Number,
		Variable,       // @name
		SystemVariable, // @@name
		Symbol
	}

	internal sealed class Token
	{
		public readonly TokenKind Kind;
		/// <summary>The text as MariaDB gets it.</summary>
		public readonly string Text;
		/// <summary>The name without quotes (Word, QuotedName, Variable, SystemVariable).</summary>
		public readonly string Name;
		/// <summary>Whitespace or a comment stood before the token.</summary>
		public readonly bool Space;

		public Token(TokenKind kind, string text, string name = null, bool space = true)
		{
			Kind = kind;
			Text = text;
			Name = name ?? text;
			Space = space;
		}

		public bool IsWord(string word)
		{
			return Kind == TokenKind.Word && string.Equals(Name, word, StringComparison.OrdinalIgnoreCase);
		}

		public bool IsWord(params string[] words)
		{
			if (Kind != TokenKind.Word) return false;
			foreach (string word in words)
				if (string.Equals(Name, word, StringComparison.OrdinalIgnoreCase)) return true;
			return false;
		}

		public bool IsSymbol(string symbol)
		{
			return Kind == TokenKind.Symbol && Text == symbol;
		}

		public bool IsName => Kind == TokenKind.Word || Kind == TokenKind.QuotedName;

		public Token WithSpace(bool space)
		{
			return new Token(Kind, Text, Name, space);
		}

		public override string ToString() => Text;

		public static Token Word(string text, bool space = true) => new Token(TokenKind.Word, text, text, space);
		public static Token Symbol(string text, bool space = true) => new Token(TokenKind.Symbol, text, text, space);
		public static Token Str(string value, bool space = true) => new Token(TokenKind.String, "'" + value.Replace("'", "''") + "'", value, space);
		public static Token Quoted(string name, bool space = true) => new Token(TokenKind.QuotedName, "`" + name.Replace("`", "``") + "`", name, space);
		public static Token Num(string text, bool space = true) => new Token(TokenKind.Number, text, text, space);
	}

	internal static class TSqlLexer
	{
		static readonly string[] TwoCharSymbols = { "<>", "<=", ">=", "!=", "!<", "!>" };

		public static List<Token> Tokenize(string sql)
		{
			var tokens = new List<Token>();
			int i = 0, n = sql.Length;
			bool space = false;
			while (i < n)
			{
				char c = sql[i];
				if (char.IsWhiteSpace(c)) { space = true; i++; continue; }
				if (c == '-' && i + 1 < n && sql[i + 1] == '-')
				{
					while (i < n && sql[i] != '\n') i++;
					space = true;
					continue;
				}
				if (c == '/' && i + 1 < n && sql[i + 1] == '*')
				{
					int depth = 0;
					do
					{
						if (sql[i] == '/' && i + 1 < n && sql[i + 1] == '*') { depth++; i += 2; }
						else if (sql[i] == '*' && i + 1 < n && sql[i + 1] == '/') { depth--; i += 2; }
						else i++;
					} while (i < n && depth > 0);
					space = true;
					continue;
				}

				int start = i;
				if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\''))
				{
					if (c != '\'') i++;
					string value = ReadQuoted(sql, ref i, '\'', '\'');
					tokens.Add(new Token(TokenKind.String, "'" + value.Replace("'", "''") + "'", value, space));
				}
				else if (c == '[')
				{
					tokens.Add(Token.Quoted(ReadQuoted(sql, ref i, '[', ']'), space));
				}
				else if (c == '"')
				{
					tokens.Add(Token.Quoted(ReadQuoted(sql, ref i, '"', '"'), space));
				}
				else if (c == '`')
				{
					// Backtick-quoted names are accepted here as quoted names, which T-SQL itself
					// does not accept.
					tokens.Add(Token.Quoted(ReadQuoted(sql, ref i, '`', '`'), space));
				}
				else if (c == '@')
				{
					i++;
					bool system = i < n && sql[i] == '@';
					if (system) i++;
					while (i < n && IsWordChar(sql[i])) i++;
					string text = sql.Substring(start, i - start);
					tokens.Add(new Token(system ? TokenKind.SystemVariable : TokenKind.Variable, text, text, space));
				}
				else if (char.IsDigit(c))
				{
					if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
					{
						i += 2;
						while (i < n && Uri.IsHexDigit(sql[i])) i++;
					}
					else
					{
						while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
						if (i < n && (sql[i] == 'e' || sql[i] == 'E'))
						{
							int j = i + 1;
							if (j < n && (sql[j] == '+' || sql[j] == '-')) j++;
							if (j < n && char.IsDigit(sql[j]))
							{
								i = j;
								while (i < n && char.IsDigit(sql[i])) i++;
							}
						}
					}
					tokens.Add(Token.Num(sql.Substring(start, i - start), space));
				}
				else if (IsWordStart(c))
				{
					while (i < n && IsWordChar(sql[i])) i++;
					tokens.Add(Token.Word(sql.Substring(start, i - start), space));
				}
				else
				{
					string two = i + 1 < n ? sql.Substring(i, 2) : null;
					string symbol = two != null && Array.IndexOf(TwoCharSymbols, two) >= 0 ? two : c.ToString();
					i += symbol.Length;
					tokens.Add(Token.Symbol(symbol, space));
				}
				space = false;
			}
			return tokens;
		}

		/// <summary>Reads a quoted run whose closing quote is escaped by doubling it.</summary>
		static string ReadQuoted(string sql, ref int i, char open, char close)
		{
			var value = new StringBuilder();
			i++; // the opening quote
			while (true)
			{
				if (i >= sql.Length)
					throw new TSqlException("Unclosed quotation mark after the character string '" + value + "'.");
				char c = sql[i++];
				if (c == close)
				{
					if (i < sql.Length && sql[i] == close) { value.Append(close); i++; continue; }
					return value.ToString();
				}
				value.Append(c);
			}
		}

		static bool IsWordStart(char c) => char.IsLetter(c) || c == '_' || c > 127;

		static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c > 127;

		public static string Emit(IList<Token> tokens)
		{
			var sql = new StringBuilder();
			for (int i = 0; i < tokens.Count; i++)
			{
				if (i > 0 && tokens[i].Space) sql.Append(' ');
				sql.Append(tokens[i].Text);
			}
			return sql.ToString();
		}
	}
}
