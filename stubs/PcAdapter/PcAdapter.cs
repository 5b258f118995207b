// Stand-in for the USB PC adapter and the wireless modules it reaches: a device, so not rebuilt,
// but a plain stand-in that lets the program's device code run. It is written from what the code
// sends and parses (DeviceManager, DongleDiscovery, DeviceRawDataProcessor, ArgentaFileOperation)
// and answers with the program's own reply table (deviceResponseCode). It sits on one end of a
// pseudo-terminal pair made by socat; the program opens the other end as its serial port. Each
// command changes the state of the adapter or of a module, and the replies are made from that
// state. After discovery, while the radio is on, every module in reach streams live readings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SELMETRA.FWCS;

namespace PcAdapterStandIn
{
    /// <summary>
    /// One wireless module with its own state.
    /// </summary>
    public class Module
    {
        public int Id;
        public string Serial;
        public string Firmware;
        public string Name;
        public string RadioVersion = "R2.1.7";
        public int Battery = 85;
        public int PowerState;
        public int FirmwareState;
        public bool Logging;
        public uint LogTotal = 65536;
        public uint Interval = 60;
        public uint Duration = 3600;
        public bool InReach = true;
        // The live reading: meter style, reading text (6 characters), multiplier, unit, "AC" or
        // "DC" (or blank), lock and inrush flags.
        public char Style = 'V';
        public string Reading = "12.34";
        public char Multiplier = ' ';
        public string Unit = "V";
        public string AcDc = "DC";
        public bool Lock;
        public bool Inrush;

        // The firmware records written since the last erase (Intel HEX, without checksums).
        internal readonly List<string> Flash = new List<string>();

        // The log: one session a start of logging, each with its readings, one an interval.
        internal readonly List<LogSession> Sessions = new List<LogSession>();

        public uint LogUsed
        {
            get { lock (Sessions) return (uint)Sessions.Sum(s => 18 + 18 * s.Readings.Count); }
        }
    }

    internal class LogSession
    {
        public uint Start;
        public uint Stop;
        public uint Interval;
        public byte Unit;
        public readonly List<short> Readings = new List<short>();
        public int DecimalPlaces;
    }

    public class PcAdapter : IDisposable
    {
        public string AdapterId = "SELMETRA PC Adapter";
        public string FirmwareVersion = "V2.05";
        public string RadioVersion = "R4.0.26,D4.0.7";
        public readonly List<Module> Modules = new List<Module>();
        /// <summary>When false, the adapter ignores "rfdis": a discovery it never answers.</summary>
        public bool AnswerDiscovery = true;
        /// <summary>When set, a log download ends with the DRP marker after this many packets.</summary>
        public int DropTransferAfterPackets = -1;
        /// <summary>When set, the module is lost after this many packets of its download.</summary>
        public int LoseModuleAfterPackets = -1;
        /// <summary>The adapter's firmware records written since its last erase.</summary>
        public readonly List<string> AdapterFlash = new List<string>();
        /// <summary>Every command received so far, in order (a copy: the reader adds to it).</summary>
        public List<string> Received
        {
            get { lock (received) return received.ToList(); }
        }
        private readonly List<string> received = new List<string>();

        private Process socat;
        private FileStream port;
        private FileStream keepOpen;
        private Thread reader;
        private Thread ticker;
        private volatile bool running;
        private volatile bool unplugged;
        private string portLink;
        private string ownLink;
        private bool radioOn;
        private bool discovered;
        private volatile bool transferring;
        private long clockOffset;
        // The radio being updated (null for the adapter's own) and the bytes written to it.
        private Module radioTarget;
        private readonly List<byte> radioImage = new List<byte>();
        private readonly object writeLock = new object();

