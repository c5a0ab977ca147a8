using System;
using System.IO;

namespace TurbinaDiseno
{
    /// <summary>
    /// Holds one blade section's inputs, solver state and resulting loads as public fields. The
    /// Compute_ methods both read and overwrite these fields, so a caller that needs an earlier
    /// result must copy it out first, for instance with transferSectionData on another instance.
    /// </summary>
    public class seccion_aspa
    {
        // Variables miembro de la clase
        public string Descripcion;		// textos de salida

        // Parámetros
        public double r;                // radio de la sección ( longitud relativa ) - r*L nos dice la distancia de la sección al centro del rotor
        public double lr;               // longitud relativa total = 1
        public double lc;               // cuerda del perfil aerodinamico en la misma unidad que la longitud r y L
        public double teta;             // ángulo de torsión [rad]
        public double gamma;            // ángulo de laminado rotor referido a la posición frontal del viento incidente [rad]
        public double alfa;             // ángulo de ataque [rad]
        public double alfa_max;         // ángulo de ataque máximo alcanzable antes de entrar en pérdida [rad]
        public double CL;               // coeficiente de sustentación
        public double CD;               // coeficiente de resistencia
        public double a;                // factor de interferencia axial del rotor
        public double aprima;           // factor de intereferencia angular o tangencial del rotor
        /// <summary>
        /// Axial residual of the coupled equations. It is zero when a/(1-a) equals the
        /// blade-element axial load term scaled by the solidity Np*lc/(2*PI*r); the methods that
        /// use Fprandtl also divide that term by it.
        /// </summary>
        public double ga;
        /// <summary>
        /// Tangential residual, built the same way from aprima/(1+aprima) and the load term
        /// CL*sin(gamma) - CD*cos(gamma). The solver tries to make ga and gap zero together.
        /// </summary>
        public double gap;
        /// <summary>
        /// Torque per unit radius from the momentum model. Ticm and Tild, like the F and P pairs
        /// below, are two estimates of the same quantity, and ErrorPi compares their powers to
        /// decide whether a state is accepted.
        /// </summary>
        public double Ticm;
        public double Tild;
        public double Ficm;
        public double Fild;
        public double Picm;
        public double Pild;
        /// <summary>
        /// Tangential force per unit radius, torque divided by r. Only Compute_OptPotencia3 sets
        /// it.
        /// </summary>
        public double Ficm_t;
        public double Fild_t;
        /// <summary>
        /// Components along directions turned by teta: the c pair is F*sin(teta) + F_t*cos(teta)
        /// and the n pair is F*cos(teta) - F_t*sin(teta). Only Compute_OptPotencia3 sets them.
        /// </summary>
        public double Ficm_c;
        public double Fild_c;
        public double Ficm_n;
        public double Fild_n;
        public double Ficm_acum;
        public double Fild_acum;
        public double Ficm_t_acum;
        public double Fild_t_acum;
        public double Ficm_c_acum;
        public double Fild_c_acum;
        public double Ficm_n_acum;
        public double Fild_n_acum;
        public double Micm_acum;
        public double Mild_acum;
        public double Micm_t_acum;
        public double Mild_t_acum;
        public double Micm_cc_acum;
        public double Mild_cc_acum;
        public double Micm_nn_acum;
        public double Mild_nn_acum;
        public double Micm_pp_acum;
        public double Mild_pp_acum;
        public double sigmaf_icm_cc;
        public double sigmaf_ild_cc;
        public double sigmaf_icm_nn;
        public double sigmaf_ild_nn;
        public double Tau_icm_pp;
        public double Tau_ild_pp;
        /// <summary>
        /// Reynolds number, vRelativa * lc / 1.75e-6. It is recomputed at every evaluation and
        /// passed with alfa to Coef, and transferSectionData does not copy it.
        /// </summary>
        public double NumReynolds;

        public CoeficientesAerodinamicos Coef; // clase que contiene los coeficientes aerodinamicos CL y CD hallados a partir del alfa y numero de reynolds para poder calcular la optimización del ratio rotor.
        /// <summary>
        /// Rotation speed. Compute_OptPotencia and Compute_OptPotencia2 use this field itself as
        /// their loop variable, so when those loops end it holds the first value at or above
        /// omegaMax unless a copy-back replaces it.
        /// </summary>
        public double omega;
        /// <summary>
        /// Blade count. It enters the solidity term of the residuals and multiplies the
        /// blade-element loads Fild and Tild.
        /// </summary>
        public int Np;
        public double v1;
        /// <summary>
        /// Best Pild found so far in the current search. Each search resets it to -1e20, so the
        /// first accepted state beats it unless its own Pild is below that.
        /// </summary>
        public double potenciaOpt;
        /// <summary>
        /// Tip-loss factor written by ComputeFprandtl. Compute_OptPotencia and Compute_OptPotencia2
        /// do not update it, so their states carry the instance's earlier value, or zero after a
        /// Compute_OptPotencia2 run that accepts nothing.
        /// </summary>
        public double Fprandtl;
        // Constructor
        public seccion_aspa()
        {
            // Every Compute_ method calls Coef.GetCL and Coef.GetCD, so Coef must be non-null
            // before any of them runs. The scratch instances made inside the searches build their
            // own Coef here as well.
            Coef = new CoeficientesAerodinamicos();
            lr = 1.0;
        }

