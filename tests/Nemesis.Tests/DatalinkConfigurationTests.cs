/*
 * Checks DatalinkConfiguration and DatalinkManager against the sample RP1210 INI files: which
 * devices are listed, how vendor and device text map to an id, and which change events the shared
 * instance and a DeviceConfig raise. Tests that attach listeners or move the current directory
 * undo it in finally blocks, because that state outlives each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using NemesisCore;
using Xunit;

namespace Nemesis.Tests
{
    /// <summary>
    /// Every test of the one shared DatalinkConfiguration, read from the stubs/rp1210 files in the
    /// folder where the tests run, stands in this class so that none run in parallel.
    /// </summary>
    public class DatalinkConfigurationTests
    {
        private const string Demo = "Demo Link Adapters";

        [Fact]
        public void ListsAdaptersOfEveryVendor()
        {
            DatalinkConfiguration datalink = DatalinkConfiguration.CreateInstance();

            Assert.Equal(new[] { Demo, "Test CAN Tools" }, datalink.VendorList);
            Assert.Equal(new[] { "1 (DL-USB) USB adapter", "2: DL-BT" }, datalink.VendorSpecificDeviceList(Demo));
            Assert.Equal(new[] { "5 (TC-5) Serial link" }, datalink.VendorSpecificDeviceList("Test CAN Tools"));
        }

        [Fact]
        public void NoAdapterIsListedWithoutItsIniFiles()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string current = Environment.CurrentDirectory;
            try
            {
                // Where the Windows folder path is empty, Path.Combine leaves the INI names
                // relative, so they resolve against this empty folder.
                Environment.CurrentDirectory = folder;
                Assert.Empty(DatalinkManager.GetDatalinkList());
                // RP121032.INI now names one implementation whose INI doesn't exist; that entry is
                // skipped, so the list stays empty.
                File.WriteAllText("RP121032.INI", "[RP1210Support]\nAPIImplementations=MISSING\n");
                Assert.Empty(DatalinkManager.GetDatalinkList());
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FindsTheAdapterId()
        {
            DatalinkConfiguration datalink = DatalinkConfiguration.CreateInstance();
            DeviceConfig setup = new DeviceConfig();
            setup.DlaVendor = "Test CAN Tools";
            setup.DlaDeviceName = "5 (TC-5) Serial link";

            // Ids follow list position across vendors: Demo's two devices get 0 and 1, and the
            // single Test CAN Tools device gets 2, which is what DeviceId gives for the setup
            // built above.
            Assert.Equal(1, datalink.GetDeviceId(Demo, "2: DL-BT"));
            Assert.Equal(2, setup.DeviceId);
            // Device text must match exactly; a near miss gives -1, while an unknown vendor throws
            // instead.
            Assert.Equal(-1, datalink.GetDeviceId(Demo, "2 (DL-BT) "));
            Assert.Throws<NemesisException>(() => datalink.GetDeviceId("No Such Vendor", "2: DL-BT"));
        }

        [Fact]
        public void VendorChangeOfTheCurrentSetupChangesDeviceList()
        {
            DatalinkConfiguration datalink = DatalinkConfiguration.CreateInstance();
            List<string> raised = new List<string>();
            PropertyChangedEventHandler listener = (sender, e) => raised.Add(e.PropertyName);
            datalink.PropertyChanged += listener;
            try
            {
                DeviceConfig first = new DeviceConfig();
                datalink.CurrentDeviceConfig = first;
                // Assigning a setup raises CurrentDeviceConfig and then DeviceList, in that order.
                Assert.Equal(new[] { "CurrentDeviceConfig", "DeviceList" }, raised);

                raised.Clear();
                // The setup's own handler turns a DlaVendor change into a DeviceList change, which
                // the shared instance passes on while this setup is current.
                first.DlaVendor = Demo;
                Assert.Equal(new[] { "DeviceList" }, raised);
                Assert.Equal(new[] { "1 (DL-USB) USB adapter", "2: DL-BT" }, datalink.DeviceList);

                datalink.CurrentDeviceConfig = new DeviceConfig();
                raised.Clear();
                // Once replaced, the old setup's vendor changes no longer reach the shared
                // instance's listeners.
                first.DlaVendor = "Test CAN Tools";
                Assert.Empty(raised);
            }
            finally
            {
                datalink.PropertyChanged -= listener;
            }
        }

        [Fact]
        public void EditingASetupRaisesItsChanges()
        {
            DeviceConfig setup = new DeviceConfig();
            List<string> raised = new List<string>();
            setup.DeviceType = DeviceTypes.UDS;
            Assert.True(setup.IsByteOrderSelectable);
            // Attached only after UDS is set, so that first change isn't recorded.
            setup.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            setup.DeviceType = DeviceTypes.J1939;
            setup.J1939Name = 5;
            Assert.Equal(ByteOrderType.LSB, setup.ByteOrder);
            Assert.False(setup.IsByteOrderSelectable);
            // Switching to J1939 forces byte order to LSB and makes it fixed, and these dependent
            // properties are raised before DeviceType itself.
            Assert.Equal(new[] { "ByteOrder", "IsByteOrderSelectable", "DeviceType", "IsJ1939Name", "J1939Name" }, raised);

            raised.Clear();
            setup.DeviceType = DeviceTypes.J1939;
            setup.J1939Name = 5;
            // Setting a value it already holds raises nothing.
            Assert.Empty(raised);
        }

        [Fact]
        public void ChoiceLists()
        {
            Assert.Equal(new[] { ByteOrderType.None, ByteOrderType.MSB, ByteOrderType.LSB },
                DatalinkConfiguration.ByteOrderList);
            // The licence stand-in refuses every communication plugin.
            Assert.Empty(DatalinkConfiguration.DeviceTypeList);
        }
    }
}
