/*
 * Tests seccion_aspa's grid searches and its single-point evaluation. Buscar runs the same grid
 * through Compute_OptPotencia, which logs each improvement, or through Compute_OptPotencia2 with
 * its last argument false. Escribir captures whatever the writer receives. The tests compare the
 * last logged improvement with the state the section keeps.
 */
using System;
using System.IO;
using System.Linq;
using TurbinaDiseno;
using Xunit;

public class SeccionAspaTests
{
    // Small grid over omega, teta and lc for one section at r = 0.5 m of a 3-blade rotor in 2 m/s.
    static void Buscar(seccion_aspa s, StreamWriter w, bool registro)
    {
        if (registro)
            s.Compute_OptPotencia(2.0, 3, 0.5, 6.0, 14.0, 2.0, 0.001, 0.4, 0.05, 0.05, 0.3, 0.05, w);
        else
            s.Compute_OptPotencia2(2.0, 3, 0.5, 6.0, 14.0, 2.0, 0.001, 0.4, 0.05, 0.05, 0.3, 0.05, w, false);
    }

    static string[] Escribir(Action<StreamWriter> accion)
    {
        var m = new MemoryStream();
        // Disposing the writer flushes it into the MemoryStream before ToArray reads the bytes.
        using (var w = new StreamWriter(m))
            accion(w);
        return System.Text.Encoding.UTF8.GetString(m.ToArray()).Split('\n');
    }

    /// <summary>
    /// The row after the last "ErrorPi" header is the final improvement found.
    /// </summary>
    static string[] UltimaMejora(string[] log) =>
        Reporte.Campos(log[Array.FindLastIndex(log, l => l.Contains("ErrorPi")) + 1]);

    [Fact]
    public void Compute_OptPotencia_UltimaMejoraEsLaMejorPotencia()
    {
        var s = new seccion_aspa();
        string[] log = Escribir(w => Buscar(s, w, true));
        // Each "ErrorPi" line is followed by a row whose sixth field is read as the power. These
        // must end at their maximum and match potenciaOpt.
        double[] mejoras = log.Select((l, k) => (l, k)).Where(p => p.l.Contains("ErrorPi"))
            .Select(p => Reporte.Num(Reporte.Campos(log[p.k + 1])[5])).ToArray();
        Assert.True(mejoras.Length > 1);
        Assert.Equal(mejoras.Max(), mejoras.Last());
        Assert.Equal(s.potenciaOpt, mejoras.Last(), 1e-3);
    }

    [Fact]
    public void Compute_OptPotencia2_GuardaElMejorEstado()
    {
        // A logged search on a separate instance gives the reference best point. The silent search
        // on a second instance must then have kept the same state.
        string[] mejor = UltimaMejora(Escribir(w => Buscar(new seccion_aspa(), w, true)));
        var s = new seccion_aspa();
        string[] informe = Escribir(w => { Buscar(s, w, false); s.print(w); });

        Assert.Equal(s.potenciaOpt, s.Pild);
        // The third, fourth and fifth fields of the improvement row are compared with omega, teta
        // and lc.
        Assert.Equal(Reporte.Num(mejor[2]), s.omega, 1e-3);
        Assert.Equal(Reporte.Num(mejor[3]), s.teta, 1e-3);
        Assert.Equal(Reporte.Num(mejor[4]), s.lc, 1e-3);
        // print must report the same Pild that the object holds.
        Assert.Equal(s.Pild, Reporte.Num(Reporte.Campos(informe.First(l => l.Contains("Pild [W]"))).Last()), 1e-3);
    }

    [Fact]
    public void Compute_FiTiPi_PuntoBuenoYEstadoRechazado()
    {
        var s = new seccion_aspa { r = 0.325, teta = 0.191, lc = 0.165 };
        Assert.True(s.Compute_FiTiPi(2.0, 3, 11.0, 1.0, null, false));
        // Picm and Pild must agree within 5 percent of their mean, and the power must be positive.
        Assert.True(2.0 * Math.Abs(s.Picm - s.Pild) / Math.Abs(s.Picm + s.Pild) <= 0.05);
        Assert.True(s.Pild > 0);

        s.teta = 1.4; // alfa <= 0
        // The same call with this teta must return false.
        Assert.False(s.Compute_FiTiPi(2.0, 3, 11.0, 1.0, null, false));
    }
}
