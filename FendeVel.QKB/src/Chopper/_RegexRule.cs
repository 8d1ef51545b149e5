/*
 * Holds a rule of the Regex type: the base class keeps the prerequisite, flags, mode and notes,
 * and this class keeps only the expression.
 */
using FendeVel.QKB.Chopper;
using FendeVel.QKB;

namespace FendeVel.QKB.Chopper
{
	internal class _RegexRule : _Rule, IRegexRule
	{

		public virtual string Expression
		{
			get
			{
				return _regex;
			}
		}


		internal _RegexRule(string regex, string prereq, string flags, IRule.ChopMode mode, string notes): base(IRule.RuleType.Regex, prereq, flags, mode, notes)
		{
			_regex = regex;
		}

		private string _regex;
	}

}
