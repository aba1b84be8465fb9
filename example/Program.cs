/*
 * Runs two example shots through FlightEquation.GetTrajectory, one given a spin axis and one given
 * side and back spin, reusing one carry, buffer and count, and prints a summary of each.
 */
using System;
using System.Linq;
using FlightEquationCSharp;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // The caller owns the buffer: 3000 samples of 0.01 s cover a 30 s flight.
            BallPosition[] buffer = new BallPosition[3000];
            double carry = 0;
            int count = 0;

            FlightEquation.GetTrajectory(70, 12, 0, 2700, 10, ref carry, ref buffer, ref count);
            Print("spin axis 10 deg", carry, buffer, count);

            FlightEquation.GetTrajectory(70, 12, 0, 2700, -470, 2659, ref carry, ref buffer, ref count);
            Print("side spin -470, back spin 2659", carry, buffer, count);
        }

        private static void Print(string shot, double carry, BallPosition[] buffer, int count)
        {
            // Only the first count samples belong to the shot, so the last of them is taken as the
            // landing and the peak height is searched among them alone.
            BallPosition landing = buffer[count - 1];
            double highest = buffer.Take(count).Max(b => b.Y);
            Console.WriteLine($"{shot}: carry {carry:F2} m, {count} samples, flight {landing.Time:F2} s, " +
                $"highest {highest:F2} m, landing X {landing.X:F2} m, Z {landing.Z:F2} m");
        }
    }
}
