/*
 * Declares one parameterless method for an EQ calculation step.
 */
namespace WeldaRex.audio_tuning
{
    public interface ICalculateEQ
    {
        void calculate();
    }
}
