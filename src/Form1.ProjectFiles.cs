/*
 * Saves a project's settings as small text files in a folder named ProjectDir plus the project
 * name, reads most of them back into the form, and checks the form's inputs before a scan or a
 * fit. Each write_ method creates the folder, truncates its file and writes one setting per line,
 * mostly as "label = value". The read_ methods read lines by position and take the value after the
 * single "=" through getPar, so a writer and its reader must keep the same line order. writeAll
 * runs every writer for the name in textBox_project, and read_texture restores texture components
 * from the unlabelled file that write_temp produces. ValidateScanning and ValidateFit paint each
 * checked control white or light pink and return whether every checked input passes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;

namespace Control_Panel_X_TEX
{
    public partial class Form1 : Form
    {
        #region functions

        /// <summary>
        /// Validate scanning
        /// </summary>
        /// <returns></returns>
        private bool ValidateScanning()
        {
            // Any exception from the helper checks lands in the catch below and yields false; the
            // colours already set before the throw stay as they were.
            try
            {
                // At least one line in the texture list is required, so an empty list is marked
                // and fails the final result.
                if (listBox_texture.Items.Count > 0)
                    listBox_texture.BackColor = Color.White;
                else listBox_texture.BackColor = Color.LightPink;

                if (textBox_project.Text.Length > 0)
                    textBox_project.BackColor = Color.White;
                else textBox_project.BackColor = Color.LightPink;

                if (ValidateIntTextbox(textBox_scan_h))
                    textBox_scan_h.BackColor = Color.White;
                else textBox_scan_h.BackColor = Color.LightPink;

                if (ValidateIntTextbox(textBox_scan_k))
                    textBox_scan_k.BackColor = Color.White;
                else textBox_scan_k.BackColor = Color.LightPink;

                if (ValidateIntTextbox(textBox_scan_l))
                    textBox_scan_l.BackColor = Color.White;
                else textBox_scan_l.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_scan_alpha, true))
                    textBox_scan_alpha.BackColor = Color.White;
                else textBox_scan_alpha.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_scan_beta, true))
                    textBox_scan_beta.BackColor = Color.White;
                else textBox_scan_beta.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_scan_gamma, true))
                    textBox_scan_gamma.BackColor = Color.White;
                else textBox_scan_gamma.BackColor = Color.LightPink;

                // Band width matters only when cake mode is off; in cake mode it is painted white
                // unchecked, because the phi range takes its place.
                if (!checkBox_cake.Checked)
                {
                    if (ValidateDoubleTextbox(textBox_band, true))
                        textBox_band.BackColor = Color.White;
                    else textBox_band.BackColor = Color.LightPink;
                }
                else textBox_band.BackColor = Color.White;

                if (ValidateDoubleTextbox(textBox_delta_rot))
                    textBox_delta_rot.BackColor = Color.White;
                else textBox_delta_rot.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_tolerance))
                    textBox_tolerance.BackColor = Color.White;
                else textBox_tolerance.BackColor = Color.LightPink;

                if (ValidateDoubleString(comboBox_wavelength.Text))
                    comboBox_wavelength.BackColor = Color.White;
                else comboBox_wavelength.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_R))
                    textBox_R.BackColor = Color.White;
                else textBox_R.BackColor = Color.LightPink;

                if (comboBox_material.Text.Length > 0)
                    comboBox_material.BackColor = Color.White;
                else comboBox_material.BackColor = Color.LightPink;

                // Both rotation bounds are painted together: the pair turns pink if either bound
                // fails to parse or if CompareMinMaxTextBoxes rejects the pair, so the user cannot
                // tell from colour alone which bound is at fault.
                if (ValidateDoubleTextbox(textBox_rot_y_min, true) &&
                        ValidateDoubleTextbox(textBox_rot_y_max, true) &&
                        CompareMinMaxTextBoxes(textBox_rot_y_min, textBox_rot_y_max, false, label21, label22))
                {
                    textBox_rot_y_min.BackColor = Color.White;
                    textBox_rot_y_max.BackColor = Color.White;
                }
                else
                {
                    textBox_rot_y_min.BackColor = Color.LightPink;
                    textBox_rot_y_max.BackColor = Color.LightPink;
                }

                // Same pairing for the z rotation range; the labels passed in are handed on
                // unchanged to CompareMinMaxTextBoxes.
                if (ValidateDoubleTextbox(textBox_rot_z_min, true) &&
                        ValidateDoubleTextbox(textBox_rot_z_max, true) &&
                        CompareMinMaxTextBoxes(textBox_rot_z_min, textBox_rot_z_max, false, label23, label24))
                {
                    textBox_rot_z_min.BackColor = Color.White;
                    textBox_rot_z_max.BackColor = Color.White;
                }
                else
                {
                    textBox_rot_z_min.BackColor = Color.LightPink;
                    textBox_rot_z_max.BackColor = Color.LightPink;
                }

                // The phi range is checked only in cake mode, mirroring the band check above; with
                // cake mode off both phi boxes are painted white and ignored.
                if (checkBox_cake.Checked)
                {
                    if (ValidateDoubleTextbox(textBox_scan_min_phi, true) &&
                            ValidateDoubleTextbox(textBox_scan_max_phi, true) &&
                            CompareMinMaxTextBoxes(textBox_scan_min_phi, textBox_scan_max_phi, false, label18, label19))
                    {
                        textBox_scan_min_phi.BackColor = Color.White;
                        textBox_scan_max_phi.BackColor = Color.White;
                    }
                    else
                    {
                        textBox_scan_min_phi.BackColor = Color.LightPink;
                        textBox_scan_max_phi.BackColor = Color.LightPink;
                    }
                }
                else
                {
                    textBox_scan_min_phi.BackColor = Color.White;
                    textBox_scan_max_phi.BackColor = Color.White;
                }

                // Side effect kept even when validation fails: an empty LP box is filled with "0",
                // the same default write_experimental writes for an empty box.
                if (textBox_LP.Text.Length == 0) textBox_LP.Text = "0";

                // The preceding lines only mark wrongly filled entries in red color; the result below checks the correctness of input.
                return (listBox_texture.Items.Count > 0 && textBox_project.Text.Length > 0 &&
                        ValidateIntTextbox(textBox_scan_h) &&
                        ValidateIntTextbox(textBox_scan_k) &&
                        ValidateIntTextbox(textBox_scan_l) &&
                        ValidateDoubleTextbox(textBox_scan_alpha, true) &&
                        ValidateDoubleTextbox(textBox_scan_beta, true) &&
                        ValidateDoubleTextbox(textBox_scan_gamma, true) &&
                        ((checkBox_cake.Checked &&
                          ValidateDoubleTextbox(textBox_scan_min_phi, true) &&
                          ValidateDoubleTextbox(textBox_scan_max_phi, true) &&
                          CompareMinMaxTextBoxes(textBox_scan_min_phi, textBox_scan_max_phi, false, label18, label19)) ||
                         (!checkBox_cake.Checked && ValidateDoubleTextbox(textBox_band, true))) &&
                        (ValidateDoubleTextbox(textBox_rot_y_min, true) &&
                            ValidateDoubleTextbox(textBox_rot_y_max, true) &&
                            ValidateDoubleTextbox(textBox_rot_z_min, true) &&
                            ValidateDoubleTextbox(textBox_rot_z_max, true) &&
                            ValidateDoubleTextbox(textBox_delta_rot) &&
                            ValidateDoubleTextbox(textBox_tolerance) &&
                            ValidateDoubleString(comboBox_wavelength.Text) &&
                            ValidateDoubleTextbox(textBox_R) &&
                            comboBox_material.Text.Length > 0 &&
                            CompareMinMaxTextBoxes(textBox_rot_y_min, textBox_rot_y_max, false, label21, label22)) &&
                        (CompareMinMaxTextBoxes(textBox_rot_z_min, textBox_rot_z_max, false, label23, label24)));
            }
            catch
            {
                // A thrown exception is treated as invalid input rather than reported, so the
                // caller sees only false.
                return false;
            }
        }

        /// <summary>
        /// Validate fit
        /// </summary>
        /// <returns></returns>
        private bool ValidateFit()
        {
            // Checks only what a fit needs: texture list, material, project name, detector
            // distance, wavelength and a non-empty hkl box; the hkl text itself is not parsed
            // here.
            try
            {
                if (listBox_texture.Items.Count > 0)
                    listBox_texture.BackColor = Color.White;
                else listBox_texture.BackColor = Color.LightPink;

                if (comboBox_material.Text.Length > 0)
                    comboBox_material.BackColor = Color.White;
                else comboBox_material.BackColor = Color.LightPink;

                if (textBox_project.Text.Length > 0)
                    textBox_project.BackColor = Color.White;
                else textBox_project.BackColor = Color.LightPink;

                if (ValidateDoubleTextbox(textBox_R))
                    textBox_R.BackColor = Color.White;
                else textBox_R.BackColor = Color.LightPink;

                if (ValidateDoubleString(comboBox_wavelength.Text))
                    comboBox_wavelength.BackColor = Color.White;
                else comboBox_wavelength.BackColor = Color.LightPink;

                if (textBox_hkl.Text.Length > 0)
                    textBox_hkl.BackColor = Color.White;
                else textBox_hkl.BackColor = Color.LightPink;

                // Each check is evaluated again for the result; the colouring above does not feed
                // into it.
                return (listBox_texture.Items.Count > 0 && comboBox_material.Text.Length > 0 && textBox_project.Text.Length > 0 &&
                        ValidateDoubleTextbox(textBox_R) && ValidateDoubleString(comboBox_wavelength.Text) &&
                        textBox_hkl.Text.Length > 0);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get the variable's value
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string getPar(string text)
        {
            // Returns "" when the line has no "=", has more than one, has nothing after it, or
            // when any step throws, such as on a null text. Example: "lambda[nm] = 0,154" loses
            // its whitespace to "lambda[nm]=0,154", the value starts one past the "=", and "0,154"
            // is passed to ReplaceComma.
            const string firstString = "=";
            string result = "";
            try
            {
                if (text.Length > 0 && text.Contains(firstString))
                {
                    // Counting rejects lines such as "a = b = c", so a value can never itself
                    // contain "=".
                    int numOfOccurence = text.Count(s => (s == '='));
                    if (numOfOccurence == 1)
                    {
                        // All whitespace is removed, including inside the value: "material = Fe
                        // alpha" comes back as "Fealpha".
                        string text_modif = Regex.Replace(text, @"\s+", "");
                        int fin = text_modif.Length;
                        int start = text_modif.IndexOf(firstString, 0) + firstString.Length;
                        // fin > start holds only if at least one character follows the "="; "h ="
                        // gives "" here.
                        if (fin > start) result = text_modif.Substring(start, fin - start);
                        else return "";
                        result = ReplaceComma(result);
                    }
                    else
                        return "";
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
            return result;
        }

        /// <summary>
        /// Write ProjectDir>name>...pole_fig.dat file
        /// </summary>
        /// <param name="name"></param>
        private void write_pole_fig(string name)
        {
            // The path is plain concatenation with no separator added in this method, and
            // FileMode.Create overwrites an existing file.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + pole_figure_data, FileMode.Create);
            string line;
            StreamWriter w = new StreamWriter(fs);

            line = "h = " + textBox_pole_h.Text;
            w.WriteLine(line);

            line = "k = " + textBox_pole_k.Text;
            w.WriteLine(line);

            line = "l = " + textBox_pole_l.Text;
            w.WriteLine(line);

            line = "resolution = " + textBox_resolution.Text;
            w.WriteLine(line);

            // An empty maximum is written as 0, so the fifth line always carries a value for
            // read_pole_fig.
            if (textBox_PFmax.Text.Length == 0)
            {
                line = "maximum = 0";
                w.WriteLine(line);
            }
            else
            {
                line = "maximum = " + textBox_PFmax.Text;
                w.WriteLine(line);
            }

            // The writer is closed before its stream so buffered text is flushed into the file
            // first.
            w.Close(); fs.Close();
        }

        /// <summary>
        /// Read ProjectDir>name>...pole_fig.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_pole_fig(string name)
        {
            // Line order must match write_pole_fig: h, k, l, resolution, maximum. A missing
            // trailing line leaves its box unchanged, and any exception is swallowed, leaving the
            // boxes filled up to the failing line.
            string line;
            string filepath = ProjectDir + name + pole_figure_data;
            if (file_exist(filepath, false))
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    line = r.ReadLine();
                    if (line != null) textBox_pole_h.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_pole_k.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_pole_l.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_resolution.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_PFmax.Text = getPar(line);

                    r.Close(); fs.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Write ProjectDir>name>...experimental_data.dat file
        /// </summary>
        /// <param name="name"></param>
        private void write_experimental(string name)
        {
            // Writes material, wavelength, LP parameter and detector distance in the order
            // read_experimental expects.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + experimental_data, FileMode.Create);
            StreamWriter w = new StreamWriter(fs);
            string line;

            line = "material = " + comboBox_material.Text;
            w.WriteLine(line);

            line = "lambda[nm] = " + comboBox_wavelength.Text;
            w.WriteLine(line);

            // An empty LP box is stored as 0, matching the default ValidateScanning puts into the
            // box.
            if (textBox_LP.Text.Length == 0)
                line = "LP parameter = 0";
            else
                line = "LP parameter = " + textBox_LP.Text;

            w.WriteLine(line);

            line = "detector distance [mm] = " + textBox_R.Text;
            w.WriteLine(line);

            w.Close(); fs.Close();
        }

        /// <summary>
        /// Read ProjectDir>name>...experimental_data.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_experimental(string name)
        {
            // Reads the four lines written by write_experimental by position; because getPar
            // strips whitespace, a material name with spaces comes back without them.
            string line;
            string filepath = ProjectDir + name + experimental_data;
            if (file_exist(filepath, false))
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    line = r.ReadLine();
                    if (line != null) comboBox_material.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) comboBox_wavelength.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_LP.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_R.Text = getPar(line);

                    r.Close(); fs.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Write ProjectDir>name>...texture.dat file
        /// </summary>
        /// <param name="name"></param>
        private void write_texture(string name)
        {
            // Writes a header line with the component count, a dash line, then every texture list
            // line exactly as displayed; read_texture does not read this file and restores
            // components from the temp file instead.
            string line;

            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            // The StreamWriter opened on a path overwrites any existing file of that name.
            StreamWriter w = new StreamWriter(path + texture_data);

            line = "Num. Text. Comp. = " + textBox_num_text.Text; w.WriteLine(line);
            line = "-----------------"; w.WriteLine(line);
            foreach (var item in listBox_texture.Items)
            {
                w.WriteLine(item.ToString());
            }

            w.Close();
        }

        /// <summary>
        /// Write ProjectDir>name>...temp.dat file
        /// </summary>
        /// <param name="name"></param>
        /// <param name="nT"></param>
        /// <param name="F0"></param>
        private void write_temp(string name, int nT, double F0)
        {
            // Writes one bare value per line with no labels, in the order read_texture parses
            // them: count, f0, then nine lines per component. Example: nT = 2 gives 2 + 2 × 9 = 20
            // lines. nT must not exceed the length of texture, or the indexing throws.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + temp_data, FileMode.Create);
            StreamWriter w = new StreamWriter(fs);

            // number of texture components
            w.WriteLine(nT.ToString());

            // background f0
            w.WriteLine(F0.ToString(cultureUS));

            // each texture comp.
            for (var i = 0; i < nT; i++)
            {
                w.WriteLine(texture[i].sorszam.ToString());
                w.WriteLine(texture[i].type);
                w.WriteLine(texture[i].fraction.ToString(cultureUS));
                w.WriteLine(texture[i].alpha.ToString(cultureUS));
                w.WriteLine(texture[i].beta.ToString(cultureUS));
                w.WriteLine(texture[i].gamma.ToString(cultureUS));
                w.WriteLine(texture[i].FWHM.ToString(cultureUS));
                w.WriteLine(texture[i].fiber_axis);
                w.WriteLine(texture[i].measured);
            }

            w.Close(); fs.Close();

        }

        /// <summary>
        /// Read ProjectDir>name>...temp.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_texture(string name)
        {
            // The file is parsed straight into texture, num_text and f0, so their previous values
            // are saved first for the catch to restore.
            string line;
            string filepath = ProjectDir + name + temp_data;

            if (file_exist(filepath, false))
            {
                FileStream fs = null;
                // Clone keeps the earlier array object for restoring, while the parsing below
                // writes into the elements of texture.
                texture_type[] texture_old = (texture_type[])texture.Clone();
                int num_text_old = num_text;
                double f0_old = f0;
                try
                {
                    fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    line = r.ReadLine();
                    // num_text and f0 are assigned before the per-component lines are parsed. If a
                    // later line is missing or malformed, the parse throws and the catch below
                    // closes the file, puts the components, num_text and f0 back and hands the
                    // error on to the caller's warning.
                    this.num_text = Int32.Parse(line);
                    line = r.ReadLine();
                    this.f0 = Double.Parse(line, cultureUS);

                    // A count in the file larger than the texture array makes texture[i] throw,
                    // which is caught below and undoes the load.
                    for (var i = 0; i < num_text; i++)
                    {
                        line = r.ReadLine();
                        texture[i].sorszam = Int32.Parse(line);
                        line = r.ReadLine();
                        texture[i].type = line;
                        line = r.ReadLine();
                        texture[i].fraction = Double.Parse(line, cultureUS);
                        line = r.ReadLine();
                        texture[i].alpha = Double.Parse(line, cultureUS);
                        line = r.ReadLine();
                        texture[i].beta = Double.Parse(line, cultureUS);
                        line = r.ReadLine();
                        texture[i].gamma = Double.Parse(line, cultureUS);
                        line = r.ReadLine();
                        texture[i].FWHM = Double.Parse(line, cultureUS);
                        line = r.ReadLine();
                        texture[i].fiber_axis = line;
                        line = r.ReadLine();
                        texture[i].measured = line;
                    }

                    r.Close(); fs.Close();
                    // The form is updated only after every line has parsed, so a broken file
                    // leaves the displayed values untouched.
                    textBox_num_text.Text = num_text.ToString();
                    textBox_free_f.Text = f0.ToString(cultureUS);
                    // NumericUpDown throws if num_text lies outside its Minimum and Maximum; that
                    // exception also reaches the outer catch, which restores the data and
                    // rethrows.
                    numericUpDown_edit.Value = num_text;
                    numericUpDown_edit.Enabled = true;
                    button_edit.Enabled = true;
                    button_remove.Enabled = true;
                    button_clear.Enabled = true;
                    button_plot_pole.Enabled = true;
                    button_fit.Enabled = true;
                    button_Taylor.Enabled = true;
                    // The list is rebuilt with eight display lines per component. fiber_axis is
                    // not shown, and measured appears under the label "major".
                    listBox_texture.Items.Clear();
                    for (var i = 0; i < num_text; i++)
                    {
                        // A failure while formatting one component shows a message and moves on to
                        // the next, so the other components still appear.
                        try
                        {
                            listBox_texture.Items.Add("texture comp. #" + texture[i].sorszam);
                            listBox_texture.Items.Add("fraction \t =  " + texture[i].fraction.ToString(cultureUS));
                            listBox_texture.Items.Add("phi_1 \t =  " + texture[i].alpha.ToString(cultureUS));
                            listBox_texture.Items.Add("PHI  \t =  " + texture[i].beta.ToString(cultureUS));
                            listBox_texture.Items.Add("phi_2 \t =  " + texture[i].gamma.ToString(cultureUS));
                            listBox_texture.Items.Add("FWHM \t =  " + texture[i].FWHM.ToString(cultureUS));
                            listBox_texture.Items.Add("major \t =  " + texture[i].measured);
                            listBox_texture.Items.Add("--------------------");
                        }
                        catch
                        {
                            MessageBox.Show("Wrong texture tpye!");
                        }
                    }

                }
                catch (Exception)
                {
                    // The stream is closed before rethrowing, and throw without an argument keeps
                    // the original exception and stack trace for the caller.
                    if (fs != null) fs.Close();
                    texture = texture_old; num_text = num_text_old; f0 = f0_old;
                    throw;
                }
            }
        }

        /// <summary>
        /// Write ProjectDir>name>...hkl.dat file
        /// </summary>
        /// <param name="name"></param>
        private void write_hkl(string name)
        {
            // The whole text box, line breaks included, is written with a single WriteLine, so a
            // multi-line hkl list stays multi-line in the file.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + hkl_data, FileMode.Create);
            StreamWriter w = new StreamWriter(fs);
            string line;

            line = textBox_hkl.Text;
            w.WriteLine(line);

            w.Close(); fs.Close();
        }

        /// <summary>
        /// Read ProjectDir>name>...hkl.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_hkl(string name)
        {
            // Lines are read until the end of the stream; any exception is swallowed, leaving the
            // lines read so far in textBox_hkl.
            string path = ProjectDir + name;
            string line = "";
            string filepath = path + hkl_data;
            if (file_exist(filepath, false))
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    // The lines replace what textBox_hkl held. Blank lines are dropped, and each
                    // kept line is trimmed and ended with "\r\n".
                    textBox_hkl.Text = "";
                    while (r.EndOfStream == false)
                    {
                        line = r.ReadLine();
                        // Only zero-length lines are skipped; a line of spaces passes the check,
                        // trims to "" and adds an empty line.
                        if (line.Length > 0) textBox_hkl.Text += line.Trim() + "\r\n";
                    }

                    r.Close(); fs.Close();
                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// Write ProjectDir>name>...plot.dat file
        /// </summary>
        /// <param name="name"></param>
        /// <param name="_1D"></param>
        private void write_plot(string name, string _1D)
        {
            // Writes sixteen labelled lines in the order read_plot expects. The checkbox states
            // are stored as "y" or "n".
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + plot_data, FileMode.Create);
            StreamWriter w = new StreamWriter(fs);
            string line;

            line = "sample alpha = " + textBox_alpha_sample.Text;
            w.WriteLine(line);
            line = "sample beta  = " + textBox_beta_sample.Text;
            w.WriteLine(line);
            line = "sample gamma = " + textBox_gamma_sample.Text;
            w.WriteLine(line);

            line = "min 2theta [deg] = " + textBox_min2th.Text;
            w.WriteLine(line);
            line = "max 2theta [deg] = " + textBox_max2th.Text;
            w.WriteLine(line);

            line = "min phi    [deg] = " + textBox_min_phi.Text;
            w.WriteLine(line);
            line = "max phi    [deg] = " + textBox_max_phi.Text;
            w.WriteLine(line);

            line = "detector height [mm]  = " + textBox_hip.Text;
            w.WriteLine(line);
            line = "pixel resolution   = " + textBox_det_resolution.Text;
            w.WriteLine(line);
            line = "contrast           = " + textBox_contrast.Text;
            w.WriteLine(line);

            line = "FWHM peaks   [deg] = " + textBox_fwhm_peaks.Text;
            w.WriteLine(line);
            line = "2theta range [deg] = " + textBox_range.Text;
            w.WriteLine(line);

            // The 1D flag comes from the caller rather than a control, and read_plot reads this
            // line but ignores its value.
            line = "plot 1D pattern = " + _1D; w.WriteLine(line);

            // An empty integrated band is stored as 0, so its line always carries a value.
            if (textBox_int_band.Text.Length == 0)
                line = "integrated band [mm] = 0";
            else
                line = "integrated band [mm] = " + textBox_int_band.Text;

            w.WriteLine(line);

            string stat = checkBox_show_fractions.Checked ? "y" : "n";
            line = "show texture fractions = " + stat;
            w.WriteLine(line);
            stat = checkBox_1D_y0.Checked ? "y" : "n";
            line = "plot 1D z0 = " + stat;
            w.WriteLine(line);
            stat = checkBox_plot_band.Checked ? "y" : "n";
            line = "plot band = " + stat;
            w.WriteLine(line);

            w.Close(); fs.Close();
        }

        /// <summary>
        /// Read ProjectDir>name>...plot.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_plot(string name)
        {
            // Reads the lines of write_plot by position; a missing trailing line leaves its
            // control unchanged, and exceptions are swallowed.
            string line;
            string filepath = ProjectDir + name + plot_data;
            if (file_exist(filepath, false))
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    line = r.ReadLine();
                    if (line != null) textBox_alpha_sample.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_beta_sample.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_gamma_sample.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_min2th.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_max2th.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_min_phi.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_max_phi.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_hip.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_det_resolution.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_contrast.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_fwhm_peaks.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_range.Text = getPar(line);

                    // This line must still be consumed so that the lines after it stay aligned
                    // with the order in write_plot.
                    line = r.ReadLine(); // don't read 1D flag
                    line = r.ReadLine();
                    if (line != null) textBox_int_band.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null)
                    {
                        // A value other than "y" or "n", including "" from getPar, leaves the
                        // checkbox as it was.
                        if (getPar(line) == "y") checkBox_show_fractions.Checked = true;
                        if (getPar(line) == "n") checkBox_show_fractions.Checked = false;
                    }
                    line = r.ReadLine();
                    if (line != null)
                    {
                        if (getPar(line) == "y") checkBox_1D_y0.Checked = true;
                        if (getPar(line) == "n") checkBox_1D_y0.Checked = false;
                    }
                    line = r.ReadLine();
                    if (line != null)
                    {
                        if (getPar(line) == "y") checkBox_plot_band.Checked = true;
                        if (getPar(line) == "n") checkBox_plot_band.Checked = false;
                    }

                    r.Close(); fs.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Write ProjectDir>name>...scan.dat file
        /// </summary>
        /// <param name="name"></param>
        private void write_scan(string name)
        {
            // Writes the scan settings in the order read_scan expects. Cake mode decides which of
            // the phi range and the band carries real values; the other is written as 0.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + scan_data, FileMode.Create);
            StreamWriter w = new StreamWriter(fs);
            string line;

            line = "h = " + textBox_scan_h.Text;
            w.WriteLine(line);
            line = "k = " + textBox_scan_k.Text;
            w.WriteLine(line);
            line = "l = " + textBox_scan_l.Text;
            w.WriteLine(line);
            line = "sample alpha = " + textBox_scan_alpha.Text;
            w.WriteLine(line);
            line = "sample beta = " + textBox_scan_beta.Text;
            w.WriteLine(line);
            line = "sample gamma = " + textBox_scan_gamma.Text;
            w.WriteLine(line);

            string stat = checkBox_cake.Checked ? "y" : "n";
            line = "cake mode = " + stat;
            w.WriteLine(line);

            // Example: with cake mode on and phi from 0 to 90, the file holds min 0, max 90 and
            // band 0; with it off, both phi values are 0 and the band text is stored.
            string vmin = checkBox_cake.Checked ? textBox_scan_min_phi.Text : "0";
            line = "min phi [deg] = " + vmin;
            w.WriteLine(line);
            string vmax = checkBox_cake.Checked ? textBox_scan_max_phi.Text : "0";
            line = "max phi [deg] = " + vmax;
            w.WriteLine(line);

            // Band is the reverse of the phi range: stored only when cake mode is off.
            string vband = checkBox_cake.Checked ? "0" : textBox_band.Text;
            line = "band  [mm] = " + vband;
            w.WriteLine(line);

            line = "tolerance [%] = " + textBox_tolerance.Text;
            w.WriteLine(line);

            line = "scan rot_y min = " + textBox_rot_y_min.Text;
            w.WriteLine(line);
            line = "scan rot_y max = " + textBox_rot_y_max.Text;
            w.WriteLine(line);
            line = "scan rot_z min = " + textBox_rot_z_min.Text;
            w.WriteLine(line);
            line = "scan rot_z max = " + textBox_rot_z_max.Text;
            w.WriteLine(line);
            line = "delta rot = " + textBox_delta_rot.Text;
            w.WriteLine(line);

            w.Close();
            fs.Close();
        }

        /// <summary>
        /// Read ProjectDir>name>...scan.dat file
        /// </summary>
        /// <param name="name"></param>
        private void read_scan(string name)
        {
            // Reads the lines of write_scan by position. The zeros written for the inactive mode
            // are read back too, so loading a cake-mode project sets the band box to "0".
            string line;
            string filepath = ProjectDir + name + scan_data;

            if (file_exist(filepath, false))
            {
                try
                {
                    FileStream fs = new FileStream(filepath, FileMode.Open);
                    StreamReader r = new StreamReader(fs);

                    line = r.ReadLine();
                    if (line != null) textBox_scan_h.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_scan_k.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_scan_l.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_scan_alpha.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_scan_beta.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_scan_gamma.Text = getPar(line);

                    // The cake-mode line is applied before the phi and band lines, and a value
                    // other than "y" or "n" leaves the checkbox unchanged.
                    line = r.ReadLine();

                    if (line != null)
                    {
                        if (getPar(line) == "y") checkBox_cake.Checked = true;
                        if (getPar(line) == "n") checkBox_cake.Checked = false;
                    }
                    line = r.ReadLine();
                    if (line != null) textBox_scan_min_phi.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_scan_max_phi.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_band.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_tolerance.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_rot_y_min.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_rot_y_max.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_rot_z_min.Text = getPar(line);
                    line = r.ReadLine();
                    if (line != null) textBox_rot_z_max.Text = getPar(line);

                    line = r.ReadLine();
                    if (line != null) textBox_delta_rot.Text = getPar(line);

                    r.Close(); fs.Close();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Write ProjectDir>name>...material.xtex file
        /// </summary>
        /// <param name="name"></param>
        private void write_xtex(string name)
        {
            // The file name comes from the material text plus ".xtex", and "/" is added here,
            // unlike in the other writers. The file holds just the material name.
            string path = ProjectDir + name;
            Directory.CreateDirectory(path);
            FileStream fs = new FileStream(path + "/" + comboBox_material.Text + ".xtex", FileMode.Create);
            StreamWriter w = new StreamWriter(fs);
            string line;

            line = comboBox_material.Text;
            w.WriteLine(line);

            w.Close(); fs.Close();
        }

        /// <summary>
        /// Write the collected informations for a new project
        /// </summary>
        private void writeAll(string _1D)
        {
            // Writers run in this order for the same project name. The first exception stops the
            // rest: files already written stay on disk, later ones are not written, and num_text
            // and f0 go unchanged to write_temp.
            try
            {
                write_pole_fig(textBox_project.Text);
                write_experimental(textBox_project.Text);
                write_texture(textBox_project.Text);
                write_xtex(textBox_project.Text);
                write_temp(textBox_project.Text, num_text, f0);
                write_hkl(textBox_project.Text);
                write_plot(textBox_project.Text, _1D);
                write_scan(textBox_project.Text);
            }
            catch (Exception)
            {
                // One message covers a failure in any writer, without saying which file failed.
                MessageBox.Show(@"Error when writing files.", @"Error when writing", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

        }

        /// <summary>
        /// Returns the text after the first occurrence of strStart, or "" when strStart is absent
        /// or nothing follows it. Example: getAfter("a=b=c", "=") gives "b=c". Unlike getPar,
        /// whitespace is kept and further "=" signs are allowed.
        /// </summary>
        private string getAfter(string strSource, string strStart)
        {
            if (strSource.Contains(strStart))
            {
                int start = strSource.IndexOf(strStart, 0) + strStart.Length;
                int fin = strSource.Length;
                // fin > start holds only if at least one character follows the match; "key=" with
                // "=" gives "".
                if (fin > start)
                    return strSource.Substring(start, fin - start);
                return "";
            }
            return "";
        }

        #endregion functions
    }
}
