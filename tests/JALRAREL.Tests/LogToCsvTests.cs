using System;
using System.Globalization;
using System.IO;
using JALRAREL;
using Xunit;

public class LogToCsvTests
{
    // Logging status header: type 01, unit 02 (VDC), interval 60 s, start 1700000000
    // (11/14/2023 22:13:20), stop start+100, detail byte count given per test.
    const string StatusHeader = "01020000" + "3C00" + "00F15365" + "64F15365";
    // Detail records: avg/max/min attributes 01 (one decimal place), readings, time of max and min.
    const string Record1 = "02010101" + "7B00" + "9600" + "6400" + "0A000000" + "14000000";
    const string Record2 = "02010101" + "C800" + "FA00" + "B400" + "46000000" + "5A000000";

    static string Folder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "csvtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    static string[] Download(string folder, string detailByteCount, out bool dataLoss, params string[] packets)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var file = new ArgentaFileOperation();
        string msg = "";
        Assert.True(file.SetFileName("Meter1", folder, "SN123,1.02,Meter", ref msg, false), msg);
        foreach (string packet in packets)
            file.StoreBulkData(packet.Replace("COUNT", detailByteCount));
        file.ParseBlkdata();
        dataLoss = file.CheckDataLoss();
        DateTime now = DateTime.Now;
        string path = folder + "\\" + "SW3000_" + now.Month + "-" + now.Day + "-" + now.Year + "\\" + "Meter1.csv";
        return File.ReadAllLines(path);
    }

    [Fact]
    public void DownloadedLogBecomesCsvWithSessionAndRows()
    {
        // A bulk header (revisions and byte count) precedes the status header; the log comes in two packets.
        string[] lines = Download(Folder(), "24000000", out bool dataLoss,
            "0001000048000000" + StatusHeader + "COUNT" + Record1, Record2);

        Assert.False(dataLoss);
        Assert.Equal("SN123,1.02,Meter", lines[0].TrimStart('\uFEFF'));
        Assert.Equal("Start Time ,Stop Time ,Elapsed Time ,Interval ,Total Readings,", lines[4]);
        Assert.Equal("11/14/2023 22:13:20,11/14/2023 22:15:00,00:01:40,00:01:00,2", lines[5]);
        Assert.Equal("11/14/2023 22:14:30,25.0,VDC,15.3,VDC,10.0,VDC,11/14/2023 22:13:40", lines[7]);
        Assert.Equal("1,11/14/2023 22:13:20,00:01:00,11/14/2023 22:13:30,15.0,VDC,12.3,VDC,11/14/2023 22:13:40,10.0,VDC,,11/14/2023 22:14:20", lines[10]);
        Assert.Equal("2,11/14/2023 22:14:20,00:00:40,11/14/2023 22:14:30,25.0,VDC,20.0,VDC,11/14/2023 22:14:50,18.0,VDC,Logging Stopped,11/14/2023 22:15:00", lines[11]);
        Assert.Equal(12, lines.Length);
    }

    [Fact]
    public void ShortLogIsReportedAsDataLoss()
    {
        // The header announces three records (54 bytes) but only two arrive.
        string[] lines = Download(Folder(), "36000000", out bool dataLoss, StatusHeader + "COUNT" + Record1 + Record2);

        Assert.True(dataLoss);
        Assert.Contains("Expected: 54 bytes   Logged:  36  bytes", lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("1,"));
    }

    [Fact]
    public void LogCutOffInItsHeaderIsReportedAsDataLoss()
    {
        // Only the first ten bytes of the logging status header arrive.
        Download(Folder(), "", out bool dataLoss, StatusHeader.Substring(0, 20));

        Assert.True(dataLoss);
    }

    [Fact]
    public void UnwritableFolderFailsWithTheExceptionText()
    {
        // The dated folder is made beside the given name, here inside /proc, where nobody can write.
        string msg = "";
        Assert.False(new ArgentaFileOperation().SetFileName("Meter1", "/proc/downloads", "SN,1,N", ref msg, false));
        Assert.Contains("Exception", msg);
    }
}
