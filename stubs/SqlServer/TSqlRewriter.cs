// Part of the stand-in for System.Data.SqlClient (SQL Server, which these machines can't have):
// it hands the work to a local MariaDB server through MySqlConnector. This file turns one T-SQL
// statement (already cut out of its batch by TSqlBatch) into MariaDB SQL, in a few passes over
// its tokens. The session runs with sql_mode MSSQL (|| concatenates, [] and "" quote names,
// spaces before '(' are allowed), NO_BACKSLASH_ESCAPES and SIMULTANEOUS_ASSIGNMENT.
//
//   1. Functions: isnull -> ifnull, getdate() -> now(), len(x) -> char_length(rtrim(x)),
//      convert(type, x[, style]) -> cast / date_format, dateadd / datediff (counting boundaries
//      as T-SQL does), @@IDENTITY -> last_insert_id() as a decimal.
//   2. '+' with a quoted literal directly on one side -> '||'.
//   3. UPDATE alias SET ... FROM list -> MariaDB's multi-table UPDATE (also through a derived
//      table); DELETE table WHERE -> DELETE FROM table WHERE.
//   4. Every SELECT: TOP n -> LIMIT n at the end of that SELECT; a '*' that is not the first
//      item -> one alias.* per source.
//   5. sysobjects / syscolumns -> information_schema of the current database.
//   6. Aliases after AS are quoted, as T-SQL allows names MariaDB reserves.
//   7. A statement that starts with SELECT: unnamed columns get a marker alias (the reader names
//      them Column1, ... as SqlDataAdapter does), and for isnull(x, '<text>') and avg(x) items a
//      probe column x is added, so that the reader can give the column the type T-SQL gives it.

using System.Collections.Generic;
using System.Linq;

namespace System.Data.SqlClient
{
	/// <summary>A column added to find the type of an expression; TSqlRunner.ReadTable reads it.</summary>
	internal sealed class Probe
	{
		public int Column;      // ordinal of the item it speaks for
		public bool Average;    // avg(x); otherwise isnull(x, Literal)
		public string Literal;
	}

	internal sealed class TSqlStatement
	{
		public string Sql;
		public List<Probe> Probes = new List<Probe>();
		public bool CountsRows;  // INSERT, UPDATE or DELETE
	}

	internal static class TSqlRewriter
	{
		public const string UnnamedAlias = "__sqlserver_unnamed";
		public const string ProbeAlias = "__sqlserver_probe_";
		const string TargetAlias = "__sqlserver_target";
		const string RowIdAlias = "__sqlserver_rowid";

		static readonly string[] ClauseWords = { "where", "group", "order", "having", "union", "except", "intersect", "limit", "for", "option" };
		static readonly string[] NotAliasWords = { "on", "where", "join", "inner", "left", "right", "full", "cross", "outer", "group", "order", "having", "union", "except", "intersect", "with", "set", "limit", "as", "from" };

		public static TSqlStatement Rewrite(List<Token> tokens)
		{
			var statement = new TSqlStatement { CountsRows = tokens[0].IsWord("insert", "update", "delete") };
			List<Token> t = Functions(tokens, 0, tokens.Count);
			Concatenation(t);
			t = Update(t);
			Delete(t);
			for (int i = t.Count - 1; i >= 0; i--)
				if (t[i].IsWord("select")) Select(t, i);
			SystemTables(t);
			QuoteAliases(t);
			if (t[0].IsWord("select")) t = TopLevelSelect(t, statement.Probes);
			statement.Sql = TSqlLexer.Emit(t);
			return statement;
		}

		// ---- helpers over token lists ----

		/// <summary>Parenthesis depth of each token; '(' and its ')' get the depth outside them.</summary>
		static int[] Depths(IList<Token> t)
		{
			var depths = new int[t.Count];
			int depth = 0;
			for (int i = 0; i < t.Count; i++)
			{
				if (t[i].IsSymbol(")")) depth--;
				depths[i] = depth;
				if (t[i].IsSymbol("(")) depth++;
			}
			return depths;
		}

