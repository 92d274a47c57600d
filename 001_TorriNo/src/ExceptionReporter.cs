/*
 * Builds a fixed-size window centred on the screen. Its title is the application name with
 * version, and its body is a read-only, scrolling text box with the exception's full type name,
 * message, a blank line and the stack trace. An OK button docked below closes the window and is
 * also the Enter key's target.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorriNo
{
    /// <summary>
    /// The error report window: the exception's type, message and stack trace, and a button that
    /// closes it.
    /// </summary>
    class ExceptionReporter : Form
    {
        public ExceptionReporter(AppSettings appSettings, Exception ex)
        {
            this.Text = appSettings.ApplicationNameWithVersion;
            this.ClientSize = new Size(600, 400);
            this.StartPosition = FormStartPosition.CenterScreen;

            // Opis greške
            TextBox details = new TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.Dock = DockStyle.Fill;
            details.Text = ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;

            Button close = new Button();
            close.Text = "OK";
            close.Dock = DockStyle.Bottom;
            close.Click += (sender, e) => Close();

            // The text box is added first so that the bottom-docked button is laid out before it,
            // and the filling text box then takes only the space the button leaves.
            this.Controls.Add(details);
            this.Controls.Add(close);
            this.AcceptButton = close;
        }
    }
}
