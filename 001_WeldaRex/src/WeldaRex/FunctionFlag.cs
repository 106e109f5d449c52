/*
 * Holds process-wide boolean switches; each starts as false and, not being readonly, can be
 * changed at run time.
 */
namespace WeldaRex {
    public class FunctionFlag {
        public static bool IS_CHROMA_LED_DEMO_ENABLE = false;
        public static bool IS_ENCRYPTION_IMAGE = false;
        public static bool IS_IXTELIN_SIMONE_ENABLE = false;
        public static bool IS_HID_PRIVEVIO_OTA = false;//ev2
    }
}
