/*
 * Runs the whole turbine design from six command-line arguments. It parses the five numeric
 * inputs, opens the report file named by the sixth, and passes the same TEHAA instance and writer
 * through five steps in the order written, starting with Turbina, before closing the file.
 */
using System;
using System.Globalization;
using System.IO;

namespace TurbinaDiseno
{
    class Program
    {
        // Diseño completo de la turbina: Output 1, curvas, geometría, nube de puntos y tensiones
        static void Main(string[] args)
        {
            // With any other count it prints the usage line and sets exit code 1 before any file
            // is opened, so no report file is created. The tests check both.
            if (args.Length != 6)
            {
                Console.WriteLine("Uso: TurbinaDiseno r_tip r_hub N_palas N_segmentos v1 salida.txt");
                Environment.ExitCode = 1;
                return;
            }
            // The invariant culture makes a dot the decimal separator whatever the machine's
            // locale. A malformed number throws before the output file exists.
            double r_tip = double.Parse(args[0], CultureInfo.InvariantCulture);
            double r_hub = double.Parse(args[1], CultureInfo.InvariantCulture);
            int N_palas = int.Parse(args[2], CultureInfo.InvariantCulture);
            int N_segmentos = int.Parse(args[3], CultureInfo.InvariantCulture);
            double v1 = double.Parse(args[4], CultureInfo.InvariantCulture);

            StreamWriter foutput = new StreamWriter(args[5]);
            TEHAA turbina = new TEHAA();
            turbina.Turbina(r_tip, r_hub, N_palas, N_segmentos, v1, foutput);
            turbina.Torque_vs_Omega_Curves(foutput);
            turbina.printSectionGeometry(foutput);
            turbina.printCloudGeometry(foutput);
            turbina.BladeStressAnalisys(foutput);
            // Closing flushes the writer, so the report is only complete on disk after this call.
            foutput.Close();
        }
    }
}
