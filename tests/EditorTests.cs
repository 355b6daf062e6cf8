/*
 * Tests that drive a mass calculator's editor in each of its forms: a modal popup, a modal tool
 * window, a modeless window and a control embedded in a host form. Keys are sent as WM_KEYDOWN
 * messages through PreProcessMessage, so Enter and Escape take the same path as in a running
 * message loop. The modal editors block, so RunModal runs them on their own STA thread, and a
 * callback acts on the window while it is open. The last test shows that committed values live on
 * beyond one calculator and its control, so they are shared across calculators.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Brimerel.MassCalculator;
using Xunit;

/// <summary>
/// The editor jobs as a host and a person use them: the person's keys reach the editor through
/// PreProcessMessage, as the message loop hands them on. Needs a display (xvfb-run).
/// </summary>
public class EditorTests
{
    /// <summary>
    /// Searches all descendants and takes the first match; a missing name throws on the index, and
    /// a control of another type throws on the cast.
    /// </summary>
    static T Find<T>(Control root, string name) where T : Control
    {
        return (T)root.Controls.Find(name, true)[0];
    }

    static void Press(Control control, Keys key)
    {
        // The key code goes in wParam with lParam left zero, as the editor reads only the key.
        // PreProcessMessage lets the control and its parents handle command and dialog keys, which
        // is where Enter and Escape are handled.
        var message = Message.Create(control.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
        control.PreProcessMessage(ref message);
    }

    /// <summary>
    /// Runs a modal editor on a thread of its own, so that a window that never closes fails
    /// the test instead of stopping the run.
    /// </summary>
    static void RunModal(Action show)
    {
        // Filled in on the editor thread and read only after Join has returned, so an assertion
        // failing inside the callback is reported on the test thread.
        Exception error = null;
        var thread = new Thread(() =>
        {
            try
            {
                show();
            }
            catch (Exception e)
            {
                error = e;
            }
        });
        // A background thread does not keep the test process alive if the editor never closes.
        thread.IsBackground = true;
        // Windows Forms windows need a single-threaded apartment.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "The editor did not close.");
        Assert.Null(error);
    }

    [Fact]
    public void PopupEditorCommitsWithEnter()
    {
        // The callback runs while the dialog is open, so its findings are stored in locals and
        // checked only after the dialog has closed.
        var calculator = CalculationTests.Calculate("C6H12O6 + Na");
        var shown = false;
        RunModal(() => Assert.True(calculator.ShowEditorDialog(Changeable.All, null, new Rectangle(100, 100, 300, 20), Color.LightYellow, access =>
        {
            var formula = Find<ComboBox>((Form)access, "formulaComboBox");
            shown = formula.Text == "C6H12O6";
            formula.Text = "C6H12O6O";
            Press(formula, Keys.Enter);
        })));
        Assert.True(shown);
        Assert.Equal("C6H12O6O", calculator.Result.Formula);
        // The extra O raises the mass from 203.05261 to 219.04752, a rise of 15.99491.
        Assert.Equal(219.04752, calculator.Result.Mass.Value, 5);
    }

    [Fact]
    public void ToolWindowEditorCancelsWithEscape()
    {
        var calculator = CalculationTests.Calculate("C6H12O6 + Na");
        IWindowAccess window = null;
        var speciesEnabled = true;
        // Only the formula may change here, so the species box is expected to be disabled, and
        // Escape is expected to leave the result untouched.
        RunModal(() => Assert.True(calculator.ShowEditorDialog(Changeable.Formula, null, new Point(100, 100), SystemColors.Control, "Mass", null, access =>
        {
            window = access;
            speciesEnabled = Find<ComboBox>((Form)access, "speciesComboBox").Enabled;
            var formula = Find<ComboBox>((Form)access, "formulaComboBox");
            formula.Text = "C6H12O6O";
            Press(formula, Keys.Escape);
        })));
        Assert.True(window.Canceled);
        Assert.False(speciesEnabled);
        Assert.Equal("C6H12O6", calculator.Result.Formula);
        Assert.Equal(203.05261, calculator.Result.Mass.Value, 5);
    }

    [Fact]
    public void ModelessEditorCommitsAndTerminates()
    {
        var calculator = CalculationTests.Calculate("C6H12O6 + Na");
        // ShowEditor returns at once with the window still visible, unlike ShowEditorDialog.
        var form = (Form)calculator.ShowEditor(Changeable.All, null, new Point(100, 100), SystemColors.Control, "Mass", null);
        Assert.True(form.Visible);
        var species = Find<ComboBox>(form, "speciesComboBox");
        species.Text = "+ K";
        Press(species, Keys.Enter);
        // Swapping Na for K raises the mass from 203.05261 to 219.02655, a rise of 15.97394. After
        // committing, the window is disposed.
        Assert.Equal(219.02655, calculator.Result.Mass.Value, 5);
        Assert.True(form.IsDisposed);

        var window = calculator.ShowEditor(Changeable.All, null, new Point(100, 100), SystemColors.Control, "Mass", null);
        // Terminate disposes an open editor that no key has closed.
        window.Terminate();
        Assert.True(((Form)window).IsDisposed);
    }

    [Fact]
    public void EmbeddedControlStaysInStepWithResult()
    {
        var calculator = CalculationTests.Calculate("C6H12O6 + Na");
        using (var form = new Form())
        {
            var other = new TextBox { Location = new Point(0, 100) };
            form.Controls.Add(other);
            form.Controls.Add((Control)calculator.CreateControl(Changeable.All, new Rectangle(0, 0, 250, 80), false, Color.White));
            form.Show();
            var formula = Find<ComboBox>(form, "formulaComboBox");
            var mass = Find<Label>(form, "massLabel");

            formula.Text = "C6H12O6O";
            // The label follows each edit at once, but Result changes only when Enter commits.
            Assert.Equal("Mass 219.04752", mass.Text);
            Assert.Equal(203.05261, calculator.Result.Mass.Value, 5);
            Press(formula, Keys.Enter);
            Assert.Equal(219.04752, calculator.Result.Mass.Value, 5);

            // Setup replaces the result from outside; the open control must pick up the new
            // formula, domain and mass.
            calculator.Setup("aa:GG + H", 1, Polarity.Positive, null, CultureInfo.InvariantCulture, 25);
            Assert.Equal("GG", formula.Text);
            Assert.Equal(FormulaDomain.Peptide, Find<ComboBox>(form, "domainComboBox").SelectedItem);
            Assert.Equal("Mass 133.06077", mass.Text);

            formula.Text = "GGG";
            // Escape restores the text of the committed formula.
            Press(formula, Keys.Escape);
            Assert.Equal("GG", formula.Text);
            Assert.Equal("GG", calculator.Result.Formula);

            // the focus leaving the control commits, too
            formula.Focus();
            formula.Text = "GGG";
            // Moving focus to the other text box commits the edit, without any key press.
            other.Focus();
            Assert.Equal("GGG", calculator.Result.Formula);
        }
    }

    [Fact]
    public void EditorRules()
    {
        var calculator = CalculationTests.Calculate("C6H12O6 + Na");
        using (var form = new Form())
        {
            form.Controls.Add((Control)calculator.CreateControl(Changeable.All, Rectangle.Empty, false, Color.White));
            form.Show();
            var formula = Find<ComboBox>(form, "formulaComboBox");
            var species = Find<ComboBox>(form, "speciesComboBox");
            var domain = Find<ComboBox>(form, "domainComboBox");
            var mass = Find<Label>(form, "massLabel");

            // an edit without a mass is not committed
            formula.Text = "Xx";
            Assert.Equal("", mass.Text);
            Assert.Contains("InvalidFormula", Find<Label>(form, "statusLabel").Text);
            Press(formula, Keys.Enter);
            Assert.Equal("C6H12O6", calculator.Result.Formula);

            // a formula readable both ways may be read as a peptide
            formula.Text = "C6H12O6";
            Assert.True(domain.Enabled);
            domain.SelectedItem = FormulaDomain.Peptide;
            Press(formula, Keys.Enter);
            Assert.Equal(FormulaDomain.Peptide, calculator.Result.FormulaDomain);
            Assert.Equal("+ Na", calculator.Result.GetSpecies(CultureInfo.InvariantCulture));

            // another polarity brings its default species
            Find<ComboBox>(form, "polarityComboBox").SelectedIndex = 1;
            Assert.Equal("- H", species.Text);
            Assert.Equal(new object[] { "", "- H", "+ Cl" }, species.Items.Cast<object>().Take(3));
        }
    }

    [Fact]
    public void CommittedValuesAreOfferedAgain()
    {
        using (var form = new Form())
        {
            // The first calculator commits a peptide with a species. A fresh calculator in the
            // second block then offers both values.
            var calculator = CalculationTests.Calculate("C6H12O6 + Na");
            form.Controls.Add((Control)calculator.CreateControl(Changeable.All, Rectangle.Empty, false, Color.White));
            form.Show();
            var formula = Find<ComboBox>(form, "formulaComboBox");
            formula.Text = "aa:GAG";
            Find<ComboBox>(form, "speciesComboBox").Text = "[2M + K]";
            Press(formula, Keys.Enter);
            Assert.Equal("aa:GAG [2M + K]", calculator.Result.GetFormulaWithDomainWithSpecies(CultureInfo.InvariantCulture));
        }

        using (var form = new Form())
        {
            var calculator = CalculationTests.Calculate("C6H12O6 + Na");
            form.Controls.Add((Control)calculator.CreateControl(Changeable.All, Rectangle.Empty, false, Color.White));
            form.Show();
            // The committed formula comes first in the list, so values are offered most recent
            // first.
            Assert.Equal("aa:GAG", Find<ComboBox>(form, "formulaComboBox").Items[0]);
            Assert.Contains("[2M + K]", Find<ComboBox>(form, "speciesComboBox").Items.Cast<object>());
        }
    }
}
