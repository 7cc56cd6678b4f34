using System;
using System.Collections.Generic;

namespace PurpleMemoryCleaner.Simulation
{
    /// <summary>
    /// The Quantum Matrix: a field of particles orbiting a core, which draws in while a purge runs
    /// (Charging) and bursts outward when it ends (Shockwave). Plain doubles, so a view draws it as
    /// it likes.
    /// </summary>
    public class QuantumMatrixSimulation
    {
        private const int ParticleCount = 150;
        private const double ShockwaveSeconds = 1.6;
        private const double PulsePixels = 3.0;

        private readonly Random _random = new();
        private readonly List<QuantumParticle> _particles = new();
        private readonly double _fieldRadius;
        private ParticleState _state;
        private double _time;
        private double _shockwaveElapsed;

        /// <param name="paletteSize">How many colours the view has; each particle's ColorIndex is below it.</param>
        public QuantumMatrixSimulation(double width, double height, int paletteSize)
        {
            CenterX = width / 2.0;
            CenterY = height / 2.0;
            _fieldRadius = Math.Min(width, height) / 2.0 * 0.9;

            for (int i = 0; i < ParticleCount; i++)
            {
                double baseRadius = _fieldRadius * (0.2 + 0.8 * _random.NextDouble());
                var particle = new QuantumParticle
                {
                    Angle = _random.NextDouble() * 2.0 * Math.PI,
                    BaseRadius = baseRadius,
                    Distance = baseRadius,
                    AngularSpeed = 0.15 + 0.5 * _random.NextDouble(),
                    Size = 1.5 + 2.5 * _random.NextDouble(),
                    ColorIndex = _random.Next(paletteSize),
                    Alpha = 0.6,
                    Phase = _random.NextDouble() * 2.0 * Math.PI
                };
                UpdatePosition(particle);
                _particles.Add(particle);
            }
        }

        public double CenterX { get; }
        public double CenterY { get; }
        public IReadOnlyList<QuantumParticle> Particles => _particles;

        /// <summary>
        /// Setting Shockwave throws every particle outward; the state returns to Normal by itself
        /// once the wave has run out.
        /// </summary>
        public ParticleState State
        {
            get => _state;
            set
            {
                _state = value;
                if (value == ParticleState.Shockwave)
                {
                    _shockwaveElapsed = 0;
                    foreach (var particle in _particles)
                    {
                        particle.RadialSpeed = _fieldRadius * (1.5 + _random.NextDouble());
                    }
                }
            }
        }

        /// <summary>
        /// Moves every particle by one frame of elapsedSeconds and sets its X and Y.
        /// </summary>
        public void Step(double elapsedSeconds)
        {
            _time += elapsedSeconds;
            double ease = Math.Min(1.0, elapsedSeconds * 3.0);
            bool waveOver = false;
            if (_state == ParticleState.Shockwave)
            {
                _shockwaveElapsed += elapsedSeconds;
                waveOver = _shockwaveElapsed >= ShockwaveSeconds;
            }

            foreach (var p in _particles)
            {
                switch (_state)
                {
                    case ParticleState.Charging:
                        // Spirals in toward the core, spinning faster, its trail growing.
                        double core = _fieldRadius * 0.08;
                        p.RadialSpeed = -(p.Distance - core) * 2.0;
                        p.Distance = Math.Max(core, p.Distance + p.RadialSpeed * elapsedSeconds);
                        p.Angle += p.AngularSpeed * 4.0 * elapsedSeconds;
                        p.TrailLength = Math.Min(18.0, p.TrailLength + 20.0 * elapsedSeconds);
                        p.Alpha += (1.0 - p.Alpha) * ease;
                        break;

                    case ParticleState.Shockwave:
                        p.Distance += p.RadialSpeed * elapsedSeconds;
                        p.RadialSpeed *= Math.Exp(-2.0 * elapsedSeconds);
                        p.Angle += p.AngularSpeed * elapsedSeconds;
                        p.TrailLength *= Math.Exp(-3.0 * elapsedSeconds);
                        p.Alpha = Math.Max(0.0, 1.0 - _shockwaveElapsed / ShockwaveSeconds);
                        if (waveOver)
                        {
                            // Faded out by now, so the jump back to the base orbit isn't seen.
                            p.Distance = p.BaseRadius;
                            p.RadialSpeed = 0;
                            p.TrailLength = 0;
                        }
                        break;

                    default:
                        // Eases back to its base orbit with a small pulse, and twinkles.
                        p.RadialSpeed = 0;
                        p.Distance += (p.BaseRadius + PulsePixels * Math.Sin(_time * 2.0 + p.Phase) - p.Distance) * ease;
                        p.Angle += p.AngularSpeed * elapsedSeconds;
                        p.TrailLength *= Math.Exp(-3.0 * elapsedSeconds);
                        p.Alpha += (0.6 + 0.3 * Math.Sin(_time * 3.0 + p.Phase) - p.Alpha) * ease;
                        break;
                }
                UpdatePosition(p);
            }

            if (waveOver) _state = ParticleState.Normal;
        }

        private void UpdatePosition(QuantumParticle particle)
        {
            particle.X = CenterX + particle.Distance * Math.Cos(particle.Angle);
            particle.Y = CenterY + particle.Distance * Math.Sin(particle.Angle);
        }
    }
}
