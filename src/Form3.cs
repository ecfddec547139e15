/*
 * Runs the external fitting program on a project folder from a small fixed-size dialog and reports
 * the outcome in a status line. The constructor builds the four controls in code and wires the two
 * buttons. Start launches the program with the folder as its only argument and blocks until it
 * exits. It then judges success solely by whether both fitted files named by Form1 now exist in
 * that folder. Close only closes the dialog; reading the fitted files is left to the caller.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Control_Panel_X_TEX
{
    /// <summary>
    /// The fit window. The fitting itself is a separate computing program that gets the project
    /// folder as its one argument and writes the fitted files into it.
    /// </summary>
    public class Form3 : Form
    {
        /// <summary>
        /// A bare file name, so Process.Start resolves it from the working directory or search path
        /// rather than from a fixed location.
        /// </summary>
        private const string FitExeName = "x_tex_fit.exe";

        private string projectDir;
        private Label label_folder;
        private Button button_start;
        private Label label_status;
        private Button button_close;

        public Form3(string projectDir)
        {
            this.projectDir = projectDir;
            // label_folder is added first, so it is Controls[0], which the fit test reads to check
            // the folder shown.
            label_folder = new Label { Location = new Point(12, 12), Size = new Size(400, 20), Text = "Project folder: " + projectDir };
            button_start = new Button { Location = new Point(12, 40), Size = new Size(100, 25), Text = "Start" };
            label_status = new Label { Location = new Point(12, 75), Size = new Size(400, 20), Text = "Press Start to fit the texture components." };
            button_close = new Button { Location = new Point(312, 105), Size = new Size(100, 25), Text = "Close" };
            button_start.Click += new EventHandler(button_start_Click);
            button_close.Click += new EventHandler(button_close_Click);
            Controls.AddRange(new Control[] { label_folder, button_start, label_status, button_close });
            ClientSize = new Size(424, 142);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Fit";
        }

        private void button_start_Click(object sender, EventArgs e)
        {
            try
            {
                // The panel waits for the fitting program, so the fitted files are there when the
                // status line is written.
                Process fit = new Process { StartInfo = { FileName = FitExeName, Arguments = projectDir } };
                fit.Start();
                // WaitForExit blocks the UI thread, so the dialog neither repaints nor responds
                // until the program ends; the exit code is never read.
                fit.WaitForExit();
                // The paths are built by plain concatenation, so projectDir and Form1's names must
                // supply the separator between them. With a projectDir such as
                // "Projects/test_fit", Form1's names must begin with one for the check to find the
                // files.
                if (File.Exists(projectDir + Form1.fit_temp_data) && File.Exists(projectDir + Form1.fit_texture_data))
                {
                    label_status.Text = "Fit finished: the fitted files exist. Close, then Update.";
                }
                else
                {
                    label_status.Text = "Fit failed: the fitted files do not exist.";
                }
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show("Warning!\nAn error occurred when opening x_tex_fit.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_fit.exe\n" + ex.Message, "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void button_close_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
