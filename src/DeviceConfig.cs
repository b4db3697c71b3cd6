/*
 * Holds one device's datalink settings as bindable properties and raises PropertyChanged for each
 * real change, using the Properties enum name as the property name. Each setter compares before
 * assigning, so setting the same value again raises nothing. The DeviceType and J1939Name setters
 * also update dependent flags, and each of those flags raises its own event first.
 * SaveConfiguration and LoadConfiguration write and read six lines in one fixed order (vendor,
 * device name, byte order, address, device type, CBF path), so the two methods must change
 * together. Failures in either are rethrown as NemesisException with a read or write code.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using NemesisCore;

namespace Nemesis
{
    public partial class DeviceConfig : INotifyPropertyChanged, IConfiguration

    {
        /// <summary>
        /// Raised only through OnPropertyChanged, and null until a listener subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private string dlaVendor;
        private string dlaDeviceName;
        private DeviceTypes deviceType;
        private string cbfFilePath;
        private int deviceAddr;
        private long j1939Name;
        private bool isJ1939Name;
        private ByteOrderType byteOrder;
        private bool isByteOrderSelectable;

        public string DlaVendor
        {
            get { return dlaVendor; }
            set
            {
                if (dlaVendor != value)
                {
                    dlaVendor = value;
                    OnPropertyChanged(Properties.DlaVendor);
                }
            }
        }

        public string DlaDeviceName
        {
            get { return dlaDeviceName; }
            set
            {
                if (dlaDeviceName != value)
                {
                    dlaDeviceName = value;
                    OnPropertyChanged(Properties.DlaDeviceName);
                }
            }
        }

        public int DeviceId
        {
            get
            {
                // Computed on every read rather than stored, and no event is raised for it. It is
                // -1 when either name is null. Empty strings are not null, so they still go to the
                // DatalinkConfiguration lookup.
                return ((null == dlaVendor) || (null == dlaDeviceName)) ? -1 : DatalinkConfiguration.GetInstance().GetDeviceId(dlaVendor, dlaDeviceName);
            }
        }

        public ByteOrderType ByteOrder
        {
            get { return byteOrder; }
            set
            {
                if (byteOrder != value)
                {
                    byteOrder = value;
                    OnPropertyChanged(Properties.ByteOrder);
                }
            }
        }

        public bool IsByteOrderSelectable
        {
            get {return isByteOrderSelectable; }
            // Private, so only the DeviceType setter changes it.
            private set { 
                if (isByteOrderSelectable != value)
                {
                    isByteOrderSelectable = value;
                    OnPropertyChanged(Properties.IsByteOrderSelectable);
                }
            }
        }

        public DeviceTypes DeviceType
        {
            get { return deviceType; }
            set
            {
                if (deviceType != value)
                {
                    deviceType = value;
                    // A J1939 device always forces LSB and locks it. Its ByteOrder change event is raised
                    // before the DeviceType event, so listeners see the new byte order first.
                    switch (deviceType)
                    {
                        case DeviceTypes.J1939:
                            ByteOrder = ByteOrderType.LSB;
                            IsByteOrderSelectable = false;
                            break;
                        default:
                            // Any non-J1939 type unlocks selection but keeps the current byte
                            // order. For example, switching from J1939 to CLIP leaves ByteOrder at
                            // LSB.
                            IsByteOrderSelectable = true;
                            break;
                    }                

                    OnPropertyChanged(Properties.DeviceType);
                }
            }
        }

        public string CbfFilePath
        {
            get { return cbfFilePath; }
            set
            {
                if (cbfFilePath != value)
                {
                    cbfFilePath = value;
                    OnPropertyChanged(Properties.CbfFilePath);
                }
            }
        }

        public int DeviceAddr
        {
            get { return deviceAddr; }
            set
            {
                if (deviceAddr != value)
                {
                    deviceAddr = value;
                    OnPropertyChanged(Properties.DeviceAddr);
                }
            }
        }

        public long J1939Name
        {
            get { return j1939Name; }
            set
            {
                if (j1939Name != value)
                {
                    j1939Name = value;
                    // Zero means there is no name. 0 gives false, and any other value, including a
                    // negative one, gives true. IsJ1939Name raises its event before the J1939Name
                    // event.
                    if (0 == j1939Name)
                    {                        
                        IsJ1939Name = false;
                    }
                    else
                    {                     
                        IsJ1939Name = true;
                    }                    
                    OnPropertyChanged(Properties.J1939Name);                    
                }
            }
        }

        /// <summary>
        /// Changed only through J1939Name. Neither this nor J1939Name is written or read by the
        /// save and load methods.
        /// </summary>
        private bool IsJ1939Name
        {
            get { return isJ1939Name; }
            set
            {
                if (isJ1939Name != value)
                {
                    isJ1939Name = value;
                    OnPropertyChanged(Properties.IsJ1939Name);
                }
            }
        }

        /// <summary>
        /// OnPropertyChanged sends these member names through ToString as the property names.
        /// Renaming a member changes the name that listeners receive.
        /// </summary>
        private enum Properties
        {
            DlaVendor,
            DlaDeviceName,
            DeviceType,
            CbfFilePath,
            DeviceAddr,
            ByteOrder,
            IsByteOrderSelectable,
            J1939Name,
            IsJ1939Name
        }

        public DeviceConfig()
        {
            //Set initial value for other property
            deviceType = DeviceTypes.CLIP;
            // These fields are assigned directly, bypassing the setters, so no events fire during
            // construction. isByteOrderSelectable keeps its default of false until DeviceType is
            // next assigned a different value.
            byteOrder = ByteOrderType.MSB;
            SetChangePropertyHandlers(this);
        }

        private void OnPropertyChanged(Properties item)
        {
            // This guard avoids invoking the event when no handler is attached.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(item.ToString()));
            }
        }

        /// <summary>
        /// Does nothing for a null writer. Null strings are written as empty lines, which
        /// LoadConfiguration turns back into null, so every save produces exactly six lines.
        /// </summary>
        public void SaveConfiguration(TextWriter streamWriter)
        {
            if (null != streamWriter)
            {
                try
                {
                    streamWriter.WriteLine((null == DlaVendor) ? String.Empty : DlaVendor);
                    streamWriter.WriteLine((null == DlaDeviceName) ? String.Empty : DlaDeviceName);                    
                    // Enums are written as their integer values. LoadConfiguration casts these
                    // back with int.Parse, so the underlying numbers of ByteOrderType and
                    // DeviceTypes must stay stable for existing files to load.
                    streamWriter.WriteLine((int)ByteOrder);
                    streamWriter.WriteLine(DeviceAddr);
                    streamWriter.WriteLine((int)DeviceType);
                    streamWriter.WriteLine((null == CbfFilePath) ? String.Empty : CbfFilePath);
                }
                catch (NemesisException ne)
                {
                    // Keeps the inner exception's message, file name and line, but replaces its
                    // code with the write-failure code.
                    throw new NemesisException(ne.Message, NemesisExceptionCode_t.DeviceConfig_WriteConfigFile_IOException,
                        NemesisErrorType_t.Failure,
                        ne.getFileName(), ne.getLineNumber());
                }
                catch (System.SystemException e)
                {
                    // Frame 1 is the caller of SaveConfiguration. Its method name is appended to
                    // catalog text 250, and its source line is taken as the line number, which is
                    // 0 when no symbol information is available.
                    System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(1,
                            true/*Need Tag file name so need set true, if false, return unknown*/);
                    string methodName = stackFrame.GetMethod().ToString();
                    uint lineNumber = (uint)stackFrame.GetFileLineNumber();

                    throw new NemesisException(e.Message,
                        NemesisExceptionCode_t.DeviceConfig_WriteConfigFile_IOException,
                        NemesisErrorType_t.Failure, ErrorCatalog.GetErrorText(250) + methodName, lineNumber);
                }
            }
        }

        /// <summary>
        /// Does nothing for a null reader. Each setter raises events as the lines are applied, so
        /// listeners may see partially loaded state if a later line fails to parse.
        /// </summary>
        public void LoadConfiguration(TextReader streamReader)
        {
            if (null != streamReader)
            {
                try
                {
                    string readData;

                    // ReadLine returns null at the end of the stream, so a missing line becomes
                    // null just like an empty one. Only the vendor is trimmed; the device name and
                    // path keep their whitespace.
                    readData = streamReader.ReadLine();
                    if (String.IsNullOrEmpty(readData))
                    {
                        DlaVendor = null;
                    }
                    else
                    {
                        DlaVendor = readData.Trim();
                    }

                    readData = streamReader.ReadLine();
                    if (String.IsNullOrEmpty(readData))
                    {
                        DlaDeviceName = null;
                    }
                    else
                    {
                        DlaDeviceName = readData;
                    }
                    
                    // ByteOrder is set before DeviceType, so a loaded J1939 type overrides it. For
                    // example, a file holding MSB and J1939 ends up with LSB. A missing line makes
                    // int.Parse throw ArgumentNullException, and non-numeric text throws
                    // FormatException; both are caught below. An integer outside the enum is cast
                    // without any check.
                    ByteOrder = (ByteOrderType)int.Parse(streamReader.ReadLine(), CultureInfo.CurrentCulture);
                    DeviceAddr = int.Parse(streamReader.ReadLine(), CultureInfo.CurrentCulture);
                    DeviceType = (DeviceTypes)int.Parse(streamReader.ReadLine(), CultureInfo.CurrentCulture);
                    readData = streamReader.ReadLine();
                    if (String.IsNullOrEmpty(readData))
                    {
                        CbfFilePath = null;
                    }
                    else
                    {
                        CbfFilePath = readData;
                    }
                }
                catch (NemesisException ne)
                {
                    // Keeps the inner exception's message and location, but replaces its code with
                    // the read-failure code.
                    throw new NemesisException(ne.Message, NemesisExceptionCode_t.DeviceConfig_ReadConfigFile_IOException, NemesisErrorType_t.Failure,
                         ne.getFileName(), ne.getLineNumber());
                }
                catch (System.SystemException e)
                {
                    // As in SaveConfiguration, frame 1 is the caller of this method, and it
                    // supplies the reported method name and line.
                    System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackFrame(1,
                            true/*Need Tag file name so need set true, if false, return unknown*/);
                    string methodName = stackFrame.GetMethod().ToString();
                    uint lineNumber = (uint)stackFrame.GetFileLineNumber();

                    throw new NemesisException(e.Message,
                        NemesisExceptionCode_t.DeviceConfig_ReadConfigFile_IOException,
                        NemesisErrorType_t.Failure, ErrorCatalog.GetErrorText(250) + methodName, lineNumber);
                }
            }
        }
    }
}