        /// <summary>
        /// Writes the 20 column titles for printSectionData. Compute_OptPotencia writes it once
        /// before its search, and Compute_FiTiPi writes it before its single row.
        /// </summary>
        public void printSectionHeader (StreamWriter foutput)
        {
            // Titles are right-aligned in 12-character fields. Their order must match the values
            // in printSectionData, or the table columns no longer line up with their headings.
            foutput.WriteLine("{0,12:S} {1,12:S} {2,12:S} {3,12:S} {4,12:S} {5,12:S} {6,12:S} {7,12:S} {8,12:S} {9,12:S} {10,12:S} {11,12:S} {12,12:S} {13,12:S} {14,12:S} {15,12:S} {16,12:S} {17,12:S} {18,12:S} {19,12:S}",
                "r [m]", "v1 [m/s]", "omega [r/s]", "teta[rad]", "lc [m]", "Pild [W/m]", "Tild [Nm/m]", "Fild [N/m]", "Picm [W/m]", "Ticm [Nm/m]", "Ficm [N/m]", "alfa [rad]", "gamma [rad]",
                "a","aprima","CL","CD","ga","gap","Fprandtl");
            // Flushing each line pushes the text to the underlying stream at once, so the file
            // shows progress during a long grid search instead of only when the writer is closed.
            foutput.Flush();
        }

        public void printSectionData(StreamWriter foutput)
        {
            // N3 prints three decimals with the current culture's group separators in 12-character
            // fields. A CD of 0.0084 shows as 0.008, while a value such as 1234567.891, printed as
            // 1,234,567.891 under an English culture, exceeds 12 characters and pushes the rest of
            // the row right.
            foutput.WriteLine("{0,12:N3} {1,12:N3} {2,12:N3} {3,12:N3} {4,12:N3} {5,12:N3} {6,12:N3} {7,12:N3} {8,12:N3} {9,12:N3} {10,12:N3} {11,12:N3} {12,12:N3} {13,12:N3} {14,12:N3} {15,12:N3} {16,12:N3} {17,12:N3} {18,12:N3} {19,12:N3}",
               r, v1, omega, teta, lc, Pild, Tild, Fild, Picm, Ticm, Ficm, alfa, gamma, a, aprima, CL, CD, ga, gap,Fprandtl);
            foutput.Flush();
        }

        /// <summary>
        /// Copies the solved operating point and its loads from SO onto this instance. NumReynolds,
        /// potenciaOpt, Coef, Descripcion, lr and the accumulated moment, stress and acum fields
        /// are not copied, so they keep their own values.
        /// </summary>
        public void transferSectionData(seccion_aspa SO)
        {
            a = SO.a;
            aprima = SO.aprima;
            alfa = SO.alfa;
            CD = SO.CD;
            CL = SO.CL;
            Ficm = SO.Ficm;
            Fild = SO.Fild;
            ga = SO.ga;
            gap = SO.gap;
            gamma = SO.gamma;
            lc = SO.lc;
            Np = SO.Np;
            omega = SO.omega;
            Picm = SO.Picm;
            Pild = SO.Pild;
            r = SO.r;
            teta = SO.teta;
            Ticm = SO.Ticm;
            Tild = SO.Tild;
            v1 = SO.v1;
            Ficm_t = SO.Ficm_t;
            Fild_t = SO.Fild_t;
            Ficm_c = SO.Ficm_c;
            Fild_c = SO.Fild_c;
            Ficm_n = SO.Ficm_n;
            Fild_n = SO.Fild_n;
            // Fprandtl is copied too, so the best state kept by Compute_OptPotencia3 still reports
            // the tip factor it was solved with.
            Fprandtl = SO.Fprandtl;
        }

