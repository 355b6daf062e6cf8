using System.Windows.Forms;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// What a host may do with an editor window or an embedded editor control.
    /// </summary>
    public interface IWindowAccess
    {
        object Tag { get; set; }

        /// <summary>
        /// True once the person has cancelled the editor; its values are then ignored.
        /// </summary>
        bool Canceled { get; set; }

        /// <summary>
        /// Occurs before the editor processes a dialog key such as Enter or Escape.
        /// </summary>
        event KeyEventHandler PreviewDialogKey;

        /// <summary>
        /// Closes the editor window, or disposes an embedded control.
        /// </summary>
        void Terminate();
    }
}
