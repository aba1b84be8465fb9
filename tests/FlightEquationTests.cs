/*
 * xUnit tests for FlightEquation.GetTrajectory that check the returned flag, carry, sample count
 * and buffer of each shot. Axis passes a spin axis directly, while SideAndBack fixes elevation 12,
 * azimuth 0 and spin 2700 and passes side and back spin instead. Carry and Count start at -1, so a
 * value the call left untouched shows up.
 */
using System;
using Xunit;

namespace FlightEquationCSharp.Tests
{
    public class FlightEquationTests
    {
        private class Shot
        {
            public bool Ok;
            public double Carry = -1;
            public BallPosition[] Buffer = new BallPosition[3000];
            public int Count = -1;
            public BallPosition Landing => Buffer[Count - 1];
        }

        private static Shot Axis(double speed, double elevation, double azimuth, double spin, double axis)
        {
            var shot = new Shot();
            shot.Ok = FlightEquation.GetTrajectory(speed, elevation, azimuth, spin, axis, ref shot.Carry, ref shot.Buffer, ref shot.Count);
            return shot;
        }

        private static Shot SideAndBack(double speed, double side, double back)
        {
            var shot = new Shot();
            shot.Ok = FlightEquation.GetTrajectory(speed, 12, 0, 2700, side, back, ref shot.Carry, ref shot.Buffer, ref shot.Count);
            return shot;
        }

        [Fact]
        public void AxisCallFillsTheFlightFromLaunchToLanding()
        {
            var shot = Axis(70, 12, 0, 2700, 0);

            Assert.True(shot.Ok);
            BallPosition launch = shot.Buffer[0];
            Assert.Equal(0, launch.Time);
            Assert.Equal(0, launch.Y);
            Assert.Equal(0, launch.Z);
            Assert.Equal(2700, launch.Spin);
            for (int i = 0; i < shot.Count; i++)
            {
                // Samples must sit 0.01 s apart to 9 decimal places, and with azimuth 0 and axis 0
                // the ball stays on X = 0.
                Assert.Equal(i * 0.01, shot.Buffer[i].Time, 9);
                Assert.Equal(0, shot.Buffer[i].X);
            }
            // The last sample is the first one at or below ground while falling, and the one
            // before it is still above ground.
            Assert.True(shot.Landing.Y <= 0 && shot.Landing.Vy < 0);
            Assert.True(shot.Buffer[shot.Count - 2].Y > 0);
            Assert.True(shot.Landing.Spin < launch.Spin);
            Assert.True(shot.Landing.Z > 200);
            Assert.Equal(shot.Landing.Z, shot.Carry, 9);
        }

        [Fact]
        public void SideAndBackSpinCallTurnsThemIntoAnAxis()
        {
            var straight = Axis(70, 12, 0, 2700, 0);
            var noSide = SideAndBack(70, 0, 2700);
            Assert.True(noSide.Ok);
            // Zero side spin with 2700 back spin must match axis 0 with spin 2700 exactly.
            Assert.Equal(straight.Carry, noSide.Carry);
            Assert.Equal(straight.Count, noSide.Count);

            // Positive side spin gives a negative axis, so the two curve to opposite sides.
            Assert.True(SideAndBack(70, 500, 2650).Landing.X > 0);
            Assert.True(Axis(70, 12, 0, 2700, 10).Landing.X < 0);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-5)]
        public void NonPositiveSpeedReturnsFalseWithNothingComputed(double speed)
        {
            // Speeds of 0 or below must return false and set carry and count from their -1 start
            // to 0.
            var shot = Axis(speed, 12, 0, 2700, 0);
            Assert.False(shot.Ok);
            Assert.Equal(0, shot.Carry);
            Assert.Equal(0, shot.Count);
        }

        [Fact]
        public void AzimuthTurnsTheLandingPointAboutTheLaunchPoint()
        {
            var straight = Axis(70, 12, 0, 2700, 0);
            var turned = Axis(70, 12, 30, 2700, 0);

            // This is the distance on the ground plane from launch to landing. Turning the launch
            // by 30 degrees must keep it equal to the straight carry and place the landing at
            // atan2(X, Z) = 30 degrees.
            double distance = Math.Sqrt(turned.Landing.X * turned.Landing.X + turned.Landing.Z * turned.Landing.Z);
            Assert.Equal(straight.Landing.Z, distance, 9);
            Assert.Equal(distance, turned.Carry, 9);
            Assert.Equal(30, Math.Atan2(turned.Landing.X, turned.Landing.Z) * 180 / Math.PI, 4);
        }

        [Fact]
        public void FlatLaunchLandsOnTheFirstStepAndZeroSpinStillFlies()
        {
            // At elevation 0 the first step already reaches the ground, which leaves only the
            // launch and landing samples.
            Assert.Equal(2, Axis(70, 0, 0, 1000, 0).Count);

            var noSpin = Axis(70, 12, 0, 0, 0);
            Assert.True(noSpin.Ok);
            Assert.True(double.IsFinite(noSpin.Carry) && noSpin.Carry > 0);
            Assert.True(noSpin.Count > 2);
        }
    }
}
