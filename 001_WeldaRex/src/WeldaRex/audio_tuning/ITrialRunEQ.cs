/*
 * Declares one parameterless method for trial running an EQ setting.
 */
namespace WeldaRex.audio_tuning
{
    public interface ITrialRunEQ
    {
        void trial_run();
    }
}
