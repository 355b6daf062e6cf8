/*
 * Hosts a formula editor control in a borderless popup or in a sizable tool window, shown modally
 * or modelessly. Each show method embeds the editor, sets the window style, positions the window
 * against a screen rectangle or point, initializes the editor with the changeable and background,
 * and then shows the form. In popup mode, AllowAutoHide makes focus loss, deactivation, an outside
 * click or an inactive non-client message hide the window. Hiding is turned into Close by
 * SetVisibleCore. Keys go first to PreviewDialogKey subscribers, and the stored callback runs once
 * the form has been shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Brimerel.MassCalculator
{
    public partial class FormulaEditor : Form, IWindowAccess
    {
        /// <summary>
        /// Stored by both ShowEditorDialog overloads and invoked from OnShown; ShowEditor never
        /// sets it.
        /// </summary>
        private WindowAccessCallback m_windowAccessCallback;

        /// <summary>
        /// Carries a zero WParam when the non-client area is being drawn as inactive.
        /// </summary>
        private const int WM_NCACTIVATE = 0x86;

        public FormulaEditor()
        {
            InitializeComponent();
        }

        // determines whether the form automatically hides itself
        // when it looses user focus.
        private bool AllowAutoHide
        {
            // Set to true only by the popup ShowEditorDialog overload; both tool window methods
            // set it to false.
            get;
            set;
        }

        /// <summary>
        /// Read when the window handle is created; only a borderless form gets a thin border, plus
        /// a drop shadow where the system supports one, so the popup stays visually separate from
        /// what lies beneath it.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parameters = base.CreateParams;
                if (FormBorderStyle == FormBorderStyle.None)
                {
                    parameters.Style |= 0x00800000; // WS_BORDER
                    // add drop shadow
                    if (OSFeature.IsPresent(SystemParameter.DropShadow))
                    {
                        parameters.ClassStyle |= 0x00020000; // CS_DROPSHADOW
                    }
                }
                return parameters;
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (AllowAutoHide)
            {
                Hide();
            }
            base.OnLostFocus(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            if (AllowAutoHide)
            {
                Hide();
            }
            base.OnDeactivate(e);
        }

        /// <summary>
        /// A top-level form's Bounds are in screen coordinates, so the client-relative click
        /// location is converted before the test.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (AllowAutoHide)
            {
                if (!Bounds.Contains(PointToScreen(e.Location)))
                {
                    Hide();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void WndProc(ref Message m)
        {
            // Catches deactivation at the non-client message level as well as through
            // OnDeactivate, and still passes the message on to the base.
            if (AllowAutoHide && m.Msg == WM_NCACTIVATE && m.WParam == IntPtr.Zero)
            {
                Hide();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Every hide, whether from Terminate or an auto-hide path, also closes the form, which
        /// ends a ShowDialog loop. Exceptions from Close are discarded so the hide itself still
        /// completes.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            base.SetVisibleCore(value);
            if (!value)
            {
                try
                {
                    Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Subscribers see the key first and Handled becomes the result. Setting SuppressKeyPress
        /// also sets Handled and skips base dialog-key handling, so for example Escape can be
        /// consumed without the form reacting to it.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            bool processed = false;
            var p = PreviewDialogKey;
            if (p != null)
            {
                KeyEventArgs args = new KeyEventArgs(keyData);
                p.Invoke(this, args);
                processed = args.Handled;
                if (!args.SuppressKeyPress)
                {
                    processed |= base.ProcessDialogKey(keyData);
                }
            }
            else
            {
                processed = base.ProcessDialogKey(keyData);
            }
            return processed;
        }

        /// <summary>
        /// Runs after Shown has been raised, with this form as the IWindowAccess; a throwing
        /// callback is ignored so the dialog stays open.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_windowAccessCallback != null)
            {
                try
                {
                    m_windowAccessCallback(this);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Let this popup window locate its position relative
        /// to the specified rectangle.
        /// </summary>
        /// <param name="formulaTextBox">
        /// Rectangle to locate this window relatively.
        /// </param>
        /// <param name="adjustFormulaOffset">
        /// true to synchronize the position of the embedded
        /// formula display and the specified <paramref name="formulaTextBox"/>;
        /// false to make the two edges (left) of this window
        /// and the specified rectangle aligned.
        /// </param>
        /// <remarks>
        /// If the window cannot located exactly per the parameters
        /// specified, it will adjust its position to keep tidiness.
        /// </remarks>
        private void SetPositionRelatedTo(Rectangle formulaTextBox, bool adjustFormulaOffset)
        {
            // Shifts the window so the formula area's text lines up with the text box. For
            // example, with box Left 400, formula area Left 320 and margin 3, Left grows by 77.
            // Width keeps the chrome around the formula area: Width 300 and formula width 260 give
            // 40 extra, and a box width of 180 gives 220, which is raised to the 250 minimum.
            if (adjustFormulaOffset)
            {
                Rectangle oldRectangle = RectangleToScreen(FormulaEditorControlMain.FormulaBounds);
                Left += (formulaTextBox.Left - oldRectangle.Left
                    - FormulaEditorControlMain.FormulaMargin.Left);
                int extraWidth = Width - oldRectangle.Width;
                Width = Math.Max(250, formulaTextBox.Width + extraWidth);
            }
            else
            {
                Left = formulaTextBox.Left;
            }
            // Clamps horizontally by first pulling back any overflow past the right edge and then
            // the left edge; when the window is wider than the working area, the left edge wins.
            Screen screen = Screen.FromRectangle(formulaTextBox);
            if (screen.WorkingArea.Right < Right)
            {
                Left -= (Right - screen.WorkingArea.Right);
            }
            Left = Math.Max(screen.WorkingArea.Left, Left);

            // Prefers below with a 2 px gap, then above with 1 px, then bottom-aligned but not
            // above the top. Example: working area bottom 1040, box spanning 880 to 900, Height
            // 200. Below needs 1102, so it does not fit, and the window lands at Top 679.
            if (formulaTextBox.Bottom + Height + 2 <= screen.WorkingArea.Bottom)
            {
                Top = formulaTextBox.Bottom + 2;
            }
            else if (formulaTextBox.Top - Height - 1 >= screen.WorkingArea.Top)
            {
                Top = formulaTextBox.Top - Height - 1;
            }
            else
            {
                Top = Math.Max(screen.WorkingArea.Top, screen.WorkingArea.Bottom - Height);
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(
    System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        internal FormulaEditorControl FormulaEditorControlMain
        {
            get;
            private set;
        }

        /// <summary>
        /// Embeds the specified editor control and dock it.
        /// </summary>
        /// <param name="editor">
        /// Editor control to embed.
        /// </param>
        private void Embed(FormulaEditorControl editor)
        {
            // The editor fills the client area and, with GrowAndShrink, drives the form's
            // preferred size.
            FormulaEditorControlMain = editor;
            editor.AutoSize = true;
            editor.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            editor.Dock = DockStyle.Fill;
            editor.Margin =  new Padding(0);
            editor.TabIndex = 0;
            Controls.Add(editor);
        }

        /// <summary>
        /// Shows a modal editor that looks like a popup window relative to
        /// the specified formula text box.
        /// </summary>
        /// <param name="background">
        /// The background color shared between this popup window and
        /// the associated formula text box.
        /// </param>
        internal void ShowEditorDialog(
            FormulaEditorControl editor,
            Changeable changeable,
            IWin32Window owner,
            Rectangle formulaTextBox,
            Color background,
            WindowAccessCallback callback)
        {
            // Popup mode: no chrome at all, with auto-hide turned on just before the modal loop
            // starts.
            m_windowAccessCallback = callback;

            Embed(editor);

            FormBorderStyle = FormBorderStyle.None;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            this.Text = "";
            this.Icon = null;
            ShowIcon = false;

            // Runs after Embed because it reads the embedded editor's formula bounds and margin.
            SetPositionRelatedTo(formulaTextBox, true);

            FormulaEditorControlMain.Initialize(changeable, background);
            AllowAutoHide = true;
            // Blocks until the form closes, which auto-hide causes through SetVisibleCore.
            ShowDialog(owner);
        }

        /// <summary>
        /// Shows a modal editor that looks like a tool window relative to
        /// the screen position.
        /// </summary>
        /// <param name="background">
        /// The background color shared between this tool window and
        /// the associated editor.
        /// </param>
        internal void ShowEditorDialog(
            FormulaEditorControl editor,
            Changeable changeable,
            IWin32Window owner,
            Point position,
            Color background,
            string title,
            Icon icon, WindowAccessCallback callback)
        {
            m_windowAccessCallback = callback;

            Embed(editor);

            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ControlBox = true;
            MaximizeBox = false;
            MinimizeBox = false;
            // Appears in the taskbar only when there is no owner window to group with.
            ShowInTaskbar = (owner == null);
            this.Text = title;
            this.Icon = icon;
            ShowIcon = icon != null;

            // Sizing before positioning lets the right-edge clamp use the real width; the
            // zero-size rectangle puts the point as both top and bottom.
            Size = PreferredSize;
            SetPositionRelatedTo(new Rectangle(position, Size.Empty), false);

            FormulaEditorControlMain.Initialize(changeable, background);
            AllowAutoHide = false;
            ShowDialog(owner);
        }

        internal void ShowEditor(
            FormulaEditorControl editor, 
            Changeable changeable,
            IWin32Window owner,
            Point position,
            Color background,
            string title,
            Icon icon)
        {
            // Taken before embedding and applied as client size, unlike the dialog overload, which
            // uses the form's PreferredSize.
            Size size = editor.PreferredSize;

            Embed(editor);

            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ControlBox = true;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = (owner == null);
            this.Text = title;
            this.Icon = icon;
            ShowIcon = icon != null;

            ClientSize = size;
            SetPositionRelatedTo(new Rectangle(position, Size.Empty), false);
            FormulaEditorControlMain.Initialize(changeable, background);
            AllowAutoHide = false;
            // Modeless, so this returns at once and no window access callback is invoked.
            Show(owner);
        }

        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public bool Canceled
        {
            get
            {
                // Returns false until an editor has been embedded; the setter likewise ignores
                // values until then.
                if (FormulaEditorControlMain == null)
                {
                    return false;
                }
                return FormulaEditorControlMain.Canceled;
            }
            set
            {
                if (FormulaEditorControlMain != null)
                {
                    FormulaEditorControlMain.Canceled = value;
                }
            }
        }

        /// <summary>
        /// Occurs before the associated editor processes a key
        /// message.
        /// </summary>
        public event KeyEventHandler PreviewDialogKey;

        /// <summary>
        /// Hides the form, and SetVisibleCore then closes it.
        /// </summary>
        public void Terminate()
        {
            Hide();
        }

        #region IWindowAccess Members

        /// <summary>
        /// Maps the interface's Tag onto the form's own Tag, so both views share one value.
        /// </summary>
        object IWindowAccess.Tag
        {
            get
            {
                return this.Tag;
            }
            set
            {
                this.Tag = value;
            }
        }

        #endregion
    }
}
