namespace PurpleMemoryCleaner.Models
{
    /// <summary>
    /// One reading of the system's memory, as shown by the telemetry panel.
    /// </summary>
    public class MemorySnapshot
    {
        /// <summary>
        /// Used physical memory as a share of the total, 0 to 100.
        /// </summary>
        public double MemoryLoadPercent { get; set; }
        public double UsedGb { get; set; }
        public double FreeGb { get; set; }
        public double TotalGb { get; set; }
        public double StandbyGb { get; set; }
        public double CommitTotalGb { get; set; }
        public double CommitLimitGb { get; set; }
        public double KernelPagedMb { get; set; }
        public double KernelNonPagedMb { get; set; }
        public uint ProcessCount { get; set; }
    }
}
