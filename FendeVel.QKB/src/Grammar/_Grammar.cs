/*
 * Models a grammar library that owns one symbol set and two filtered views over it, one for
 * terminals and one for nonterminals. When the library is not new and is loaded, its name,
 * description and owner come from the locale's library catalogue; otherwise they come from local
 * fields. ReadBody rebuilds the symbols and their rules from string records, and WriteBody
 * produces records in the same layout. Dispose clears the members before the base library is
 * disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FendeVel.QKB;
using FendeVel.QKB.Grammar;

namespace FendeVel.QKB.Grammar
{
	internal class _Grammar : _Library, IGrammar
	{

		public override string FriendlyName
		{
			get
			{
				string res;
				// Saved libraries read their name from the catalogue, while new or unloaded ones
				// use the local field; a missing catalogue entry gives the empty string.
				if (!New && IsLoaded())
				{
					res = Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Name;
				}
				else
				{
					res = _frName;
				}
				return (res == null) ? "" : res;
			}
		}

		public override string Description
		{
			get
			{
				string res = null;
				// As in the name and owner getters, a missing catalogue entry yields an empty
				// string.
				if (!New && IsLoaded())
				{
					ILibraryInfo info = Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype);
					if (info != null)
						res = info.Description;
				}
				else
				{
					res = _description;
				}
				return (res == null) ? "" : res;
			}
		}

		public override string Owner
		{
			get
			{
				string res;
				if (!New && IsLoaded())
				{
					res = Locale.QKB.GetAvailableLibraryInfoFor(Name, (LibraryType)Subtype)?.Owner;
				}
				else
				{
					res = _owner;
				}
				return (res == null) ? "" : res;
			}
		}

		#region IGrammar
		/// <summary>
		/// GC.KeepAlive keeps this grammar reachable until the symbols' enumerator has been
		/// obtained, so it cannot be finalized during the call; the indexers below do the same.
		/// </summary>
		public virtual IEnumerator<ISymbol> GetEnumerator()
		{
			IEnumerator<ISymbol> enumerator = Symbols.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		public virtual ISymbol this[ICategory cat]
		{
			get
			{
				ISymbol result = Symbols[cat];
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual ISymbol this[string abbr]
		{
			get
			{
				ISymbol result = Symbols[abbr];
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual ISymbols Symbols
		{
			get
			{
				return _symbols;
			}
		}

		public virtual ISymbols Terminals
		{
			get
			{
				return _terminals;
			}
		}

		public virtual ISymbols Nonterminals
		{
			get
			{
				return _nonterminals;
			}
		}
		#endregion IGrammar

		#region privates

		internal _Grammar(ISession session, string name, ILocale loc) : base(session, name, loc, LibraryType.Grammar)
		{
			// If creating the symbol set or either view throws, constructed stays false, and the
			// finally disposes the base part before the exception leaves the constructor.
			bool constructed = false;
			try
			{
				_symbols = new _Symbols(this);
				_terminals = new FilteredSymbols(_symbols, new TerminalFilter());
				_nonterminals = new FilteredSymbols(_symbols, new NonterminalFilter());
				constructed = true;
			}
			finally
			{
				if (!constructed)
					base.Dispose(true);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// On explicit disposal the members are cleared first, and the finally makes the base
			// disposal run even if clearing throws. The finalizer path skips the clearing.
			if (disposing)
			{
				try
				{
					ReleaseMembers();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void ReleaseMembers()
		{
			_symbols = null;
			_terminals = null;
			_nonterminals = null;
			_owner = null;
			_description = null;
			_frName = null;
		}

		internal override bool CanLoad()
		{
			// Only a library that this locale holds is kept by the factory.
			return HeldByLocale();
		}

		/// <summary>
		/// Reads the symbols, each category registered in the session's category manager, then
		/// the rules: parent, priority and the symbols' abbreviations.
		/// </summary>
		protected override void ReadBody(IList<string[]> records)
		{
			// Two passes are needed because every symbol must be read into the set before a rule
			// can look up its parts by abbreviation. A symbol record holds the abbreviation in
			// field 1 and the name in field 2.
			CategoryMgr categories = ((_QKB)Session.QKB).Categories;
			IList<ISymbol> symbols = new List<ISymbol>();
			foreach (string[] fields in records)
			{
				if (fields[0] == "symbol")
					symbols.Add(new _Symbol(this, categories.Register(fields[2], fields[1])));
			}
			((_Symbols)_symbols).Read(symbols);
			foreach (string[] fields in records)
			{
				if (fields[0] != "rule")
					continue;
				// Field 1 names the symbol that owns the rule, field 2 holds a Priority name for
				// Enum.Parse, and field 3 holds the parts separated by single spaces. For "NP VP",
				// the rule starts with NP and then gets VP appended.
				string[] abbrs = fields[3].Split(' ');
				IRule rule = this[fields[1]].Rules.Add((Priority)Enum.Parse(typeof(Priority), fields[2]), this[abbrs[0]]);
				for (int i = 1; i < abbrs.Length; i++)
					rule.Add(this[abbrs[i]]);
			}
		}

		protected override IList<string[]> WriteBody()
		{
			IList<string[]> records = new List<string[]>();
			// These records follow the layout that ReadBody expects.
			foreach (ISymbol symbol in Symbols)
				records.Add(new string[] { "symbol", symbol.Category.Abbreviation, symbol.Category.Name });
			foreach (ISymbol symbol in Symbols)
			{
				foreach (IRule rule in symbol.Rules)
				{
					// A rule that Remove left empty has nothing to read back, so it is left out.
					if (rule.Count == 0)
						continue;
					List<string> abbrs = new List<string>();
					foreach (ISymbol part in rule)
						abbrs.Add(part.Category.Abbreviation);
					records.Add(new string[] { "rule", symbol.Category.Abbreviation, rule.Priority.ToString(), string.Join(" ", abbrs) });
				}
			}
			return records;
		}
		#endregion

		#region IEnumerable

		/// <summary>
		/// Non-generic enumeration reuses the generic enumerator.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion IEnumerable

		private ISymbols _symbols;
		private ISymbols _terminals;
		private ISymbols _nonterminals;
	}

}
