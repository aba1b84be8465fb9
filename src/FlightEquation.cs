/*
 * Simulates a spinning ball's flight by integrating a seven-element state of velocities, positions
 * and path length with fourth-order Runge-Kutta at fixed 0.01 s steps. GetTrajectory builds the
 * launch state in feet and calls RungeKutta once per step. RungeKutta calls Deriv four times per
 * step, and Deriv turns air-relative speed and a decaying spin ratio into drag and lift. Each step
 * is rotated by azimuth, converted to meters and written to the caller's buffer until the ball is
 * at or below ground while descending. The buffer must already have a slot for every step because
 * indices are not checked.
 */
using System;

namespace FlightEquationCSharp
{
    public class FlightEquation
    {
        private const double Gc = 32.17399978637695; // Gravity constant in ft/s^2
        private const double CONST_GAS = 53.34000015258789; // Perfect gas constant in ft/degree/slug
        private const double CONST_GEARTH = 32.17399978637695; // Acceleration of gravity at Earth's surface in ft/sec^2
        private const double CONST_BALLRADIUS = 0.06997200101613998; // Radius of the ball in feet
        private const double CONST_PI = 3.1415927410125732; // Value of Pi
        private const double CONST_SPINRATE_RPM = 4000; // Initial spin rate in RPM
        private const double INTEGRATION_TIMESTEP_SEC = 0.01; // Integration time step in seconds
        private const int CONST_NEQ = 7; // Number of equations
        private const double CONST_BALL_WEIGHT = 0.10125000029802322; // Weight of the ball in pounds (converted)
        private const double CONST_BALL_DIAMETER = 0.1399999956289927; // Diameter of the ball in feet
        private const double CONST_BALL_AREA = 0.015393803469726889; // Area of the ball in ft^2
        private const double CONST_SPIN_DAMP = 20; // Spin damp value
        private static readonly double CONST_KINEMATIC_VISCOSITY = 1.56 * Math.Pow(10, -4); // Kinematic viscosity value

        /// <summary>
        /// Wind and atmosphere are static, so every call shares them; direction 0 puts all wind
        /// along the downrange axis.
        /// </summary>
        private static double CONST_WIND_SPEED_MS = 0.0; // Wind speed
        private static double CONST_WIND_DIRECTION = 0.0; // Wind direction
        private static double CONST_AIR_PRESSURE_PSF = 2116.2240142822266; // Air pressure in psf
        private static double CONST_AIR_TEMPERATURE = 540; // Air temperature
        /// <summary>
        /// Static initializers run in textual order, so this must stay below pressure and
        /// temperature; it is evaluated once and comes to about 0.0735 with the defaults.
        /// </summary>
        private static double CONST_RHO = CONST_AIR_PRESSURE_PSF / (CONST_GAS * CONST_AIR_TEMPERATURE); // Air density

        private const double METERS_TO_FEET = 3.2808399200439453; // Conversion factor from meters to feet
        private const double PSI_TO_PSF = 144; // Conversion factor from psi to psf
        private const double RADIANS_TO_DEGREES = 57.29577958; // Conversion factor from radians to degrees

        public static bool GetTrajectory(double ballSpeedMps, double elevationDeg, double azimuthDeg, double totalSpinRpm, double sideSpin, double backSpin, ref double CarryMeters, ref BallPosition[] BallDatabuffer, ref int numberPoints)
        {
            // Backspin alone gives 0°, and equal side and back spin give -45°; spin magnitude
            // still comes from totalSpinRpm, not from these components.
            double spinAxisDeg = -Math.Atan2(sideSpin, backSpin) * RADIANS_TO_DEGREES; // Compute spin axis
            return GetTrajectory(ballSpeedMps, elevationDeg, azimuthDeg, totalSpinRpm, spinAxisDeg, ref CarryMeters, ref BallDatabuffer, ref numberPoints);
        }

