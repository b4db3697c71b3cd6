using System.ComponentModel;

namespace Nemesis
{
    public partial class DeviceConfig
    {
        /// <summary>
        /// The device list that DatalinkConfiguration shows is derived from the vendor, so a
        /// DlaVendor change is announced as a DeviceList change as well.
        /// </summary>
        private static void SetChangePropertyHandlers(DeviceConfig deviceConfig)
        {
            deviceConfig.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == Properties.DlaVendor.ToString())
                {
                    deviceConfig.PropertyChanged(deviceConfig, new PropertyChangedEventArgs("DeviceList"));
                }
            };
        }
    }
}
