using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// Edits formula, species, charge, polarity and domain, and shows the mass of every edit at
    /// once. Edits go to the Validator only; a commit hands them on through ValuesChanged.
    /// </summary>
    public partial class FormulaEditorControl : UserControl, IWindowAccess
    {
        private Changeable m_changeable;
        private AnalysisResult m_lastResult;
        // true while values are filled in by code, so that no edit is seen
        private bool m_updating;
        // true once the person has edited the values shown last
        private bool m_edited;
        // true after the formula was edited, so that the domain is detected anew
        private bool m_detectDomain;

        public FormulaEditorControl()
        {
            InitializeComponent();
        }

        internal event EventHandler ValuesChanged;

        internal int MaxCharge { get; set; }

        /// <summary>
        /// A clone of the host's calculator, so that a preview never changes the host's Result.
        /// </summary>
        internal MassCalculator Validator { get; set; }

        /// <summary>
        /// The values of the last commit.
        /// </summary>
        internal AnalysisResult UserValues { get; private set; }

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool Canceled { get; set; }

        internal Rectangle FormulaBounds => formulaComboBox.Bounds;

        internal Padding FormulaMargin => formulaComboBox.Margin;

        /// <summary>
        /// Occurs before the editor processes a key message.
        /// </summary>
        public event KeyEventHandler PreviewDialogKey;

        Polarity SelectedPolarity => polarityComboBox.SelectedIndex == 1 ? Polarity.Negative : Polarity.Positive;

        bool CanChange(Changeable value)
        {
            return (m_changeable & value) == value;
        }

        void Update(Action action)
        {
            m_updating = true;
            try
            {
                action();
            }
            finally
            {
                m_updating = false;
            }
        }

        internal void Initialize(Changeable changeable, Color background)
        {
            m_changeable = changeable;
            BackColor = background;
            formulaComboBox.Enabled = CanChange(Changeable.Formula);
            speciesComboBox.Enabled = CanChange(Changeable.Species);
            chargeNumericUpDown.Enabled = CanChange(Changeable.Charge) && MaxCharge > 0;
            polarityComboBox.Enabled = CanChange(Changeable.Polarity);
            ShowOutputs(m_lastResult);
        }

        /// <summary>
        /// Fills every value and output from result without raising ValuesChanged.
        /// </summary>
        internal void UpdateValuesFromResult(AnalysisResult result)
        {
            m_lastResult = result;
            m_edited = false;
            m_detectDomain = false;
            Update(() =>
            {
                formulaComboBox.Items.Clear();
                formulaComboBox.Items.AddRange(StringRepository.Formulas);
                formulaComboBox.Text = result.Formula ?? "";
                polarityComboBox.SelectedIndex = result.Polarity == Polarity.Negative ? 1 : 0;
                FillSpeciesList();
                speciesComboBox.Text = result.GetSpecies(CultureInfo.CurrentCulture);
                // 0 and fixed when no charge is allowed, else 1 to MaxCharge
                chargeNumericUpDown.Minimum = Math.Min(1, MaxCharge);
                chargeNumericUpDown.Maximum = MaxCharge;
                chargeNumericUpDown.Value = Math.Max(chargeNumericUpDown.Minimum, Math.Min(MaxCharge, result.Charge ?? 1));
            });
            ShowOutputs(result);
        }

        /// <summary>
        /// The standard species of the chosen polarity, then the recent ones.
        /// </summary>
        void FillSpeciesList()
        {
            Validator.GetStandardSpeciesStrings(out var positive, out var negative);
            speciesComboBox.Items.Clear();
            speciesComboBox.Items.AddRange((SelectedPolarity == Polarity.Positive ? positive : negative).Concat(StringRepository.Species).Distinct().ToArray<object>());
        }

        void ShowOutputs(AnalysisResult result)
        {
            var culture = CultureInfo.CurrentCulture;
            massLabel.Text = result.Mass.HasValue ? "Mass " + result.Mass.Value.ToString("F5", culture) : "";
            massOverZLabel.Text = result.MassOverZ.HasValue ? "m/z " + result.MassOverZ.Value.ToString("F5", culture) : "";
            compositionLabel.Text = result.Composition ?? "";
            statusLabel.Text = result.Code == ResultCode.OK ? "" : result.Code.ToString();
            Update(() => domainComboBox.SelectedIndex = result.FormulaDomain.HasValue ? domainComboBox.Items.IndexOf(result.FormulaDomain.Value) : -1);
            domainComboBox.Enabled = CanChange(Changeable.Formula) && result.FormulaDomainNeeded;
        }

        void Values_Edited(object sender, EventArgs e)
        {
            if (m_updating)
            {
                return;
            }

            if (sender == formulaComboBox || sender == domainComboBox)
            {
                m_detectDomain = sender == formulaComboBox;
            }
            else if (sender == polarityComboBox)
            {
                // The species lists differ by polarity, so the species becomes the new one's default.
                Update(() =>
                {
                    FillSpeciesList();
                    speciesComboBox.Text = Validator.InstanceData.GetDefaultSpecies(SelectedPolarity == Polarity.Positive);
                });
            }

            m_edited = true;
            Validator.Setup(formulaComboBox.Text, speciesComboBox.Text, (int)chargeNumericUpDown.Value, SelectedPolarity,
                m_detectDomain ? default(FormulaDomain?) : domainComboBox.SelectedItem as FormulaDomain?,
                CultureInfo.CurrentCulture, MaxCharge);
            ShowOutputs(Validator.Result);
        }

        /// <summary>
        /// Hands an edit with a mass on through ValuesChanged and keeps it as a recent entry.
        /// Returns false while an edit without a mass waits to be corrected.
        /// </summary>
        bool Commit()
        {
            if (m_edited && !Canceled)
            {
                var result = Validator.Result;
                if (!result.Mass.HasValue)
                {
                    return false;
                }

                m_edited = false;
                StringRepository.Formulas = ToFront(StringRepository.Formulas, result.GetFormulaWithDomain(CultureInfo.CurrentCulture));
                StringRepository.Species = ToFront(StringRepository.Species, result.GetSpecies(CultureInfo.CurrentCulture));
                UserValues = result;
                ValuesChanged?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        static string[] ToFront(string[] list, string item)
        {
            return new[] { item }.Concat(list.Where(n => n != item)).ToArray();
        }

        protected override void OnLeave(EventArgs e)
        {
            Commit();
            base.OnLeave(e);
        }

        /// <summary>
        /// Listeners see the key first, as with FormulaEditor. Then the window's own handling
        /// runs, and after it Enter commits and Escape cancels.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            KeyEventArgs args = new KeyEventArgs(keyData);
            PreviewDialogKey?.Invoke(this, args);
            bool processed = args.Handled;
            if (!args.SuppressKeyPress)
            {
                processed |= base.ProcessDialogKey(keyData) || ProcessEditorKey(keyData);
            }
            return processed;
        }

        bool ProcessEditorKey(Keys keyData)
        {
            var editor = Parent as FormulaEditor;
            switch (keyData)
            {
                case Keys.Enter:
                    if (Commit() && editor != null)
                    {
                        editor.Terminate();
                    }
                    return true;

                case Keys.Escape:
                    // An embedded control has no window to close; it shows the last result again.
                    if (editor != null)
                    {
                        Canceled = true;
                        editor.Terminate();
                    }
                    else
                    {
                        UpdateValuesFromResult(m_lastResult);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the FormulaEditor that holds this control, or disposes an embedded one.
        /// </summary>
        public void Terminate()
        {
            if (Parent is FormulaEditor editor)
            {
                editor.Terminate();
            }
            else
            {
                Dispose();
            }
        }
    }
}