		static int Close(IList<Token> t, int open)
		{
			int depth = 0;
			for (int i = open; i < t.Count; i++)
			{
				if (t[i].IsSymbol("(")) depth++;
				else if (t[i].IsSymbol(")") && --depth == 0) return i;
			}
			throw new TSqlException("Incorrect syntax: a '(' is not closed.");
		}

		/// <summary>The comma-separated parts of t[from, to) at the depth of t[from].</summary>
		static List<(int Start, int End)> Split(IList<Token> t, int[] depths, int from, int to)
		{
			var parts = new List<(int, int)>();
			if (from >= to) return parts;
			int depth = depths[from], start = from;
			for (int i = from; i < to; i++)
			{
				if (depths[i] == depth && t[i].IsSymbol(","))
				{
					parts.Add((start, i));
					start = i + 1;
				}
			}
			parts.Add((start, to));
			return parts;
		}

		static int Find(IList<Token> t, int[] depths, int from, int to, int depth, params string[] words)
		{
			for (int i = from; i < to; i++)
				if (depths[i] == depth && t[i].IsWord(words)) return i;
			return -1;
		}

		/// <summary>Where the SELECT at t[select] ends: its closing ')' or the end of the list.</summary>
		static int ScopeEnd(IList<Token> t, int[] depths, int select)
		{
			for (int i = select + 1; i < t.Count; i++)
				if (depths[i] < depths[select]) return i;
			return t.Count;
		}

		static List<Token> Slice(IList<Token> t, int from, int to)
		{
			var slice = new List<Token>();
			for (int i = from; i < to; i++) slice.Add(t[i]);
			return slice;
		}

		/// <summary>Tokens from MariaDB text and token lists, in order; the first takes the given spacing.</summary>
		static List<Token> Build(bool space, params object[] parts)
		{
			var result = new List<Token>();
			foreach (object part in parts)
			{
				if (part is string text) result.AddRange(TSqlLexer.Tokenize(text).Select((k, i) => i == 0 ? k.WithSpace(!k.IsSymbol(",") && !k.IsSymbol(")")) : k));
				else if (part is Token token) result.Add(token);
				else result.AddRange((IEnumerable<Token>)part);
			}
			if (result.Count > 0) result[0] = result[0].WithSpace(space);
			return result;
		}

		// ---- pass 1: functions ----

		static List<Token> Functions(List<Token> t, int from, int to)
		{
			var result = new List<Token>();
			for (int i = from; i < to; i++)
			{
				Token k = t[i];
				if (k.Kind == TokenKind.SystemVariable && k.IsIdentity())
				{
					result.AddRange(Build(k.Space, "cast(last_insert_id() as decimal(38,0))"));
					continue;
				}
				if (k.Kind == TokenKind.Word && i + 1 < to && t[i + 1].IsSymbol("(") && !(i > 0 && t[i - 1].IsSymbol(".")))
				{
					string name = k.Name.ToLowerInvariant();
					if (name == "isnull" || name == "getdate" || name == "len" || name == "convert" || name == "dateadd" || name == "datediff")
					{
						int close = Close(t, i + 1);
						var depths = Depths(t);
						var args = close == i + 2 ? new List<List<Token>>()
							: Split(t, depths, i + 2, close).Select(a => Functions(t, a.Start, a.End)).ToList();
						result.AddRange(Function(name, args, k.Space));
						i = close;
						continue;
					}
				}
				result.Add(k);
			}
			return result;
		}

		static List<Token> Function(string name, List<List<Token>> args, bool space)
		{
			switch (name)
			{
				case "isnull":
					Arguments(name, args, 2);
					return Build(space, "ifnull(", args[0], ",", args[1], ")");
				case "getdate":
					Arguments(name, args, 0);
					return Build(space, "now()");
				case "len":
					Arguments(name, args, 1);
					return Build(space, "char_length(rtrim(", args[0], "))");
				case "convert":
					if (args.Count != 2 && args.Count != 3) Arguments(name, args, 2);
					return Convert(args, space);
				case "dateadd":
					Arguments(name, args, 3);
					return DateAdd(DatePart(args[0]), args[1], args[2], space);
				default:
					Arguments(name, args, 3);
					return DateDiff(DatePart(args[0]), args[1], args[2], space);
			}
		}

