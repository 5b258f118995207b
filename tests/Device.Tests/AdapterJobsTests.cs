using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PcAdapterStandIn;
using SELMETRA.FWCS;
using Xunit;

/// <summary>
/// The adapter and module jobs, through DeviceManager as MainWindow calls it, against the stand-in.
/// </summary>
public class AdapterJobsTests : StandInFixture
{
    [Fact]
    public void AdapterEnumerationFindsTheAdapterAndKeepsItsReplies()
    {
        // Mode 0 is the full probe. After SetRICommand the test expects "ri" among the sent
        // commands, and expects the adapter's firmware and radio reply lines to be kept in the
        // static DongleDiscovery lists.
        DeviceManager.SetRICommand();
        List<string> dongles = DeviceManager.GetConnectedDongleList(0);

        Assert.Equal(new[] { Port }, dongles);
        Assert.Contains("ri", adapter.Received);
        Assert.Contains(DongleDiscovery.pcadapterandFWVersion, line => line.Contains("SELMETRA PC Adapter,V2.05"));
        Assert.Contains(DongleDiscovery.pcadapterandRadioVersion, line => line.StartsWith("RE:V:PH"));
        // The lighter probe that sends only "id".
        Assert.Equal(new[] { Port }, DeviceManager.GetConnectedDongleList(1));

        adapter.Stop();
        Assert.Empty(DeviceManager.GetConnectedDongleList(0));
    }

    [Fact]
    public void DiscoveryListsEachModuleWithTypeNameAndSerial()
    {
        Discover();

        Assert.Contains(commandEvents, e => e.Data.ResponseType == DeviceResponse.RESPONSE_DEVICEDISCOVERY_START);
        // The count in the completed event must match what numberOfDeviceFound reports afterwards.
        Assert.Contains(commandEvents, e => e.Data.ResponseType == DeviceResponse.RESPONSE_DEVICEDISCOVERY_COMPLETED && e.Data.numberOfDevice == 2);
        Assert.Equal(2, manager.numberOfDeviceFound(false));
        List<DeviceInfo> devices = Devices();
        Assert.Equal(new[] { "101", "102" }, devices.Select(d => d.devicesequenceNo));
        Assert.Equal(new[] { DeviceModuleType.FLUKEV3000, DeviceModuleType.FLUKET3000 }, devices.Select(d => d.DeviceType));
        Assert.Equal(new[] { "Volts", "Oven" }, devices.Select(d => d.deviceName));
        Assert.Equal(new[] { "SW3000-V", "SW3000-T" }, devices.Select(d => d.serialNumber));
        string firmware = "";
        // Firmware is looked up by the sequence number string, not by position in the list.
        manager.GetFirmwareVersion("101", ref firmware);
        Assert.Equal("1.07", firmware);
    }

    [Fact]
    public void DiscoveryTheAdapterNeverAnswersFails()
    {
        // With discovery left unanswered, the manager is built directly instead of through
        // Discover. The failure must show in three ways: a false result, a port-open error with
        // the retry message, and a closed port.
        adapter.AnswerDiscovery = false;
        manager = new DeviceManager(0, Port);

        Assert.False(manager.InitiateDeviceDiscovery(false));
        Assert.Contains(errors, e => e.errCode == ErrorCode.ERR_CMD_PORT_OPEN_FAILED && e.Errmsg == "No Responses From PC Adapter Retry");
        Assert.False(manager.IsPortConnected());
    }

    [Fact]
    public void ModuleStatusGivesTheModulesStateAndARefusedIdGivesAnError()
    {
        // These are set before Discover so the module reports them from its first status. A power
        // state of 1 with 42 percent is expected back as BatteryState.Low.
        adapter.Modules[0].Battery = 42;
        adapter.Modules[0].PowerState = 1;
        Discover();

        var status = new DeviceStatusFormat();
        string firmware = "";
        AckResonse ack = manager.ExecuteGetSlaveDataCMD("101", ref status, ref firmware);

        Assert.Equal(DeviceCommandAck.OK, ack.responseStatus);
        Assert.Equal(42, status.powerBatteryLevel);
        Assert.Equal(BatteryState.Low, status.PowerState);
        Assert.Equal(LoggingState.Idle, status.Loggingstate);
        // A freshly discovered module has an empty log of 65536 bytes.
        Assert.Equal(65536u, status.LogTotal);
        Assert.Equal(0u, status.logUsed);
        Assert.Equal("1.07", firmware);

        ack = manager.ExecuteGetSlaveDataCMD("999", ref status, ref firmware);
        Assert.Equal(DeviceCommandAck.EXECUTION_ERR, ack.responseStatus);
    }