        // Cálculo de parámetros de la sección en estado de máxima potencia
        // Se imprime cada mejora del estado óptimo en foutput
        public void Compute_OptPotencia (double v1, int Np, double r, double omegaMin, double omegaMax, double domega, 
            double tetamin, double tetamax, double dteta, double lcmin, double lcmax, double dlc, StreamWriter foutput) 
        {
            // Variables temporales aux
            double error, error_old;
            double da, dap, ga_old, gap_old;
            double a_old, aprima_old;
            double Pi1_a_ga;
            double Pi1_a_gap;
            double Pi1_ap_ga;
            double Pi1_ap_gap;
            double div;
            double vRelativa;
            double ErrorPi;

            // Transferencia de variables miembro
            this.v1 = v1;
            // v1, Np and r are stored once; the loops then move omega, teta and lc, which are
            // fields too. The search therefore works on the instance itself and leaves it holding
            // the last candidate tried, not the best one, which appears only in the printed rows.
            this.Np = Np;
            this.r = r;

            // Búsqueda de máxima potencia
            potenciaOpt = -1e20;

            // The header is written once, before any improvement row, so every row printed below
            // lines up under these titles.
            printSectionHeader(foutput);

            // Upper bounds are exclusive, and steps must be positive for the loops to end. With
            // omegaMin 1, omegaMax 2 and domega 0.5, the values tried are 1.0 and 1.5. When a step
            // does not divide the range exactly, floating-point accumulation decides whether a
            // last value near the bound is reached.
            for (omega = omegaMin; omega < omegaMax; omega += domega)
            {
                // teta and lc nest inside omega, so the number of candidates is the product of the
                // three step counts, and each candidate is solved from scratch.
                for (teta = tetamin; teta < tetamax; teta += dteta)
                {
                    for (lc = lcmin; lc < lcmax; lc += dlc)
                    {
                        // Estimación inicial de [a,aprima]
                        a = 0.15;
                        // Each candidate restarts from a = aprima = 0.15 rather than from the
                        // previous candidate's solution, so a result does not depend on the order
                        // in which the grid is visited.
                        aprima = 0.15;

                        // i counts solver passes. It caps the loop at 1000 passes and also shrinks
                        // the step, which is 0.01/sqrt(i).
                        int i = 1;
                        // Starting error_old at 1e20 keeps the first pass from being read as
                        // divergence.
                        error_old = 1e20;

                        // Método de Newton-Rapshon Multidimensional para hallar a y aprima por estados
                        do // Inicio de bucle de convergencia
                        {
                            // Cálculo de gamma y alfa en cada paso
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            // vRelativa is the magnitude of the flow seen by the blade, with axial
                            // part v1(1-a) and tangential part omega*r(1+aprima); gamma is its
                            // angle from the rotation plane. Example: v1 10, a 0.15, omega 5, r 2
                            // and aprima 0.15 give parts 8.5 and 11.5, so gamma = atan(8.5/11.5) ≈
                            // 0.637 rad and vRelativa = sqrt(204.5) ≈ 14.30.
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            // With lc 0.1, the example gives 14.30 * 0.1 / 1.75e-6 ≈ 817,000, the
                            // value passed with alfa to the coefficient lookup.
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            // The angle of attack is the flow angle minus the twist; teta 0.1 in
                            // the example leaves alfa ≈ 0.537 rad.
                            alfa = gamma - teta;

                            // A non-positive alfa ends the iteration at once. The check after the
                            // loop then discards the candidate, because alfa is still
                            // non-positive.
                            if (alfa <= 0)
                            {                                
                                break; // salimos del bucle do anterior si no llega a entrar en pérdida, ya que no aporta potencia
                            }
                            // CL and CD depend on a and aprima through alfa and the Reynolds
                            // number, which is why they are looked up again at every evaluation,
                            // including each Jacobian probe.
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            // ga divides by 4*sin²(gamma) and multiplies by the solidity
                            // Np*lc/(2*PI*r). For example, Np 3, lc 0.1 and r 2 give a solidity of
                            // about 0.0239.
                            ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            // gap has sin(gamma)*cos(gamma) in its denominator, so it needs gamma
                            // away from both 0 and PI/2 to stay finite.
                            gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * ( Np * lc / ( 2 * Math.PI * r));

                            // Error cuadratico en Newton-Rapshon multidimensional
                            error = (ga * ga) + (gap * gap);

                            // A squared error below 1e-7 means the combined residual norm is below
                            // about 3.2e-4; this is the normal converged exit.
                            if (error < 1e-7)
                            {                              
                                break; //salimos del do porque llega a un error mínimo
                            }
                            // If the error grows, the loop stops with the a and aprima of the step
                            // that made it grow. They are not rolled back, and the later 1e-3
                            // check decides whether that state is still usable.
                            if (error > error_old)
                            {                                
                                break;  // empieza a divergir
                            }

                            // guardamos el error para compararlo y si va aumentando salimos.
                            error_old = error;

                            // The base point is saved because the two probes below overwrite a,
                            // aprima, gamma, alfa, CL and CD. ga_old and gap_old are the base
                            // residuals that the finite differences subtract.
                            a_old = a;
                            aprima_old = aprima;
                            ga_old = ga;
                            gap_old = gap;

                            // Cálculo de Jacobiano con derivada por diferencias finitas
                            a *= 1.01;
                            // Probe in a: a was raised by 1 percent, so with a 0.15 the step is
                            // 0.0015, which is exactly the 0.01 * a_old divisor used below.
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            alfa = gamma - teta;
                            // A non-positive alfa at the probe also ends the solver and leaves a
                            // at its raised value; the check after the loop then rejects the
                            // candidate.
                            if (alfa <= 0)
                            {
                                break;
                            }
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            Pi1_a_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_a_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));
                            // These two quotients form the first Jacobian column, the change in ga
                            // and gap per unit change in a. Because the step is relative, a_old
                            // must not be zero.
                            Pi1_a_ga = (Pi1_a_ga - ga_old) / (0.01 * a_old);
                            Pi1_a_gap = (Pi1_a_gap - gap_old) / (0.01 * a_old);

                            // a is restored before aprima is probed, so each column varies one
                            // unknown at a time.
                            a = a_old;
                            aprima = aprima_old * 1.01;
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            alfa = gamma - teta;

                            if (alfa <= 0)
                            {
                                break;
                            }
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            Pi1_ap_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_ap_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));
                            // Second Jacobian column: the change per unit change in aprima, using
                            // the step 0.01 * aprima_old.
                            Pi1_ap_ga = (Pi1_ap_ga - ga_old) / (0.01 * aprima_old);
                            Pi1_ap_gap = (Pi1_ap_gap - gap_old) / (0.01 * aprima_old);

                            // Determinante de Pij
                            div = Pi1_a_ga * Pi1_ap_gap - Pi1_a_gap * Pi1_ap_ga;
                            // Cramer's rule solves J*(da, dap) = (ga, gap) for the Jacobian J with
                            // columns (Pi1_a_ga, Pi1_a_gap) and (Pi1_ap_ga, Pi1_ap_gap); div is
                            // its determinant.
                            da = (ga * Pi1_ap_gap - gap * Pi1_ap_ga) / div;
                            dap = (Pi1_a_ga * gap - Pi1_a_gap * ga) / div;

                            // Normalizamos el paso de iteración elegido
                            double normaStep = Math.Sqrt(da * da + dap * dap);
                            // Only the direction of the Newton step is kept: da 3 and dap 4 become
                            // 0.6 and 0.8, and the damping below sets the length.
                            da /= normaStep;
                            dap /= normaStep;

                            // Reestablecimiento de valores
                            a = a_old;
                            // The saved base point is restored because the aprima probe left
                            // aprima raised by 1 percent.
                            aprima = aprima_old;

                            // Incremento por Newton-Raphson
                            a -= da * 0.01 / Math.Sqrt(i);
                            // Each step moves (a, aprima) a distance of 0.01/sqrt(i) against the
                            // Newton direction: 0.01 on pass 1, 0.005 on pass 4 and 0.001 on pass
                            // 100. Over a full 1000-pass run, the total path length is therefore
                            // at most about 0.62.
                            aprima -= dap * 0.01 / Math.Sqrt(i);

                            // The do-while runs while i is below 1001, so at most 1000 passes.
                            // Reaching the cap does not by itself reject the candidate here.
                            i++;
                        }
                        while (i < 1001);

