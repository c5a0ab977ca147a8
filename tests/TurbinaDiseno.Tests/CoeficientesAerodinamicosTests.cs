/*
 * Checks CoeficientesAerodinamicos directly: the lift slope and the odd/even symmetry of CL and
 * CD, the stall switch and how it moves with Reynolds number, the fall of attached drag with
 * Reynolds number, and the section properties and shape of the built outline.
 */
using System;
using TurbinaDiseno;
using Xunit;

public class CoeficientesAerodinamicosTests
{
    readonly CoeficientesAerodinamicos C = new CoeficientesAerodinamicos();
    static double Grados(double g) => g * Math.PI / 180.0;

    [Fact]
    public void CL_PendienteYSimetria_CD_Par()
    {
        Assert.Equal(2.0 * Math.PI * 0.05, C.GetCL(0.05, 1e6), 12);
        foreach (double alfa in new[] { 0.05, Grados(30) })
        {
            // 0.05 rad is attached and 30 degrees is stalled, so CL is shown odd and CD even in
            // alfa on both sides of stall.
            Assert.Equal(-C.GetCL(alfa, 1e6), C.GetCL(-alfa, 1e6), 12);
            Assert.Equal(C.GetCD(alfa, 1e6), C.GetCD(-alfa, 1e6), 12);
        }
    }

    [Fact]
    public void Perdida_CLCaeYCDSalta_AnguloCreceConRe()
    {
        // At Re 1e5 stall is at 9 degrees. At 8.5 degrees CL is 2*pi*0.148 = 0.93, and at 9.5
        // degrees it is sin(19 deg) = 0.33. CD goes from about 0.0185 to 0.0185 + 2*sin^2(9.5 deg)
        // = 0.073, which is more than 3 times as much.
        Assert.True(C.GetCL(Grados(9.5), 1e5) < C.GetCL(Grados(8.5), 1e5));
        Assert.True(C.GetCD(Grados(9.5), 1e5) > 3 * C.GetCD(Grados(8.5), 1e5));
        Assert.Equal(2.0 * Math.Sin(Grados(30)) * Math.Cos(Grados(30)), C.GetCL(Grados(30), 1e6), 12);
        // At a higher Reynolds number the same angle is still attached
        Assert.Equal(2.0 * Math.PI * Grados(12), C.GetCL(Grados(12), 5e6), 12);
        // At Re 1e5, 12 degrees is past stall and CL is sin(24 deg) = 0.41. At 5e6 it is
        // 2*pi*0.209 = 1.32.
        Assert.True(C.GetCL(Grados(12), 1e5) < C.GetCL(Grados(12), 5e6));
    }

    [Fact]
    public void CD_AdheridoBajaConRe()
    {
        // Attached CD scales with Re^-0.2, so it must fall strictly as Re grows.
        Assert.True(C.GetCD(0.05, 1e4) > C.GetCD(0.05, 1e5));
        Assert.True(C.GetCD(0.05, 1e5) > C.GetCD(0.05, 1e7));
    }

    [Fact]
    public void SectionProperties_ValoresDelNACA0012YContornoCerrado()
    {
        // A null writer is accepted because SectionProperties writes nothing. Tolerances are 3
        // percent relative.
        C.SectionProperties(null);
        // Unit-chord values of the four-digit law integrated analytically
        Assert.Equal(0.08221, C.Area, 0.08221 * 0.03);
        Assert.Equal(0.4204, C.xca, 0.4204 * 0.03);
        Assert.Equal(0.0, C.yca, 1e-9);
        Assert.Equal(6.810e-5, C.Icc, 6.810e-5 * 0.03);
        Assert.Equal(4.538e-3, C.Inn, 4.538e-3 * 0.03);

        double[,] p = C.perfilNACA0012;
        Assert.Equal(1.0, p[0, 0], 12);
        Assert.Equal(1.0, p[101, 0], 12);
        // Rows 50 and 51 must both be the leading edge at the origin, with the outline starting
        // and ending at the trailing edge x = 1.
        Assert.Equal(0.0, p[50, 0] + Math.Abs(p[50, 1]) + p[51, 0] + Math.Abs(p[51, 1]), 12);
        for (int k = 0; k < 51; k++)
            Assert.True(p[k, 1] >= 0 && p[101 - k, 1] <= 0);
    }
}
