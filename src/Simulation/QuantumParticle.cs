namespace PurpleMemoryCleaner.Simulation
{
    /// <summary>
    /// Defines the properties and state of an individual particle within the Quantum Matrix simulation.
    /// </summary>
    public class QuantumParticle
    {
        /// <summary>
        /// Plain mutable state with no logic here; any agreement between X/Y and Distance/Angle is
        /// up to the code that updates it.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public double Distance { get; set; }
        public double Angle { get; set; }
        public double AngularSpeed { get; set; }
        public double RadialSpeed { get; set; }
        public double BaseRadius { get; set; }
        public double Size { get; set; }
        public int ColorIndex { get; set; }
        public double Alpha { get; set; }
        public double Phase { get; set; }
        public double TrailLength { get; set; }
    }
}
