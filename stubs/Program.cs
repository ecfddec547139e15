// Stand-in for the computing programs that the panel starts: x_tex_pole_figure.exe,
// x_tex_detector.exe, x_tex_scan.exe, x_tex_taylor.exe and x_tex_fit.exe. The real ones are
// simulations that plot through gnuplot; this one computes and plots nothing. It takes its job
// from the name it was started under, reads the files that the panel saved in the project folder
// given as its one argument and prints one line made from their values. As the fit, it writes the
// fitted files with the fractions scaled to sum to 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Control_Panel_X_TEX.Stubs
{
    static class Program
    {
        static int Main(string[] args)
        {
            string job = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            string folder = args.Length > 0 ? args[0] : "";
            try
            {
                switch (job)
                {
                    case "x_tex_pole_figure":
                        var pole = Values(folder, "x_tex_pole_figure_data.dat");
                        string[] temp = Lines(folder, "x_tex_temp.dat");
                        Console.WriteLine("pole figure {" + pole["h"] + " " + pole["k"] + " " + pole["l"] + "}: resolution " + pole["resolution"] +
                                          ", maximum " + pole["maximum"] + ", material " + Values(folder, "x_tex_experimental_data.dat")["material"] +
                                          ", " + temp[0] + " components, free fraction " + temp[1]);
                        break;
                    case "x_tex_detector":
                        var plot = Values(folder, "x_tex_plot_data.dat");
                        var experimental = Values(folder, "x_tex_experimental_data.dat");
                        int hkl = Lines(folder, "x_tex_hkl_data.dat").Count(line => line.Trim().Length > 0);
                        Console.WriteLine((plot["plot 1D pattern"] == "y" ? "1D pattern" : "2D image") + ": material " + experimental["material"] +
                                          ", wavelength " + experimental["lambda[nm]"] + " nm, detector distance " + experimental["detector distance [mm]"] +
                                          " mm, " + hkl + " hkl lines, 2theta " + plot["min 2theta [deg]"] + " to " + plot["max 2theta [deg]"] + " deg");
                        break;
                    case "x_tex_scan":
                        var scan = Values(folder, "x_tex_scan_data.dat");
                        Console.WriteLine("scan " + scan["h"] + " " + scan["k"] + " " + scan["l"] + ": cake mode " + scan["cake mode"] +
                                          ", rot_y " + scan["scan rot_y min"] + " to " + scan["scan rot_y max"] + ", rot_z " + scan["scan rot_z min"] +
                                          " to " + scan["scan rot_z max"] + ", delta rot " + scan["delta rot"] + ", tolerance " + scan["tolerance [%]"] + " %");
                        break;
                    case "x_tex_taylor":
                        string material = Values(folder, "x_tex_experimental_data.dat")["material"];
                        Console.WriteLine("Taylor: material " + material + string.Concat(Components(Lines(folder, "x_tex_temp.dat"))
                                          .Select(c => "; component " + c[0] + " fraction " + c[2])));
                        break;
                    case "x_tex_fit":
                        Fit(folder);
                        break;
                    default:
                        Console.Error.WriteLine("unknown program name: " + job);
                        return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(job + ": cannot read the project in '" + folder + "': " + ex.Message);
                return 1;
            }
        }

        static string[] Lines(string folder, string file)
        {
            return File.ReadAllLines(Path.Combine(folder, file));
        }

        /// <summary>The "key = value" lines of a data file, keys and values trimmed.</summary>
        static Dictionary<string, string> Values(string folder, string file)
        {
            return Lines(folder, file).Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());
        }

        /// <summary>The components of x_tex_temp.dat: after the count and the free fraction, nine lines each.</summary>
        static IEnumerable<string[]> Components(string[] temp)
        {
            int count = int.Parse(temp[0]);
            return Enumerable.Range(0, count).Select(i => temp.Skip(2 + 9 * i).Take(9).ToArray());
        }

        /// <summary>Scales the fractions so that they sum to 1 and the free fraction is 0.</summary>
        static void Fit(string folder)
        {
            List<string[]> components = Components(Lines(folder, "x_tex_temp.dat")).ToList();
            double sum = components.Sum(c => double.Parse(c[2], CultureInfo.InvariantCulture));
            foreach (string[] c in components)
                c[2] = (double.Parse(c[2], CultureInfo.InvariantCulture) / sum).ToString(CultureInfo.InvariantCulture);

            var temp = new List<string> { components.Count.ToString(), "0" };
            var texture = new List<string> { "Num. Text. Comp. = " + components.Count, "-----------------" };
            foreach (string[] c in components)
            {
                temp.AddRange(c);
                texture.AddRange(new[] { "texture comp. #" + c[0], "fraction \t =  " + c[2], "phi_1 \t =  " + c[3], "PHI  \t =  " + c[4],
                                         "phi_2 \t =  " + c[5], "FWHM \t =  " + c[6], "major \t =  " + c[8], "--------------------" });
            }
            File.WriteAllLines(Path.Combine(folder, "x_tex_temp_fitted.dat"), temp);
            File.WriteAllLines(Path.Combine(folder, "x_tex_texture_data_fitted.dat"), texture);
            Console.WriteLine("fit: wrote x_tex_temp_fitted.dat and x_tex_texture_data_fitted.dat, fractions " +
                              string.Join(" ", components.Select(c => c[2])) + ", free fraction 0");
        }
    }
}