		static void Arguments(string name, List<List<Token>> args, int count)
		{
			if (args.Count != count)
				throw new TSqlException("The " + name + " function requires " + count + " argument(s).");
		}

		/// <summary>convert(type, expr[, style]) for the types and date styles T-SQL callers use.</summary>
		static List<Token> Convert(List<List<Token>> args, bool space)
		{
			List<Token> type = args[0], value = args[1];
			string typeName = type[0].Name.ToLowerInvariant();
			var size = type.Skip(1).Where(k => k.Kind == TokenKind.Number).Select(k => k.Text).ToList();
			switch (typeName)
			{
				case "varchar":
				case "nvarchar":
				case "char":
				case "nchar":
					string length = size.Count > 0 ? size[0] : "30";
					if (args.Count == 3 && args[2].Count == 1)
					{
						string format = DateStyle(args[2][0].Text);
						if (format != null)
							return Build(space, "left(date_format(", value, ",", Token.Str(format), "),", length, ")");
					}
					return Build(space, "cast(", value, "as char(" + length + "))");
				case "int":
				case "bigint":
				case "smallint":
				case "tinyint":
					// CAST to SIGNED rounds a decimal (money) and truncates a text value, as T-SQL does.
					return Build(space, "cast(", value, "as signed)");
				case "money":
				case "smallmoney":
					return Build(space, "cast(", value, "as decimal(19,4))");
				case "decimal":
				case "numeric":
					return Build(space, "cast(", value, "as decimal(" + (size.Count > 0 ? string.Join(",", size) : "18,0") + "))");
				case "float":
				case "real":
					return Build(space, "cast(", value, "as double)");
				case "datetime":
				case "smalldatetime":
				case "datetime2":
					return Build(space, "cast(", value, "as datetime)");
				case "date":
					return Build(space, "cast(", value, "as date)");
				default:
					throw new NotSupportedException("The SQL Server stand-in does not convert to " + typeName + ".");
			}
		}

		static string DateStyle(string style)
		{
			switch (style)
			{
				case "120": case "20": return "%Y-%m-%d %H:%i:%s";
				case "121": case "21": return "%Y-%m-%d %H:%i:%s.%f";
				case "23": return "%Y-%m-%d";
				case "112": return "%Y%m%d";
				case "111": return "%Y/%m/%d";
				case "102": return "%Y.%m.%d";
				case "108": case "8": return "%H:%i:%s";
				default: return null;
			}
		}

		static string DatePart(List<Token> arg)
		{
			string part = arg.Count == 1 ? arg[0].Name.ToLowerInvariant() : "";
			switch (part)
			{
				case "year": case "yy": case "yyyy": return "year";
				case "quarter": case "qq": case "q": return "quarter";
				case "month": case "mm": case "m": return "month";
				case "day": case "dd": case "d": case "dayofyear": case "dy": case "y": case "weekday": case "dw": return "day";
				case "week": case "wk": case "ww": return "week";
				case "hour": case "hh": return "hour";
				case "minute": case "mi": case "n": return "minute";
				case "second": case "ss": case "s": return "second";
				default: throw new TSqlException("'" + TSqlLexer.Emit(arg) + "' is not a recognized datepart option.");
			}
		}

		static List<Token> DateAdd(string part, List<Token> number, List<Token> date, bool space)
		{
			return Build(space, "date_add(cast(", date, "as datetime), interval (", number, ")", part, ")");
		}

		/// <summary>T-SQL counts the datepart boundaries crossed between the two dates.</summary>
		static List<Token> DateDiff(string part, List<Token> a, List<Token> b, bool space)
		{
			switch (part)
			{
				case "year":
					return Build(space, "(year(", b, ") - year(", a, "))");
				case "quarter":
					return Build(space, "((year(", b, ")*4 + quarter(", b, ")) - (year(", a, ")*4 + quarter(", a, ")))");
				case "month":
					return Build(space, "((year(", b, ")*12 + month(", b, ")) - (year(", a, ")*12 + month(", a, ")))");
				case "day":
					return Build(space, "datediff(", b, ",", a, ")");
				case "week": // weeks start on Sunday (dayofweek 1)
					return Build(space, "((to_days(", b, ") - dayofweek(", b, ")) - (to_days(", a, ") - dayofweek(", a, "))) div 7");
				default:
					string format = part == "hour" ? "%Y-%m-%d %H:00:00" : part == "minute" ? "%Y-%m-%d %H:%i:00" : "%Y-%m-%d %H:%i:%s";
					return Build(space, "timestampdiff(" + part + ", date_format(", a, ",", Token.Str(format), "), date_format(", b, ",", Token.Str(format), "))");
			}
		}

