/*
 * Declares three particle states; an uninitialized ParticleState defaults to Normal, the zero
 * value.
 */
namespace PurpleMemoryCleaner.Simulation
{
    public enum ParticleState
    {
        Normal,
        Charging,
        Shockwave
    }
}
