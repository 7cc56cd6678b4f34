using System.Windows;
using PurpleMemoryCleaner.Audio;
using PurpleMemoryCleaner.Models;
using PurpleMemoryCleaner.ViewModels;

namespace PurpleMemoryCleaner
{
    public partial class MainWindow : Window
    {
        private readonly QuantumCleanerViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();
            // Created here, on the UI thread, as the view model's timer requires.
            _viewModel = new QuantumCleanerViewModel();
            DataContext = _viewModel;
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