		// ---- pass 2: string concatenation ----

		static void Concatenation(List<Token> t)
		{
			for (int i = 0; i < t.Count; i++)
			{
				if (t[i].IsSymbol("+") && ((i > 0 && t[i - 1].Kind == TokenKind.String) || (i + 1 < t.Count && t[i + 1].Kind == TokenKind.String)))
					t[i] = Token.Symbol("||", t[i].Space);
			}
		}

		// ---- pass 3: UPDATE ... FROM and DELETE without FROM ----

		sealed class Source
		{
			public string Name;        // alias, or the table's own name
			public int Start, End;     // the source's tokens, without its ON condition
			public List<Token> Table;  // the table name tokens; null for a derived table
			public int Open = -1, CloseIndex = -1; // a derived table's parentheses
		}

		/// <summary>The sources of the FROM at t[from], up to the end of its clause.</summary>
		static List<Source> Sources(IList<Token> t, int[] depths, int from, int end)
		{
			int depth = depths[from];
			int clauseEnd = Find(t, depths, from + 1, end, depth, ClauseWords);
			if (clauseEnd < 0) clauseEnd = end;
			var sources = new List<Source>();
			int i = from + 1;
			while (i < clauseEnd)
			{
				var source = new Source { Start = i };
				if (t[i].IsSymbol("("))
				{
					source.Open = i;
					source.CloseIndex = Close(t, i);
					i = source.CloseIndex + 1;
				}
				else
				{
					source.Table = new List<Token>();
					while (i < clauseEnd && t[i].IsName)
					{
						source.Table.Add(t[i++]);
						if (i < clauseEnd && t[i].IsSymbol(".")) source.Table.Add(t[i++]);
						else break;
					}
					source.Name = source.Table.Count > 0 ? source.Table[source.Table.Count - 1].Name : "";
				}
				if (i < clauseEnd && t[i].IsWord("as")) i++;
				if (i < clauseEnd && t[i].IsName && !t[i].IsWord(NotAliasWords)) source.Name = t[i++].Name;
				source.End = i;
				sources.Add(source);
				while (i < clauseEnd && !(depths[i] == depth && (t[i].IsSymbol(",") || t[i].IsWord("join")))) i++;
				i++;
			}
			return sources;
		}

		static List<Token> Update(List<Token> t)
		{
			if (!t[0].IsWord("update") || t.Count < 4 || !t[1].IsName || !t[2].IsWord("set")) return t;
			var depths = Depths(t);
			int from = Find(t, depths, 3, t.Count, 0, "from");
			if (from < 0) return t;
			int where = Find(t, depths, from + 1, t.Count, 0, "where");
			if (where < 0) where = t.Count;
			Token target = t[1];
			var sources = Sources(t, depths, from, t.Count);
			Source targetSource = sources.FirstOrDefault(s => string.Equals(s.Name, target.Name, StringComparison.OrdinalIgnoreCase));
			var assignments = Split(t, depths, 3, from);
			if (targetSource != null && targetSource.Table == null)
				return UpdateDerived(t, depths, targetSource, sources, assignments, where);

			// T-SQL's SET columns always belong to the target; MariaDB wants them qualified once
			// several tables are named.
			var set = new List<Token>();
			foreach (var (start, end) in assignments)
			{
				if (set.Count > 0) set.Add(Token.Symbol(",", false));
				if (end - start >= 2 && t[start].IsName && t[start + 1].IsSymbol("="))
					set.AddRange(Build(t[start].Space, target, Token.Symbol(".", false), t[start].WithSpace(false)));
				else
					set.Add(t[start]);
				set.AddRange(Slice(t, start + 1, end));
			}
			var result = new List<Token> { t[0] };
			if (targetSource == null) result.AddRange(new[] { target, Token.Symbol(",", false) });
			result.AddRange(Slice(t, from + 1, where).Select((k, i) => i == 0 ? k.WithSpace(true) : k));
			result.Add(t[2]);
			result.AddRange(set);
			result.AddRange(Slice(t, where, t.Count));
			return result;
		}

