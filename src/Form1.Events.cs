/*
 * Event handlers for the main form. Leave handlers on the numeric text boxes run
 * ValidateIntTextbox or ValidateDoubleTextbox, and for min/max pairs also CompareMinMaxTextBoxes,
 * then tint the box light pink on failure or white on success; every handler ends by turning a
 * blank box white. Leaving either box of a pair checks that box, then the pair's order, then
 * checks the partner box again. The remaining handlers show tooltips, turn Enter into Tab, load
 * the selected texture entry into the edit fields when the edit counter changes, and release form
 * components on disposal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Control_Panel_X_TEX
{
    public partial class Form1 : Form
    {
        #region Input Validation Events
        private void textBox_scan_k_Leave(object sender, EventArgs e)
        {
            // The colour goes to textBox_scan_k by name, not to sender, so only the validator sees
            // the cast sender.
            if (!ValidateIntTextbox(sender as TextBox, false, true))
            {
                textBox_scan_k.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_k.BackColor = Color.White;
            }
            // This check runs after validation, so a blank box ends white even when the validator
            // rejected it; an empty field is never flagged on leave.
            if (textBox_scan_k.Text.Length == 0)
            {
                textBox_scan_k.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Same pattern as textBox_scan_k_Leave, with the same integer validator and flags.
        /// </summary>
        private void textBox_scan_l_Leave(object sender, EventArgs e)
        {
            if (!ValidateIntTextbox(sender as TextBox, false, true))
            {
                textBox_scan_l.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_l.BackColor = Color.White;
            }
            if (textBox_scan_l.Text.Length == 0)
            {
                textBox_scan_l.BackColor = Color.White;
            }
        }

        private void textBox_scan_alpha_Leave(object sender, EventArgs e)
        {
            // Uses the double validator, with the second argument true, where the k and l boxes
            // pass false.
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_scan_alpha.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_alpha.BackColor = Color.White;
            }
            if (textBox_scan_alpha.Text.Length == 0)
            {
                textBox_scan_alpha.BackColor = Color.White;
            }
        }

        private void textBox_scan_beta_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_scan_beta.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_beta.BackColor = Color.White;
            }
            if (textBox_scan_beta.Text.Length == 0)
            {
                textBox_scan_beta.BackColor = Color.White;
            }
        }

        private void textBox_scan_gamma_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_scan_gamma.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_gamma.BackColor = Color.White;
            }
            if (textBox_scan_gamma.Text.Length == 0)
            {
                textBox_scan_gamma.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Leaving the min box checks it alone, then its order against the max box, then the max
        /// box again.
        /// </summary>
        private void textBox_rot_y_min_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_rot_y_min.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_rot_y_min, textBox_rot_y_max, true, label21, label22))
            {
                // This branch is reached only when the min box passes on its own, so a failed
                // comparison marks both boxes, since either one may be the value to change.
                textBox_rot_y_min.BackColor = Color.LightPink;
                textBox_rot_y_max.BackColor = Color.LightPink;
            }
            else
            {
                textBox_rot_y_min.BackColor = Color.White;
                // The partner is checked again with the third argument false; a max box left pink
                // by an earlier failed comparison turns white once the pair is in order.
                if (!ValidateDoubleTextbox(textBox_rot_y_max, true, false))
                {
                    textBox_rot_y_max.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_rot_y_max.BackColor = Color.White;
                }
            }
            // Blanks are reset after all checks, so an empty partner does not stay pink from a
            // comparison that involved it.
            if (textBox_rot_y_min.Text.Length == 0)
            {
                textBox_rot_y_min.BackColor = Color.White;
            }
            if (textBox_rot_y_max.Text.Length == 0)
            {
                textBox_rot_y_max.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Mirrors the min handler with the roles swapped; CompareMinMaxTextBoxes still gets the
        /// boxes in min, max order, with label21 and label22.
        /// </summary>
        private void textBox_rot_y_max_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_rot_y_max.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_rot_y_min, textBox_rot_y_max, true, label21, label22))
            {
                textBox_rot_y_min.BackColor = Color.LightPink;
                textBox_rot_y_max.BackColor = Color.LightPink;
            }
            else
            {
                textBox_rot_y_max.BackColor = Color.White;
                // Here the min box is the one checked again with the third argument false.
                if (!ValidateDoubleTextbox(textBox_rot_y_min, true, false))
                {
                    textBox_rot_y_min.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_rot_y_min.BackColor = Color.White;
                }
            }

            if (textBox_rot_y_min.Text.Length == 0)
            {
                textBox_rot_y_min.BackColor = Color.White;
            }
            if (textBox_rot_y_max.Text.Length == 0)
            {
                textBox_rot_y_max.BackColor = Color.White;
            }

        }

        /// <summary>
        /// Same pair logic as the y rotation handlers, applied to the z boxes with label23 and
        /// label24.
        /// </summary>
        private void textBox_rot_z_min_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_rot_z_min.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_rot_z_min, textBox_rot_z_max, true, label23, label24))
            {
                textBox_rot_z_min.BackColor = Color.LightPink;
                textBox_rot_z_max.BackColor = Color.LightPink;
            }
            else
            {
                textBox_rot_z_min.BackColor = Color.White;
                if (!ValidateDoubleTextbox(textBox_rot_z_max, true, false))
                {
                    textBox_rot_z_max.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_rot_z_max.BackColor = Color.White;
                }
            }
            if (textBox_rot_z_min.Text.Length == 0)
            {
                textBox_rot_z_min.BackColor = Color.White;
            }
            if (textBox_rot_z_max.Text.Length == 0)
            {
                textBox_rot_z_max.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Mirror of the z min handler for the max box.
        /// </summary>
        private void textBox_rot_z_max_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_rot_z_max.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_rot_z_min, textBox_rot_z_max, true, label23, label24))
            {
                textBox_rot_z_min.BackColor = Color.LightPink;
                textBox_rot_z_max.BackColor = Color.LightPink;
            }
            else
            {
                textBox_rot_z_max.BackColor = Color.White;
                if (!ValidateDoubleTextbox(textBox_rot_z_min, true, false))
                {
                    textBox_rot_z_min.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_rot_z_min.BackColor = Color.White;
                }
            }
            if (textBox_rot_z_min.Text.Length == 0)
            {
                textBox_rot_z_min.BackColor = Color.White;
            }
            if (textBox_rot_z_max.Text.Length == 0)
            {
                textBox_rot_z_max.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Like the tolerance box, this passes false as the second validator argument, unlike the
        /// angle boxes.
        /// </summary>
        private void textBox_delta_rot_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, false, true))
            {
                textBox_delta_rot.BackColor = Color.LightPink;
            }
            else
            {
                textBox_delta_rot.BackColor = Color.White;
            }
            if (textBox_delta_rot.Text.Length == 0)
            {
                textBox_delta_rot.BackColor = Color.White;
            }
        }

        private void textBox_tolerance_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, false, true))
            {
                textBox_tolerance.BackColor = Color.LightPink;
            }
            else
            {
                textBox_tolerance.BackColor = Color.White;
            }
            if (textBox_tolerance.Text.Length == 0)
            {
                textBox_tolerance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Single box with the same double validator flags as the scan angles.
        /// </summary>
        private void textBox_band_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_band.BackColor = Color.LightPink;
            }
            else
            {
                textBox_band.BackColor = Color.White;
            }
            if (textBox_band.Text.Length == 0)
            {
                textBox_band.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Same pair logic for the scan phi boxes, with label18 and label19 passed to the
        /// comparison.
        /// </summary>
        private void textBox_scan_min_phi_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_scan_min_phi.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_scan_min_phi, textBox_scan_max_phi, true, label18, label19))
            {
                textBox_scan_min_phi.BackColor = Color.LightPink;
                textBox_scan_max_phi.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_min_phi.BackColor = Color.White;
                if (!ValidateDoubleTextbox(textBox_scan_max_phi, true, false))
                {
                    textBox_scan_max_phi.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_scan_max_phi.BackColor = Color.White;
                }
            }
            if (textBox_scan_min_phi.Text.Length == 0)
            {
                textBox_scan_min_phi.BackColor = Color.White;
            }
            if (textBox_scan_max_phi.Text.Length == 0)
            {
                textBox_scan_max_phi.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Mirror of the phi min handler; the phi min box is the one checked again.
        /// </summary>
        private void textBox_scan_max_phi_Leave(object sender, EventArgs e)
        {
            if (!ValidateDoubleTextbox(sender as TextBox, true, true))
            {
                textBox_scan_max_phi.BackColor = Color.LightPink;
            }
            else if (!CompareMinMaxTextBoxes(textBox_scan_min_phi, textBox_scan_max_phi, true, label18, label19))
            {
                textBox_scan_min_phi.BackColor = Color.LightPink;
                textBox_scan_max_phi.BackColor = Color.LightPink;
            }
            else
            {
                textBox_scan_max_phi.BackColor = Color.White;
                if (!ValidateDoubleTextbox(textBox_scan_min_phi, true, false))
                {
                    textBox_scan_min_phi.BackColor = Color.LightPink;
                }
                else
                {
                    textBox_scan_min_phi.BackColor = Color.White;
                }
            }
            if (textBox_scan_min_phi.Text.Length == 0)
            {
                textBox_scan_min_phi.BackColor = Color.White;
            }
            if (textBox_scan_max_phi.Text.Length == 0)
            {
                textBox_scan_max_phi.BackColor = Color.White;
            }
        }
        #endregion Input Validation Events

        private void label_f_MouseClick(object sender, MouseEventArgs e)
        {
            // f0 is formatted with the default ToString, so its decimal separator follows the
            // current culture.
            string text = "f_r = " + f0.ToString();
            // The tooltip is anchored to textBox_free_f, not to the label that was clicked, and
            // stays visible for 3000 ms.
            toolTip_f.Show(text, textBox_free_f, 3000);
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.Return == e.KeyCode)
            {
                // Enter is turned into a simulated Tab, so focus moves to the next control in tab
                // order.
                SendKeys.Send("{TAB}");
                // Setting Handled stops the Enter key from being processed further, for example by
                // a default button.
                e.Handled = true;
            }
        }

        private void numericUpDown_edit_ValueChanged(object sender, EventArgs e)
        {
            int index = -1;
            try
            {
                // The counter is 1-based and texture is 0-based, so a value of 3 gives index 2.
                // Math.Round on a decimal rounds halves to even, so 2.5 becomes 2 and 3.5 becomes
                // 4. Convert.ToInt32 throws on values outside the int range, and the catch maps
                // that to -1.
                index = Convert.ToInt32(Math.Round(numericUpDown_edit.Value, 0)) - 1;
            }
            catch
            {
                index = -1;
            }
            // The bound is num_text, the count of texture entries in use, not the array's length.
            if ((index >= 0) && (index < num_text))
            {
                // Copies the selected entry's fields into the edit controls, each formatted with
                // the default ToString.
                textBox_fraction.Text = texture[index].fraction.ToString();
                textBox_alpha.Text = texture[index].alpha.ToString();
                textBox_beta.Text = texture[index].beta.ToString();
                textBox_gamma.Text = texture[index].gamma.ToString();
                textBox_FWHM.Text = texture[index].FWHM.ToString();
                // measured is set as the combo box text directly, so a value that is not in its
                // item list still shows.
                comboBox_measured.Text = texture[index].measured;
            }
            else
            {
                // The error appears only when textures exist. With none, the counter is snapped
                // silently, which avoids a message box on every change.
                if ((listBox_texture.Items.Count > 0) && (num_text > 0))
                {
                    // The message gives the 1-based counter value and num_text + 1 as the
                    // exclusive upper bound.
                    MessageBox.Show("Wrong Edit index: " + (index + 1).ToString() + "\nIt has to be larger than 0 and smaller than " + (num_text + 1).ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                // Snaps an out-of-range counter to the nearer end. With num_text = 5, a value of 7
                // (index 6) gives dif_last = 2 and dif_first = 6, so the counter goes to 5. A
                // value of 0 (index -1) gives 5 and 1, so it goes to 1. When the new value
                // differs, setting Value raises ValueChanged again, and this handler runs with an
                // index in range.
                int dif_last = Math.Abs(num_text - index - 1);
                // This reduces to the absolute value of index, the distance of the counter value
                // from 1.
                int dif_first = Math.Abs(1 - index - 1);
                if (dif_last < dif_first)
                {
                    numericUpDown_edit.Value = num_text;
                }
                else
                {
                    numericUpDown_edit.Value = 1;
                }

            }
        }

        private void textBox_project_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // The delays are set again on each hover: 500 ms before the tip appears, 3000 ms
                // on screen, and 200 ms between tips. ShowAlways shows the tip even when the form
                // is not active.
                toolTip_project.AutoPopDelay = 3000;
                toolTip_project.InitialDelay = 500;
                toolTip_project.ReshowDelay = 200;
                toolTip_project.ShowAlways = true;
                // The tip is built from the current text on each hover, so a value too long for
                // the box can still be read in full.
                toolTip_project.SetToolTip(textBox_project, textBox_project.Text);
            }
            catch
            {
            }
        }

        private void checkBox_tooltips_CheckedChanged(object sender, EventArgs e)
        {
            // Active switches every tip on toolTip_for_labels on or off without removing them, so
            // re-checking the box brings them back.
            toolTip_for_labels.Active = checkBox_tooltips.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit Dispose; on the finalizer
            // path, disposing is false and it is skipped.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base Form disposal runs in both cases, after the components have been released.
            base.Dispose(disposing);
        }
    }
}
