namespace Wellezo.Core.Util
{
    // Former source of device facts; the packages now read them from DeviceInfo.
    public interface IDeviceInfoDetector
    {
    }
}