		/// <summary>
		/// UPDATE d SET d.col = d.expr FROM (SELECT x.col, ... FROM base x, ...) d: T-SQL writes through
		/// the derived table to the base table its column comes from. MariaDB gets
		/// UPDATE base target JOIN (SELECT x.id AS rowid, ...) d ON target.id = d.rowid SET target.col = d.expr,
		/// which takes id as the base table's key (as every SynoDex table's is).
		/// </summary>
		static List<Token> UpdateDerived(List<Token> t, int[] depths, Source derived, List<Source> sources, List<(int Start, int End)> assignments, int where)
		{
			if (sources.Count != 1 || !t[derived.Open + 1].IsWord("select"))
				throw new NotSupportedException("The SQL Server stand-in updates through a derived table only when it is the only source.");
			var inner = Slice(t, derived.Open + 1, derived.CloseIndex);
			var innerDepths = Depths(inner);
			int innerFrom = Find(inner, innerDepths, 1, inner.Count, 0, "from");
			if (innerFrom < 0) throw new NotSupportedException("The SQL Server stand-in needs a FROM in the derived table it updates.");
			var items = Split(inner, innerDepths, 1, innerFrom);
			var innerSources = Sources(inner, innerDepths, innerFrom, inner.Count);

			string baseAlias = null;
			var set = new List<Token>();
			foreach (var (start, end) in assignments)
			{
				int equals = start + 1;
				if (t[start + 1].IsSymbol(".")) equals = start + 3;
				if (equals >= end || !t[equals].IsSymbol("=")) throw new NotSupportedException("The SQL Server stand-in cannot read this SET assignment.");
				string column = t[equals - 1].Name;
				var (alias, baseColumn) = BaseColumn(inner, items, column, innerSources);
				if (baseAlias != null && !string.Equals(baseAlias, alias, StringComparison.OrdinalIgnoreCase))
					throw new NotSupportedException("The SQL Server stand-in updates only one base table through a derived table.");
				baseAlias = alias;
				if (set.Count > 0) set.Add(Token.Symbol(",", false));
				set.AddRange(Build(true, Token.Quoted(TargetAlias), Token.Symbol(".", false), Token.Quoted(baseColumn, false)));
				set.AddRange(Slice(t, equals, end));
			}
			Source baseSource = innerSources.First(s => string.Equals(s.Name, baseAlias, StringComparison.OrdinalIgnoreCase));
			if (baseSource.Table == null) throw new NotSupportedException("The SQL Server stand-in cannot update a derived table of a derived table.");
			Token aliasToken = Token.Quoted(baseAlias);
			Token derivedAlias = Token.Quoted(derived.Name);
			var result = Build(false, "update", baseSource.Table, Token.Quoted(TargetAlias), "join (",
				inner[0], aliasToken, Token.Symbol(".", false), Token.Word("id", false), "as", Token.Quoted(RowIdAlias), ",", Slice(inner, 1, inner.Count),
				")", derivedAlias, "on", Token.Quoted(TargetAlias), Token.Symbol(".", false), Token.Word("id", false), "=",
				derivedAlias, Token.Symbol(".", false), Token.Quoted(RowIdAlias, false), "set", set);
			result.AddRange(Slice(t, where, t.Count));
			return result;
		}

