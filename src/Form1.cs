/*
 * Main window of a control panel for texture settings. It names the helper executables and the
 * data files that the rest of the class works with, and holds up to 100 texture components in a
 * fixed array. On load it checks for gnuplot by starting and killing it, requires the Projects and
 * Materials_Data folders and two material files, and fills the material list from a file or a
 * built-in set. It also warns once about comma decimal separators and uses a marker file to
 * remember that the warning was accepted. Numbers are parsed as en-US by a small family of
 * validators. The per-feature checks (texture entry, pole figure, Taylor, 2D detector) paint bad
 * fields light pink and good ones white, then return whether every field passed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Control_Panel_X_TEX
{
    public partial class Form1 : Form
    {
        /* ***** Declarations ***** */
        private const string PoleFigExeName = "x_tex_pole_figure.exe";
        private const string TaylorExeName = "x_tex_taylor.exe";
        private const string SchmidExeName = "x_tex_schmid.exe";
        private const string DetectorExeName = "x_tex_detector.exe";
        private const string ScanExeName = "x_tex_scan.exe";
        /// <summary>
        /// Relative folder with a trailing slash, unlike the data-file names below, which carry a
        /// leading one. Form1_Load_1 checks for the same "Projects" folder relative to the working
        /// directory.
        /// </summary>
        private const string ProjectDir = "Projects/";
        /// <summary>
        /// These names start with a slash so they can be appended to a directory path that has
        /// no trailing separator.
        /// </summary>
        private const string pole_figure_data = "/x_tex_pole_figure_data.dat";
        private const string experimental_data = "/x_tex_experimental_data.dat";
        private const string texture_data = "/x_tex_texture_data.dat";
        private const string temp_data = "/x_tex_temp.dat";
        private const string hkl_data = "/x_tex_hkl_data.dat";
        private const string plot_data = "/x_tex_plot_data.dat";
        private const string scan_data = "/x_tex_scan_data.dat";
        /// <summary>
        /// These two are internal rather than private, so other types in the same assembly can read
        /// them.
        /// </summary>
        internal const string fit_temp_data = "/x_tex_temp_fitted.dat";
        internal const string fit_texture_data = "/x_tex_texture_data_fitted.dat";
        
        /// <summary>
        /// Paths are relative to the working directory, inside the Materials_Data folder that
        /// Form1_Load_1 requires. A missing atomic or crystal file closes the form, while a missing
        /// material list only switches to a built-in list.
        /// </summary>
        private const string atomic_data = "Materials_Data/x_tex_atomic_sc_f_data.dat";
        private const string crystal_data = "Materials_Data/x_tex_crystal_data.dat";
        private const string material_list = "Materials_Data/x_tex_material_list.dat";

        /// <summary>
        /// Only the existence of this file matters. Form1_Load_1 creates it once the
        /// decimal-separator warning is accepted, and its presence suppresses the warning on later
        /// starts.
        /// </summary>
        private const string default_file = "Materials_Data/default.dat";

        /// <summary>
        /// Parsing with en-US makes '.' the decimal separator whatever the system locale, so "0.1"
        /// reads as 0.1 even on a system whose own separator is a comma.
        /// </summary>
        private IFormatProvider cultureUS = new CultureInfo("en-US");

        /// <summary>
        /// Shared error texts. The double validators show ErrmsgDou as a tooltip or message box,
        /// and ValidateIntTextbox shows ErrmsgInt for parse failures and disallowed negatives.
        /// </summary>
        private const string ErrmsgDou = "Wrong value. (possible problems: should be decimal number, wrong decimal separator, negative value may not allowed)";
        private const string ErrmsgInt = "Wrong value. (possible problems: should be integer, negative value may not allowed)";

        private string[] Separator = new string[] { "=", "= ", "=  ", "=\t"};//trick to get double separator
        private string[] SpaceSeparator = new string[] { " ", "  ", "\t"};//trick to get double separator
        
        /* ***** Structures ***** */        
        private struct texture_type
        {
            /// <summary>
            /// One texture component: three orientation values, a volume fraction, a peak width,
            /// and text fields for the measured flag, subpeaks, type and fiber axis. In the form,
            /// the measured box is accepted only as "y" or "n".
            /// </summary>
            public double alpha;
            public double beta;
            public double gamma;
            public double fraction;
            public double FWHM;
            public string measured;
            public string subpeaks;
            public int sorszam;
            public string type;
            public string fiber_axis;
        };

        private string Filename;
        private string Pathname;
        private string Dirname;
        /// <summary>
        /// Static and set once by Get45or451FromRegistry during load; it holds a readable sentence
        /// rather than a number.
        /// </summary>
        private static string dotNET;//defines .NET version

        /// <summary>
        /// The array has a fixed length of 100, so at most 100 components fit in it.
        /// </summary>
        private const int max_texture = 100;
        private texture_type[] texture = new texture_type[max_texture];
        private int num_text = 0;
        private double f0 = 1.00;
        // The tips of label_f and of the project box, made once and reused on each click or hover.
        private ToolTip toolTip_f = new ToolTip();
        private ToolTip toolTip_project = new ToolTip();

        /* ***** Controls ***** */
        private System.ComponentModel.IContainer components;
        private Label label_footer;
        private Button button_open;
        private TextBox textBox_project;
        private Label label_project;
        private Label label_text0;
        private Label label_type;
        private Label label_fraction;
        private Label label_text1;
        private Label label_alpha;
        private Label label_beta;
        private Label label_gamma;
        private Label label_FWHM;
        private Label label_measured;
        private ComboBox comboBox_type;
        private ComboBox comboBox_fiber_ax;
        private TextBox textBox_fraction;
        private TextBox textBox_alpha;
        private TextBox textBox_beta;
        private TextBox textBox_gamma;
        private TextBox textBox_FWHM;
        private ComboBox comboBox_measured;
        private Label label_text2;
        private Button button_add;
        private Button button_remove;
        private TextBox textBox_num_text;
        private Label label_N;
        private Label label_f;
        private TextBox textBox_free_f;
        private Button button_clear;
        private Button button_edit;
        private Button button_plot_pole;
        private TextBox textBox_pole_h;
        private TextBox textBox_pole_k;
        private TextBox textBox_pole_l;
        private Label label_pole_hkl;
        private TextBox textBox_resolution;
        private Label label_resolution;
        private Label label_exerimental;
        private Label label_material;
        private ComboBox comboBox_material;
        private Button button_exit;
        private Label label_wavelength;
        private ComboBox comboBox_wavelength;
        private Label label_LP;
        private TextBox textBox_LP;
        private Label label_R;
        private TextBox textBox_R;
        private Label label_hkl;
        private TextBox textBox_hkl;
        private Label label_hkl_help;
        private ComboBox comboBox_hkl_help;
        private Label label_plot;
        private Label label_sample_orientation;
        private Label label_alpha_sample;
        private Label label_beta_sample;
        private Label label_gamma_sample;
        private TextBox textBox_beta_sample;
        private TextBox textBox_gamma_sample;
        private TextBox textBox_alpha_sample;
        /// <summary>
        /// label1 and label3 name the 2θ limits and label2 and label4 the φ limits when
        /// Validate2Ddetector passes them to CompareMinMaxTextBoxes for its messages.
        /// </summary>
        private Label label1;
        private TextBox textBox_min2th;
        private TextBox textBox_max2th;
        private TextBox textBox_min_phi;
        private TextBox textBox_max_phi;
        private Label label2;
        private TextBox textBox_hip;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox textBox_contrast;
        private TextBox textBox_range;
        private TextBox textBox_fwhm_peaks;
        private TextBox textBox_det_resolution;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Button button_plot_detector;
        private Label label10;
        private TextBox textBox_scan_h;
        private Label label11;
        private Label label12;
        private Label label13;
        private TextBox textBox_scan_k;
        private TextBox textBox_scan_l;
        private Label label14;
        private Label label15;
        private Label label16;
        private Label label17;
        private TextBox textBox_scan_alpha;
        private TextBox textBox_scan_beta;
        private TextBox textBox_scan_gamma;
        private CheckBox checkBox_cake;
        private TextBox textBox_scan_min_phi;
        private TextBox textBox_scan_max_phi;
        private TextBox textBox_band;
        private Button button_help;
        private Label label18;
        private Label label19;
        private Label label20;
        private Button button_scan;
        private Label label21;
        private Label label22;
        private TextBox textBox_rot_y_max;
        private TextBox textBox_rot_y_min;
        private Label label23;
        private Label label24;
        private TextBox textBox_rot_z_min;
        private TextBox textBox_rot_z_max;
        private Label label25;
        private Label label26;
        private TextBox textBox_delta_rot;
        private TextBox textBox_tolerance;
        private Button button_plot_pattern;
        private TextBox textBox_int_band;
        private Label label27;
        private CheckBox checkBox_1D_y0;
        private CheckBox checkBox_plot_band;
        private CheckBox checkBox_show_fractions;
        private Label label_pole;
        private Button button_fit;
        private Label label_fiber_ax;
        private Button button_update;
        private Button button_undo;
        private Label label_update;
        private Label label_undo;
        private TextBox textBox_PFmax;
        private Label label30;
        private Button button_Taylor;
        private ListBox listBox_texture;
        private CheckBox checkBox_tooltips;
        private ToolTip toolTip_for_labels;
        private Label label34;
        private Label label32;
        private Label label33;
        private Label label35;
        private Label label36;
        private Label label37;
        private NumericUpDown numericUpDown_edit;

        /* *** Functions *** */
        public Form1()
        {
            // Creates and lays out the controls assigned to the fields above. Every handler relies
            // on this having run before it touches a control.
            InitializeComponent();
        }

        /// <summary>
        /// Load handler; its steps run in order: registry check, gnuplot check, folder and file
        /// checks, material list, separator warning, then control defaults.
        /// </summary>
        private void Form1_Load_1(object sender, EventArgs e)
        {
            // Done first so dotNET holds a value before any dialog can appear.
            Get45or451FromRegistry();
            //check whether gnuplot is installed
            try
            {
                // Starts gnuplot through the PATH and stops it at once. Any exception, whether
                // from the start or the kill, is taken to mean gnuplot is unavailable.
                Process.Start("gnuplot").Kill();
            }
            catch (Exception)
            {
                // Answering Yes passes the web address to Process.Start, which hands it to the
                // shell to open in the default browser.
                if (MessageBox.Show("You need gnuplot to use X-TEX properly!" +
                        "\n\n(1) Install gnuplot." +
                        "\n\n(2) Then add gnuplot to the Windows Environmental Variables." +
                        "\n\n Visit official gnuplot website?\n (https://sourceforge.net/projects/gnuplot/files/gnuplot/)", "Warning",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    Process.Start(@"https://sourceforge.net/projects/gnuplot/files/gnuplot/");
                }
            }
            //Check if some files & folders exist at the very beginning
            if (!Directory.Exists("Projects"))
            {
                // Both folder names are relative, so they are looked up in the current working
                // directory rather than beside the executable.
                MessageBox.Show("Projects directory does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
            if (!Directory.Exists("Materials_Data"))
            {
                MessageBox.Show("Materials_Data directory does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
            // The atomic and crystal files are required: if either is missing, an error is shown
            // and the form closes. The material list is checked silently because a fallback list
            // follows.
            file_exist(atomic_data, false, true, true);
            file_exist(crystal_data, false, true, true);
            file_exist(material_list, false, true, false);
            try
            {
                // ReadAllLines reads the whole file before the loop runs. Each line, including a
                // blank one, becomes one entry, in file order.
                foreach (string line in File.ReadAllLines(material_list))
                {
                    comboBox_material.Items.Add(line);
                }
            }
            catch (Exception)
            {
                // If the list cannot be read, a fixed set of eight element symbols is offered
                // instead.
                comboBox_material.Items.Add("Mg");
                comboBox_material.Items.Add("Al");
                comboBox_material.Items.Add("Ti");
                comboBox_material.Items.Add("Fe");
                comboBox_material.Items.Add("Co");
                comboBox_material.Items.Add("Ni");
                comboBox_material.Items.Add("Cu");
                comboBox_material.Items.Add("Zr");
            }
            try
            {
                // Parses the box's starting text with the system culture, since no provider is
                // given. The separator warning is considered only when this throws.
                double.Parse(textBox_free_f.Text);
            }
            catch (Exception)
            {
                // All flags are false, so this is a silent check: the warning appears only while
                // the marker file is absent.
                if (file_exist(default_file, false, false, false) == false) //no need to show this messege again
                {
                    if (MessageBox.Show("Your decimal separator is comma in your system settings.\nX-TEX works with decimal point and ignores your separator settings.\nMake sure to use decimal points in textboxes (e.g.: 0.1 instead of 0,1)."+
                                        "\n\nThis messege will not show up again if you press OK button.", "decimal separator warning",
                                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                    {
                        try
                        {
                            // The loop runs once, for i = 0, so the file holds a single zero byte.
                            // A failed write is swallowed, and the warning then simply shows again
                            // at the next start.
                            using (FileStream fs = File.Create(default_file))
                            {
                                for (Byte i = 0; i < 1; i++)//write new binary file
                                {
                                    fs.WriteByte(i);
                                }
                            }
                        }
                        catch { }//do nothing
                    }
                }
            }
            // Component type is fixed to "peak" and the box is disabled, so the user cannot pick
            // another type.
            comboBox_type.Text = "peak";
            comboBox_type.Enabled = false;
            try
            {
                // An exception here is swallowed so loading can finish; any label after the one
                // that failed keeps its color.
                TransparetBackground(label32);
                TransparetBackground(label33);
                TransparetBackground(label34);
                TransparetBackground(label35);
                TransparetBackground(label36);
                TransparetBackground(label37);
            }
            catch { }
        }
        /// <summary>
        /// Sets dotNET from the Release value that .NET Framework 4.5 or later leaves in the
        /// registry. Where the key is missing, as under Mono, it says that none was detected.
        /// </summary>
        private static void Get45or451FromRegistry()
        {
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // OpenSubKey returns null when the key is absent, and ?. then yields null, so a
                // missing key and a missing value both take the not-detected branch.
                object release = ndpKey?.GetValue("Release");
                if (release == null)
                {
                    dotNET = ".NET Framework Version 4.5 or later is not detected.";
                    return;
                }
                // The value is unboxed as int, which needs it stored as a DWORD; a value of
                // another type would throw here.
                int key = (int)release;
                // The chain tests thresholds from highest to lowest and takes the first one the
                // key reaches. For example, 461310 is below 461808 but at least 461308, so it
                // reads "4.7.1". Anything under 378675 becomes "4.5".
                string version = key >= 528040 ? "4.8 or later" : key >= 461808 ? "4.7.2" : key >= 461308 ? "4.7.1" :
                    key >= 460798 ? "4.7" : key >= 394802 ? "4.6.2" : key >= 394254 ? "4.6.1" : key >= 393295 ? "4.6" :
                    key >= 379893 ? "4.5.2" : key >= 378675 ? "4.5.1" : "4.5";
                dotNET = ".NET Framework Version: " + version;
            }
        }
        private void TransparetBackground(Label label)
        {
            label.BackColor = Color.Transparent;
        }
        /// <summary>
        /// Returns whether the file exists. The flags only add message boxes for either outcome
        /// and, for a missing file, close the form; they never change the result.
        /// </summary>
        private bool file_exist(string filename, bool show_exist, bool show_notexist = false, bool closeapp = false)
        {
            if (File.Exists(filename))
            {
                if (show_exist)
                {
                    MessageBox.Show(@"File: '" + filename + @"' exists", "Checking", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return true;
            }
            else
            {
                if (show_notexist)
                {
                    MessageBox.Show(@"File: '" + filename + @"' does not exist", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                if (closeapp)
                {
                    Close();
                }
                return false;
            }
        }
        /// <summary>
        /// Turns a lone comma into a dot only when the text has exactly one comma and no dot. "0,1"
        /// becomes "0.1", while "1,000.5" and "1,2,3" come back unchanged, so later checks can
        /// reject them.
        /// </summary>
        private string ReplaceComma(string MyString)
        {
            string MyReturnVal = MyString;
            int commaCount = MyString.Count(s => s == ',');//number of occurances of comma
            int dotCount = MyString.Count(s => s == '.');//number of occurances of dot
            if (commaCount == 1 && dotCount == 0)
            {
                MyReturnVal = MyString.Replace(',', '.');
            }
            return MyReturnVal;
        }
        /// <summary>
        /// Accepts non-empty text that parses as an en-US double, negatives only if allowed. It
        /// writes the comma-corrected text back into the box, so the call changes what the user
        /// sees. Empty text returns false without a tooltip. Because en-US parsing allows
        /// exponents, "1e3" passes as 1000.
        /// </summary>
        private bool ValidateDoubleTextbox(TextBox textbox, bool negativeAllowed = false, bool showToolTip = false)
        {
            if (textbox.Text.Length > 0) //textboxes empty or not
            {
                // The rewrite happens before parsing, so "2,5" is shown and checked as "2.5".
                textbox.Text = ReplaceComma(textbox.Text);//if commas occur, change to dot
                // A comma left over means the text had two or more commas, or a comma next to a
                // dot. For example, "1,5.2" stays as it is and is rejected.
                if (textbox.Text.Contains(",") == false) //no comma left
                {
                    try
                    {
                        if (double.Parse(textbox.Text, cultureUS) < 0 && negativeAllowed == false)
                        {
                            if (showToolTip)
                            {
                                // A new tooltip is created for each failure and shown for 3000 ms
                                // over the box.
                                ToolTip t = new ToolTip();
                                t.Show(ErrmsgDou, textbox, 3000);
                            }
                            return false;
                        }
                        else return true;//validated
                    }
                    catch
                    {
                        if (showToolTip)
                        {
                            ToolTip t = new ToolTip();
                            t.Show(ErrmsgDou, textbox, 3000);
                        }
                        return false;
                    }
                }
                else//more than one commas occur
                {
                    if (showToolTip)
                    {
                        ToolTip t = new ToolTip();
                        t.Show(ErrmsgDou, textbox, 3000);
                    }
                    return false;
                }
            }
            return false;//textboxes empty
        }
        /// <summary>
        /// Accepts non-empty text that int.Parse reads with the system culture, negatives only if
        /// allowed. Text longer than one character that starts with '0' is rejected, so "0" passes
        /// but "05" fails. Values beyond int range throw inside the try and end up as false.
        /// </summary>
        private bool ValidateIntTextbox(TextBox textbox, bool negativeAllowed = false, bool showToolTip = false)
        {
            if (textbox.Text.Length > 0) //textboxes empty or not
            {
                //do not have to remove comma because it could not be occurred in keypress event
                try
                {
                    // The leading-zero case returns before parsing and shows its own message
                    // rather than ErrmsgInt.
                    if(textbox.Text.Length > 1 && textbox.Text[0] == '0')//two-digit may not strat with 0
                    {
                        ToolTip t = new ToolTip();
                        if (showToolTip)
                        {
                            t.Show("two-digit number cannot start with 0", textbox, 3000);
                        }
                        return false;
                    }
                    if (int.Parse(textbox.Text) < 0 && negativeAllowed == false)
                    {
                        // Throwing sends a disallowed negative to the same catch as a parse
                        // failure, so both give the same message and result.
                        throw new Exception();
                    }
                    else
                    {
                        return true;//validated
                    }
                }
                catch
                {
                    if (showToolTip)
                    {
                        ToolTip t = new ToolTip();
                        t.Show(ErrmsgInt, textbox, 3000);
                    }
                    return false;//not validated
                }
            }
            return false;//textboxes empty
        }
        /// <summary>
        /// String version of the double check, used for combo-box text. Unlike
        /// ValidateDoubleTextbox, it does not rewrite commas, so any comma at all fails. Errors are
        /// shown in a message box with parameter appended, not as a tooltip.
        /// </summary>
        private bool ValidateDoubleString(string text, bool negativeAllowed = false, bool showToolTip = false, string parameter = "")
        { 
            if (text.Length > 0) //textboxes empty or not
            {
                if (text.Contains(",") == false)
                {
                    try
                    {
                        if (double.Parse(text, cultureUS) < 0 && negativeAllowed == false)
                        {
                            if (showToolTip)
                            {
                                MessageBox.Show(ErrmsgDou+"\n\n"+parameter, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return false;
                        }
                        else return true;//validated
                    }
                    catch
                    {
                        if (showToolTip)
                        {
                            MessageBox.Show(ErrmsgDou + "\n\n" + parameter, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return false;
                    }
                }
                else//more than one commas occur
                {
                    if (showToolTip)
                    {
                        MessageBox.Show(ErrmsgDou + "\n\n" + parameter, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
            return false;//textboxes empty
        }

        /// <summary>
        /// Checks that the first box's value is strictly below the second's; equal values such as
        /// 20 and 20 fail. It returns true when either box is empty, leaving emptiness to the
        /// per-box validators. Parse or comma errors point a tooltip at the first box only.
        /// </summary>
        private bool CompareMinMaxTextBoxes(TextBox textbox1, TextBox textbox2, bool showToolTip, Label label1, Label label2)
        {
            if (textbox1.Text.Length > 0 && textbox2.Text.Length > 0) //textboxes empty or not
            {
                if (textbox1.Text.Contains(",") == false && textbox2.Text.Contains(",") == false)
                {
                    try
                    {
                        // Both are parsed as en-US, matching ValidateDoubleTextbox, so a value
                        // that box check accepts is read the same way here.
                        double localmin = double.Parse(textbox1.Text, cultureUS);
                        double localmax = double.Parse(textbox2.Text, cultureUS);
                        if (localmin >= localmax)
                        {
                            if (showToolTip)
                            {
                                MessageBox.Show("Wrong values!\ncurrently:\n" + label1.Text + " >= " + label2.Text
                                                                + "\n\nThis should be:\n" + label1.Text + " < " + label2.Text, "Error", 
                                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return false;
                        }
                        else return true; //validated
                    }
                    catch
                    {
                        if (showToolTip)
                        {
                            ToolTip t = new ToolTip();
                            t.Show(ErrmsgDou, textbox1, 3000);
                        }
                        return false;
                    }
                }
                else//more than one commas occur
                {
                    if (showToolTip)
                    {
                        ToolTip t = new ToolTip();
                        t.Show(ErrmsgDou, textbox1, 3000);
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Validates the texture entry fields: the three angles may be negative, but fraction and
        /// FWHM may not. The first pass colors each field; the return expression runs the same
        /// checks again. Since ValidateDoubleTextbox already rewrote single commas, the second pass
        /// sees corrected text.
        /// </summary>
        private bool ValidateTexture()
        {
            try
            {
                if (ValidateDoubleTextbox(textBox_alpha, true, false) == false)
                {
                    textBox_alpha.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_alpha.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_beta, true, false) == false)
                {
                    textBox_beta.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_beta.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_gamma, true, false) == false)
                {
                    textBox_gamma.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_gamma.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_fraction, false, false) == false)
                {
                    textBox_fraction.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_fraction.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_FWHM, false, false) == false)
                {
                    textBox_FWHM.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_FWHM.BackColor = Color.White;
                }
                // The comparison is exact and case-sensitive, so "Y" or "yes" is marked invalid.
                if ((comboBox_measured.Text == "y" || comboBox_measured.Text == "n") == false)
                { 
                    comboBox_measured.BackColor = Color.LightPink;
                }
                else
                {
                    comboBox_measured.BackColor = Color.White;
                }
                // && stops at the first failure, but coloring has already been done for every
                // field above.
                return (ValidateDoubleTextbox(textBox_alpha, true, false) &&
                    ValidateDoubleTextbox(textBox_beta, true, false) &&
                    ValidateDoubleTextbox(textBox_gamma, true, false) &&
                    ValidateDoubleTextbox(textBox_fraction, false, false) &&
                    ValidateDoubleTextbox(textBox_FWHM, false, false) &&
                    (comboBox_measured.Text == "y" || comboBox_measured.Text == "n"));
            }
            catch { return false; }
        }
        /// <summary>
        /// Pole-figure inputs: at least one texture entry, non-negative integers for h, k, l and
        /// resolution, and non-empty material and project names. Only emptiness is checked for the
        /// names, and h = k = l = 0 passes here.
        /// </summary>
        private bool ValidatePoleFigure()//pole figure
        {
            try
            {
                if (listBox_texture.Items.Count <= 0)
                {
                    listBox_texture.BackColor = Color.LightPink;
                }
                else
                {
                    listBox_texture.BackColor = Color.White;
                }
                if (ValidateIntTextbox(textBox_pole_h, false, false) == false)
                {
                    textBox_pole_h.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_pole_h.BackColor = Color.White;
                }
                if (ValidateIntTextbox(textBox_pole_k, false, false) == false)
                {
                    textBox_pole_k.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_pole_k.BackColor = Color.White;
                }
                if (ValidateIntTextbox(textBox_pole_l, false, false) == false)
                {
                    textBox_pole_l.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_pole_l.BackColor = Color.White;
                }
                if (ValidateIntTextbox(textBox_resolution, false, false) == false)
                {
                    textBox_resolution.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_resolution.BackColor = Color.White;
                }
                if (comboBox_material.Text.Length <= 0)
                {
                    comboBox_material.BackColor = Color.LightPink;
                }
                else
                {
                    comboBox_material.BackColor = Color.White;
                }
                if (textBox_project.Text.Length <= 0)
                {
                    textBox_project.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_project.BackColor = Color.White;
                }
                return (listBox_texture.Items.Count > 0 &&
                    ValidateIntTextbox(textBox_pole_h, false, false) &&
                    ValidateIntTextbox(textBox_pole_k, false, false) &&
                    ValidateIntTextbox(textBox_pole_l, false, false) &&
                    ValidateIntTextbox(textBox_resolution, false, false) &&
                    comboBox_material.Text.Length > 0 && 
                    textBox_project.Text.Length > 0);
            }
            catch { return false; }
        }	
        /// <summary>
        /// Checks only that a texture entry, a material and a project name are present; no numeric
        /// field is read.
        /// </summary>
        private bool ValidateTaylor()//calculate taylor
        {
            try
            {
                if (listBox_texture.Items.Count <= 0)
                {
                    listBox_texture.BackColor = Color.LightPink;
                }
                else
                {
                    listBox_texture.BackColor = Color.White;
                }
                if (comboBox_material.Text.Length <= 0)
                {
                    comboBox_material.BackColor = Color.LightPink;
                }
                else
                {
                    comboBox_material.BackColor = Color.White;
                }
                if (textBox_project.Text.Length <= 0)
                {
                    textBox_project.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_project.BackColor = Color.White;
                }
                return (listBox_texture.Items.Count > 0 && 
                    comboBox_material.Text.Length > 0 && 
                    textBox_project.Text.Length > 0);
            }
            catch { return false; }
        }
        /// <summary>
        /// Checks every 2D detector input, coloring each failing field and then recomputing the
        /// overall result. The 2θ limits must be non-negative and the φ limits may be negative;
        /// each pair also needs min &lt; max, and on failure both boxes of the pair turn pink. The
        /// hkl text is only checked for being non-empty.
        /// </summary>
        private bool Validate2Ddetector()//2dplot
        {
            try
            {
                if (listBox_texture.Items.Count <= 0)
                {
                    listBox_texture.BackColor = Color.LightPink;
                }
                else
                {
                    listBox_texture.BackColor = Color.White;
                }
                if (textBox_project.Text.Length <= 0)
                {
                    textBox_project.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_project.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_alpha_sample, true, false) == false)
                {
                    textBox_alpha_sample.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_alpha_sample.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_beta_sample, true, false) == false)
                {
                    textBox_beta_sample.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_beta_sample.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_gamma_sample, true, false) == false)
                {
                    textBox_gamma_sample.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_gamma_sample.BackColor = Color.White;
                }
                if (comboBox_material.Text.Length <= 0)
                {
                    comboBox_material.BackColor = Color.LightPink;
                }
                else
                {
                    comboBox_material.BackColor = Color.White;
                }
                // The wavelength comes from a combo box, so the string check is used, and any
                // comma there fails because nothing rewrites it.
                if (ValidateDoubleString(comboBox_wavelength.Text, false, false, "") == false)
                {
                    comboBox_wavelength.BackColor = Color.LightPink;
                }
                else
                {
                    comboBox_wavelength.BackColor = Color.White;
                }
                if (textBox_hkl.Text.Length <= 0)
                {
                    textBox_hkl.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_hkl.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_hip, false, false) == false)
                {
                    textBox_hip.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_hip.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_det_resolution, false, false) == false)
                {
                    textBox_det_resolution.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_det_resolution.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_contrast, false, false) == false)
                {
                    textBox_contrast.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_contrast.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_fwhm_peaks, false, false) == false)
                {
                    textBox_fwhm_peaks.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_fwhm_peaks.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_range, false, false) == false)
                {
                    textBox_range.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_range.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_R, false, false) == false)
                {
                    textBox_R.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_R.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_min2th, false, false) == false ||
                    ValidateDoubleTextbox(textBox_max2th, false, false) == false ||
                    CompareMinMaxTextBoxes(textBox_min2th, textBox_max2th, false, label1, label3) == false)
                {
                    textBox_min2th.BackColor = Color.LightPink;
                    textBox_max2th.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_min2th.BackColor = Color.White;
                    textBox_max2th.BackColor = Color.White;
                }
                if (ValidateDoubleTextbox(textBox_min_phi, true, false) == false ||
                    ValidateDoubleTextbox(textBox_max_phi, true, false) == false ||
                    CompareMinMaxTextBoxes(textBox_min_phi, textBox_max_phi, false, label2, label4) == false)
                {
                    textBox_min_phi.BackColor = Color.LightPink;
                    textBox_max_phi.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_min_phi.BackColor = Color.White;
                    textBox_max_phi.BackColor = Color.White;
                }
                // A blank LP or band box is filled with "0" before the final check, so blank
                // counts as zero. These two boxes are not colored on failure.
                if (textBox_LP.Text.Length == 0)
                {
                    textBox_LP.Text = "0";
                }
                if (textBox_int_band.Text.Length == 0)
                {
                    textBox_int_band.Text = "0";
                }
                // LP must be non-negative, but the band value may be negative. The two min/max
                // comparisons come last, after each of their boxes has passed its own check.
                return (listBox_texture.Items.Count > 0 &&
                    textBox_project.Text.Length > 0 &&
                    comboBox_material.Text.Length > 0 &&
                    ValidateDoubleTextbox(textBox_alpha_sample, true, false) &&
                    ValidateDoubleTextbox(textBox_beta_sample, true, false) &&
                    ValidateDoubleTextbox(textBox_gamma_sample, true, false) &&
                    ValidateDoubleString(comboBox_wavelength.Text, false, false, "") &&
                    textBox_hkl.Text.Length > 0 &&
                    ValidateDoubleTextbox(textBox_min2th, false, false) &&
                    ValidateDoubleTextbox(textBox_max2th, false, false) &&
                    ValidateDoubleTextbox(textBox_min_phi, true, false) &&
                    ValidateDoubleTextbox(textBox_max_phi, true, false) &&
                    ValidateDoubleTextbox(textBox_hip, false, false) &&
                    ValidateDoubleTextbox(textBox_det_resolution, false, false) &&
                    ValidateDoubleTextbox(textBox_contrast, false, false) &&
                    ValidateDoubleTextbox(textBox_fwhm_peaks, false, false) &&
                    ValidateDoubleTextbox(textBox_range, false, false) &&
                    ValidateDoubleTextbox(textBox_R, false, false) &&
                    ValidateDoubleTextbox(textBox_LP, false, false) &&
                    ValidateDoubleTextbox(textBox_int_band, true, false) &&
                    CompareMinMaxTextBoxes(textBox_min2th, textBox_max2th, false, label1, label3) &&
                    CompareMinMaxTextBoxes(textBox_min_phi, textBox_max_phi, false, label2, label4)
                    );
            }
            catch { return false; }
        }
    }
}
