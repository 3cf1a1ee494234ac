// Stand-in for DevExpress.XtraSpellChecker (DevExpress is not served): the checker's settings and
// its dictionaries. A SharedDictionaryStorage's dictionaries are shared by every spell checker of the
// program, as the real component's are.
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.XtraSpellChecker
{
    public enum SpellCheckMode { OnDemand, AsYouType }

    public abstract class SpellCheckerDictionaryBase
    {
        public string DictionaryPath { get; set; }
        public CultureInfo Culture { get; set; }
    }

    /// <summary>A Hunspell dictionary: its word list (.dic) and its affix rules (.aff).</summary>
    public class HunspellDictionary : SpellCheckerDictionaryBase
    {
        public string GrammarPath { get; set; }
    }

    /// <summary>The user's own word list.</summary>
    public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
    {
    }

    public class SharedDictionaryStorage
    {
        private static readonly List<SpellCheckerDictionaryBase> shared = new List<SpellCheckerDictionaryBase>();

        public List<SpellCheckerDictionaryBase> Dictionaries { get { return shared; } }
    }

    public class SpellChecker
    {
        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;
        public SpellCheckMode SpellCheckMode { get; set; }
    }
}
