/*
 * Drives the datalink setup API from the console: the shared DatalinkConfiguration gives the
 * vendor and device lists, a DeviceConfig filled from the arguments becomes its current setup, and
 * that setup makes a round trip through FILE with SaveConfiguration and LoadConfiguration.
 */
using System;
using System.IO;
using Nemesis;
using NemesisCore;

// Lists the RP1210 adapters read from the current directory; given VENDOR "DEVICE TEXT" FILE, it
// makes that adapter the current setup, saves the setup to FILE and reads it back.
DatalinkConfiguration datalink = DatalinkConfiguration.CreateInstance();
foreach (string vendor in datalink.VendorList)
{
    Console.WriteLine("Vendor: " + vendor);
    foreach (string device in datalink.VendorSpecificDeviceList(vendor))
    {
        Console.WriteLine("  " + device);
    }
}
// The cast hands String.Join a typed array, so each byte order is written by its enum name.
Console.WriteLine("Byte orders: " + String.Join(", ", (ByteOrderType[])DatalinkConfiguration.ByteOrderList));
Console.WriteLine("Device types: " + String.Join(", ", DatalinkConfiguration.DeviceTypeList));

if (args.Length == 3)
{
    try
    {
        DeviceConfig setup = new DeviceConfig();
        setup.DlaVendor = args[0];
        setup.DlaDeviceName = args[1];
        // Made current before DeviceList is printed, since that list follows the current setup's
        // vendor.
        datalink.CurrentDeviceConfig = setup;
        Console.WriteLine("DeviceId: " + setup.DeviceId);
        Console.WriteLine("DeviceList: " + String.Join(", ", datalink.DeviceList));

        // Disposing the writer flushes and closes FILE before it is opened again for reading.
        using (StreamWriter writer = new StreamWriter(args[2]))
        {
            setup.SaveConfiguration(writer);
        }
        DeviceConfig loaded = new DeviceConfig();
        using (StreamReader reader = new StreamReader(args[2]))
        {
            loaded.LoadConfiguration(reader);
        }
        Console.WriteLine("Read back: " + loaded.DlaVendor + " | " + loaded.DlaDeviceName + " | " + loaded.ByteOrder
            + " | " + loaded.DeviceAddr + " | " + loaded.DeviceType + " | " + loaded.CbfFilePath);
    }
    catch (NemesisException e)
    {
        Console.WriteLine("NemesisException: " + e.Message + " at " + e.getFileName() + ", line " + e.getLineNumber());
    }
}
