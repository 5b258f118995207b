using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SELMETRA.FWCS;
using Xunit;

/// <summary>
/// Live readings and log download through DeviceManager, as MainWindow calls it.
/// </summary>
public class LiveAndDownloadTests : StandInFixture
{
    /// <summary>
    /// These lists are filled from event threads and are locked on themselves wherever they are
    /// read while events may still come in.
    /// </summary>
    private readonly List<DeviceData> live = new List<DeviceData>();
    private readonly List<DeviceData> download = new List<DeviceData>();
    private readonly string parent = Path.Combine(Path.GetTempPath(), "download-" + Guid.NewGuid().ToString("N"));

    public LiveAndDownloadTests()
    {
        // Invariant culture for threads that have no culture of their own keeps the decimal point
        // in readings and CSV rows as '.'.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Directory.CreateDirectory(parent);
        // This points the program's static download folder into this test's own temp folder.
        MivatecConstants.downLoadFolderPath = Path.Combine(parent, "logs");
    }

    private void DiscoverAndListen()
    {
        // The handlers are attached inside Discover's callback, before discovery runs, so the very
        // first readings, which carry newDevice, are caught.
        Discover(m =>
        {
            m.LiveDataEvent += (s, e) => { lock (live) live.Add(e.Data); };
            m.DataDownloadEvent += (s, e) => { lock (download) download.Add(e.Data); };
        });
    }

    // Logs the voltage module once a second for three readings, as DeviceConfigGUI starts and
    // stops it, then asks for the download as MainWindow does.
    private bool LogAndDownload()
    {
        var ack = new AckResonse();
        // The log is set for a 3600-second duration at a one-second interval.
        Assert.Equal(DeviceCommandAck.OK, manager.ExecuteSetLogSettingCMD("101", "3600", "1").responseStatus);
        Assert.True(manager.ExecuteSetLogModeCMD("101", 1, ref ack));
        // 3.4 seconds at one reading a second leaves room for at least three readings before
        // logging stops.
        Thread.Sleep(3400);
        Assert.True(manager.ExecuteSetLogModeCMD("101", 0, ref ack));
        string msg = "";
        // The result only tells whether the transfer started. The data arrives later through
        // DataDownloadEvent.
        return manager.ExecuteBulkDataTransferCMD("101", ref msg);
    }

    private bool Seen(Func<DeviceData, bool> match)
    {
        lock (download)
            return download.Any(match);
    }

    [Fact]
    public void LiveReadingsArriveAsTheModulesSendThem()
    {
        // The temperature module gets a 'm' multiplier, a lock and an inrush flag. These show up
        // in its MeterData as "m", LIVEDATA_BOLT and LIVEDATA_INRUSH.
        adapter.Modules[1].Multiplier = 'm';
        adapter.Modules[1].Lock = true;
        adapter.Modules[1].Inrush = true;
        DiscoverAndListen();
        manager.setLiveDataonOff(true);
        // Clearing drops the readings gathered during discovery, which carried newDevice, so the
        // checks below see only later readings.
        lock (live)
            live.Clear();

        WaitUntil(() => { lock (live) return live.Any(d => d.deviceID == "101") && live.Any(d => d.deviceID == "102"); });
        DeviceData volts, oven;
        lock (live)
        {
            volts = live.First(d => d.deviceID == "101");
            oven = live.First(d => d.deviceID == "102");
        }
        // Readings come right-aligned to six characters, as in " 12.34" and "  -5.5". A missing
        // multiplier comes back as a single space.
        Assert.Equal(" 12.34", volts.MeterData.deviceMeterReading);
        Assert.Equal(" ", volts.MeterData.unitMultiplyer);
        Assert.Equal("V", volts.MeterData.Unit);
        Assert.Equal(LiveDataEnum.LIVEDATA_UNIT_DC, volts.MeterData.acOrdc);
        Assert.Equal(LiveDataEnum.LIVEDATA_NO_BOLT, volts.MeterData.bolt);
        Assert.Equal(LiveDataEnum.LIVEDATA_NO_INRUSH, volts.MeterData.InRush);
        Assert.Equal("  -5.5", oven.MeterData.deviceMeterReading);
        Assert.Equal("m", oven.MeterData.unitMultiplyer);
        Assert.Equal("°C", oven.MeterData.Unit);
        // A temperature reading has no AC or DC mark.
        Assert.Equal(LiveDataEnum.LIVEDATA_NONE, oven.MeterData.acOrdc);
        Assert.Equal(LiveDataEnum.LIVEDATA_BOLT, oven.MeterData.bolt);
        Assert.Equal(LiveDataEnum.LIVEDATA_INRUSH, oven.MeterData.InRush);
        Assert.False(volts.newDevice);
    }

