// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This file cuts a T-SQL
// batch into statements and classifies them. T-SQL needs no separator between statements; at
// parenthesis depth 0 a new one starts at INSERT, UPDATE, DELETE, DECLARE, SET @var, SET NOCOUNT,
// IF ... GOTO label (one unit), BEGIN / COMMIT / ROLLBACK TRANSACTION, RETURN, a label such as
// err:, and SELECT unless it belongs to an INSERT that has no VALUES / SELECT yet or follows
// UNION / ALL / EXCEPT / INTERSECT. ';' ends a statement too.

using System.Collections.Generic;
using System.Linq;

namespace System.Data.SqlClient
{
	internal enum StepKind { Sql, NoCount, Begin, Commit, Rollback, Return, Label, GotoOnError }

	internal sealed class Step
	{
		public StepKind Kind;
		public TSqlStatement Statement; // Sql
		public bool On;                 // NoCount
		public string Label;            // Label, GotoOnError
		public int Target;              // GotoOnError: the index of the label's step
	}

	internal sealed class TSqlBatch
	{
		public readonly List<Step> Steps = new List<Step>();
		/// <summary>Variables the batch declares.</summary>
		public readonly HashSet<string> Declared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Every @variable the batch names, in order of appearance.</summary>
		public readonly List<string> Variables = new List<string>();

		public static TSqlBatch Parse(string text)
		{
			var batch = new TSqlBatch();
			List<Token> tokens = TSqlLexer.Tokenize(text);
			foreach (Token token in tokens)
				if (token.Kind == TokenKind.Variable && !batch.Variables.Contains(token.Name, StringComparer.OrdinalIgnoreCase))
					batch.Variables.Add(token.Name);
			foreach (List<Token> statement in Split(tokens))
				batch.Add(statement);
			foreach (Step step in batch.Steps.Where(s => s.Kind == StepKind.GotoOnError))
			{
				step.Target = batch.Steps.FindIndex(s => s.Kind == StepKind.Label && string.Equals(s.Label, step.Label, StringComparison.OrdinalIgnoreCase));
				if (step.Target < 0) throw new TSqlException("A GOTO statement references the label '" + step.Label + "' but the label has not been declared.");
			}
			return batch;
		}

		static List<List<Token>> Split(List<Token> t)
		{
			var statements = new List<List<Token>>();
			var current = new List<Token>();
			int depth = 0;
			bool insertOpen = false; // an INSERT whose VALUES or SELECT has not come yet

			void Flush()
			{
				if (current.Count > 0) statements.Add(current);
				current = new List<Token>();
			}

			for (int i = 0; i < t.Count; i++)
			{
				Token k = t[i];
				if (depth == 0)
				{
					if (k.IsSymbol(";")) { Flush(); continue; }
					if (k.IsWord("if"))
					{
						Flush();
						int go = i + 1;
						while (go < t.Count && !t[go].IsWord("goto")) go++;
						if (go + 1 >= t.Count) throw new NotSupportedException("The SQL Server stand-in runs IF only as IF @@ERROR <> 0 GOTO label.");
						statements.Add(t.GetRange(i, go + 2 - i));
						i = go + 1;
						continue;
					}
					if (k.Kind == TokenKind.Word && i + 1 < t.Count && t[i + 1].IsSymbol(":"))
					{
						Flush();
						statements.Add(t.GetRange(i, 2));
						i++;
						continue;
					}
					if (current.Count > 0 && StartsStatement(t, i, current, insertOpen)) Flush();
					if (current.Count == 0) insertOpen = k.IsWord("insert");
					else if (k.IsWord("values", "select")) insertOpen = false;
				}
				if (k.IsSymbol("(")) depth++;
				else if (k.IsSymbol(")")) depth--;
				current.Add(k);
			}
			Flush();
			return statements;
		}

