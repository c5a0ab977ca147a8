/*
 * Splits the blade span between r_hub and r_tip into equal segments, each a seccion_aspa at the
 * segment midpoint. It then tries integer rotor speeds and keeps the section states of the speed
 * with the largest summed Ptcm. From these it writes performance, geometry and stress reports to a
 * StreamWriter. Turbina must run first, because it builds both section lists and sets deltaR,
 * v1Nominal and the optimum state that the other four methods read. Totals are formed by summing
 * per-section values and multiplying by deltaR. Each of the five methods overwrites the shared
 * public fields, including the cursor sec_i, so their values depend on which method ran last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
namespace TurbinaDiseno
{
    public class TEHAA
    {

        /// <summary>
        /// Working sections, one per segment, ordered from hub to tip. Turbina recomputes them at
        /// each trial omega, and Torque_vs_Omega_Curves and the geometry printers read them
        /// afterwards.
        /// </summary>
        public List<seccion_aspa> secciones;
        /// <summary>
        /// Uses the same radii as secciones and holds the section states of the best omega found in
        /// Turbina. The per-section report and BladeStressAnalisys read from this list.
        /// </summary>
        public List<seccion_aspa> seccionesOptimas;
        /// <summary>
        /// Shared cursor into either list. After any method it points at the last element visited,
        /// and Turbina reads omegaNominal from it.
        /// </summary>
        public seccion_aspa sec_i;
        public double r_tip, r_hub;
        /// <summary>
        /// N_segmentos sets the length of both lists and every loop bound, so it must not change
        /// after Turbina without rebuilding them.
        /// </summary>
        public int N_segmentos, N_secciones, N_palas;
        /// <summary>
        /// Radial width of each segment, (r_tip - r_hub)/N_segmentos. It is the strip width that
        /// turns summed per-section values into totals, and it also enters the stress formulas.
        /// </summary>
        public double deltaR;
        public double v1, omega; // free stream speed , rotor speed
        /// <summary>
        /// Rotor totals; the report labels the cm values momentum theory and the ld values blade
        /// theory. Each method that computes them resets them to zero first and leaves the last
        /// computed set behind.
        /// </summary>
        public double Ptld, Ptcm, Ttcm, Ttld, Ftcm, Ftld;
        /// <summary>
        /// PotenciaBruta is recomputed for each v1 in the curve sweep. omegaNominal and v1Nominal
        /// are the reference values that scale that sweep.
        /// </summary>
        public double PotenciaBruta, omegaNominal, v1Nominal;

        /// <summary>
        /// Leaves both lists null, so Turbina must be called before any other method.
        /// </summary>
        public TEHAA()
        { }
        /// <summary>
        /// Builds the sections, sweeps omega, keeps the best state and writes the global and
        /// per-section reports. Needs N_segmentos of at least 1, because the section report reads
        /// element 0.
        /// </summary>
        public void Turbina(double r_tip, double r_hub, int N_palas, int N_segmentos, double v1, StreamWriter foutput)
        {

            //*******************************************************************************************************************************
            //* TURBINE: values are computed for for every section and then the power and Cp are calculated
            //*******************************************************************************************************************************
            double Ptotal_Maximum;

            this.r_tip = r_tip;
            this.r_hub = r_hub;
            this.N_palas = N_palas;
            this.N_segmentos = N_segmentos;
            this.v1 = v1;
            v1Nominal = v1;
            // Computed as π·r_tip²·v1³·1000. Example: r_tip = 1 m and v1 = 2 m/s give about
            // 25132.7 W, and Cp below divides Ptcm by this value.
            PotenciaBruta = System.Math.PI * r_tip * r_tip * v1 * v1 * v1 * 1000.0;
            //** Segmentos
            deltaR = (r_tip - r_hub) / N_segmentos;

            // Segmentación de la turbina en n_radios
            secciones = new List<seccion_aspa>();
            seccionesOptimas = new List<seccion_aspa>();
            // Each segment gets two distinct objects at radius r_hub + deltaR·(i+0.5). Example:
            // r_hub 0.2, r_tip 1.0 and 4 segments give deltaR 0.2 and radii 0.3, 0.5, 0.7, 0.9.
            // The working objects are recomputed on every trial speed, so the stored optimum needs
            // objects of its own.
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = new seccion_aspa();
                sec_i.r = r_hub + deltaR * (i + 0.5);
                secciones.Add(sec_i);
                sec_i = new seccion_aspa();
                sec_i.r = r_hub + deltaR * (i + 0.5);
                seccionesOptimas.Add(sec_i);

            }

            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Speed, lc, and teta  OPTIMIZATION considering Fprandtl");

            // Any trial whose Ptcm exceeds this tiny negative value becomes the first optimum. If
            // every trial stays below it, seccionesOptimas keeps its freshly created objects.
            Ptotal_Maximum = -1.0e-20;
            // The sweep uses the field omega itself, in integer steps from 1 to 19 rad/s. After
            // the loop the field holds 20, not the best speed, so omegaNominal is read from the
            // sections instead.
            for (omega = 1; omega < 20; omega++)
            {
                // Reset on each trial because these totals accumulate over the sections below.
                Ptcm = 0.0;
                Ptld = 0.0;
                Ttcm = 0.0;
                Ttld = 0.0;
                Ftcm = 0.0;
                Ftld = 0.0;
                
                for (int i = 0; i < N_segmentos; i++)
                {
                    sec_i = secciones.ElementAt(i);                    
                    sec_i.omega = omega;
                    // Each section is recomputed for this omega. Its Picm, Pild, Ticm, Tild, Ficm
                    // and Fild fields are read right after, so they must be set by this call.
                    sec_i.Compute_OptPotencia3(v1, N_palas, r_tip, sec_i.r, omega, 1.0e-3, 1.4, 0.01, 0.05, 0.5, 0.005, foutput,false);                    
                    Ptcm += sec_i.Picm;
                    Ptld += sec_i.Pild;
                    Ttcm += sec_i.Ticm;
                    Ttld += sec_i.Tild;
                    Ftcm += sec_i.Ficm;
                    Ftld += sec_i.Fild;
                   
                }

                // Midpoint-rule integration over the span: the per-section sum times the strip
                // width. Example: Picm values 100, 200, 300 and 400 with deltaR 0.2 give Ptcm 200.
                Ptcm *= deltaR;
                Ptld *= deltaR;
                Ttcm *= deltaR;
                Ttld *= deltaR;
                Ftcm *= deltaR;
                Ftld *= deltaR;
                // Only a strictly larger Ptcm replaces the stored optimum, so on a tie the lower
                // omega wins. Ptld plays no part in the choice.
                if (Ptcm > Ptotal_Maximum)
                {
                    for (int i = 0; i < N_segmentos; i++)
                    {
                        // The receiver is the optimum entry and the argument is the working entry
                        // at the same index. The totals recomputed below read back whatever this
                        // call leaves in seccionesOptimas.
                        seccionesOptimas.ElementAt(i).transferSectionData(secciones.ElementAt(i));
                    }

                    Ptotal_Maximum = Ptcm;
                }
            }
            
            // Totals are rebuilt from the stored optimum, because at this point the fields hold
            // the last trial (omega 19), not the best one.
            Ptcm = 0.0;
            Ptld = 0.0;
            Ttcm = 0.0;
            Ttld = 0.0;
            Ftcm = 0.0;
            Ftld = 0.0;
            for (int i = 0; i < N_segmentos; i++)
            {                
                sec_i = seccionesOptimas.ElementAt(i);
                // Same call with the roles reversed, so each working section is given the optimum
                // entry. Torque_vs_Omega_Curves and the geometry printers read secciones
                // afterwards.
                secciones.ElementAt(i).transferSectionData(sec_i);
                Ptcm += sec_i.Picm;
                Ptld += sec_i.Pild;
                Ttcm += sec_i.Ticm;
                Ttld += sec_i.Tild;
                Ftcm += sec_i.Ficm;
                Ftld += sec_i.Fild;
            }
            Ptcm *= deltaR;
            Ptld *= deltaR;
            Ttcm *= deltaR;
            Ttld *= deltaR;
            Ftcm *= deltaR;
            Ftld *= deltaR;

            // After the loop, sec_i is the last optimum section. Every section of a trial gets the
            // same omega, so any of them gives the nominal speed.
            omegaNominal = sec_i.omega;

            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Output 1 : OPTIMIZATION WITH TIP SPEED FACTOR GLOBAL RESULTS");
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Tip Radius R_tip [m]", r_tip));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Hub Radius R_hub [m]", r_hub));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Free stream speed v1 [m/s]", v1));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:D}", "Number of Blades N_blades", N_palas));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:D}", "Number of segments N_segments", N_segmentos));
            foutput.WriteLine();
            foutput.WriteLine("RESULTS");
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Nominal omega [rad/s]", omegaNominal));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Power Raw [W]", PotenciaBruta));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total power by Momentum Theory Ptcm [W]", Ptcm));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total Power by Blade Theory Ptld [W]", Ptld));            
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total Torque by Momentum Theory Ttcm [Nm]", Ttcm));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total Torque by Blade Theory Ttld [Nm]", Ttld));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total Axial Force by Momentum Theory Ftcm [N]", Ftcm));
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Total Axial Force by Blade Theory Ftld [N]", Ftld));
            // Cp uses the momentum-theory power. Example: Ptcm 10000 W over PotenciaBruta 25132.7
            // W gives 0.398.
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Power Factor Cp []", Ptcm / PotenciaBruta));            
            // Tip speed ratio ω·r_tip/v1. Example: 5 rad/s, 1 m and 2 m/s give 2.5.
            foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "Tip Factor Ctip []", omegaNominal * r_tip / v1Nominal));
            foutput.Flush();
            foutput.WriteLine();

            
            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("RESULTS BY SECTION");
            foutput.WriteLine();
            // The header comes from element 0, so an empty list makes ElementAt throw
            // ArgumentOutOfRangeException.
            sec_i = seccionesOptimas.ElementAt(0);
            sec_i.printSectionHeader(foutput);
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = seccionesOptimas.ElementAt(i);
                sec_i.printSectionData(foutput);
            }

        }

        /// <summary>
        /// Tabulates rotor totals over a grid of wind and rotor speeds around the nominal point,
        /// using the working sections. Needs Turbina first for v1Nominal, deltaR and the sections.
        /// Overwrites v1, omega, PotenciaBruta and the totals.
        /// </summary>
        public void Torque_vs_Omega_Curves(StreamWriter foutput)
        {
            bool flagStall;

            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Output 2 : Torque vs Omega Curves");
            foutput.WriteLine();
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S}",
                                        "Raw Power [W]", "v1 [m/s]","omega [r/s]", "Ptcm [W]","Ptld [W]",  "Ttcm [Nm]", "Ttld [Nm]", "Ftcm [N]", "Ftld [N]", "Full Positive Torque" );

            // Re-reads the nominal speed from the first optimum section, which holds the same
            // value Turbina stored.
            omegaNominal = seccionesOptimas.ElementAt(0).omega;
            // v1 runs from 0.25 to 1.75 times nominal in quarter steps, and floating accumulation
            // can shift the last step. Example: nominal 2 m/s gives 0.5, 1.0, ... 3.5, which is 7
            // wind speeds.
            v1 = 0.25 * v1Nominal;
            while (v1 < 2.0 * v1Nominal)  
            {
                PotenciaBruta = System.Math.PI * r_tip * r_tip * v1 * v1 * v1 * 1000.0;
                // omega runs from 0.2 to 2.9 times nominal in steps of 0.1, about 28 points per
                // wind speed. Example: nominal 5 rad/s gives 1.0, 1.5, ... 14.5. With omegaNominal
                // 0 this loop never runs, because 0 < 0 is false.
                omega = 0.2 * omegaNominal;
                while (omega < 3.0 * omegaNominal)
                {
                    flagStall = false;
                    Ptcm = 0.0;
                    Ptld = 0.0;
                    Ttcm = 0.0;
                    Ttld = 0.0;
                    Ftcm = 0.0;
                    Ftld = 0.0;
                    for (int i = 0; i < N_segmentos; i++)
                    {
                        sec_i = secciones.ElementAt(i);
                        // A false return sets flagStall and leaves that section out of the sums.
                        // The totals then cover only the sections that returned true, and the last
                        // column prints !flagStall.
                        if (sec_i.Compute_FiTiPi(v1, N_palas, omega, r_tip, foutput, false))
                        {
                            Ptcm += sec_i.Picm;
                            Ptld += sec_i.Pild;
                            Ttcm += sec_i.Ticm;
                            Ttld += sec_i.Tild;
                            Ftcm += sec_i.Ficm;
                            Ftld += sec_i.Fild;                            
                        }
                        else
                        {
                            flagStall = true;
                        }

                    }
                    Ptcm *= deltaR;
                    Ptld *= deltaR;
                    Ttcm *= deltaR;
                    Ttld *= deltaR;
                    Ftcm *= deltaR;
                    Ftld *= deltaR;
                    
                    // Operating points with zero or negative Ptcm are not written, so the table
                    // can have gaps in omega.
                    if (Ptcm > 0)
                    {
                        foutput.WriteLine("{0,12:N3} {1,12:N3} {2,12:N3} {3,12:N3} {4,12:N3} {5,12:N3} {6,12:N3} {7,12:N3} {8,12:N3} {9,12:D}",
                                                    PotenciaBruta, v1, omega, Ptcm, Ptld, Ttcm, Ttld, Ftcm, Ftld, !flagStall);
                        foutput.Flush();
                    }
                    omega += 0.1 * omegaNominal;
                }
                v1 += 0.25 * v1Nominal;
            }
        }
        
        /// <summary>
        /// Writes 102 outline points for each working section. The profile coordinates in
        /// perfilNACA0012 are rotated by teta and scaled by lc, and z is set to the section radius.
        /// </summary>
        public void printSectionGeometry(StreamWriter foutput)
        {
            double x,y,z;

            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Output 2 : Section Geometry");
            foutput.WriteLine();
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = secciones.ElementAt(i);                
                // Title of section i
                foutput.WriteLine("Section {0,10:D}", i);
                foutput.WriteLine();

                for (int j = 0; j < 102; j++)
                {
                    // Rotation by -teta in the x-y plane. Example: with teta 0 and lc 0.1, profile
                    // point (1, 0) becomes (0.1, 0), and with teta π/2 it becomes (0, -0.1).
                    x = (sec_i.Coef.perfilNACA0012[j, 0] * System.Math.Cos(sec_i.teta) + sec_i.Coef.perfilNACA0012[j, 1] * System.Math.Sin(sec_i.teta)) * sec_i.lc;
                    y = (-sec_i.Coef.perfilNACA0012[j, 0] * System.Math.Sin(sec_i.teta) + sec_i.Coef.perfilNACA0012[j, 1] * System.Math.Cos(sec_i.teta)) * sec_i.lc;
                    z = sec_i.r;

                    foutput.WriteLine("{0,10:N4} {1,10:N4} {2,10:N4}", x, y, z);
                }
                foutput.Flush();
            }
        }
        /// <summary>
        /// Writes a denser point cloud for each working section, interpolating radius, chord and
        /// teta across the segment at about 1 mm radial and 1 degree angular spacing. Needs at
        /// least two sections, because each one takes its changes in lc and teta from a neighbour.
        /// </summary>
        public void printCloudGeometry(StreamWriter foutput)
        {
            double lc, teta, r, x, y, deltaLc, deltaTeta;
            int nPuntosZ, nPuntosTeta;

            seccion_aspa sec_anterior = new seccion_aspa();
            seccion_aspa sec_posterior = new seccion_aspa();

            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Output 2 : Point Cloud (every 1 mm)");
            foutput.WriteLine();
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = secciones.ElementAt(i);
                // The last section has no outer neighbour, so it takes its differences from the
                // inner one. All other sections use the next section outward.
                if (i == (N_segmentos - 1)) //last station
                {
                    sec_anterior = secciones.ElementAt(i - 1);
                    deltaTeta = sec_i.teta - sec_anterior.teta;
                    deltaLc = sec_i.lc - sec_anterior.lc;
                }
                else
                {
                    sec_posterior = secciones.ElementAt(i + 1);
                    deltaTeta = sec_posterior.teta - sec_i.teta;
                    deltaLc = sec_posterior.lc - sec_i.lc;
                }

                // Number of divisions
                nPuntosZ = (int)(deltaR / 1.0e-3);
                // The radial step count is deltaR in millimetres, raised to the chord change in
                // millimetres when that is larger. Example: deltaR 0.2 m and deltaLc -0.35 m give
                // 350 steps. When both are below 1 mm the count is 0 and the section writes only
                // its header lines.
                if ((int)(System.Math.Abs(deltaLc / 1.0e-3)) > nPuntosZ)
                    nPuntosZ = (int)(System.Math.Abs(deltaLc / 1.0e-3));

                foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "deltaR", deltaR));
                foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "dlc", deltaLc));
                foutput.WriteLine(string.Format("{0,45:S} {1,12:N3}", "dteta", deltaTeta));
                foutput.Flush();
                               
                // Point cloud in every section
                for (int kZ = 0; kZ < nPuntosZ; kZ++)
                {
                    // r and lc start half a range below the section values and advance by
                    // deltaR/nPuntosZ and deltaLc/nPuntosZ, stopping one step short of the upper
                    // end. Example: r 0.5, deltaR 0.2 and 200 steps give 0.400 to 0.599.
                    r = sec_i.r - deltaR / 2.0 + kZ * deltaR / nPuntosZ;
                    lc = sec_i.lc - deltaLc / 2.0 + kZ * deltaLc / nPuntosZ;

                    // The angular step count is |deltaTeta| in whole degrees, with a minimum of 1.
                    // Example: deltaTeta 0.05 rad is about 2.86°, which gives 2 steps.
                    nPuntosTeta = (int)(System.Math.Abs(deltaTeta / (1.0 * (System.Math.PI / 180.0))));
                    if (nPuntosTeta == 0)
                        nPuntosTeta = 1;

                    for (int kTeta = 0; kTeta < nPuntosTeta; kTeta++)
                    {

                        teta = sec_i.teta - deltaTeta / 2.0 + kTeta * deltaTeta / nPuntosTeta;
                        for (int kSX = 0; kSX < 102; kSX++)
                        {
                            // The profile y term enters with the opposite sign to
                            // printSectionGeometry. With teta 0, a point (X, Y) maps to (X·lc,
                            // -Y·lc).
                            x = (sec_i.Coef.perfilNACA0012[kSX, 0] * System.Math.Cos(teta) - sec_i.Coef.perfilNACA0012[kSX, 1] * System.Math.Sin(teta)) * lc;
                            y = (-sec_i.Coef.perfilNACA0012[kSX, 0] * System.Math.Sin(teta) - sec_i.Coef.perfilNACA0012[kSX, 1] * System.Math.Cos(teta)) * lc;

                            foutput.WriteLine("{0,10:N4} {1,10:N4} {2,10:N4}", x, y, r);
                        }
                    }
                    foutput.Flush();
                }
            }
        }

        /// <summary>
        /// Works on the optimum sections. Computes dimensional cross-section properties, forces and
        /// moments accumulated from each station out to the tip, their components on axes turned by
        /// teta, and the resulting bending and shear stresses, and writes each set as a table.
        /// </summary>
        public void BladeStressAnalisys(StreamWriter foutput)
        {
            seccion_aspa sec_exterior;            
            double xca;
            
            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Output   : Blade Stresses by Beam Theory");            
            
            // Structural Properties in Center of Shear
            foutput.WriteLine();
            foutput.WriteLine("Section Structural Properties");
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "r", "xca", "yca", "xcp", "ycp", "lca", "Area", "Icc", "Inn", "Jpp", "lc", "teta");
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "[m]", "[m]", "[m]", "[m]", "[m]","[m]", "[m2]", "[m4]", "[m4]", "[m4]", "[m]", "[rad]");
            foutput.Flush();
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = seccionesOptimas.ElementAt(i);
                
                // The lines that follow multiply Coef fields in place, so whatever this call
                // leaves there is scaled once per call of BladeStressAnalisys.
                sec_i.Coef.SectionProperties(foutput);
                // Airfoil properties in accordance to chord, 
                sec_i.Coef.Area *= sec_i.lc * sec_i.lc;
                sec_i.Coef.Icc *= sec_i.lc * sec_i.lc * sec_i.lc * sec_i.lc;
                sec_i.Coef.Inn *= sec_i.lc * sec_i.lc * sec_i.lc * sec_i.lc;
                sec_i.Coef.Jpp *= sec_i.lc * sec_i.lc * sec_i.lc * sec_i.lc;
                sec_i.Coef.lca *= sec_i.lc;
                // xca is saved first because the next line overwrites Coef.xca while the line
                // after it still needs the unscaled value.
                xca = sec_i.Coef.xca;
                sec_i.Coef.xca = xca * sec_i.lc * System.Math.Cos(sec_i.teta); // from "adimensional in c" to "m"
                sec_i.Coef.yca = xca * sec_i.lc * System.Math.Sin(sec_i.teta); // from "adimensional in c" to "m"
                // The pressure centre is placed a quarter chord along the chord line turned by
                // teta, whatever SectionProperties set.
                sec_i.Coef.xcp = 0.25 * sec_i.lc * System.Math.Cos(sec_i.teta); // from "adimensional in c" to "m"
                sec_i.Coef.ycp = 0.25 * sec_i.lc * System.Math.Sin(sec_i.teta); // from "adimensional in c" to "m"
                
                foutput.WriteLine("{0,12:N4} {1,12:N4} {2,12:N4} {3,12:N4} {4,12:N4} {5,12:N4} {6,12:E4} {7,12:E4} {8,12:E4} {9,12:E4} {10,12:N4} {11,12:N4}",
                    sec_i.r, sec_i.Coef.xca, sec_i.Coef.yca, sec_i.Coef.xcp, sec_i.Coef.ycp, sec_i.Coef.lca, sec_i.Coef.Area, sec_i.Coef.Icc, sec_i.Coef.Inn, sec_i.Coef.Jpp, sec_i.lc, sec_i.teta);                              
            }
            foutput.WriteLine();
            foutput.Flush();

            // Accumulated forces, moments and stresses from the tip inwards
            for (int i = (N_segmentos - 1); i >= 0; i--)
            {
                // Each station is rebuilt from zero and sums over all outer stations directly. The
                // tip-inward order therefore passes nothing from one station to the next, and the
                // work grows with the square of N_segmentos.
                sec_i = seccionesOptimas.ElementAt(i);
                sec_i.Ficm_acum = 0.0;
                sec_i.Fild_acum = 0.0;
                sec_i.Ficm_t_acum = 0.0;
                sec_i.Fild_t_acum = 0.0;
                sec_i.Micm_acum = 0.0;
                sec_i.Mild_acum = 0.0;
                sec_i.Micm_t_acum = 0.0;
                sec_i.Mild_t_acum = 0.0;
                sec_i.Micm_pp_acum = 0.0;
                sec_i.Mild_pp_acum = 0.0;
                // Force totals include the station itself. The moments below take only outer
                // stations, since the station's own lever arm would be zero.
                sec_i.Ficm_acum += sec_i.Ficm;
                sec_i.Fild_acum += sec_i.Fild;
                sec_i.Ficm_t_acum += sec_i.Ficm_t;
                sec_i.Fild_t_acum += sec_i.Fild_t;
                for (int j = (N_segmentos - 1); j > i; j--)
                {
                    sec_exterior = seccionesOptimas.ElementAt(j);
                    sec_i.Ficm_acum += sec_exterior.Ficm;
                    sec_i.Fild_acum += sec_exterior.Fild;
                    sec_i.Ficm_t_acum += sec_exterior.Ficm_t;
                    sec_i.Fild_t_acum += sec_exterior.Fild_t;
                    // The lever arm is the radial distance outward. Example: stations at 0.3, 0.5,
                    // 0.7 and 0.9 m with Ficm_t 10 each give Micm_acum = 10·0.2 + 10·0.4 = 6 at
                    // 0.5 m. Micm uses the _t forces and Micm_t uses the plain forces.
                    sec_i.Micm_acum += sec_exterior.Ficm_t * (sec_exterior.r - sec_i.r);
                    sec_i.Mild_acum += sec_exterior.Fild_t * (sec_exterior.r - sec_i.r);
                    sec_i.Micm_t_acum += sec_exterior.Ficm * (sec_exterior.r - sec_i.r);
                    sec_i.Mild_t_acum += sec_exterior.Fild * (sec_exterior.r - sec_i.r);
                    // Twisting moment: each outer force times its offset from the outer pressure
                    // centre to this station's shear centre. These are the scaled coordinates set
                    // in the property loop, so that loop must run first.
                    sec_i.Micm_pp_acum += sec_exterior.Ficm_t * (sec_exterior.Coef.ycp - sec_i.Coef.yca) + sec_exterior.Ficm * (sec_exterior.Coef.xcp - sec_i.Coef.xca);
                    sec_i.Mild_pp_acum += sec_exterior.Fild_t * (sec_exterior.Coef.ycp - sec_i.Coef.yca) + sec_exterior.Fild * (sec_exterior.Coef.xcp - sec_i.Coef.xca);
                }
                double sin_teta = System.Math.Sin(sec_i.teta);
                double cos_teta = System.Math.Cos(sec_i.teta);

                // Projects onto axes turned by teta. Example: with teta 0, the _c value equals the
                // _t component and the _n value equals the plain one.
                sec_i.Ficm_c = sec_i.Ficm * sin_teta + sec_i.Ficm_t * cos_teta;
                sec_i.Fild_c = sec_i.Fild * sin_teta + sec_i.Fild_t * cos_teta;
                sec_i.Ficm_n = sec_i.Ficm * cos_teta - sec_i.Ficm_t * sin_teta;
                sec_i.Fild_n = sec_i.Fild * cos_teta - sec_i.Fild_t * sin_teta;
                sec_i.Ficm_c_acum = sec_i.Ficm_acum * sin_teta + sec_i.Ficm_t_acum * cos_teta;
                sec_i.Fild_c_acum = sec_i.Fild_acum * sin_teta + sec_i.Fild_t_acum * cos_teta;
                sec_i.Ficm_n_acum = sec_i.Ficm_acum * cos_teta - sec_i.Ficm_t_acum * sin_teta;
                sec_i.Fild_n_acum = sec_i.Fild_acum * cos_teta - sec_i.Fild_t_acum * sin_teta;
                sec_i.Micm_cc_acum = sec_i.Micm_acum * sin_teta + sec_i.Micm_t_acum * cos_teta;
                sec_i.Mild_cc_acum = sec_i.Mild_acum * sin_teta + sec_i.Mild_t_acum * cos_teta;
                sec_i.Micm_nn_acum = sec_i.Micm_acum * cos_teta - sec_i.Micm_t_acum * sin_teta;
                sec_i.Mild_nn_acum = sec_i.Mild_acum * cos_teta - sec_i.Mild_t_acum * sin_teta;

                // Stress is moment times distance divided by second moment, then multiplied by
                // deltaR and divided by N_palas. A zero Icc, Inn or Jpp makes the double result
                // infinite or NaN.
                sec_i.sigmaf_icm_cc = sec_i.Micm_cc_acum * sec_i.lc * 0.06 / sec_i.Coef.Icc * deltaR / N_palas;
                sec_i.sigmaf_ild_cc = sec_i.Mild_cc_acum * sec_i.lc * 0.06 / sec_i.Coef.Icc * deltaR / N_palas;
                // Normal-axis bending uses lc - lca as the distance instead of the lc·0.06 term.
                sec_i.sigmaf_icm_nn = sec_i.Micm_nn_acum * (sec_i.lc - sec_i.Coef.lca) / sec_i.Coef.Inn * deltaR / N_palas;
                sec_i.sigmaf_ild_nn = sec_i.Mild_nn_acum * (sec_i.lc - sec_i.Coef.lca) / sec_i.Coef.Inn * deltaR / N_palas;
                sec_i.Tau_icm_pp = sec_i.Micm_pp_acum * sec_i.lc * 0.06 / sec_i.Coef.Jpp * deltaR / N_palas;
                sec_i.Tau_ild_pp = sec_i.Mild_pp_acum * sec_i.lc * 0.06 / sec_i.Coef.Jpp * deltaR / N_palas;
            }

            // Bending Moments in local axis (n, c)
            foutput.WriteLine();
            foutput.WriteLine("Output   : Forces by Momentum Theory per unit span length");
            foutput.WriteLine();
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "r", "Ficm", "Ficm_t", "Ficm_c", "Ficm_n", "Ficm_acum", "Ficm_t_acum", "Micm_acum", "Micm_t_acum", "Micm_cc_acum", "Micm_nn_acum", "Micm_pp_acum");
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "[m]", "[N]", "[N]", "[N]", "[N]", "[N]", "[N]", "[Nm]", "[Nm]", "[Nm]", "[Nm]", "[Nm]");
            // The tables list stations from hub to tip.
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = seccionesOptimas.ElementAt(i);
                
                foutput.WriteLine("{0,12:N4} {1,12:N2} {2,12:N2} {3,12:N2} {4,12:N2} {5,12:N2} {6,12:N2} {7,12:N2} {8,12:N2} {9,12:N2} {10,12:N2} {11,12:N2}",
                     sec_i.r, sec_i.Ficm, sec_i.Ficm_t, sec_i.Ficm_c, sec_i.Ficm_n, sec_i.Ficm_acum, sec_i.Ficm_t_acum, sec_i.Micm_acum, sec_i.Micm_t_acum, sec_i.Micm_cc_acum, sec_i.Micm_nn_acum, sec_i.Micm_pp_acum);
            }
            foutput.Flush();
            foutput.WriteLine();
            foutput.WriteLine("Output   : Forces by Blade Theory per unit span length");
            foutput.WriteLine();
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "r", "Fild", "Fild_t", "Fild_c", "Fild_n", "Fild_acum", "Fild_t_acum", "Mild_acum", "Mild_t_acum", "Mild_cc_acum", "Mild_nn_acum", "Mild_pp_acum");
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S}",
                "[m]", "[N]", "[N]", "[N]", "[N]", "[N]", "[N]", "[Nm]", "[Nm]", "[Nm]", "[Nm]", "[Nm]");
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = seccionesOptimas.ElementAt(i);

                foutput.WriteLine("{0,12:N4} {1,12:N2} {2,12:N2} {3,12:N2} {4,12:N2} {5,12:N2} {6,12:N2} {7,12:N2} {8,12:N2} {9,12:N2} {10,12:N2} {11,12:N2}",
                     sec_i.r, sec_i.Fild, sec_i.Fild_t, sec_i.Fild_c, sec_i.Fild_n, sec_i.Fild_acum, sec_i.Fild_t_acum, sec_i.Mild_acum, sec_i.Mild_t_acum, sec_i.Mild_cc_acum, sec_i.Mild_nn_acum, sec_i.Mild_pp_acum);
            }
            foutput.Flush();

            // Normal and Shear Stress due to bending
            foutput.WriteLine();
            foutput.WriteLine("Output   : Stresses");
            foutput.WriteLine();
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S}",
                "r", "sigmaf_icm_cc", "sigmaf_icm_nn", "Tau_icm_pp", "sigmaf_ild_cc", "sigmaf_ild_nn", "Tau_ild_pp");
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S}",
                "[m]", "MPa", "MPa","MPa", "MPa", "MPa", "MPa");
            for (int i = 0; i < N_segmentos; i++)
            {
                sec_i = seccionesOptimas.ElementAt(i);

                // Stresses are divided by 1e6 to match the MPa headers.
                foutput.WriteLine("{0,12:N4} {1,12:N2} {2,12:N2} {3,12:N2} {4,12:N2} {5,12:N2} {6,12:N2}",
                     sec_i.r, sec_i.sigmaf_icm_cc / 1.0e6, sec_i.sigmaf_icm_nn / 1.0e6, sec_i.Tau_icm_pp / 1.0e6, sec_i.sigmaf_ild_cc / 1.0e6, sec_i.sigmaf_ild_nn / 1.0e6, sec_i.Tau_ild_pp / 1.0e6);
            }
            foutput.Flush();
        }


            
    }
}
