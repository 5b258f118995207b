/*
 * Drives GUI_LIVEVIEW in a second AppDomain through LiveViewJob. LiveViewJob derives from
 * MarshalByRefObject, so the test calls Run across the domain boundary and gets back only a list
 * of strings. Run gives the view two selected modules and feeds one live reading to each. It
 * records the tile texts and name labels, then disconnects module 102 and reports adapter removal
 * for module 101. The test compares the whole list in order, so a change in tile count, text
 * format or state shows up as one mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FWCS.Controls;
using FWCS.FWCS;
using SELMETRA.FWCS;
using Xunit;

public class LiveViewTests
{
    /// <summary>
    /// Runs the live view in an application domain whose base folder ends in a separator, as the
    /// program's own does (the form joins its image paths straight onto it; the test host's
    /// domain has none), and reports what the view showed.
    /// </summary>
    public class LiveViewJob : MarshalByRefObject
    {
        private static IEnumerable<Control> All(Control parent)
        {
            // Depth-first walk that yields each control before its children, so tiles and labels
            // nested inside panels are found too.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static DeviceData Reading(string id, string value, string multiplier, string unit, LiveDataEnum acOrDc)
        {
            var data = new DeviceData { deviceID = id, isValidResponse = true, ResponseType = DeviceResponse.RESPONSE_LIVEDATA };
            data.MeterData.deviceMeterReading = value;
            data.MeterData.unitMultiplyer = multiplier;
            data.MeterData.Unit = unit;
            data.MeterData.acOrdc = acOrDc;
            data.MeterData.bolt = LiveDataEnum.LIVEDATA_NO_BOLT;
            data.MeterData.InRush = LiveDataEnum.LIVEDATA_NO_INRUSH;
            data.MeterData.IsValidDataPackage = LiveDataEnum.LIVEDATA_VALID_PACKAGE;
            return data;
        }

        public List<string> Run()
        {
            var seen = new List<string>();
            // With ThrowException, an exception in a form handler leaves Run and fails the test
            // instead of being caught by Windows Forms.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            // The rows MainWindow hands over for the two ticked modules, as btnLiveview_Click.
            var selected = new List<DeviceInfo>
            {
                new DeviceInfo { devicesequenceNo = "101", serialNumber = "101", deviceName = "Volts", DeviceType = DeviceModuleType.FLUKEV3000 },
                new DeviceInfo { devicesequenceNo = "102", serialNumber = "102", deviceName = "Oven", DeviceType = DeviceModuleType.FLUKET3000 },
            };
            var view = new GUI_LIVEVIEW();
            view.SetNumberOfDevice(selected.Count, selected);
            view.Show();
            Application.DoEvents();

            view.SetLiveData(Reading("101", " 12.34", "m", "V", LiveDataEnum.LIVEDATA_UNIT_AC));
            view.SetLiveData(Reading("102", "  -5.5", " ", "°C", LiveDataEnum.LIVEDATA_NONE));
            Application.DoEvents();
            // Sorting by Name fixes which tile is tiles[0] and which is tiles[1] for the Visible
            // checks below, where only the first stays visible after 102 disconnects.
            A1Panel[] tiles = All(view).OfType<A1Panel>().OrderBy(t => t.Name).ToArray();
            seen.Add("tiles " + tiles.Length);
            // The value " 12.34" with multiplier "m", unit "V" and AC is expected as " 12.34m
            // VAC". The -5.5 reading with LIVEDATA_NONE is expected with no AC or DC suffix.
            seen.AddRange(tiles.Select(t => "reading " + t.Controls[0].Text));
            // Name labels are found by their text and trimmed, and are expected as the sequence
            // number, then the name, as in "101 Volts".
            seen.AddRange(All(view).OfType<Label>().Where(l => l.Text.Contains(" Volts") || l.Text.Contains(" Oven")).Select(l => "name " + l.Text.Trim()));

            bool graphClosed = false;
            // With EventReasons.NONE, only the tile of module 102 is expected to hide, while the
            // view stays visible.
            view.UpdateDisconnectedMeter("102", ref graphClosed, EventReasons.NONE, "");
            seen.Add("after disconnect " + tiles[0].Visible + " " + tiles[1].Visible + " " + view.Visible);
            // With the DONGLE reason and a removal message, the view is expected to close, and
            // either being disposed or being hidden counts.
            view.UpdateDisconnectedMeter("101", ref graphClosed, EventReasons.DONGLE, "PC Adapter-1  is Removed");
            seen.Add("after adapter removed " + (view.IsDisposed || !view.Visible));
            return seen;
        }
    }

    [Fact]
    public void TilesShowEachModulesReadingAndGoAwayOnDisconnect()
    {
        // Trimming first and then appending gives exactly one trailing "/": both "/x/bin" and
        // "/x/bin/" become "/x/bin/".
        var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/" };
        AppDomain domain = AppDomain.CreateDomain("program", null, setup);
        // This returns a proxy, so Run executes inside the new domain.
        var job = (LiveViewJob)domain.CreateInstanceAndUnwrap(typeof(LiveViewJob).Assembly.FullName, typeof(LiveViewJob).FullName);

        List<string> seen = job.Run();

        Assert.Equal(new[]
        {
            "tiles 2",
            "reading  12.34m VAC",
            "reading   -5.5 °C",
            "name 101 Volts",
            "name 102 Oven",
            "after disconnect True False True",
            "after adapter removed True",
        }, seen);
    }
}
