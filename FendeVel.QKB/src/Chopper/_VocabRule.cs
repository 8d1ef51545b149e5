/*
 * Holds a rule of the Vocab type that adds a vocabulary, a category and a shortest flag to the
 * base rule's prerequisite, flags, mode and notes. All three values are fixed in the constructor
 * and are only read back through the properties.
 */
using FendeVel.QKB.Vocab;
using FendeVel.QKB.Chopper;
using FendeVel.QKB;

namespace FendeVel.QKB.Chopper
{
    internal class _VocabRule : _Rule, IVocabRule
    {
        #region IVocabRule
        public virtual IVocab Vocab
        {
            get
            {
                return _vocab;
            }
        }

        public virtual ICategory Category
        {
            get
            {
                return _category;
            }
        }

        public virtual bool UsingShortest
        {
            get
            {
                return _shortest;
            }
        }
        #endregion IVocabRule
        #region privates

        /// <summary>
        /// The shortest flag is stored as given and is only reported through UsingShortest.
        /// </summary>
        internal _VocabRule(IVocab vocab, ICategory category, bool shortest, string prereq,
            string flags, IRule.ChopMode mode, string notes) : base(IRule.RuleType.Vocab, prereq, flags, mode, notes)
        {
            _vocab = vocab;
            _category = category;
            _shortest = shortest;
        }

        private IVocab _vocab;
        private ICategory _category;
        private bool _shortest;
        #endregion privates
    }
}
