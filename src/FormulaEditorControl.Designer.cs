namespace Brimerel.MassCalculator
{
    partial class FormulaEditorControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.formulaComboBox = new System.Windows.Forms.ComboBox();
            this.speciesComboBox = new System.Windows.Forms.ComboBox();
            this.chargeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.polarityComboBox = new System.Windows.Forms.ComboBox();
            this.domainComboBox = new System.Windows.Forms.ComboBox();
            this.massLabel = new System.Windows.Forms.Label();
            this.massOverZLabel = new System.Windows.Forms.Label();
            this.compositionLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.chargeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // formulaComboBox
            // 
            this.formulaComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.formulaComboBox.Location = new System.Drawing.Point(3, 3);
            this.formulaComboBox.Name = "formulaComboBox";
            this.formulaComboBox.Size = new System.Drawing.Size(244, 21);
            this.formulaComboBox.TabIndex = 0;
            this.formulaComboBox.TextChanged += new System.EventHandler(this.Values_Edited);
            // 
            // speciesComboBox
            // 
            this.speciesComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.speciesComboBox.Location = new System.Drawing.Point(3, 28);
            this.speciesComboBox.Name = "speciesComboBox";
            this.speciesComboBox.Size = new System.Drawing.Size(94, 21);
            this.speciesComboBox.TabIndex = 1;
            this.speciesComboBox.TextChanged += new System.EventHandler(this.Values_Edited);
            // 
            // chargeNumericUpDown
            // 
            this.chargeNumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chargeNumericUpDown.Location = new System.Drawing.Point(100, 28);
            this.chargeNumericUpDown.Name = "chargeNumericUpDown";
            this.chargeNumericUpDown.Size = new System.Drawing.Size(40, 20);
            this.chargeNumericUpDown.TabIndex = 2;
            this.chargeNumericUpDown.ValueChanged += new System.EventHandler(this.Values_Edited);
            // 
            // polarityComboBox
            // 
            this.polarityComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.polarityComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.polarityComboBox.Items.AddRange(new object[] {
            "+",
            "-"});
            this.polarityComboBox.Location = new System.Drawing.Point(143, 28);
            this.polarityComboBox.Name = "polarityComboBox";
            this.polarityComboBox.Size = new System.Drawing.Size(32, 21);
            this.polarityComboBox.TabIndex = 3;
            this.polarityComboBox.SelectedIndexChanged += new System.EventHandler(this.Values_Edited);
            // 
            // domainComboBox
            // 
            this.domainComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.domainComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.domainComboBox.Items.AddRange(new object[] {
            Brimerel.MassCalculator.FormulaDomain.Chemical,
            Brimerel.MassCalculator.FormulaDomain.Peptide});
            this.domainComboBox.Location = new System.Drawing.Point(178, 28);
            this.domainComboBox.Name = "domainComboBox";
            this.domainComboBox.Size = new System.Drawing.Size(69, 21);
            this.domainComboBox.TabIndex = 4;
            this.domainComboBox.SelectedIndexChanged += new System.EventHandler(this.Values_Edited);
            // 
            // massLabel
            // 
            this.massLabel.AutoEllipsis = true;
            this.massLabel.Location = new System.Drawing.Point(3, 53);
            this.massLabel.Name = "massLabel";
            this.massLabel.Size = new System.Drawing.Size(120, 13);
            this.massLabel.TabIndex = 5;
            // 
            // massOverZLabel
            // 
            this.massOverZLabel.AutoEllipsis = true;
            this.massOverZLabel.Location = new System.Drawing.Point(126, 53);
            this.massOverZLabel.Name = "massOverZLabel";
            this.massOverZLabel.Size = new System.Drawing.Size(121, 13);
            this.massOverZLabel.TabIndex = 6;
            // 
            // compositionLabel
            // 
            this.compositionLabel.AutoEllipsis = true;
            this.compositionLabel.Location = new System.Drawing.Point(3, 67);
            this.compositionLabel.Name = "compositionLabel";
            this.compositionLabel.Size = new System.Drawing.Size(120, 13);
            this.compositionLabel.TabIndex = 7;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoEllipsis = true;
            this.statusLabel.ForeColor = System.Drawing.Color.DarkRed;
            this.statusLabel.Location = new System.Drawing.Point(126, 67);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(121, 13);
            this.statusLabel.TabIndex = 8;
            // 
            // FormulaEditorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formulaComboBox);
            this.Controls.Add(this.speciesComboBox);
            this.Controls.Add(this.chargeNumericUpDown);
            this.Controls.Add(this.polarityComboBox);
            this.Controls.Add(this.domainComboBox);
            this.Controls.Add(this.massLabel);
            this.Controls.Add(this.massOverZLabel);
            this.Controls.Add(this.compositionLabel);
            this.Controls.Add(this.statusLabel);
            this.Name = "FormulaEditorControl";
            this.Size = new System.Drawing.Size(250, 80);
            ((System.ComponentModel.ISupportInitialize)(this.chargeNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox formulaComboBox;
        private System.Windows.Forms.ComboBox speciesComboBox;
        private System.Windows.Forms.NumericUpDown chargeNumericUpDown;
        private System.Windows.Forms.ComboBox polarityComboBox;
        private System.Windows.Forms.ComboBox domainComboBox;
        private System.Windows.Forms.Label massLabel;
        private System.Windows.Forms.Label massOverZLabel;
        private System.Windows.Forms.Label compositionLabel;
        private System.Windows.Forms.Label statusLabel;
    }
}