        public static bool GetTrajectory(double ballSpeedMps, double elevationDeg, double azimuthDeg, double totalSpinRpm, double spinAxisDeg, ref double CarryMeters, ref BallPosition[] BallDatabuffer, ref int numberPoints)
        {
            CarryMeters = 0;
            numberPoints = 0;

            // Outputs are zeroed first, so a non-positive speed returns false with zero carry,
            // zero points and the buffer untouched.
            if (ballSpeedMps <= 0)
                return false;

            // The spin ratio feeds Math.Log in both coefficient formulas, which would give
            // infinity or NaN at zero spin.
            totalSpinRpm = totalSpinRpm < 1 ? 1 : totalSpinRpm;

            // State arrays are 1-based with index 0 unused: 1–3 hold downrange, vertical and
            // lateral velocity, 4–6 the matching positions, and 7 the path length.
            double[] Y = new double[CONST_NEQ + 1]; // Array to hold initial conditions and results
            Y[1] = 0;
            double[] OldY = new double[CONST_NEQ + 1]; // Array to hold previous values
            OldY[1] = 0;

            double WindX = CONST_WIND_SPEED_MS * Math.Cos(CONST_WIND_DIRECTION * CONST_PI / 180) * METERS_TO_FEET; // Compute wind X component
            double WindZ = CONST_WIND_SPEED_MS * Math.Sin(CONST_WIND_DIRECTION * CONST_PI / 180) * METERS_TO_FEET; // Compute wind Z component

            // calculate spin inputs
            double spinVel = totalSpinRpm / 60;
            // Surface speed is revolutions per second times circumference, e.g. 3000 rpm gives 50
            // × π × 0.14 ≈ 22 ft/s.
            spinVel = CONST_PI * CONST_BALL_DIAMETER * spinVel;
            double sinPhi = Math.Sin(spinAxisDeg * CONST_PI / 180);
            double cosPhi = Math.Cos(spinAxisDeg * CONST_PI / 180);

            // convert speed to feet per second
            double ballSpeedFps = ballSpeedMps * METERS_TO_FEET;

            // calculate initial velocities
            Y[1] = ballSpeedFps * Math.Cos(elevationDeg * CONST_PI / 180);
            Y[2] = ballSpeedFps * Math.Sin(elevationDeg * CONST_PI / 180);
            Y[3] = 0;

            // Assign initial positions and calculate timestep 0 values.
            double X, Y0, Z;

            Z = 0; Y0 = 0; X = 0;
            Y[4] = Z; Y[5] = Y0; Y[6] = X;
            Y[7] = 0;

            // Recorded spin decays with path length S rather than time; after 350 ft the factor is
            // exp(-0.1) ≈ 0.905, so 3000 rpm reads about 2715.
            double newSpin = totalSpinRpm * Math.Exp(-2 * Math.Pow(10, -5) * Y[7] / CONST_BALLRADIUS); // Calculate new RPM at timestep 0
            double timestepTime = 0;
            int i = 0;
            BallDatabuffer[i] = new BallPosition();
            BallDatabuffer[i].Time = timestepTime;
            BallDatabuffer[i].X = Feet2Meters(Y[6]);
            BallDatabuffer[i].Y = Feet2Meters(Y[5]);
            BallDatabuffer[i].Z = Feet2Meters(Y[4]);
            // Buffer axes differ from state order: X is lateral (Y[3]), Y is vertical, and Z is
            // downrange (Y[1]); velocities stay in ft/s while positions are converted to meters.
            double vX = Y[3], vY = Y[2], vZ = Y[1];
            // Apply Azimuth rotation
            ApplyAzimuth(azimuthDeg, ref vZ, ref vY, ref vX);
            BallDatabuffer[i].Vx = vX;
            BallDatabuffer[i].Vy = vY;
            BallDatabuffer[i].Vz = vZ;
            BallDatabuffer[i].Spin = (ushort)newSpin;
            BallDatabuffer[i].S = Y[7];
            i++;
            bool hasLanded = false;
            // An elevation of 0 or below lands on the first step when lift is weaker than gravity,
            // because height drops below 0 while falling.
            while (!hasLanded)
            {
                // This time is stored as the sample time and also passed as RungeKutta's start
                // time, where it enters only the time-based spin decay in Deriv.
                timestepTime = i * INTEGRATION_TIMESTEP_SEC; // Calculate time at current timestep
                Array.Copy(Y, OldY, Y.Length); // Store previous values

                RungeKutta(CONST_BALL_AREA, CONST_RHO, spinVel, CONST_SPIN_DAMP, CONST_BALL_WEIGHT, sinPhi, cosPhi, WindX, WindZ, INTEGRATION_TIMESTEP_SEC, timestepTime, ref Y); // Perform Runge-Kutta integration

                newSpin = totalSpinRpm * Math.Exp(-2 * Math.Pow(10, -5) * Y[7] / CONST_BALLRADIUS); // Update RPM

                // Position is rotated about the launch point by subtracting it, rotating the
                // offset and adding it back; here the launch point is the origin.
                double newZ0 = Y[4] - Z, newY0 = Y[5] - Y0, newX0 = Y[6] - X;
                
                // Apply Azimuth rotation
                ApplyAzimuth(azimuthDeg, ref newZ0, ref newY0, ref newX0);
                
                newZ0 += Z;
                newY0 += Y0;
                newX0 += X;
                
                BallDatabuffer[i] = new BallPosition();
                BallDatabuffer[i].Time = timestepTime;
                BallDatabuffer[i].X = Feet2Meters(newX0);
                BallDatabuffer[i].Y = Feet2Meters(newY0);
                BallDatabuffer[i].Z = Feet2Meters(newZ0);
                vX = Y[3];
                vY = Y[2];
                vZ = Y[1];
                // Apply Azimuth rotation
                ApplyAzimuth(azimuthDeg, ref vZ, ref vY, ref vX);
                BallDatabuffer[i].Vx = vX;
                BallDatabuffer[i].Vy = vY;
                BallDatabuffer[i].Vz = vZ;
                BallDatabuffer[i].Spin = (ushort)newSpin;
                BallDatabuffer[i].S = Y[7];

                // Check if the ball has landed
                BallPosition b = BallDatabuffer[i]; // get current ball position
                // The stored landing sample is the first one at or below ground, not an
                // interpolated touchdown, so it can sit slightly underground.
                if (b.Y <= 0 && b.Vy < 0)
                {
                    // Carry includes lateral drift: Z = 200 m with X = 30 m gives about 202.2 m.
                    CarryMeters = Math.Sqrt(b.Z * b.Z + b.X * b.X); // Carry distance, already in meters
                    hasLanded = true;
                }

                i++;
            }

            // The count includes the launch and landing samples, so landing at index 600 gives 601
            // points.
            numberPoints = i;
            return true;
        }

