/*
 * Builds one window in code with a signature pad above a path box and Save and Clear buttons, and
 * runs it until closed. The buttons call the pad's Save and Clear, and the Save button passes
 * whatever the path box holds at the time of the click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// A form hosting the signature pad, with a path box and Save and Clear buttons.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms expects the UI thread to be a single-threaded COM apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "Signature";
            form.ClientSize = new Size(320, 240);

            SignatureCapture.SignatureCapture pad = new SignatureCapture.SignatureCapture();
            pad.Location = new Point(8, 8);
            pad.Size = new Size(304, 190);
            // Anchored on all four sides, the pad stretches with the form, so resizing the window
            // also resizes the pad.
            pad.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            TextBox path = new TextBox();
            path.Text = "signature.gif";
            path.SetBounds(8, 208, 144, 24);
            path.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button save = new Button();
            save.Text = "Save";
            save.SetBounds(160, 206, 72, 26);
            save.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // The path is read when Save is clicked, so edits made in the box after startup are
            // used.
            save.Click += (s, e) => pad.Save(path.Text);

            Button clear = new Button();
            clear.Text = "Clear";
            clear.SetBounds(240, 206, 72, 26);
            clear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            clear.Click += (s, e) => pad.Clear();

            form.Controls.AddRange(new Control[] { pad, path, save, clear });
            Application.Run(form);
        }
    }
}
