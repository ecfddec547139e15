/*
 * Gives the tests a way to start and drive Form1 from the run folder and to reach its private
 * members by reflection. Get, Call and Raise look up fields, methods and protected On... methods
 * by name. Type, Click, AddComponent and FilledProject build on them to act as a user would.
 * Folder, Delete and WaitForPrograms manage the project folders that the jobs write and the
 * programs they start. Dialogs answers modal windows from a timer while it lives. Because the
 * tests share the current directory, these folders and the open forms, parallel test runs are
 * switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Control_Panel_X_TEX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the panel as Program does, in its run folder, and reaches its private members.
/// </summary>
static class Panel
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    static Panel()
    {
        // Every relative path in Form1 and in the tests resolves against this run folder, four
        // levels above the test binaries.
        Directory.SetCurrentDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../run"));
    }

    public static Form1 Start()
    {
        Form1 form = new Form1();
        // Show and then DoEvents let the form's load and first paint handlers run before the test
        // acts on it.
        form.Show();
        Application.DoEvents();
        return form;
    }

    public static T Get<T>(object owner, string name)
    {
        // GetField with NonPublic does not return private fields declared on a base class, so the
        // loop walks up the type chain itself.
        for (Type type = owner.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, Any);
            if (field != null) return (T)field.GetValue(owner);
        }
        // A misspelled or renamed field fails here by name, not later as a null.
        throw new MissingFieldException(name);
    }

    public static object Call(object owner, string name, params object[] args)
    {
        // Picks the first method with a matching name and argument count; overloads with the same
        // count are not told apart.
        return owner.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(owner, args);
    }

    public static string Text(Form1 form, string control)
    {
        return Get<Control>(form, control).Text;
    }

    /// <summary>Sets each named control's text, as a user types it.</summary>
    public static void Type(Form1 form, params string[] pairs)
    {
        // The arguments alternate between a control name and its text, so an odd number of
        // arguments throws on the last name.
        for (int i = 0; i < pairs.Length; i += 2) Get<Control>(form, pairs[i]).Text = pairs[i + 1];
    }

    public static void Click(Form1 form, string button)
    {
        Get<Button>(form, button).PerformClick();
        // DoEvents lets any messages the handler posted be processed before the test checks the
        // result.
        Application.DoEvents();
    }

    /// <summary>Raises an event of a control through its protected On... method, as WinForms does.</summary>
    public static void Raise(Control control, string onEvent, EventArgs e)
    {
        // The method is looked up on Control, so only On... methods declared there can be raised.
        typeof(Control).GetMethod(onEvent, Any).Invoke(control, new object[] { e });
        Application.DoEvents();
    }

    public static void AddComponent(Form1 form, string fraction, string phi1 = "0", string fwhm = "10")
    {
        // The fixed beta, gamma and measured values let only the fraction, phi_1 and FWHM vary
        // between tests.
        Type(form, "textBox_fraction", fraction, "textBox_alpha", phi1, "textBox_beta", "45", "textBox_gamma", "0",
             "textBox_FWHM", fwhm, "comboBox_measured", "y");
        Click(form, "button_add");
    }

    /// <summary>A project with one component and every field filled with a valid value.</summary>
    public static Form1 FilledProject(string name)
    {
        // Deleting first keeps folders left by an earlier run from affecting the checks on files
        // and on folder existence.
        Delete(name);
        Form1 form = Start();
        AddComponent(form, "0.3");
        Type(form, "textBox_project", name,
             "textBox_pole_h", "1", "textBox_pole_k", "1", "textBox_pole_l", "1", "textBox_resolution", "5", "textBox_PFmax", "3",
             "comboBox_material", "Cu", "comboBox_wavelength", "0.15406", "textBox_LP", "1", "textBox_R", "100", "textBox_hkl", "111\r\n200\r\n",
             "textBox_alpha_sample", "0", "textBox_beta_sample", "10", "textBox_gamma_sample", "20",
             "textBox_min2th", "30", "textBox_max2th", "90", "textBox_min_phi", "-90", "textBox_max_phi", "90",
             "textBox_hip", "200", "textBox_det_resolution", "0.1", "textBox_contrast", "2", "textBox_fwhm_peaks", "0.5",
             "textBox_range", "4", "textBox_int_band", "2",
             "textBox_scan_h", "2", "textBox_scan_k", "0", "textBox_scan_l", "0", "textBox_scan_alpha", "0", "textBox_scan_beta", "5",
             "textBox_scan_gamma", "0", "textBox_band", "3", "textBox_tolerance", "5", "textBox_rot_y_min", "-10", "textBox_rot_y_max", "10",
             "textBox_rot_z_min", "0", "textBox_rot_z_max", "20", "textBox_delta_rot", "1");
        return form;
    }

    public static string Folder(string name)
    {
        return Path.Combine(Directory.GetCurrentDirectory(), "Projects", name);
    }

    /// <summary>Waits until no program started on the project's folder runs any more.</summary>
    public static void WaitForPrograms(string name)
    {
        // This polls /proc every 50 ms, at most 200 times (about 10 s), for a process that has the
        // exact argument "Projects/<name>".
        for (int i = 0; i < 200 && Directory.GetDirectories("/proc").Any(p => Started(p, "Projects/" + name)); i++)
            System.Threading.Thread.Sleep(50);
    }

    static bool Started(string process, string argument)
    {
        // cmdline separates arguments with NUL characters. A process may exit between the listing
        // and this read, so read errors count as not running.
        try { return File.ReadAllText(process + "/cmdline").Split('\0').Contains(argument); }
        catch (IOException) { return false; }
        catch (UnauthorizedAccessException) { return false; }
    }

    public static void Delete(string name)
    {
        // The folder is deleted recursively, with all the files a job saved.
        if (Directory.Exists(Folder(name))) Directory.Delete(Folder(name), true);
    }
}

/// <summary>
/// While it lives, a WinForms timer records each message box's caption and text and closes it with
/// the given answer; other modal forms go to the given action.
/// </summary>
sealed class Dialogs : IDisposable
{
    /// <summary>
    /// Each entry is "caption: text" in the order the boxes appeared.
    /// </summary>
    public readonly List<string> Shown = new List<string>();
    /// <summary>
    /// A form is handled only once, even if it stays open across several ticks.
    /// </summary>
    readonly HashSet<Form> handled = new HashSet<Form>();
    readonly Timer timer = new Timer { Interval = 50 };

    public Dialogs(DialogResult answer = DialogResult.OK, Action<Form> other = null)
    {
        // The timer ticks only while a message loop runs on this thread: inside a modal dialog,
        // ShowDialog or DoEvents.
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form is Form1 || !form.Visible || handled.Contains(form)) continue;
                handled.Add(form);
                // Message boxes are recognised by the private type name and text field of the
                // platform's implementation.
                if (form.GetType().Name == "MessageBoxForm")
                {
                    Shown.Add(form.Text + ": " + Panel.Get<string>(form, "msgbox_text"));
                    // Setting DialogResult on a modal form closes it, and the code that called the
                    // message box receives this answer.
                    form.DialogResult = answer;
                }
                else if (other != null) other(form);
                else form.Close();
            }
        };
        timer.Start();
    }

    public string All { get { return string.Join("\n", Shown); } }

    public void Dispose()
    {
        Application.DoEvents();
        // The DoEvents call above lets a pending tick answer any last box before the timer is
        // stopped.
        timer.Dispose();
    }
}