                        // Evaluación en caso de no convergencia
                        if (alfa <= 0 || a <= 0 || aprima <= 0)
                        {
                            // Skips candidates whose last alfa, a or aprima is not positive, which
                            // covers every exit through an alfa break.
                            continue;
                        }

                        // Datos obtenidos del estado final obtenido
                        gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                        // Everything is recomputed at the final a and aprima, because the loop may
                        // end right after a step that was never evaluated, and the Jacobian probes
                        // leave gamma, CL and CD at perturbed values.
                        vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                        NumReynolds = vRelativa * lc / 1.75e-6;
                        alfa = gamma - teta;
                        CL = Coef.GetCL(alfa, NumReynolds);
                        CD = Coef.GetCD(alfa, NumReynolds);

                        ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                        gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));

                        // Error cuadratico
                        error = (ga * ga) + (gap * gap);

                        // The acceptance bound of 1e-3 is looser than the 1e-7 convergence exit,
                        // so states that stopped on divergence or on the pass cap are kept if
                        // their residual is still small.
                        if (error > 1e-3)
                        {
                            continue; // Se descarta el estado.
                        }                       

                        // Momentum-model axial force per unit radius, 4*PI*1000*r*v1²*(1-a)*a; r
                        // 2, v1 10 and a 0.15 give about 320,400.
                        Ficm = 4.0 * Math.PI * 1000.0 * r * v1 * v1 * (1.0 - a) * a;
                        // Blade-element axial force per unit radius over all Np blades,
                        // 500*(CL*cos(gamma) + CD*sin(gamma))*vRelativa²*lc*Np.
                        Fild = 500 * (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) * vRelativa * vRelativa * lc * Np;
                        // Momentum-model torque per unit radius, which grows with r cubed; Tild
                        // below is its blade-element counterpart, with an extra factor r.
                        Ticm = 4.0 * Math.PI * 1000.0 * r * r * r * v1 * omega * (1.0 - a) * aprima;
                        Tild = 500 * (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) * vRelativa * vRelativa * lc * Np * r;
                        // Both powers are torque times omega, so they share the per-unit-radius
                        // units shown in the header.
                        Picm = Ticm * omega;
                        Pild = Tild * omega;
                        //2*|Pi_cm - Pi_ld|/|Pi_icm+Pi_ild|
                        ErrorPi = 2.0 * Math.Abs(Picm - Pild) / Math.Abs(Picm + Pild);

                        // ErrorPi is 2|Picm - Pild|/|Picm + Pild|. Picm 100 with Pild 104 gives
                        // about 0.039 and passes; with Pild 110 it gives about 0.095 and is
                        // rejected.
                        if (ErrorPi > 0.05)
                        {
                            continue; // error muy alto salimos del estado.
                        }

                        // The strict comparison keeps the earlier of two equal powers, so with
                        // positive steps a tie goes to the smaller omega, then teta, then lc.
                        if (Pild > potenciaOpt)
                        {
                            potenciaOpt = Pild;
                            // Each improvement writes a line with the pass count i and ErrorPi,
                            // followed by the full state, so the file becomes a log of successive
                            // best states. i is an int and prints with four decimals under F4.
                            foutput.WriteLine("{0,10:S} {1,12:F4} {2,10:S} {3,12:F4}", "iter", i, "ErrorPi", ErrorPi);
                            printSectionData(foutput);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same grid search and acceptance rules as Compute_OptPotencia but writes nothing
        /// while searching. The best state is kept in SO and copied back onto this instance at the
        /// end, and at most one data row is printed, with no header.
        /// </summary>
        public void Compute_OptPotencia2 (double v1, int Np, double r, double omegaMin, double omegaMax, double domega, 
            double tetamin, double tetamax, double dteta, double lcmin, double lcmax, double dlc, StreamWriter foutput, bool OkPrint) 
        {
            // Variables temporales aux
            double error, error_old;
            double da, dap, ga_old, gap_old;
            double a_old, aprima_old;
            double Pi1_a_ga;
            double Pi1_a_gap;
            double Pi1_ap_ga;
            double Pi1_ap_gap;
            double div;
            double vRelativa;
            // SO holds the best accepted state. If no candidate passes, it keeps its constructor
            // values, and the copy-back sets every transferred field of this instance to zero.
            seccion_aspa SO = new seccion_aspa();
            double ErrorPi;

            // Transferencia de variables miembro
            this.v1 = v1;
            this.Np = Np;
            this.r = r;

            // Búsqueda de máxima potencia
            potenciaOpt = -1e20;

            // As in Compute_OptPotencia, the loop variables are this instance's fields; the
            // copy-back at the end replaces their exit values.
            for (omega = omegaMin; omega < omegaMax; omega += domega)
            {
                for (teta = tetamin; teta < tetamax; teta += dteta)
                {
                    for (lc = lcmin; lc < lcmax; lc += dlc)
                    {
                        // Estimación inicial de [a,aprima]
                        a = 0.15;
                        aprima = 0.15;

                        int i = 1;
                        error_old = 1e20;

                        // Método de Newton-Rapshon Multidimensional para hallar a y aprima por estados
                        do // Inicio de bucle de convergencia
                        {
                            // Cálculo de gamma y alfa en cada paso
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            alfa = gamma - teta;

                            if (alfa <= 0)
                            {
                                break; // salimos del bucle do anterior si no llega a entrar en pérdida, ya que no aporta potencia
                            }
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));

                            // Error cuadratico en Newton-Rapshon multidimensional
                            error = (ga * ga) + (gap * gap);

                            if (error < 1e-7)
                            {
                                break; //salimos del do porque llega a un error mínimo
                            }
                            if (error > error_old)
                            {
                                break;  // empieza a divergir
                            }

                            // guardamos el error para compararlo y si va aumentando salimos.
                            error_old = error;

                            a_old = a;
                            aprima_old = aprima;
                            ga_old = ga;
                            gap_old = gap;

                            // Cálculo de Jacobiano con derivada por diferencias finitas
                            a *= 1.01;
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            alfa = gamma - teta;
                            if (alfa <= 0)
                            {
                                break;
                            }
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            Pi1_a_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_a_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_a_ga = (Pi1_a_ga - ga_old) / (0.01 * a_old);
                            Pi1_a_gap = (Pi1_a_gap - gap_old) / (0.01 * a_old);

                            a = a_old;
                            aprima = aprima_old * 1.01;
                            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                            NumReynolds = vRelativa * lc / 1.75e-6;
                            alfa = gamma - teta;

                            if (alfa <= 0)
                            {
                                break;
                            }
                            CL = Coef.GetCL(alfa, NumReynolds);
                            CD = Coef.GetCD(alfa, NumReynolds);

                            Pi1_ap_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_ap_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));
                            Pi1_ap_ga = (Pi1_ap_ga - ga_old) / (0.01 * aprima_old);
                            Pi1_ap_gap = (Pi1_ap_gap - gap_old) / (0.01 * aprima_old);

                            // Determinante de Pij
                            div = Pi1_a_ga * Pi1_ap_gap - Pi1_a_gap * Pi1_ap_ga;
                            da = (ga * Pi1_ap_gap - gap * Pi1_ap_ga) / div;
                            dap = (Pi1_a_ga * gap - Pi1_a_gap * ga) / div;

                            // Normalizamos el paso de iteración elegido
                            double normaStep = Math.Sqrt(da * da + dap * dap);
                            da /= normaStep;
                            dap /= normaStep;

                            // Reestablecimiento de valores
                            a = a_old;
                            aprima = aprima_old;

                            // Incremento por Newton-Raphson
                            a -= da * 0.01 / Math.Sqrt(i);
                            aprima -= dap * 0.01 / Math.Sqrt(i);

                            i++;
                        }
                        while (i < 1001);

                        // Evaluación en caso de no convergencia
                        if (alfa <= 0 || a <= 0 || aprima <= 0)
                        {
                            continue;
                        }

                        // Datos obtenidos del estado final obtenido
                        gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                        vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                        NumReynolds = vRelativa * lc / 1.75e-6;
                        alfa = gamma - teta;
                        CL = Coef.GetCL(alfa, NumReynolds);
                        CD = Coef.GetCD(alfa, NumReynolds);

                        ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r));
                        gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r));

                        // Error cuadratico
                        error = (ga * ga) + (gap * gap);

                        // Applies the same 1e-3 residual bound and, below, the same 5 percent
                        // power-agreement filter as the first search.
                        if (error > 1e-3)
                        {
                            continue; // Se descarta el estado.
                        }

                        Ficm = 4.0 * Math.PI * 1000.0 * r * v1 * v1 * (1.0 - a) * a;
                        Fild = 500 * (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) * vRelativa * vRelativa * lc * Np;
                        Ticm = 4.0 * Math.PI * 1000.0 * r * r * r * v1 * omega * (1.0 - a) * aprima;
                        Tild = 500 * (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) * vRelativa * vRelativa * lc * Np * r;
                        Picm = Ticm * omega;
                        Pild = Tild * omega;
                        //2*|Pi_ icm - Pi_ild|/|Pi_icm+Pi_ild|
                        ErrorPi = 2.0 * Math.Abs(Picm - Pild) / Math.Abs(Picm + Pild);

                        if (ErrorPi > 0.05)
                        {
                            continue; // error muy alto salimos del estado.
                        }

                        // Actualización del cálculo óptimo
                        if (Pild > potenciaOpt)
                        {
                            potenciaOpt = Pild;
                            // The snapshot into SO must be taken here, because the loops go on
                            // overwriting these fields with later, possibly rejected, candidates.
                            SO.transferSectionData(this);
                        }
                    }
                }
            }

            // Envía la variable a la clase actual.
            transferSectionData(SO);

            // With OkPrint true, the winning state is written as one row. No header is written, so
            // a caller printing several sections can call printSectionHeader once and collect the
            // rows.
            if (OkPrint) printSectionData(foutput);
        }

        /// <summary>
        /// Search variant with omega fixed and a tip-loss correction. r_tip feeds ComputeFprandtl,
        /// the solidity term of the residuals is divided by Fprandtl and the momentum loads are
        /// multiplied by it, and accepted states also get force components resolved by teta.
        /// </summary>
        public void Compute_OptPotencia3 (double v1, int Np, double r_tip, double r, double omega, double tetamin, double tetamax, double dteta, double lcmin, double lcmax, double dlc, StreamWriter foutput, bool OkPrint)
        {
            // Variables temporales aux
            double error, error_old;
            double da, dap, ga_old, gap_old;
            double a_old, aprima_old;
            double Pi1_a_ga;
            double Pi1_a_gap;
            double Pi1_ap_ga;
            double Pi1_ap_gap;
            double div;
            double vRelativa;
            seccion_aspa SO = new seccion_aspa();
            double ErrorPi;

            // Transferencia de variables miembro
            this.v1 = v1;
            this.Np = Np;
            this.r = r;
            // omega stays fixed for the whole search, so only teta and lc vary.
            this.omega = omega;

            // Búsqueda de máxima potencia
            potenciaOpt = -1e20;

            for (teta = tetamin; teta < tetamax; teta += dteta)
            {
                for (lc = lcmin; lc < lcmax; lc += dlc)
                {
                    // Estimación inicial de [a,aprima]
                    a = 0.15;
                    aprima = 0.15;

                    int i = 1;
                    error_old = 1e20;

                    // Método de Newton-Rapson Multidimensional para hallar a y aprima por estados
                    do // Inicio de bucle de convergencia
                    {
                        // Cálculo de gamma y alfa en cada paso
                        gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                        vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                        NumReynolds = vRelativa * lc / 1.75e-6;
                        alfa = gamma - teta;

                        if (alfa <= 0)
                        {
                            break; // salimos del bucle do anterior si no llega a entrar en pérdida, ya que no aporta potencia
                        }
                        CL = Coef.GetCL(alfa, NumReynolds);
                        CD = Coef.GetCD(alfa, NumReynolds);

                        // Called after gamma is updated, because ComputeFprandtl reads the gamma
                        // and r fields. It is repeated in each probe so that the finite
                        // differences include how the tip factor shifts with gamma.
                        ComputeFprandtl(r_tip, Np);

                        // Dividing the solidity by Fprandtl raises the blade term where the tip
                        // factor is small, so r must stay below r_tip: at r equal to r_tip the
                        // factor is zero.
                        ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                        gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));

                        // Error cuadratico en Newton-Rapshon multidimensional
                        error = (ga * ga) + (gap * gap);

                        if (error < 1e-7)
                        {
                            break; //salimos del do porque llega a un error mínimo
                        }
                        if (error > error_old)
                        {
                            break;  // empieza a divergir
                        }

                        // guardamos el error para compararlo y si va aumentando salimos.
                        error_old = error;

                        a_old = a;
                        aprima_old = aprima;
                        ga_old = ga;
                        gap_old = gap;

                        // Cálculo de Jacobiano con derivada por diferencias finitas
                        a *= 1.01;
                        gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                        vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                        NumReynolds = vRelativa * lc / 1.75e-6;
                        alfa = gamma - teta;
                        if (alfa <= 0)
                        {
                            break;
                        }
                        CL = Coef.GetCL(alfa, NumReynolds);
                        CD = Coef.GetCD(alfa, NumReynolds);

                        ComputeFprandtl(r_tip, Np);

                        Pi1_a_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                        Pi1_a_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                        Pi1_a_ga = (Pi1_a_ga - ga_old) / (0.01 * a_old);
                        Pi1_a_gap = (Pi1_a_gap - gap_old) / (0.01 * a_old);

                        a = a_old;
                        aprima = aprima_old * 1.01;
                        gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                        vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                        NumReynolds = vRelativa * lc / 1.75e-6;
                        alfa = gamma - teta;

                        if (alfa <= 0)
                        {
                            break;
                        }
                        CL = Coef.GetCL(alfa, NumReynolds);
                        CD = Coef.GetCD(alfa, NumReynolds);

                        ComputeFprandtl(r_tip, Np);                       

                        Pi1_ap_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                        Pi1_ap_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                        Pi1_ap_ga = (Pi1_ap_ga - ga_old) / (0.01 * aprima_old);
                        Pi1_ap_gap = (Pi1_ap_gap - gap_old) / (0.01 * aprima_old);

                        // Determinante de Pij
                        div = Pi1_a_ga * Pi1_ap_gap - Pi1_a_gap * Pi1_ap_ga;
                        da = (ga * Pi1_ap_gap - gap * Pi1_ap_ga) / div;
                        dap = (Pi1_a_ga * gap - Pi1_a_gap * ga) / div;

                        // Normalizamos el paso de iteración elegido
                        double normaStep = Math.Sqrt(da * da + dap * dap);
                        da /= normaStep;
                        dap /= normaStep;

                        // Reestablecimiento de valores
                        a = a_old;
                        aprima = aprima_old;

                        // Incremento por Newton-Raphson
                        a -= da * 0.01 / Math.Sqrt(i);
                        aprima -= dap * 0.01 / Math.Sqrt(i);

                        i++;
                    }
                    while (i < 1001);

                    // Evaluación en caso de no convergencia
                    if (alfa <= 0 || a <= 0 || aprima <= 0)
                    {
                        continue;
                    }

                    // Datos obtenidos del estado final obtenido
                    gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                    vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                    NumReynolds = vRelativa * lc / 1.75e-6;
                    alfa = gamma - teta;
                    CL = Coef.GetCL(alfa, NumReynolds);
                    CD = Coef.GetCD(alfa, NumReynolds);

                    ComputeFprandtl(r_tip, Np);

                    ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                    gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));

                    // Error cuadratico
                    error = (ga * ga) + (gap * gap);

                    if (error > 1e-3)
                    {
                        continue; // Se descarta el estado.
                    }

                    // Only the momentum loads are scaled by Fprandtl; the blade-element loads Fild
                    // and Tild are not.
                    Ficm = 4.0 * Math.PI * 1000.0 * r * v1 * v1 * (1.0 - a) * a * Fprandtl;
                    Fild = 500 * (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) * vRelativa * vRelativa * lc * Np;
                    Ticm = 4.0 * Math.PI * 1000.0 * r * r * r * v1 * omega * (1.0 - a) * aprima * Fprandtl;
                    Tild = 500 * (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) * vRelativa * vRelativa * lc * Np * r;
                    Picm = Ticm * omega;
                    Pild = Tild * omega;

                    //Componentes tangenciales y y radiales
                    Ficm_t = Ticm / r;
                    Fild_t = Tild / r;

                    // Turns the axial and tangential forces by teta into the c and n components.
                    // At teta 0, the c pair equals the tangential force and the n pair equals the
                    // axial force.
                    Ficm_c = Ficm * Math.Sin(teta) + Ficm_t * Math.Cos(teta);
                    Fild_c = Fild * Math.Sin(teta) + Fild_t * Math.Cos(teta);
                    Ficm_n = Ficm * Math.Cos(teta) - Ficm_t * Math.Sin(teta);
                    Fild_n = Fild * Math.Cos(teta) - Fild_t * Math.Sin(teta);

                    // error de cotejamiento entre el modo ideal y real
                    //2*|Pi_ icm - Pi_ild|/|Pi_icm+Pi_ild|
                    ErrorPi = 2.0 * Math.Abs(Picm - Pild) / Math.Abs(Picm + Pild);

                    if (ErrorPi > 0.05)
                    {
                        continue; // error muy alto salimos del estado.
                    }

                    // Actualización del cálculo óptimo
                    if (Pild > potenciaOpt)
                    {
                        potenciaOpt = Pild;
                        // The snapshot includes the c and n components and Fprandtl, which
                        // transferSectionData copies, so they arrive together with the winning
                        // state.
                        SO.transferSectionData(this);
                    }
                }
            }

            // Envía la variable a la clase actual.
            transferSectionData(SO);

            if (OkPrint) printSectionData(foutput);
        }

        /// <summary>
        /// Solves one fixed state instead of searching. r, lc and teta are not parameters and must
        /// already be set on the instance, while v1, Np and omega come from the arguments. It
        /// returns true only after the solver converged, the residual and power checks passed and
        /// the loads were set; on false, the fields hold the partly solved state.
        /// </summary>
        public bool Compute_FiTiPi(double v1, int Np, double omega, double r_tip, StreamWriter foutput, bool OkPrint)
        {   
            // Búsqueda de máxima potencia
            potenciaOpt = -1e20;

            //Set global parameter
            this.v1 = v1;
            this.Np = Np;
            this.omega = omega;

            // Estimación inicial de [a,aprima]
            a = 0.15;
            // Uses the same 0.15 starting guess as the searches, so a solve here does not reuse
            // the a and aprima left by an earlier call.
            aprima = 0.15;

            double error, error_old;
            double da, dap, ga_old, gap_old;
            double a_old, aprima_old;
            double Pi1_a_ga;
            double Pi1_a_gap;
            double Pi1_ap_ga;
            double Pi1_ap_gap;
            double div;
            double vRelativa;
            int i = 1;

            error_old = 1e20;

            // Método de Newton-Rapshon Multidimensional para hallar a y aprima por estados
            do // Inicio de bucle de convergencia
            {
                // Cálculo de gamma y alfa en cada paso
                gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                NumReynolds = vRelativa * lc / 1.75e-6;
                alfa = gamma - teta;

                if (alfa <= 0)
                {
                    break; // salimos del bucle do anterior si no llega a entrar en pérdida, ya que no aporta potencia
                }
                CL = Coef.GetCL(alfa, NumReynolds);
                CD = Coef.GetCD(alfa, NumReynolds);

                ComputeFprandtl(r_tip, Np);

                ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));

                // Error cuadratico en Newton-Rapshon multidimensional
                error = (ga * ga) + (gap * gap);

                if (error < 1e-7)
                {
                    break; //salimos del do porque llega a un error mínimo
                }
                if (error > error_old)
                {
                    break;  // empieza a divergir
                }

                // guardamos el error para compararlo y si va aumentando salimos.
                error_old = error;

                a_old = a;
                aprima_old = aprima;
                ga_old = ga;
                gap_old = gap;

                // Cálculo de Jacobiano con derivada por diferencias finitas
                a *= 1.01;
                gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                NumReynolds = vRelativa * lc / 1.75e-6;
                alfa = gamma - teta;
                if (alfa <= 0)
                {
                    break;
                }
                CL = Coef.GetCL(alfa, NumReynolds);
                CD = Coef.GetCD(alfa, NumReynolds);

                ComputeFprandtl(r_tip, Np);                

                Pi1_a_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                Pi1_a_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                Pi1_a_ga = (Pi1_a_ga - ga_old) / (0.01 * a_old);
                Pi1_a_gap = (Pi1_a_gap - gap_old) / (0.01 * a_old);

                a = a_old;
                aprima = aprima_old * 1.01;
                gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
                vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
                NumReynolds = vRelativa * lc / 1.75e-6;
                alfa = gamma - teta;

                if (alfa <= 0)
                {
                    break;
                }
                CL = Coef.GetCL(alfa, NumReynolds);
                CD = Coef.GetCD(alfa, NumReynolds);

                ComputeFprandtl(r_tip, Np);                

                Pi1_ap_ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                Pi1_ap_gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
                Pi1_ap_ga = (Pi1_ap_ga - ga_old) / (0.01 * aprima_old);
                Pi1_ap_gap = (Pi1_ap_gap - gap_old) / (0.01 * aprima_old);

                // Determinante de Pij
                div = Pi1_a_ga * Pi1_ap_gap - Pi1_a_gap * Pi1_ap_ga;
                da = (ga * Pi1_ap_gap - gap * Pi1_ap_ga) / div;
                dap = (Pi1_a_ga * gap - Pi1_a_gap * ga) / div;

                // Normalizamos el paso de iteración elegido
                double normaStep = Math.Sqrt(da * da + dap * dap);
                da /= normaStep;
                dap /= normaStep;

                // Reestablecimiento de valores
                a = a_old;
                aprima = aprima_old;

                // Incremento por Newton-Raphson
                a -= da * 0.01 / Math.Sqrt(i);
                aprima -= dap * 0.01 / Math.Sqrt(i);

                // After the loop, i is 1001 if the pass cap ended it, or else the pass number on
                // which a break fired. The check that follows fails for i of 1000 or more, so
                // unlike the searches, this method also rejects a solve that needed the whole run.
                i++;
            }
            while (i < 1001);

            // Evaluación en caso de no convergencia
            if (alfa <= 0 || a <= 0 || aprima <= 0 || i >= 1000)
                return false;

            // Datos obtenidos del estado final obtenido
            gamma = Math.Atan((v1 * (1.0 - a)) / (omega * r * (1.0 + aprima)));
            // Final recompute at the solved a and aprima, with the tip factor refreshed for the
            // final gamma.
            vRelativa = Math.Sqrt(v1 * (1.0 - a) * v1 * (1 - a) + omega * r * (1 + aprima) * omega * r * (1 + aprima));
            NumReynolds = vRelativa * lc / 1.75e-6;
            alfa = gamma - teta;
            CL = Coef.GetCL(alfa, NumReynolds);
            CD = Coef.GetCD(alfa, NumReynolds);

            ComputeFprandtl(r_tip, Np);

            ga = a / (1.0 - a) - (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) / (4.0 * Math.Sin(gamma) * Math.Sin(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));
            gap = aprima / (1.0 + aprima) - (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) / (4.0 * Math.Sin(gamma) * Math.Cos(gamma)) * (Np * lc / (2 * Math.PI * r * Fprandtl));

            // Error cuadratico
            error = (ga * ga) + (gap * gap);

            // Same 1e-3 residual bound as the searches. Returning false here leaves the values
            // from an earlier call in Ficm, Fild, Ticm, Tild, Picm and Pild.
            if (error > 1e-3)
                return false;

            // The Ficm_t, c and n component fields are not recomputed here, so after this method
            // they still hold whatever an earlier call set.
            Ficm = 4.0 * Math.PI * 1000.0 * r * v1 * v1 * (1.0 - a) * a * Fprandtl;
            Fild = 500 * (CL * Math.Cos(gamma) + CD * Math.Sin(gamma)) * vRelativa * vRelativa * lc * Np;
            Ticm = 4.0 * Math.PI * 1000.0 * r * r * r * v1 * omega * (1.0 - a) * aprima * Fprandtl;
            Tild = 500 * (CL * Math.Sin(gamma) - CD * Math.Cos(gamma)) * vRelativa * vRelativa * lc * Np * r;
            Picm = Ticm * omega;
            Pild = Tild * omega;
            //2*|Pi_ icm - Pi_ild|/|Pi_icm+Pi_ild|
            double ErrorPi = 2.0 * Math.Abs(Picm - Pild) / Math.Abs(Picm + Pild);

            // Same 5 percent agreement test as the searches. On failure, the load fields already
            // hold this state's values even though false is returned.
            if (ErrorPi > 0.05)
                return false; // error muy alto salimos del estado.
            
            // Prints the header and row together, so each successful call with OkPrint true adds
            // its own two-line table.
            if (OkPrint)
            {
                printSectionHeader(foutput);
                printSectionData(foutput);
            }

            // true means the instance now holds the accepted state and its loads.
            return true;

        }

        /// <summary>
        /// Writes a labelled block for the current fields, one value per line with four decimals.
        /// It reads whatever the last Compute_ call or copy-back left.
        /// </summary>
        public void print(StreamWriter foutput)
        {
            foutput.WriteLine();
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine("**********************************************************************************************************");
            foutput.WriteLine();
            foutput.WriteLine("Section Data : ");
            foutput.WriteLine("{0,45:S} {1,10:F4}","teta [rad]",teta);
            foutput.WriteLine("{0,45:S} {1,10:F4}","lc [m]",lc);
            foutput.WriteLine("{0,45:S} {1,10:F4}","r [m]",r);
            foutput.WriteLine("{0,45:S} {1,10:F4}","v1 [m/s]",v1);
            foutput.WriteLine("{0,45:S} {1,10:F4}","omega [rad/s]",omega);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Pild [W]",Pild);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Picm [W]",Picm);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Tild [Nm]",Tild);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Ticm [Nm]",Ticm);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Fild [N]",Fild);
            foutput.WriteLine("{0,45:S} {1,10:F4}","Ficm [N]",Ficm);
            foutput.Flush();
        }

        // funcion que ajusta las condiciones de contorno del rotor Fprandtl
        public double ComputeFprandtl (double r_tip, int N_palas)
        {
            // Tip-loss factor F = (2/PI)*acos(exp(-(N/2)*(1 - r/r_tip)/((r/r_tip)*sin(gamma)))),
            // computed from the r and gamma fields, so it must follow the gamma update. Example: N
            // 3, r/r_tip 0.5 and gamma 0.637 (sin ≈ 0.594) give an exponent of about -2.52, exp ≈
            // 0.080 and F ≈ 0.949. At r equal to r_tip the exponent is 0 and F is 0, while F
            // approaches 1 far from the tip.
            Fprandtl = 2 / Math.PI * Math.Acos ( Math.Exp ( (-N_palas / 2.0 * (1 - r / r_tip) / (r / r_tip *  Math.Sin(gamma)))));
            // The value is stored in Fprandtl, where the residual and load formulas read it, and
            // is also returned.
            return Fprandtl;
        }

    }
}
