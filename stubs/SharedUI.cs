// Stand-in for the host application's shared UI (Cyrofen.GoldenGate.SharedUI), which is not part of this
// project: the message box, asking through WPF's own MessageBox.
using System.Windows;

namespace Cyrofen.GoldenGate.SharedUI
{
    /// <summary>
    /// Asks the user a question.
    /// </summary>
    public interface IMessageBox
    {
        /// <summary>
        /// Shows a message with buttons and waits for the answer.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="button">The buttons to show.</param>
        /// <returns>The button the user chose.</returns>
        MessageBoxResult Show(string message, MessageBoxButton button);
    }

    /// <summary>
    /// The host's message box, shown by WPF.
    /// </summary>
    public class HostMessageBox : IMessageBox
    {
        /// <summary>
        /// Shows a message with buttons and waits for the answer.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="button">The buttons to show.</param>
        /// <returns>The button the user chose.</returns>
        public MessageBoxResult Show(string message, MessageBoxButton button)
        {
            return MessageBox.Show(message, string.Empty, button);
        }
    }
}
