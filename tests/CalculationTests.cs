/*
 * Checks the calculator end to end. Each case builds a MassCalculator, calls Setup and reads Code,
 * masses, composition and domains from its Result. Later cases cover error flags, the species
 * lists, text forms, change events with delayed updates and rollback, and cloning and disposal.
 */
using System;
using System.Globalization;
using Brimerel.MassCalculator;
using Xunit;

/// <summary>
/// The calculation jobs through MassCalculator as a host calls it. Expected masses are
/// monoisotopic values worked out by hand, less one electron per positive charge.
/// </summary>
public class CalculationTests
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>
    /// Each call gets its own calculator with maxCharge 25, so no two Setup calls share state.
    /// Callers that need the calculator itself, for cloning or events, keep the return value.
    /// </summary>
    internal static MassCalculator Calculate(string formulaWithSpecies, int charge = 1, Polarity? polarity = Polarity.Positive, FormulaDomain? domain = null)
    {
        var calculator = new MassCalculator();
        calculator.Setup(formulaWithSpecies, charge, polarity, domain, Invariant, 25);
        return calculator;
    }

    /// <summary>
    /// Code must be OK before Mass.Value is read, and both masses are compared to five decimal
    /// places.
    /// </summary>
    static void AssertMass(double mass, double massOverZ, IAnalysisResult result)
    {
        Assert.Equal(ResultCode.OK, result.Code);
        Assert.Equal(mass, result.Mass.Value, 5);
        Assert.Equal(massOverZ, result.MassOverZ.Value, 5);
    }

    [Fact]
    public void ChemicalFormulaWithListedSpecies()
    {
        // Glucose 180.06339 plus Na 22.98977, less one electron, gives 203.05261; at charge 1, m/z
        // equals the mass.
        var result = Calculate("C6H12O6 + Na").Result;
        AssertMass(203.05261, 203.05261, result);
        Assert.Equal("C6 H12 O6 Na", result.Composition);
        Assert.Equal(FormulaDomain.Chemical, result.FormulaDomain);

        // an element whose most abundant isotope is not its first
        Assert.Equal(223.02485, Calculate("Rn + H").Result.Mass.Value, 5);
    }

    [Fact]
    public void PeptideAddsTheChainEnds()
    {
        // Two glycine residues give C4H6N2O2, the chain ends add H2O for C4H8N2O3, and the species
        // + H gives C4H9N2O3.
        var result = Calculate("aa:GG + H").Result;
        AssertMass(133.06077, 133.06077, result);
        Assert.Equal("C4 H9 N2 O3", result.Composition);
        Assert.Equal(FormulaDomain.Peptide, result.FormulaDomain);

        // The pe: prefix, and an explicit Peptide domain with no prefix, read the same as aa:.
        Assert.Equal(133.06077, Calculate("pe:GG + H").Result.Mass.Value, 5);
        Assert.Equal(133.06077, Calculate("GG + H", domain: FormulaDomain.Peptide).Result.Mass.Value, 5);
    }

    [Fact]
    public void IupacOligomersAdductsAndLosses()
    {
        // 2 × 180.06339 + 22.98977, less one electron, is 383.11600.
        AssertMass(383.11600, 383.11600, Calculate("C6H12O6 [2M + Na]").Result);
        // 180.063388 − 18.010565 + 1.007276 gives 163.060099, which is 163.06010.
        AssertMass(163.06010, 163.06010, Calculate("C6H12O6 [M - H2O + H]").Result);
        // Two Na come in and one H goes, so H12 becomes H11 and the net charge stays 1.
        var result = Calculate("C6H12O6 [M + 2Na - H]").Result;
        AssertMass(225.03455, 225.03455, result);
        Assert.Equal("C6 H11 O6 Na2", result.Composition);
    }

    [Fact]
    public void ChargeAboveTheSpeciesAddsOrRemovesProtons()
    {
        // Na supplies one charge and the other two come as protons, so H12 becomes H14. The mass
        // is 203.05261 + 2 × 1.007276 = 205.06716, and m/z is 205.06716 / 3 = 68.35572.
        var result = Calculate("C6H12O6 + Na", 3).Result;
        AssertMass(205.06716, 68.35572, result);
        Assert.Equal("C6 H14 O6 Na", result.Composition);
        Assert.Equal(3, result.ResultingCharge);

        // The loss of H supplies one negative charge and one more proton goes. The mass is
        // 180.063388 − 2 × 1.007276 = 178.04884, and m/z is 178.04884 / 2 = 89.02442.
        result = Calculate("C6H12O6 - H", 2, Polarity.Negative).Result;
        AssertMass(178.04884, 89.02442, result);
        Assert.Equal(-2, result.ResultingCharge);
    }

    [Fact]
    public void FormulaDomainIsDetected()
    {
        // DetectDomain strips a known prefix from the formula in place and returns its domain.
        var formula = "pe:GG";
        Assert.True(FormulaDomainParser.DetectDomain(ref formula, out var domain));
        Assert.Equal(FormulaDomain.Peptide, domain);
        Assert.Equal("GG", formula);

        // Without a prefix it still succeeds, with a null domain.
        formula = "C6H12O6";
        Assert.True(FormulaDomainParser.DetectDomain(ref formula, out domain));
        Assert.Null(domain);

        // An unknown prefix makes it fail.
        formula = "zz:GG";
        Assert.False(FormulaDomainParser.DetectDomain(ref formula, out domain));

        // readable both ways: chemical, with the choice left open
        var result = Calculate("C6H12O6 + H").Result;
        // Chemical is picked when both readings hold, and FormulaDomainNeeded marks that the
        // choice is open.
        Assert.Equal(FormulaDomain.Chemical, result.FormulaDomain);
        Assert.True(result.FormulaDomainNeeded);

        // B is no amino acid: only chemical
        result = Calculate("C6H5Br + H").Result;
        Assert.Equal(FormulaDomain.Chemical, result.FormulaDomain);
        Assert.False(result.FormulaDomainNeeded);

        // G is no element: only peptide
        result = Calculate("GG + H").Result;
        Assert.Equal(FormulaDomain.Peptide, result.FormulaDomain);
        // This equals the mass of aa:GG + H.
        Assert.Equal(133.06077, result.Mass.Value, 5);
    }

    [Fact]
    public void ShortPrefixesOfTheResultReadBack()
    {
        var protein = Calculate("protein:GG + H").Result;
        Assert.Equal(FormulaDomain.Protein, protein.FormulaDomain);
        var text = protein.GetFormulaWithDomainWithSpecies(Invariant);
        // The long protein: prefix is written back as p:.
        Assert.Equal("p:GG + H", text);

        // Reading that text again gives the same domain and mass, so the text form round-trips.
        var result = Calculate(text).Result;
        Assert.Equal(FormulaDomain.Protein, result.FormulaDomain);
        Assert.Equal(protein.Mass, result.Mass);

        // The c: prefix selects Chemical.
        Assert.Equal(FormulaDomain.Chemical, Calculate("c:C6H12O6 + H").Result.FormulaDomain);
    }

    [Fact]
    public void ErrorsAreReportedInCode()
    {
        var result = Calculate("Xx + H").Result;
        // Xx fits no domain, so both flags are set. The formula keeps its text without the
        // species, and no mass is computed.
        Assert.Equal(ResultCode.InvalidFormula | ResultCode.DomainNeeded, result.Code);
        Assert.Equal("Xx", result.Formula);
        Assert.Null(result.Mass);

        // The forced Chemical domain reads G as an element, which it is not.
        Assert.Equal(ResultCode.InvalidFormula, Calculate("GG + H", domain: FormulaDomain.Chemical).Result.Code);
        // An unknown prefix gives the same flags as an unreadable formula.
        Assert.Equal(ResultCode.InvalidFormula | ResultCode.DomainNeeded, Calculate("zz:C6H12O6 + H").Result.Code);

        // not in the list of the polarity
        Assert.Equal(ResultCode.InvalidSpecies, Calculate("C6H12O6 + Li").Result.Code);
        // Na is listed only for the positive polarity.
        Assert.Equal(ResultCode.InvalidSpecies, Calculate("C6H12O6 + Na", 1, Polarity.Negative).Result.Code);
        // A multiplier turns the text into a species that is not in the list.
        Assert.Equal(ResultCode.InvalidSpecies, Calculate("C6H12O6 + 2Na").Result.Code);
        // A missing closing bracket is not accepted as a species.
        Assert.Equal(ResultCode.InvalidSpecies, Calculate("C6H12O6 [M + Na").Result.Code);

        // not applicable to the formula
        result = Calculate("C6H12O6 [M - Na]").Result;
        // Glucose has no Na to lose, so Mass and Composition stay null.
        Assert.Equal(ResultCode.InvalidSpecies, result.Code);
        Assert.Null(result.Mass);
        Assert.Null(result.Composition);
        // The loss of H gives one charge and two more protons must go: three hydrogens in all,
        // while CH2O holds two.
        Assert.Equal(ResultCode.FatalInvalidCombination, Calculate("CH2O - H", 3, Polarity.Negative).Result.Code);

        result = Calculate("C6H12O6 + H", 26).Result;
        // 26 exceeds the maxCharge of 25 that Calculate passes, and the rejected charge is not
        // kept.
        Assert.Equal(ResultCode.ChargeNotSupported, result.Code);
        Assert.Null(result.Charge);

        // A charged calculation needs a defined polarity, and neither null nor the undefined value
        // 0 counts.
        Assert.Equal(ResultCode.PolarityNeeded, Calculate("C6H12O6 + H", 1, null).Result.Code);
        Assert.Equal(ResultCode.PolarityNeeded, Calculate("C6H12O6 + H", 1, (Polarity)0).Result.Code);
    }

    [Fact]
    public void UnchargedCalculationNeedsNoPolarity()
    {
        var calculator = new MassCalculator();
        // With charge 0 and maxCharge 0, no polarity is required.
        calculator.Setup("C6H12O6 + Na", 0, null, null, Invariant, 0);
        Assert.Equal(ResultCode.OK, calculator.Result.Code);
        // The neutral sum is one electron, 0.00055, above the +1 mass 203.05261, and m/z has no
        // value without a charge.
        Assert.Equal(203.05316, calculator.Result.Mass.Value, 5);
        Assert.Null(calculator.Result.MassOverZ);

        // Here a charge above maxCharge throws, while 26 over 25 only set a code.
        Assert.Throws<ArgumentOutOfRangeException>(() => calculator.Setup("C6H12O6 + Na", 1, Polarity.Positive, null, Invariant, 0));
        Assert.Throws<ArgumentNullException>(() => calculator.Setup("C6H12O6 + Na", 1, Polarity.Positive, null, null, 25));
    }

    [Fact]
    public void FormulaAndSpeciesApart()
    {
        var calculator = new MassCalculator();
        // The species comes apart from the formula, and its brackets make it IUPAC.
        calculator.Setup("C6H12O6", "[2M + Na]", 1, Polarity.Positive, null, Invariant, 25);
        AssertMass(383.11600, 383.11600, calculator.Result);
        Assert.Equal(SpeciesDomain.IUPAC, calculator.Result.SpeciesDomain);

        // The result is the index where the species starts: '[' follows the seven-letter formula
        // and one space.
        Assert.Equal(8, MassCalculator.GetSpeciesPosition("C6H12O6 [2M + Na]", Invariant));
        // The leading isotope bracket is not taken for a species, so the position is that of '+'.
        Assert.Equal(12, MassCalculator.GetSpeciesPosition("[13]C6H12O6 + H", Invariant));
        // Without a species the result is the formula's length.
        Assert.Equal(7, MassCalculator.GetSpeciesPosition("C6H12O6", Invariant));
        // Index 2 is the space before '[', so leading whitespace is skipped and spaces inside the
        // bracket are allowed.
        Assert.True(MassCalculator.IsIupacStart("C6 [ 2 M + H]", 2, Invariant));
        // An isotope bracket such as [13] is not an IUPAC start.
        Assert.False(MassCalculator.IsIupacStart("[13]C", 0, Invariant));
        Assert.False(MassCalculator.IsIupacStart("C6 + H", 2, Invariant));
    }

    [Fact]
    public void SpeciesListsAreSetBeforeFirstUse()
    {
        var calculator = new MassCalculator();
        // Reading the lists fixes them, so a later SetAdductsAndDefaults throws.
        calculator.GetStandardSpeciesStrings(out var positive, out var negative);
        Assert.Equal(new[] { "", "+ H", "+ Na", "+ K", "+ NH4" }, positive);
        Assert.Equal(new[] { "", "- H", "+ Cl", "+ OH", "+ HCOO" }, negative);
        Assert.Throws<InvalidOperationException>(() => calculator.SetAdductsAndDefaults(null, null, null, null, null, null));

        calculator = new MassCalculator();
        // Null arguments keep the standard values, as the negative adducts and default show.
        calculator.SetAdductsAndDefaults(new[] { "Li" }, null, null, null, "+ Li", null);
        calculator.GetAdductsAndDefaults(out var adductsPositive, out var lossesPositive, out var adductsNegative, out var lossesNegative, out var defaultPositive, out var defaultNegative);
        Assert.Equal(new[] { "Li" }, adductsPositive);
        Assert.Equal(new[] { "Cl", "OH", "HCOO" }, adductsNegative);
        Assert.Equal("+ Li", defaultPositive);
        Assert.Equal("- H", defaultNegative);

        calculator.Setup("C6H12O6 + Li", 1, Polarity.Positive, null, Invariant, 25);
        // 180.063388 + Li 7.016003, less one electron, gives 187.07884.
        Assert.Equal(187.07884, calculator.Result.Mass.Value, 5);
        calculator.Setup("C6H12O6 + Na", 1, Polarity.Positive, null, Invariant, 25);
        // Na is no longer in the positive list.
        Assert.Equal(ResultCode.InvalidSpecies, calculator.Result.Code);
        calculator.GetStandardSpeciesStrings(out positive, out negative);
        // The positive list now holds only the single listed adduct, without the empty entry.
        Assert.Equal(new[] { "+ Li" }, positive);
    }

    [Fact]
    public void ResultAsTextAndState()
    {
        var calculator = Calculate("aa:GG + H");
        var result = calculator.Result;
        // The text forms keep the aa: prefix as it was entered.
        Assert.Equal("aa:GG + H", result.GetFormulaWithDomainWithSpecies(Invariant));
        Assert.Equal("GG + H", result.GetFormulaWithSpecies(Invariant));
        Assert.Equal("aa:GG", result.GetFormulaWithDomain(Invariant));
        Assert.Equal("+ H", result.GetSpecies(Invariant));
        Assert.Equal("C6H12O6 [2M + Na]", Calculate("C6H12O6 [2M + Na]").Result.GetFormulaWithDomainWithSpecies(Invariant));

        // The cloned result keeps these values when the calculator changes.
        var clone = calculator.Result.Clone();
        var rollback = result.GetRollbackInformation();
        var changes = 0;
        result.ContentChanged += (sender, e) => changes++;
        calculator.Setup("C6H12O6 [2M + Na]", 2, Polarity.Positive, null, Invariant, 25);
        // One Setup raises ContentChanged once.
        Assert.Equal(1, changes);
        Assert.Equal("aa:GG + H", clone.GetFormulaWithDomainWithSpecies(Invariant));

        // ApplyRollback restores formula, mass and charge, and raises ContentChanged once more.
        result.ApplyRollback(rollback);
        Assert.Equal("aa:GG + H", result.GetFormulaWithDomainWithSpecies(Invariant));
        Assert.Equal(133.06077, result.Mass.Value, 5);
        Assert.Equal(1, result.Charge);
        Assert.Equal(2, changes);

        using (calculator.Result.GetDelayedUpdate())
        {
            calculator.Setup("C6H12O6 + Na", 1, Polarity.Positive, null, Invariant, 25);
            calculator.Setup("C6H12O6 + K", 1, Polarity.Positive, null, Invariant, 25);
            // Inside the delayed update, two Setup calls raise no event, and its Dispose raises a
            // single one.
            Assert.Equal(2, changes);
        }
        Assert.Equal(3, changes);

        // a handler that throws on resume reaches the host and stops none of the other events
        var massChanges = 0;
        EventHandler fail = (sender, e) => throw new InvalidOperationException();
        result.MassChanged += (sender, e) => massChanges++;
        result.ContentChanged += fail;
        var delayed = result.GetDelayedUpdate();
        calculator.Setup("C6H12O6 + H", 1, Polarity.Positive, null, Invariant, 25);
        // Dispose passes the handler's exception on, yet MassChanged has still run once.
        Assert.Throws<InvalidOperationException>(() => delayed.Dispose());
        Assert.Equal(1, massChanges);
        result.ContentChanged -= fail;

        // Both the clone's rollback information and an unrelated object are rejected.
        Assert.Throws<ArgumentException>(() => result.ApplyRollback(clone.GetRollbackInformation()));
        Assert.Throws<ArgumentException>(() => result.ApplyRollback(new object()));
    }

    [Fact]
    public void CloneAndDispose()
    {
        var calculator = Calculate("C6H12O6 + Na");
        var clone = (MassCalculator)((ICloneable)calculator).Clone();
        // The clone computes apart, so the original keeps its Na mass.
        clone.Setup("C6H12O6 + K", 1, Polarity.Positive, null, Invariant, 25);
        Assert.Equal(203.05261, calculator.Result.Mass.Value, 5);
        Assert.Equal(219.02655, clone.Result.Mass.Value, 5);

        calculator.Dispose();
        Assert.True(calculator.Disposed);
        // After Dispose, Setup, Clone and CreateControl throw ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => calculator.Setup("C6H12O6 + H", 1, Polarity.Positive, null, Invariant, 25));
        Assert.Throws<ObjectDisposedException>(() => ((ICloneable)calculator).Clone());
        Assert.Throws<ObjectDisposedException>(() => calculator.CreateControl(Changeable.All, default, false, default));
        // A second Dispose does not throw.
        calculator.Dispose();
    }
}