    [Fact]
    public void AModuleFirstSeenInLiveDataIsAnnouncedAsNew()
    {
        DiscoverAndListen();

        lock (live)
        {
            // The first reading from each module after discovery is flagged as a new device.
            Assert.True(live.First(d => d.deviceID == "101").newDevice);
            Assert.True(live.First(d => d.deviceID == "102").newDevice);
        }
    }

    [Fact]
    public void DownloadedLogBecomesACsvFileWithTheRecordedReadings()
    {
        DiscoverAndListen();

        Assert.True(LogAndDownload());

        // In download events, dongleID carries a progress code rather than an adapter index.
        WaitUntil(() => Seen(d => d.dongleID == 1000));
        Assert.True(Seen(d => d.dongleID == 5000));
        // The byte count so far, after the last packet: the bulk header (8 bytes) and the log
        // memory used (status header and one detail record a reading), in hex characters.
        // (7000, file generation, comes only while a long log is still being parsed.)
        uint used = adapter.Modules[0].LogUsed;
        // Each reading takes 18 bytes after the 18-byte header. For example, 72 bytes used gives
        // (72 − 18) / 18 = 3 readings, and an expected count of 2 × (8 + 72) = 160.
        int readings = (int)(used - 18) / 18;
        Assert.True(readings >= 3);
        Assert.Equal((2 * (8 + used)).ToString(), download.Last(d => d.dongleID == 6000).serialNumber);
        // Once the last packet is in, the manager no longer reports a transfer in progress.
        Assert.False(manager.BulkDataState());
        string csv = Directory.GetFiles(parent).Single(f => Path.GetFileName(f).StartsWith("logs\\SW3000_") && f.EndsWith(".csv"));
        Assert.Contains("\\Volts_", csv);
        string[] rows = File.ReadAllLines(csv).Where(l => Regex.IsMatch(l, @"^\d+,")).ToArray();
        Assert.Equal(readings, rows.Length);
        // Every row holds the reading 12.34 twice, each time with the unit VDC.
        Assert.All(rows, row => Assert.Contains(",12.34,VDC,12.34,VDC,", row));
        // Rows are numbered from 1, and the last row carries the stop of logging.
        Assert.StartsWith("1,", rows[0]);
        Assert.StartsWith(readings + ",", rows.Last());
        Assert.Contains(",Logging Stopped,", rows.Last());
    }

    [Fact]
    public void ATransferTheAdapterDropsIsTerminated()
    {
        // The drop is set before discovery. After two packets the manager must raise the terminate
        // event and leave the transfer state.
        adapter.DropTransferAfterPackets = 2;
        DiscoverAndListen();

        Assert.True(LogAndDownload());

        WaitUntil(() => Seen(d => d.ResponseType == DeviceResponse.RESPONSE_TERMINATE_BULKDATA));
        Assert.False(manager.BulkDataState());
    }

    [Fact]
    public void AModuleLostDuringTheDownloadEndsIt()
    {
        adapter.LoseModuleAfterPackets = 2;
        DiscoverAndListen();

        Assert.True(LogAndDownload());

        WaitUntil(() => Seen(d => d.ResponseType == DeviceResponse.RESPONSE_TERMINATE_BULKDATA_DEVICELOST));
        Assert.Equal("101", download.Last().deviceID);
        Assert.Empty(Devices());
    }
}
