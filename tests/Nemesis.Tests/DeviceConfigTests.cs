/*
 * Checks DeviceConfig's text save format by a round trip through in-memory writers and readers,
 * and that read and write errors come out as NemesisException.
 */
using System.IO;
using NemesisCore;
using Xunit;

namespace Nemesis.Tests
{
    public class DeviceConfigTests
    {
        private static DeviceConfig SaveAndLoad(DeviceConfig saved)
        {
            StringWriter writer = new StringWriter();
            saved.SaveConfiguration(writer);
            DeviceConfig loaded = new DeviceConfig();
            // A fresh DeviceConfig is loaded, so every value checked comes from the saved text,
            // not from the saved object.
            loaded.LoadConfiguration(new StringReader(writer.ToString()));
            return loaded;
        }

        [Fact]
        public void SaveAndLoadGivesBackTheSetup()
        {
            DeviceConfig saved = new DeviceConfig();
            saved.DlaVendor = " Demo Link Adapters ";
            saved.DlaDeviceName = "2: DL-BT";
            saved.DeviceType = DeviceTypes.UDS;
            saved.ByteOrder = ByteOrderType.LSB;
            saved.DeviceAddr = 249;
            saved.CbfFilePath = "ecu.cbf";

            DeviceConfig loaded = SaveAndLoad(saved);

            // Surrounding spaces in the vendor are lost on the round trip.
            Assert.Equal("Demo Link Adapters", loaded.DlaVendor);
            Assert.Equal("2: DL-BT", loaded.DlaDeviceName);
            Assert.Equal(ByteOrderType.LSB, loaded.ByteOrder);
            Assert.Equal(249, loaded.DeviceAddr);
            Assert.Equal(DeviceTypes.UDS, loaded.DeviceType);
            Assert.Equal("ecu.cbf", loaded.CbfFilePath);

            loaded = SaveAndLoad(new DeviceConfig());
            // Unset strings come back as null, not as empty text.
            Assert.Null(loaded.DlaVendor);
            Assert.Null(loaded.CbfFilePath);
        }

        [Fact]
        public void ReadAndWriteErrorsThrowNemesisException()
        {
            // This text stops after three lines; loading it throws NemesisException rather than
            // another exception type.
            Assert.Throws<NemesisException>(
                () => new DeviceConfig().LoadConfiguration(new StringReader("Demo Link Adapters\n2: DL-BT\n1\n")));

            StringWriter closed = new StringWriter();
            closed.Dispose();
            // A disposed StringWriter fails on write, and SaveConfiguration reports that as
            // NemesisException.
            Assert.Throws<NemesisException>(() => new DeviceConfig().SaveConfiguration(closed));
        }
    }
}
