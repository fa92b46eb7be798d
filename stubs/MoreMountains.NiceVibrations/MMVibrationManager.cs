// Stand-in for Nice Vibrations (MMVibrationManager, HapticTypes) (third-party), written for this project:
// no device; each haptic is recorded (LastHaptic, HapticCount) for tests.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Success, Warning, LightImpact }

    public static class MMVibrationManager
    {
        /// <summary>The last haptic played, null before any.</summary>
        public static HapticTypes? LastHaptic { get; private set; }
        public static int HapticCount { get; private set; }
        public static bool iOSHapticsInitialized { get; private set; }

        public static void Haptic(HapticTypes _type)
        {
            LastHaptic = _type;
            HapticCount++;
        }

        public static void iOSInitializeHaptics()
        {
            iOSHapticsInitialized = true;
        }

        public static void Reset()
        {
            LastHaptic = null;
            HapticCount = 0;
            iOSHapticsInitialized = false;
        }
    }
}
