/*
 * Checks the buttons that save a valid project and start a computing program on its folder, and
 * the ones that refuse on a bad field. Run clicks a button on a freshly filled project and waits
 * for every started program to exit. It then requires that no message appeared and that exactly
 * the eight saved files exist, and returns the plot request file before deleting the folder. The
 * fit-and-update test runs the real fitting program through the fit window and checks that Update
 * takes its result and Undo brings the earlier components back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Control_Panel_X_TEX;
using Xunit;

/// <summary>The buttons that save the project and start a computing program on its folder.</summary>
public class ProgramsTests
{
    /// <summary>
    /// These names are in ordinal order, which the sorted file listing is compared against.
    /// </summary>
    static readonly string[] Saved = { "Cu.xtex", "x_tex_experimental_data.dat", "x_tex_hkl_data.dat", "x_tex_plot_data.dat",
                                       "x_tex_pole_figure_data.dat", "x_tex_scan_data.dat", "x_tex_temp.dat", "x_tex_texture_data.dat" };

    /// <summary>Clicks the button on a valid project: the files are saved and no message shows.</summary>
    static string[] Run(string button, string project)
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.FilledProject(project))
        {
            Panel.Click(form, button);
            // Waiting for the started program keeps it from still writing into the folder when the
            // folder is deleted below.
            Panel.WaitForPrograms(project);
            Assert.Equal("", dialogs.All);
            Assert.Equal(Saved, Directory.GetFiles(Panel.Folder(project)).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
            // The plot file is read before the folder is deleted so that callers can inspect the
            // saved request.
            string[] plot = File.ReadAllLines(Path.Combine(Panel.Folder(project), "x_tex_plot_data.dat"));
            Panel.Delete(project);
            return plot;
        }
    }

    [Fact]
    public void PlotPoleFigureSavesAndStartsItsProgram()
    {
        Run("button_plot_pole", "test_pole");
    }

    [Fact]
    public void PlotDetectorSavesA2DImageRequest()
    {
        // The detector button saves the same request as the pattern button, with the 1D flag set
        // to n.
        Assert.Contains("plot 1D pattern = n", Run("button_plot_detector", "test_detector"));
    }

    [Fact]
    public void PlotPatternSavesA1DPatternRequest()
    {
        Assert.Contains("plot 1D pattern = y", Run("button_plot_pattern", "test_pattern"));
    }

    [Fact]
    public void ScanSavesAndStartsItsProgram()
    {
        Run("button_scan", "test_scan");
    }

    [Fact]
    public void TaylorSavesAndStartsItsProgram()
    {
        Run("button_Taylor", "test_taylor");
    }

    [Theory]
    [InlineData("button_Taylor", "comboBox_material", "")]
    [InlineData("button_plot_detector", "textBox_range", "-1")]
    public void AProgramStopsOnAWrongField(string button, string field, string value)
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.FilledProject("test_wrong_field"))
        {
            Panel.Type(form, field, value);
            Panel.Click(form, button);
            Assert.Equal("Error: Empty field or wrong value!", dialogs.All);
            Assert.Equal(System.Drawing.Color.LightPink, Panel.Get<Control>(form, field).BackColor);
            // Validation stops the job before saving, so no folder appears.
            Assert.False(Directory.Exists(Panel.Folder("test_wrong_field")));
        }
    }

    [Fact]
    public void FitThenUpdateTakesTheFittedComponentsAndUndoTheFirstOnes()
    {
        string status = null;
        using (Dialogs dialogs = new Dialogs(DialogResult.OK, fit =>
        {
            // Start waits for the fitting program, so the status label is final when it is read on
            // the next line.
            Panel.Get<Button>(fit, "button_start").PerformClick();
            status = Panel.Get<Label>(fit, "label_status").Text;
            Panel.Get<Button>(fit, "button_close").PerformClick();
        }))
        using (Form1 form = Panel.FilledProject("test_update"))
        {
            // A second component of 0.1 gives the fit two components, 0.3 and 0.1, so the free
            // fraction is 0.6.
            Panel.AddComponent(form, "0.1");
            Panel.Click(form, "button_fit");
            Assert.Equal("Fit finished: the fitted files exist. Close, then Update.", status);

            Panel.Click(form, "button_update");
            ListBox list = Panel.Get<ListBox>(form, "listBox_texture");
            Assert.Equal(new[] { "fraction \t =  0.75", "fraction \t =  0.25" }, list.Items.Cast<string>().Where(s => s.StartsWith("fraction")));
            // The fitted fractions 0.75 and 0.25 use up all of 1, which leaves no free fraction.
            Assert.Equal("0", Panel.Text(form, "textBox_free_f"));

            Panel.Click(form, "button_undo");
            Assert.Equal(new[] { "fraction \t =  0.3", "fraction \t =  0.1" }, list.Items.Cast<string>().Where(s => s.StartsWith("fraction")));
            // Undo restores 0.3 and 0.1, so the free fraction is again 1 - 0.3 - 0.1 = 0.6.
            Assert.Equal("0.6", Panel.Text(form, "textBox_free_f"));
            Assert.Equal("", dialogs.All);
        }
        Panel.Delete("test_update");
    }
}