        /// <summary>
        /// Rotates the horizontal pair about the vertical axis and leaves Y unchanged; at 90°, Z =
        /// 10 and X = 0 become Z = 0 and X = 10.
        /// </summary>
        private static void ApplyAzimuth(double rotationAngle, ref double newZ, ref double newY, ref double newX)
        {
            double rotationInRadians = rotationAngle * CONST_PI / 180.0;
            double originalZ = newZ, originalX = newX;
            newZ = originalZ * Math.Cos(rotationInRadians) - originalX * Math.Sin(rotationInRadians);
            newX = originalZ * Math.Sin(rotationInRadians) + originalX * Math.Cos(rotationInRadians);
        }

        private static double Feet2Meters(double feet)
        {
            return feet * 0.3048000037670135498046875; // Convert feet to meters
        }

        /// <summary>
        /// K1 is taken at the current state, K2 and K3 at half steps, and K4 at a full step. Y is
        /// overwritten only in the last loop, so every stage builds on the state from the start of
        /// the step.
        /// </summary>
        private static void RungeKutta(double Area, double Rho, double SpinVel, double SpinDamp, double BallWeight, double SinPhi, double CosPhi, double WindX, double WindZ, double IntTimeStep, double CurrentTime, ref double[] Y)
        {
            double[] K1 = new double[CONST_NEQ + 1];
            double[] K2 = new double[CONST_NEQ + 1];
            double[] K3 = new double[CONST_NEQ + 1];
            double[] K4 = new double[CONST_NEQ + 1];
            double[] Derivs = new double[CONST_NEQ + 1];
            double[] temp = new double[CONST_NEQ + 1];

            Deriv(Area, Rho, SpinVel, SpinDamp, BallWeight, SinPhi, CosPhi, WindX, WindZ, CurrentTime, ref Y, ref Derivs);
            for (int n = 1; n <= CONST_NEQ; ++n)
            {
                K1[n] = IntTimeStep * Derivs[n];
                temp[n] = Y[n] + 0.5 * K1[n];
            }

            Deriv(Area, Rho, SpinVel, SpinDamp, BallWeight, SinPhi, CosPhi, WindX, WindZ, CurrentTime + 0.5 * IntTimeStep, ref temp, ref Derivs);
            for (int n = 1; n <= CONST_NEQ; ++n)
            {
                K2[n] = IntTimeStep * Derivs[n];
                temp[n] = Y[n] + 0.5 * K2[n];
            }

            Deriv(Area, Rho, SpinVel, SpinDamp, BallWeight, SinPhi, CosPhi, WindX, WindZ, CurrentTime + 0.5 * IntTimeStep, ref temp, ref Derivs);
            for (int n = 1; n <= CONST_NEQ; ++n)
            {
                K3[n] = IntTimeStep * Derivs[n];
                temp[n] = Y[n] + K3[n];
            }

            Deriv(Area, Rho, SpinVel, SpinDamp, BallWeight, SinPhi, CosPhi, WindX, WindZ, CurrentTime + IntTimeStep, ref temp, ref Derivs);
            for (int n = 1; n <= CONST_NEQ; ++n)
            {
                K4[n] = IntTimeStep * Derivs[n];
                Y[n] = Y[n] + (K1[n] + 2.0 * (K2[n] + K3[n]) + K4[n]) / 6.0;
            }
        }

