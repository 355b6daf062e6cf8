using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// Computes mass and m/z of a formula with a species, and offers editors for those values.
    /// </summary>
    public interface IMassCalculator
    {
        IAnalysisResult Result { get; }

        /// <summary>
        /// formulaWithSpecies holds both parts, as in "C6H12O6 + Na" or "C6H12O6 [2M + Na]".
        /// </summary>
        void Setup(string formulaWithSpecies, int charge, Polarity? polarity, FormulaDomain? formulaDomain, CultureInfo culture, int maxCharge);

        void Setup(string formula, string species, int charge, Polarity? polarity, FormulaDomain? formulaDomain, CultureInfo culture, int maxCharge);

        /// <summary>
        /// Shows a modal popup editor below or above the host's formula text box.
        /// </summary>
        bool ShowEditorDialog(Changeable changeable, IWin32Window owner, Rectangle formulaTextBox, Color background, WindowAccessCallback callback);

        /// <summary>
        /// Shows a modal tool-window editor at a screen position.
        /// </summary>
        bool ShowEditorDialog(Changeable changeable, IWin32Window owner, Point position, Color background, string title, Icon icon, WindowAccessCallback callback);

        /// <summary>
        /// Shows a modeless tool-window editor; null when it could not be shown.
        /// </summary>
        IWindowAccess ShowEditor(Changeable changeable, IWin32Window owner, Point position, Color background, string title, Icon icon);

        /// <summary>
        /// Creates an editor control for the host's own form; it is a Control.
        /// </summary>
        IWindowAccess CreateControl(Changeable changeable, Rectangle position, bool autoSize, Color background);

        void SetAdductsAndDefaults(string[] adductsPositive, string[] lossesPositive, string[] adductsNegative, string[] lossesNegative, string defaultPositive, string defaultNegative);

        void GetAdductsAndDefaults(out string[] adductsPositive, out string[] lossesPositive, out string[] adductsNegative, out string[] lossesNegative, out string defaultPositive, out string defaultNegative);

        void GetStandardSpeciesStrings(out string[] positive, out string[] negative);
    }
}
