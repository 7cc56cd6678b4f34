namespace PurpleMemoryCleaner.Models
{
    /// <summary>
    /// What one comprehensive purge reclaimed, and how long it took.
    /// </summary>
    public class PurgeResult
    {
        /// <summary>
        /// The rise in available physical memory across the purge; 0 if it fell.
        /// </summary>
        public long ReclaimedBytes { get; set; }
        public double ReclaimedMb => ReclaimedBytes / 1048576.0;
        public double ReclaimedGb => ReclaimedBytes / 1073741824.0;
        public int ProcessesTrimmed { get; set; }
        public long ElapsedMilliseconds { get; set; }
    }
}
