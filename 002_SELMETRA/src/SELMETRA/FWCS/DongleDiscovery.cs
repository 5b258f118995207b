/*
 * Finds which serial ports host the PC adapter dongle and records the adapter's firmware and radio
 * version replies. DiscoverDongle first asks WMI for FTDI serial ports and probes those, and it
 * probes every port the system reports only if the WMI query throws. Probing reuses one
 * SerialPort: each port is opened, sent commands ending in DeviceCommand.CR, and closed. The
 * DataReceived handler parses the replies and sets responseStatus, which the wait loops poll. A
 * port counts as a dongle once a reply line containing SELMETRA arrives, and ResetDongle
 * separately writes ri to every port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;

namespace SELMETRA.FWCS
{
    /// <summary>
    /// The probing methods on the caller's thread and the DataReceived handler on the port's event
    /// thread both write DongleList and responseStatus.
    /// </summary>
    class DongleDiscovery
    {
        // Command Response Status
        private ResponseStatus responseStatus;
        // List to store DongleSetLis
        List<String> DongleList = new List<string>();

        // Total wait time is set to 1 sec
        private int MAXWAITDURATION = 1;

        // PC Adapter Radio Version Information
        public static List<string> pcadapterandRadioVersion = new List<string>();
        // PC Adapter FW Version Information
        public static List<string> pcadapterandFWVersion = new List<string>();

        // Serial Port
        private SerialPort serialPort;
        
        //Normal Constructor
        public DongleDiscovery()
        {
            try
            {
                serialPort = new SerialPort();
                // The handler is attached once, so every later open of any port on this instance
                // feeds replies into serialPort_OnDataReceive.
                serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_OnDataReceive);
                // These lists are static, so constructing a new instance discards the replies
                // gathered by any earlier instance.
                DongleDiscovery.pcadapterandRadioVersion.Clear();
                DongleDiscovery.pcadapterandFWVersion.Clear();
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// Reads whatever characters are buffered, splits them on carriage returns and scans each
        /// piece. A piece containing SELMETRA marks the current port as a dongle and is stored as
        /// firmware info. A piece containing RE:V:PH is stored as radio version info.
        /// </summary>
        private void serialPort_OnDataReceive(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    // No of bytes
                    int recBytes = serialPort.BytesToRead;
                    char[] buffer = new char[recBytes];

                    // An event with nothing buffered returns before responseStatus is touched, so
                    // a waiting loop keeps waiting until its timeout.
                    if (recBytes == 0) return;

                    // Buffer size 
                    int readBytes = serialPort.Read(buffer, 0, recBytes);

                    if (readBytes == 0) return;

                    string readLine = new string(buffer);
                    // Each event's chunk is split on its own. For example, "SELMETRA ... V2.0
                    // \r\n" gives the identification text and "\n", so the first piece matches.
                    string[] stringArray = readLine.Split('\r');

                    for (int i = 0; i < stringArray.Count(); i++)
                    {
                        string responseLine = stringArray[i];

                        if (responseLine.Contains("SELMETRA"))
                        {
                            // To Store the Port info to Dongle List
                            if (!DongleList.Contains(serialPort.PortName))
                            {
                                // PortName is the port being probed at this moment, because
                                // probing changes PortName only after closing the port.
                                DongleList.Add(serialPort.PortName);
                            }
                            if (!DongleDiscovery.pcadapterandFWVersion.Contains(serialPort.PortName))
                            {
                                //Store the FW version response
                                DongleDiscovery.pcadapterandFWVersion.Add(responseLine);
                            }
                            // Stops scanning this chunk at the identification line, so a radio
                            // version line that comes after it in the same chunk is not stored.
                            break;
                        }
                        else if ((responseLine.Contains("RE:V:PH")) && (!DongleDiscovery.pcadapterandRadioVersion.Contains(serialPort.PortName)))
                        {
                            //Store the radio version response
                            DongleDiscovery.pcadapterandRadioVersion.Add(responseLine);
                        }
                    }
                }
                // Any data event that gets this far marks the pending command as answered,
                // whatever the data contained. This is what ends WaitForResponseMS and
                // WaitForResponse before their timeouts.
                responseStatus = ResponseStatus.RESPONSE_SUCCESS;
            }
            catch (Exception exp)
            {
                // A failure while reading also releases the pending wait instead of letting it run
                // to its timeout.
                responseStatus = ResponseStatus.RESPONSE_SUCCESS;
            }
        }

        /// <summary>
        /// Returns true on every path and reports problems only through errInfoData. Found ports
        /// are appended to the caller's dongleList, and its existing entries are kept. skipMode 0
        /// runs the full handshake and 1 sends only id. Any other value skips probing, so on the
        /// WMI path the FTDI names are returned unprobed.
        /// </summary>
        public bool DiscoverDongle(ref List<String> dongleList, ref ErrorInfo errInfoData, int skipMode = 0)
        {
            try
            {
                #region FTDI USED TO FIND THE DONGLE PORT
                // This is the FTDI Features provided to Get the sepecific USB port, vendor details
                // Now it has function to get the FTDI USB port, as we are using the UART converter to converter the signal from USB to UART and it determins as FTDI vendor

                bool retVal = SearchDongleUsingWMI(ref errInfoData, skipMode);
                // This is false only when the WMI query throws; finding no FTDI port still gives
                // true, and then this fallback does not run.
                if (retVal == false)
                {
                    // Clear the existing List
                    DongleList.Clear();
                    if (skipMode == 0)
                    {
                        DiscoverDongleUsingSerialPort(ref errInfoData);
                    }
                    else if(skipMode == 1)
                    {
                        // Skip mode is given every port name the system reports. The handshake
                        // path lists the ports itself.
                        string[] portName = SerialPort.GetPortNames();
                        DiscoverDongleUsingSerialPortSkipMode(portName, ref errInfoData);
                    }
                }


                #endregion //FTDI USED TO FIND THE DONGLE PORT
            }
            catch (Exception e)
            {

            }
            finally
            {
                // Leaves the shared port closed on every path, including after an exception.
                serialPort.Close();
            }

            // Copy the all Dongle List
            for (int index = 0; index < DongleList.Count(); index++)
            {
                dongleList.Add(DongleList[index]);
            }
            
            return true;
        }

        /// <summary>
        /// Probes each port by sending only id and waiting up to MAXWAITDURATION (1) whole second
        /// for any reply. It skips the power and PC mode commands. The handler adds a port to
        /// DongleList when its reply contains SELMETRA, so clearing the list first leaves only the
        /// ports that answered.
        /// </summary>
        private void DiscoverDongleUsingSerialPortSkipMode(string[] portList, ref ErrorInfo errInfoData)
        {
            DongleList.Clear();

            for (int index = 0; index < portList.Length; index++)
            {
                string serialcomport = portList[index];
                // PortName cannot be changed while the port is open, so the previous port is
                // closed first.
                serialPort.Close();
                serialPort.BaudRate = 115200;
                serialPort.PortName = serialcomport;

                // A failure to open or write is swallowed for that port, so the remaining ports
                // are still probed. This mode never updates errInfoData.
                try
                {
                    serialPort.Open();
                    if (serialPort.IsOpen)
                    {
                        String CommandString = "id" + DeviceCommand.CR;

                        serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                        responseStatus = ResponseStatus.RESPONSE_PENDING;

                        // The wait result is ignored; only the handler's SELMETRA match decides
                        // whether this port is a dongle.
                        WaitForResponse((int)MAXWAITDURATION);
                        
                        
                    }                    
                }
                catch (Exception)
                {
                    // If the short name is deviece cant be access for some reason
                }
                finally
                {
                    serialPort.Close();
                }
            }
        }

        /// <summary>
        /// Finding the dongle using C# SerialPort.GetPortNames method (Simple discovery)
        /// </summary>
        private void DiscoverDongleUsingSerialPort(ref ErrorInfo errInfoData)
        {
            // DongleList is not cleared here; DiscoverDongle clears it before this call.
            foreach (String serialcomport in SerialPort.GetPortNames())
            {
                serialPort.Close();
                serialPort.BaudRate = 115200;
                serialPort.PortName = serialcomport;

                // Initiate the Dongle Discovery process
                initiateDongleDiscovery(ref errInfoData);
            }
        }

        /// <summary>
        /// DiscoverDongle Using SerialPort
        /// </summary>
        /// <param name="dongleList"></param>
        /// <param name="errInfoData"></param>
        private void DiscoverDongleUsingSerialPort(string[] dongleList, ref ErrorInfo errInfoData)
        {
            // Clear the existing List
            DongleList.Clear();

            // The array passed in is a copy of the FTDI names, so clearing DongleList does not
            // empty this loop's source. DongleList is refilled only with ports whose reply
            // contained SELMETRA.
            for (int index = 0; index < dongleList.Count(); index++)
            {
                string serialcomport = dongleList[index];
                serialPort.Close();
                serialPort.BaudRate = 115200;
                serialPort.PortName = serialcomport;

                // Initiate the Dongle Discovery process
                initiateDongleDiscovery(ref errInfoData);
            }
        }

        /// <summary>
        /// Discovering the Dongle
        /// </summary>
        /// <param name="errInfoData"></param>
        private void initiateDongleDiscovery(ref ErrorInfo errInfoData)
        {
            // Runs, on the port set in serialPort: rfsm2, then rftr0, then rfdog0 and rfsm0, then
            // id, then rfid. The rfsm2 outcome is not checked. Any later failure writes
            // errInfoData, closes the port and returns. errInfoData is shared across ports, so a
            // later port's error replaces an earlier one, and a successful port leaves it
            // unchanged.
            try
            {
                serialPort.Open();
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_PORT_OPEN_FAILED;
                errInfoData.Errmsg = exp.ToString();

                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                return;
            }

            try
            {
                // Command: rfsm2
                SetPowerOff(ref errInfoData);

                // Command: RFTR0
                // Response: { "r:f:tr:0\r\x06", "r:f:tr:0\r\x06" }
                if (!SetPCMode(ref errInfoData))
                {
                    serialPort.Close();
                    errInfoData.errCode = ErrorCode.ERR_CMD_PCMODE_FAILED;
                    errInfoData.Errmsg = "No Responses for SET PC MODE Device  Command";
                    return;
                }

                // Command: rfdog0 
                // Response: { "r:f:dog:0\r\x06", "r:f:dog:0\r\x06" }
                // Command: rfsm0
                // Response: { "r:f:sm:0\r\x06", "r:f:sm:0\r\x06" }
                if (!SetMasterPowerOn(ref errInfoData))
                {
                    errInfoData.errCode = ErrorCode.ERR_CMD_POWERON_FAILED;
                    errInfoData.Errmsg = "No Responses for MASTER POWER ON Device  Command";
                    serialPort.Close();
                    return;
                }

                // Dongle Discovery Reponse command 
                // Command: id
                // Response: SELMETRA 3000 FC Wireless 2.4G PC Adapter Software V2.0 \r\n",
                // for old adapter Response: "u\r\n", 
                if (!GetDeviceID(ref errInfoData))
                {
                    // Keeps an ERR_CMD_DONGLE_ID_NOTMATCHED code already in errInfoData instead of
                    // replacing it with the generic failure.
                    if (errInfoData.errCode != ErrorCode.ERR_CMD_DONGLE_ID_NOTMATCHED)
                    {
                        errInfoData.errCode = ErrorCode.ERR_CMD_DONGLE_ID_FAILED;
                        errInfoData.Errmsg = "No Responses for ID Device  Command";
                    }
                    serialPort.Close();

                    return;
                }
                // Command: rfid
                // Response: "r:f:id:V:PH;R4.0.26.0;D4.0.7;49\r\x06"
                if (!GetDeviceRadioVersion(ref errInfoData))
                {
                    // GetDeviceRadioVersion returns false only when its write throws, so a missing
                    // rfid reply does not reach this branch.
                    if (errInfoData.errCode != ErrorCode.ERR_CMD_DONGLE_ID_NOTMATCHED)
                    {
                        errInfoData.errCode = ErrorCode.ERR_CMD_DONGLE_ID_FAILED;
                        errInfoData.Errmsg = "No Responses for ID Device  Command";
                    }
                    serialPort.Close();

                    return;
                }

            }
            catch (Exception exp)
            {
                // An unexpected exception ends this port's probe without recording any error.
                serialPort.Close();

                return;
            }
            
            serialPort.Close();
        }

        /// <summary>
        /// Sets the power off.(Power off the device)
        /// </summary>
        /// <param name="errInfoData">The error information data.</param>
        /// <returns></returns>
        private bool SetPowerOff(ref ErrorInfo errInfoData)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    String CommandString = "rfsm2" + DeviceCommand.CR;

                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;

                }
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_PCMODE_FAILED;
                errInfoData.Errmsg = exp.ToString();
                serialPort.Close();

                return false;
            }

            // The 160 ms wait result is ignored, so a silent device still counts as success. False
            // comes only from a failed write.
            WaitForResponseMS(160);

            return true;

            
        }

        /// <summary>
        /// Sets the mode of the device to PC mode
        /// </summary>
        /// <param name="errInfoData"></param>
        /// <returns></returns>
        private bool SetPCMode(ref ErrorInfo errInfoData)
        {
            try
            {
                // If the port is closed, nothing is sent and responseStatus is not set to pending.
                // The wait then returns true at once unless an earlier command is still pending.
                if (serialPort.IsOpen)
                {
                    String CommandString = "rftr0" + DeviceCommand.CR;
                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;

                }
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_PCMODE_FAILED;
                errInfoData.Errmsg = exp.ToString();
                serialPort.Close();

                return false;
            }

            // Success means the handler saw any data within 160 ms of the command; the reply text
            // is not checked here.
            return WaitForResponseMS(160);
        }

        /// <summary>
        /// Sets the the device to MasterPower on mode
        /// </summary>
        /// <param name="errInfoData"></param>
        /// <returns></returns>
        private bool SetMasterPowerOn(ref ErrorInfo errInfoData)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    String CommandString = "rfdog0" + DeviceCommand.CR;
                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;
                    // The rfdog0 wait result is ignored; only the wait after rfsm0 decides the
                    // return value.
                    WaitForResponseMS(160);
                    
                    CommandString = "rfsm0" + DeviceCommand.CR;
                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;

                }
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_POWERON_FAILED;
                errInfoData.Errmsg = exp.ToString();
                serialPort.Close();

                return false;
            }

            return WaitForResponseMS(160);

        }

        /// <summary>
        /// Get the Device ID from the device
        /// </summary>
        /// <param name="errInfoData"></param>
        /// <returns></returns>
        private bool GetDeviceID(ref ErrorInfo errInfoData)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    String CommandString = "id" + DeviceCommand.CR;

                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;

                }
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_DONGLE_ID_FAILED;
                errInfoData.Errmsg = exp.ToString();
                serialPort.Close();

                return false;
            }
            // Allows 640 ms, four times the 160 ms used for the mode commands. True means some
            // reply arrived, and the handler records whether it contained SELMETRA.
            return WaitForResponseMS(640);
        }

        /// <summary>
        /// Gets the device radio version
        /// </summary>
        /// <param name="errInfoData">The error information data.</param>
        /// <returns></returns>
        private bool GetDeviceRadioVersion(ref ErrorInfo errInfoData)
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    String CommandString = "rfid" + DeviceCommand.CR;

                    serialPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    responseStatus = ResponseStatus.RESPONSE_PENDING;

                }
            }
            catch (Exception exp)
            {
                errInfoData.errCode = ErrorCode.ERR_CMD_DONGLE_ID_FAILED;
                errInfoData.Errmsg = exp.ToString();
                serialPort.Close();

                return false;
            }

            // The timeout is ignored and true is returned. Any RE:V:PH line that arrived in time
            // was already stored by the handler.
            WaitForResponseMS(640);
            return true;
        }

        /// <summary>
        /// Wait for Response, which is indicated by Response Status indicator
        /// </summary>
        /// <param name="durtioninMin"></param>
        /// <returns></returns>
        private bool WaitForResponseMS(int durtioninMin)
        {
            DateTime startTime;
            DateTime curTime;

            startTime = DateTime.Now;

            // Returns true at once if nothing is pending. Otherwise it polls about every
            // millisecond for the handler to change the status.
            while (responseStatus == ResponseStatus.RESPONSE_PENDING)
            {
                curTime = DateTime.Now;
                
                // TimeSpan.Milliseconds is the 0–999 part of the elapsed time, not the total. With
                // the 160 and 640 ms limits it reaches the limit before a full second passes. For
                // example, 160 ms after the start it reads 160, and WaitForResponseMS(160) returns
                // false.
                if ((curTime - startTime).Milliseconds >= durtioninMin)
                {
                    return false;
                }
                Thread.Sleep(1);
            }
            return true;
        }
        
        /// <summary>
        /// Wait for response from the device
        /// </summary>
        /// <param name="durtioninMin"></param>
        /// <returns></returns>
        private bool WaitForResponse(int durtioninMin)
        {
            DateTime startTime;
            DateTime curTime;

            startTime = DateTime.Now;

            while (responseStatus == ResponseStatus.RESPONSE_PENDING)
            {
                curTime = DateTime.Now;

                // Uses the whole-seconds part of the elapsed time. With MAXWAITDURATION 1, Seconds
                // first becomes 1 at 1.0 s, and the wait ends there.
                if ((curTime - startTime).Seconds >= durtioninMin)
                {
                    return false;
                }
                Thread.Sleep(1);
            }
            return true;

        }

        /// <summary>
        /// Search the Dongle using Windows Management Interface
        /// </summary>
        /// <returns></returns>
        private Boolean SearchDongleUsingWMI(ref ErrorInfo errInfoData, int skipmode = 0)
        {
            // Starts true and only an exception sets it false, so a machine with no FTDI port
            // still reports success.
            Boolean retVal = true;
            try
            {
                ManagementObjectSearcher Finder = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MSSerial_PortName");

                foreach (ManagementObject Port in Finder.Get())
                {
                    // A port whose InstanceName contains FTDI has its PortName added once;
                    // duplicates are skipped.
                    String PortName = Port["PortName"].ToString();

                    // Check whether the port belongs to FTDI or not
                    if (Port["InstanceName"].ToString().Contains("FTDI"))
                    {
                        if (!DongleList.Contains(PortName))
                        {
                            DongleList.Add(PortName);
                        }
                        retVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                retVal = false;
            }
            // Probing runs only when the query succeeded and found FTDI ports. The names are
            // copied to an array because the probing methods clear and refill DongleList while
            // they loop.
            if (retVal && (DongleList.Count() > 0))
            {
                string[] dongleList = new string[DongleList.Count];
                DongleList.CopyTo(dongleList);

                if (skipmode == 0)
                {
                    DiscoverDongleUsingSerialPort(dongleList, ref errInfoData);
                }
                else if(skipmode == 1)
                {
                    DiscoverDongleUsingSerialPortSkipMode(dongleList, ref errInfoData);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the internal list, not a copy. Later discovery calls change what the caller
        /// holds, and the caller's edits change DongleList.
        /// </summary>
        public List<String> GetDongleList()
        {
            return DongleList;
        }

        /// <summary>
        /// Each Radio port issue the Reset command to radio
        /// </summary>
        public void ResetDongle()
        {
            // Uses a fresh SerialPort for each port instead of serialPort, so no DataReceived
            // handler runs and no reply is read. ri is written and the port is closed immediately.
            foreach (String serialcomport in SerialPort.GetPortNames())
            {
                SerialPort tmpPort = new SerialPort();
                tmpPort.BaudRate = 115200;
                tmpPort.PortName = serialcomport;

                try
                {
                    tmpPort.Open();
                    if (tmpPort.IsOpen)
                    {
                        String CommandString = "ri" + DeviceCommand.CR;

                        tmpPort.Write(CommandString.ToCharArray(), 0, CommandString.Length);
                    }
                    tmpPort.Close();
                }
                catch (Exception) {
                    // A port that cannot be opened or written is closed and skipped, and the loop
                    // moves on.
                    tmpPort.Close();
                }
            }
        }
    }

}
