/*
 * Recognises a domain prefix such as "aa:" or "p:" at the start of a formula. On first use of the
 * type it builds one case-insensitive table. The table maps each leading substring of every
 * lower-cased domain name or legacy alias followed by ':' to that domain, and drops substrings
 * claimed by two different domains. DetectDomain splits the formula at its first ':' and looks up
 * the part before it, so it accepts the prefixes that AnalysisResult.GetFormulaWithDomain writes.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.MassCalculator
{
    public static class FormulaDomainParser
    {
        private static Dictionary<String, FormulaDomain> m_abbreviations = GetDictionary();

        private static Dictionary<String, FormulaDomain> GetDictionary()
        {
            List<KeyValuePair<string, FormulaDomain>> content = new List<KeyValuePair<string, FormulaDomain>>();
            // Enum names come first, so each exact domain name claims its own entries.
            foreach (string fdName in Enum.GetNames(typeof(FormulaDomain)))
            {
                FormulaDomain fd = (FormulaDomain)Enum.Parse(typeof(FormulaDomain), fdName);
                content.Add(new KeyValuePair<string, FormulaDomain>(fdName, fd));
            }
            // add shortcuts for old style
            content.Add(new KeyValuePair<string, FormulaDomain>("AA", FormulaDomain.Peptide));
            content.Add(new KeyValuePair<string, FormulaDomain>("C", FormulaDomain.Chemical));
            content.Add(new KeyValuePair<string, FormulaDomain>("P", FormulaDomain.Protein));

            // add more old style
            content.Add(new KeyValuePair<string, FormulaDomain>("Amino Acids", FormulaDomain.Peptide));
            content.Add(new KeyValuePair<string, FormulaDomain>("Chemical Formula", FormulaDomain.Chemical));
            content.Add(new KeyValuePair<string, FormulaDomain>("Protein", FormulaDomain.Protein));

            // Case-insensitive lookup, so "AA:", "Aa:" and "aa:" all match.
            Dictionary<string, FormulaDomain> result = new Dictionary<string, FormulaDomain>(StringComparer.InvariantCultureIgnoreCase);

            // find unique stumps
            List<string> ambiguous = new List<string>();
            foreach (KeyValuePair<string, FormulaDomain> kvp in content)
            {
                // Each key contributes itself with ':' and every shorter leading part: "AA" yields
                // "aa:", "aa" and "a".
                string tmp = kvp.Key.ToLowerInvariant() + ":";
                while (tmp != "")
                {
                    FormulaDomain value;
                    // The first domain to claim a substring keeps the entry. A later claim by
                    // another domain only marks it ambiguous, so after removal neither domain
                    // wins. A repeat by the same domain, such as "Protein" twice, is not a
                    // conflict.
                    if (result.TryGetValue(tmp, out value))
                    {
                        if(value != kvp.Value)
                        {
                            ambiguous.Add(tmp);
                        }
                    }
                    else
                    {
                        result[tmp] = kvp.Value;
                    }
                    tmp = tmp.Substring(0, tmp.Length - 1);
                }
            }
            // remove again ambiguous stumps
            foreach (string item in ambiguous)
            {
                // A substring may be listed more than once; removing a key that is already gone
                // just returns false.
                result.Remove(item);
            }
            return result;
        }

        internal static bool TryGetValue(string abbreviation, out FormulaDomain value)
        {
            return m_abbreviations.TryGetValue(abbreviation, out value);
        }

        /// <summary>
        /// Null input or a formula with no ':' returns true with a null domain, and the formula
        /// stays unchanged.
        /// </summary>
        public static bool DetectDomain(ref string formula, out FormulaDomain? domain)
        {
            if (formula == null)
            {
                domain = null;
                return true;
            }
            int pos = formula.IndexOf(':');
            if (pos < 0)
            {
                domain = null;
                return true;
            }
            string abbr = formula.Substring(0, pos);
            // The prefix is cut off before it is checked, so even a false return leaves formula
            // holding only the text after the ':'.
            formula = formula.Substring(pos + 1);
            // A formula that starts with ':' has no usable prefix and returns false.
            if (abbr.Length == 0)
            {
                domain = null;
                return false;
            }
            // "pep:ACD" finds no "pep:" entry, but "pep" is a leading part of "peptide:" and maps
            // to Peptide. The prefix is not trimmed, so surrounding spaces prevent a match.
            FormulaDomain tmp;
            // The whole short name with its ':' comes first, so "p:" and "c:" are found although
            // "p" and "c" alone are ambiguous.
            if (TryGetValue(abbr + ":", out tmp) || TryGetValue(abbr, out tmp))
            {
                domain = tmp;
                return true;
            }
            // An unknown or ambiguous prefix returns false with a null domain.
            domain = null;
            return false;
        }
    }
}
