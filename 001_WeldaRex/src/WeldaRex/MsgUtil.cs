/*
 * Keeps a shared read-only warning text about saturation at peak.
 */
namespace WeldaRex {
    public class MsgUtil {
        public static readonly string AUDIO_TUNING_SATURATION_WARNING = "This setting may cause saturation at peak!";
    }
}
