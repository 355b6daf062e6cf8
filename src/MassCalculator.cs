/*
 * Calculates the mass and elemental composition of a chemical or peptide formula combined with an
 * ion species, written either in IUPAC bracket form such as [2M+Na] or in Xcalibur form such as "+
 * Na". Setup checks the basic settings and calls Analyze, which runs PreAnalysis (charge,
 * polarity, formula domain), ParseSpecies (chunks into Result.AdductLosses) and PostAnalysis (atom
 * totals via GetFinalComposition, then the mass), in that order, all writing into the shared
 * AnalysisResult. Result's ContentChanged event pushes each change into every registered editor
 * control, and user edits come back through ValuesChanged into Analyze. Adduct and loss settings
 * can be changed only until InstanceData is lazily built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Brimerel.MassCalculator
{
    public class MassCalculator : IMassCalculator, IDisposable, ICloneable
    {
        /// <summary>
        /// Upper bound for accepted charges; 25 unless Setup passes another value. Zero is accepted
        /// only together with charge 0, meaning an uncharged analysis.
        /// </summary>
        int m_maxCharge;
        /// <summary>
        /// 0 while alive and 1 once Dispose has run; it is an int so that Interlocked.Exchange can
        /// flip it atomically.
        /// </summary>
        int m_disposed;
        /// <summary>
        /// Culture used to parse numbers in formulas and species and to pretty-print formulas;
        /// starts as the current culture and is replaced by Setup.
        /// </summary>
        CultureInfo m_culture;

        /// <summary>
        /// Built lazily by the InstanceData property from the adduct settings; once it is non-null
        /// those settings are frozen.
        /// </summary>
        InstanceData m_instanceData;

        /// <summary>
        /// Custom adduct and loss lists and default species; null means GetAdductsAndDefaults
        /// supplies its built-in value.
        /// </summary>
        string[] m_adductsPositive;
        string[] m_lossesPositive;
        string[] m_adductsNegative;
        string[] m_lossesNegative;
        string m_defaultPositive;
        string m_defaultNegative;

        /// <summary>
        /// Editors and controls created by this calculator, whose events are subscribed here;
        /// entries are removed on unlink, and Dispose sets both lists to null.
        /// </summary>
        List<FormulaEditor> m_editors = new List<FormulaEditor>();
        List<FormulaEditorControl> m_editorControls = new List<FormulaEditorControl>();

        public MassCalculator()
        {
            Result = new AnalysisResult();
            // This subscription makes every change to Result reach the registered controls through
            // Result_ContentChanged.
            Result.ContentChanged += Result_ContentChanged;
            m_culture = CultureInfo.CurrentCulture;
            m_maxCharge = 25;
        }

        /// <summary>
        /// The finalizer only marks the instance as disposed; unsubscribing events and releasing
        /// lists needs an explicit Dispose.
        /// </summary>
        ~MassCalculator()
        {
            Dispose(false);
        }

        public bool Disposed => m_disposed != 0;

        protected virtual void Dispose(bool disposeEvenManagedStuff)
        {
            if (Interlocked.Exchange(ref m_disposed, 1) != 0)
            {
                // we only dispose once
                return;
            }

            if (disposeEvenManagedStuff)
            {
                Result.ContentChanged -= Result_ContentChanged;

                if (m_editorControls != null)
                {
                    foreach (var control in m_editorControls)
                    {
                        control.ValuesChanged -= Control_ValuesChanged;
                        control.Disposed -= Control_Disposed;
                    }
                    m_editorControls.Clear();
                    m_editorControls = null;
                }

                if (m_editors != null)
                {
                    foreach (var editor in m_editors)
                    {
                        editor.Disposed -= Editor_Disposed;
                    }
                    m_editors.Clear();
                    m_editors = null;
                }

                m_culture = null;
                // With Result null, Analyze returns early, and Setup, Clone and the editor methods
                // throw ObjectDisposedException through the Disposed check.
                Result = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Validates and stores the culture and maxCharge; charge is read only to decide whether
        /// maxCharge 0 is allowed. Example: maxCharge 0 with charge 0 passes, while maxCharge 0
        /// with charge 1, or maxCharge -3, throws.
        /// </summary>
        void AssignBasics(CultureInfo culture, int charge, int maxCharge)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            if (culture == null)
            {
                throw new ArgumentNullException(nameof(culture));
            }

            if (maxCharge <= 0)
            {
                if (maxCharge != 0 || charge != 0)
                {
                    // negative values are forbidden
                    // but 0 is allowed, if the intended charge is 0, too
                    throw new ArgumentOutOfRangeException(nameof(maxCharge), maxCharge, "The value must be positive.");
                }
            }

            m_culture = culture;
            m_maxCharge = maxCharge;
        }

        /// <summary>
        /// Splits combined text such as "C6H12O6 [M+Na]" at the index from GetSpeciesPosition, here
        /// 8, giving formula "C6H12O6" and species "[M+Na]" after trimming. AssignBasics must run
        /// first because the split parses with m_culture; the other overload then repeats the
        /// checks.
        /// </summary>
        public void Setup(string formulaWithSpecies, int charge, Polarity? polarity, FormulaDomain? formulaDomain, CultureInfo culture, int maxCharge)
        {
            AssignBasics(culture, charge, maxCharge);

            var splitPosition = GetSpeciesPosition(formulaWithSpecies);
            Setup(formulaWithSpecies.Substring(0, splitPosition).Trim(), formulaWithSpecies.Substring(splitPosition).Trim(), charge, polarity, formulaDomain, culture, maxCharge);
        }

        public void Setup(string formula, string species, int charge, Polarity? polarity, FormulaDomain? formulaDomain, CultureInfo culture, int maxCharge)
        {
            AssignBasics(culture, charge, maxCharge);
            // The species domain is chosen from the text itself: a leading '[' followed by an
            // optional count and 'M' means IUPAC, and anything else, including an empty species,
            // is parsed as Xcalibur.
            SpeciesDomain speciesDomain = IsIupacStart(species, 0) ? SpeciesDomain.IUPAC : SpeciesDomain.Xcalibur;
            Analyze(formula, species, charge, polarity, formulaDomain, speciesDomain);
        }

        /// <summary>
        /// Checks whether the text at position, after whitespace, opens an IUPAC group: '[', an
        /// optional integer, optional whitespace, then 'M'. Example: "[M+H]" returns true, while
        /// "[Na]" returns false because 'N' follows the bracket.
        /// </summary>
        public static bool IsIupacStart(string formulaWithSpecies, int position, CultureInfo culture)
        {
            if (String.IsNullOrEmpty(formulaWithSpecies))
            {
                return false;
            }

            if (!Helper.JumpWhitespace(formulaWithSpecies, ref position))
            {
                return false; // formula only
            }

            if (formulaWithSpecies[position] != '[')
            {
                return false; // no group of adducts and losses/gains
            }

            position++;

            // is it the start of ogliomer count?
            int tmpOgliomerCount;
            // A number right after '[' must parse completely; when it does, position moves past it
            // so the 'M' test looks behind the count.
            if (Helper.IsWhiteFollowedByDigit(formulaWithSpecies, position, culture) && !Helper.ParseIntWithWhiteSpace(formulaWithSpecies, ref position, culture, out tmpOgliomerCount))
            {
                return false;
            }

            if (!Helper.JumpWhitespace(formulaWithSpecies, ref position))
            {
                return false;
            }

            if (formulaWithSpecies[position] != 'M')
            {
                return false;
            }

            return true;
        }

        bool IsIupacStart(string formulaWithSpecies, int position)
        {
            return IsIupacStart(formulaWithSpecies, position, m_culture);
        }

        /// <summary>
        /// Returns the index where the species begins: the first '+' or '-', or the first '['
        /// accepted by IsIupacStart. Any other '[' is treated as part of the formula, and the
        /// search resumes after it. With no match the formula length is returned, e.g. 7 for
        /// "C6H12O6", so the species part becomes empty.
        /// </summary>
        public static int GetSpeciesPosition(string formulaWithSpecies, CultureInfo culture)
        {
            int speciesPosition = -1;
            do
            {
                speciesPosition = formulaWithSpecies.IndexOfAny(new[] { '+', '-', '[' }, speciesPosition + 1);
            }
            while (speciesPosition >= 0 &&
                   formulaWithSpecies[speciesPosition] == '[' &&
                   !IsIupacStart(formulaWithSpecies, speciesPosition, culture));

            if (speciesPosition < 0)
            {
                speciesPosition = formulaWithSpecies.Length;
            }

            return speciesPosition;
        }

        int GetSpeciesPosition(string formulaWithSpecies)
        {
            return GetSpeciesPosition(formulaWithSpecies, m_culture);
        }

        /// <summary>
        /// PreAnalysis stores Charge, Polarity and FormulaDomain in Result, and ParseSpecies and
        /// PostAnalysis read them from there, so the order of the three steps matters. Flags from
        /// all steps are OR-ed and stored in Result.Code.
        /// </summary>
        void Analyze(string formula, string species, int charge, Polarity? polarity, FormulaDomain? formulaDomain, SpeciesDomain speciesDomain)
        {
            if (Result == null)
            {
                return;
            }

            // All writes to Result happen inside the scope from GetDelayedUpdate, which ends only
            // after Code has been set.
            using (Result.GetDelayedUpdate())
            {
                var code = PreAnalysis(formula, charge, polarity, formulaDomain);
                // A polarity that is still unknown counts as positive when the Xcalibur species
                // list is chosen.
                code |= ParseSpecies(Result.Polarity == null || (Result.Polarity == Polarity.Positive), species, speciesDomain);
                code = PostAnalysis(code);

                Result.Code = code;
            }
        }

        /// <summary>
        /// Validates charge and polarity, detects or checks the formula domain and stores a
        /// pretty-printed formula in Result; problems are returned as flags instead of being
        /// thrown.
        /// </summary>
        ResultCode PreAnalysis(string formula, int charge, Polarity? polarity, FormulaDomain? domain)
        {
            var code = default(ResultCode);

            // Charges outside 1..m_maxCharge are rejected. Example: with the default maximum 25, a
            // charge of 30 clears Result.Charge, sets ChargeNotSupported and continues with charge
            // 0; only the uncharged setup (maximum 0, charge 0) accepts 0.
            if (charge <= 0 || charge > m_maxCharge)
            {
                if (m_maxCharge == 0 && charge == 0)
                {
                    Result.Charge = charge;
                }
                else
                {
                    Result.Charge = default(int?);
                    code |= ResultCode.ChargeNotSupported;
                    charge = 0;
                }
            }
            else
            {
                Result.Charge = charge;
            }

            if (!polarity.HasValue)
            {
                Result.Polarity = default(Polarity?);
                // Polarity may be left out only in the uncharged setup; a rejected charge was
                // reset to 0 above, but a positive maximum still demands a polarity.
                if (charge != 0 || m_maxCharge != 0)
                {
                    code |= ResultCode.PolarityNeeded;
                }
            }
            else if (polarity.Value == Polarity.Positive || polarity.Value == Polarity.Negative)
            {
                Result.Polarity = polarity;
            }
            else
            {
                Result.Polarity = default(Polarity?);
                code |= ResultCode.PolarityNeeded;
            }

            FormulaDomain? formulaDomain;
            // DetectDomain may rewrite formula through ref and report a domain found in the text;
            // on failure the remaining steps are skipped, and Result keeps the formula as
            // returned, with no domain.
            if (!FormulaDomainParser.DetectDomain(ref formula, out formulaDomain))
            {
                code |= ResultCode.DomainNeeded | ResultCode.InvalidFormula;
                Result.Formula = formula;
                Result.FormulaDomain = default(FormulaDomain?);
                Result.FormulaDomainNeeded = true;
                return code;
            }

            Result.Formula = formula;

            var prettyPrintFormulaAsChemical = default(string);
            var prettyPrintFormulaAsPeptide = default(string);
            // A caller-supplied domain outside the three known values is dropped and flagged as
            // InvalidSpecies.
            if (domain.HasValue)
            {
                switch (domain.Value)
                {
                    case FormulaDomain.Peptide:
                    case FormulaDomain.Chemical:
                    case FormulaDomain.ChemicalWraped:
                        break;

                    default:
                        domain = default(FormulaDomain?);
                        code |= ResultCode.InvalidSpecies;
                        break;
                }
            }

            // A domain detected in the formula text takes precedence over the caller's value.
            domain = formulaDomain ?? domain;

            var needDomain = false;
            if (formula == null)
            {
                // value will be ignored anyway
                needDomain = false;
                code |= ResultCode.InvalidFormula;
            }
            else if (domain == null)
            {
                // With no domain known, the formula is pretty-printed and calculated both ways at
                // charge 1, and the domain follows from which parse succeeds. FormulaDomainNeeded
                // ends up true whenever the peptide reading is valid, marking the choice as not
                // settled.
                needDomain = true;
                prettyPrintFormulaAsChemical = Core.PrettyPrintChemical(formula, m_culture);
                prettyPrintFormulaAsPeptide = Core.PrettyPrintPeptide(formula);

                var errorsAsChemical = Core.ChemicalCore.CalculateChemical(prettyPrintFormulaAsChemical, 1, out string tmpComposition, out double tmpMass, m_culture);
                var errorsAsPeptide = Core.PeptideCore.CalculatePeptide(prettyPrintFormulaAsPeptide, 1, out tmpComposition, out tmpMass, m_culture);

                if ((errorsAsChemical & ResultCode.InvalidFormula) == default && (errorsAsPeptide & ResultCode.InvalidFormula) != default)
                {
                    // obviously Chemical
                    // only if the peptide scan fails, chemical will succeed (since it is allowed
                    // to contain elements that are not contained in the peptide core)
                    domain = FormulaDomain.Chemical;
                    needDomain = false;
                }
                else if ((errorsAsChemical & ResultCode.InvalidFormula) != default && (errorsAsPeptide & ResultCode.InvalidFormula) == default)
                {
                    // obviously Peptide
                    domain = FormulaDomain.Peptide;
                    needDomain = true;
                }
                else if ((errorsAsChemical & ResultCode.InvalidFormula) == default && (errorsAsPeptide & ResultCode.InvalidFormula) == default)
                {
                    // assume Chemical because of fallback...
                    domain = FormulaDomain.Chemical;
                    needDomain = true;
                }
                else
                {
                    // we know the formula to be faulty
                    code |= ResultCode.DomainNeeded | ResultCode.InvalidFormula;
                }
            }
            else if (domain.Value == FormulaDomain.Chemical)
            {
                // For an explicit Chemical domain, FormulaDomainNeeded is set only when the text
                // is also a valid peptide.
                prettyPrintFormulaAsPeptide = Core.PrettyPrintPeptide(formula);
                needDomain = (Core.PeptideCore.CalculatePeptide(prettyPrintFormulaAsPeptide, 1, out string tmpComposition, out double tmpMass, m_culture) & ResultCode.InvalidFormula) == default;
            }
            else
            {
                // value will be used anyway
                needDomain = true;
            }

            // The stored formula is pretty-printed for the chosen domain, reusing a string
            // computed during detection; any domain other than Chemical uses the peptide printer.
            if ((code & ResultCode.InvalidFormula) == default)
            {
                if (domain == FormulaDomain.Chemical)
                {
                    Result.Formula = prettyPrintFormulaAsChemical ?? Core.PrettyPrintChemical(formula, m_culture);
                }
                else
                {
                    Result.Formula = prettyPrintFormulaAsPeptide ?? Core.PrettyPrintPeptide(formula);
                }
            }

            Result.FormulaDomain = domain;
            Result.FormulaDomainNeeded = needDomain;

            return code;
        }

        /// <summary>
        /// Calculates only when a domain is known and the species parsed; otherwise the mass items
        /// and composition are cleared. The formula is expanded to a composition, combined with
        /// OgliomerCount and the species by GetFinalComposition, then calculated again to get the
        /// mass.
        /// </summary>
        ResultCode PostAnalysis(ResultCode code)
        {
            if (!Result.FormulaDomain.HasValue)
            {
                code |= ResultCode.DomainNeeded;
            }

            if ((code & (ResultCode.DomainNeeded | ResultCode.InvalidSpecies)) == default)
            {
                var formula = Result.Formula;

                Core core;
                string composition;
                double mass;
                ResultCode calculationCode;

                if (Result.FormulaDomain.Value == FormulaDomain.Chemical)
                {
                    core = Core.ChemicalCore;
                    formula = NormalizeChemicalFormula(formula);
                    // The core receives Result.ResultingCharge, or 0 when it has no value.
                    calculationCode = core.CalculateChemical(formula, Result.ResultingCharge.GetValueOrDefault(), out composition, out mass, m_culture);
                }
                else
                {
                    core = Core.PeptideCore;
                    calculationCode = core.CalculatePeptide(formula, Result.ResultingCharge.GetValueOrDefault(), out composition, out mass, m_culture);
                }

                if ((calculationCode & ResultCode.InvalidFormula) != default)
                {
                    Result.SetMassItems(default, default);
                    Result.Composition = null;
                    return code | ResultCode.InvalidFormula;
                }

                // A successful calculation clears any InvalidFormula flag raised earlier.
                code &= ~ResultCode.InvalidFormula;

                if (Result.FormulaDomain.Value == FormulaDomain.Peptide)
                {
                    // The appended H and OH are then counted in the final composition and mass.
                    composition = composition + " H OH";
                }

                var s = GetFinalComposition(ref composition);
                if (s != default)
                {
                    Result.SetMassItems(default, default);
                    Result.Composition = null;
                    return code | s;
                }

                // The combined composition always goes through the chemical calculation, also for
                // peptides; since the formula alone already passed, a failure here is reported as
                // InvalidSpecies.
                calculationCode = core.CalculateChemical(composition, Result.ResultingCharge.GetValueOrDefault(), out composition, out mass, m_culture);

                if ((calculationCode & ResultCode.InvalidFormula) != default)
                {
                    Result.SetMassItems(default, default);
                    Result.Composition = null;
                    return code | ResultCode.InvalidSpecies;
                }

                // Mass per charge divides by the requested charge, e.g. mass 1000.0 at charge 2
                // gives 500.0; with no charge only the mass is set.
                if (Result.Charge.GetValueOrDefault() != 0)
                {
                    Result.SetMassItems(mass, mass / Result.Charge.Value);
                }
                else
                {
                    Result.SetMassItems(mass, default);
                }
                Result.Composition = composition;
            }
            else
            {
                Result.SetMassItems(default, default);
                Result.Composition = null;
            }

            return code;
        }

        /// <summary>
        /// Adds a chunk's atoms to the running counts: adducts and chunks without an adduct flag
        /// count +1 and losses -1, multiplied by Multiplier (default 1) and each atom's Count
        /// (default 1). Returns false as soon as an element would drop below zero, and counts may
        /// then be partly updated; every caller gives up on false. Example: counts H:1 plus a loss
        /// of H2 gives -1 and fails.
        /// </summary>
        bool ApplyChunkToTotal(Dictionary<Isotope, int> counts, Chunk c)
        {
            var factor = (c.IsAdduct ?? true) ? 1 : -1;
            factor *= c.Multiplier ?? 1;

            foreach (IsotopeWithCount atom in c.Items)
            {
                if (!counts.TryGetValue(atom, out int count))
                {
                    count = 0;
                }

                count += factor * (atom.Count ?? 1);

                if (count < 0)
                {
                    return false;
                }

                counts[atom] = count;
            }

            return true;
        }

        /// <summary>
        /// Builds the ion's composition from the base composition and Result's species, and writes
        /// it back through ref in invariant culture. The base is parsed as an adduct scaled by
        /// OgliomerCount, so [2M+H] doubles every atom before H is added.
        /// </summary>
        ResultCode GetFinalComposition(ref string composition)
        {
            var formula = new Adduct(Core);

            var tmpPosition = 0;
            if (!formula.SetContent(composition, ref tmpPosition, m_culture))
            {
                return ResultCode.InvalidFormula;
            }

            formula.Multiplier = Result.OgliomerCount;

            // Text left over after the parsed content is reported as InvalidSpecies.
            if (Helper.JumpWhitespace(composition, ref tmpPosition))
            {
                return ResultCode.InvalidSpecies;
            }

            var counts = new Dictionary<Isotope, int>();

            if (!ApplyChunkToTotal(counts, formula))
            {
                return ResultCode.InvalidSpecies;
            }

            // Every adduct is applied before any loss, so a loss may remove atoms an adduct
            // supplied. Example: with M = O, the species [M+H2-H2O] gives H:2 O:1 and then
            // nothing, instead of failing on H below zero. Chunks with no adduct flag are skipped
            // by both loops.
            foreach (Chunk c in Result.AdductLosses)
            {
                if (c.IsAdduct ?? false)
                {
                    if (!ApplyChunkToTotal(counts, c))
                    {
                        return ResultCode.InvalidSpecies;
                    }
                }
            }

            foreach (Chunk c in Result.AdductLosses)
            {
                if (!(c.IsAdduct ?? true))
                {
                    if (!ApplyChunkToTotal(counts, c))
                    {
                        return ResultCode.InvalidSpecies;
                    }
                }
            }

            // In Xcalibur style each non-empty chunk accounts for one charge, and implicit protons
            // fill the remaining charges. Example: charge 3 with "+ Na" adds two more H, or
            // removes two H at negative polarity. When no chunk is non-empty, or the chunks
            // already cover the charge, nothing is added.
            if ((Result.SpeciesDomain ?? SpeciesDomain.Xcalibur) == SpeciesDomain.Xcalibur)
            {
                var numberOfExistingAdductLosses = 0;
                foreach (var c in Result.AdductLosses)
                {
                    if (!c.Empty)
                    {
                        numberOfExistingAdductLosses++;
                    }
                }

                if (numberOfExistingAdductLosses > 0)
                {
                    var numberOfImplicitProtons = (Result.Charge.GetValueOrDefault()) - numberOfExistingAdductLosses;

                    for (var i = 0; i < numberOfImplicitProtons; i++)
                    {
                        if ((Result.Polarity ?? Polarity.Positive) == Polarity.Positive)
                        {
                            if (!ApplyChunkToTotal(counts, InstanceData.PlusH))
                            {
                                return ResultCode.FatalInvalidCombination;
                            }
                        }
                        else
                        {
                            if (!ApplyChunkToTotal(counts, InstanceData.MinusH))
                            {
                                return ResultCode.FatalInvalidCombination;
                            }
                        }
                    }
                }
            }

            // Molecule drops zero counts, so elements removed completely vanish from the text.
            composition = new Molecule(Core, counts).GetContent(CultureInfo.InvariantCulture, false);
            return ResultCode.NoError;
        }

        /// <summary>
        /// Built on first access from GetAdductsAndDefaults; from then on SetAdductsAndDefaults
        /// throws. Core, the standard species lists and the PlusH and MinusH chunks all come from
        /// this object.
        /// </summary>
        internal InstanceData InstanceData
        {
            get
            {
                if (m_instanceData == null)
                {
                    GetAdductsAndDefaults(out var tmpAdductsPositive, out var tmpLossesPositive, out var tmpAdductsNegative, out var tmpLossesNegative, out var tmpDefaultPositive, out var tmpDefaultNegative);
                    m_instanceData = new InstanceData(tmpAdductsPositive, tmpLossesPositive, tmpAdductsNegative, tmpLossesNegative, tmpDefaultPositive, tmpDefaultNegative);
                }
                return m_instanceData;
            }
        }

        Core Core => InstanceData.Core;

        /// <summary>
        /// Reads chunks from position up to the end, each starting with '+' for an adduct or '-'
        /// for a loss; SetContent consumes the chunk text and advances position. Any other leading
        /// character or unparsable content stops with InvalidSpecies.
        /// </summary>
        ResultCode ParseIupacAdductsAndLosses(string species, int position, List<Chunk> list)
        {
            while (Helper.JumpWhitespace(species, ref position))
            {
                Chunk c;
                switch (species[position])
                {
                    case '+':
                        c = new Adduct(Core);
                        break;

                    case '-':
                        c = new Loss(Core);
                        break;

                    default:
                        return ResultCode.InvalidSpecies;
                }

                position++;

                if (!c.SetContent(species, ref position, m_culture))
                {
                    return ResultCode.InvalidSpecies;
                }

                list.Add(c);
            }
            return ResultCode.NoError;
        }

        /// <summary>
        /// Parses the text inside the IUPAC brackets. A count may stand before 'M' ("2M+H") or
        /// right after it ("M2+H"); a second count behind 'M' is flagged when one already stands
        /// before it. Flags are OR-ed and parsing goes on, and Result.OgliomerCount is always set,
        /// to null when no count is given.
        /// </summary>
        ResultCode ParseIupacSpecies(string species, List<Chunk> list)
        {
            var retVal = default(ResultCode);
            var tmpOgliomerCount = default(int?);
            if (Helper.IsNullOrWhiteSpace(species))
            {
                // IUPAC style needs at least the [M]
                retVal = ResultCode.InvalidSpecies;
            }
            else
            {
                var position = 0;
                int count;
                if (Helper.IsWhiteFollowedByDigit(species, position, m_culture))
                {
                    if (!Helper.ParseIntWithWhiteSpace(species, ref position, m_culture, out count))
                    {
                        retVal |= ResultCode.InvalidSpecies;
                    }
                    else if (position >= species.Length || species[position] != 'M')
                    {
                        retVal |= ResultCode.InvalidSpecies;
                    }

                    position++;
                    if (Helper.IsWhiteFollowedByDigit(species, position, m_culture))
                    {
                        retVal |= ResultCode.InvalidSpecies;
                    }

                    tmpOgliomerCount = count;
                }
                else
                {
                    Helper.JumpWhitespace(species, ref position);
                    if (position < species.Length)
                    {
                        if (species[position] != 'M')
                        {
                            retVal |= ResultCode.InvalidSpecies;
                        }
                        position++;
                        if (Helper.IsDigit(species, position, m_culture))
                        {
                            if (!Helper.ParseInt(species, ref position, m_culture, out count))
                            {
                                retVal |= ResultCode.InvalidSpecies;
                            }
                            tmpOgliomerCount = count;
                        }
                    }
                }

                retVal |= ParseIupacAdductsAndLosses(species, position, list);
            }

            Result.OgliomerCount = tmpOgliomerCount;
            return retVal;
        }

        /// <summary>
        /// Parses Xcalibur text: at most one signed chunk, with no multiplier and no atom of
        /// nominal mass other than 0, which must match an entry in the polarity's standard list. A
        /// clone of the matching entry is stored, the last one if several compare equal. Any
        /// violation returns InvalidSpecies at once.
        /// </summary>
        ResultCode ParseXcaliburSpecies(bool positiveCharge, string species, List<Chunk> list)
        {
            var returnCode = default(ResultCode);
            var position = 0;

            if (species != null)
            {
                while (Helper.JumpWhitespace(species, ref position))
                {
                    Chunk item;
                    switch (species[position])
                    {
                        case '+':
                            item = new Adduct(Core);
                            break;

                        case '-':
                            item = new Loss(Core);
                            break;

                        default:
                            return ResultCode.InvalidSpecies;
                    }

                    position++;

                    if (!item.SetContent(species, ref position, m_culture))
                    {
                        return ResultCode.InvalidSpecies;
                    }

                    if (item.Multiplier.HasValue)
                    {
                        return ResultCode.InvalidSpecies;
                    }

                    foreach (IsotopeWithCount atom in item.Items)
                    {
                        if (atom.NominalMass != 0)
                        {
                            return ResultCode.InvalidSpecies;
                        }
                    }

                    // A second chunk is rejected here, after the first was already added to the
                    // list.
                    if (list.Count > 0)
                    {
                        return ResultCode.InvalidSpecies;
                    }

                    // Items are compared with ChunkComparer.DishonorOrder against the standard
                    // list of the polarity chosen in Analyze.
                    var speciesList = positiveCharge ? InstanceData.XcaliburPositiveSpecies : InstanceData.XcaliburNegativeSpecies;

                    Chunk standardChunk = default;
                    foreach (var c in speciesList)
                    {
                        if (ChunkComparer.DishonorOrder.Equals(item, c))
                        {
                            standardChunk = c.Clone();
                        }
                    }

                    if (standardChunk == null)
                    {
                        return ResultCode.InvalidSpecies;
                    }

                    list.Add(standardChunk);
                }
            }

            // An empty species becomes a bare H adduct, or an H loss for negative charge. This
            // happens only when the list of the polarity has no empty entry.
            if (list.Count == 0)
            {
                if (!(positiveCharge ? InstanceData.XcaliburPositiveSpecies : InstanceData.XcaliburNegativeSpecies).Exists(n => n.Empty))
                {
                    Chunk newItem;
                    if (!positiveCharge)
                    {
                        newItem = new Loss(Core);
                    }
                    else
                    {
                        newItem = new Adduct(Core);
                    }
                    // The fallback chunk is a single H with nominal mass 0, the same form that
                    // parsed chunks must have.
                    newItem.Items.Add(new IsotopeWithCount(new Isotope("H", 0)));
                    list.Add(newItem);
                }
            }
            return returnCode;
        }

        /// <summary>
        /// Records the species domain, parses the trimmed species into new chunks and returns the
        /// parse flags. IUPAC text must be enclosed in '[' and ']'; if it is not, InvalidSpecies is
        /// returned and Result.AdductLosses keeps its previous chunks.
        /// </summary>
        ResultCode ParseSpecies(bool positiveCharge, string species, SpeciesDomain speciesDomain)
        {
            ResultCode retVal;
            var tmpChunks = new List<Chunk>();
            Result.SpeciesDomain = speciesDomain;

            if (species != null)
            {
                species = species.Trim();
            }

            if (speciesDomain == SpeciesDomain.IUPAC)
            {
                if (species == null || !species.StartsWith("[") || !species.EndsWith("]"))
                {
                    return ResultCode.InvalidSpecies;
                }

                retVal = ParseIupacSpecies(species.Substring(1, species.Length - 2), tmpChunks);
            }
            else
            {
                // no ogliomer count
                Result.OgliomerCount = default(int?);
                retVal = ParseXcaliburSpecies(positiveCharge, species, tmpChunks);
            }

            // chunks changed?
            if (!tmpChunks.SequenceEqual<IChunk>(Result.AdductLosses))
            {
                // Result receives clones, and SpeciesChanged fires only when the sequence differs,
                // so reparsing an unchanged species raises no event.
                Result.AdductLosses.Clear();
                foreach (var c in tmpChunks)
                {
                    Result.AdductLosses.Add(c.Clone());
                }
                Result.FireSpeciesChanged();
            }
            return retVal;
        }

        /// <summary>
        /// Only formulas containing '[' are rewritten; the Molecule must consume the whole string,
        /// otherwise the input is returned unchanged.
        /// </summary>
        string NormalizeChemicalFormula(string formula)
        {
            if (!formula.Contains("["))
            {
                return formula;
            }

            // easiest way: use the Molecule class to eliminate the doubles.
            var m = new Molecule(Core, new Dictionary<Isotope, int>());

            var pos = 0;
            if (!m.SetContent(formula, ref pos, m_culture) || pos != formula.Length)
            {
                return formula;
            }

            return m.GetContent(m_culture, false);
        }

        /// <summary>
        /// Shared analysis state that controls read and Analyze writes; null after Dispose.
        /// </summary>
        public AnalysisResult Result { get; set; }

        IAnalysisResult IMassCalculator.Result => Result;

        /// <summary>
        /// Removes an editor and its main control from the tracked lists and detaches their
        /// handlers; does nothing after Dispose, when both lists are null.
        /// </summary>
        void Unlink(FormulaEditor editor)
        {
            if (Disposed)
            {
                return;
            }

            if (editor != null)
            {
                Unlink(editor.FormulaEditorControlMain);
            }
            if (m_editors.Contains(editor))
            {
                m_editors.Remove(editor);
                editor.Disposed -= Editor_Disposed;
            }
        }

        void Unlink(FormulaEditorControl control)
        {
            if (Disposed)
            {
                return;
            }

            if (m_editorControls.Contains(control))
            {
                m_editorControls.Remove(control);
                control.ValuesChanged -= Control_ValuesChanged;
                control.Disposed -= Control_Disposed;
            }
        }

        /// <summary>
        /// A sender that is not a FormulaEditor arrives as null and is ignored by Unlink.
        /// </summary>
        void Editor_Disposed(object sender, EventArgs e)
        {
            Unlink(sender as FormulaEditor);
        }

        void Control_Disposed(object sender, EventArgs e)
        {
            Unlink(sender as FormulaEditorControl);
        }

        /// <summary>
        /// Feeds a user edit back into the analysis, using charge 1, positive polarity and Xcalibur
        /// style where the control's values leave them open. The resulting Result change then
        /// reaches every control, the sender included, through Result_ContentChanged.
        /// </summary>
        void Control_ValuesChanged(object sender, EventArgs e)
        {
            if (!(sender is FormulaEditorControl control))
            {
                return;
            }

            if (!control.Disposing && !control.IsDisposed && !control.Canceled && !Disposed)
            {
                var analysisResult = control.UserValues;
                Analyze(analysisResult.Formula, analysisResult.GetSpecies(CultureInfo.InvariantCulture), analysisResult.Charge ?? 1, analysisResult.Polarity ?? Polarity.Positive, analysisResult.FormulaDomain, analysisResult.SpeciesDomain ?? SpeciesDomain.Xcalibur);
            }
        }

        /// <summary>
        /// Refreshes every registered control from Result after any change; after Dispose the list
        /// is null, so the Disposed check has to come first.
        /// </summary>
        void Result_ContentChanged(object sender, EventArgs e)
        {
            if (Disposed)
            {
                return;
            }

            foreach (var control in m_editorControls)
            {
                control.UpdateValuesFromResult(Result);
            }
        }

        /// <summary>
        /// Creates a control wired to this calculator: disposal unlinks it, edits rerun Analyze,
        /// and it starts with the current Result. Its Validator gets a clone that has a Result of
        /// its own.
        /// </summary>
        FormulaEditorControl CreateNewGuiControl()
        {
            var editor = new FormulaEditorControl();
            editor.Disposed += Control_Disposed;
            editor.ValuesChanged += Control_ValuesChanged;
            editor.MaxCharge = m_maxCharge;
            // Reading InstanceData here builds it if needed, so Clone copies it rather than the
            // clone building its own.
            var instanceData = InstanceData;
            editor.Validator = Clone();
            m_editorControls.Add(editor);
            editor.UpdateValuesFromResult(Result);
            return editor;
        }

        /// <summary>
        /// Creates an editor window object and tracks it until it is disposed.
        /// </summary>
        FormulaEditor CreateNewGuiEditor()
        {
            var editor = new FormulaEditor();
            editor.Disposed += Editor_Disposed;
            m_editors.Add(editor);
            return editor;
        }

        /// <summary>
        /// Throws only for a disposed calculator; any exception while creating or showing the
        /// editor is swallowed and reported as false.
        /// </summary>
        public bool ShowEditorDialog(Changeable changeable, IWin32Window owner, Rectangle formulaTextBox, Color background, WindowAccessCallback callback)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            try
            {
                var editor = CreateNewGuiEditor();
                var control = CreateNewGuiControl();
                editor.ShowEditorDialog(control, changeable, owner, formulaTextBox, background, callback);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Same flow as the other overload, but the editor is placed at a point and gets a title
        /// and icon.
        /// </summary>
        public bool ShowEditorDialog(Changeable changeable, IWin32Window owner, Point position, Color background, string title, Icon icon, WindowAccessCallback callback)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            try
            {
                var editor = CreateNewGuiEditor();
                var control = CreateNewGuiControl();
                editor.ShowEditorDialog(control, changeable, owner, position, background, title, icon, callback);
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the shown editor as IWindowAccess, or null if anything throws.
        /// </summary>
        public IWindowAccess ShowEditor(Changeable changeable, IWin32Window owner, Point position, Color background, string title, Icon icon)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            try
            {
                var editor = CreateNewGuiEditor();
                var control = CreateNewGuiControl();
                editor.ShowEditor(control, changeable, owner, position, background, title, icon);
                return editor;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Creates an embeddable control without an editor window: an empty rectangle docks it to
        /// fill its parent, otherwise it gets the given bounds, and autoSize lets it grow and
        /// shrink with its content. Returns null on any exception.
        /// </summary>
        public IWindowAccess CreateControl(Changeable changeable, Rectangle position, bool autoSize, Color background)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            try
            {
                var control = CreateNewGuiControl();
                control.Initialize(changeable, background);
                if (position.IsEmpty)
                {
                    control.Dock = DockStyle.Fill;
                }
                else
                {
                    control.Bounds = position;
                }

                if (autoSize)
                {
                    control.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    control.AutoSize = true;
                }

                return control;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Stores custom adduct, loss and default species settings, where null values fall back to
        /// the built-in ones. It must be called before InstanceData is first read, e.g. before
        /// GetStandardSpeciesStrings or creating an editor control.
        /// </summary>
        public void SetAdductsAndDefaults(string[] adductsPositive, string[] lossesPositive, string[] adductsNegative, string[] lossesNegative, string defaultPositive, string defaultNegative)
        {
            if (m_instanceData != null)
            {
                throw new InvalidOperationException("Adducts, losses and default values can only be defined before its first use.");
            }

            m_adductsPositive = adductsPositive;
            m_lossesPositive = lossesPositive;
            m_adductsNegative = adductsNegative;
            m_lossesNegative = lossesNegative;
            m_defaultPositive = defaultPositive;
            m_defaultNegative = defaultNegative;
        }

        /// <summary>
        /// Reports the configured settings, substituting a built-in list or default for any value
        /// never set; it does not build InstanceData, so it never freezes the settings.
        /// </summary>
        public void GetAdductsAndDefaults(out string[] adductsPositive, out string[] lossesPositive, out string[] adductsNegative, out string[] lossesNegative, out string defaultPositive, out string defaultNegative)
        {
            adductsPositive = m_adductsPositive ?? new[] { "", "H", "Na", "K", "NH4" };
            lossesPositive = m_lossesPositive ?? new string[0];
            adductsNegative = m_adductsNegative ?? new[] { "Cl", "OH", "HCOO" };
            lossesNegative = m_lossesNegative ?? new[] { "", "H" };
            defaultPositive = m_defaultPositive ?? "+ H";
            defaultNegative = m_defaultNegative ?? "- H";
        }

        /// <summary>
        /// Reading InstanceData here builds it if needed, which freezes the settings; ToArray
        /// returns new arrays each call.
        /// </summary>
        public void GetStandardSpeciesStrings(out string[] positive, out string[] negative)
        {
            positive = InstanceData.XcaliburPositiveSpeciesStrings.ToArray();
            negative = InstanceData.XcaliburNegativeSpeciesStrings.ToArray();
        }

        /// <summary>
        /// Copies the charge limit, culture, settings, an already built InstanceData and a clone of
        /// Result into a new calculator without editors. The settings are passed before
        /// m_instanceData is assigned, because SetAdductsAndDefaults throws once it is set.
        /// </summary>
        internal MassCalculator Clone()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(MassCalculator));
            }

            var result = new MassCalculator();
            result.m_maxCharge = m_maxCharge;
            result.m_culture = m_culture;
            result.SetAdductsAndDefaults(m_adductsPositive, m_lossesPositive, m_adductsNegative, m_lossesNegative, m_defaultPositive, m_defaultNegative);
            if (m_instanceData != null)
            {
                result.m_instanceData = new InstanceData(m_instanceData);
            }
            result.Result = Result.Clone();
            return result;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
