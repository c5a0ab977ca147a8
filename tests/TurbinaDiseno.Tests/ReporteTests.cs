/*
 * Runs the real program once for the whole test class, with r_tip 1.0, r_hub 0.1, 3 blades, 2
 * segments and 2 m/s. Each test then finds a header line in the text report and reads the numeric
 * rows after it. Reporte holds the parsing helpers, and a table ends at the first row whose first
 * field is not a number.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TurbinaDiseno;
using Xunit;

// One run of the program, as a user starts it, serves every test of the report.
public class ReporteFixture : IDisposable
{
    /// <summary>
    /// The tests also use this value as the expected number of rows per table and sections per
    /// block.
    /// </summary>
    public const int N_segmentos = 2;
    /// <summary>
    /// GetTempFileName creates the file, the program overwrites it, and Dispose deletes it.
    /// </summary>
    public readonly string Salida = Path.GetTempFileName();
    public readonly string[] Lineas;

    public ReporteFixture()
    {
        // The arguments follow Main's usage order, with the report file as the last.
        Reporte.Ejecutar("1.0", "0.1", "3", N_segmentos.ToString(), "2.0", Salida);
        Lineas = File.ReadAllLines(Salida);
    }

    public void Dispose() => File.Delete(Salida);
}

public static class Reporte
{
    /// <summary>
    /// Calls Main through the assembly entry point. It is static, so the target is null, and the
    /// argument array is wrapped as Main's single parameter.
    /// </summary>
    public static void Ejecutar(params string[] args) => typeof(TEHAA).Assembly.EntryPoint.Invoke(null, new object[] { args });

    // The report writes its numbers with the current culture's separators.
    const NumberStyles Estilo = NumberStyles.Float | NumberStyles.AllowThousands;
    public static double Num(string s) => double.Parse(s, Estilo, CultureInfo.CurrentCulture);

    /// <summary>
    /// Empty entries are dropped, so the spaces used to align columns never become fields.
    /// </summary>
    public static string[] Campos(string linea) => linea.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    // Rows after line 'inicio' as long as they begin with a number.
    public static string[][] Tabla(string[] lineas, int inicio) =>
        lineas.Skip(inicio + 1).Select(Campos).TakeWhile(c => c.Length > 0 && double.TryParse(c[0], Estilo, CultureInfo.CurrentCulture, out _)).ToArray();

    /// <summary>
    /// Returns the index of the first line at or after desde that contains texto.
    /// </summary>
    public static int Linea(string[] lineas, string texto, int desde = 0) =>
        Array.FindIndex(lineas, desde, l => l.Contains(texto));

    /// <summary>
    /// Reads the last field of the first line containing the label as a number.
    /// </summary>
    public static double Valor(string[] lineas, string etiqueta) => Num(Campos(lineas[Linea(lineas, etiqueta)]).Last());
}

public class ReporteTests : IClassFixture<ReporteFixture>
{
    readonly string[] L;
    const int N = ReporteFixture.N_segmentos;

    public ReporteTests(ReporteFixture f) { L = f.Lineas; }

    /// <summary>
    /// lineasCabecera counts the header lines starting at the matched one. For example, 4 puts the
    /// first data row 4 lines below the title.
    /// </summary>
    string[][] Filas(string cabecera, int lineasCabecera) =>
        Reporte.Tabla(L, Reporte.Linea(L, cabecera) + lineasCabecera - 1);

    [Fact]
    public void Turbina_Output1_YResultadosPorSeccion()
    {
        double Ptcm = Reporte.Valor(L, "Ptcm [W]");
        double omega = Reporte.Valor(L, "Nominal omega");
        Assert.True(Ptcm > 0);
        Assert.InRange(omega, 1, 19);
        // Cp must match Ptcm divided by Power Raw within 6e-4. Each per-section row must carry the
        // nominal omega in its third field.
        Assert.Equal(Ptcm / Reporte.Valor(L, "Power Raw [W]"), Reporte.Valor(L, "Cp []"), 6e-4);
        var filas = Filas("r [m]     v1 [m/s]", 1);
        Assert.Equal(N, filas.Length);
        Assert.All(filas, f => Assert.Equal(omega, Reporte.Num(f[2])));
    }

    [Fact]
    public void TorqueVsOmega_FilasConPotenciaPositiva()
    {
        var filas = Filas("Raw Power [W]", 1);
        Assert.NotEmpty(filas);
        // The fourth field of each row must be positive.
        Assert.All(filas, f => Assert.True(Reporte.Num(f[3]) > 0));
    }

    [Fact]
    public void SectionGeometry_102PuntosPorSeccion()
    {
        // Each section header puts its index right-aligned in 10 characters and is followed by
        // exactly 102 points, one per outline row.
        for (int i = 0; i < N; i++)
            Assert.Equal(102, Reporte.Tabla(L, Reporte.Linea(L, string.Format("Section {0,10:D}", i)) + 1).Length);
    }

    [Fact]
    public void CloudGeometry_NubeDeCadaSeccion()
    {
        int inicio = Reporte.Linea(L, "Point Cloud");
        // Each line containing "dteta" after the "Point Cloud" title opens one block, and there
        // must be one block per section.
        int[] bloques = Enumerable.Range(inicio, L.Length - inicio).Where(k => L[k].Contains("dteta")).ToArray();
        Assert.Equal(N, bloques.Length);
        foreach (int k in bloques)
        {
            var puntos = Reporte.Tabla(L, k);
            // Each block must hold a whole, nonzero number of 102-point outlines.
            Assert.True(puntos.Length > 0 && puntos.Length % 102 == 0);
        }
    }

    [Fact]
    public void BladeStress_TablasConUnaFilaPorSeccion()
    {
        Assert.Equal(N, Filas("Section Structural Properties", 3).Length);
        Assert.Equal(N, Filas("Forces by Momentum Theory", 4).Length);
        Assert.Equal(N, Filas("Forces by Blade Theory", 4).Length);
        Assert.Equal(N, Filas("Output   : Stresses", 4).Length);
    }

    [Fact]
    public void BladeStress_lcaEnMetrosYSignoDeLaTensionNormal()
    {
        Assert.EndsWith("[rad]", L[Reporte.Linea(L, "Section Structural Properties") + 2]);
        // The third header line must end in "[rad]", and in each row the sixth field must be
        // smaller than the eleventh.
        Assert.All(Filas("Section Structural Properties", 3), f => Assert.True(Reporte.Num(f[5]) < Reporte.Num(f[10])));
        var momentos = Filas("Forces by Momentum Theory", 4);
        var tensiones = Filas("Output   : Stresses", 4);
        for (int i = 0; i < N; i++)
            Assert.True(Reporte.Num(momentos[i][10]) * Reporte.Num(tensiones[i][2]) >= 0);
    }

    [Fact]
    public void SectionGeometry_ContornoGiradoYEscaladoPorLaCuerda()
    {
        // A fresh instance gives the unit-chord outline that the printed points are compared
        // against.
        double[,] perfil = new CoeficientesAerodinamicos().perfilNACA0012;
        var secciones = Filas("r [m]     v1 [m/s]", 1);
        for (int i = 0; i < N; i++)
        {
            double lc = Reporte.Num(secciones[i][4]);
            var puntos = Reporte.Tabla(L, Reporte.Linea(L, string.Format("Section {0,10:D}", i)) + 1);
            for (int j = 0; j < 102; j++)
            {
                double distancia = Math.Sqrt(Math.Pow(Reporte.Num(puntos[j][0]), 2) + Math.Pow(Reporte.Num(puntos[j][1]), 2));
                // Rotating about the origin and scaling uniformly keep each point's distance from
                // the origin equal to the chord times its unit-chord distance. This checks the
                // scale and the point order without knowing the angle.
                Assert.Equal(lc * Math.Sqrt(perfil[j, 0] * perfil[j, 0] + perfil[j, 1] * perfil[j, 1]), distancia, 2e-4);
            }
        }
    }

    [Fact]
    public void Main_NumeroDeArgumentosErroneo_SaleConCodigo1SinFichero()
    {
        // The file name is unique, so the file cannot already exist.
        string salida = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        try
        {
            // Five arguments instead of six.
            Reporte.Ejecutar("1.0", "0.1", "3", "2", salida);
            Assert.Equal(1, Environment.ExitCode);
            Assert.False(File.Exists(salida));
        }
        finally
        {
            // ExitCode belongs to the whole process, so it is reset here to keep it from becoming
            // the test host's exit code.
            Environment.ExitCode = 0;
        }
    }
}
