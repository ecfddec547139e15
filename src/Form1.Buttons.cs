/*
 * Click handlers for the main form's buttons, all sharing form state: the project name in
 * textBox_project, the free random fraction f0, the component count num_text and the texture
 * array. Opening a project loads its data files; after that, the add, edit, remove and clear
 * handlers keep texture[0..num_text-1], the list box and the free fraction in step, so that the
 * component fractions plus f0 sum to 1. The plot, scan, Taylor and fit handlers validate their
 * inputs, save everything with writeAll and then start an external program or the fit dialog on
 * the project directory. Update and undo swap the fitted and unfitted data files on disk and
 * reload the texture.
 */
namespace Control_Panel_X_TEX
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using System.Diagnostics;

	public partial class Form1 : System.Windows.Forms.Form

	{
		/// <summary>
		/// Lets the user pick a file inside a project folder, takes the project name from its
		/// directory, then loads each of the project's data files. Every later handler builds paths
		/// from ProjectDir plus textBox_project.Text, so the name set here drives all of them.
		/// </summary>
		private void button_open_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.Title = "Project Name";
			// The dialog opens in the Projects folder under the current working directory.
			string foldernames = Directory.GetCurrentDirectory() + "/Projects";
			openFileDialog1.InitialDirectory = foldernames;
			openFileDialog1.Filter = "XTEX Files (*.xtex)|*.xtex|All Files (*.*)|*.*";
			openFileDialog1.FilterIndex = 1;
			// RestoreDirectory puts the working directory back after the dialog closes. Later
			// relative paths, such as the help document, depend on that directory.
			openFileDialog1.RestoreDirectory = true;

			if(openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				try
				{
					string file_name = Path.GetFileName(openFileDialog1.FileName);
					string path_name = openFileDialog1.FileName;
					// Backslashes become forward slashes so the directory can be compared with
					// ProjectDir and joined with the "/..." file names used elsewhere.
					string dir_name = Path.GetDirectoryName(path_name).Replace('\\', '/');

					// The project name is whatever getAfter returns for this directory and
					// ProjectDir.
					string project_name = getAfter(dir_name, ProjectDir);

					textBox_project.Text = project_name;

					// The file is accepted only if it lies under ProjectDir and yields a non-empty
					// project name. Otherwise only the text box changes and the stored file and
					// path fields keep their old values.
					if (project_name.Length>0 && dir_name.Contains(ProjectDir))
					{
						Filename = file_name;
						Pathname = path_name;
						Dirname = dir_name;

						MessageBox.Show("Filename:\n"+Filename+"\n\nDirectory:\n"+project_name+"\n\nPath:\n"+Dirname+"\n\n"+dotNET+"", "Project", MessageBoxButtons.OK, MessageBoxIcon.Information);

						// Each reader has its own try, so a missing or broken file only produces a
						// warning and the remaining files are still read. All readers take the
						// name just written to textBox_project.
						try
						{
							read_pole_fig(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_pole_figure_data.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						try
						{
							read_experimental(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_experimental_data.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						try
						{
							read_texture(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_temp.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						try
						{
							read_hkl(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_hkl_data.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						try
						{
							read_plot(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_plot_data.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						try
						{
							read_scan(textBox_project.Text);
						}
						catch (System.Exception ex)
						{
							MessageBox.Show("Warning!\nError when opening: \\x_tex_scan_data.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						// These buttons are enabled even when some of the reads above failed.
						button_plot_detector.Enabled = true;
						button_plot_pattern.Enabled = true;
						button_plot_pole.Enabled = true;
						button_fit.Enabled = true;
						button_scan.Enabled = true;
						button_Taylor.Enabled = true;

						// The replacement changes only the text box, and only if the user
						// confirms. The folder on disk and Dirname keep their spaces, and the
						// reads above have already used the original name.
						if (project_name.Contains(" "))
						{
							string pr_name = Regex.Replace(project_name, @"\s+", "_");

							if(MessageBox.Show("Directory:\n"+project_name+"\n\ncontains white space(s).\n\n Replace space(s) with '_' and continue?", "whitespace in project name", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
							{
								textBox_project.Text = pr_name;
							}
						}
					}
					else
					{
						MessageBox.Show("Wrong Project Name!\nYou must work in a subdirectory in Projects\\ directory.", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch(System.Security.SecurityException ex)
				{
					MessageBox.Show("Security error.\n\nError message: " + ex.Message + "\n\nDetails:\n\n" + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Appends one texture component from the input fields at slot num_text and takes its
		/// fraction out of the free random fraction. Both f0 and num_text are read back from their
		/// text boxes first, so those boxes hold the real state between clicks.
		/// </summary>
		private void button_add_Click(object sender, System.EventArgs e)
		{
			// These two parses are outside any try, so non-numeric text in either box throws
			// before any check runs.
			f0 = double.Parse(textBox_free_f.Text, cultureUS);
			num_text = int.Parse(textBox_num_text.Text);

			if (num_text <= max_texture)
			{
				if (ValidateTexture())
				{
					// diff is the free fraction that would remain. Example: free 0.6 and fraction
					// 0.25 give diff 0.35, so the component is stored and 0.35 is shown. A
					// fraction of 0.7 gives -0.1, and the first error below is shown instead.
					double diff = f0 - double.Parse(textBox_fraction.Text, cultureUS);
					double frac = double.Parse(textBox_fraction.Text, cultureUS);
					double fwhm = double.Parse(textBox_FWHM.Text, cultureUS);

					if (diff >= 0 && frac > 0 && fwhm > 0)
					{
						// sorszam is the 1-based number shown in the list; the array slot is
						// 0-based.
						texture[num_text].sorszam = num_text + 1;
						texture[num_text].type = comboBox_type.Text;
						texture[num_text].fraction = double.Parse(textBox_fraction.Text, cultureUS);
						texture[num_text].alpha = double.Parse(textBox_alpha.Text, cultureUS);
						texture[num_text].beta = double.Parse(textBox_beta.Text, cultureUS);
						texture[num_text].gamma = double.Parse(textBox_gamma.Text, cultureUS);
						texture[num_text].FWHM = double.Parse(textBox_FWHM.Text, cultureUS);
						texture[num_text].fiber_axis = comboBox_fiber_ax.Text;
						texture[num_text].measured = comboBox_measured.Text;
						f0 -= double.Parse(textBox_fraction.Text, cultureUS);

						// f0 now equals diff, so this branch mirrors the earlier check. The else
						// path restores f0 from the text box, which still holds the old free
						// fraction, and num_text is not increased.
						if(f0 >= 0)
						{
							num_text++;
							textBox_num_text.Text = num_text.ToString();
							textBox_free_f.Text = f0.ToString(cultureUS);
							numericUpDown_edit.Value = num_text;
							numericUpDown_edit.Enabled = true;
							button_edit.Enabled = true;
							button_remove.Enabled = true;
							button_clear.Enabled = true;
							button_plot_pole.Enabled = true;
							button_fit.Enabled = true;
							button_plot_detector.Enabled = true;
							button_plot_pattern.Enabled = true;
							button_scan.Enabled = true;
							button_Taylor.Enabled = true;

							// The list box is rebuilt from scratch: eight lines per component, a
							// number line, six value lines and a separator, for slots 0 to
							// num_text-1.
							listBox_texture.Items.Clear();
							for (int i = 0; i < num_text; i++)
							{
								try
								{
									listBox_texture.Items.Add("texture comp. #" + texture[i].sorszam.ToString());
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
						else
						{
							f0 = double.Parse(textBox_free_f.Text, cultureUS);
							MessageBox.Show("Fatal Error: negative random fraction.\nClose the application and start again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					else
					{
						// Each failed condition gets its own message, so one click can show up to
						// three errors in a row.
						if (diff < 0)
						{
							MessageBox.Show("No more free random fraction.\nThe sum of vol.fractions (including random component) has to be 1.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
						
						if (frac <= 0)
						{
							MessageBox.Show("Zero or negative vol.fraction not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}

						if (fwhm <= 0)
						{
							MessageBox.Show("Zero or negative FWHM not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
				}
				else
				{
					MessageBox.Show("Invalid texture component parameter:\nEmpty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Reached maximum number of texture components!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// After the user confirms, resets to an empty component list with a free fraction of 1 and
		/// disables everything that needs components or a fit. The texture array entries are not
		/// cleared; they are hidden only because every loop stops at num_text.
		/// </summary>
		private void button_clear_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("Are you sure you want to delete all texture items?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				listBox_texture.Items.Clear();
				f0 = 1;
				num_text = 0;
				textBox_free_f.Text = f0.ToString(cultureUS);
				textBox_num_text.Text = num_text.ToString();
				numericUpDown_edit.Value = 1;
				numericUpDown_edit.Enabled = false;
				button_edit.Enabled = false;
				button_remove.Enabled = false;
				button_clear.Enabled = false;
				button_plot_pole.Enabled = false;
				button_fit.Enabled = false;
				button_undo.Enabled = false;
				button_update.Enabled = false;
				button_update.BackColor = SystemColors.Control;
				button_undo.BackColor = SystemColors.Control;
				label_update.Enabled = false;
				label_undo.Enabled = false;
				button_plot_detector.Enabled = false;
				button_plot_pattern.Enabled = false;
				button_scan.Enabled = false;
				button_Taylor.Enabled = false;
			}
		}

		/// <summary>
		/// Removes only the last component, whatever the edit spinner shows, by lowering num_text.
		/// It then recomputes the free fraction from the remaining entries instead of adding the
		/// removed fraction back.
		/// </summary>
		private void button_remove_Click(object sender, System.EventArgs e)
		{
			f0 = double.Parse(textBox_free_f.Text, cultureUS);
			num_text = int.Parse(textBox_num_text.Text);

			if (num_text >= 1)
			{
				num_text--;
				textBox_num_text.Text = num_text.ToString();
				numericUpDown_edit.Value = num_text;
				// When the last component is removed, this mirrors button_clear_Click, with no
				// confirmation.
				if (num_text == 0)
				{
					f0 = 1;
					num_text = 0;
					textBox_free_f.Text = f0.ToString(cultureUS);
					textBox_num_text.Text = num_text.ToString();
					numericUpDown_edit.Value = 1;
					numericUpDown_edit.Enabled = false;
					button_edit.Enabled = false;
					button_remove.Enabled = false;
					button_clear.Enabled = false;
					button_plot_pole.Enabled = false;
					button_fit.Enabled = false;
					button_undo.Enabled = false;
					button_update.Enabled = false;
					button_update.BackColor = SystemColors.Control;
					button_undo.BackColor = SystemColors.Control;
					label_update.Enabled = false;
					label_undo.Enabled = false;
					button_plot_detector.Enabled = false;
					button_plot_pattern.Enabled = false;
					button_scan.Enabled = false;
					button_Taylor.Enabled = false;
				}

				double sum = 0;

				listBox_texture.Items.Clear();
				for (int i = 0; i < num_text; i++)
				{
					try
					{
						listBox_texture.Items.Add("texture comp. #" + texture[i].sorszam.ToString());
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
					sum += texture[i].fraction;
				}
				// The free fraction is 1 minus the sum of the components still counted. Example:
				// fractions 0.3 and 0.2, remove one, and 0.3 remains, so 0.7 is shown. With no
				// components left the loop does not run and 1 is shown. f0 itself is not updated
				// here; the next handler reads it back from this text box.
				sum = 1 - sum;
				textBox_free_f.Text = sum.ToString(cultureUS);
				if (sum < 0)
				{
					MessageBox.Show("Fatal Error: negative random fraction.\nClose the application and start again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// Overwrites the component chosen by the 1-based edit spinner with the input fields. Its
		/// old fraction is given back to the free fraction before the new one is taken away.
		/// </summary>
		private void button_edit_Click(object sender, System.EventArgs e)
		{
			f0 = double.Parse(textBox_free_f.Text, cultureUS);
			num_text = int.Parse(textBox_num_text.Text);
			int index = -1;
			try
			{
				// Converts the spinner's 1-based value to a 0-based index. If the conversion
				// throws, index stays -1 and the range check below rejects it.
				index = Convert.ToInt32(Math.Round(numericUpDown_edit.Value,0))-1;
			}
			catch
			{
				index =-1;
			}

			if ((index >= 0) && (index < num_text))
			{
				if (ValidateTexture())
				{
					// The old fraction is added back before the new one is checked. Example: free
					// 0.1, old 0.3, new 0.35 give diff 0.05, which is accepted and leaves f0 at
					// 0.05. A new value of 0.45 would give -0.05 and be rejected.
					double diff = f0 + texture[index].fraction - double.Parse(textBox_fraction.Text, cultureUS);
					double frac = double.Parse(textBox_fraction.Text, cultureUS);
					double fwhm = double.Parse(textBox_FWHM.Text, cultureUS);

					if (diff >= 0 && frac > 0 && fwhm > 0)
					{
						f0 += texture[index].fraction;
						// The component keeps its position, and its number is set again from the
						// index.
						texture[index].sorszam = index + 1;
						texture[index].type = comboBox_type.Text;
						texture[index].fraction = double.Parse(textBox_fraction.Text, cultureUS);
						texture[index].alpha = double.Parse(textBox_alpha.Text, cultureUS);
						texture[index].beta = double.Parse(textBox_beta.Text, cultureUS);
						texture[index].gamma = double.Parse(textBox_gamma.Text, cultureUS);
						texture[index].FWHM = double.Parse(textBox_FWHM.Text, cultureUS);
						texture[index].fiber_axis = comboBox_fiber_ax.Text;
						texture[index].measured = comboBox_measured.Text;
						f0 -= double.Parse(textBox_fraction.Text, cultureUS);

						if (f0 >= 0)
						{
							textBox_free_f.Text = f0.ToString(cultureUS);

							listBox_texture.Items.Clear();
							for (int i = 0; i < num_text; i++)
							{
								try
								{
									listBox_texture.Items.Add("texture comp. #" + texture[i].sorszam.ToString());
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
						else
						{
							f0 = double.Parse(textBox_free_f.Text, cultureUS);
							MessageBox.Show("Fatal Error: negative random fraction.\nClose the application and start again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
					else
					{
						if (diff < 0)
						{
							MessageBox.Show("No more free random fraction.\nThe sum of vol.fractions (including random component) has to be 1.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
						
						if (frac <= 0)
						{
							MessageBox.Show("Zero or negative vol.fraction not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}

						if (fwhm <= 0)
						{
							MessageBox.Show("Zero or negative FWHM not allowed.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
					}
				}
				else
				{
					MessageBox.Show("Invalid texture component parameter:\nEmpty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				// Shows the spinner value as entered; a failed conversion shows 0.
				MessageBox.Show("Wrong Edit index: " + (index + 1).ToString() + "\nIt has to be larger than 0 and smaller than " + (num_text + 1).ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// After validation, saves all project data and then starts the pole figure program on the
		/// project directory. Process.Start does not wait, so the form stays usable while the
		/// program runs.
		/// </summary>
		private void button_plot_pole_Click(object sender, System.EventArgs e)
		{
			if (ValidatePoleFigure())
			{
				// Write data to file:
				writeAll("n");

				button_plot_detector.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_scan.Enabled = true;
				button_fit.Enabled = true;
				button_Taylor.Enabled = true;

				string cmd = PoleFigExeName;
				// ProjectDir and the project name are joined directly, so the result is only a
				// valid path if ProjectDir ends with a separator. The argument is not quoted, so a
				// space in it would split it into separate command-line arguments.
				string args = ProjectDir + textBox_project.Text;
				try
				{
					new Process { StartInfo = { FileName = cmd, Arguments = args } }.Start();
				}

				catch (Win32Exception ex)
				{
					MessageBox.Show("Warning!\nAn error occurred when opening x_tex_pole_figure.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode +".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_pole_figure.exe\n" + ex.Message , "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}


		/// <summary>
		/// Follows the same steps as button_plot_pole_Click, with its own validation and
		/// TaylorExeName as the program.
		/// </summary>
		private void button_Taylor_Click(object sender, System.EventArgs e)
		{
			if (ValidateTaylor())
			{
				// Write data to file:
				writeAll("n");

				button_plot_detector.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_plot_pole.Enabled = true;
				button_scan.Enabled = true;
				button_fit.Enabled = true;

				string cmd = TaylorExeName;
				string args = ProjectDir + textBox_project.Text;
				try
				{
					new Process { StartInfo = { FileName = cmd, Arguments = args } }.Start();
				}

				catch (Win32Exception ex)
				{
					MessageBox.Show("Warning!\nAn error occurred when opening x_tex_taylor.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode +".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_taylor.exe\n" + ex.Message , "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
                
		/// <summary>
		/// Follows the same steps as button_plot_pole_Click, with Validate2Ddetector and
		/// DetectorExeName.
		/// </summary>
		private void button_plot_detector_Click(object sender, System.EventArgs e)
		{
			if (Validate2Ddetector())
			{
				// Write data to file:
				writeAll("n");

				button_scan.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_plot_pole.Enabled = true;
				button_fit.Enabled = true;
				button_Taylor.Enabled = true;

				string cmd = DetectorExeName;
				string args = ProjectDir + textBox_project.Text;
				try
				{
					new Process { StartInfo = { FileName = cmd, Arguments = args } }.Start();
				}

				catch (Win32Exception ex)
				{
					MessageBox.Show("Warning!\nAn error occurred when opening x_tex_detector.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode +".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_detector.exe\n" + ex.Message , "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Starts the same detector program as button_plot_detector_Click. The only difference is
		/// that writeAll receives "y" instead of "n"; this is the only handler that passes "y".
		/// </summary>
		private void button_plot_pattern_Click(object sender, System.EventArgs e)
		{
			if (Validate2Ddetector())
			{
				// Write data to file:
				writeAll("y");

				button_plot_detector.Enabled = true;
				button_scan.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_plot_pole.Enabled = true;
				button_fit.Enabled = true;
				button_Taylor.Enabled = true;

				string cmd = DetectorExeName;
				string args = ProjectDir + textBox_project.Text;
				try
				{
					new Process { StartInfo = { FileName = cmd, Arguments = args } }.Start();
				}

				catch (Win32Exception ex)
				{
					MessageBox.Show("Warning!\nAn error occurred when opening x_tex_detector.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode +".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_detector.exe\n" + ex.Message , "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Follows the same steps as button_plot_pole_Click, with ValidateScanning and ScanExeName.
		/// </summary>
		private void button_scan_Click(object sender, System.EventArgs e)
		{
			if (ValidateScanning())
			{
				// Write data to file:
				writeAll("n");

				button_plot_detector.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_plot_pattern.Enabled = true;
				button_plot_pole.Enabled = true;
				button_fit.Enabled = true;
				button_Taylor.Enabled = true;

				string cmd = ScanExeName;
				string args = ProjectDir + textBox_project.Text;
				try
				{
					new Process { StartInfo = { FileName = cmd, Arguments = args } }.Start();
				}

				catch (Win32Exception ex)
				{
					MessageBox.Show("Warning!\nAn error occurred when opening x_tex_scan.exe\n" + ex.Message + "\nError code: " + ex.ErrorCode +".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error!\nUnexpected error occurred when starting application x_tex_scan.exe\n" + ex.Message , "Error when starting", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
	        
		/// <summary>
		/// Saves with writeAll and closes when a project name is set. A name that is empty or a
		/// single space counts as unset; the user is then asked whether to close without saving.
		/// </summary>
		private void button_exit_Click(object sender, System.EventArgs e)
		{
			if (textBox_project.Text.Length > 0 && textBox_project.Text != " ")
			{
				writeAll("n");
				MessageBox.Show("Project saved to\n\nProject\\" + textBox_project.Text, "save", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				Close();
			}
			else
			{
				switch (MessageBox.Show("Warning: No Project Name\n\nExit without saving?\n", "warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
				{
					case DialogResult.Yes:
						Close();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Opens the help PDF if file_exist accepts it. The path is relative, so it is resolved
		/// against the current working directory.
		/// </summary>
		private void button_help_Click(object sender, System.EventArgs e)
		{
			const string docName = "Help/X-TEX-Help.pdf";
			if (file_exist(docName, false, true, false))
			{
				try
				{
					Process.Start(docName);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: " + docName + "\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Saves all data, arms the update button, then opens the fit dialog for the project
		/// directory. ShowDialog blocks this form until the dialog closes.
		/// </summary>
		private void button_fit_Click(object sender, System.EventArgs e)
		{
			if (ValidateFit())
			{
				// Write data to file:
				writeAll("n");

				// The update button is turned green only when it is not already enabled. If undo
				// was active, the button state flips back to update.
				if (button_update.Enabled == false)
				{
					button_update.Enabled = true;
					button_update.BackColor = System.Drawing.Color.FromArgb(0, 255, 127);
	        	  
					button_undo.BackColor = System.Drawing.SystemColors.Control;
					button_undo.Enabled = false;
					label_update.Enabled = true;
					label_undo.Enabled = false;
				}

				Form3 fit = new Form3(ProjectDir + textBox_project.Text);
				fit.ShowDialog();
			}
			else
			{
				MessageBox.Show("Empty field or wrong value!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Swaps the fitted and current files for both file pairs, then reloads the texture.
		/// Nothing happens, and no message is shown, unless all four files exist.
		/// </summary>
		private void button_update_Click(object sender, System.EventArgs e)
		{
			string temp_file = ProjectDir + textBox_project.Text + Form1.temp_data;
			string fit_temp_file = ProjectDir + textBox_project.Text + Form1.fit_temp_data;
			string temp = ProjectDir + textBox_project.Text + "/temp.dat";
			string ori_file = ProjectDir + textBox_project.Text + Form1.texture_data;
			string fit_file = ProjectDir + textBox_project.Text + Form1.fit_texture_data;

			if (file_exist(fit_file, false, true, false) && file_exist(fit_temp_file, false, true, false) && file_exist(ori_file, false, true, false) && file_exist(temp_file, false, true, false))
			{
				try
				{
					// The update and undo buttons always have opposite states, and the green one
					// marks the next swap.
					button_update.BackColor = System.Drawing.SystemColors.Control;
					button_update.Enabled = false;
					button_undo.Enabled = true;
					button_undo.BackColor = System.Drawing.Color.FromArgb(0, 255, 127);
					label_update.Enabled = false;
					label_undo.Enabled = true;
				}
				catch
				{
					MessageBox.Show("Warning!\nError when click update button.", "Error when clicking", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				try
				{
					// Each pair is exchanged in three moves through temp.dat, because File.Move
					// cannot overwrite an existing file. For the same reason, a leftover temp.dat
					// makes the first move throw.
					File.Move(temp_file, temp);
					File.Move(fit_temp_file, temp_file);
					File.Move(temp, fit_temp_file);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp_fitted.dat\nor\n\\x_tex_texture_data_fitted.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				try
				{
					File.Move(ori_file, temp);
					File.Move(fit_file, ori_file);
					File.Move(temp, fit_file);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp_fitted.dat\nor\n\\x_tex_texture_data_fitted.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				try
				{
					// Reads the swapped files so that the form shows the texture that is now
					// current.
					read_texture(textBox_project.Text);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Performs the same two file swaps as button_update_Click and flips the buttons the other
		/// way. Because a swap is its own inverse, running it again restores the previous files.
		/// </summary>
		private void button_undo_Click(object sender, System.EventArgs e)
		{
			string temp_file = ProjectDir + textBox_project.Text + Form1.temp_data;
			string fit_temp_file = ProjectDir + textBox_project.Text + Form1.fit_temp_data;
			string temp = ProjectDir + textBox_project.Text + "/temp.dat";
			string ori_file = ProjectDir + textBox_project.Text + Form1.texture_data;
			string fit_file = ProjectDir + textBox_project.Text + Form1.fit_texture_data;

			if (file_exist(fit_file, false, true, false) && file_exist(fit_temp_file, false, true, false) && file_exist(ori_file, false, true, false) && file_exist(temp_file, false, true, false))
			{
				try
				{
					button_undo.BackColor = System.Drawing.SystemColors.Control;
					button_undo.Enabled = false;
					button_update.Enabled = true;
					button_update.BackColor = System.Drawing.Color.FromArgb(0, 255, 127);
					label_update.Enabled = true;
					label_undo.Enabled = false;
				}
				catch
				{
					MessageBox.Show("Warning!\nError when click undo button.", "Error when clicking", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				try
				{
					// Same three-move exchange as in the update handler, through the same
					// temp.dat.
					File.Move(temp_file, temp);
					File.Move(fit_temp_file, temp_file);
					File.Move(temp, fit_temp_file);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp_fitted.dat\nor\n\\x_tex_texture_data_fitted.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				try
				{
					File.Move(ori_file, temp);
					File.Move(fit_file, ori_file);
					File.Move(temp, fit_file);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp_fitted.dat\nor\n\\x_tex_texture_data_fitted.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				try
				{
					// Reloads the texture after the files are swapped back.
					read_texture(textBox_project.Text);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show("Warning!\nError when opening: \\x_tex_temp.dat\n" + ex.Message + ".", "Error when opening", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
	}
}