    [Fact]
    public void RenameIsReadBackFromTheModule()
    {
        Discover();

        // The UTF-8 hex that DeviceConfigGUI makes of "Kessel 2".
        AckResonse ack = manager.ExecuteSetDeviceNameCMD("102", "Kessel 2", "4B657373656C2032");

        // The new name is checked three times: in the module itself, read back through
        // GetdeviceName, and in the manager's device list.
        Assert.Equal(DeviceCommandAck.OK, ack.responseStatus);
        Assert.Equal("Kessel 2", adapter.Modules[1].Name);
        string name = "";
        Assert.Equal(DeviceCommandAck.OK, manager.GetdeviceName("102", ref name).responseStatus);
        Assert.Equal("Kessel 2", name);
        Assert.Equal("Kessel 2", Devices()[1].deviceName);
    }

    [Fact]
    public void LoggingSettingsStartStopAndClearShowInTheStatus()
    {
        Discover();
        var status = new DeviceStatusFormat();
        string firmware = "";
        var ack = new AckResonse();

        // The duration comes before the interval: "7200" comes back as logduration and "1" as
        // logInterval.
        Assert.Equal(DeviceCommandAck.OK, manager.ExecuteSetLogSettingCMD("101", "7200", "1").responseStatus);
        manager.ExecuteGetSlaveDataCMD("101", ref status, ref firmware);
        Assert.Equal(1u, status.logInterval);
        Assert.Equal(7200u, status.logduration);

        Assert.True(manager.ExecuteSetLogModeCMD("101", 1, ref ack));
        manager.ExecuteGetSlaveDataCMD("101", ref status, ref firmware);
        Assert.Equal(LoggingState.Logging, status.Loggingstate);
        // At a one-second interval, 2.5 seconds gives at least two readings. The used log is then
        // at least 18 + 2 × 18 = 54 bytes, an 18-byte header plus 18 bytes per reading.
        Thread.Sleep(2500);

        Assert.True(manager.ExecuteSetLogModeCMD("101", 0, ref ack));
        manager.ExecuteGetSlaveDataCMD("101", ref status, ref firmware);
        Assert.Equal(LoggingState.Idle, status.Loggingstate);
        Assert.True(status.logUsed >= 18 + 2 * 18);

        // Clearing resets the used log to 0.
        Assert.True(manager.ExecuteSetClearLogDataCMD("101", ref ack));
        manager.ExecuteGetSlaveDataCMD("101", ref status, ref firmware);
        Assert.Equal(0u, status.logUsed);
    }

    [Fact]
    public void ReleasedModulesAreLostAndLeaveTheList()
    {
        // The third module must exist before Discover, so that discovery lists it.
        adapter.Modules.Add(new Module { Id = 103, Serial = "SW3000-A 000789", Firmware = "1.01", Name = "Amps", Unit = "A" });
        Discover();

        // The drop is reported asynchronously. The list is polled until module 103 is gone, and
        // only then is its SLAVE_LOST event checked.
        manager.ExecuteDeviceDropCMD("103");
        WaitUntil(() => Devices().Count == 2);
        Assert.Contains(commandEvents, e => e.Data.ResponseType == DeviceResponse.RESPONSE_SLAVE_LOST && e.Data.deviceID == "103");

        // Releasing every module except 101 sends a drop command for 102 only.
        manager.ReleaseDevicesExcept("101");
        WaitUntil(() => Devices().Count == 1);
        Assert.Equal("101", Devices()[0].devicesequenceNo);
        Assert.Contains("rfdrp102", adapter.Received);

        // Releasing everything also closes the port and empties the list.
        manager.ReleaseAllDevices();
        Assert.False(manager.IsPortConnected());
        Assert.Empty(Devices());
        Assert.Equal("rfsm2", adapter.Received.Last(c => c.StartsWith("rfsm")));
    }

    [Fact]
    public void AdapterAndModuleIdentityAreReadFromTheAdapter()
    {
        Discover();

        string version = "";
        // The identity line seen at enumeration, "SELMETRA PC Adapter,V2.05", comes back split:
        // the name is the result and the version arrives through the ref argument.
        Assert.Equal("SELMETRA PC Adapter", manager.GetPCAdapterID(ref version));
        Assert.Equal("V2.05", version);
        Assert.Equal("R4.0.26", manager.GetPCAdapterRadioVersion());
        var ack = new AckResonse();
        Assert.Equal("R2.1.7", manager.RertrieveSlaveRadioVer("101", ref ack));
    }

    [Fact]
    public void RemovedAdapterIsReported()
    {
        Discover();

        adapter.Unplug();

        // The errors list is filled on another thread, so it is read under its lock while polling.
        WaitUntil(() => { lock (errors) return errors.Any(e => e.errCode == ErrorCode.ERR_CMD_DONGLE_REMOVED); });
        ErrorInfo removed = errors.First(e => e.errCode == ErrorCode.ERR_CMD_DONGLE_REMOVED);
        // The error carries the zero-based adapter index 0, while its message names "PC
        // Adapter-1".
        Assert.Equal(0, removed.DongleID);
        Assert.Equal("PC Adapter-1  is Removed", removed.Errmsg);
    }
}
