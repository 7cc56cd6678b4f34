using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PurpleMemoryCleaner.Audio;
using PurpleMemoryCleaner.Models;
using PurpleMemoryCleaner.Simulation;
using PurpleMemoryCleaner.ViewModels;

namespace PurpleMemoryCleaner
{
    public partial class MainWindow : Window
    {
        private static readonly Brush[] Palette =
        {
            new SolidColorBrush(Color.FromRgb(168, 85, 247)),
            new SolidColorBrush(Color.FromRgb(192, 132, 252)),
            new SolidColorBrush(Color.FromRgb(232, 121, 249)),
            new SolidColorBrush(Color.FromRgb(124, 58, 237)),
            new SolidColorBrush(Color.FromRgb(240, 171, 252))
        };

        private readonly QuantumCleanerViewModel _viewModel;
        private readonly QuantumMatrixSimulation _simulation;
        private readonly List<(Ellipse Dot, Line Trail)> _particleShapes = new();
        private readonly Stopwatch _frameClock = Stopwatch.StartNew();
        private TimeSpan _lastFrame;

        public MainWindow()
        {
            InitializeComponent();
            // Created here, on the UI thread, as the view model's timer requires.
            _viewModel = new QuantumCleanerViewModel();
            DataContext = _viewModel;

            _simulation = new QuantumMatrixSimulation(ParticleCanvas.Width, ParticleCanvas.Height, Palette.Length);
            foreach (var particle in _simulation.Particles)
            {
                var trail = new Line { StrokeThickness = 1.0, Stroke = Palette[particle.ColorIndex] };
                var dot = new Ellipse { Width = particle.Size, Height = particle.Size, Fill = Palette[particle.ColorIndex] };
                ParticleCanvas.Children.Add(trail);
                ParticleCanvas.Children.Add(dot);
                _particleShapes.Add((dot, trail));
            }

            // A manual purge and a sentinel purge both raise these.
            _viewModel.OnPurgeInitiated += () => _simulation.State = ParticleState.Charging;
            _viewModel.OnPurgeFinished += () => _simulation.State = ParticleState.Shockwave;
            CompositionTarget.Rendering += OnRendering;
        }

        protected override void OnClosed(EventArgs e)
        {
            CompositionTarget.Rendering -= OnRendering;
            base.OnClosed(e);
        }

        private void OnRendering(object? sender, EventArgs e)
        {
            TimeSpan now = _frameClock.Elapsed;
            _simulation.Step((now - _lastFrame).TotalSeconds);
            _lastFrame = now;

            for (int i = 0; i < _particleShapes.Count; i++)
            {
                var particle = _simulation.Particles[i];
                var (dot, trail) = _particleShapes[i];
                Canvas.SetLeft(dot, particle.X - particle.Size / 2.0);
                Canvas.SetTop(dot, particle.Y - particle.Size / 2.0);
                dot.Opacity = particle.Alpha;

                // The trail runs back along the orbit, against the direction of travel.
                trail.X1 = particle.X;
                trail.Y1 = particle.Y;
                trail.X2 = particle.X + Math.Sin(particle.Angle) * particle.TrailLength;
                trail.Y2 = particle.Y - Math.Cos(particle.Angle) * particle.TrailLength;
                trail.Opacity = particle.Alpha * 0.5;
            }
        }

        private async void OnPurgeClick(object sender, RoutedEventArgs e)
        {
            await _viewModel.RunFullPurgeAsync();
        }

        private async void OnQuenchClick(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: ProcessItem item })
            {
                await _viewModel.QuenchProcessAsync(item);
            }
        }

        private void OnMuteClick(object sender, RoutedEventArgs e)
        {
            _viewModel.IsAudioMuted = !_viewModel.IsAudioMuted;
            QuantumAudioEngine.PlayButtonClick();
        }

        private void OnRestartClick(object sender, RoutedEventArgs e)
        {
            QuantumAudioEngine.PlayButtonClick();
            _viewModel.RestartAsAdministrator();
        }

        private void OnClickSound(object sender, RoutedEventArgs e)
        {
            QuantumAudioEngine.PlayButtonClick();
        }
    }
}
