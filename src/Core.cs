/*
 * Turns formula strings into mass and composition, using one element parser and one peptide parser
 * per Core instance. CalculateChemical and CalculatePeptide follow the same steps: flag a zero
 * charge, reject blank input, run the parser under a lock, and accept only when the whole string
 * was consumed. They then subtract one electron mass per unit of charge and mark a zero or
 * non-finite mass or an empty composition as an input error. PrettyPrintChemical and
 * PrettyPrintPeptide normalise text for display. Chunk parsing locks the same ElementParser
 * object, so every use of one parser is serialized per Core.
 */
using System;
using Brimerel.MassCalculator.CommonCore;
using System.Globalization;

namespace Brimerel.MassCalculator
{
    internal class Core
    {
        private ElementFormulaParser m_elementParser = new ElementFormulaParser();
        private PeptideFormulaParser m_peptideParser = new PeptideFormulaParser();

        /// <summary>
        /// Kept as decimal so that subtracting it from the parser's decimal mass loses no precision
        /// before the final conversion to double.
        /// </summary>
        internal static readonly decimal ElectronMass = 0.000548579909m;

        /// <summary>
        /// Each access builds a new Core with its own parsers, not this instance.
        /// </summary>
        internal Core ChemicalCore
        {
            get { return new Core(); }
        }

        internal Core PeptideCore
        {
            get { return new Core(); }
        }
        internal ElementFormulaParser ElementParser
        {
            get
            {
                return m_elementParser;
            }
        }
        internal PeptideFormulaParser PeptideParser
        {
            get
            {
                return m_peptideParser;
            }
        }

        /// <summary>
        /// Positive charge removes electrons: charge 2 subtracts 2 × 0.000548579909 =
        /// 0.001097159818, and a negative charge adds mass.
        /// </summary>
        internal ResultCode CalculatePeptide(string aminoAcidFormula, int charge, out string composition, out double mass, CultureInfo culture)
        {
            ResultCode result = ResultCode.OK;
            if (charge == 0)
            {
                // A zero charge only sets a warning flag; the calculation still runs.
                result |= ResultCode.Warning_NoCharge;
            }
            aminoAcidFormula = (aminoAcidFormula ?? "").Trim();
            if (aminoAcidFormula == "")
            {
                // Blank or null input returns at once with composition null (not "") and mass 0,
                // without running the parser.
                result |= ResultCode.InputError;
                composition = null;
                mass = 0d;
                return result;
            }
            lock (m_peptideParser)
            {
                int pos = 0;
                // Succeeds only when Run succeeds and everything after pos is whitespace, so
                // trailing unparsed text rejects the whole input.
                if (m_peptideParser.Run(aminoAcidFormula, ref pos, culture) && aminoAcidFormula.Substring(pos).Trim() == "")
                {
                    mass = (double)(m_peptideParser.ResultingMass - charge * ElectronMass);
                    composition = m_peptideParser.ResultingComposition;
                }
                else
                {
                    mass = 0d;
                    composition = null;
                }
            }
            // Any failed or degenerate outcome ends with composition "" and InputError, which can
            // combine with Warning_NoCharge.
            if (mass == 0d || double.IsInfinity(mass) || double.IsNaN(mass) || composition == "" || composition == null)
            {
                composition = "";
                result |= ResultCode.InputError;
            }
            return result;
        }

        internal ResultCode CalculateChemical(string chemicalFormula, int charge, out string composition, out double mass, CultureInfo culture)
        {
            ResultCode result = ResultCode.OK;
            if (charge == 0)
            {
                result |= ResultCode.Warning_NoCharge;
            }
            chemicalFormula = (chemicalFormula ?? "").Trim();
            if (chemicalFormula == "")
            {
                result |= ResultCode.InputError;
                composition = null;
                mass = 0d;
                return result;
            }
            lock (m_elementParser)
            {
                int pos = 0;
                if (m_elementParser.Run(chemicalFormula, ref pos, culture) && chemicalFormula.Substring(pos).Trim() == "")
                {
                    decimal resultingMass = m_elementParser.ResultingMass;
                    // With charge 0 the subtraction is skipped; the effect matches the unguarded
                    // formula in CalculatePeptide.
                    if(charge != 0)
                    {
                        resultingMass -= charge * ElectronMass;
                    }
                    mass = (double)resultingMass;
                    composition = m_elementParser.ResultingComposition;
                }
                else
                {
                    mass = 0d;
                    composition = null;
                }
            }
            if (mass == 0d || double.IsInfinity(mass) || double.IsNaN(mass) || composition == "" || composition == null)
            {
                composition = "";
                result |= ResultCode.InputError;
            }
            return result;
        }

        /// <summary>
        /// Runs the element parser and returns its normalised composition text, followed verbatim
        /// by any unparsed remainder. Run's success value is not checked, so input text past the
        /// parsed part is kept rather than dropped.
        /// </summary>
        internal string PrettyPrintChemical(string str, CultureInfo culture)
        {
            if (str == null)
            {
                return null;
            }
            int pos = 0;
            lock (m_elementParser)
            {
                m_elementParser.Run(str, ref pos, culture);
                return m_elementParser.InitialCompositionString + str.Substring(pos);
            }
        }

        /// <summary>
        /// Peptide text is only upper-cased with invariant rules; no parsing takes place.
        /// </summary>
        internal static string PrettyPrintPeptide(string str)
        {
            if (str == null)
            {
                return null;
            }
            return str.ToUpperInvariant();
        }
    }
}
