using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SELMETRA.FWCS;
using Xunit;

/// <summary>
/// Firmware updates through DeviceManager, as DeviceConfigGUI and MainWindow call it, each with a
/// small Intel HEX image made here.
/// </summary>
public class FirmwareTests : StandInFixture
{
    // One Intel HEX record with its checksum.
    private static string Record(int address, int type, byte[] data)
    {
        // The layout is byte count, 16-bit address high byte then low byte, record type, then
        // data. For the end record this gives 00 00 00 01.
        var bytes = new List<byte> { (byte)data.Length, (byte)(address >> 8), (byte)address, (byte)type };
        bytes.AddRange(data);
        // The checksum makes all bytes sum to zero modulo 256. For the end record the sum is 1, so
        // the checksum is 0xFF, giving ":00000001FF".
        bytes.Add((byte)(-bytes.Sum(b => b) & 0xFF));
        return ":" + string.Concat(bytes.Select(b => b.ToString("X2")));
    }

    private static byte[] Data(int start)
    {
        // Data(16) gives the bytes 0x10 through 0x1F.
        return Enumerable.Range(start, 16).Select(i => (byte)i).ToArray();
    }

    private static string Image(params string[] records)
    {
        // A GUID in the name keeps images from different tests apart.
        string path = Path.Combine(Path.GetTempPath(), "image-" + Guid.NewGuid().ToString("N") + ".hex");
        File.WriteAllText(path, string.Join("\r\n", records) + "\r\n");
        return path;
    }

    private static string Eof()
    {
        return Record(0, 1, new byte[0]);
    }

    // The second data record with a byte count of 17 where 16 bytes follow.
    private static string BrokenRecord()
    {
        // Characters 1 and 2 are the byte-count field. The checksum is left as computed for a
        // count of 16.
        return Record(16, 0, Data(16)).Remove(1, 2).Insert(1, "11");
    }

    // A radio image: an extended address record, data from 0x2800 (one data record holds only two
    // bytes), and the CRC-32 of the data before it in the last four bytes of the last record.
    private static string RadioImage(bool rightCrc)
    {
        byte[] first = Data(0), second = Data(16), last = Data(32);
        // The CRC covers 16 + 16 + 12 = 44 bytes. XOR with 1 flips its lowest bit when a wrong CRC
        // is wanted.
        uint crc = PcAdapterStandIn.PcAdapter.Crc32(first.Concat(second).Concat(last.Take(12))) ^ (rightCrc ? 0u : 1u);
        // BitConverter writes the CRC in the machine's byte order, which is little-endian on x86
        // and x64.
        BitConverter.GetBytes(crc).CopyTo(last, 12);
        // The records are: an extended linear address record of zero, then data at 0x2800, 0x2810
        // (two bytes), 0x2812 (fourteen bytes) and 0x2820, then the end record.
        return Image(Record(0, 4, new byte[] { 0, 0 }), Record(0x2800, 0, first), Record(0x2810, 0, second.Take(2).ToArray()), Record(0x2812, 0, second.Skip(2).ToArray()), Record(0x2820, 0, last), Eof());
    }

    private List<string> Messages()
    {
        // Progress messages arrive on other threads as error events, so the list is read under its
        // lock.
        lock (errors)
            return errors.Where(e => e.errCode == ErrorCode.ERR_CMD_MSG_DEVICEUPGRADE).Select(e => e.Errmsg).ToList();
    }

    [Fact]
    public void ModuleFirmwareIsErasedWrittenVerifiedAndSwapped()
    {
        Discover();
        var ack = new AckResonse();

        // Each write command carries its record text without the colon and without the checksum.
        // For example, ":10000000000102…0F" plus checksum becomes "10000000000102…0F", and the end
        // record is sent as "00000001". The order must be: erase, writes, end record, verify,
        // swap.
        Assert.True(manager.UpgradeDevice(Image(Record(0, 0, Data(0)), Record(16, 0, Data(16)), Eof()), "101", ref ack, 0));

        Assert.Equal(new[] { "rfmfe101", "rfmfw101,10000000" + "000102030405060708090A0B0C0D0E0F", "rfmfw101,10001000" + "101112131415161718191A1B1C1D1E1F", "rfmfw101,00000001", "rfmfv101", "rfmfs101" },
            adapter.Received.Where(c => c.StartsWith("rfmf")));
        Assert.Contains(" Firmware Verifying state Passed. ", Messages());
        // The module restarts on its new image and leaves the network.
        WaitUntil(() => Devices().Count == 1);
    }

