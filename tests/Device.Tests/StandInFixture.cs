/*
 * Starts a PcAdapter with two modules on Port, and collects DeviceManager error events and the
 * manager's command events for the tests. The constructor starts the adapter and subscribes to the
 * static ErrorEvent. Dispose unsubscribes, releases the manager's devices if Discover made one,
 * and disposes the adapter. manager stays null until Discover runs, so Devices needs Discover
 * first. The static ErrorEvent and MivatecConstants.activeDongleID are shared by every fixture,
 * and parallel test runs are turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PcAdapterStandIn;
using SELMETRA.FWCS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A PC adapter stand-in with a voltage and a temperature module on a virtual serial port, and
/// the DeviceManager that MainWindow would make for it.
/// </summary>
public abstract class StandInFixture : IDisposable
{
    public const string Port = "/dev/ttyUSB0";
    internal readonly PcAdapter adapter = new PcAdapter();
    internal readonly List<DataEventArgs> commandEvents = new List<DataEventArgs>();
    internal readonly List<ErrorInfo> errors = new List<ErrorInfo>();
    internal DeviceManager manager;

    protected StandInFixture()
    {
        // activeDongleID is static, so it is reset to 0 here in case an earlier fixture changed
        // it.
        MivatecConstants.activeDongleID = 0;
        adapter.Modules.Add(new Module { Id = 101, Serial = "SW3000-V 000123", Firmware = "1.07", Name = "Volts", Style = 'V', Reading = "12.34", Unit = "V", AcDc = "DC" });
        adapter.Modules.Add(new Module { Id = 102, Serial = "SW3000-T 000456", Firmware = "1.03", Name = "Oven", Style = 'T', Reading = "-5.5", Unit = "DEGC", AcDc = "  " });
        adapter.Start(Port);
        DeviceManager.ErrorEvent += OnError;
    }

    public void Dispose()
    {
        DeviceManager.ErrorEvent -= OnError;
        if (manager != null)
            manager.ReleaseAllDevices();
        adapter.Dispose();
    }

    private void OnError(object sender, DataEventArgs e)
    {
        lock (errors)
            errors.Add(e.ErrInfo);
    }

    internal static void WaitUntil(Func<bool> condition, int seconds = 15)
    {
        // Checks the condition every 50 ms and fails with "timed out" once the deadline passes;
        // the default of 15 s allows about 300 checks.
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Thread.Sleep(50);
        }
    }

    internal List<DeviceInfo> Devices()
    {
        var list = new List<DeviceInfo>();
        manager.GetDeviceList(ref list);
        return list;
    }

    /// <summary>
    /// Discovery as MainWindow runs it, then waits until the modules are identified and their
    /// clocks set.
    /// </summary>
    internal void Discover(Action<DeviceManager> subscribe = null)
    {
        manager = new DeviceManager(0, Port);
        manager.deviceCommandEvent += (s, e) => { lock (commandEvents) commandEvents.Add(e); };
        if (subscribe != null)
            subscribe(manager);
        Assert.True(manager.InitiateDeviceDiscovery(false));
        // Waits until every module has a row, each row's DeviceType is below DEVICE_TYPE2, and
        // each name differs from its sequence number.
        WaitUntil(() => Devices().Count == adapter.Modules.Count && Devices().All(d => d.DeviceType < DeviceModuleType.DEVICE_TYPE2 && d.deviceName != d.devicesequenceNo));
        // Then waits until the adapter has received exactly one command starting with "rfsst" per
        // module, which is two here.
        WaitUntil(() => adapter.Received.Count(c => c.StartsWith("rfsst")) == adapter.Modules.Count);
        Thread.Sleep(300);
    }
}
