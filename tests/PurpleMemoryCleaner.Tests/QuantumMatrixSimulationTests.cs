using System;
using System.Linq;
using PurpleMemoryCleaner.Simulation;
using Xunit;

namespace PurpleMemoryCleaner.Tests
{
    public class QuantumMatrixSimulationTests
    {
        private const double FrameSeconds = 1.0 / 60.0;

        private static double[] Distances(QuantumMatrixSimulation simulation)
        {
            return simulation.Particles.Select(p => Math.Sqrt(Math.Pow(p.X - simulation.CenterX, 2) + Math.Pow(p.Y - simulation.CenterY, 2))).ToArray();
        }

        [Fact]
        public void Charging_DrawsEveryParticleTowardTheCentre()
        {
            var simulation = new QuantumMatrixSimulation(320, 320, 5);
            double[] before = Distances(simulation);

            simulation.State = ParticleState.Charging;
            for (int i = 0; i < 30; i++) simulation.Step(FrameSeconds);

            double[] after = Distances(simulation);
            Assert.All(Enumerable.Range(0, before.Length), i => Assert.True(after[i] < before[i]));
        }

        [Fact]
        public void Shockwave_ThrowsParticlesOutwardThenSettlesBackToNormal()
        {
            var simulation = new QuantumMatrixSimulation(320, 320, 5);
            double[] before = Distances(simulation);

            simulation.State = ParticleState.Shockwave;
            simulation.Step(FrameSeconds);
            double[] after = Distances(simulation);
            Assert.All(Enumerable.Range(0, before.Length), i => Assert.True(after[i] > before[i]));

            for (int i = 0; i < 600 && simulation.State != ParticleState.Normal; i++) simulation.Step(FrameSeconds);

            Assert.Equal(ParticleState.Normal, simulation.State);
            Assert.All(simulation.Particles, p => Assert.InRange(p.Distance, p.BaseRadius - 3.5, p.BaseRadius + 3.5));
        }

        [Fact]
        public void Step_PlacesEachParticleAtItsDistanceAndAngleFromTheCentre()
        {
            var simulation = new QuantumMatrixSimulation(400, 300, 5);
            simulation.State = ParticleState.Charging;
            simulation.Step(FrameSeconds);

            Assert.All(simulation.Particles, p =>
            {
                Assert.Equal(simulation.CenterX + p.Distance * Math.Cos(p.Angle), p.X, 6);
                Assert.Equal(simulation.CenterY + p.Distance * Math.Sin(p.Angle), p.Y, 6);
            });
        }
    }
}