    [Fact]
    public void ModuleFirmwareThatFailsVerificationIsNotSwapped()
    {
        Discover();
        var ack = new AckResonse();

        // The broken record makes verification fail, and the swap command must never be sent.
        Assert.False(manager.UpgradeDevice(Image(Record(0, 0, Data(0)), BrokenRecord(), Eof()), "101", ref ack, 0));

        Assert.Contains(" Firmware Verifying state Failed.", Messages());
        Assert.DoesNotContain("rfmfs101", adapter.Received);
    }

    [Fact]
    public void ModuleThatStopsAnsweringDuringVerificationIsNotSwapped()
    {
        Discover();
        var ack = new AckResonse();
        // The module drops out of reach, unannounced, once it is asked to verify.
        var quiet = Task.Run(() => { WaitUntil(() => adapter.Received.Contains("rfmfv101")); adapter.Modules[0].InReach = false; });

        Assert.False(manager.UpgradeDevice(Image(Record(0, 0, Data(0)), Eof()), "101", ref ack, 0));

        // Waiting on the task makes sure the module really went out of reach, and rethrows any
        // failure in that helper.
        quiet.Wait();
        Assert.Contains(" Firmware Verifying state Failed.", Messages());
        Assert.DoesNotContain("rfmfs101", adapter.Received);
    }

    [Fact]
    public void ModuleRadioFirmwareIsSentInFragmentsAndChecked()
    {
        Discover();
        var ack = new AckResonse();

        Assert.True(manager.UpgradeDeviceRadio(RadioImage(true), "101", ref ack, 0));

        Assert.Contains("Radio Upgrade Passed.", Messages());
        // Only one fragment command may start with this prefix, even though the image splits its
        // second block across two records.
        Assert.Single(adapter.Received, c => c.StartsWith("RFNPF0000280030"));
        Assert.StartsWith("R-", adapter.Modules[0].RadioVersion);
    }

    [Fact]
    public void AdapterRadioWithAWrongCrcFails()
    {
        // The adapter is the target here, so the manager is built directly and validated instead
        // of running discovery. Device id "0" is passed where modules use their own id.
        manager = new DeviceManager(0, Port);
        manager.StartPCAdapterValidation();
        var ack = new AckResonse();

        manager.UpgradeDeviceRadio(RadioImage(false), "0", ref ack, 0);

        // The failure message must be shown (showHide) with msgIndx 0, and the port must be closed
        // afterwards.
        Assert.Contains(errors, e => e.Errmsg == "Radio Upgrade Failed." && e.showHide && e.msgIndx == 0);
        Assert.False(manager.IsPortConnected());
    }

    [Fact]
    public void AdapterFirmwarePassesOrFailsOnItsVerdict()
    {
        manager = new DeviceManager(0, Port);
        manager.StartPCAdapterValidation();
        var ack = new AckResonse();

        Assert.True(manager.UpgradePCAdapter(Image(Record(0, 0, Data(0)), Record(16, 0, Data(16)), Eof()), ref ack, 0));
        Assert.Contains(errors, e => e.Errmsg == "Firmware Verification Passed.");
        Assert.Contains(errors, e => e.Errmsg == "Firmware Upgrade Passed." && e.msgIndx == 1);
        Assert.Equal(3, adapter.AdapterFlash.Count);

        // Each further attempt starts from a new manager and a new validation.
        manager = new DeviceManager(0, Port);
        manager.StartPCAdapterValidation();

        Assert.False(manager.UpgradePCAdapter(Image(Record(0, 0, Data(0)), BrokenRecord(), Eof()), ref ack, 0));
        Assert.Contains(errors, e => e.Errmsg == "Firmware Verification Failed." && e.msgIndx == 0);

        manager = new DeviceManager(0, Port);
        manager.StartPCAdapterValidation();

        // A path to a file that does not exist must give false.
        Assert.False(manager.UpgradePCAdapter(Path.Combine(Path.GetTempPath(), "missing.hex"), ref ack, 0));
    }
}
