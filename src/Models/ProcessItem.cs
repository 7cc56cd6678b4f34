/*
 * Holds one process-list row. Each setter stores a new value and raises PropertyChanged only when
 * it differs from the old one, so bindings refresh just the changed cell. OnPropertyChanged takes
 * the property's own name from CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PurpleMemoryCleaner.Models
{
    /// <summary>
    /// A row of the process list. The view model updates rows in place, so every setter raises
    /// PropertyChanged for the row's bindings.
    /// </summary>
    public class ProcessItem : INotifyPropertyChanged
    {
        private int _pid;
        /// <summary>
        /// Starts as an empty string rather than null, so Name reads non-null until a caller
        /// assigns null.
        /// </summary>
        private string _name = "";
        private double _memoryMb;
        private double _impactPercent;
        private string _status = "";
        private bool _isQuenching;

        public int Pid
        {
            get => _pid;
            set { if (_pid != value) { _pid = value; OnPropertyChanged(); } }
        }

        public string Name
        {
            get => _name;
            // String inequality compares contents, so assigning an equal string raises nothing.
            set { if (_name != value) { _name = value; OnPropertyChanged(); } }
        }

        public double MemoryMb
        {
            get => _memoryMb;
            set { if (_memoryMb != value) { _memoryMb = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// Size relative to the largest listed process, 5 to 100.
        /// </summary>
        public double ImpactPercent
        {
            get => _impactPercent;
            set { if (_impactPercent != value) { _impactPercent = value; OnPropertyChanged(); } }
        }

        public string Status
        {
            get => _status;
            set { if (_status != value) { _status = value; OnPropertyChanged(); } }
        }

        public bool IsQuenching
        {
            get => _isQuenching;
            set { if (_isQuenching != value) { _isQuenching = value; OnPropertyChanged(); } }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Protected so a subclass can notify for its own properties; a setter needn't pass a name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            // With no subscribers, the null-conditional skips the call, so rows not yet bound can
            // still be set.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