		/// <summary>The base alias and column behind the derived table's output column.</summary>
		static (string Alias, string Column) BaseColumn(List<Token> inner, List<(int Start, int End)> items, string column, List<Source> sources)
		{
			foreach (var (start, end) in items)
			{
				int exprEnd = end - start >= 3 && inner[end - 2].IsWord("as") ? end - 2 : end;
				if (!string.Equals(inner[end - 1].Name, column, StringComparison.OrdinalIgnoreCase)) continue;
				if (exprEnd - start == 3 && inner[start].IsName && inner[start + 1].IsSymbol(".") && inner[start + 2].IsName)
					return (inner[start].Name, inner[start + 2].Name);
				if (exprEnd - start == 1 && inner[start].IsName && sources.Count == 1)
					return (sources[0].Name, inner[start].Name);
				break;
			}
			throw new NotSupportedException("The SQL Server stand-in cannot tell which base column '" + column + "' of the derived table is.");
		}

		/// <summary>DELETE table [WHERE ...] -> DELETE FROM table [WHERE ...]; DELETE alias FROM ... stays.</summary>
		static void Delete(List<Token> t)
		{
			if (t[0].IsWord("delete") && t.Count >= 2 && t[1].IsName && !t[1].IsWord("from") && (t.Count == 2 || t[2].IsWord("where")))
				t.Insert(1, Token.Word("from"));
		}

		// ---- pass 4: TOP and '*' in every SELECT ----

		static void Select(List<Token> t, int select)
		{
			var depths = Depths(t);
			int end = ScopeEnd(t, depths, select);
			int k = select + 1;
			if (k < end && t[k].IsWord("distinct", "all")) k++;
			if (k + 1 < end && t[k].IsWord("top"))
			{
				int last = t[k + 1].IsSymbol("(") ? Close(t, k + 1) : k + 1;
				var count = t[k + 1].IsSymbol("(") ? Slice(t, k + 2, last) : Slice(t, k + 1, k + 2);
				t.RemoveRange(k, last - k + 1);
				end -= last - k + 1;
				t.InsertRange(end, Build(true, "limit", count.Select(c => c.WithSpace(true))));
				depths = Depths(t);
				end = ScopeEnd(t, depths, select);
			}
			int from = Find(t, depths, k, end, depths[select], "from");
			if (from < 0) return;
			var items = Split(t, depths, k, from);
			List<Source> sources = null;
			for (int i = items.Count - 1; i > 0; i--)
			{
				if (items[i].End - items[i].Start != 1 || !t[items[i].Start].IsSymbol("*")) continue;
				sources = sources ?? Sources(t, depths, from, end);
				var star = new List<Token>();
				foreach (Source source in sources)
				{
					if (star.Count > 0) star.Add(Token.Symbol(",", false));
					star.AddRange(Build(true, Token.Quoted(source.Name), Token.Symbol(".", false), Token.Symbol("*", false)));
				}
				t.RemoveAt(items[i].Start);
				t.InsertRange(items[i].Start, star);
			}
		}

		// ---- pass 5: sysobjects and syscolumns ----

		static void SystemTables(List<Token> t)
		{
			for (int i = 1; i < t.Count; i++)
			{
				string view;
				if (t[i].IsWord("sysobjects"))
					view = "(select table_name as name, table_name as id, if(table_type = 'VIEW', 'V', 'U') as type, if(table_type = 'VIEW', 'V', 'U') as xtype"
						+ " from information_schema.tables where table_schema = database())";
				else if (t[i].IsWord("syscolumns"))
					view = "(select table_name as id, column_name as name, ordinal_position as colid from information_schema.columns where table_schema = database())";
				else continue;
				if (!(t[i - 1].IsWord("from", "join") || t[i - 1].IsSymbol(","))) continue;
				bool aliased = i + 1 < t.Count && t[i + 1].IsName && !t[i + 1].IsWord(NotAliasWords);
				var replacement = Build(t[i].Space, view);
				if (!aliased) replacement.Add(Token.Word(t[i].Name));
				t.RemoveAt(i);
				t.InsertRange(i, replacement);
				i += replacement.Count - 1;
			}
		}

		// ---- pass 6: quoted aliases ----

		static void QuoteAliases(List<Token> t)
		{
			for (int i = 0; i + 1 < t.Count; i++)
			{
				if (!t[i].IsWord("as") || t[i + 1].Kind != TokenKind.Word) continue;
				// Leave cast(x as type) alone.
				int depth = 0, open = -1;
				for (int j = i - 1; j >= 0 && open < 0; j--)
				{
					if (t[j].IsSymbol(")")) depth++;
					else if (t[j].IsSymbol("(") && depth-- == 0) open = j;
				}
				if (open > 0 && t[open - 1].IsWord("cast")) continue;
				t[i + 1] = Token.Quoted(t[i + 1].Name, t[i + 1].Space);
			}
		}