        private static void Deriv(double Area, double Rho, double SpinVel, double SpinDamp, double BallWeight, double SinPhi, double CosPhi, double WindX, double WindZ, double CurrentTime, ref double[] Y, ref double[] dYdX)
        {
            // Wind is removed from horizontal velocities only; this air-relative velocity drives
            // drag and lift, and its magnitude is what S accumulates.
            double Vx = Y[1] - WindX;
            double Vy = Y[2];
            double Vz = Y[3] - WindZ;

            double V = Math.Sqrt(Vx * Vx + Vy * Vy + Vz * Vz);

            // Dividing by weight over Gc turns pound forces into acceleration, and the extra 1/V
            // makes each velocity component a unit direction, so drag acts along -V.
            double k1 = Gc / (BallWeight * V);

            // Spin ratio is surface speed decayed by exp(-t/20) over airspeed, e.g. 22 ft/s at 220
            // ft/s and t = 0 gives 0.1.
            double RSR = SpinVel * (Math.Exp(-CurrentTime / SpinDamp)) / V;
            double qa = GetDynamicPressure(Rho, V);

            double drag = GetDragCoeff(RSR) * qa * Area;
            double lift = GetLiftCoeff(RSR, V) * qa * Area;

            // With spin axis 0, lift acts perpendicular to motion in the vertical plane and pushes
            // up during forward flight; a nonzero axis tilts part of it into the lateral equation.
            dYdX[1] = k1 * (-drag * Vx + lift * (Vz * SinPhi - Vy * CosPhi));
            dYdX[2] = -Gc - k1 * (drag * Vy - lift * Vx * CosPhi);
            dYdX[3] = k1 * (-drag * Vz - lift * Vx * SinPhi);

            dYdX[4] = Y[1];
            dYdX[5] = Y[2];
            dYdX[6] = Y[3];
            dYdX[7] = V;
        }

        private static double GetDynamicPressure(double Rho, double V)
        {
            // With default density ≈0.0735, this gives q ≈ 0.00114·V², about 55.3 at 220 ft/s.
            return 0.5 * Rho * V * V / Gc;
        }

        private static double GetDragCoeff(double RSR)
        {
            // RSR must be positive for the logarithm; at RSR = 0.1, 0.073029 + 0.14534 + 0.00396 ≈
            // 0.2223, times 1.02 ≈ 0.227.
            return 1.02 * (0.073029 - 0.6312 * RSR * Math.Log(RSR) + 0.3963 * RSR * RSR);
        }

        private static double GetLiftCoeff(double RSR, double V)
        {
            double CL;
            double ReNo = CONST_BALL_DIAMETER * V / CONST_KINEMATIC_VISCOSITY;
            // Reynolds number at 220 ft/s is about 197,000; the squared log of Re/100000 is zero
            // at 100,000, lowers lift on either side, and is ≈0.463 here.
            double term = Math.Pow(Math.Log(ReNo * Math.Pow(10, -5)), 2);

            // At RSR = 0.1 and 220 ft/s: 0.4907 − 0.0559 + 0.0001 − 0.2611 ≈ 0.174, which the 0.92
            // factor scales to about 0.160.
            CL = 0.49070999026298523 - 0.12080000340938568 * term + 0.032249998301267624 * Math.Pow(RSR, 2.5) + 0.1134 * Math.Log(RSR);

            return CL * 0.92;
        }
    }
}