        /// <summary>
        /// Makes the pseudo-terminal pair, its program side linked at portLink, and starts answering.
        /// </summary>
        public void Start(string portLink)
        {
            this.portLink = portLink;
            ownLink = Path.Combine(Path.GetTempPath(), "pcadapter-" + Process.GetCurrentProcess().Id + "-" + Path.GetFileName(portLink));
            File.Delete(portLink);
            File.Delete(ownLink);
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + portLink + " pty,raw,echo=0,link=" + ownLink) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(portLink) && File.Exists(ownLink)); i++)
                Thread.Sleep(20);
            port = new FileStream(ownLink, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            // socat ends when the last holder of the program's side closes it, and the program opens
            // and closes its port many times: this handle keeps that side open.
            keepOpen = new FileStream(portLink, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            running = true;
            reader = new Thread(ReadCommands) { IsBackground = true };
            reader.Start();
            ticker = new Thread(Tick) { IsBackground = true };
            ticker.Start();
        }

        /// <summary>
        /// Unplugs the adapter: its port leaves the system's list and nothing answers. What the
        /// program still writes to its open port is read and dropped, as a vanished device would.
        /// </summary>
        public void Unplug()
        {
            unplugged = true;
            File.Delete(portLink);
        }

        /// <summary>
        /// Ends the stand-in and takes its port away.
        /// </summary>
        public void Stop()
        {
            lock (writeLock)
                running = false;
            try { socat.Kill(); socat.WaitForExit(); } catch (Exception) { }
            try { keepOpen.Dispose(); port.Dispose(); } catch (Exception) { }
            // A killed socat leaves its links behind.
            File.Delete(portLink);
            File.Delete(ownLink);
        }

        public void Dispose()
        {
            if (running)
                Stop();
        }

        private void ReadCommands()
        {
            var line = new StringBuilder();
            byte[] buffer = new byte[4096];
            while (running)
            {
                int count;
                try { count = port.Read(buffer, 0, buffer.Length); }
                catch (Exception) { return; }
                for (int i = 0; i < count; i++)
                {
                    char c = (char)buffer[i];
                    if (c != '\r')
                    {
                        line.Append(c);
                        continue;
                    }
                    string command = line.ToString().Trim('\n', '\0');
                    line.Clear();
                    if (command.Length == 0 || unplugged)
                        continue;
                    lock (received)
                        received.Add(command);
                    try { Answer(command); }
                    catch (Exception) { Echo(CommandName(command), 1, ""); }
                }
            }
        }

        private void Send(string reply)
        {
            Write(reply + DeviceCommand.CR);
        }

        private void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (writeLock)
            {
                if (!running)
                    return;
                port.Write(bytes, 0, bytes.Length);
                port.Flush();
            }
        }

        private static string CommandName(string command)
        {
            return new string(command.TakeWhile(char.IsLetter).ToArray());
        }

        // A command's echo: "CR:ERR=<code>:<command>[:<argument>]"; the code is the position of the
        // acknowledgement in DeviceCommandAck.
        private void Echo(string name, int code, string argument)
        {
            Send(deviceResponseCode.ResponseFrom[4] + ":ERR=" + code + ":" + name + (argument == null ? "" : ":" + argument));
        }

        // A module's reply: "ME:R:ID=<id>:S=0:RSP=<code>:PL=<hex payload>", or its acknowledgement.
        private void Reply(Module module, string code, string payloadHex)
        {
            Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[3] + ":ID=" + module.Id + ":S=0:RSP=" + code + ":PL=" + payloadHex);
        }

        private void Acknowledge(Module module, DeviceCommandAck ack)
        {
            Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[3] + ":ID=" + module.Id + ":S=0:Ack=" + deviceResponseCode.Ack[(int)ack]);
        }

        private void Lost(Module module)
        {
            Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[5] + ":ID=" + module.Id);
        }

        private static string Hex(string text)
        {
            return string.Concat(Encoding.UTF8.GetBytes(text).Select(b => b.ToString("X2")));
        }

        private static string Hex(uint value, int bytes)
        {
            return string.Concat(BitConverter.GetBytes(value).Take(bytes).Select(b => b.ToString("X2")));
        }

        private Module Find(string id)
        {
            int number;
            if (!int.TryParse(id, out number))
                return null;
            lock (Modules)
                return Modules.FirstOrDefault(m => m.Id == number && m.InReach && discovered);
        }

        private uint ModuleTime()
        {
            return (uint)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + clockOffset);
        }

        private void Answer(string command)
        {
            if (AnswerFirmware(command))
                return;
            string name = CommandName(command);
            string[] args = command.Substring(name.Length).Split(',');
            Module module = Find(args[0]);
            switch (name.ToLowerInvariant())
            {
                case "ri":
                    radioOn = false;
                    discovered = false;
                    return;
                case "id":
                    Echo(name, 0, AdapterId + "," + FirmwareVersion);
                    return;
                case "rfid":
                    Send(deviceResponseCode.ResponseFrom[2] + ":" + deviceResponseCode.REResponseStr[3] + ":PH=" + Hex(RadioVersion));
                    return;
                case "rfdog":
                    Echo(name, 0, null);
                    return;
                case "rftr":
                    Echo(name, 0, args[0]);
                    return;
                case "rfsm":
                    // 0 powers the radio on; 2 powers the modules down.
                    radioOn = args[0] == "0";
                    if (!radioOn)
                        discovered = false;
                    Echo(name, 0, args[0]);
                    return;
                case "rfdis":
                    if (!AnswerDiscovery)
                        return;
                    Echo(name, 0, "");
                    Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[0]);
                    Thread.Sleep(300);
                    lock (Modules)
                    {
                        discovered = true;
                        Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[1] + ":" + Modules.Count(m => m.InReach));
                    }
                    return;
            }
            if (module == null)
            {
                // No module of that ID in reach: the adapter refuses the command.
                Echo(name, (int)DeviceCommandAck.EXECUTION_ERR, args[0]);
                return;
            }
            Echo(name, 0, args[0]);
            switch (name.ToLowerInvariant())
            {
                case "rfgsd":
                    if (args[1] == "4")
                        Reply(module, "001", Hex(module.Serial + "," + module.Firmware));
                    else if (args[1] == "1")
                        Reply(module, "004", Hex(module.Name));
                    else if (args[1] == "3")
                        Reply(module, "012", Status(module));
                    return;
                case "rfpsa":
                    Reply(module, "023", Hex(module.RadioVersion));
                    return;
                case "rfsus":
                    module.Name = Encoding.UTF8.GetString(Enumerable.Range(0, args[1].Length / 2)
                        .Select(i => Convert.ToByte(args[1].Substring(i * 2, 2), 16)).ToArray());
                    break;
                case "rfssl":
                    module.Interval = uint.Parse(args[1]);
                    module.Duration = uint.Parse(args[2]);
                    break;
                case "rfslm":
                    SetLogging(module, args[1] == "1");
                    break;
                case "rfscl":
                    lock (module.Sessions)
                        module.Sessions.Clear();
                    break;
                case "rfsst":
                    // Little-endian seconds since 1970 in the PC's local time.
                    clockOffset = (long)Convert.ToUInt64(string.Concat(Enumerable.Range(0, 8).Reverse().Select(i => args[1].Substring(i * 2, 2))), 16)
                        - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    break;
                case "rfdrp":
                    // A released module leaves the network.
                    module.InReach = false;
                    Lost(module);
                    return;
                case "rfsld":
                    SendLog(module);
                    return;
                case "rfmfe":
                    lock (module.Flash)
                        module.Flash.Clear();
                    Later(module, FirmwareEnum.ErasingFlash, FirmwareEnum.Idle, 300);
                    break;
                case "rfmfw":
                    lock (module.Flash)
                        module.Flash.Add(args[1]);
                    Later(module, FirmwareEnum.ProgrammingFlash, FirmwareEnum.Idle, 50);
                    break;
                case "rfmfv":
                    bool valid;
                    lock (module.Flash)
                        valid = ValidImage(module.Flash);
                    Later(module, FirmwareEnum.Verifyinprogress, valid ? FirmwareEnum.Verifypassed : FirmwareEnum.Verifyfailed, 300);
                    break;
                case "rfmfs":
                    // The module starts the new image: it restarts and leaves the network.
                    if (module.FirmwareState == (int)FirmwareEnum.Verifypassed)
                    {
                        module.FirmwareState = (int)FirmwareEnum.Idle;
                        ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(300); module.InReach = false; Lost(module); });
                    }
                    break;
            }
            Acknowledge(module, DeviceCommandAck.OK);
        }

        // Reports the first flash state now and the second after a while.
        private static void Later(Module module, FirmwareEnum now, FirmwareEnum then, int milliseconds)
        {
            module.FirmwareState = (int)now;
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(milliseconds); module.FirmwareState = (int)then; });
        }

        // An image verifies when each record's byte count fits its data, its type is an Intel HEX
        // one, and the last record ends the file.
        private static bool ValidImage(List<string> records)
        {
            return records.Count > 0 && records.Last().StartsWith("00") && records.Last().Substring(6, 2) == "01"
                && records.All(r => r.Length >= 8 && r.Length == 8 + 2 * Convert.ToInt32(r.Substring(0, 2), 16)
                    && Convert.ToInt32(r.Substring(6, 2), 16) <= 5);
        }

        // The firmware commands: a radio update ("rfsru" opens it, "RFNPF" packets of address,
        // length and data, "RFFRU" with the image's CRC-32 closes it) and the adapter's own
        // flash ("FEP" erase, "FSP" records, "FVP" verify, "FLP" load).
        private bool AnswerFirmware(string command)
        {
            if (command.StartsWith("rfsru", StringComparison.OrdinalIgnoreCase))
            {
                string id = command.Substring(5);
                Module module = id == "0" ? null : Find(id);
                if (id != "0" && module == null)
                {
                    Echo("rfsru", (int)DeviceCommandAck.EXECUTION_ERR, id);
                    return true;
                }
                radioTarget = module;
                radioImage.Clear();
                Echo("rfsru", 0, id);
                Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[6]);
            }
            else if (command.StartsWith("RFNPF"))
            {
                string packet = command.Substring(5 + 8);
                int lengthDigits = packet.Length - 2 == 2 * Convert.ToInt32(packet.Substring(0, 2), 16) ? 2 : 1;
                string data = packet.Substring(lengthDigits);
                for (int i = 0; i < data.Length; i += 2)
                    radioImage.Add(Convert.ToByte(data.Substring(i, 2), 16));
                Echo("RFNPF", 0, "");
                Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[6]);
            }
            else if (command.StartsWith("RFFRU"))
            {
                uint expected = Convert.ToUInt32(command.Substring(5), 16);
                bool passed = radioImage.Count > 4 && Crc32(radioImage.Take(radioImage.Count - 4)) == expected;
                if (passed && radioTarget != null)
                    radioTarget.RadioVersion = "R-" + expected.ToString("X8");
                else if (passed)
                    RadioVersion = "R-" + expected.ToString("X8") + RadioVersion.Substring(RadioVersion.IndexOf(','));
                Echo("RFFRU", 0, "");
                Send(deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[7] + ":" + (passed ? "1" : "0"));
            }
            else if (command == "FEP")
            {
                lock (AdapterFlash)
                    AdapterFlash.Clear();
                Echo("FEP", 0, "");
            }
            else if (command.StartsWith("FSP"))
            {
                lock (AdapterFlash)
                    AdapterFlash.Add(command.Substring(3));
                Echo("FSP", 0, "");
            }
            else if (command == "FVP" || command == "FLP")
            {
                bool valid;
                lock (AdapterFlash)
                    valid = ValidImage(AdapterFlash);
                // Checking and loading the flash take the adapter a while.
                Thread.Sleep(400);
                Echo(command, 0, "PASS=" + (valid ? "1" : "0"));
            }
            else
            {
                return false;
            }
            return true;
        }

        internal static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        // Status payload: first byte, battery level, power state, firmware state, logging state,
        // then log total, log used, interval and duration as 4-byte little-endian counters.
        private string Status(Module module)
        {
            return "00" + module.Battery.ToString("X2") + module.PowerState.ToString("X2") + module.FirmwareState.ToString("X2")
                + (module.Logging ? "01" : "00") + Hex(module.LogTotal, 4) + Hex(module.LogUsed, 4)
                + Hex(module.Interval, 4) + Hex(module.Duration, 4);
        }

        // The primary unit byte of the log, as the CSV writer's unit table counts them.
        private static byte UnitCode(Module module)
        {
            switch (module.Unit.Trim().ToUpperInvariant())
            {
                case "V": return (byte)(module.AcDc == "AC" ? 1 : 2);
                case "A": return (byte)(module.AcDc == "AC" ? 3 : 4);
                case "HZ": return 5;
                case "DEGC": return 7;
                case "DEGF": return 8;
                default: return 0;
            }
        }

        private void SetLogging(Module module, bool on)
        {
            lock (module.Sessions)
            {
                if (on && !module.Logging)
                {
                    string reading = module.Reading.Trim();
                    int point = reading.IndexOf('.');
                    module.Sessions.Add(new LogSession
                    {
                        Start = ModuleTime(),
                        Interval = module.Interval,
                        Unit = UnitCode(module),
                        DecimalPlaces = point < 0 ? 0 : reading.Length - point - 1
                    });
                }
                else if (!on && module.Logging)
                {
                    module.Sessions.Last().Stop = ModuleTime();
                }
                module.Logging = on;
            }
        }

        // Records the modules' readings at their intervals, ends logging after its duration, and
        // streams live readings while the radio is on.
        private void Tick()
        {
            while (running)
            {
                Thread.Sleep(200);
                List<Module> modules;
                lock (Modules)
                    modules = Modules.ToList();
                foreach (Module module in modules)
                {
                    lock (module.Sessions)
                    {
                        if (!module.Logging)
                            continue;
                        LogSession session = module.Sessions.Last();
                        uint now = ModuleTime();
                        while (session.Start + (session.Readings.Count + 1) * session.Interval <= now)
                            session.Readings.Add((short)Math.Round(double.Parse(module.Reading, CultureInfo.InvariantCulture) * Math.Pow(10, session.DecimalPlaces)));
                        if (now >= session.Start + module.Duration)
                        {
                            session.Stop = session.Start + module.Duration;
                            module.Logging = false;
                        }
                    }
                }
                if (!radioOn || !discovered || transferring || unplugged)
                    continue;
                foreach (Module module in modules.Where(m => m.InReach))
                {
                    try { Reply(module, "010", Live(module)); }
                    catch (Exception) { }
                }
            }
        }

        // Live payload: style, reading (6), multiplier, unit (4), AC/DC (2), lock, inrush (2).
        private static string Live(Module module)
        {
            return Hex(module.Style.ToString() + module.Reading.PadLeft(6).Substring(0, 6) + module.Multiplier
                + module.Unit.PadRight(4).Substring(0, 4) + module.AcDc.PadRight(2) + (module.Lock ? "*" : " ") + (module.Inrush ? "IN" : "  "));
        }

        // The log as the CSV writer reads it: for each session a bulk header (schema revisions and
        // the bytes that follow), the logging status header (type 01, units, feature flag,
        // interval, start, stop, detail byte count) and one 18-byte detail record a reading (type
        // 02, average, max and min attributes and readings, times of max and min), little-endian.
        // It goes out in bulk packets; the live data that follows ends the transfer.
        private void SendLog(Module module)
        {
            var log = new StringBuilder();
            lock (module.Sessions)
            {
                foreach (LogSession session in module.Sessions)
                {
                    uint stop = session.Stop != 0 ? session.Stop : ModuleTime();
                    uint details = (uint)(18 * session.Readings.Count);
                    log.Append("0001" + "0000" + Hex(18 + details, 4));
                    log.Append("01" + session.Unit.ToString("X2") + "00" + "00" + Hex(session.Interval, 2)
                        + Hex(session.Start, 4) + Hex(stop, 4) + Hex(details, 4));
                    string attribute = session.DecimalPlaces.ToString("X2");
                    for (int i = 0; i < session.Readings.Count; i++)
                    {
                        string value = Hex((ushort)session.Readings[i], 2);
                        uint offset = (uint)(i * session.Interval);
                        log.Append("02" + attribute + attribute + attribute + value + value + value + Hex(offset, 4) + Hex(offset, 4));
                    }
                }
            }
            transferring = true;
            try
            {
                string hex = log.ToString();
                for (int packet = 0, index = 0; index < hex.Length; packet++, index += 64)
                {
                    if (packet == DropTransferAfterPackets)
                    {
                        Send(deviceResponseCode.ResponseFrom[1] + ":# LINES DRP");
                        return;
                    }
                    if (packet == LoseModuleAfterPackets)
                    {
                        module.InReach = false;
                        Lost(module);
                        return;
                    }
                    // A long line reaches the program in several reads, as over the radio.
                    string line = deviceResponseCode.ResponseFrom[0] + ":" + deviceResponseCode.MEResponseStr[4] + ":ID=" + module.Id + ":S=0:P=" + packet
                        + ":PL=" + hex.Substring(index, Math.Min(64, hex.Length - index)) + DeviceCommand.CR;
                    for (int part = 0; part < line.Length; part += 32)
                    {
                        Write(line.Substring(part, Math.Min(32, line.Length - part)));
                        Thread.Sleep(20);
                    }
                }
            }
            finally
            {
                transferring = false;
            }
        }
    }
}
