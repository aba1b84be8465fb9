/*
 * One trajectory sample: time, position, velocity, accumulated path length S and spin, held as
 * public fields.
 */
namespace FlightEquationCSharp
{
    public class BallPosition
    {
        public double Time;
        public double X;
        public double Y;
        public double Z;
        public double Vx;
        public double Vy;
        public double Vz;
        public double S;
        public ushort Spin;
        public ushort InUse;
    }
}
