using System;
using System.IO;

namespace TurbinaDiseno
{
    /// <summary>
    /// Aerodynamic coefficients CL and CD of the NACA 0012 from alfa and the Reynolds number, and
    /// the structural properties of its outline for a unit chord.
    /// </summary>
    public class CoeficientesAerodinamicos
    {
        // Parámetros del perfil
        public double[,] perfilNACA0012;    // contorno del perfil para cuerda unidad: 51 puntos extradós (borde de salida -> borde de ataque) y 51 intradós (borde de ataque -> borde de salida)

        // Propiedades de la sección ( cuerda unidad, las escala TEHAA.BladeStressAnalisys )
        public double Area;             // área de la sección
        public double Icc;              // momento de inercia respecto al eje de la cuerda por el centro de área
        public double Inn;              // momento de inercia respecto al eje normal por el centro de área
        public double Jpp;              // momento polar = Icc + Inn
        public double xca, yca;         // centro de área
        public double xcp, ycp;         // centro de presiones ( lo fija BladeStressAnalisys )
        public double lca;              // distancia del borde de ataque al centro de área

        // Constructor
        public CoeficientesAerodinamicos()
        {
            perfilNACA0012 = new double[102, 2];
            for (int k = 0; k < 51; k++)
            {
                // Cosine spacing puts more points near the leading edge, where the outline bends
                // most. Row 50 and row 51 are both the leading edge (0, 0).
                double x = 0.5 * (1.0 + Math.Cos(Math.PI * k / 50.0));
                double yt = 5.0 * 0.12 * (0.2969 * Math.Sqrt(x) - 0.1260 * x - 0.3516 * x * x + 0.2843 * x * x * x - 0.1015 * x * x * x * x);
                perfilNACA0012[k, 0] = x;
                perfilNACA0012[k, 1] = yt;
                perfilNACA0012[101 - k, 0] = x;
                perfilNACA0012[101 - k, 1] = -yt;
            }
        }

        /// <summary>
        /// Stall angle [rad]: about 9 degrees at Re 1e5 growing to 16 degrees at Re 5e6, linear in
        /// log10(Re) and held at those ends outside that range.
        /// </summary>
        double AlfaPerdida(double NumReynolds)
        {
            double s = (Math.Log10(NumReynolds) - 5.0) / (Math.Log10(5.0e6) - 5.0);
            s = Math.Max(0.0, Math.Min(1.0, s));
            return (9.0 + 7.0 * s) * Math.PI / 180.0;
        }

        // Coeficiente de sustentación: placa delgada 2*pi*alfa hasta la pérdida, placa plana después
        public double GetCL(double alfa, double NumReynolds)
        {
            if (Math.Abs(alfa) <= AlfaPerdida(NumReynolds))
                return 2.0 * Math.PI * alfa;
            return 2.0 * Math.Sin(alfa) * Math.Cos(alfa);
        }

        // Coeficiente de resistencia: fricción turbulenta de placa plana por el factor de forma del espesor t/c = 0.12,
        // más 2 sin^2(alfa) tras la pérdida
        public double GetCD(double alfa, double NumReynolds)
        {
            double CD = 2.0 * 0.074 * Math.Pow(NumReynolds, -0.2) * (1.0 + 2.0 * 0.12 + 60.0 * Math.Pow(0.12, 4));
            if (Math.Abs(alfa) > AlfaPerdida(NumReynolds))
                CD += 2.0 * Math.Sin(alfa) * Math.Sin(alfa);
            return CD;
        }

        /// <summary>
        /// Area, centroid and second moments of the closed outline perfilNACA0012 for a unit chord,
        /// integrated over the polygon edges (Green's theorem). Nothing is written to foutput.
        /// </summary>
        public void SectionProperties(StreamWriter foutput)
        {
            double Sx = 0.0, Sy = 0.0, Ixx = 0.0, Iyy = 0.0;
            Area = 0.0;
            for (int k = 0; k < 102; k++)
            {
                double x0 = perfilNACA0012[k, 0], y0 = perfilNACA0012[k, 1];
                double x1 = perfilNACA0012[(k + 1) % 102, 0], y1 = perfilNACA0012[(k + 1) % 102, 1];
                double c = x0 * y1 - x1 * y0;
                Area += c / 2.0;
                Sx += (x0 + x1) * c / 6.0;
                Sy += (y0 + y1) * c / 6.0;
                Ixx += (y0 * y0 + y0 * y1 + y1 * y1) * c / 12.0;
                Iyy += (x0 * x0 + x0 * x1 + x1 * x1) * c / 12.0;
            }
            xca = Sx / Area;
            yca = Sy / Area;
            // Teorema de Steiner: momentos referidos al centro de área
            Icc = Ixx - Area * yca * yca;
            Inn = Iyy - Area * xca * xca;
            Jpp = Icc + Inn;
            lca = xca;
        }
    }
}