		static bool StartsStatement(List<Token> t, int i, List<Token> current, bool insertOpen)
		{
			Token k = t[i];
			Token next = i + 1 < t.Count ? t[i + 1] : null;
			if (k.IsWord("insert", "update", "delete", "declare", "return", "commit", "rollback")) return true;
			if (k.IsWord("begin")) return next != null && next.IsWord("tran", "transaction");
			if (k.IsWord("set")) return next != null && (next.Kind == TokenKind.Variable || next.IsWord("nocount"));
			if (k.IsWord("select")) return !insertOpen && !current[current.Count - 1].IsWord("union", "all", "except", "intersect");
			return false;
		}

		void Add(List<Token> s)
		{
			Token first = s[0];
			if (first.IsWord("set") && s.Count == 3 && s[1].IsWord("nocount"))
				Steps.Add(new Step { Kind = StepKind.NoCount, On = s[2].IsWord("on") });
			else if (first.IsWord("begin"))
				Steps.Add(new Step { Kind = StepKind.Begin });
			else if (first.IsWord("commit") && (s.Count == 1 || s[1].IsWord("tran", "transaction", "work")))
				Steps.Add(new Step { Kind = StepKind.Commit });
			else if (first.IsWord("rollback") && (s.Count == 1 || s[1].IsWord("tran", "transaction", "work")))
				Steps.Add(new Step { Kind = StepKind.Rollback });
			else if (first.IsWord("return"))
				Steps.Add(new Step { Kind = StepKind.Return });
			else if (s.Count == 2 && s[1].IsSymbol(":"))
				Steps.Add(new Step { Kind = StepKind.Label, Label = first.Name });
			else if (first.IsWord("if"))
				Steps.Add(new Step { Kind = StepKind.GotoOnError, Label = ErrorCheck(s) });
			else if (first.IsWord("declare"))
				Declare(s);
			else
				Steps.Add(new Step { Kind = StepKind.Sql, Statement = TSqlRewriter.Rewrite(s) });
		}

		/// <summary>IF @@ERROR &lt;&gt; 0 GOTO label (also != 0 and &gt; 0): the label's name.</summary>
		static string ErrorCheck(List<Token> s)
		{
			bool errorTest = s.Count == 6 && s[1].Kind == TokenKind.SystemVariable && string.Equals(s[1].Name, "@@error", StringComparison.OrdinalIgnoreCase)
				&& (s[2].IsSymbol("<>") || s[2].IsSymbol("!=") || s[2].IsSymbol(">")) && s[3].Text == "0" && s[4].IsWord("goto");
			if (!errorTest) throw new NotSupportedException("The SQL Server stand-in runs IF only as IF @@ERROR <> 0 GOTO label.");
			return s[5].Name;
		}

		/// <summary>DECLARE @a type [= value], ...: each variable starts as NULL, or as its value.</summary>
		void Declare(List<Token> s)
		{
			int i = 1;
			while (i < s.Count)
			{
				if (s[i].Kind != TokenKind.Variable) throw new TSqlException("Incorrect syntax near '" + s[i].Text + "'.");
				Token variable = s[i++];
				if (i < s.Count && s[i].IsWord("as")) i++;
				if (i < s.Count && s[i].IsWord("table", "cursor")) throw new NotSupportedException("The SQL Server stand-in does not declare table or cursor variables.");
				int depth = 0;
				int valueStart = -1;
				for (; i < s.Count; i++)
				{
					if (s[i].IsSymbol("(")) depth++;
					else if (s[i].IsSymbol(")")) depth--;
					else if (depth == 0 && s[i].IsSymbol(",")) break;
					else if (depth == 0 && s[i].IsSymbol("=") && valueStart < 0) valueStart = i + 1;
				}
				var set = new List<Token> { Token.Word("set", false), variable, Token.Symbol("=") };
				if (valueStart < 0) set.Add(Token.Word("null"));
				else set.AddRange(s.GetRange(valueStart, i - valueStart));
				Steps.Add(new Step { Kind = StepKind.Sql, Statement = TSqlRewriter.Rewrite(set) });
				Declared.Add(variable.Name);
				i++;
			}
		}
	}
}