		// ---- pass 7: the columns of a statement's result ----

		static List<Token> TopLevelSelect(List<Token> t, List<Probe> probes)
		{
			var depths = Depths(t);
			int k = 1;
			bool distinct = t.Count > 1 && t[1].IsWord("distinct");
			if (t.Count > 1 && t[1].IsWord("distinct", "all")) k++;
			int listEnd = Find(t, depths, k, t.Count, 0, "from", "into", "where", "group", "order", "having", "union", "except", "intersect", "limit");
			if (listEnd < 0) listEnd = t.Count;
			bool canProbe = !distinct && Find(t, depths, k, t.Count, 0, "union", "except", "intersect", "into") < 0;
			var result = Slice(t, 0, k);
			var probeColumns = new List<Token>();
			bool starSeen = false;
			var items = Split(t, depths, k, listEnd);
			for (int n = 0; n < items.Count; n++)
			{
				var (start, end) = items[n];
				if (n > 0) result.Add(t[start - 1]);
				result.AddRange(Slice(t, start, end));
				if (t[end - 1].IsSymbol("*")) { starSeen = true; continue; }
				if (!IsNamed(t, start, end)) result.AddRange(Build(true, "as", Token.Quoted(UnnamedAlias)));
				if (!canProbe || starSeen) continue;
				int exprEnd = end - 2 > start && t[end - 2].IsWord("as") ? end - 2
					: end - 1 > start && t[end - 1].IsName && t[end - 2].IsSymbol(")") ? end - 1 : end;
				var probe = ProbeOf(t, depths, start, exprEnd, n);
				if (probe == null) continue;
				probeColumns.AddRange(Build(false, ",", probe.Value.Argument, "as", Token.Quoted(ProbeAlias + probes.Count)));
				probes.Add(probe.Value.Probe);
			}
			result.AddRange(probeColumns);
			result.AddRange(Slice(t, listEnd, t.Count));
			return result;
		}

		static (Probe Probe, List<Token> Argument)? ProbeOf(List<Token> t, int[] depths, int start, int end, int column)
		{
			if (end - start < 4 || !t[start + 1].IsSymbol("(") || Close(t, start + 1) != end - 1) return null;
			var args = Split(t, depths, start + 2, end - 1);
			if (t[start].IsWord("ifnull") && args.Count == 2 && args[1].End - args[1].Start == 1 && t[args[1].Start].Kind == TokenKind.String)
				return (new Probe { Column = column, Literal = t[args[1].Start].Name }, Slice(t, args[0].Start, args[0].End));
			if (t[start].IsWord("avg") && args.Count == 1 && !t[args[0].Start].IsWord("distinct", "all"))
				return (new Probe { Column = column, Average = true }, Slice(t, args[0].Start, args[0].End));
			return null;
		}

		/// <summary>Whether SQL Server gives the select item a name: an alias, or a plain column.</summary>
		static bool IsNamed(List<Token> t, int start, int end)
		{
			int n = end - start;
			if (n >= 3 && t[end - 2].IsWord("as")) return true;
			bool column = true;
			for (int i = start; i < end; i++)
				column &= (i - start) % 2 == 0 ? t[i].IsName : t[i].IsSymbol(".");
			if (column && n % 2 == 1) return !t[end - 1].IsWord("null");
			if (n < 2 || !t[end - 1].IsName || t[end - 1].IsWord("end", "null")) return false;
			Token before = t[end - 2];
			if (before.Kind == TokenKind.Symbol) return before.Text == ")";
			return !before.IsWord("and", "or", "not", "like", "in", "is", "between", "collate", "then", "else", "when", "case", "distinct", "all");
		}
	}

	internal static class TokenExtensions
	{
		public static bool IsIdentity(this Token token) => string.Equals(token.Name, "@@identity", StringComparison.OrdinalIgnoreCase);
	}
}
