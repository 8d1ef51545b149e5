/*
 * Splits text into tokens for a chopper library and holds that library's character table and rule
 * list. Chop walks the input one code point at a time and ends or extends tokens by each
 * character's table entry. When rules are enabled, it then passes the tokens through Split once
 * per rule, in list order. WriteBody and ReadBody turn the table and rules into tab-field records
 * and back in the same field order, and the library base writes or reads those records in its
 * file. ReadBody replaces the table and the rule list together, and Dispose releases both.
 */
namespace FendeVel.QKB.Chopper
{
	using System.Runtime;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Security.Permissions;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Text.RegularExpressions;
	using FendeVel.QKB.Vocab;

	
	internal class _Chopper : _Library, IChopper
	{
		
		private ITable _table;
		private IRules _rules;
		
		/// <summary>
		/// A library that is loaded and not new takes its name from the catalogue's info for this
		/// name and kind, not from _frName. A new or unloaded one shows the value set since the
		/// last save. A null from either source becomes an empty string.
		/// </summary>
		public override string FriendlyName
		{
			get
			{
				string result;

				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					result = info?.Name;
				}
				else
				{
					result = this._frName;
				}
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		/// <summary>
		/// Same sources as FriendlyName: the catalogue's description once loaded, otherwise
		/// _description, with null shown as "".
		/// </summary>
		public override string Description
		{
			get
			{
				string result = null;
				
				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					
					if (info != null)
					{
						result = info.Description;
					}
				}
				else
				{
					result = this._description;
				}
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		/// <summary>
		/// Same sources as FriendlyName: the catalogue's owner once loaded, otherwise _owner, with
		/// null shown as "".
		/// </summary>
		public override string Owner
		{
			get
			{
				string result;

				if (!this.New && this.IsLoaded())
				{
					ILibraryInfo info = this.Locale.QKB.GetAvailableLibraryInfoFor(this.Name, (FendeVel.QKB.LibraryType)this.Subtype);
					result = info?.Owner;
				}
				else
				{
					result = this._owner;
				}
				
				
				if (result == null)
				{
					return "";
				}

				return result;
			}
		}
		
		public virtual ITable Table
		{
			get { return this._table; }
			
		}
		
		public virtual IRules Rules
		{
			get { return this._rules; }
			
		}
		
		/// <summary>
		/// Splits the input by the table: separators end tokens, a suppressed or hidden character
		/// is dropped, a replaced one separates, a used full separator stands as its own token and
		/// lead and trail separators stick to the following or preceding token. Enabled rules then
		/// split the tokens at their matches.
		/// </summary>
		public virtual IList<string> Chop(string input)
		{
			// Lookup exists only on the concrete table, so _table must be a _Table; the
			// constructor and ReadBody always set one.
			_Table table = (_Table)this._table;
			IList<string> tokens = new List<string>();
			StringBuilder token = new StringBuilder();
			// length is 2 for a surrogate pair, so both halves are looked up as one code point and
			// are appended or skipped together.
			for (int i = 0, length; i < input.Length; i += length)
			{
				length = char.IsSurrogatePair(input, i) ? 2 : 1;
				Metadata meta = table.Lookup(length == 2 ? char.ConvertToUtf32(input, i) : input[i]);
				bool separator = meta.Class == IClassification.Type.LeadSeparator || meta.Class == IClassification.Type.TrailSeparator || meta.Class == IClassification.Type.FullSeparator;
				bool dropped = meta.Operation == IOperation.Type.Suppress || meta.Operation == IOperation.Type.Hide;
				// A replaced character, or a separator that is suppressed or hidden, ends the
				// current token and is not kept. For example, if a space is a suppressed
				// separator, "a b" gives "a" and "b".
				if (meta.Operation == IOperation.Type.Replace || (separator && dropped))
				{
					EndToken(tokens, token);
					continue;
				}
				// A dropped character that is not a separator is removed without breaking the
				// token. With a hidden '.', "a.b" gives "ab".
				if (dropped)
				{
					continue;
				}
				// Placement of a kept separator, with '-' and "a-b": a lead separator gives "a"
				// and "-b", a trail separator gives "a-" and "b", and a full separator gives "a",
				// "-" and "b".
				if (meta.Class == IClassification.Type.LeadSeparator || meta.Class == IClassification.Type.FullSeparator)
				{
					EndToken(tokens, token);
				}
				token.Append(input, i, length);
				if (meta.Class == IClassification.Type.TrailSeparator || meta.Class == IClassification.Type.FullSeparator)
				{
					EndToken(tokens, token);
				}
			}
			// Flushes the last token, so empty input yields an empty list.
			EndToken(tokens, token);

			// Each rule works on the previous rule's output. With rules disabled, the table's
			// tokens are returned unchanged.
			if (this._rules.Enabled)
			{
				foreach (IRule rule in this._rules)
				{
					tokens = Split(tokens, rule);
				}
			}
			GC.KeepAlive(this);
			return tokens;
		}

		/// <summary>
		/// Empty builders are skipped, so adjacent separators never produce empty tokens.
		/// </summary>
		private static void EndToken(IList<string> tokens, StringBuilder token)
		{
			if (token.Length > 0)
			{
				tokens.Add(token.ToString());
				token.Clear();
			}
		}

		/// <summary>
		/// Cuts each token before, after or on both sides of each match of the rule: its regular
		/// expression, or the words of its category in its vocabulary (longest first, or shortest
		/// first when the rule asks for it).
		/// </summary>
		private static IList<string> Split(IList<string> tokens, IRule rule)
		{
			RegexOptions options = RegexOptions.None;
			// Flags are read one character at a time. A null string counts as no flags, and
			// letters other than i, x, s and m are ignored.
			foreach (char flag in rule.Flags ?? "")
			{
				if (flag == 'i') options |= RegexOptions.IgnoreCase;
				if (flag == 'x') options |= RegexOptions.IgnorePatternWhitespace;
				if (flag == 's') options |= RegexOptions.Singleline;
				if (flag == 'm') options |= RegexOptions.Multiline;
			}
			string pattern;
			if (rule is IRegexRule)
			{
				pattern = ((IRegexRule)rule).Expression;
			}
			else
			{
				// Any rule that is not a regex rule is cast to IVocabRule, and that cast throws
				// for anything else.
				IVocabRule vocabRule = (IVocabRule)rule;
				List<string> words = new List<string>();
				foreach (IWord word in vocabRule.Vocab)
				{
					if (word.Has(vocabRule.Category))
						words.Add(Regex.Escape(word.Str));
				}
				// An empty alternation would match the empty string at every position and cut
				// tokens into single characters. So a category with no words leaves the tokens
				// unchanged.
				if (words.Count == 0)
				{
					return tokens;
				}
				// Alternatives are tried in order, so longest first makes "abc|ab" take "abc" in
				// "abcd", while shortest first takes "ab". The lengths compared are those of the
				// escaped words.
				words.Sort((a, b) => vocabRule.UsingShortest ? a.Length - b.Length : b.Length - a.Length);
				pattern = string.Join("|", words);
			}
			// An invalid expression makes the Regex constructor throw ArgumentException.
			Regex regex = new Regex(pattern, options);
			IList<string> pieces = new List<string>();
			foreach (string token in tokens)
			{
				// Cuts stay sorted and unique, and both ends are always present. Example with
				// "abcd" and a match "bc" at index 1: Before gives {0,1,4} and the pieces "a" and
				// "bcd"; Both gives {0,1,3,4} and "a", "bc", "d".
				SortedSet<int> cuts = new SortedSet<int> { 0, token.Length };
				foreach (Match match in regex.Matches(token))
				{
					// A mode other than Before, After or Both adds no cuts, so each token stays
					// whole.
					if (rule.Mode == IRule.ChopMode.Before || rule.Mode == IRule.ChopMode.Both)
						cuts.Add(match.Index);
					if (rule.Mode == IRule.ChopMode.After || rule.Mode == IRule.ChopMode.Both)
						cuts.Add(match.Index + match.Length);
				}
				int start = 0;
				foreach (int cut in cuts)
				{
					// Equal neighbouring cuts are skipped, so a match at a token's edge produces
					// no empty piece.
					if (cut > start)
						pieces.Add(token.Substring(start, cut - start));
					start = cut;
				}
			}
			return pieces;
		}
		
		/// <summary>
		/// If building the table or the rule list throws, base.Dispose(true) releases the base
		/// before the exception leaves, because the caller never receives the half-built object to
		/// dispose.
		/// </summary>
		internal _Chopper(ISession session, string name, ILocale loc) : base(session, name, loc, LibraryType.Chopper)
		{ 
			bool constructed = false;
			try
			{
				this._table = new _Table(this);
				this._rules = new _Rules(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		
		/// <summary>
		/// Called only from Dispose(true).
		/// </summary>
		private void ReleaseFields()
		{
			this._table = null;
			this._rules = null;
			this._owner = null;
			this._description = null;
			this._frName = null;
		}
		
		/// <summary>
		/// Reports whether this locale holds the library, so the factory keeps only what it holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool CanLoad()
		{ 
			return this.HeldByLocale();
		}
		
		/// <summary>
		/// Writes the table's flags and entries, then the rules' flags and rules.
		/// </summary>
		protected override IList<string[]> WriteBody()
		{
			// Record layout, matched by ReadBody: "table", enabled, implicit separator; "char",
			// code point, operation, class, description; "rules", enabled, init flags; "regex",
			// expression, prereq, flags, mode, notes; "vocab", vocab name, category abbreviation,
			// shortest, prereq, flags, mode, notes. Booleans and enums go out through ToString so
			// that bool.Parse and Enum.Parse read them back.
			IList<string[]> records = new List<string[]>();
			records.Add(new string[] { "table", this._table.Enabled.ToString(), this._table.UsingImplicitSep.ToString() });
			foreach (KeyValuePair<int, Metadata> entry in ((_Table)this._table).Entries)
			{
				records.Add(new string[] { "char", entry.Key.ToString(), entry.Value.Operation.ToString(), entry.Value.Class.ToString(), entry.Value.Description });
			}
			records.Add(new string[] { "rules", this._rules.Enabled.ToString(), this._rules.InitFlags });
			// Rules are written in list order, which ReadBody keeps and Chop applies.
			foreach (IRule rule in this._rules)
			{
				if (rule is IRegexRule)
				{
					records.Add(new string[] { "regex", ((IRegexRule)rule).Expression, rule.Prereq, rule.Flags, rule.Mode.ToString(), rule.Notes });
				}
				else
				{
					IVocabRule vocabRule = (IVocabRule)rule;
					records.Add(new string[] { "vocab", vocabRule.Vocab.Name, vocabRule.Category.Abbreviation, vocabRule.UsingShortest.ToString(), rule.Prereq, rule.Flags, rule.Mode.ToString(), rule.Notes });
				}
			}
			return records;
		}
		
		/// <summary>
		/// Reads the table and the rules afresh; a vocabulary rule finds its vocabulary by name
		/// in the locale that the catalogue gives for it, and its category in that vocabulary.
		/// </summary>
		protected override void ReadBody(IList<string[]> records)
		{
			// New objects replace the old ones even when there are no records, so nothing of the
			// previous table or rules survives.
			this._table = new _Table(this);
			this._rules = new _Rules(this);
			// Records whose first field is none of the five kinds are skipped.
			foreach (string[] fields in records)
			{
				if (fields[0] == "table")
				{
					this._table.Enabled = bool.Parse(fields[1]);
					this._table.UsingImplicitSep = bool.Parse(fields[2]);
				}
				else if (fields[0] == "char")
				{
					// The code point is parsed twice: as the int key into the table and as the
					// uint inside the Metadata.
					this._table[int.Parse(fields[1])] = new Metadata(uint.Parse(fields[1]), fields[4], (IOperation.Type)Enum.Parse(typeof(IOperation.Type), fields[2]), (IClassification.Type)Enum.Parse(typeof(IClassification.Type), fields[3]));
				}
				else if (fields[0] == "rules")
				{
					this._rules.Enabled = bool.Parse(fields[1]);
					this._rules.InitFlags = fields[2];
				}
				else if (fields[0] == "regex")
				{
					this._rules.Add(this._rules.Create(fields[1], fields[2], fields[3], (IRule.ChopMode)Enum.Parse(typeof(IRule.ChopMode), fields[4]), fields[5]));
				}
				else if (fields[0] == "vocab")
				{
					string iso = this.Locale.QKB.GetAvailableLibraryInfoFor(fields[1], LibraryType.Vocab).LocaleISO;
					IVocab vocab = (IVocab)this.Locale.QKB.GetLocale(iso, true).GetLibrary(fields[1], LibraryType.Vocab, true);
					this._rules.Add(this._rules.Create(vocab, vocab.Categories[fields[2]], bool.Parse(fields[3]), fields[4], fields[5], (IRule.ChopMode)Enum.Parse(typeof(IRule.ChopMode), fields[6]), fields[7]));
				}
			}
		}
		
		/// <summary>
		/// The return inside try still runs the finally, so base.Dispose(true) follows
		/// ReleaseFields even if it throws. The finalizer path only passes false to the base and
		/// leaves the fields as they are.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					this.ReleaseFields();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
		
		
	}
}
