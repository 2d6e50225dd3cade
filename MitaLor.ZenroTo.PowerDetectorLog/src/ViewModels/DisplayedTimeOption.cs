/*
 * Two choices for which time is displayed: a timezone, or the device's own time.
 */
namespace MitaLor.ZenroTo.PowerDetectorLog.ViewModels
{
    public enum DisplayedTimeOption
    {
        Timezone, DeviceTime
    }

}
