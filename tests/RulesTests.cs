/*
 * States the rules that the panel's jobs depend on. It covers how Add and Edit keep the volume
 * fractions summing to at most 1 and refuse non-positive values, and how a min/max pair is checked
 * on Leave. It also covers how the private helpers ReplaceComma and getPar normalise numbers and
 * read "name = value" lines. The helpers are called directly through Panel.Call on a form that is
 * never shown. The other tests drive the form's handlers and record message boxes with Dialogs.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Control_Panel_X_TEX;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RulesTests
{
    [Fact]
    public void AddRefusesFractionsOverTheFreeOneAndNonPositiveValues()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.6");
            Panel.AddComponent(form, "0.5");
            // After 0.6 the free fraction is 0.4, so 0.5 is refused as too large. A zero fraction
            // and a zero FWHM are refused as non-positive.
            Panel.AddComponent(form, "0");
            Panel.AddComponent(form, "0.1", fwhm: "0");
            Assert.Equal(new[] {
                "Error: No more free random fraction.\nThe sum of vol.fractions (including random component) has to be 1.",
                "Error: Zero or negative vol.fraction not allowed.",
                "Error: Zero or negative FWHM not allowed." }, dialogs.Shown);
            Assert.Equal("1", Panel.Text(form, "textBox_num_text"));
            Assert.Equal("0.4", Panel.Text(form, "textBox_free_f"));
            // A fraction equal to the free one is accepted and brings the free fraction to exactly
            // 0.
            Panel.AddComponent(form, "0.4");
            Assert.Equal("0", Panel.Text(form, "textBox_free_f"));
        }
    }

    [Fact]
    public void EditGivesTheOldFractionBackBeforeTakingTheNewOne()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            Panel.AddComponent(form, "0.3");
            Panel.AddComponent(form, "0.2");
            Panel.Get<NumericUpDown>(form, "numericUpDown_edit").Value = 1;
            // The components are 0.3 and 0.2, so 0.5 is free. Editing #1 gives its 0.3 back,
            // leaving 0.8 available, so 0.81 is refused and 0.8 is accepted.
            Panel.Type(form, "textBox_fraction", "0.81");
            Panel.Click(form, "button_edit");
            Assert.StartsWith("Error: No more free random fraction.", dialogs.All);
            // A refused edit leaves both the component and the free fraction unchanged.
            Assert.Equal("0.5", Panel.Text(form, "textBox_free_f"));
            Panel.Type(form, "textBox_fraction", "0.8");
            Panel.Click(form, "button_edit");
            Assert.Single(dialogs.Shown);
            Assert.Equal("fraction \t =  0.8", Panel.Get<ListBox>(form, "listBox_texture").Items[1]);
            Assert.Equal("0", Panel.Text(form, "textBox_free_f"));
        }
    }

    [Fact]
    public void MinMustBeStrictlyBelowMax()
    {
        using (Dialogs dialogs = new Dialogs())
        using (Form1 form = Panel.Start())
        {
            TextBox min = Panel.Get<TextBox>(form, "textBox_rot_y_min");
            TextBox max = Panel.Get<TextBox>(form, "textBox_rot_y_max");
            Panel.Type(form, "textBox_rot_y_min", "10", "textBox_rot_y_max", "10");
            // Leaving the max field checks the pair: equal values fail, and both fields turn pink.
            Panel.Raise(max, "OnLeave", EventArgs.Empty);
            Assert.Equal(Color.LightPink, min.BackColor);
            Assert.Equal(Color.LightPink, max.BackColor);
            Assert.Equal("Error: Wrong values!\ncurrently:\nscan rot_y min >= scan rot_y max\n\nThis should be:\nscan rot_y min < scan rot_y max", dialogs.All);
            max.Text = "10.5";
            // 10.5 is now above the min of 10, so both fields are cleared to white together.
            Panel.Raise(max, "OnLeave", EventArgs.Empty);
            Assert.Equal(Color.White, min.BackColor);
            Assert.Equal(Color.White, max.BackColor);
        }
    }

    [Fact]
    public void ReplaceCommaTurnsOnlyALoneCommaIntoADot()
    {
        using (Form1 form = new Form1())
        {
            Assert.Equal("1.5", Panel.Call(form, "ReplaceComma", "1,5"));
            // A comma is kept when the text also holds a dot or more than one comma, as in a
            // thousands separator.
            Assert.Equal("1,000.5", Panel.Call(form, "ReplaceComma", "1,000.5"));
            Assert.Equal("1,2,3", Panel.Call(form, "ReplaceComma", "1,2,3"));
        }
    }

    [Fact]
    public void GetParReadsTheValueAfterASingleEqualsSign()
    {
        using (Form1 form = new Form1())
        {
            Assert.Equal("0.154", Panel.Call(form, "getPar", "lambda[nm] = 0,154"));
            // The value's comma becomes a dot and its inner spaces are removed.
            Assert.Equal("CuZn", Panel.Call(form, "getPar", "material = Cu Zn"));
            // More than one equals sign, an empty value, no equals sign or a null line all give
            // the empty string rather than an error.
            Assert.Equal("", Panel.Call(form, "getPar", "a = b = c"));
            Assert.Equal("", Panel.Call(form, "getPar", "h ="));
            Assert.Equal("", Panel.Call(form, "getPar", "no value"));
            Assert.Equal("", Panel.Call(form, "getPar", new object[] { null }));
        }
    }
}
