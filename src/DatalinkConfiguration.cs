using NemesisCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Nemesis
{
    public class DatalinkConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Property names whose value has changed
        /// </summary>
        private enum Properties
        {
            DeviceList,
            CurrentDeviceConfig
        }

        /// <summary>
        /// Database for DLL objects. The key is a vendor name.
        /// </summary>
        private Dictionary<string, List<DatalinkManager.DlaInfo_t>> _dlaInfo;

        /// <summary>
        /// The DLL object of the datalink adapter.
        /// </summary>
        private DeviceConfig _currentDeviceConfig;

        private static DatalinkConfiguration _uniqueInstance;

        /// <summary>
        /// Returns the convenient instance of the datalink information.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DatalinkConfiguration CreateInstance()
        {
            // The check and assignment aren't synchronized, so two threads arriving together can
            // each build an instance, and one of them is then replaced. The adapter list is read
            // once, so adapters installed later aren't seen.
            if (_uniqueInstance == null)
            {
                _uniqueInstance = new DatalinkConfiguration(DatalinkManager.GetDatalinkList());
            }

            return _uniqueInstance;
        }

        /// <summary>
        /// Returns the convenient instance of the datalink information.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DatalinkConfiguration GetInstance()
        {
            if (_uniqueInstance == null)
            {
                _uniqueInstance = new DatalinkConfiguration(DatalinkManager.GetDatalinkList());
            }

            return _uniqueInstance;
        }

        /// <summary>
        /// The list of vendor name. The type of return value is List.
        /// </summary>
        public List<string> VendorList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> vendorList = new List<string>();

                // Vendors come out in the dictionary's enumeration order, which isn't sorted.
                foreach (string key in _dlaInfo.Keys)
                {
                    vendorList.Add(key);
                }

                return vendorList;
            }
        }

        /// <summary>
        /// The list of machine byte order.
        /// </summary>
        public static Array ByteOrderList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Lists every value of ByteOrderType in the order of their underlying values.
                return Enum.GetValues(typeof(ByteOrderType));
            }
        }

        /// <summary>
        /// The list of device model corresponding to the selected vendor name.
        /// </summary>
        public List<string> DeviceList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> deviceList = new List<string>();

                // This reads CurrentDeviceConfig without a null check, so it throws until a device
                // setup has been assigned.
                if (String.IsNullOrEmpty(CurrentDeviceConfig.DlaVendor) == false)
                {
                    // The selected vendor must be a key of _dlaInfo, or this getter throws
                    // KeyNotFoundException. An empty or null vendor yields an empty list.
                    foreach (DatalinkManager.DlaInfo_t dlaInfo in _dlaInfo[CurrentDeviceConfig.DlaVendor])
                    {
                        deviceList.Add(ConvertToString(dlaInfo));
                    }
                }
                return deviceList;
            }
        }

        /// <summary>
        /// The list of device model corresponding to the selected vendor name.
        /// </summary>
        /// <param name="adapterVendor">Vendor name of RP1210 data link adapter</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Collection<string> VendorSpecificDeviceList(string adapterVendor)
        {
            Collection<string> deviceList = new Collection<string>();

            if (String.IsNullOrEmpty(adapterVendor) == false)
            {
                // An unknown vendor name throws KeyNotFoundException here instead of returning an
                // empty collection.
                foreach (DatalinkManager.DlaInfo_t dlaInfo in _dlaInfo[adapterVendor])
                {
                    deviceList.Add(ConvertToString(dlaInfo));
                }
            }
            return deviceList;
        }

        /// <summary>
        /// The list of enabled Nemesis communication plugin
        /// </summary>
        public static List<DeviceTypes> DeviceTypeList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<DeviceTypes> deviceList = new List<DeviceTypes>();
                // Types are added in a fixed order, CLIP, UDS, J1939, J1939CPP, and only when the
                // license enables them. The list is rebuilt on every read, so license changes show
                // up on the next access.
                if (NemesisLicense.Instance.SupportedClip == true)
                {
                    deviceList.Add(DeviceTypes.CLIP);
                }
                if (NemesisLicense.Instance.SupportedUds == true)
                {
                    deviceList.Add(DeviceTypes.UDS);
                }
                if (NemesisLicense.Instance.SupportedJ1939 == true)
                {
                    deviceList.Add(DeviceTypes.J1939);
                }
                if (NemesisLicense.Instance.SupportedJ1939CPP == true)
                {
                    deviceList.Add(DeviceTypes.J1939CPP);
                }
                return deviceList;
            }
        }


        /// <summary>
        /// DLL object of the communication device.
        /// </summary>
        public DeviceConfig CurrentDeviceConfig
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _currentDeviceConfig;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Null is silently ignored, so once a setup has been assigned, the property can
                // never become null again.
                if (value != null)
                {
                    // This compares references. Assigning the same instance again raises no events
                    // and doesn't subscribe the handler a second time.
                    if (_currentDeviceConfig != value)
                    {
                        if (_currentDeviceConfig != null)
                        {
                            // The handler must come off the old setup first. Otherwise a replaced
                            // setup would keep raising DeviceList changes through this object.
                            _currentDeviceConfig.PropertyChanged -=
                                new PropertyChangedEventHandler(OnCurrentDlaConfigPropertyChanged);
                        }
                        _currentDeviceConfig = value;

                        _currentDeviceConfig.PropertyChanged +=
                            new PropertyChangedEventHandler(OnCurrentDlaConfigPropertyChanged);
                        RaisePropertyChanged(Properties.CurrentDeviceConfig);
                        // A new setup may carry a different vendor, so the device list derived
                        // from it is announced as changed as well.
                        RaisePropertyChanged(Properties.DeviceList);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ID of the DLL object corresponding to the specified vendor name and device model, or -1 if none matches.
        /// </summary>
        /// <param name="vendorName">Vendor name of RP1210 data link adapter</param>
        /// <param name="deviceName">Device model of RP1210 data link adapter</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetDeviceId(string vendorName, string deviceName)
        {
            int deviceId = -1;
            try
            {
                // A vendor that isn't a key throws KeyNotFoundException here, which the catch
                // below turns into a NemesisException. A null vendor skips the lookup and leaves
                // the result at -1.
                if (vendorName != null && _dlaInfo[vendorName] != null)
                {
                    foreach (DatalinkManager.DlaInfo_t info in _dlaInfo[vendorName])
                    {
                        // Device entries are matched by their display text, so deviceName must be
                        // in exactly the form ConvertToString produces, including the
                        // CurrentCulture formatting of the ID. The first match wins, so the ID of
                        // a later entry with the same text is never returned.
                        if (ConvertToString(info) == deviceName)
                        {
                            deviceId = info.dlaId;
                            break;
                        }
                    }
                }
            }
            catch (KeyNotFoundException)
            {
                // Frame 1 is the caller of GetDeviceId, so the reported method and line point at
                // the code that asked for the bad vendor. The line number is 0 when no debug
                // symbols are available.
                StackFrame stackFrame = new StackFrame(1, true);
                string methodName = stackFrame.GetMethod().ToString();
                uint line = (uint)stackFrame.GetFileLineNumber();
                throw new NemesisException("_dlaInfo[" + vendorName + "]" + "  is null.",
                                           NemesisExceptionCode_t.RP1210_DLL_BAD_ID,
                                           NemesisErrorType_t.PCLINK_ERROR,
                                           "Method=" + methodName,
                                           line);
            }
            return deviceId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DatalinkConfiguration(List<DatalinkManager.DlaInfo_t> dlaList)
        {
            // Groups the flat adapter list by vendor while keeping each vendor's entries in their
            // original order. For example, entries for vendors A, B, A give A → [first, third] and
            // B → [second].
            _dlaInfo = new Dictionary<string, List<DatalinkManager.DlaInfo_t>>();
            foreach (DatalinkManager.DlaInfo_t dlaInfo in dlaList)
            {
                // A null vendor name would make ContainsKey throw ArgumentNullException, so every
                // entry needs a vendor name.
                if (_dlaInfo.ContainsKey(dlaInfo.vendorName) == false)
                {
                    _dlaInfo.Add(dlaInfo.vendorName, new List<DatalinkManager.DlaInfo_t>());
                }
                _dlaInfo[dlaInfo.vendorName].Add(dlaInfo);
            }
        }

        /// <summary>
        /// Events that occur when the value changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event handlers for notifications of property change in the DeviceConfig class
        /// </summary>
        /// <param name="sender">DeviceConfig object</param>
        /// <param name="e">Event parameters</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCurrentDlaConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the DeviceList name from the setup is forwarded. Other property changes on the
            // setup aren't relayed, so listeners that need them must subscribe to the setup
            // directly.
            if (e.PropertyName == Properties.DeviceList.ToString())
            {
                RaisePropertyChanged(Properties.DeviceList);
            }
        }

        /// <summary>
        /// Let known the changed value
        /// </summary>
        /// <param name="property">Value that has changed</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaisePropertyChanged(Properties property)
        {
            // The handler is read twice, so if the last listener unsubscribes between the check
            // and the call, this can throw NullReferenceException when used from several threads.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property.ToString()));
            }
        }


        /// <summary>
        /// Converts device information to device model name.
        /// </summary>
        /// <param name="info">Device information</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ConvertToString(DatalinkManager.DlaInfo_t info)
        {
            string deviceString = null;
            // With a description the text reads like "12 (name) description". Without one it reads
            // "12: name". This same text is what GetDeviceId compares against.
            if (String.IsNullOrWhiteSpace(info.deviceDescription) == false)
            {
                deviceString = String.Format(CultureInfo.CurrentCulture, "{0} ({1}) {2}",
                    info.deviceId,
                        info.deviceName, info.deviceDescription);

            }
            else
            {
                deviceString = String.Format(CultureInfo.CurrentCulture, "{0}: {1}",
                    info.deviceId, info.deviceName);
            }
            return deviceString;
        }
    }
}
