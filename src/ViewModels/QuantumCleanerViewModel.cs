/*
 * Drives a WPF memory dashboard. A one-second DispatcherTimer samples a Win32Memory snapshot,
 * pushes formatted figures into bound properties, and appends the load percentage to a rolling
 * 60-sample buffer that becomes line and polygon points for a graph. Each tick also decides
 * whether the automatic sentinel purge should fire. Purges run the native call on a worker thread,
 * and IsPurging keeps a second purge from starting while one is running. The process list is
 * gathered on a worker thread and merged into the bound collection on the UI thread, reusing
 * existing item objects; per-process trimming and an elevated restart are separate entry points.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using PurpleMemoryCleaner.Audio;
using PurpleMemoryCleaner.Models;
using PurpleMemoryCleaner.Native;

namespace PurpleMemoryCleaner.ViewModels
{
    public class QuantumCleanerViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor, so it ticks on the dispatcher of the constructing thread.
        /// That is why OnTelemetryTick can set bound properties and touch _historyBuffer without
        /// locking.
        /// </summary>
        private readonly DispatcherTimer _telemetryTimer;
        /// <summary>
        /// Also fixes the graph's horizontal spacing: width is divided by 59 gaps, so 60 samples
        /// span the full width.
        /// </summary>
        private const int MaxHistoryPoints = 60; // 60 seconds telemetry timeline
        
        // Backing states
        private int _processRefreshCounter = 0;
        private bool _isPurging;
        private double _ramLoadPercent;
        private uint _processCount;
        private long _sessionReclaimedBytes;
        private int _purgeCyclesCount;
        private bool _sentinelEnabled;
        /// <summary>
        /// Starting at MinValue makes the interval trigger true on the first eligible tick, so
        /// enabling the sentinel purges on the next tick that is not already purging.
        /// </summary>
        private DateTime _lastSentinelPurge = DateTime.MinValue;
        /// <summary>
        /// Oldest sample first. The constructor seeds it with 60 copies of the starting load and
        /// each tick appends one sample and drops the oldest, so it holds 60 entries after
        /// construction.
        /// </summary>
        private readonly List<double> _historyBuffer = new();

        // Status message
        private string _statusMessage = "SYSTEM NOMINAL - QUANTUM MATRIX ACTIVE";
        private string _lastPurgeText = "No purges recorded this session";

        // Search filtering
        private string _searchFilter = "";

        // Purge configurations (dynamic toggles)
        public bool PurgeWorkingSets { get; set; } = true;
        /// <summary>
        /// These toggles are plain auto-properties that raise no PropertyChanged. They are read on
        /// the worker thread when the purge lambda in RunFullPurgeAsync runs.
        /// </summary>
        public bool PurgeStandby { get; set; } = true;
        public bool FlushModified { get; set; } = true;
        public bool PurgeFileCache { get; set; } = true;
        public bool FlushSystemSets { get; set; } = true;

        // Sentinel settings
        private int _sentinelThreshold = 80;
        /// <summary>
        /// Minutes; compared against TotalMinutes since the last sentinel purge. _sentinelThreshold
        /// is a load percentage compared with MemoryLoadPercent.
        /// </summary>
        private int _sentinelInterval = 30;
        private string _sentinelStatusText = "Sentinel Offline (Standby)";

        // Admin Privileges
        public bool IsAdmin { get; }

        // Read-Only System Telemetry Displays
        private string _usedRamText = "0.0 GB";
        private string _freeRamText = "0.0 GB";
        private string _totalRamText = "0.0 GB";
        private string _standbyText = "0.0 GB";
        private string _commitText = "0.0 / 0.0 GB";
        private string _pagedPoolText = "0 MB";
        private string _nonPagedPoolText = "0 MB";

        // Processes Collections
        public ObservableCollection<ProcessItem> Processes { get; } = new ObservableCollection<ProcessItem>();
        /// <summary>
        /// Default view over Processes. Its filter is FilterProcessItem, and SearchFilter calls
        /// Refresh on it to re-run the filter.
        /// </summary>
        public ICollectionView FilteredProcesses { get; }

        // Graph points
        private PointCollection _graphPolygonPoints = new PointCollection();
        private PointCollection _graphLinePoints = new PointCollection();

        // Commands events
        public event Action? OnPurgeInitiated;
        /// <summary>
        /// Both events are raised on the UI thread inside RunFullPurgeAsync. OnPurgeFinished is
        /// only raised after the native purge returns, so an exception from it skips that event.
        /// </summary>
        public event Action? OnPurgeFinished;

        /// <summary>
        /// Order matters: the filter is attached before items arrive, the buffer is seeded before
        /// the first telemetry update, and the timer starts last so its first tick sees a full
        /// buffer. No graph points are built here; the graph first appears on the first tick.
        /// </summary>
        public QuantumCleanerViewModel()
        {
            IsAdmin = Win32Memory.IsAdmin();

            // Setup filtering collection view
            FilteredProcesses = CollectionViewSource.GetDefaultView(Processes);
            FilteredProcesses.Filter = FilterProcessItem;

            // Seed initial telemetry history in buffer
            var initialSnap = Win32Memory.GetCurrentMemorySnapshot();
            for (int i = 0; i < MaxHistoryPoints; i++)
            {
                _historyBuffer.Add(initialSnap.MemoryLoadPercent);
            }

            UpdateTelemetry(initialSnap);
            // Returns immediately. The list is gathered on the thread pool and merged later
            // through Application.Current's dispatcher.
            RefreshProcessList();

            // Setup telemetry timer (1000ms)
            _telemetryTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1000)
            };
            _telemetryTimer.Tick += OnTelemetryTick;
            _telemetryTimer.Start();
        }

        // --- Core Properties ---

        public bool IsPurging
        {
            get => _isPurging;
            set
            {
                // Change notification is raised only on a real change, and CanPurge and
                // PurgeButtonText are notified with it because both are derived from _isPurging.
                if (_isPurging != value)
                {
                    _isPurging = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(CanPurge));
                    OnPropertyChanged(nameof(PurgeButtonText));
                }
            }
        }

        public bool CanPurge => !_isPurging;

        public string PurgeButtonText => _isPurging ? "PURGING QUANTUM CORE..." : "INITIATE QUANTUM PURGE";

        public string StatusMessage
        {
            get => _statusMessage;
            set { if (_statusMessage != value) { _statusMessage = value; OnPropertyChanged(); } }
        }

        public string LastPurgeText
        {
            get => _lastPurgeText;
            set { if (_lastPurgeText != value) { _lastPurgeText = value; OnPropertyChanged(); } }
        }

        public double RamLoadPercent
        {
            get => _ramLoadPercent;
            // Changes of 0.05 or less are ignored. For example, 42.00 to 42.04 keeps 42.00 and
            // raises nothing, while 42.00 to 42.10 stores the new value and notifies.
            set { if (Math.Abs(_ramLoadPercent - value) > 0.05) { _ramLoadPercent = value; OnPropertyChanged(); } }
        }

        public string UsedRamText
        {
            get => _usedRamText;
            set { if (_usedRamText != value) { _usedRamText = value; OnPropertyChanged(); } }
        }

        public string FreeRamText
        {
            get => _freeRamText;
            set { if (_freeRamText != value) { _freeRamText = value; OnPropertyChanged(); } }
        }

        public string TotalRamText
        {
            get => _totalRamText;
            set { if (_totalRamText != value) { _totalRamText = value; OnPropertyChanged(); } }
        }

        public string StandbyText
        {
            get => _standbyText;
            set { if (_standbyText != value) { _standbyText = value; OnPropertyChanged(); } }
        }

        public string CommitText
        {
            get => _commitText;
            set { if (_commitText != value) { _commitText = value; OnPropertyChanged(); } }
        }

        public string PagedPoolText
        {
            get => _pagedPoolText;
            set { if (_pagedPoolText != value) { _pagedPoolText = value; OnPropertyChanged(); } }
        }

        public string NonPagedPoolText
        {
            get => _nonPagedPoolText;
            set { if (_nonPagedPoolText != value) { _nonPagedPoolText = value; OnPropertyChanged(); } }
        }

        public uint ProcessCount
        {
            get => _processCount;
            set { if (_processCount != value) { _processCount = value; OnPropertyChanged(); } }
        }

        public string SessionReclaimedFormatted
        {
            get
            {
                // Divides by 2^30 and 2^20. For example, 805306368 bytes is 0.75 GB, so it shows
                // "+768 MB"; 1610612736 bytes shows "+1.50 GB".
                double gb = _sessionReclaimedBytes / 1073741824.0;
                if (gb >= 1.0) return $"+{gb:F2} GB";
                double mb = _sessionReclaimedBytes / 1048576.0;
                return $"+{mb:F0} MB";
            }
        }

        /// <summary>
        /// The setter also notifies SessionReclaimedFormatted. RunFullPurgeAsync adds to
        /// _sessionReclaimedBytes just before incrementing this, so the total refreshes with the
        /// cycle count.
        /// </summary>
        public int PurgeCyclesCount
        {
            get => _purgeCyclesCount;
            set
            {
                if (_purgeCyclesCount != value)
                {
                    _purgeCyclesCount = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(SessionReclaimedFormatted));
                }
            }
        }

        public string PrivilegeBadgeText => IsAdmin ? "KERNEL DIRECT LINK [ADMIN]" : "USER MODE [WORKING SETS ONLY]";
        /// <summary>
        /// Builds a new brush on every read; the colour depends only on IsAdmin, which is fixed at
        /// construction.
        /// </summary>
        public Brush PrivilegeBadgeBrush => new SolidColorBrush(IsAdmin ? Color.FromRgb(168, 85, 247) : Color.FromRgb(245, 158, 11));

        public bool SentinelEnabled
        {
            get => _sentinelEnabled;
            set
            {
                if (_sentinelEnabled != value)
                {
                    _sentinelEnabled = value;
                    OnPropertyChanged();
                    // The status text embeds the threshold and interval as they are at this
                    // moment. The threshold and interval setters rebuild it only while the
                    // sentinel is enabled, so the offline text is left untouched.
                    SentinelStatusText = _sentinelEnabled
                        ? $"Active: Trigger >= {_sentinelThreshold}% or every {_sentinelInterval}m"
                        : "Sentinel Offline (Standby)";
                }
            }
        }

        public int SentinelThreshold
        {
            get => _sentinelThreshold;
            set
            {
                if (_sentinelThreshold != value)
                {
                    _sentinelThreshold = value;
                    OnPropertyChanged();
                    if (_sentinelEnabled)
                    {
                        SentinelStatusText = $"Active: Trigger >= {_sentinelThreshold}% or every {_sentinelInterval}m";
                    }
                }
            }
        }

        public int SentinelInterval
        {
            get => _sentinelInterval;
            set
            {
                if (_sentinelInterval != value)
                {
                    _sentinelInterval = value;
                    OnPropertyChanged();
                    if (_sentinelEnabled)
                    {
                        SentinelStatusText = $"Active: Trigger >= {_sentinelThreshold}% or every {_sentinelInterval}m";
                    }
                }
            }
        }

        public string SentinelStatusText
        {
            get => _sentinelStatusText;
            set { if (_sentinelStatusText != value) { _sentinelStatusText = value; OnPropertyChanged(); } }
        }

        public string SearchFilter
        {
            get => _searchFilter;
            set
            {
                if (_searchFilter != value)
                {
                    _searchFilter = value;
                    OnPropertyChanged();
                    // Re-runs FilterProcessItem over every item so the view reflects the new text
                    // immediately.
                    FilteredProcesses.Refresh();
                }
            }
        }

        public PointCollection GraphPolygonPoints
        {
            get => _graphPolygonPoints;
            // Notifies unconditionally because GenerateGraphPoints assigns a new collection every
            // tick.
            private set { _graphPolygonPoints = value; OnPropertyChanged(); }
        }

        public PointCollection GraphLinePoints
        {
            get => _graphLinePoints;
            private set { _graphLinePoints = value; OnPropertyChanged(); }
        }

        public bool IsAudioMuted
        {
            // Reads and writes static state on QuantumAudioEngine, so a mute change made outside
            // this property raises no notification here.
            get => QuantumAudioEngine.IsMuted;
            set { QuantumAudioEngine.IsMuted = value; OnPropertyChanged(); OnPropertyChanged(nameof(AudioButtonIcon)); }
        }

        public string AudioButtonIcon => IsAudioMuted ? "🔇" : "🔊";

        // --- Telemetry Tick ---
        private void OnTelemetryTick(object? sender, EventArgs e)
        {
            var snap = Win32Memory.GetCurrentMemorySnapshot();
            UpdateTelemetry(snap);

            // Update history timeline
            _historyBuffer.Add(snap.MemoryLoadPercent);
            // Dropping the oldest sample after each append keeps the buffer at exactly
            // MaxHistoryPoints entries.
            if (_historyBuffer.Count > MaxHistoryPoints)
            {
                _historyBuffer.RemoveAt(0);
            }

            // Generate telemetry curve points
            GenerateGraphPoints(340.0, 75.0);

            // Evaluate Sentinel Engine triggers
            if (SentinelEnabled && !IsPurging)
            {
                bool memTrigger = snap.MemoryLoadPercent >= SentinelThreshold;
                // Measured from the last sentinel-started purge only; manual purges do not update
                // _lastSentinelPurge.
                bool intervalTrigger = (DateTime.Now - _lastSentinelPurge).TotalMinutes >= SentinelInterval;

                if (memTrigger || intervalTrigger)
                {
                    // Stamped before the purge starts, so the interval trigger cannot re-fire on
                    // the next tick. If load stays at or above the threshold, the memory trigger
                    // fires again on the first tick after the purge ends.
                    _lastSentinelPurge = DateTime.Now;
                    StatusMessage = memTrigger 
                        ? $"SENTINEL TRIGGER: RAM at {snap.MemoryLoadPercent:F0}% >= {SentinelThreshold}%" 
                        : $"SENTINEL TRIGGER: Scheduled interval ({SentinelInterval}m) elapsed";
                    // Fire-and-forget. RunFullPurgeAsync sets IsPurging before its first await and
                    // catches its own exceptions, so later ticks see the purge as running.
                    _ = RunFullPurgeAsync(isSentinelTriggered: true);
                }
            }

            // Refresh process list periodically (every 3 seconds to minimize overhead)
            _processRefreshCounter++;
            // The counter keeps rising while a purge runs, so the refresh happens on the first
            // tick after IsPurging clears.
            if (_processRefreshCounter >= 3 && !IsPurging)
            {
                _processRefreshCounter = 0;
                RefreshProcessList();
            }
        }

        private void UpdateTelemetry(MemorySnapshot snap)
        {
            // Each setter raises PropertyChanged only when its value differs, so an unchanged
            // snapshot causes no UI updates.
            RamLoadPercent = snap.MemoryLoadPercent;
            UsedRamText = $"{snap.UsedGb:F2} GB";
            FreeRamText = $"{snap.FreeGb:F2} GB";
            TotalRamText = $"{snap.TotalGb:F1} GB";
            StandbyText = $"{snap.StandbyGb:F2} GB";
            CommitText = $"{snap.CommitTotalGb:F1} / {snap.CommitLimitGb:F1} GB";
            PagedPoolText = $"{snap.KernelPagedMb:F0} MB";
            NonPagedPoolText = $"{snap.KernelNonPagedMb:F0} MB";
            ProcessCount = snap.ProcessCount;
        }

        public void GenerateGraphPoints(double width, double height)
        {
            // Guard against a buffer too short to draw; after construction the buffer always holds
            // 60 samples.
            if (_historyBuffer.Count < 2) return;

            var linePoints = new PointCollection();
            var polyPoints = new PointCollection();
            
            // Spacing uses MaxHistoryPoints rather than Count, so a shorter buffer would fill only
            // the left part of the width.
            double xStep = width / (MaxHistoryPoints - 1);
            
            // Start at bottom-left corner for closed polygon
            polyPoints.Add(new Point(0, height));

            for (int i = 0; i < _historyBuffer.Count; i++)
            {
                double x = i * xStep;
                double val = _historyBuffer[i];
                double clamped = Math.Clamp(val, 0.0, 100.0);
                
                // Map vertically: 0% is at height-4, 100% is at 4
                double y = height - (clamped / 100.0) * (height - 8.0) - 4.0;
                
                linePoints.Add(new Point(x, y));
                polyPoints.Add(new Point(x, y));
            }

            // Close polygon down to bottom-right corner
            polyPoints.Add(new Point((_historyBuffer.Count - 1) * xStep, height));

            // New collections replace the old ones, so bindings receive a fresh object through the
            // private setters.
            GraphLinePoints = linePoints;
            GraphPolygonPoints = polyPoints;
        }

        /// <summary>
        /// Non-ProcessItem objects are hidden, and a blank or whitespace filter shows everything.
        /// Names match case-insensitively; the PID matches as a substring, so "12" matches PID
        /// 4128.
        /// </summary>
        private bool FilterProcessItem(object item)
        {
            if (item is ProcessItem pi)
            {
                if (string.IsNullOrWhiteSpace(_searchFilter)) return true;
                return pi.Name.Contains(_searchFilter, StringComparison.OrdinalIgnoreCase) ||
                       pi.Pid.ToString().Contains(_searchFilter);
            }
            return false;
        }

        public void RefreshProcessList()
        {
            // Enumeration and sorting run on the thread pool, and any failure in the whole refresh
            // is swallowed, leaving the current list unchanged.
            Task.Run(() =>
            {
                try
                {
                    var runningProcesses = Process.GetProcesses();
                    var procList = new List<ProcessItem>();
                    
                    foreach (var p in runningProcesses)
                    {
                        try
                        {
                            // Working set converted to MiB; only processes above 15 MiB are kept.
                            // A process whose data cannot be read is skipped by the empty catch,
                            // and every Process object is disposed either way.
                            double memMb = p.WorkingSet64 / 1048576.0;
                            if (memMb > 15.0) // Filter out trivial processes
                            {
                                procList.Add(new ProcessItem
                                {
                                    Pid = p.Id,
                                    Name = p.ProcessName,
                                    MemoryMb = memMb
                                });
                            }
                        }
                        catch { }
                        finally { p.Dispose(); }
                    }

                    // Sort descending and compute impact visual
                    var sorted = procList.OrderByDescending(x => x.MemoryMb).Take(40).ToList();
                    // The list is sorted descending, so the first item is the largest. Impact is
                    // relative to it and clamped to 5..100; for example, 20 MB against 800 MB
                    // gives 2.5, which is raised to 5.
                    double maxMem = sorted.Count > 0 ? sorted[0].MemoryMb : 1.0;

                    foreach (var item in sorted)
                    {
                        item.ImpactPercent = Math.Clamp((item.MemoryMb / maxMem) * 100.0, 5.0, 100.0);
                    }

                    // Dispatch to main UI thread to refresh ObservableCollection
                    Application.Current?.Dispatcher.Invoke(() =>
                    {
                        // Preserve ProcessItem object references to prevent breaking Button Command bindings
                        var existingDict = Processes.ToDictionary(p => p.Pid);
                        var newPids = new HashSet<int>(sorted.Select(s => s.Pid));

                        // 1. Remove processes that are no longer in sorted list
                        for (int i = Processes.Count - 1; i >= 0; i--)
                        {
                            if (!newPids.Contains(Processes[i].Pid))
                            {
                                Processes.RemoveAt(i);
                            }
                        }

                        // 2. Add new processes or update existing ones, and shift index to match sorted rank
                        for (int i = 0; i < sorted.Count; i++)
                        {
                            var newItem = sorted[i];
                            if (existingDict.TryGetValue(newItem.Pid, out var oldItem))
                            {
                                oldItem.MemoryMb = newItem.MemoryMb;
                                oldItem.ImpactPercent = newItem.ImpactPercent;
                                if (oldItem.Name != newItem.Name)
                                {
                                    oldItem.Name = newItem.Name;
                                }

                                int currentIdx = Processes.IndexOf(oldItem);
                                // Moves only when the item is found somewhere other than rank i
                                // and i is a valid index.
                                if (currentIdx != -1 && currentIdx != i && i < Processes.Count)
                                {
                                    Processes.Move(currentIdx, i);
                                }
                            }
                            else
                            {
                                // An unseen PID is inserted at its rank, or appended when the
                                // collection is still shorter than that rank.
                                if (i < Processes.Count)
                                    Processes.Insert(i, newItem);
                                else
                                    Processes.Add(newItem);
                            }
                        }
                    });
                }
                catch { }
            });
        }

        /// <summary>
        /// Re-entry guard. IsPurging is set before the first await, so a second call during a purge
        /// returns at once.
        /// </summary>
        public async Task RunFullPurgeAsync(bool isSentinelTriggered = false)
        {
            if (IsPurging) return;

            try
            {
                IsPurging = true;
                StatusMessage = "INITIATING QUANTUM CORE COMPRESSION...";
                QuantumAudioEngine.PlayPurgeInitiate();
                OnPurgeInitiated?.Invoke();

                // Add slight delay for visual clarity
                await Task.Delay(400);

                // Execute purge on background thread
                var result = await Task.Run(() => Win32Memory.ExecuteComprehensivePurge(
                    PurgeWorkingSets, PurgeStandby, FlushModified, PurgeFileCache, FlushSystemSets));

                // Bytes are added before PurgeCyclesCount++, whose setter raises the
                // SessionReclaimedFormatted notification.
                _sessionReclaimedBytes += result.ReclaimedBytes;
                PurgeCyclesCount++;

                QuantumAudioEngine.PlayPurgeComplete();
                OnPurgeFinished?.Invoke();

                // Read final telemetry
                var finalSnap = Win32Memory.GetCurrentMemorySnapshot();
                UpdateTelemetry(finalSnap);

                // Uses GB text once ReclaimedMb reaches 1024; below that it shows whole megabytes,
                // for example "512 MB".
                string reclaimedStr = result.ReclaimedMb >= 1024.0
                    ? $"{result.ReclaimedGb:F2} GB"
                    : $"{result.ReclaimedMb:F0} MB";

                LastPurgeText = $"Cycle #{PurgeCyclesCount}: Reclaimed {reclaimedStr} across {result.ProcessesTrimmed} processes ({result.ElapsedMilliseconds}ms)";
                StatusMessage = $"QUANTUM COMPRESSION COMPLETE: {reclaimedStr} RECLAIMED";

                // Refresh process view weights
                await Task.Delay(600);
                RefreshProcessList();
            }
            catch (Exception ex)
            {
                // Any failure is shown in the status line; the finally block still clears
                // IsPurging so purging can start again.
                StatusMessage = $"Purge status: {ex.Message}";
            }
            finally
            {
                IsPurging = false;
            }
        }

        /// <summary>
        /// The guard is per item and independent of IsPurging, so a quench can run alongside a full
        /// purge.
        /// </summary>
        public async Task QuenchProcessAsync(ProcessItem item)
        {
            if (item == null || item.IsQuenching) return;

            item.IsQuenching = true;
            QuantumAudioEngine.PlayTargetQuench();

            long reclaimedBytes = 0;
            // The lambda captures reclaimedBytes, so the out value written on the worker thread is
            // read after the await completes.
            bool success = await Task.Run(() => Win32Memory.QuenchProcess(item.Pid, out reclaimedBytes));

            if (success && reclaimedBytes > 0)
            {
                double reclaimedMb = reclaimedBytes / 1048576.0;
                item.Status = $"Quenched -{reclaimedMb:F0} MB";
                // The estimate is reduced by the reclaimed amount but never drops below 5 MB.
                item.MemoryMb = Math.Max(5.0, item.MemoryMb - reclaimedMb);
                _sessionReclaimedBytes += reclaimedBytes;
                OnPropertyChanged(nameof(SessionReclaimedFormatted));
                StatusMessage = $"SURGICALLY QUENCHED {item.Name} (-{reclaimedMb:F0} MB)";
            }
            else
            {
                item.Status = "Optimized";
            }

            // IsQuenching stays set for 1.2 seconds after the result, so the item cannot be
            // quenched again during that window.
            await Task.Delay(1200);
            item.IsQuenching = false;
        }

        /// <summary>
        /// Relaunches this executable with the "runas" verb, which asks for elevation. If Start
        /// throws, for example when the elevation prompt is declined, the catch skips Shutdown and
        /// the current instance keeps running.
        /// </summary>
        public void RestartAsAdministrator()
        {
            try
            {
                string exePath = Environment.ProcessPath ?? "";
                if (!string.IsNullOrEmpty(exePath))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = exePath,
                        UseShellExecute = true,
                        Verb = "runas"
                    });
                    Application.Current.Shutdown();
                }
            }
            catch { }
        }

        // --- INotifyPropertyChanged ---
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
