/*
 * Runs one calculation from the command-line arguments and prints the result. With --edit it then
 * shows the modal editor on the same calculator and prints Result again after the editor closes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Brimerel.MassCalculator;

/// <summary>
/// Plays the host: Example.exe "C6H12O6 + Na" [charge] [positive|negative] [--edit]
/// </summary>
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        var edit = args.Contains("--edit");
        // The flag is removed so it may stand anywhere, while the formula, charge and polarity
        // keep fixed positions.
        args = args.Where(n => n != "--edit").ToArray();
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Example.exe \"C6H12O6 + Na\" [charge] [positive|negative] [--edit]");
            return 2;
        }

        // Charge defaults to 1, and a value that is not a number makes int.Parse throw.
        var charge = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 1;
        // Any third argument other than negative, in any letter case, means positive.
        var polarity = args.Length > 2 && args[2].Equals("negative", StringComparison.OrdinalIgnoreCase) ? Polarity.Negative : Polarity.Positive;

        using (var calculator = new MassCalculator())
        {
            calculator.Setup(args[0], charge, polarity, null, CultureInfo.InvariantCulture, 25);
            Print(calculator.Result);
            if (edit)
            {
                calculator.ShowEditorDialog(Changeable.All, null, new Point(100, 100), SystemColors.Window, "Mass", null, null);
                Print(calculator.Result);
            }
        }
        return 0;
    }

    static void Print(IAnalysisResult result)
    {
        var culture = CultureInfo.InvariantCulture;
        Console.WriteLine("formula: " + result.GetFormulaWithDomainWithSpecies(culture));
        Console.WriteLine("mass: " + result.Mass?.ToString("F5", culture));
        Console.WriteLine("m/z: " + result.MassOverZ?.ToString("F5", culture));
        Console.WriteLine("composition: " + result.Composition);
        Console.WriteLine("code: " + result.Code);
    }
}
