/*
 * Drives the panel's jobs end to end through its real event handlers. Each test opens Form1 as the
 * program does, then types into and clicks its private controls through Panel's reflection
 * helpers. A Dialogs instance answers and records every message box or secondary window. The
 * assertions check the visible fields, the component list and, for jobs that save, the files left
 * in the project folder under Projects. Dialogs is created before the form, so its timer is
 * already running when a handler shows a box, and each test deletes the project folders it makes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Control_Panel_X_TEX;
using Xunit;

/// <summary>One test a job of the panel, each run through Form1's own handlers.</summary>
public class JobsTests
{
    [Fact]
    public void StartShowsEveryGroupWithTheMaterialList()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            // Starting the panel must show no message box at all.
            Assert.Equal("", dialogs.All);
            Control[] controls = form.Controls.Cast<Control>().ToArray();
            // Form.Controls holds only direct children, so this counts the top-level controls, not
            // the ones nested inside them.
            Assert.Equal(138, controls.Length);
            Assert.True(form.Width <= 1280 && form.Height <= 800);
            foreach (Control a in controls)
            {
                Assert.True(a.Visible, a.Name);
                Assert.True(form.ClientRectangle.Contains(a.Bounds), a.Text);
                // This compares every pair of controls, so no two controls may overlap anywhere on
                // the form.
                Assert.DoesNotContain(controls, b => b != a && b.Bounds.IntersectsWith(a.Bounds));
            }
            // The material combo must list the lines of the material file in the same order.
            Assert.Equal(File.ReadAllLines("Materials_Data/x_tex_material_list.dat"),
                         Panel.Get<ComboBox>(form, "comboBox_material").Items.Cast<string>());
            Assert.Equal("0", Panel.Text(form, "textBox_num_text"));
            Assert.Equal("1", Panel.Text(form, "textBox_free_f"));
            Assert.False(Panel.Get<Button>(form, "button_plot_pole").Enabled);
        }
    }

    [Fact]
    public void AddShowsTheComponentAndTakesItsFractionFromTheFreeOne()
    {
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.3", "12.5");
            Assert.Equal("1", Panel.Text(form, "textBox_num_text"));
            // The free random fraction is what the components leave of 1: 1 - 0.3 = 0.7.
            Assert.Equal("0.7", Panel.Text(form, "textBox_free_f"));
            ListBox list = Panel.Get<ListBox>(form, "listBox_texture");
            Assert.Equal(new[] { "texture comp. #1", "fraction \t =  0.3", "phi_1 \t =  12.5" }, list.Items.Cast<string>().Take(3));
            Assert.True(Panel.Get<Button>(form, "button_scan").Enabled);
        }
    }

    [Fact]
    public void EditFillsTheFieldsOfTheChosenComponentAndChangesIt()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.3", "10");
            Panel.AddComponent(form, "0.2", "20");
            // Setting the index loads that component back into the entry fields, which the next
            // two asserts check.
            Panel.Get<NumericUpDown>(form, "numericUpDown_edit").Value = 1;
            Assert.Equal("0.3", Panel.Text(form, "textBox_fraction"));
            Assert.Equal("10", Panel.Text(form, "textBox_alpha"));
            Panel.Type(form, "textBox_fraction", "0.5");
            Panel.Click(form, "button_edit");
            Assert.Equal("fraction \t =  0.5", Panel.Get<ListBox>(form, "listBox_texture").Items[1]);
            // After the edit the components are 0.5 and 0.2, so the free fraction is 1 - 0.5 - 0.2
            // = 0.3.
            Assert.Equal("0.3", Panel.Text(form, "textBox_free_f"));
            // One past the last component snaps back to the last one.
            Panel.Get<NumericUpDown>(form, "numericUpDown_edit").Value = 3;
            Assert.Equal(2, Panel.Get<NumericUpDown>(form, "numericUpDown_edit").Value);
            Assert.StartsWith("Error: Wrong Edit index: 3", dialogs.All);
        }
    }

    [Fact]
    public void RemoveDropsTheLastComponentAndRecomputesTheFreeFraction()
    {
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.3");
            Panel.AddComponent(form, "0.2");
            Panel.Click(form, "button_remove");
            Assert.Equal("1", Panel.Text(form, "textBox_num_text"));
            Assert.Equal("0.7", Panel.Text(form, "textBox_free_f"));
            // The one remaining component takes eight lines of the list.
            Assert.Equal(8, Panel.Get<ListBox>(form, "listBox_texture").Items.Count);
            Panel.Click(form, "button_remove");
            Assert.Equal("1", Panel.Text(form, "textBox_free_f"));
            // With no component left, Remove is disabled and the free fraction is back at 1.
            Assert.False(Panel.Get<Button>(form, "button_remove").Enabled);
        }
    }

    [Fact]
    public void ClearDropsEveryComponentOnceTheUserSaysYes()
    {
        using (Dialogs dialogs = new Dialogs(DialogResult.Yes))
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.3");
            Panel.AddComponent(form, "0.2");
            Panel.Click(form, "button_clear");
            // Clear asks first; Dialogs answers Yes, so the list is emptied.
            Assert.Contains("Are you sure you want to delete all texture items?", dialogs.All);
            Assert.Empty(Panel.Get<ListBox>(form, "listBox_texture").Items);
            Assert.Equal("0", Panel.Text(form, "textBox_num_text"));
            Assert.Equal("1", Panel.Text(form, "textBox_free_f"));
            Assert.False(Panel.Get<Button>(form, "button_plot_pole").Enabled);
        }
    }

    [Fact]
    public void WrongFieldsTurnPinkOnLeaveAndOnTheActionButtons()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.FilledProject("test_pink"))
        {
            TextBox k = Panel.Get<TextBox>(form, "textBox_scan_k");
            k.Text = "x";
            // Validation runs on Leave, so the test raises Leave directly instead of moving focus.
            Panel.Raise(k, "OnLeave", EventArgs.Empty);
            Assert.Equal(Color.LightPink, k.BackColor);
            k.Text = "1";
            Panel.Raise(k, "OnLeave", EventArgs.Empty);
            Assert.Equal(Color.White, k.BackColor);

            // Three bad values: a fractional resolution, an empty max 2theta and a negative
            // rotation step.
            Panel.Type(form, "textBox_resolution", "1.5", "textBox_max2th", "", "textBox_delta_rot", "-1");
            Panel.Click(form, "button_plot_pole");
            Panel.Click(form, "button_plot_pattern");
            Panel.Click(form, "button_scan");
            Assert.Equal(Color.LightPink, Panel.Get<TextBox>(form, "textBox_resolution").BackColor);
            // The test expects min 2theta to turn pink as well, although only max 2theta was
            // emptied.
            Assert.Equal(Color.LightPink, Panel.Get<TextBox>(form, "textBox_min2th").BackColor);
            Assert.Equal(Color.LightPink, Panel.Get<TextBox>(form, "textBox_delta_rot").BackColor);
            // Each of the three buttons refuses once with the same message.
            Assert.Equal(3, dialogs.Shown.Count(s => s.EndsWith("Empty field or wrong value!")));
            // A refused job saves nothing, so the project folder is never created.
            Assert.False(Directory.Exists(Panel.Folder("test_pink")));
        }
    }

    [Fact]
    public void OpenStartsInProjectsAndReadsEveryFieldBack()
    {
        string[] fields;
        using (Dialogs saved = new Dialogs())
        using (Form1 form = Panel.FilledProject("test_open"))
        {
            Panel.Get<CheckBox>(form, "checkBox_plot_band").Checked = true;
            // Outside cake mode the scan's phi range is saved as 0.
            Panel.Type(form, "textBox_scan_min_phi", "0", "textBox_scan_max_phi", "0");
            fields = Fields(form);
            // Exit saves the project, which the second block then opens.
            Panel.Click(form, "button_exit");
        }
        string start = null;
        Action<Form> pick = dialog =>
        {
            // The open dialog is reached through private fields of the platform's file dialog
            // form, looked up by name, so these names depend on that implementation.
            object files = Panel.Get<object>(dialog, "owner");
            start = Panel.Get<string>(files, "initialDirectory");
            // Typing a full path and pressing the dialog's own button picks the file as a user
            // would.
            Panel.Get<ComboBox>(files, "fileNameComboBox").Text = Path.Combine(Panel.Folder("test_open"), "Cu.xtex");
            Panel.Get<Button>(files, "openSaveButton").PerformClick();
        };
        using (Dialogs dialogs = new Dialogs(DialogResult.OK, pick))
        using (Form1 form = Panel.Start())
        {
            // The hkl list of the opened project replaces what the box held.
            Panel.Type(form, "textBox_hkl", "311\r\n");
            Panel.Click(form, "button_open");
            // The file dialog must start in the Projects folder under the run folder.
            Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "Projects"), start);
            Assert.StartsWith("Project: Filename:\nCu.xtex\n\nDirectory:\ntest_open", dialogs.All);
            Assert.Equal(fields, Fields(form));
            Assert.True(Panel.Get<CheckBox>(form, "checkBox_plot_band").Checked);
            Assert.True(Panel.Get<Button>(form, "button_edit").Enabled);
        }
        Panel.Delete("test_open");
    }

    static string[] Fields(Form1 form)
    {
        // The entry fields of a component are not saved: the component list is.
        string[] entry = { "textBox_fraction", "textBox_alpha", "textBox_beta", "textBox_gamma", "textBox_FWHM", "comboBox_measured", "comboBox_fiber_ax" };
        // GetFields returns the fields in the same order on both calls within one process, so the
        // two arrays can be compared element by element.
        return typeof(Form1).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Where(f => (f.FieldType == typeof(TextBox) || f.FieldType == typeof(ComboBox) || f.FieldType == typeof(ListBox)) && !entry.Contains(f.Name))
            .Select(f => f.GetValue(form)).Cast<Control>()
            .Select(c => c.Text + (c is ListBox ? string.Join("|", ((ListBox)c).Items.Cast<string>()) : "")).ToArray();
    }

    [Fact]
    public void ExitSavesTheProjectAndCloses()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.FilledProject("test_exit"))
        {
            Panel.Click(form, "button_exit");
            // The message caption is "save"; the form must be disposed afterwards.
            Assert.Equal("save: Project saved to\n\nProject\\test_exit", dialogs.All);
            Assert.True(form.IsDisposed);
            Assert.Equal(new[] { "Cu.xtex", "x_tex_experimental_data.dat", "x_tex_hkl_data.dat", "x_tex_plot_data.dat",
                                 "x_tex_pole_figure_data.dat", "x_tex_scan_data.dat", "x_tex_temp.dat", "x_tex_texture_data.dat" },
                         Directory.GetFiles(Panel.Folder("test_exit")).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }
        Panel.Delete("test_exit");
    }

    [Fact]
    public void HelpFindsItsFileAndHandsItOn()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            Panel.Click(form, "button_help");
            // The help file must be found in the run folder before the panel tries to open it.
            Assert.DoesNotContain("does not exist", dialogs.All);
            // Mono cannot open a document with its program, so the code's own warning shows.
            Assert.StartsWith("Error when opening: Warning!\nError when opening: Help/X-TEX-Help.pdf", dialogs.All);
        }
    }

    [Fact]
    public void TipsShowAndTurnOff()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            ToolTip tips = Panel.Get<ToolTip>(form, "toolTip_for_labels");
            Assert.Equal("x_tex_plot_data.dat: min 2theta [deg]", tips.GetToolTip(Panel.Get<Label>(form, "label1")));
            Panel.Get<CheckBox>(form, "checkBox_tooltips").Checked = false;
            // Unchecking the box turns the whole ToolTip off rather than clearing its texts.
            Assert.False(tips.Active);
            Panel.Get<CheckBox>(form, "checkBox_tooltips").Checked = true;
            Assert.True(tips.Active);

            Panel.Raise(Panel.Get<Label>(form, "label_f"), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
            Panel.Type(form, "textBox_project", "a long project name");
            Panel.Raise(Panel.Get<TextBox>(form, "textBox_project"), "OnMouseHover", EventArgs.Empty);
            // A click on a label and a hover over the project box must raise no message box.
            Assert.Equal("", dialogs.All);
        }
    }

    [Fact]
    public void EnterMovesToTheNextField()
    {
        // Tab moves focus only inside a message loop, so the keys are pressed from a timer while
        // the panel runs modally.
        Control focused = null;
        int tick = 0;
        // The timer is the WinForms one, so its ticks run on the UI thread inside the modal loop
        // of ShowDialog.
        using (Form1 form = new Form1())
        using (Timer timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                // Waiting until the second tick lets the dialog finish showing before the key is
                // sent.
                if (++tick == 2)
                {
                    Panel.Get<TextBox>(form, "textBox_fraction").Focus();
                    // OnKeyDown is invoked on the form, not on the text box, so the form's own key
                    // handling must move the focus.
                    typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(form, new object[] { new KeyEventArgs(Keys.Return) });
                }
                // The two ticks after the key give the loop time to carry out the focus change
                // before it is read.
                if (tick == 4)
                {
                    focused = form.ActiveControl;
                    form.Close();
                }
            };
            timer.Start();
            form.ShowDialog();
            // Return in the fraction field must move focus to the next field, phi_1.
            Assert.Same(Panel.Get<TextBox>(form, "textBox_alpha"), focused);
        }
    }

    [Fact]
    public void FitOpensTheFitWindowForTheProject()
    {
        string shown = null;
        // The fit window is modal, so the Dialogs action receives it; Controls[0] is its folder
        // label.
        using (Dialogs dialogs = new Dialogs(DialogResult.OK, fit => { shown = fit.GetType().Name + " " + fit.Controls[0].Text; fit.Close(); }))
        using (Form1 form = Panel.FilledProject("test_fit"))
        {
            Panel.Click(form, "button_fit");
            Assert.Equal("Form3 Project folder: Projects/test_fit", shown);
            // Fit saves the project before opening the window, so the temp file must already be
            // there.
            Assert.True(File.Exists(Panel.Folder("test_fit") + "/x_tex_temp.dat"));
            // After the fit window closes, Update becomes available for taking the fitted
            // components.
            Assert.True(Panel.Get<Button>(form, "button_update").Enabled);
        }
        Panel.Delete("test_fit");
    }
}
