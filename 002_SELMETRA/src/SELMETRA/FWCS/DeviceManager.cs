/*
 * Drives one radio PC adapter on a serial port and the devices paired with it: discovery, queries
 * and settings for each device, log download, and firmware upgrades of devices, the adapter and
 * radios. Replies enter through the port's DataReceived handler as DeviceRawData. A raw-data
 * thread turns them into DeviceData with DeviceRawDataProcessor and routes them through
 * ProcessDeviceData, which updates deviceList, raises the events and sets the shared status
 * fields. Command methods write a text command, mark those fields pending and poll them with
 * timeouts, so nothing completes unless the raw-data thread is running. InitiateDeviceDiscovery or
 * StartPCAdapterValidation opens the port and starts the threads; a watchdog thread re-arms the
 * adapter and a monitor thread asks new devices for type and name.
 */
using System;
using ARGENTA_Utilities.Config;
using System.Collections.Generic;
using System.IO.Ports;
using System.Collections;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml;

namespace SELMETRA.FWCS
{
    /// <summary>
    /// One instance serves one adapter, fixed by the dongleID and port name given to the
    /// constructor. Live-data and download events, and device-command events other than discovery
    /// start and completion, fire only when MivatecConstants.activeDongleID equals this dongleID.
    /// Discovery start and completion and the static ErrorEvent are raised by any instance.
    /// </summary>
    class DeviceManager
    {
        /// <summary>
        /// Raised by ProcessDeviceData for valid live-data entries. newDevice is true on the first
        /// entry from an ID, when the device is added to deviceList, and false after that.
        /// </summary>
        public event System.EventHandler<DataEventArgs> LiveDataEvent;
        /// <summary>
        /// Carries bulk-download progress entries, the end-of-download entry and the termination
        /// outcomes that ThreadBulKdataParsing reports.
        /// </summary>
        public event System.EventHandler<DataEventArgs> DataDownloadEvent;
        /// <summary>
        /// Carries discovery start and completion, lost devices, and RESPONSE_NEW_DEVICE entries
        /// made when a device's type or name first becomes known. ThreadBulKdataParsing also uses
        /// it for a device lost during a download.
        /// </summary>
        public event System.EventHandler<DataEventArgs> deviceCommandEvent;
        /// <summary>
        /// Static, so one subscription hears every instance. Upgrade progress text goes out with 0
        /// as sender and other errors with the instance; errCode tells the kinds apart.
        /// </summary>
        public static event System.EventHandler<DataEventArgs> ErrorEvent;
        
        private Queue<DeviceData> DeviceDataQ;
        /// <summary>
        /// Hand-off between the serial event thread, which enqueues, and the raw-data thread, which
        /// dequeues. Enqueue, dequeue and clear all lock on the queue object itself.
        /// </summary>
        private Queue<DeviceRawData> DeviceRawDataQ;
        /// <summary>
        /// Holds each command string written and the DiagnosticData of most reply types, oldest
        /// first, capped by AddDiagnosticLogs. GetDiagnosticLog hands out this same object.
        /// </summary>
        private Queue<string>        DiagnostincLogData;
        /// <summary>
        /// IDs still waiting for type or name queries. ProcessDeviceData adds a device here when
        /// its first live-data entry arrives; MonitorDeviceData drains it and re-queues IDs whose
        /// type or name is still unknown.
        /// </summary>
        private Queue<string>        tmpDeviceIdList = new Queue<string>();

        /// <summary>
        /// The four worker threads are created only by their start helpers. A helper makes a new
        /// Thread only when the field is null or the old thread has Stopped, so calling it while
        /// its thread runs does nothing.
        /// </summary>
        private Thread rawDataProcessThread;
        private Thread deviceDataProcessThread;
        /// <summary>
        /// Unlike the other three, the bulk-parsing thread has no status int; it ends when
        /// ThreadBulKdataParsing returns.
        /// </summary>
        private Thread BulkDataParsingThread;
        private Thread WatchDogThread;
        
        /// <summary>
        /// The three thread-status ints are cooperative stop flags. Setting one to THREAD_ABORT
        /// makes the matching loop return at its next check: rawDataThreadStatus for
        /// ThreadRawData, monitorThreadStatus for MonitorDeviceData, watchDogThreadStatus for the
        /// watchdog.
        /// </summary>
        private int rawDataThreadStatus;
        private int monitorThreadStatus;
        private int watchDogThreadStatus;
        /// <summary>
        /// When true, the raw-data thread skips its 1 ms sleep after each processed chunk and
        /// sleeps only on every 50th idle pass. This trades CPU time for less delay on live data.
        /// </summary>
        private bool LiveDatOn;

        /// <summary>
        /// Keys are the device ID strings carried by replies. An entry is added on the first
        /// live-data entry for an ID and removed when that device is reported lost. The exception
        /// is a running download: then lost devices stay, so the download target can still be
        /// parsed.
        /// </summary>
        private Dictionary<string, Device> deviceList;//this is the list of deviced paired with a PC adapter
        /// <summary>
        /// Stamped onto discovery and live-data entries and onto error info, and compared with
        /// MivatecConstants.activeDongleID before most events. The removal message shows it plus
        /// one.
        /// </summary>
        private int dongleID;
        /// <summary>
        /// Set pending by every successful string write and back to success by every read in the
        /// data handler, so it only tells whether any bytes arrived since the last write.
        /// ExecuteGetFirmwareVersion waits on it.
        /// </summary>
        private ResponseStatus responseStatus;
        /// <summary>
        /// Set pending just before the discovery command. Set to success by the discovery-completed
        /// reply, and also by the raw-data thread when the adapter's port disappears; either one
        /// ends InitiateDeviceDiscovery's wait.
        /// </summary>
        private ResponseStatus deviceDiscoverStatus;
        /// <summary>
        /// Second-stage flag shared by most device commands. Reply handling sets it to success for
        /// a device acknowledgement, a name reply for an already named device and a radio-version
        /// reply. SetLogSettingRspStatus can also set it from outside.
        /// </summary>
        private ResponseStatus setLogSettingsStatus;
        /// <summary>
        /// First-stage flag. Set to success when a CR acknowledgement or watchdog reply names the
        /// command in cmdACK.CMD, on the adapter's "id" reply, on radio fragment and update-done
        /// replies, and on the adapter radio-version reply.
        /// </summary>
        private ResponseStatus CR_ResponseFlag;
        /// <summary>
        /// First-stage flag for the adapter flash sequence. Set when a CR acknowledgement or
        /// watchdog reply names the step held in cmdACKPCAdapterUpgrade.CMD.
        /// </summary>
        private ResponseStatus CR_PCAdapterFlag;
        /// <summary>
        /// Set to success by every device-status reply, whichever device it is for;
        /// ExecuteGetSlaveDataCMD waits on it.
        /// </summary>
        private ResponseStatus setLogModeStatus;
        /// <summary>
        /// Within this class, this flag and getSlaveDataSatus are only written and read through
        /// their public setter and getter methods.
        /// </summary>
        private ResponseStatus setClrLogDataStatus;
        private ResponseStatus getSlaveDataSatus;
        /// <summary>
        /// Shared acknowledgement for device commands. Each command method sets CMD, which a CR
        /// acknowledgement must match, and deviceid, which a device acknowledgement must contain;
        /// the raw-data thread then fills responseStatus. Two such commands running at once would
        /// share and overwrite it.
        /// </summary>
        private AckResonse cmdACK;
        /// <summary>
        /// Watchdog acknowledgement. It is matched on CMD "rfdog" and reset by the watchdog thread
        /// before each re-arm.
        /// </summary>
        private AckResonse RFDOGcmdACK;
        /// <summary>
        /// Adapter flash acknowledgement. CMD holds the current step name; a matching reply copies
        /// its text into deviceid and its status into responseStatus.
        /// </summary>
        private AckResonse cmdACKPCAdapterUpgrade;
        /// <summary>
        /// Filled by the radio update-done reply: its text goes into deviceid and responseStatus
        /// becomes OK.
        /// </summary>
        private AckResonse cmdACKRadioUpgrade;
        /// <summary>
        /// Filled the same way by each radio next-fragment reply; the radio upgrade waits on it
        /// after every packet.
        /// </summary>
        private AckResonse cmdACKRadioUpgrademep;
        /// <summary>
        /// Set true by the first stored download packet. Cleared when parsing ends, on a terminate
        /// reply and by ReleaseAllDevices. While true, GetDeviceList reports DownLoading, lost
        /// devices stay in deviceList and live data is marked hidden.
        /// </summary>
        private bool blnBulkDataTransferIsinProgress;
        /// <summary>
        /// Set when a device in deviceList is reported lost while a download runs. Cleared when a
        /// new download starts, and when the parsing thread reports a lost device without data
        /// loss.
        /// </summary>
        private bool blnBlkDataTransferisAbortedAbnormally;
        /// <summary>
        /// Upgrade loops poll this between steps. Clearing it from another thread, as
        /// ReleaseAllDevices or the port-removal check does, makes a running upgrade return at its
        /// next check.
        /// </summary>
        private bool DeviceUpGradeIsinProgress;
        /// <summary>
        /// Device count from the discovery-completed reply, lowered by one per lost-device reply
        /// but never below 0. MonitorDeviceData runs only while it is above 0.
        /// </summary>
        private int InitialNumberOfDeviceFound;
        /// <summary>
        /// While true, live-data and lost-device replies are only stamped and then ignored.
        /// ResetDevicess sets it; a discovery start reply or the end of InitiateDeviceDiscovery
        /// clears it.
        /// </summary>
        private bool bDeviceRediscoveryInitiated;
        /// <summary>
        /// Lock that keeps writes from the caller, monitor and watchdog threads from interleaving
        /// on the port.
        /// </summary>
        private readonly Object _DeviceCmdobject;
        private DateTime RfwatchDogRefreshedtime;

        // serial port instance to handle for the dongle
        private SerialPort serialPort;
        /// <summary>
        /// Kept alongside serialPort.PortName because CheckDongleRemoved compares it with the
        /// system's port list.
        /// </summary>
        private string portName;
        /// <summary>
        /// The ID whose deviceList entry receives stored download packets and is parsed afterwards.
        /// It is set before the download command is written.
        /// </summary>
        private string deviceID_forBylkData = "";
        /// <summary>
        /// Cached adapter ID, version and radio version. An empty string means not yet read, and
        /// the getters query the adapter only while their value is empty.
        /// </summary>
        private string PCAdapterID = "";
        private string PCAdapterVersion = "";
        private string PCAdapterRadioVersion = "";
        /// <summary>
        /// Radio image records whose full address, upper part included, is below this value are
        /// left out of the packets.
        /// </summary>
        private uint minAddress = 10240;
        private uint MaxAddress = 69632;

        //def : public DeviceManager()
        //def : purpose : constructor sets the port name
        //                assigns the event handlers for the port
        public DeviceManager(int masterDongleID,string portname)
        {
            dongleID = masterDongleID;
            portName = portname;
            serialPort = new SerialPort();
            // DataReceived is the only path by which replies reach this class. SerialPort raises
            // it on its own thread, not on the caller's.
            serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_OnDataReceive);
            serialPort.ErrorReceived += new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
            serialPort.PinChanged += new SerialPinChangedEventHandler(serialPort_PinChanged);
            serialPort.PortName = portName;
            // Both flags start at success, so no wait is pending before the first command.
            responseStatus = ResponseStatus.RESPONSE_SUCCESS;
            deviceDiscoverStatus = ResponseStatus.RESPONSE_SUCCESS;
            DeviceDataQ = new Queue<DeviceData>();
            DeviceRawDataQ = new Queue<DeviceRawData>();
            deviceList = new Dictionary<string, Device>();
            // The adapter-upgrade acknowledgement is set here. cmdACKRadioUpgrade and RFDOGcmdACK
            // are structs too, so they hold default values until they are set elsewhere.
            cmdACK = new AckResonse();
            cmdACK.responseStatus = DeviceCommandAck.OK;
            cmdACKPCAdapterUpgrade = new AckResonse();
            cmdACKPCAdapterUpgrade.responseStatus = DeviceCommandAck.OK;
            DiagnostincLogData = new Queue<string>();
            _DeviceCmdobject = new object();
        }
        /// <summary>
        /// Setting PortName on an open SerialPort throws InvalidOperationException, so a new name
        /// applies at the next Open.
        /// </summary>
        public void SetPortName(string inportName)
        {
            serialPort.PortName = inportName;
            portName = inportName;
        }
        public string GetPortName()
        {
            return portName;
        }
        
        /// <summary>
        /// Assigns the live queue, not a snapshot. The caller sees entries added later, and
        /// ResetDevices clears the same object.
        /// </summary>
        public void GetDiagnosticLog(ref Queue<string> diaglog)
        {
            diaglog = DiagnostincLogData;
        }
        /// <summary>
        /// Exceptions are swallowed, so logging never breaks command or reply handling.
        /// </summary>
        private void AddDiagnosticLogs(string logmsg)
        {
            try
            {
                // Drops the oldest entry once more than 11000 are held, so the count settles at
                // 11001: at 11001, one is removed and one added.
                if (DiagnostincLogData.Count > 11000)
                {
                    DiagnostincLogData.Dequeue();
                }
                DiagnostincLogData.Enqueue(logmsg);
            }
            catch(Exception)
            {

            }
        }
        //def : private void  serialPort_OnDataReceive()
        //def : purpose : event handler for the serial port 
        private void serialPort_OnDataReceive(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Data arriving while the port is closed is left unread.
            if (serialPort.IsOpen == false)
                return;

            DeviceRawData  deviceRawData = new DeviceRawData();
            // The read buffer is sized to the bytes waiting at this moment; bytes arriving later
            // raise another event and become another chunk.
            deviceRawData.numberOfBytes = serialPort.BytesToRead;
            deviceRawData.rawData = new char[deviceRawData.numberOfBytes];
            try
            {
                // A chunk holds whatever was buffered, so reply boundaries need not line up with
                // chunk boundaries.
                int ret = serialPort.Read(deviceRawData.rawData, 0, deviceRawData.numberOfBytes);
                if (ret == 0)
                {
                    responseStatus = ResponseStatus.RESPONSE_SUCCESS;
                    return;
                }
                // The receive time travels with the chunk to the processor.
                deviceRawData.dt = DateTime.Now;
                // The raw-data thread dequeues concurrently, so the enqueue takes the queue's
                // lock.
                lock (DeviceRawDataQ)
                    DeviceRawDataQ.Enqueue(deviceRawData);
                responseStatus = ResponseStatus.RESPONSE_SUCCESS;
            }
            catch (Exception)
            {
                // A failed read drops this chunk; the next DataReceived starts fresh.
                responseStatus = ResponseStatus.RESPONSE_NOTVALID;
            }
        }

        private void serialPort_ErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
        {
        }
        private void serialPort_PinChanged(object sender, System.IO.Ports.SerialPinChangedEventArgs e)
        {
        }
        /// <summary>
        /// Static helper that asks DongleDiscovery for the adapters present, passing skipmode
        /// through unchanged. Any exception is swallowed and the list gathered so far, possibly
        /// empty, is returned.
        /// </summary>
        public static List<string> GetConnectedDongleList(int skipmode = 0)
        {
            List<string> dongleList = new List<string>();
            try
            {
                ErrorInfo errInfo = new ErrorInfo();
                errInfo.errCode = ErrorCode.ERR_NO_ERROR;
                DongleDiscovery dongleDiscovery = new DongleDiscovery();
                dongleDiscovery.DiscoverDongle(ref dongleList, ref errInfo, skipmode);
                int cnt = dongleList.Count;
            }
            catch (Exception)
            {
                
            }
            return dongleList;
        }
        /// <summary>
        /// Static: a fresh DongleDiscovery sends its reset, and no instance or open port of this
        /// class is involved.
        /// </summary>
        public static void SetRICommand()
        {
            DongleDiscovery dongleDiscovery = new DongleDiscovery();
            dongleDiscovery.ResetDongle();
        }
        /// <summary>
        /// Brings the instance back to its just-built state before discovery. It stops the loops,
        /// restarts only the raw-data thread, closes the port, and empties the queues, the device
        /// list and the diagnostic log. Exceptions are swallowed; deviceList is cleared again after
        /// the try so it ends empty even if an earlier step threw.
        /// </summary>
        private void ResetDevices()
        {
            try
            {
                InitialNumberOfDeviceFound = 0;
                monitorThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                // The parsing thread has no stop flag, so each device is asked to stop parsing
                // first; this lets StopThread's join of that thread return.
                StopBulkdataParsing();
                // Joins each running thread with no timeout, so this blocks until every loop has
                // seen its abort flag and returned.
                StopThread();
                // Sets rawDataThreadStatus back to active after StopThread has aborted it.
                // Without this, the raw-data thread would exit at once and no replies would be
                // processed.
                startInternalThread();
                // Closed after the raw-data thread restarts; that thread keeps polling the empty
                // queue until the port is opened again.
                serialPort.Close();
                lock (DeviceRawDataQ)
                    DeviceRawDataQ.Clear();
                DeviceDataQ.Clear();
                tmpDeviceIdList.Clear();
                deviceList.Clear();
                DiagnostincLogData.Clear();
                if ((deviceDataProcessThread != null) && (deviceDataProcessThread.IsAlive == true))
                {
                    deviceDataProcessThread.Join();
                    deviceDataProcessThread = null;
                }
            }
            catch(Exception)
            {
                
            }
            deviceList.Clear();
        }
        
        /// <summary>
        /// Opens the port, arms the adapter and runs discovery, waiting for the discovery-completed
        /// reply. Returns false when the port cannot be opened, the discovery command cannot be
        /// written, or no reply comes in time. Otherwise returns true once the wait ends, starting
        /// the monitor thread only if the reply reported devices.
        /// </summary>
        public bool InitiateDeviceDiscovery(bool flag = false)
        {
            // Reset comes first; it also restarts the raw-data thread that has to process every
            // reply below.
            ResetDevices();
            try
            {
                // Port settings for discovery: 115200 baud, XON/XOFF flow control, DTR and RTS
                // raised.
                serialPort.BaudRate = 115200;
                serialPort.Handshake = System.IO.Ports.Handshake.XOnXOff;
                serialPort.DtrEnable = true;
                serialPort.RtsEnable = true;
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort.Open();
            }
            catch (Exception e)
            {
                // Open failures go out on ErrorEvent with ERR_CMD_PORT_OPEN_FAILED and the
                // exception text, and the method returns false.
                ErrorInfo errorInfo = new ErrorInfo();
                errorInfo.errCode = ErrorCode.ERR_CMD_PORT_OPEN_FAILED;
                errorInfo.Errmsg = e.ToString();
                if (null != ErrorEvent)
                {
                    ErrorEvent(this, new DataEventArgs(errorInfo));
                }
                return false;
            }
            InitialNumberOfDeviceFound = 0;
            // The watchdog starts before the first command and re-sends "rfdog30" on its own
            // schedule from now on.
            StartWatchDogThread();
            // Arms the adapter watchdog with 30, then sends "rfsm0" through
            // ExecuteSetMasterPowerOn, each followed by a pause of about 160 ms so the commands
            // reach the adapter one at a time.
            ExecuteRFDOG(30);
            WaitForMS(160);
            ExecuteSetMasterPowerOn();
            WaitForMS(160);
            // "rfdis" followed by DeviceCommand.CR starts discovery on the adapter.
            string inquire = "rfdis" + DeviceCommand.CR;
            // Set before the write, so a completion reply that is processed at once is not
            // overwritten.
            deviceDiscoverStatus = ResponseStatus.RESPONSE_PENDING;
            // A failed write returns false with the port left open and the watchdog running.
            bool ret = ExecuteDeviceCommand(inquire);
            if (ret == false)
            {
                return false;
            }
            // Timeouts here and throughout compare TimeSpan.Seconds, the whole-seconds part of the
            // elapsed time. This loop checks it every 160 ms.
            DateTime prvDateTime = DateTime.Now;
            int cnt = 50;
            while( deviceDiscoverStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentDateTime = DateTime.Now;
                TimeSpan elapsedTime = currentDateTime - prvDateTime;
                Thread.Sleep(160);
                if (elapsedTime.Seconds >= cnt)
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    errorInfo.errCode = ErrorCode.ERR_CMD_PORT_OPEN_FAILED;
                    errorInfo.Errmsg = "More than " + cnt.ToString() + " Second Waiting for Module response";
                    
                    if (null != ErrorEvent)
                    {
                        ErrorEvent(this, new DataEventArgs(errorInfo));
                    }
                    cnt = cnt + 2;
                }
                // When the seconds part reaches 20 without a completion reply, ErrorEvent reports
                // "No Responses From PC Adapter Retry", the port is closed and false is returned.
                if(elapsedTime.Seconds >= 20)
                {
                    ErrorInfo errorInfo = new ErrorInfo();
                    errorInfo.errCode = ErrorCode.ERR_CMD_PORT_OPEN_FAILED;
                    errorInfo.Errmsg = "No Responses From PC Adapter Retry";

                    if (null != ErrorEvent)
                    {
                        ErrorEvent(this, new DataEventArgs(errorInfo));
                    }
                    serialPort.Close();
                    return false;
                }
            }
           // Live-data and lost-device replies are accepted again from here on.
           bDeviceRediscoveryInitiated = false;
            // The count comes from the completion reply. With 0, ProcessDeviceData has already
            // closed the port and flagged the raw-data thread to stop.
            if (InitialNumberOfDeviceFound > 0)
            {
               startThreadRetrieveDeviceData();
            }
            return true;
        }
        /// <summary>
        /// Runs on deviceDataProcessThread after discovery. It takes IDs from tmpDeviceIdList and
        /// asks each device for its type with "rfgsd&lt;id&gt;,4" until known, then its name with
        /// "rfgsd&lt;id&gt;,1"; ProcessDeviceData marks them known when the replies arrive. When
        /// the queue is empty it rescans every ID seen and re-queues the incomplete ones.
        /// Completion and the three-minute limit both send the current time to each device in
        /// deviceList.
        /// </summary>
        private void MonitorDeviceData()
        {
            int DeviceFoundAndRetrieved = 0;
            // tmpList records every ID this loop has dequeued, including IDs no longer in
            // deviceList, so the rescan can return to them.
            List<string> tmpList = new List<string>();
            monitorThreadStatus = (int)deviceThreadStatus.THREAD_ACTIVE;

            // Last query time per ID, one dictionary per query kind, used to pace repeats.
            Dictionary<string, DateTime> deviceTypeCollPrvTimes = new Dictionary<string, DateTime>();
            Dictionary<string, DateTime> devicenameColPrvTimes = new Dictionary<string, DateTime>();
            // A repeat query for the same ID goes out only once the seconds part since the last
            // one reaches 2. Example: ID "3" queried at 0 s and dequeued again at 1.5 s sends
            // nothing; dequeued at 2.1 s, it is queried again.
            int intervalColDeviceTypeInSecs = 2;
            DateTime startTime = DateTime.Now;
            // Snapshot of the discovered count, because the live count falls as devices are lost
            // while this loop still compares against the original.
            int SavedInitialNumberOfDeviceFound = InitialNumberOfDeviceFound;
            Boolean deviceInfoComplete = false;
            // Lost-device replies lower this count; at 0 the loop ends without sending any time.
            while (InitialNumberOfDeviceFound > 0)
            {
                if (monitorThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                {
                    return;
                }
                try
                {
                    if (tmpDeviceIdList.Count > 0)
                    {
                        string temp = "";
                        temp = tmpDeviceIdList.Dequeue();
                        Device device = null;
                        if (deviceList.ContainsKey(temp) == true)
                        {
                            device = deviceList[temp];
                        }
                        else
                        {
                            // An ID no longer in deviceList, for example after its loss reply, is
                            // remembered in tmpList and skipped.
                            if (tmpList.Contains(temp) == false)
                            {
                                tmpList.Add(temp);
                            }
                            continue;

                        }
                        // Type comes first, and the name is asked only once the type is known. A
                        // dequeued ID is not put back here, only by the rescan.
                        if (device.DeviceType == DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                        {
                            // Convert.ToInt32 turns the key into its decimal number, so "007"
                            // becomes 7 in the command. A non-numeric ID throws, and the loop's
                            // catch skips that pass.
                            string GetSlaveSerialNumber = "rfgsd" + Convert.ToInt32(temp) + ",4" + DeviceCommand.CR;
                            DateTime timePrv = DateTime.Now;
                            // The first query for an ID goes out at once and records its time.
                            if (deviceTypeCollPrvTimes.ContainsKey(temp) == false)
                            {
                                deviceTypeCollPrvTimes.Add(temp, timePrv);
                                ExecuteDeviceCommand(GetSlaveSerialNumber);
                                System.Threading.Thread.Sleep(10);
                            }
                            else
                            {
                                DateTime oldchkDateTime = deviceTypeCollPrvTimes[temp];
                                TimeSpan elapsedTime = timePrv - oldchkDateTime;
                                if (elapsedTime.Seconds >= intervalColDeviceTypeInSecs)
                                {
                                    deviceTypeCollPrvTimes[temp] = timePrv;
                                    ExecuteDeviceCommand(GetSlaveSerialNumber);
                                    System.Threading.Thread.Sleep(10);
                                }
                            }
                            if (tmpList.Contains(temp) == false)
                            {
                                tmpList.Add(temp);
                            }
                        }
                        else if (device.DeviceNameStatus == DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                        {
                            // Name query, paced the same way as the type query.
                            string GetSlaveDeviceName = "rfgsd" + Convert.ToInt32(temp) + ",1" + DeviceCommand.CR;
                            DateTime timePrv = DateTime.Now;
                            if (devicenameColPrvTimes.ContainsKey(temp) == false)
                            {
                                devicenameColPrvTimes.Add(temp, timePrv);
                                ExecuteDeviceCommand(GetSlaveDeviceName);
                                System.Threading.Thread.Sleep(10);
                            }
                            else
                            {
                                DateTime oldchkDateTime = devicenameColPrvTimes[temp];
                                TimeSpan elapsedTime = timePrv - oldchkDateTime;
                                if (elapsedTime.Seconds >= intervalColDeviceTypeInSecs)
                                {
                                    devicenameColPrvTimes[temp] = timePrv;
                                    ExecuteDeviceCommand(GetSlaveDeviceName);
                                    System.Threading.Thread.Sleep(10);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Runs when the queue is empty: it recounts completed devices and
                        // re-queues any whose type or name is still unknown.
                        DeviceFoundAndRetrieved = 0;
                        // Sorted as strings, so "10" comes before "2"; the order only decides
                        // which IDs are queried first.
                        tmpList.Sort();
                        for (int cnt = 0; cnt < tmpList.Count(); cnt++)
                        {
                            if (monitorThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                            {
                                break;
                            }
                            string keyValue = tmpList[cnt];
                            if (deviceList.ContainsKey(keyValue) == true)
                            {
                                Device ll = deviceList[keyValue];
                                bool typefound = false;
                                bool namefound = false;
                                if (ll.DeviceType != DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                                {
                                    typefound = true;
                                }
                                if (ll.DeviceNameStatus != DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                                {
                                    namefound = true;
                                }
                                if ((typefound == false) || (namefound == false))
                                {
                                    // These checks stop one ID from being queued twice.
                                    if (tmpDeviceIdList.Contains(keyValue) == false)
                                    {
                                        if (deviceList.ContainsKey(keyValue) == true)
                                        {
                                            tmpDeviceIdList.Enqueue(keyValue);
                                        }
                                    }
                                }
                                // A device counts as retrieved only when both its type and its
                                // name are known.
                                if (true == namefound)
                                {
                                    if (true == typefound)
                                    {
                                        DeviceFoundAndRetrieved++;
                                    }
                                }
                            }
                        }
                        // Finished when every discovered device is in deviceList and none is
                        // waiting, or when the number with both type and name known equals the
                        // count discovery reported. Example: discovery reports 3 and all three
                        // answered both queries, so DeviceFoundAndRetrieved is 3; the loop sets
                        // each device's time and ends.
                        if (((deviceList.Count() == InitialNumberOfDeviceFound) &&
                             (tmpDeviceIdList.Count() == 0)) ||
                             (DeviceFoundAndRetrieved == SavedInitialNumberOfDeviceFound))
                        {
                            deviceInfoComplete = true;
                            // Keys are copied first because reply handling on the raw-data thread
                            // can add or remove entries while SetCurrentTime pauses.
                            List<string> deviceKeys = deviceList.Keys.ToList();
                            foreach (string name in deviceKeys)
                            {
                                SetCurrentTime(name);
                            }
                             break;
                        }
                    }
                }
                catch (Exception)
                {

                }
                // A 1 ms pause per pass keeps the loop from spinning while replies come in.
                System.Threading.Thread.Sleep(1);
                DateTime    currentTime = DateTime.Now;
                TimeSpan elapsedTime1    = currentTime - startTime;
                // After three minutes (the minutes part of the elapsed time), devices still
                // missing a type or name get the time anyway and the loop stops.
                if (elapsedTime1.Minutes >= 3)
                {
                    if (deviceInfoComplete == true)
                    {
                        break;
                    }
                    else
                    {
                        List<string> deviceKeys = deviceList.Keys.ToList();
                        foreach (string name in deviceKeys)
                        {
                            SetCurrentTime(name);
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Sends nothing despite its name: returns true when at least one device is in deviceList.
        /// </summary>
        public bool RetrieveDeviceSerialNumber()
        {
            if (deviceList.Count() == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the cached adapter radio version, querying with "rfid" only when none is cached
        /// and the port is open. The wait ends when the adapter radio-version reply sets
        /// CR_ResponseFlag, or when the seconds part reaches 5; with no reply the result is "".
        /// </summary>
        public string GetPCAdapterRadioVersion() 
        {
            if (PCAdapterRadioVersion.Length == 0)
            {
                if (serialPort.IsOpen == true)
                {
                    // Set pending before the write so a quick reply is not overwritten.
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    string cmd = "rfid" + DeviceCommand.CR;
                    ExecuteDeviceCommand(cmd);
                    DateTime prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currTime = DateTime.Now;
                        if ((currTime - prvTime).Seconds >= 5)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                }
            }
            return PCAdapterRadioVersion;
        }
        public bool IsPortConnected()
        {
            return serialPort.IsOpen;
        }
        /// <summary>
        /// Returns the adapter ID and passes out its version, querying with "id" only when no ID is
        /// cached. The CR acknowledgement handler for "id" parses both values and sets
        /// CR_ResponseFlag. Without that reply within 5 s, the cached values, possibly empty, come
        /// back.
        /// </summary>
        public string GetPCAdapterID(ref string version)
        {
            if (PCAdapterID.Length == 0)
            {
                if (serialPort.IsOpen == true)
                {
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    string cmd = "id" + DeviceCommand.CR;
                    ExecuteDeviceCommand(cmd);
                    DateTime prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currTime = DateTime.Now;
                        if ((currTime - prvTime).Seconds >= 5)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                }
            }
            version = PCAdapterVersion;
            return PCAdapterID;
        }
        /// <summary>
        /// Sends the device the current local time as seconds since the Unix epoch: 16 hex digits,
        /// least significant byte first. A pause of about 160 ms follows.
        /// </summary>
        public void SetCurrentTime(string deviceid)
        {
            DateTime time = System.DateTime.Now;
            // .NET tick count at the Unix epoch. Ticks are 100 ns, so dividing the difference by
            // 10,000,000 gives whole seconds.
            Int64    t1970    = 621355968000000000;

            Int64    t = (DateTime.Now.Ticks - t1970) / 10000000;

            // Upper-case hex without leading zeros, padded on the left to 16 digits (8 bytes).
            // Example: t = 0x1234 gives "0000000000001234".
            string cc = t.ToString("X");
            if(cc.Length < 16)
            {
                int len = 16 - cc.Length;
                string pad = "";
                for(int i = 0; i < len; i++)
                {
                    pad = pad + "0";
                }
                pad = pad + cc;
                cc = pad;
            }
            // Reverses the byte order: "0000000000001234" becomes "3412000000000000".
            cc = ConvertToLSB(cc);
            // Command "rfsst<decimal id>,<16 hex digits>" plus CR; a non-numeric ID throws here.
            string numberFM = "rfsst" + Convert.ToInt32(deviceid).ToString() + "," + cc + DeviceCommand.CR;
            ExecuteDeviceCommand(numberFM);
            WaitForMS(160);
        }
        /// <summary>
        /// Reverses the order of two-character groups. Example: "A1B2C3" becomes "C3B2A1". With an
        /// odd length, Substring throws on the last single character; the catch swallows it, so
        /// that character is dropped and "ABC" becomes "AB". An empty input returns "0".
        /// </summary>
        private string ConvertToLSB(string MSB)
        {
            string value = "";
            List<string> chunks = new List<string>();
            try
            {
                for (int i = 0; i < MSB.Length; i += 2)
                {
                    string chunk = MSB.Substring(i, 2);
                    chunks.Add(chunk);
                }
            }
            catch (System.Exception) { }
            for (int i = (chunks.Count() - 1); i >= 0; i--)
            {
                value = value + chunks[i];
            }
            if(value.Length == 0)
                value = "0";
            return value;
        }
        /// <summary>
        /// Sends "rfsm0" only while the port is open.
        /// </summary>
        private void ExecuteSetMasterPowerOn()
        {
            if (serialPort.IsOpen == true)
            {
                string powerONAlso = "rfsm0" + DeviceCommand.CR;
                ExecuteDeviceCommand(powerONAlso);
            }
        }
        /// <summary>
        /// Returns the device's cached radio version, running ExecuteSlaveRadioVerCmd only when the
        /// cache is empty. ackresponse is written only when that query runs. An ID not in
        /// deviceList returns "" without a query.
        /// </summary>
        public string RertrieveSlaveRadioVer(string slaveid,ref AckResonse ackresponse)
        {
            string ret = "";
            if (deviceList.ContainsKey(slaveid) == true)
            {
                ret = deviceList[slaveid].GetDeviceRadioVersion();
                if (ret.Length == 0)
                {
                    ackresponse = ExecuteSlaveRadioVerCmd(slaveid);
                    ret = deviceList[slaveid].GetDeviceRadioVersion();
                    return ret;
                }
            }
            return ret;
        }
        /// <summary>
        /// Sends "rfpsa&lt;id&gt;,fid" and waits in two stages. First, up to 4 s for the CR
        /// acknowledgement that sets CR_ResponseFlag; then up to 6 s for the radio-version reply,
        /// which stores the version on the device and sets setLogSettingsStatus. cmdACK is returned
        /// in every case, and a missing second reply shows as RESPONSE_NOT_RECEIVED.
        /// </summary>
        private AckResonse ExecuteSlaveRadioVerCmd(string slaveid)
        {
            // Reset before writing, so a status left from an earlier command cannot pass as this
            // one's.
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = slaveid;

            // CMD must equal the name a CR acknowledgement carries before CR_ResponseFlag is
            // released.
            cmdACK.CMD = "rfpsa";

            int devid;
            devid = Convert.ToInt32(slaveid);
            // A non-numeric slaveid throws here, before anything is written.
            string cmd = "rfpsa" + devid + ",fid" + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            DateTime prvTime = DateTime.Now;
            // A fixed pause of about 260 ms before the first check; the timed wait starts after
            // it.
            WaitForMS(260);
            prvTime = DateTime.Now;
            DateTime currTime;
            
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                currTime = DateTime.Now;
                TimeSpan ts = currTime - prvTime;
                if ( ts.Seconds >= 4)
                {
                    break;
                }
                Thread.Sleep(1);
                
            }
            // A non-OK status after the CR stage, including no reply at all, is returned at once.
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            // Ends when reply handling sets setLogSettingsStatus, normally through the
            // radio-version reply.
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                
                DateTime currentDateTime = DateTime.Now;
                TimeSpan elapsedTime = currentDateTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 6)
                {
                    noAck = true;
                    break;
                }
                
            }
            if (noAck == true)
            {
                if (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                {
                    cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                }
                return cmdACK;
            }
            return cmdACK;

        }
        /// <summary>
        /// Reads the name stored for the ID under DEVICENAME_SECTION in DeviceNameFile.ini through
        /// IniFileUtility. Nothing is sent to the device, and true is returned whatever the file
        /// holds.
        /// </summary>
        public bool RetrieveDeviceNames(string deviceid, ref string devicename)
        {
            bool ret = true;
            devicename = IniFileUtility.ReadStringData("DEVICENAME_SECTION", deviceid, "DeviceNameFile.ini");
            return ret;
        }
        /// <summary>
        /// Returns ModuleType: DEVICE_TYPE_UNKNOWN before the type reply and for IDs not in
        /// deviceList, and DEVICE_TYPE_KNOWN or a model value after it.
        /// </summary>
        public DeviceModuleType DeviceType(string deviceid)
        {
            if (deviceList.ContainsKey(deviceid) == true)
            {
                return deviceList[deviceid].ModuleType;
            }
            return DeviceModuleType.DEVICE_TYPE_UNKNOWN;

        }
        /// <summary>
        /// Appends one DeviceInfo per device, in key order, to the caller's list without clearing
        /// it. An exception stops the loop, keeping the entries already added.
        /// </summary>
        public void GetDeviceList(ref List<DeviceInfo> deviceInfoList)
        {
            try
            {
                Dictionary<string, Device> dx = SortByKye(deviceList);
                foreach (KeyValuePair<string, Device> kvp in dx)
                {
                    DeviceInfo tmpDevice = new DeviceInfo();
                    Device devTemp = kvp.Value;
                    tmpDevice.deviceName = devTemp.Name;
                    tmpDevice.serialNumber = devTemp.SerialNumber;
                    tmpDevice.DeviceType = devTemp.ModuleType;
                    tmpDevice.pairedStatus = devTemp.PairedStatus;
                    tmpDevice.devicesequenceNo = devTemp.DeviceID;
                    tmpDevice.deviceStatus = devTemp.DeviceStatus;
                    // During a download, every entry reports DownLoading whatever the device last
                    // said.
                    if (blnBulkDataTransferIsinProgress == true)
                    {
                        tmpDevice.deviceStatus.Loggingstate = LoggingState.DownLoading;
                    }
                    deviceInfoList.Add(tmpDevice);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds a new dictionary by adding entries in ascending string order of key, so "10" is
        /// added before "9".
        /// </summary>
        private Dictionary<string, Device> SortByKye(Dictionary<string, Device> dvlist)
        {
            Dictionary<string, Device> sortedList = new Dictionary<string, Device>();
            List<string> sortedKeys = dvlist.Keys.ToList();
            sortedKeys.Sort();
            foreach(string key in sortedKeys)
            {
                sortedList.Add(key, dvlist[key]);
            }
            return sortedList;
        }
        /// <summary>
        /// Finds the device by its DeviceID property, ignoring case, and returns its firmware
        /// version, or "" when no device matches.
        /// </summary>
        public void GetFirmwareVersion(string deviceid, ref string firmwareVersion)
        {
            Device foundDevice = GetDevice(deviceid);
            if (foundDevice != null)
            {
                firmwareVersion = foundDevice.FirmwareVersion;
            }
            else
            {
                firmwareVersion = "";
            }
        }
        public bool BulkDataState()
        {
            return blnBulkDataTransferIsinProgress;
        }
        /// <summary>
        /// Linear search on Device.DeviceID rather than on the dictionary key, with an ordinal
        /// ignore-case comparison. Returns null when nothing matches.
        /// </summary>
        private Device GetDevice(string deviceID)
        {
            Device foundDevice = null;
            foreach (KeyValuePair<string, Device> kvp in deviceList)
            {
                if (String.Compare(kvp.Value.DeviceID, deviceID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foundDevice = kvp.Value;
                    break;
                }
            }
            return foundDevice;
        }
        /// <summary>
        /// Sends "rfid" and busy-waits while responseStatus is pending. The data handler resets
        /// that flag on the next read, so the wait ends at the first incoming bytes of any kind, or
        /// once the seconds part exceeds 10.
        /// </summary>
        public void ExecuteGetFirmwareVersion()
        {
            ExecuteDeviceCommand("rfid");
            DateTime prvTime = DateTime.Now;
            while (responseStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds > 10)
                {
                    break;
                }
            }
        }
        //def : public void ExecuteDeviceDropCMD(string deviceID)
        //def : purpose : releases device
        public void ExecuteDeviceDropCMD(string deviceID)
        {
            // Writes the drop command for the decimal ID. deviceList changes only when the
            // lost-device reply is processed.
            string releaseDevice = "rfdrp" + Convert.ToInt32(deviceID) + DeviceCommand.CR;
            ExecuteDeviceCommand(releaseDevice);
        }
        //def : public int ReleaseDevicesExcept(string deviceid)
        //def : returns number of devices
        public int ReleaseDevicesExcept(string deviceid, bool CheckWithoutRelease = false)
        {
            // Sends "rfdrp<id>" to every other device, comparing IDs case-insensitively, with
            // about 160 ms between commands.
            if (CheckWithoutRelease == false)
            {
                // Keys are copied so the loop is unaffected when replies change deviceList
                // meanwhile.
                List<string> deviceKeys = deviceList.Keys.ToList();
                foreach (string name in deviceKeys)
                {
                    if (String.Compare(name, deviceid, true) != 0)
                    {
                        string releaseDevice = "rfdrp" + Convert.ToInt32(name) + DeviceCommand.CR;
                        ExecuteDeviceCommand(releaseDevice);
                        WaitForMS(160);
                    }
                }
            }
            // The count still includes the devices just told to drop, because entries leave
            // deviceList only when their loss replies arrive on the raw-data thread.
            return deviceList.Count();
        }
        /// <summary>
        /// Builds the download file name: the meter name (or its lower-cased serial number with the
        /// word "selmetra" replaced by "_" when the name is empty) followed by
        /// day_month_year-hour-minute-second-millisecond, for example "Meter1_5_3_2015-14-7-9-123".
        /// Fields are not zero-padded.
        /// </summary>
        private string GenerateFileName(string deviceName, string serialnu, string deviceID)
        {
            // Each of these characters becomes "_" in a given name; a serial number used in its
            // place skips this step.
            string[] invalChar = { "<", ">", ":", "|", "?", "*", "\\", "/" };
            int cnt;
            if (deviceName.Length == 0)
            {
                deviceName = serialnu;
                deviceName = deviceName.ToLower();
                if (deviceName.Contains("selmetra"))
                {
                    deviceName = deviceName.Replace("selmetra", "_");
                }
            }
            else
            {
                for (cnt = 0; cnt < invalChar.Length; cnt++)
                {
                    if (deviceName.Contains(invalChar[cnt]))
                    {
                        deviceName = deviceName.Replace(invalChar[cnt], "_");
                    }
                }
            }

            DateTime saveTime = DateTime.Now;
            serialnu.ToLower();
            string filename = deviceName + "_";
            filename += saveTime.Day.ToString();
            filename += "_";
            filename += saveTime.Month.ToString();
            filename += "_";
            filename += saveTime.Year.ToString();
            filename += "-";
            filename += saveTime.Hour.ToString();
            filename += "-";
            filename += saveTime.Minute.ToString();
            filename += "-";
            filename += saveTime.Second.ToString();
            filename += "-";
            filename += saveTime.Millisecond.ToString();

            return filename;
        }
        /// <summary>
        /// Starts a log download from one device. The ID is stored as the download target, and the
        /// Device prepares its output file under a generated name; only if that succeeds is
        /// "rfsld&lt;id&gt;" sent. When FileName returns false, msg is left as the Device filled
        /// it. An ID not in deviceList sends nothing and returns true.
        /// </summary>
        public bool ExecuteBulkDataTransferCMD(string deviceid,ref string msg)
        {
            string cmd = "rfsld" + Convert.ToInt32(deviceid).ToString()+DeviceCommand.CR;
            // Stored before the command, so packets arriving at once are stored to this device.
            deviceID_forBylkData = deviceid;
            bool status = true;
            if (deviceList.ContainsKey(deviceid) == true)
            {
                // FileName receives the generated name and MivatecConstants.GenerateRawData; the
                // Device decides what to do with them and what to put in msg.
                status = deviceList[deviceid].FileName(GenerateFileName(deviceList[deviceid].Name, 
                                                                        deviceList[deviceid].SerialNumber, 
                                                                        deviceid),
                                                                        ref msg,MivatecConstants.GenerateRawData);
                
                // A new download starts with the abnormal-abort flag cleared, so an earlier loss
                // does not end it.
                if (status == true)
                {
                    blnBlkDataTransferisAbortedAbnormally = false;
                    ExecuteDeviceCommand(cmd);
                }
            }
           return status;
        }
        /// <summary>
        /// True gives the devices now in deviceList; false gives the count from the discovery reply
        /// less the losses reported since.
        /// </summary>
        public int numberOfDeviceFound(bool actualconnectedDeviceOrDiscoveredDevice)
        {
            if (actualconnectedDeviceOrDiscoveredDevice == true)
            {
                return deviceList.Count();
            }
            else
            {
                return InitialNumberOfDeviceFound;
            }
        }
        /// <summary>
        /// Sends "rfsm2". ReleaseAllDevices and CleanUpdata send it before closing the port, since
        /// a closed port writes nothing.
        /// </summary>
        public void powerOffDevice()
        {
            string power_OFF = "rfsm2" + DeviceCommand.CR;
            ExecuteDeviceCommand(power_OFF);
        }
        /// <summary>
        /// Prepares for a new discovery. The rediscovery flag makes reply handling ignore live data
        /// and losses until discovery restarts; the adapter gets "rfsm2"; CleanUpdata stops the
        /// threads; then the port is closed and the list cleared.
        /// </summary>
        public void ResetDevicess()
        {
            bDeviceRediscoveryInitiated = true;
            InitialNumberOfDeviceFound = 0;
            try
            {
                // Power-off is written before the threads stop; failures are ignored.
                powerOffDevice();
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
            }
            catch (Exception)
            { }
            CleanUpdata();
            serialPort.Close();
            deviceList.Clear();
        }
        /// <summary>
        /// Sets a device's logging interval and duration and confirms them by reading them back.
        /// The stages are: CR acknowledgement (5 s), device acknowledgement (4 s), then status
        /// reads from the first second up to 10 s until both values match. A read that is OK but
        /// never matches turns into DEVICE_DATA_NOTSAVED.
        /// </summary>
        public AckResonse ExecuteSetLogSettingCMD(string setLogSettingCmd, string duration, string interval)
        {
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = setLogSettingCmd;
            cmdACK.CMD = "rfssl";
            int devid;
            devid = Convert.ToInt32(setLogSettingCmd);
            // The command carries interval before duration, the reverse of the parameter order.
            // Example: ID "5", duration "3600" and interval "60" give "rfssl5,60,3600".
            string cmd = "rfssl" + devid.ToString() + "," + interval + "," + duration + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            // Both flags go pending before the write, so replies processed at once are not
            // overwritten.
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(160);
            DateTime prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds >= 5)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            // Any status other than OK after the CR stage, including no reply, is returned as is.
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds >= 4)
                {
                    noAck = true;
                    break;
                }
            }
            // Without the device acknowledgement the call ends here, returning cmdACK as the CR
            // stage left it.
            if (noAck == true)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            noAck = false;
            SELMETRA.FWCS.DeviceStatusFormat devStatus = new SELMETRA.FWCS.DeviceStatusFormat();
            // Base-10 parse of the caller's strings. A non-numeric or negative value throws, after
            // the command has already been sent.
            UInt32 setlogduration = Convert.ToUInt32(duration, 10);
            UInt32 setloginterval = Convert.ToUInt32(interval, 10);
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 10)
                {
                    noAck = true;
                    break;
                }
                // Reads start once the seconds part reaches 1. Each read blocks for at least 160
                // ms plus its own waits and rewrites cmdACK.
                if (elapsedTime.Seconds >= 1)
                {
                    string strFirmwareVersion = "";

                    // ExecuteGetSlaveDataCMD also changes cmdACK.CMD and deviceid, so the returned
                    // acknowledgement describes the last status read.
                    cmdACK = ExecuteGetSlaveDataCMD(setLogSettingCmd, ref devStatus, ref strFirmwareVersion);
                    if (cmdACK.responseStatus == DeviceCommandAck.OK)
                    {
                        // Both values must match.
                        if ((setlogduration == devStatus.logduration) && (setloginterval == devStatus.logInterval))
                        {
                            noAck = false;
                            break;
                        }
                    }
                }
                Thread.Sleep(10);
            }
            if (noAck == true)
            {
                // Only an OK read that never matched becomes DEVICE_DATA_NOTSAVED; a failed read
                // keeps its own status.
                if (cmdACK.responseStatus == DeviceCommandAck.OK)
                {
                    cmdACK.responseStatus = DeviceCommandAck.DEVICE_DATA_NOTSAVED;
                    return cmdACK;
                }
                return cmdACK;
            }
            return cmdACK;

        }
        /// <summary>
        /// Sets a device's logging mode: "rfslm&lt;id&gt;,0" when logsetting is 0, and ",1" for any
        /// other value. Returns true after both acknowledgements. ack is written only on failure,
        /// so on success it holds what the caller passed.
        /// </summary>
        public bool ExecuteSetLogModeCMD(string setLogModeCmd,int logsetting,ref AckResonse ack)
        {
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = setLogModeCmd;
            cmdACK.CMD = "rfslm";
            DateTime prvTime = DateTime.Now;
            int devid;
            devid = Convert.ToInt32(setLogModeCmd);
            string cmd = "rfslm" + Convert.ToInt32(setLogModeCmd).ToString() + ",1" + DeviceCommand.CR;
            if (logsetting == 0)
            {
                cmd = "rfslm" + Convert.ToInt32(setLogModeCmd).ToString() + ",0" + DeviceCommand.CR;
            }

            // Both flags go pending before the write; a pause of about 260 ms then comes before
            // the 4 s CR wait.
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(260);
            prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds >= 4)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                ack = cmdACK;
                return false;
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            // Ends when reply handling sets setLogSettingsStatus, or when the seconds part reaches
            // 6.
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 6)
                {
                    noAck = true;
                    break;
                }
            }
            // On a timeout with the flag still pending, only ack.responseStatus is changed; the
            // rest of ack keeps the caller's values.
            if (noAck == true)
            {
                if (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                {
                    ack.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                }
                return false;
            }
           
            return true;

        }
        /// <summary>
        /// Renames a device. hexDeviceName is what goes on the wire, and devicename is what the
        /// read-back must match, ignoring case. The stages are: CR acknowledgement (3 s), a wait of
        /// up to 2 s for the device acknowledgement that does not fail on timeout, then name reads
        /// from the first second up to 10 s. On a match, the local entry takes the new name.
        /// </summary>
        public AckResonse ExecuteSetDeviceNameCMD(string deviceid, string devicename, string hexDeviceName)
        {
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = deviceid;
            cmdACK.CMD = "rfsus";
            int devid;
            devid = Convert.ToInt32(deviceid);
            string cmd = "rfsus" + devid.ToString() + "," + hexDeviceName + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(160);
            DateTime prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 3)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            // This wait only paces the call; the read-back below decides the result either way.
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 2)
                {
                    break;
                }
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            // Each pass after the first second calls GetdeviceName, which sends a name query and
            // waits, so the 10 s limit covers several queries.
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 10)
                {
                    noAck = true;
                    break;

                }
                if (elapsedTime.Seconds >= 1)
                {
                    string tempName = "";
                    // GetdeviceName rewrites cmdACK, so after the loop cmdACK describes the last
                    // name read.
                    cmdACK = GetdeviceName(deviceid, ref tempName);
                    if (cmdACK.responseStatus == DeviceCommandAck.OK)
                    {
                        if (String.Compare(tempName, devicename, true) == 0)
                        {
                            break;
                        }
                    }
                }
                Thread.Sleep(10);
            }
            // Read-backs that were OK but never matched become DEVICE_DATA_NOTSAVED.
            if (noAck == true)
            {
                if (cmdACK.responseStatus == DeviceCommandAck.OK)
                {
                    cmdACK.responseStatus = DeviceCommandAck.DEVICE_DATA_NOTSAVED;
                    return cmdACK;
                }
                return cmdACK;
            }
            // The local name is set from devicename, the caller's text, not from the reply.
            if (cmdACK.responseStatus == DeviceCommandAck.OK)
            {
                if (deviceList.ContainsKey(deviceid) == true)
                {
                    deviceList[deviceid].Name = devicename;
                }
            }
            return cmdACK;

        }
        /// <summary>
        /// Asks a device for its name with "rfgsd&lt;id&gt;,1" and reads it from deviceList after
        /// the reply. Unlike the other queries, the ID goes into the command as given, without
        /// numeric conversion. DeviceName is set only when the ID is in deviceList.
        /// </summary>
        public AckResonse GetdeviceName(string id, ref string DeviceName)
        {
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = id;
            cmdACK.CMD = "rfgsd";
            DateTime prvTime = DateTime.Now;
            string cmd = "rfgsd" + id  + ",1" + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(260);
            prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 4)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            // The name reply releases this wait only for a device whose name is already known. A
            // device's first name reply is taken as discovery data and raises a new-device event
            // instead.
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 6)
                {
                    noAck = true;
                    break;
                }
            }
            if (noAck == true)
            {
                if (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                {
                    cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                }
                return cmdACK;
            }
            // The name comes from deviceList, where the name-reply handler stored it on the
            // raw-data thread.
            if (deviceList.ContainsKey(id) == true)
            {
                DeviceName = deviceList[id].Name;
            }
            return cmdACK;

        }
        /// <summary>
        /// Asks a device for its status with "rfgsd&lt;id&gt;,3". It waits for the CR
        /// acknowledgement (5 s), then for the status reply (until the seconds part exceeds 6),
        /// which stores DeviceStatus on the device and sets setLogModeStatus. The outputs are
        /// copied from deviceList even after a timeout, so they can be the last stored values.
        /// </summary>
        public AckResonse ExecuteGetSlaveDataCMD(string slaveDeviceID, ref DeviceStatusFormat devicestatus, ref string firmwareVersion)
        {
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = slaveDeviceID;
            cmdACK.CMD = "rfgsd";
            int devid;
            devid = Convert.ToInt32(slaveDeviceID);
            string cmd = "rfgsd" + devid.ToString() + ",3" + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogModeStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(160);
            DateTime prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 5)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                return cmdACK;
            }
            prvTime = DateTime.Now;
            bool noAck = false;
            // Also stops early if a later reply turns cmdACK to an error while waiting.
            while (setLogModeStatus == ResponseStatus.RESPONSE_PENDING && cmdACK.responseStatus == DeviceCommandAck.OK)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds > 6)
                {
                    noAck = true;
                    break;
                }
                Thread.Sleep(1);
            }
            if (noAck == true)
            {
                if (setLogModeStatus == ResponseStatus.RESPONSE_PENDING)
                {
                    cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                }
            }
            // An ID not in deviceList leaves both outputs as the caller passed them.
            if (deviceList.ContainsKey(slaveDeviceID) == true)
            {
                devicestatus = deviceList[slaveDeviceID].DeviceStatus;
                firmwareVersion = deviceList[slaveDeviceID].FirmwareVersion;
            }
            return cmdACK;
        }
        /// <summary>
        /// Clears a device's stored log with "rfscl&lt;id&gt;" and waits for both acknowledgements.
        /// It then reads status from the first second up to 15 s until logUsed is 0. Returns true
        /// on confirmation; returns false on any failed stage or when the log is never seen empty.
        /// </summary>
        public bool ExecuteSetClearLogDataCMD(string setClrLogDataCmd,ref AckResonse ack)
        {
            bool status = true;        
            cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            cmdACK.deviceid = setClrLogDataCmd;
            cmdACK.CMD = "rfscl";
            int devid;
            devid = Convert.ToInt32(setClrLogDataCmd);
            string cmd = "rfscl" + devid.ToString() + DeviceCommand.CR;
            CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
            setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
            ExecuteDeviceCommand(cmd);
            WaitForMS(160);
            DateTime prvTime = DateTime.Now;
            while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 5)
                {
                    break;
                }
                Thread.Sleep(1);
            }
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                ack = cmdACK;
                return false;
            }
           
            prvTime = DateTime.Now;
            bool noAck = false;
            while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds >= 6)
                {
                    noAck = true;
                    break;
                }
                Thread.Sleep(1);
            }
            // A timeout fails the call only when the flag is still pending; otherwise the status
            // check below decides.
            if (noAck == true)
            {
                if (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                {
                    ack.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                    return false;
                }
            }

            // Checked again because the device acknowledgement can carry an error status into
            // cmdACK.
            if (cmdACK.responseStatus != DeviceCommandAck.OK)
            {
                ack = cmdACK;
                return false;
            }

            // ack is set here, before the read-back; the read-back then works only on cmdACK and
            // the return value.
            ack = cmdACK;

            prvTime = DateTime.Now;
            noAck = false;
            DeviceStatusFormat devStatus = new DeviceStatusFormat();
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds >= 15)
                {
                    noAck = true;
                    break;
                }
                if (elapsedTime.Seconds >= 1)
                {
                    string strFirmwareVersion = "";

                    cmdACK = ExecuteGetSlaveDataCMD(setClrLogDataCmd,ref devStatus,ref strFirmwareVersion);
                    if (cmdACK.responseStatus == DeviceCommandAck.OK)
                    {
                        // A logUsed of 0 in the read-back confirms the clear.
                        if (devStatus.logUsed == 0)
                        {
                            break;
                        }
                    }
                }
                Thread.Sleep(10);
            }
            if (noAck == true)
            {
                if (cmdACK.responseStatus == DeviceCommandAck.OK)
                {
                    cmdACK.responseStatus = DeviceCommandAck.DEVICE_DATA_NOTSAVED;
                }
                return false;
            }
            
            return status;
        }
          /// <summary>
          /// Public setters and getters for the reply flags, so code outside this class can release
          /// or inspect the waits that poll them.
          /// </summary>
          public void SetLogSettingRspStatus(ResponseStatus cmdResponseStatus)
        {
            setLogSettingsStatus = cmdResponseStatus;
        }
        public void SetLogModeRspStatus(ResponseStatus cmdResponseStatus)
        {
            setLogModeStatus = cmdResponseStatus;
        }
        public void SetClrLogDataRspStatus(ResponseStatus cmdResponseStatus)
        {
            setClrLogDataStatus = cmdResponseStatus;
        }
        public ResponseStatus GetSetClrLogDataRspStatus()
        {
            return setClrLogDataStatus;
        }
        public void SetSlaveDataRspStatus(ResponseStatus cmdResponseStatus)
        {
            getSlaveDataSatus = cmdResponseStatus;
        }
        public ResponseStatus GetSlaveDataRspStatus()
        {
            return getSlaveDataSatus;
        }

        /// <summary>
        /// Shuts everything down. It clears the download and upgrade flags, which makes a running
        /// upgrade return at its next check, flags all loops to stop, sends "rfsm2" while the port
        /// is still open, closes the port, empties deviceList and joins the threads. Exceptions are
        /// swallowed, so a failure leaves the later steps undone.
        /// </summary>
        public void ReleaseAllDevices()
        {
            try
            {
                blnBulkDataTransferIsinProgress = false;
                DeviceUpGradeIsinProgress = false;
                StopBulkdataParsing();
                monitorThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                powerOffDevice();
                serialPort.Close();
                deviceList.Clear();
                // StopThread joins with no timeout, so this returns only after every worker loop
                // has seen its flag.
                StopThread();
            }
            catch (Exception)
            {

            }
            
        }
        /// <summary>
        /// Blocks the caller for about sec + 1 seconds; see WaitFor.
        /// </summary>
        public void Wait(int sec)
        {
            WaitFor(sec);
        }
        /// <summary>
        /// Read by the raw-data thread to decide how often it sleeps.
        /// </summary>
        public void setLiveDataonOff(bool onoff)
        {
            LiveDatOn = onoff;
        }
      
        private bool ExecuteDeviceSerialNumberCmd(int deviceSequenceNumber)
        {
            bool status = true;
            return status;
        }


        private bool ExecuteDeviceCommand(byte[] deviceCMD)
        {
            DateTime prvTime = DateTime.Now;
            while (responseStatus == ResponseStatus.RESPONSE_PENDING)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds > 20)
                {
                    break;
                }
            }
            try
            {
                serialPort.Write(deviceCMD, 0, deviceCMD.Length);
                responseStatus = ResponseStatus.RESPONSE_PENDING;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// All command strings go through here. It writes only while the port is open: a closed
        /// port is not an error, nothing is written and true comes back. False means the write
        /// threw.
        /// </summary>
        private bool ExecuteDeviceCommand(string deviceCMD)
        {
            // Serialises writes from the callers, the monitor and the watchdog, so two commands
            // never interleave on the wire.
            lock(_DeviceCmdobject)
            {
                try
                {
                    if (serialPort.IsOpen == true)
                    {
                        // Writing chars encodes them with the port's Encoding.
                        serialPort.Write(deviceCMD.ToCharArray(), 0, deviceCMD.Length);
                        // Marks a reply as awaited; the data handler clears the mark on the next
                        // read.
                        responseStatus = ResponseStatus.RESPONSE_PENDING;
                        AddDiagnosticLogs(deviceCMD);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Busy-waits in 1 ms sleeps until the seconds part of the elapsed time exceeds sec, so
        /// WaitFor(1) lasts about 2 s. The seconds part never exceeds 59, so only values below 59
        /// end the loop.
        /// </summary>
        private void WaitFor(int sec)
        {
            DateTime prvTime = DateTime.Now;
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Seconds > sec)
                {
                    break;
                }
                Thread.Sleep(1);
            }

        }
        /// <summary>
        /// Same pattern on the milliseconds part, so WaitForMS(160) lasts a little over 160 ms. The
        /// milliseconds part never exceeds 999, so only values below 999 end the loop; the callers
        /// pass 40 to 320.
        /// </summary>
        private void WaitForMS(int msec)
        {
            DateTime prvTime = DateTime.Now;
            while (true)
            {
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime - prvTime;
                if (elapsedTime.Milliseconds > msec)
                {
                    break;
                }
                Thread.Sleep(1);
            }

        }
        /// <summary>
        /// "rfdog&lt;sec&gt;" plus CR. Discovery, validation and the watchdog thread all pass 30.
        /// </summary>
        private void ExecuteRFDOG(int sec)
        {
            string cmd = "rfdog" + sec.ToString() + DeviceCommand.CR;
            ExecuteDeviceCommand(cmd);
        }
        /// <summary>
        /// Body of rawDataProcessThread and the only consumer of DeviceRawDataQ. Each chunk becomes
        /// zero or more DeviceData entries. Download entries (blnIsBulkData 1 or 2) are counted and
        /// tagged for progress; the rest go straight to ProcessDeviceData. After each pass it
        /// checks that the adapter's port still exists. It ends on the abort flag, on an abnormal
        /// download end, or when the port disappears.
        /// </summary>
        private void ThreadRawData()
        {
            DeviceRawData raw = new DeviceRawData();
            int cnt = DeviceRawDataQ.Count();
            int counter = 0;
            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ACTIVE;
            // Made once per thread start and reused for every chunk.
            DeviceRawDataProcessor DeviceRawDataProcUnit = new DeviceRawDataProcessor();
            bool chkflag = false;
            bool chkRadioupgrade = false;
            uint cntBulkData = 0;
            int bulkDatacounter = 0;
            while (true)
            {
                if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                {
                    return;
                }
                try
                {
                    if (DeviceRawDataQ.Count() > 0)
                    {
                        lock (DeviceRawDataQ)
                            raw = DeviceRawDataQ.Dequeue();
                        Queue<DeviceData> devDatQ = new Queue<DeviceData>();
                        // Fills devDatQ with the entries found in this chunk.
                        DeviceRawDataProcUnit.Process(raw, ref devDatQ);
                        while (devDatQ.Count > 0)
                        {
                            DeviceData data = devDatQ.Dequeue();
                            // For type 1 entries during a download, the parsing thread is started
                            // if not already running, and a progress entry may go out. The entry
                            // itself is then processed either way.
                            if (data.blnIsBulkData == 1)
                            {
                                try
                                {
                                    if (blnBulkDataTransferIsinProgress == true)
                                    {
                                        chkflag = false;
                                        startBulkDataParsingThread();
                                        // Progress pacing. Each stored packet resets
                                        // bulkDatacounter to 0 and then steps it to 1, so the type
                                        // 1 entries after it see 1, 2, 3 and so on. Entries seeing
                                        // 10, 20 and 30 send a progress entry with numberOfDevice
                                        // 1, 2 and 3. Past 30 the counter wraps to 0, which fires
                                        // once more with 0.
                                        if (((bulkDatacounter % 10) == 0) || (bulkDatacounter == 0))
                                        {
                                            DeviceData sdata = new DeviceData();
                                            sdata.ResponseType = DeviceResponse.RESPONSE_BULKDATA;
                                            // The running byte count of stored packets travels in
                                            // serialNumber, and dongleID carries 7000 in place of
                                            // an adapter number.
                                            sdata.serialNumber = cntBulkData.ToString();
                                            sdata.dongleID = 7000;
                                            sdata.numberOfDevice = (byte)(bulkDatacounter / 10);
                                            sdata.isValidResponse = true;
                                            ProcessDeviceData(sdata);
                                            if (bulkDatacounter > 30)
                                            {
                                                bulkDatacounter = 0;
                                            }
                                        }
                                        bulkDatacounter++;
                                        if (bulkDatacounter > 30)
                                        {
                                            bulkDatacounter = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Outside a download, both counters restart from 0.
                                        cntBulkData = 0;
                                        bulkDatacounter = 0;
                                    }
                                }
                                catch (Exception)
                                { 
                                    // Any failure here sends the same entry the parsing thread
                                    // sends when it finishes: RESPONSE_BULKDATA with dongleID
                                    // 1000.
                                    DeviceData ddata = new DeviceData();
                                    ddata.ResponseType = DeviceResponse.RESPONSE_BULKDATA;
                                    ddata.isValidResponse = true;
                                    ddata.dongleID = 1000;
                                    ProcessDeviceData(ddata);
                                }
                                ProcessDeviceData(data);
                            }
                            else
                            if (data.blnIsBulkData == 2)
                            {
                                try
                                {
                                    // Type 2 entries are stored download packets; the first one
                                    // marks the download as running.
                                    blnBulkDataTransferIsinProgress = true;
                                    // A target ID not in deviceList throws here, and the catch
                                    // below drops the packet without notice.
                                    deviceList[deviceID_forBylkData].StoreBulkData(data.bulkDataPacket);
                                    bulkDatacounter = 0;
                                    // chkflag is false on the first packet of a download, so that
                                    // packet goes out first with dongleID 5000, and the byte count
                                    // restarts at 0.
                                    if (chkflag == false)
                                    {
                                        try
                                        {
                                            // Requests away mode with the continuous flag through
                                            // Hibernation, the Windows SetThreadExecutionState
                                            // setting; a failure is ignored.
                                            Hibernation.SetThreadExecutionState(Hibernation.ES_AWAYMODE_REQUIRED | Hibernation.ES_CONTINUOUS);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        cntBulkData = 0;
                                        chkflag = true;
                                        data.dongleID = 5000;
                                        ProcessDeviceData(data);
                                    }
                                    cntBulkData = cntBulkData + (uint)data.bulkDataPacket.Length;
                                    // The counter was just set to 0, so this test passes for every
                                    // packet: each one re-arms chkflag, copies the running byte
                                    // count into serialNumber and then goes out once with dongleID
                                    // 6000. Example: two 64-byte packets give 5000, then 6000 with
                                    // "64", then 6000 with "128".
                                    if ((bulkDatacounter % 100) == 0)
                                    {
                                        chkflag = false;
                                        data.serialNumber = cntBulkData.ToString();
                                        if (bulkDatacounter >= 500)
                                        {
                                            bulkDatacounter = 0;
                                        }
                                    }
                                    bulkDatacounter++;
                                    if (bulkDatacounter >= 500)
                                    {
                                        bulkDatacounter = 0;
                                    }
                                    if(chkflag == false)
                                    {
                                        chkflag = true;
                                        data.dongleID = 6000;
                                        ProcessDeviceData(data);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            { 
                                ProcessDeviceData(data); 
                            }

                        }
                        // After a processed chunk, the thread sleeps 1 ms only while live data is
                        // off.
                        if (LiveDatOn == false)
                        {
                            System.Threading.Thread.Sleep(1);
                        }
                    }
                    else
                    {
                        // Idle pacing: with live data on, one 1 ms sleep per 50 empty passes; with
                        // it off, a sleep on every empty pass.
                        counter++;
                        if (counter >= 50 && LiveDatOn == true)
                        {
                            counter = 0;
                            System.Threading.Thread.Sleep(1);
                        }
                        else if (LiveDatOn == false)
                        {
                            System.Threading.Thread.Sleep(1);
                        }
                        if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                        {
                            break;
                        }
                    }
                    // A download whose device was reported lost hands over to the parsing thread,
                    // which reports the outcome, and this loop ends. Replies are not processed
                    // again until the raw-data thread is restarted.
                    if ((blnBlkDataTransferisAbortedAbnormally == true) && (blnBulkDataTransferIsinProgress == true))
                    {
                        startBulkDataParsingThread();
                        break;
                    }
                }
                catch (Exception)
                {

                }
                // chkRadioupgrade is reset after a successful check, so the port check runs once
                // per pass.
                if (chkRadioupgrade == false)
                {
                    chkRadioupgrade = true;
                    // CheckDongleRemoved returns false only when the port name is gone from the
                    // system list. Then the discovery wait is released, a running upgrade is told
                    // to stop, ErrorEvent reports ERR_CMD_DONGLE_REMOVED and the loop ends.
                    if (CheckDongleRemoved(portName) == false)
                    {
                        deviceDiscoverStatus = ResponseStatus.RESPONSE_SUCCESS;
                        ErrorInfo errorInfo = new ErrorInfo();
                        errorInfo.errCode = ErrorCode.ERR_CMD_DONGLE_REMOVED;
                        // Counted from 1 for the user: dongleID 0 gives "PC Adapter-1  is
                        // Removed".
                        errorInfo.Errmsg = "PC Adapter-" + (dongleID + 1) + "  is Removed";
                        errorInfo.DongleID = dongleID;
                        DeviceUpGradeIsinProgress = false;

                        if (null != ErrorEvent)
                        {
                            ErrorEvent(this, new DataEventArgs(errorInfo));
                        }
                        break;
                    }
                    chkRadioupgrade = false;
                }

            }
        }
        /// <summary>
        /// Returns true while portName appears in SerialPort.GetPortNames, compared
        /// case-sensitively, and also when the listing throws. Returns false only when the list was
        /// read and the name is missing.
        /// </summary>
        private bool CheckDongleRemoved(string portName)
        {
            bool result = false;
            try
            {
                string[] portnames = System.IO.Ports.SerialPort.GetPortNames();
                for (int cnt = 0; cnt < portnames.Count(); cnt++)
                {
                    if (portnames[cnt].Equals(portName))
                    {
                        result = true;
                        return true;
                    }
                    Thread.Sleep(1);
                }
            }
            catch (Exception)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Body of deviceDataProcessThread.
        /// </summary>
        private void ThreadRetrieveDeviceData()
        {
            MonitorDeviceData();
        }
        /// <summary>
        /// Body of BulkDataParsingThread. It parses the download target's stored packets, checks
        /// for data loss and ends the download with a RESPONSE_BULKDATA entry tagged 1000. Then it
        /// reports one of three outcomes. Loss with abort gives
        /// RESPONSE_TERMINATE_BULKDATA_DEVICELOST on DataDownloadEvent. Loss alone gives
        /// RESPONSE_TERMINATE_BULKDATA. Abort alone gives RESPONSE_SLAVE_LOST on
        /// deviceCommandEvent. Both outcomes with abort clear deviceList.
        /// </summary>
        private void ThreadBulKdataParsing()
        {
            bool dataloss = false;
            if (deviceList.ContainsKey(deviceID_forBylkData) == true)
            {

                deviceList[deviceID_forBylkData].ParaseBulkData();
                dataloss = deviceList[deviceID_forBylkData].CheckDataloss();
            }
            // Cleared before the end entry goes out, so reply handling and GetDeviceList see the
            // download as finished.
            blnBulkDataTransferIsinProgress = false;
            DeviceData data = new DeviceData();
            data.ResponseType = DeviceResponse.RESPONSE_BULKDATA;
            data.dongleID = 1000;
            data.isValidResponse = true;
            ProcessDeviceData(data);
            WaitForMS(160);
            // A transfer with no loss and no abort stops here, with only the end entry sent.
            if ((blnBlkDataTransferisAbortedAbnormally == true) || (dataloss == true))
            {
                DeviceData datax = new DeviceData();
                datax.deviceID = deviceID_forBylkData;
                // Each outcome event is raised only on the active adapter, but the flag and list
                // changes happen either way.
                if ((dataloss == true) && (blnBlkDataTransferisAbortedAbnormally == true))
                {
                    deviceList.Clear();
                    datax.ResponseType = DeviceResponse.RESPONSE_TERMINATE_BULKDATA_DEVICELOST;
                    if (MivatecConstants.activeDongleID == dongleID)
                    {
                        if (null != DataDownloadEvent)
                        {
                            DataDownloadEvent(this, new DataEventArgs(datax));
                        }
                    }
                    return;
                }
                if (blnBlkDataTransferisAbortedAbnormally != true)
                {
                    if (dataloss == true)
                    {
                        blnBlkDataTransferisAbortedAbnormally = false;
                        datax.ResponseType = DeviceResponse.RESPONSE_TERMINATE_BULKDATA;
                        if (MivatecConstants.activeDongleID == dongleID)
                        {
                            if (null != DataDownloadEvent)
                            {
                                DataDownloadEvent(this, new DataEventArgs(datax));
                            }
                        }
                        return;
                    }
                }
                if ((blnBlkDataTransferisAbortedAbnormally == true) && (dataloss == false))
                {
                    blnBlkDataTransferisAbortedAbnormally = false;
                    deviceList.Clear();
                    datax.ResponseType = DeviceResponse.RESPONSE_SLAVE_LOST;
                    if (MivatecConstants.activeDongleID == dongleID)
                    {
                        if (null != deviceCommandEvent)
                        {
                            deviceCommandEvent(this, new DataEventArgs(datax));
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Applies one reply entry to this instance's state and raises its events. It runs on the
        /// raw-data thread, and on the parsing thread for the end-of-download entry. Entries marked
        /// invalid are dropped with false; every other type, handled or not, returns true.
        /// </summary>
        private bool ProcessDeviceData(DeviceData deviceData)
        {
            if (deviceData.isValidResponse == false)
            {
                return false;
            }
            switch (deviceData.ResponseType)
            {
                case DeviceResponse.RESPONSE_DEVICEDISCOVERY_START:
                    {
                        deviceData.dongleID = dongleID;
                        // A discovery start re-enables live-data and loss handling after
                        // ResetDevicess.
                        bDeviceRediscoveryInitiated = false;
                        if (null != deviceCommandEvent)
                        {
                            deviceCommandEvent(this, new DataEventArgs(deviceData));
                        }
                        AddDiagnosticLogs(deviceData.DiagnosticData);
                    }
                    break;
                case DeviceResponse.RESPONSE_DEVICEDISCOVERY_COMPLETED:
                    {
                        deviceData.dongleID = dongleID;
                        InitialNumberOfDeviceFound = deviceData.numberOfDevice;
                        // With no devices found, the raw-data thread is flagged to stop and the
                        // port is closed. deviceDiscoverStatus is still set below, so
                        // InitiateDeviceDiscovery's wait ends.
                        if (InitialNumberOfDeviceFound == 0)
                        {
                            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                            serialPort.Close();
                        }
                        if (null != deviceCommandEvent)
                        {
                            deviceCommandEvent(this, new DataEventArgs(deviceData));
                        }
                        deviceDiscoverStatus = ResponseStatus.RESPONSE_SUCCESS;
                        AddDiagnosticLogs(deviceData.DiagnosticData);
                    }
                    break;
                // Live data from an unknown ID registers the device with unknown type, name and
                // model, using the ID as name and serial number until the monitor's queries fill
                // them in. The device is also queued for those queries.
                case DeviceResponse.RESPONSE_LIVEDATA:
                    {
                        // During rediscovery, the entry is stamped and discarded.
                        if (bDeviceRediscoveryInitiated == true)
                        {
                            deviceData.dongleID = dongleID;
                            return true;
                        }
                        deviceData.dongleID = dongleID;
                        if ((deviceData.isValidResponse == true) && (deviceData.deviceID != null))
                        {
                            if (deviceList.ContainsKey(deviceData.deviceID) == false)
                            {
                                Device tmpDevice = new Device(deviceData.deviceID, dongleID);
                                tmpDevice.PairedStatus = true;
                                tmpDevice.DeviceType = DeviceModuleType.DEVICE_TYPE_UNKNOWN;
                                tmpDevice.DeviceNameStatus = DeviceModuleType.DEVICE_TYPE_UNKNOWN;
                                tmpDevice.ModuleType = DeviceModuleType.DEVICE_TYPE_UNKNOWN;
                                tmpDevice.Name = deviceData.deviceID;
                                tmpDevice.SerialNumber = deviceData.deviceID;
                                deviceData.newDevice = true;
                                deviceList.Add(deviceData.deviceID, tmpDevice);
                                tmpDeviceIdList.Enqueue(deviceData.deviceID);
                                if (MivatecConstants.activeDongleID == dongleID)
                                {
                                    if (null != LiveDataEvent)
                                    {
                                        LiveDataEvent(this, new DataEventArgs(deviceData));
                                    }
                                }
                            }
                            else
                            {
                                Device tmpDevice = deviceList[deviceData.deviceID];
                                if (MivatecConstants.activeDongleID == dongleID)
                                {
                                    deviceData.newDevice = false;
                                    // Live data is flagged hidden while an upgrade or a download
                                    // is running.
                                    if ((DeviceUpGradeIsinProgress == true) || (blnBulkDataTransferIsinProgress == true))
                                    {
                                        deviceData.HideinStatus = true;
                                    }
                                    else
                                    {
                                        deviceData.HideinStatus = false;
                                    }
                                    if (null != LiveDataEvent)
                                    {
                                        LiveDataEvent(this, new DataEventArgs(deviceData));
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Loss report, ignored during rediscovery. A known device is marked unpaired and
                // removed, except while any download runs; then it stays and the abnormal-abort
                // flag is set so the parsing thread can report it. The discovered count drops by
                // one but never below 0.
                case DeviceResponse.RESPONSE_SLAVE_LOST:
                    {
                        if (bDeviceRediscoveryInitiated == true)
                        {
                            deviceData.dongleID = dongleID;
                            return true;
                        }
                        if (deviceData.isValidResponse == true)
                        {
                            if (deviceList.ContainsKey(deviceData.deviceID))
                            {
                                Device foundDevice = deviceList[deviceData.deviceID];
                                foundDevice.PairedStatus = false;
                                if (blnBulkDataTransferIsinProgress == false)
                                {
                                    deviceList.Remove(deviceData.deviceID);
                                }
                                else
                                {
                                    blnBlkDataTransferisAbortedAbnormally = true;
                                }
                            }
                            InitialNumberOfDeviceFound--;
                            if (InitialNumberOfDeviceFound <= 0)
                            {
                                InitialNumberOfDeviceFound = 0;
                            }
                            // No loss event is raised during an upgrade or an aborted download;
                            // ThreadBulKdataParsing reports the latter.
                            if (MivatecConstants.activeDongleID == dongleID
                                && DeviceUpGradeIsinProgress == false
                                && blnBlkDataTransferisAbortedAbnormally == false
                              )
                            {
                                if (null != deviceCommandEvent)
                                {
                                    deviceCommandEvent(this, new DataEventArgs(deviceData));
                                }
                            }

                            // Losing the last device outside a download stops all three loops and
                            // closes the port; a new discovery is then needed.
                            if ((InitialNumberOfDeviceFound == 0)
                              && (deviceList.Count() == 0)
                              && (blnBulkDataTransferIsinProgress == false)
                              )
                            {
                                InitialNumberOfDeviceFound = 0;
                                monitorThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                serialPort.Close();
                               
                            }
                        }
                        AddDiagnosticLogs(deviceData.DiagnosticData);
                    }
                    break;
                // Type reply. Only the first one for a device whose type is still unknown is
                // applied; later ones are only logged.
                case DeviceResponse.RESPONSE_DEVICE_ID:
                    {
                        if (deviceList.ContainsKey(deviceData.deviceID))
                        {
                            Device device = deviceList[deviceData.deviceID];
                            if (device.DeviceType == DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                            {
                                // serialNumber holds "<serial>,<firmware>"; without a comma, only
                                // the serial is taken.
                                string[] serialfw = deviceData.serialNumber.Split(new char[] { ',' });
                                device.SerialNumber = serialfw[0];
                                if (serialfw.Count() >= 2)
                                {
                                    device.FirmwareVersion = serialfw[1];
                                }
                                device.ModuleType =  DeviceModuleType.DEVICE_TYPE_KNOWN;
                                int type = -1;
                                // The first DEVICELIST entry that is contained in the serial, or
                                // equals it ignoring case and surrounding spaces, gives the type
                                // index and replaces the stored serial. Example: entry "ABC" and
                                // serial "ABC-123" give the index of "ABC" and the serial "ABC".
                                for (int cnt = 0; cnt < MivatecConstants.DEVICELIST.Count(); cnt++)
                                {
                                    string temp = MivatecConstants.DEVICELIST[cnt];
                                    int compareResult = String.Compare(temp.Trim(), device.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase);
                                    if (serialfw[0].Contains(temp) || compareResult == 0)
                                    {
                                        type = cnt;
                                        device.SerialNumber = temp;
                                        break;
                                    }
                                }
                                DeviceModuleType devType;
                                // The index is cast straight to DeviceModuleType, so the order of
                                // MivatecConstants.DEVICELIST must line up with the enum values.
                                // With no match (-1) or any other value, ModuleType stays
                                // DEVICE_TYPE_KNOWN.
                                devType = (DeviceModuleType)type;
                                switch (devType)
                                {
                                    case DeviceModuleType.SELMETRA3000:
                                        device.ModuleType = DeviceModuleType.SELMETRA3000;
                                        break;
                                    case DeviceModuleType.FLUKET3000:
                                        device.ModuleType = DeviceModuleType.FLUKET3000;
                                        break;
                                    case DeviceModuleType.FLUKEV3000:
                                        device.ModuleType = DeviceModuleType.FLUKEV3000;
                                        break;
                                    case DeviceModuleType.FLUKEA3000:
                                        device.ModuleType = DeviceModuleType.FLUKEA3000;
                                        break;
                                    case DeviceModuleType.FLUKEI3000:
                                        device.ModuleType = DeviceModuleType.FLUKEI3000;
                                        break;
                                }

                                // Retyped as RESPONSE_NEW_DEVICE before it is raised as updated
                                // device info.
                                device.DeviceType = DeviceModuleType.DEVICE_TYPE_KNOWN;
                                deviceData.ResponseType = DeviceResponse.RESPONSE_NEW_DEVICE;
                                deviceData.newDevice = true;
                                if (MivatecConstants.activeDongleID == dongleID)
                                {
                                    if (null != deviceCommandEvent)
                                    {
                                        deviceCommandEvent(this, new DataEventArgs(deviceData));
                                    }
                                }
                            }
                        }
                        AddDiagnosticLogs(deviceData.DiagnosticData);
                    }
                    break;
                // Radio fragment acknowledgement. Its text goes into the fragment ack that
                // UpgradeDeviceRadio waits on after every packet, and CR_ResponseFlag is released.
                case DeviceResponse.RESPONSE_RADIO_NEXTFRAGMENT:
                    cmdACKRadioUpgrademep.deviceid = deviceData.serialNumber;
                    cmdACKRadioUpgrademep.responseStatus = DeviceCommandAck.OK;
                    CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Radio update-done reply, waited on after the final "RFFRU" command; its text
                // carries the result parsed there.
                case DeviceResponse.RESPONSE_RADIO_UPDATEDONE:
                    cmdACKRadioUpgrade.deviceid = deviceData.serialNumber;
                    cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.OK;
                    CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Name reply. The first one for a device marks its name known and raises a
                // new-device event. Later ones only update Name and release setLogSettingsStatus,
                // which GetdeviceName waits on.
                case DeviceResponse.RESPONSE_DEVICE_NAME:
                    if (deviceList.ContainsKey(deviceData.deviceID))
                    {
                        Device device = deviceList[deviceData.deviceID];
                        if (device.DeviceNameStatus == DeviceModuleType.DEVICE_TYPE_UNKNOWN)
                        {
                            device.DeviceNameStatus = DeviceModuleType.DEVICE_TYPE_KNOWN;
                            device.Name = deviceData.serialNumber;
                            deviceData.ResponseType = DeviceResponse.RESPONSE_NEW_DEVICE;
                            deviceData.newDevice = true;
                            if (MivatecConstants.activeDongleID == dongleID)
                            {
                                if (null != deviceCommandEvent)
                                {
                                    deviceCommandEvent(this, new DataEventArgs(deviceData));
                                }
                            }
                        }
                        else
                        {
                            device.Name = deviceData.serialNumber;
                            setLogSettingsStatus = ResponseStatus.RESPONSE_SUCCESS;
                        }
                    }
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Stores the first comma field, with carriage returns removed, as the device's
                // radio version. The flag is released even for unknown IDs, so
                // ExecuteSlaveRadioVerCmd stops waiting either way.
                case DeviceResponse.RESPONSE_SLAVE_RADIO_VERSION:
                    if (deviceList.ContainsKey(deviceData.deviceID))
                    {
                        Device device = deviceList[deviceData.deviceID];
                        string[] PCradioVersion = deviceData.serialNumber.Split(new char[] { ',' });
                        string PCradioVersionx = PCradioVersion[0].Replace("0\r","");
                        PCradioVersionx = PCradioVersion[0].Replace("\r", "");
                        device.DeviceRadioVersion(PCradioVersionx);
                    }
                    setLogSettingsStatus = ResponseStatus.RESPONSE_SUCCESS;
                    break;
                // Status reply: stored on the device and retyped as new-device info, though no
                // event is raised here. setLogModeStatus is released whatever the ID.
                case DeviceResponse.RESPONSE_DEVICE_STATUS:
                    if (deviceList.ContainsKey(deviceData.deviceID) == true)
                    {
                        Device devStat = deviceList[deviceData.deviceID];
                        devStat.DeviceStatus = deviceData.deviceStatus;
                        deviceData.ResponseType = DeviceResponse.RESPONSE_NEW_DEVICE;
                        deviceData.newDevice = true;
                    }
                    setLogModeStatus = ResponseStatus.RESPONSE_SUCCESS;
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Device acknowledgement. When cmdACK.deviceid is set, the reply's ID must be a
                // substring of it to count; when no ID is set, any acknowledgement is taken.
                case DeviceResponse.RESPONSE_DEVICE_CMD_ACK:
                    if (cmdACK.deviceid != null)
                    {
                        if (cmdACK.deviceid.Contains(deviceData.deviceID) == true)
                        {
                            cmdACK.responseStatus = deviceData.CMDAck;
                            setLogSettingsStatus = ResponseStatus.RESPONSE_SUCCESS;
                        }
                    }
                    else
                    {
                        cmdACK.responseStatus = deviceData.CMDAck;
                        setLogSettingsStatus = ResponseStatus.RESPONSE_SUCCESS;
                    }
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // CR acknowledgement. Its status always goes into cmdACK, and each of the three
                // checks below can act on the same reply: matching cmdACK.CMD releases
                // CR_ResponseFlag, matching the adapter flash step fills that ack, and "id"
                // carries the adapter's identity.
                case DeviceResponse.RESPONSE_DEVICE_CMD_CR_ACK:
                    cmdACK.responseStatus = deviceData.CMDAck;

                    if (String.Compare(cmdACK.CMD, deviceData.deviceID, true) == 0)
                    {
                        CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    }
                    if (String.Compare(cmdACKPCAdapterUpgrade.CMD, deviceData.deviceID, true) == 0)
                    {
                        CR_PCAdapterFlag = ResponseStatus.RESPONSE_SUCCESS;
                        cmdACKPCAdapterUpgrade.deviceid = deviceData.serialNumber;
                        cmdACKPCAdapterUpgrade.responseStatus = deviceData.CMDAck;
                    }
                    if (String.Compare("id", deviceData.deviceID, true) == 0)
                    {
                        try
                        {
                            // Field 3 of the colon-split text, then its comma fields, give ID and
                            // version. Example: "a:b:c:ABC,1.2" gives ID "ABC". Fewer fields throw
                            // and are caught, leaving the cached values. The flag is released
                            // below either way, so GetPCAdapterID does not wait out its limit.
                            string[] PCadapterinfo = deviceData.serialNumber.Split(new char[] { ':' });
                            string PCadapterinfox = PCadapterinfo[3];
                            PCadapterinfo = PCadapterinfox.Split(new char[] { ',' });
                            PCAdapterID = PCadapterinfo[0];
                            PCAdapterID = PCAdapterID.Trim();
                            PCAdapterVersion = PCadapterinfo[1];
                            PCAdapterVersion.Trim();
                        }
                        catch (Exception){ }
                        CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    }
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Watchdog reply. It updates the watchdog ack, and also the flash ack or cmdACK
                // when their CMD matches the reply's ID.
                case DeviceResponse.RESPONSE_DEVICE_CMD_RFDOG:
                    if (String.Compare(RFDOGcmdACK.CMD, deviceData.deviceID, true) == 0)
                    {
                        RFDOGcmdACK.responseStatus = deviceData.CMDAck;
                    }
                    if (String.Compare(cmdACKPCAdapterUpgrade.CMD, deviceData.deviceID, true) == 0)
                    {
                        CR_PCAdapterFlag = ResponseStatus.RESPONSE_SUCCESS;
                        cmdACKPCAdapterUpgrade.deviceid = deviceData.serialNumber;
                        cmdACKPCAdapterUpgrade.responseStatus = deviceData.CMDAck;
                    }
                    if (String.Compare(cmdACK.CMD, deviceData.deviceID, true) == 0)
                    {
                        cmdACK.responseStatus = deviceData.CMDAck;
                        CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    }
                    AddDiagnosticLogs(deviceData.DiagnosticData);
                    break;
                // Forwarded as is, on the active adapter only.
                case DeviceResponse.RESPONSE_BULKDATA:
                    if (MivatecConstants.activeDongleID == dongleID)
                    {
                        if (null != DataDownloadEvent)
                        {
                            DataDownloadEvent(this, new DataEventArgs(deviceData));
                        }
                    }
                    break;
                // Acted on only while a download runs on the active adapter: forwarded, then
                // "rfsm2" is sent and the download is marked finished.
                case DeviceResponse.RESPONSE_TERMINATE_BULKDATA:
                    if (MivatecConstants.activeDongleID == dongleID)
                    {
                        if (blnBulkDataTransferIsinProgress == true)
                        {
                            if (null != DataDownloadEvent)
                            {
                                DataDownloadEvent(this, new DataEventArgs(deviceData));
                            }
                            powerOffDevice();
                            blnBulkDataTransferIsinProgress = false;
                        }
                    }
                    break;
                // The first comma field of the reading, trimmed, becomes the cached adapter radio
                // version that GetPCAdapterRadioVersion waits for.
                case DeviceResponse.RESPONSE_PCADAPTER_RADIO_VERSION:
                    string[] data = deviceData.MeterData.deviceMeterReading.Split(new char[] { ',' });
                    PCAdapterRadioVersion = data[0];
                    PCAdapterRadioVersion = PCAdapterRadioVersion.Trim();
                    CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                    break;
            }
            return true;
        }
        /// <summary>
        /// The start helpers share one rule: a new Thread is made only when none exists or the last
        /// one has Stopped, so a running loop is never doubled.
        /// </summary>
        private void startThreadRetrieveDeviceData()
        {
            if (deviceDataProcessThread == null ||
            (deviceDataProcessThread != null && deviceDataProcessThread.ThreadState == System.Threading.ThreadState.Stopped))
            {
                System.Threading.ThreadStart starter = new System.Threading.ThreadStart(ThreadRetrieveDeviceData);
                deviceDataProcessThread = new System.Threading.Thread(starter);
                deviceDataProcessThread.Start();
            }
        }
        private void startThreadRawdata()
        {
            if (rawDataProcessThread == null ||
            (rawDataProcessThread != null && rawDataProcessThread.ThreadState == System.Threading.ThreadState.Stopped))
            {
                System.Threading.ThreadStart starter = new System.Threading.ThreadStart(ThreadRawData);
                rawDataProcessThread = new System.Threading.Thread(starter);
                rawDataProcessThread.Start();
            }
        }
        /// <summary>
        /// Keeps the adapter's radio watchdog alive. It re-arms "rfdog30" every 10 s, or at the
        /// next pass after 2 s have gone by without an OK reply. Runs until watchDogThreadStatus is
        /// set to abort.
        /// </summary>
        private void ThreadWatachDOGpRoc()
        {
            DateTime prvTime = DateTime.Now;
            watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ACTIVE;
            // A fresh acknowledgement is made each time the thread starts, marked not received.
            RFDOGcmdACK = new AckResonse();
            RFDOGcmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
            bool refresh = false;
            // The reply handler copies a watchdog reply's status here when the reply's ID equals
            // "rfdog", ignoring case.
            RFDOGcmdACK.CMD = "rfdog";
            while (true)
            {
                if (watchDogThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                {
                    return;
                }
                DateTime currentTime = DateTime.Now;
                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                if (elapsedTime.Seconds >= 10 || refresh == true)
                {
                    prvTime = DateTime.Now;
                    RfwatchDogRefreshedtime = prvTime;
                    RFDOGcmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                    refresh = false;
                    try
                    {
                        ExecuteRFDOG(30);
                    }
                    catch (Exception)
                    {

                    }
                }
                else if ((elapsedTime.Seconds >= 2) && (DeviceCommandAck.OK != RFDOGcmdACK.responseStatus))
                {
                    refresh = true;
                }
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Same rule as the other start helpers; used by discovery and by adapter validation.
        /// </summary>
        private void StartWatchDogThread()
        {
            if (WatchDogThread == null ||
               (WatchDogThread != null && WatchDogThread.ThreadState == System.Threading.ThreadState.Stopped))
            {
                System.Threading.ThreadStart starter = new System.Threading.ThreadStart(ThreadWatachDOGpRoc);
                WatchDogThread = new System.Threading.Thread(starter);
                WatchDogThread.Start();
            }
        }
        private void startBulkDataParsingThread()
        {
            if (BulkDataParsingThread == null ||
            (BulkDataParsingThread != null && BulkDataParsingThread.ThreadState == System.Threading.ThreadState.Stopped))
            {
                System.Threading.ThreadStart starter = new System.Threading.ThreadStart(ThreadBulKdataParsing);
                BulkDataParsingThread = new System.Threading.Thread(starter);
                BulkDataParsingThread.Start();
            }
        }

        /// <summary>
        /// Flags all three loops to stop, then joins each live thread with no timeout and clears
        /// its field. The parsing thread has no flag, so its join waits until parsing returns.
        /// Exceptions are swallowed.
        /// </summary>
        private void StopThread()
        {
            try
            {
                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                monitorThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                if ((rawDataProcessThread != null) && (rawDataProcessThread.IsAlive == true))
                {
                    rawDataProcessThread.Join();
                    rawDataProcessThread = null;
                }
                if ((deviceDataProcessThread != null) && (deviceDataProcessThread.IsAlive == true))
                {
                    deviceDataProcessThread.Join();
                    deviceDataProcessThread = null;
                }
                if ((BulkDataParsingThread != null) && (BulkDataParsingThread.IsAlive == true))
                {
                    BulkDataParsingThread.Join();
                    BulkDataParsingThread = null;
                }
                if ((WatchDogThread != null) && (WatchDogThread.IsAlive == true))
                {
                    WatchDogThread.Join();
                    WatchDogThread = null;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Only while a download runs, tells each device to stop parsing. It works over a copy of
        /// the keys, so the list can change meanwhile.
        /// </summary>
        private void StopBulkdataParsing()
        {
            try
            {
                if (blnBulkDataTransferIsinProgress == true)
                {
                    List<string> deviceKeys = deviceList.Keys.ToList();
                    foreach (string name in deviceKeys)
                    {
                        if (deviceList.ContainsKey(name) == true)
                        {
                            Device ld = deviceList[name];
                            ld.StopBulkDataParsing();
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Stops the session. The watchdog is flagged first so it writes nothing more, and the
        /// count is zeroed so the monitor loop ends. Then parsing is stopped, "rfsm2" is sent while
        /// the port is still open, the threads are joined and the port is closed. deviceList is
        /// kept; ResetDevicess clears it afterwards.
        /// </summary>
        public void CleanUpdata()
        {
            try
            {
                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                InitialNumberOfDeviceFound = 0;
                StopBulkdataParsing();
                powerOffDevice();
                StopThread();
                serialPort.Close();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// If the old raw-data thread has not stopped yet, the helper starts nothing, and this flag
        /// keeps that thread running; a new thread sets the flag itself.
        /// </summary>
        private void startInternalThread()
        {
            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ACTIVE;
            startThreadRawdata();
        }
        /// <summary>
        /// Progress text for device upgrades, sent on the static ErrorEvent with
        /// ERR_CMD_MSG_DEVICEUPGRADE and 0 as sender.
        /// </summary>
        private void sendDeviceUpgradeMesage(string msg)
        {
            ErrorInfo errorInfo = new ErrorInfo();
            errorInfo.Errmsg = msg;
            errorInfo.errCode = ErrorCode.ERR_CMD_MSG_DEVICEUPGRADE;
            errorInfo.DongleID = dongleID;

            if (null != ErrorEvent)
            {
                ErrorEvent(0, new DataEventArgs(errorInfo));
            }
        }
        /// <summary>
        /// Same as above for adapter and radio upgrades, adding showHide and a message index. The
        /// callers use 1 for adapter upgrade success, 0 for most other final messages and the
        /// default 100 for progress.
        /// </summary>
        private void sendpcAdapterUpgradeMesage(string msg, bool pcadapter = false, int msgIndx = 100)
        {
           ErrorInfo errorInfo = new ErrorInfo();
            errorInfo.Errmsg = msg;
            errorInfo.errCode = ErrorCode.ERR_CMD_MSG_DEVICEUPGRADE;
            errorInfo.showHide = pcadapter;
            errorInfo.DongleID = dongleID;
            errorInfo.msgIndx = msgIndx;
            if (null != ErrorEvent)
            {
                ErrorEvent(0, new DataEventArgs(errorInfo));
            }
        }
        /// <summary>
        /// Flashes a device in five steps: erase ("rfmfe"), wait out ErasingFlash, write each image
        /// record ("rfmfw"), verify ("rfmfv") and poll for the result, then swap ("rfmfs") if
        /// verification passed. Each command uses the CR-then-acknowledgement handshake. An empty
        /// deviceList or a cleared DeviceUpGradeIsinProgress at a check point ends the call with
        /// DEVICE_DISCONNECTED. ackresponse is written on failure paths, and any exception gives
        /// false.
        /// </summary>
        public bool UpgradeDevice(string hexFilePath, string deviceid, ref AckResonse ackresponse,int UpgradeFileType)
        {
            Boolean status = true;
            DateTime prvTime;
            try
            {
                DeviceUpGradeIsinProgress = true;
                cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACK.deviceid = deviceid;
                int cnt = 0;
                // Erase is tried at most twice. OK moves on; an execution or syntax error retries
                // once; any other status, including no reply, fails at once.
                while (true)
                {
                    cmdACK.CMD = "rfmfe";
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                    string erase_cmd = "rfmfe" + Convert.ToInt32(deviceid).ToString() + DeviceCommand.CR;
                    ExecuteDeviceCommand(erase_cmd);
                    sendDeviceUpgradeMesage(" Erasing the memory in the attached module.");
                    WaitForMS(160);
                    prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 5)
                        {
                            break;
                        }
                        if ((DeviceUpGradeIsinProgress == false) || (deviceList.Count() == 0))
                        {
                            ackresponse = cmdACK;
                            ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                            DeviceUpGradeIsinProgress = false;
                        }
                        Thread.Sleep(1);
                    }
                    prvTime = DateTime.Now;
                    while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 5)
                        {
                            break;
                        }
                        if ((DeviceUpGradeIsinProgress == false) || (deviceList.Count() == 0))
                        {
                            ackresponse = cmdACK;
                            ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                            DeviceUpGradeIsinProgress = false;
                        }
                        Thread.Sleep(1);
                    }
                    if (cmdACK.responseStatus == DeviceCommandAck.OK)
                    {
                        break;
                    }
                    if (cmdACK.responseStatus == DeviceCommandAck.EXECUTION_ERR ||
                        cmdACK.responseStatus == DeviceCommandAck.SYNTAX_ERR)
                    {
                        if ((deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                        {
                            ackresponse = cmdACK;
                            ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                            DeviceUpGradeIsinProgress = false;
                            return false;
                        }
                        if (cnt >= 1)
                        {
                            ackresponse = cmdACK;
                            DeviceUpGradeIsinProgress = false;
                            return false;
                        }
                        cnt++;
                    }
                    else
                    {
                        DeviceUpGradeIsinProgress = false;
                        ackresponse = cmdACK;
                        return false;
                    }
                }
                DeviceStatusFormat devStatus = new DeviceStatusFormat();
                devStatus.Firmwarestate = FirmwareEnum.Unknown;
                cnt = 0;
                // Status is read until the device leaves ErasingFlash; after more than three
                // failed reads, the loop stops waiting.
                do
                {
                    if ((deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                    {
                        ackresponse = cmdACK;
                        ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                    Thread.Sleep(1);
                    string strFirmwareVersion = "";

                    cmdACK = ExecuteGetSlaveDataCMD(deviceid, ref devStatus,ref strFirmwareVersion);
                    WaitForMS(160);
                    if (cmdACK.responseStatus != DeviceCommandAck.OK)
                    {
                        cnt++;
                        if (cnt > 3)
                        {
                            break;
                        }
                    }
                } while (devStatus.Firmwarestate == FirmwareEnum.ErasingFlash);

                if ((deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                {
                    ackresponse = cmdACK;
                    ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                    DeviceUpGradeIsinProgress = false;
                    return false;
                }
                CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                string name = null;
                string strNewFirmwareData = "";
                // A positive file type reads the image from the NewFirmwareData element of an XML
                // package, and 0 or less reads the file as plain text. An XML package that cannot
                // be read gives INVALID_F3U_FILE.
                if (UpgradeFileType > 0)
                {
                    if (ReadSelmetraXmlFile(hexFilePath, ref strNewFirmwareData) == false)
                    {
                        ackresponse.responseStatus = DeviceCommandAck.INVALID_F3U_FILE;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                }
                else
                {
                    strNewFirmwareData = System.IO.File.ReadAllText(hexFilePath);
                }
                // Line breaks are removed and the text is split on ":", which marks each hex
                // record. Element 0 holds whatever came before the first ":", and is empty when
                // the file starts with it.
                strNewFirmwareData = strNewFirmwareData.Replace("\r", "");
                strNewFirmwareData = strNewFirmwareData.Replace("\n", "");
                string[] hexFiles = strNewFirmwareData.Split(new char[] { ':' });

                // Time estimate of 320 ms per element. Example: 1000 elements give 320000 ms, or
                // 320 s, shown as "5  Minutes 20 Seconds".
                uint CalculateTotalTimefortransfrInMS = (uint)hexFiles.Length * 320;
                uint ReamainingTime = CalculateTotalTimefortransfrInMS;
                ReamainingTime /= 1000;
                cnt = 0;
                uint retMin = ReamainingTime / 60;
                uint retSec = ReamainingTime % 60;
                string minSec = "";
                if (retMin > 0)
                {
                    minSec = retMin.ToString() + "  Minutes";
                }
                if (retSec > 0)
                {
                    minSec = minSec + " " + retSec.ToString() + " Seconds";
                }
                sendDeviceUpgradeMesage("Total number of Lines in Image File: " + hexFiles.Length.ToString() + ".   " + minSec + " remaining.");
                // Before each record, deviceList and the upgrade flag are checked, so a lost
                // device ends the write loop.
                for (int cnt2 = 0; cnt2 < hexFiles.Length; cnt2++)
                {
                    if ((deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                    {
                        ackresponse = cmdACK;
                        ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                    ReamainingTime = 0;
                    name = hexFiles[cnt2];
                    int len = name.Length;
                    // Empty elements are skipped.
                    if (len != 0)
                    {
                        string newName = name;
                        // The last two hex digits, the record checksum, are dropped; the rest goes
                        // on the wire after the decimal ID and a comma.
                        newName = newName.Substring(0, len - 2);
                        cmdACK.CMD = "rfmfw";
                        CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                        setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                        string copy_cmd = "rfmfw" + Convert.ToInt32(deviceid).ToString() +","+ newName + DeviceCommand.CR;
                        // Preset to OK, so only a reply carrying another status fails the check
                        // below.
                        cmdACK.responseStatus = DeviceCommandAck.OK;
                        ExecuteDeviceCommand(copy_cmd);
                        WaitForMS(160);
                        prvTime = DateTime.Now;
                        while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                        {
                            DateTime currentTime = DateTime.Now;
                            TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                            if (elapsedTime.Seconds > 5)
                            {
                                break;
                            }
                            if ((DeviceUpGradeIsinProgress == false) || (deviceList.Count() == 0))
                            {
                                ackresponse = cmdACK;
                                ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                                DeviceUpGradeIsinProgress = false;
                                return false;
                            }
                        }
                        prvTime = DateTime.Now;
                        while (setLogSettingsStatus == ResponseStatus.RESPONSE_PENDING)
                        {
                            DateTime currentTime = DateTime.Now;
                            TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                            if (elapsedTime.Seconds > 5)
                            {
                                break;
                            }
                            if ((DeviceUpGradeIsinProgress == false) || (deviceList.Count() == 0))
                            {
                                ackresponse = cmdACK;
                                ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                                DeviceUpGradeIsinProgress = false;
                                return false;
                            }
                            Thread.Sleep(1);
                        }
                        if (cmdACK.responseStatus != DeviceCommandAck.OK) 
                        {
                            ackresponse = cmdACK;
                            DeviceUpGradeIsinProgress = false;
                            return false;
                        }
                        // Waits while the device reports ProgrammingFlash before moving to the
                        // next record.
                        CheckSystemStatus(cmdACK, deviceid);
                        // Progress is reported at every 10th element, with the remaining time
                        // taken from the 320 ms estimate. Example: at element 500 of 1000, 320000
                        // - 160000 ms leaves 160 s, shown as "2  Minutes 40 Seconds".
                        uint UsedTime = (uint)cnt2 * 320;
                        if ((cnt2 % 10) == 0)
                        {
                            ReamainingTime = CalculateTotalTimefortransfrInMS - UsedTime;
                            ReamainingTime /= 1000;
                            retMin = ReamainingTime / 60;
                            retSec = ReamainingTime % 60;
                            minSec = "";
                            if (retMin > 0)
                            {
                                minSec = retMin.ToString() + "  Minutes";
                            }
                            if (retSec > 0)
                            {
                                minSec = minSec + " " + retSec.ToString() + " Seconds ";
                            }
                            if ((ReamainingTime / 60) > 0)
                            {
                                sendDeviceUpgradeMesage((cnt2).ToString() + " Lines of " + hexFiles.Length.ToString() + " Copied.  " + minSec + " remaining.");
                            }
                            else
                            {
                                sendDeviceUpgradeMesage((cnt2).ToString() + " Lines of " + hexFiles.Length.ToString() + " Copied.  " + retSec.ToString() + "  Seconds remaining.");
                            }
                        }

                    }
                }
                cmdACK.CMD = "rfmfv";
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                string cmd = "rfmfv" + Convert.ToInt32(deviceid).ToString() + DeviceCommand.CR;
                cnt = 0;
                // Verify is resent on a syntax error, up to three sends in all; any other status
                // moves on to status polling.
                while(true)
                {
                    ExecuteDeviceCommand(cmd);
                    WaitForMS(160);
                    prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 5)
                        {
                            break;
                        }
                        if ((DeviceUpGradeIsinProgress == false) || (deviceList.Count() == 0))
                        {
                            ackresponse = cmdACK;
                            ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                            DeviceUpGradeIsinProgress = false;
                            return false;
                        }
                        Thread.Sleep(1);
                    }
                   if ((cmdACK.responseStatus == DeviceCommandAck.SYNTAX_ERR) ||
                      (cmdACK.responseStatus == DeviceCommandAck.SYNTAX_ERR)
                     )
                    {
                        if (cnt > 1)
                        {
                            ackresponse = cmdACK;
                            DeviceUpGradeIsinProgress = false;
                            return false;
                        }
                        cnt++;
                    }
                    else
                    {
                        break;
                    }
                } 
                sendDeviceUpgradeMesage("Verifying the Firmware state.");
                devStatus = new DeviceStatusFormat();
                devStatus.Firmwarestate = FirmwareEnum.Unknown;
                cnt = 0;
                // Polls status until verification passes, fails or reads Unknown; three failed
                // reads mark it failed. Any other state keeps the loop going.
                while (true)
                {
                    if ((deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                    {
                        ackresponse = cmdACK;
                        ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                    Thread.Sleep(1);
                    string strFirmwareVersion = "";
                    cmdACK = ExecuteGetSlaveDataCMD(deviceid, ref devStatus, ref strFirmwareVersion);
                    WaitForMS(160);
                    if (cmdACK.responseStatus != DeviceCommandAck.OK)
                    {
                        cnt++;
                        if (cnt >= 3)
                        {
                            // Three failed status reads leave the image unverified.
                            status = false;
                            break;
                        }
                    }
                    if (cmdACK.responseStatus == DeviceCommandAck.OK)
                    {
                        if (devStatus.Firmwarestate == FirmwareEnum.Verifypassed)
                        {
                            status = true;
                            break;
                        }
                        else if (devStatus.Firmwarestate == FirmwareEnum.Verifyfailed)
                        {
                            status = false;
                            break;
                        }
                        else if (devStatus.Firmwarestate == FirmwareEnum.Unknown)
                        {
                            status = false;
                            break;
                        }
                    }
                }
                if (deviceList.Count() == 0)
                {
                    ackresponse = cmdACK;
                    ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                    DeviceUpGradeIsinProgress = false;
                    return false;
                }
                if (status == true)
                {
                    sendDeviceUpgradeMesage(" Firmware Verifying state Passed. ");
                }
                else
                {
                    sendDeviceUpgradeMesage(" Firmware Verifying state Failed.");
                }
                WaitForMS(160);
                // The swap happens only after a passed verification; a failed one returns false at
                // the end without swapping.
                if (status == true)
                {
                    sendDeviceUpgradeMesage(" Swapping memory. ");
                    cmdACK.CMD = "rfmfs";
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    string cmd1 = "rfmfs" + Convert.ToInt32(deviceid).ToString() + DeviceCommand.CR;
                    cmdACK.CMD = "rfmfv";
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    ExecuteDeviceCommand(cmd1);
                    WaitForMS(320);
                    prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 5)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                    if (cmdACK.responseStatus != DeviceCommandAck.OK)
                    {
                        ackresponse = cmdACK;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                    // A pause of about 2 s follows the swap before the call returns.
                    WaitFor(1);
                }
            }
            catch (Exception)
            {
                status = false;
            }
            DeviceUpGradeIsinProgress = false;
            return status;
        }
        /// <summary>
        /// Polls status until the device leaves ProgrammingFlash. Returns false only when
        /// deviceList is empty; more than three failed reads end the wait with true.
        /// </summary>
        private bool CheckSystemStatus(AckResonse ackresponse,string deviceid)
        {
            DeviceStatusFormat devStatus = new DeviceStatusFormat();
            int cnt = 0;
            do
            {
                if (deviceList.Count() == 0)
                {
                    ackresponse = cmdACK;
                    ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                    DeviceUpGradeIsinProgress = false;
                    return false;
                }
                Thread.Sleep(1);
                string strFirmwareVersion = "";
                cmdACK = ExecuteGetSlaveDataCMD(deviceid, ref devStatus, ref strFirmwareVersion);
                if (cmdACK.responseStatus != DeviceCommandAck.OK)
                {
                    cnt++;
                    if (cnt > 3)
                    {
                        return true;
                    }
                }
            } while (devStatus.Firmwarestate == FirmwareEnum.ProgrammingFlash);
            return true;
        }
        /// <summary>
        /// Opens the port for adapter-level work without discovery. The raw-data thread starts
        /// before the port opens, so no reply is missed; the watchdog, "rfdog30" and "rfsm0"
        /// follow. An already open port is used as is, and errors are swallowed.
        /// </summary>
        public void StartPCAdapterValidation()
        {
            try
            { 
                startThreadRawdata();
                if (serialPort.IsOpen == false)
                {

                    serialPort.BaudRate = 115200;
                    serialPort.Handshake = System.IO.Ports.Handshake.XOnXOff;
                    serialPort.RtsEnable = true;
                    serialPort.Open();
                }
                StartWatchDogThread();
                ExecuteRFDOG(30);
                WaitForMS(160);
                ExecuteSetMasterPowerOn();
                WaitForMS(160);
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Runs UpgradePCAdapterOptimized and returns its result. The code after the try runs only
        /// when that call throws: the port is closed, both loops are flagged to stop and true is
        /// returned.
        /// </summary>
        public  bool UpgradePCAdapter(string hexFilePath, ref AckResonse ackresponse,int hexorf3u)
        {
            try
            {
                return UpgradePCAdapterOptimized(hexFilePath, ref ackresponse,hexorf3u);
            }
            catch (Exception)
            {
                serialPort.Close();
            }
            serialPort.Close();
            watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
            return true;
        }
        /// <summary>
        /// Adapter flash sequence. "FEP" erases; each line is sent as "FSP" plus the record without
        /// its checksum; "FVP" verifies; "FLP" loads. Each step waits for the CR echo and then the
        /// acknowledgement in cmdACKPCAdapterUpgrade. A missing adapter port or a missing echo
        /// aborts with the port closed, and so does an exception, such as an unreadable image. The
        /// final true is returned even when the reply reports a failed load; the outcome reaches
        /// the user only through the messages.
        /// </summary>
        public bool UpgradePCAdapterOptimized(string hexFilePath, ref AckResonse ackresponse, int hexorf3u)
        {
            bool status = true;
            try
            {
                // Step state is reset before the erase, so a reply from an earlier step cannot
                // satisfy this wait.
                cmdACKPCAdapterUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACKPCAdapterUpgrade.CMD = "FEP";
                CR_PCAdapterFlag = ResponseStatus.RESPONSE_PENDING;
                sendpcAdapterUpgradeMesage(" Erasing the memory.", true, 100);
                string erase_cmd = "FEP" + DeviceCommand.CR;
                ExecuteDeviceCommand(erase_cmd);
                WaitForMS(160);
                DateTime prvTime = DateTime.Now;
                // The raw-data thread releases this flag when the echo whose name matches the
                // current step arrives.
                while (CR_PCAdapterFlag == ResponseStatus.RESPONSE_PENDING)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 5)
                    {
                        sendpcAdapterUpgradeMesage("No Response from PC Adapter.", true);
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                }
                prvTime = DateTime.Now;
                // The acknowledgement gets until the seconds part exceeds 10 after its echo.
                while (cmdACKPCAdapterUpgrade.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 10)
                    {
                        sendpcAdapterUpgradeMesage("No Response from PC Adapter.", true);
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                }
                cmdACKPCAdapterUpgrade.CMD = "FSP";
                CR_PCAdapterFlag = ResponseStatus.RESPONSE_PENDING;
                erase_cmd = "FSP" + DeviceCommand.CR;
                string name = null;
                string strNewFirmwareData = "";
                // hexorf3u plays the same role as UpgradeFileType in UpgradeDevice: a positive
                // value means an XML package.
                if (hexorf3u > 0)
                {
                    if (ReadSelmetraXmlFile(hexFilePath, ref strNewFirmwareData) == false)
                    {
                        ackresponse.responseStatus = DeviceCommandAck.INVALID_F3U_FILE;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                }
                else
                {
                    strNewFirmwareData = System.IO.File.ReadAllText(hexFilePath);
                }
                strNewFirmwareData = strNewFirmwareData.Replace("\r", "");
                strNewFirmwareData = strNewFirmwareData.Replace("\n", "");
                string[] hexFiles = strNewFirmwareData.Split(new char[] { ':' });
                // Estimate of 50 ms per element. Example: 2000 elements give 100 s, shown as "1
                // Minutes 40 Seconds".
                UInt32 CalculateTotalTimefortransfrInMS = (uint)hexFiles.Length * 50;
                uint ReamainingTime = CalculateTotalTimefortransfrInMS;
                ReamainingTime /= 1000;
                uint retMin = ReamainingTime / 60;
                uint retSec = ReamainingTime % 60;
                string minSec = "";
                if (retMin > 0)
                {
                    minSec = retMin.ToString() + "  Minutes";
                }
                if (retSec > 0)
                {
                    minSec = minSec + " " + retSec.ToString() + " Seconds ";
                }
                sendpcAdapterUpgradeMesage("Total number of Lines in Image File: " + hexFiles.Length.ToString() + ".   " + minSec + " remaining. ", true);
                int cnt = 0;
                for (cnt = 0; cnt < hexFiles.Length; cnt++)
                {
                    ReamainingTime = 0;
                    name = hexFiles[cnt];
                    int len = name.Length;
                    if (len != 0)
                    {
                        // The port list is checked before every record, so a removed adapter ends
                        // the upgrade at once.
                        if (CheckDongleRemoved(portName) == false)
                        {
                            sendpcAdapterUpgradeMesage("PC Adapter-" + dongleID.ToString() + " is removed.", true, 0);
                            watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                            serialPort.Close();
                            return false;
                        }
                        string newName = name;
                        // The checksum digits are dropped; an element that held only those two
                        // digits becomes empty and is skipped.
                        newName = newName.Substring(0, len - 2);
                        int newLen = newName.Length;
                        if (newLen == 0)
                        {
                            newLen = newName.Length;
                        }
                        else
                        {
                            hexFiles[cnt] = newName;
                            cmdACKPCAdapterUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                            cmdACKPCAdapterUpgrade.CMD = "FSP";
                            CR_PCAdapterFlag = ResponseStatus.RESPONSE_PENDING;
                            erase_cmd = "FSP" + hexFiles[cnt] + DeviceCommand.CR;
                            ExecuteDeviceCommand(erase_cmd);
                            WaitForMS(40);
                            prvTime = DateTime.Now;
                            while (CR_PCAdapterFlag == ResponseStatus.RESPONSE_PENDING)
                            {
                                DateTime currentTime = DateTime.Now;
                                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                                if (elapsedTime.Seconds > 5)
                                {
                                    sendpcAdapterUpgradeMesage(" No Response from PC Adapter.", true, 0);
                                    watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                    rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                    serialPort.Close();
                                    return false;
                                }
                            }
                            prvTime = DateTime.Now;
                            // Waits until the seconds part exceeds 5 for the acknowledgement;
                            // whatever has arrived by then is checked next.
                            while (cmdACKPCAdapterUpgrade.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                            {
                                DateTime currentTime = DateTime.Now;
                                TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                                if (elapsedTime.Seconds > 5)
                                {
                                    break;
                                }
                            }
                            // A missing or non-OK acknowledgement ends the upgrade, passing the
                            // flash ack back to the caller.
                            if (cmdACKPCAdapterUpgrade.responseStatus != DeviceCommandAck.OK)
                            {
                                ackresponse = cmdACKPCAdapterUpgrade;
                                sendpcAdapterUpgradeMesage("Assert. Upgrade operation terminated.", true, 0);
                                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                return false;
                            }
                            uint UsedTime = (uint)cnt * 50;
                            if ((cnt % 10) == 0)
                            {
                                ReamainingTime = CalculateTotalTimefortransfrInMS - UsedTime;
                                ReamainingTime /= 1000;
                                retMin = ReamainingTime / 60;
                                retSec = ReamainingTime % 60;
                                minSec = "";
                                if (retMin > 0)
                                {
                                    minSec = retMin.ToString() + "  Minutes";
                                }
                                if (retSec > 0)
                                {
                                    minSec = minSec + " " + retSec.ToString() + " Seconds";
                                }
                                if (retMin > 0)
                                {
                                    sendpcAdapterUpgradeMesage((cnt).ToString() + " Lines of " + hexFiles.Length.ToString() + " Copied.  " + minSec + " remaining.", true);
                                }
                                else
                                {
                                    sendpcAdapterUpgradeMesage((cnt).ToString() + " Lines of " + hexFiles.Length.ToString() + " Copied.  " + retSec.ToString() + "  Seconds remaining.", true);
                                }
                            }
                        }
                    }
                }
                // Verify step: an echo within about 5 s, watching for adapter removal, then the
                // reply status is checked.
                cmdACKPCAdapterUpgrade.CMD = "FVP";
                cmdACKPCAdapterUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                CR_PCAdapterFlag = ResponseStatus.RESPONSE_PENDING;
                erase_cmd = "FVP" + DeviceCommand.CR;
                ExecuteDeviceCommand(erase_cmd);
                WaitForMS(160);
                sendpcAdapterUpgradeMesage("Verifying firmware.", true);
                prvTime = DateTime.Now;
                while (CR_PCAdapterFlag == ResponseStatus.RESPONSE_PENDING)
                {
                    if (CheckDongleRemoved(portName) == false)
                    {
                        sendpcAdapterUpgradeMesage("PC Adapter-" + dongleID.ToString() + " is removed.", true, 0);
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 5)
                    {
                        sendpcAdapterUpgradeMesage(" Response Not received.", true, 0);
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                }
                if (cmdACKPCAdapterUpgrade.responseStatus != DeviceCommandAck.OK)
                {
                    sendpcAdapterUpgradeMesage(" Response Not received.", true, 0);
                    watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                    rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                    serialPort.Close();
                    return false;
                }

                {
                    // A reply whose text contains "pass" is split on ":", and field 3 from its
                    // sixth character on must be "1" for success. Other texts skip this check and
                    // move on to loading.
                    string tempStr = cmdACKPCAdapterUpgrade.deviceid;
                    tempStr = tempStr.ToLower();
                    if (tempStr.Contains("pass"))
                    {
                        string[] key = cmdACKPCAdapterUpgrade.deviceid.Split(new char[] { ':' });
                        if (key.Length >= 3)
                        {
                            tempStr = key[3].Substring(5);
                            if (tempStr.CompareTo("1") == 0)
                            {
                                sendpcAdapterUpgradeMesage("Firmware Verification Passed.", true);
                            }
                            else
                            {
                                sendpcAdapterUpgradeMesage("Firmware Verification Failed.", true, 0);
                                watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                                serialPort.Close();
                                return false;
                            }
                        }
                    }
                }
                // Load step, with the same pattern and a 15 s echo limit.
                cmdACKPCAdapterUpgrade.CMD = "FLP";
                cmdACKPCAdapterUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                CR_PCAdapterFlag = ResponseStatus.RESPONSE_PENDING;
                erase_cmd = "FLP" + DeviceCommand.CR;
                ExecuteDeviceCommand(erase_cmd);
                WaitForMS(160);
                sendpcAdapterUpgradeMesage("Loading the new firmware", true);
                prvTime = DateTime.Now;
                while (CR_PCAdapterFlag == ResponseStatus.RESPONSE_PENDING)
                {
                    if (CheckDongleRemoved(portName) == false)
                    {
                        sendpcAdapterUpgradeMesage("PC Adapter-" + dongleID.ToString() + " is removed.", true);
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 15)
                    {
                        sendDeviceUpgradeMesage(" No Response received.");
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        serialPort.Close();
                        return false;
                    }
                }
                if (cmdACKPCAdapterUpgrade.responseStatus != DeviceCommandAck.OK)
                {
                    watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                    sendpcAdapterUpgradeMesage(" Response Not received.", true);
                    rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                    serialPort.Close();
                    return false;
                }
                {
                    string tempStr = cmdACKPCAdapterUpgrade.deviceid;
                    tempStr = tempStr.ToLower();
                    if (tempStr.Contains("pass"))
                    {
                        string[] key = cmdACKPCAdapterUpgrade.deviceid.Split(new char[] { ':' });
                        if (key.Length >= 3)
                        {
                            tempStr = key[3].Substring(5);
                            if (tempStr.CompareTo("1") == 0)
                            {
                                sendpcAdapterUpgradeMesage("Firmware Upgrade Passed.", true,1);
                            }
                            else
                            {
                                sendpcAdapterUpgradeMesage("Firmware Upgrade Failed.", true, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                serialPort.Close();
                status = false;
            }
            // Reached after a completed sequence or an exception. The port is closed and both
            // loops are flagged, so the adapter needs a new discovery or validation before further
            // commands.
            serialPort.Close();
            watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
            return status;

        }
        /// <summary>
        /// Upgrades a radio from a hex-record image. Device ID 0 takes the adapter path: extra
        /// pauses after writes, adapter-style messages and the port closed at the end; other IDs
        /// also stop when deviceList empties. "rfsru" starts the update, and records are packed
        /// into packets of up to five records. Each packet goes out as "RFNPF&lt;packet&gt;" and
        /// waits for a fragment reply. Finally, "RFFRU" with an address taken from the image asks
        /// for the result.
        /// </summary>
        public bool UpgradeDeviceRadio(string hexFilePath, string deviceid, ref AckResonse ackresponse, int UpgradeFileType)
        {
            Boolean status = true;
            DeviceUpGradeIsinProgress = true;
            // A new fragment acknowledgement is made for each call. cmdACKRadioUpgrade is a struct,
            // so it needs no earlier call to exist.
            cmdACKRadioUpgrademep  = new AckResonse();
            int devx;
            devx = Convert.ToInt32(deviceid);
            try
            {
                cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACK.deviceid = deviceid;
                cmdACKRadioUpgrade.CMD = "rfsru";
                cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACKRadioUpgrademep.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACK.CMD = "rfsru";
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                string erase_cmd = "rfsru" + Convert.ToInt32(deviceid).ToString() + DeviceCommand.CR;
                ExecuteDeviceCommand(erase_cmd);
                sendpcAdapterUpgradeMesage(" Erasing the memory in the attached module.",false, 100);
                if (deviceid.CompareTo("0") == 0)
                {
                    WaitForMS(160);
                }
                DateTime prvTime = DateTime.Now;
                // Waits until the seconds part exceeds 10 for the first fragment reply after the
                // start command; a timeout does not fail the call.
                while (cmdACKRadioUpgrademep.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 10)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                prvTime = DateTime.Now;
                // Forced to success here; each packet sets it pending again.
                CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
           
                string name = null;
                string strNewFirmwareData = "";
                if (UpgradeFileType > 0)
                {
                    if (ReadSelmetraXmlFile(hexFilePath, ref strNewFirmwareData) == false)
                    {
                        ackresponse.responseStatus = DeviceCommandAck.INVALID_F3U_FILE;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                }
                else
                {
                    strNewFirmwareData = System.IO.File.ReadAllText(hexFilePath);
                }
                strNewFirmwareData = strNewFirmwareData.Replace("\r", "");
                strNewFirmwareData = strNewFirmwareData.Replace("\n", "");
                string[] hexFiles = strNewFirmwareData.Split(new char[] { ':' });
                string addressPrefix = "0";
                string array = "";
                string rec = "";
                UInt32 rec_address = 0;
                Boolean RAS = false;
                // Address for "RFFRU": the last 8 hex digits of the second-to-last element, with
                // the checksum removed, byte-reversed. Example: digits "00012345" become
                // "45230100". An image with fewer than two elements throws here, and the call
                // returns false.
                int endIndx = hexFiles.Length;
                string termfile = hexFiles[endIndx - 2];
                string termAddress = termfile.Substring(0, termfile.Length - 2);
                termAddress = termAddress.Substring(termAddress.Length - 8);
                termAddress = ConvertToLSB(termAddress);
               List<string> sendPackets = new List<string>();
               // First pass: all packets are built before anything is sent, so the total is known
               // for the time estimate. The last element is left out.
               for(int cnt2 = 0; cnt2 < hexFiles.Length - 1; cnt2++)
               {
                   // Checked per record while building, so a disconnect stops the build.
                   if ((devx > 0 && deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                   {
                       ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                       DeviceUpGradeIsinProgress = false;
                       watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                       rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                       serialPort.Close();
                       return false;
                   }
                   name = hexFiles[cnt2];
                   int len = name.Length;
                   if (len != 0)
                   {
                       string newName = name;
                       newName = newName.Substring(0, len - 2);
                       // The first two hex digits are the record's byte count. "02" with type "04"
                       // at digits 6-7 is an extended linear address record.
                       string typeOfrecord = newName.Substring(0,2);
                       if (typeOfrecord.Equals("02"))
                       {
                           string bytecount = newName.Substring(2, 4);
                           bytecount = newName.Substring(6, 2);
                           if (bytecount.Equals("04"))
                           {
                               // Its data gives the upper 16 address bits. RAS marks that the next
                               // data record at or above minAddress starts a new packet address.
                               array = newName.Substring(8, 4);
                               array = Pad0(array, 4);
                               addressPrefix = "";
                               RAS = true;
                               continue;
                           }
                       }
                       rec = "";
                       string address = newName.Substring(2, 4);
                       // Full address = upper part + record address. Example: upper "0001" and
                       // address "0000" give 0x00010000.
                       UInt32 currAddress = Convert.ToUInt32(array + address, 16);
                       // At a segment start, the packet address becomes the upper part plus the
                       // record address, padded to 8 digits.
                       if ((minAddress <= currAddress) && (RAS != false))
                       {
                           RAS = false;
                           rec_address = Convert.ToUInt32(address,16);
                           addressPrefix = address;
                           address = Pad0(address, 4);
                           addressPrefix = array + address;
                           addressPrefix = Pad0(addressPrefix, 8);
                       }
                       else if (currAddress < minAddress)
                       {
                           // Records below minAddress are skipped entirely.
                           rec = "";
                           continue;
                       }
                       // At most five records per packet; GetPayLoad reports how many it took.
                       int size = 5;
                       string payload = GetPayLoad(hexFiles, cnt2, ref size, ref rec);
                       // Skips the records just consumed; the loop's own step then lands on the
                       // next unread record.
                       cnt2 = cnt2 + size - 1;
                       // Packet = 8-digit address + byte count in hex + data. Example: five
                       // 16-byte records at 0x00010000 give "00010000" + "50" + 160 hex digits.
                       payload =  addressPrefix + rec + payload;
                       sendPackets.Add(payload);
                       UInt32 len1 = Convert.ToUInt32(address, 16);
                       // The next packet address follows on: 0x0000 + 0x50 = 0x50, so the next
                       // prefix is "00010050".
                       rec_address = rec_address + Convert.ToUInt32(rec, 16);
                       len1 = Convert.ToUInt32(addressPrefix, 16);
                       array = Pad0(array, 4);
                       string tmps = rec_address.ToString("X");
                       tmps = Pad0(tmps, 4);
                       addressPrefix = array + tmps;
                       addressPrefix = Pad0(addressPrefix, 8);
                   }
               }
               // Estimate of 160 ms per packet. Example: 300 packets give 48 s, shown as "48
               // Seconds".
               UInt32 CalculateTotalTimefortransfrInMS = (uint)sendPackets.Count * 160;
               uint ReamainingTime = CalculateTotalTimefortransfrInMS;
               ReamainingTime /= 1000;
                uint retMin = ReamainingTime / 60;
                uint retSec = ReamainingTime % 60;
                string minSec = "";
                if (retMin > 0)
                {
                    minSec = retMin.ToString() + "  Minutes";
                }
                if (retSec > 0)
                {
                    minSec = minSec + " " + retSec.ToString() + " Seconds";
                }
               sendpcAdapterUpgradeMesage("Total number of packets in Image File: " + sendPackets.Count.ToString() + ".   " + minSec + " remaining. ", false, 100);
               for (int cnt2 = 0; cnt2 < sendPackets.Count; cnt2++)
                {
                    // This flag is set to abort by adapter removal, by the loss of the last
                    // device, or by a failed step; the upgrade then returns false at once.
                    if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                    {
                        return false;
                    }
                    // For device IDs above 0, an empty deviceList counts as disconnected; for ID
                    // 0, only a cleared upgrade flag does.
                    if ((devx > 0 && deviceList.Count() == 0) || (DeviceUpGradeIsinProgress == false))
                    {
                        ackresponse.responseStatus = DeviceCommandAck.DEVICE_DISCONNECTED;
                        DeviceUpGradeIsinProgress = false;
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        if (devx == 0)
                        {
                            serialPort.Close();
                        }
                        return false;
                    }
                    // CMD must match the echo name "RFNPF" before CR_ResponseFlag is released.
                    cmdACK.CMD = "RFNPF";
                    cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                    CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                    setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                    string prog_cmd = sendPackets[cnt2];
                    prog_cmd = "RFNPF" + prog_cmd + DeviceCommand.CR;
                    cmdACKRadioUpgrademep.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                    // Preset to OK, so only an error status in the CR acknowledgement fails the
                    // packet.
                    cmdACK.responseStatus = DeviceCommandAck.OK;
                    ExecuteDeviceCommand(prog_cmd);
                    if (deviceid.CompareTo("0") == 0)
                    {
                        WaitForMS(160);
                    }
                    prvTime = DateTime.Now;
                    while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                    {
                        if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                        {
                            serialPort.Close();
                            return false;
                        }
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 5)
                        {
                            break;
                        }
                    }
                    // Error statuses become text for the termination message. The watchdog and
                    // raw-data loops are stopped, so a new discovery is needed afterwards.
                    if (cmdACK.responseStatus != DeviceCommandAck.OK)
                    {
                        string errMsg = "";
                        if (cmdACK.responseStatus == DeviceCommandAck.EXECUTION_ERR)
                        {
                            errMsg = "Execution Error.";
                        }
                        else if (cmdACK.responseStatus == DeviceCommandAck.SYNTAX_ERR)
                        {
                            errMsg = "Syntax Error.";
                        }
                        else if (cmdACK.responseStatus == DeviceCommandAck.InvalidCMD)
                        {
                            errMsg = "Invalid Error.";
                        }
                        else if (cmdACK.responseStatus == DeviceCommandAck.ASSERT_ERR)
                        {
                            errMsg = "Assert Error.";
                        }
                            ackresponse = cmdACK;
                            if (devx > 0)
                            {
                                sendDeviceUpgradeMesage(errMsg+"  Upgrade operation terminated.");
                            }
                            else
                            {
                                sendpcAdapterUpgradeMesage(errMsg+"  Upgrade operation terminated.", true, 0);
                            }
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        DeviceUpGradeIsinProgress = false;
                        if (devx == 0)
                        {
                            serialPort.Close();
                        }
                        return false;
                    }
                    prvTime = DateTime.Now;
                    // Waits until the seconds part exceeds 10 for the fragment reply before the
                    // next packet; a timeout does not fail the call.
                    while (cmdACKRadioUpgrademep.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                    {
                        DateTime currentTime = DateTime.Now;
                        TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                        if (elapsedTime.Seconds > 10)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                    uint UsedTime = (uint)cnt2 * 160;
                    ReamainingTime = 0;
                    if ((cnt2 % 10) == 0)
                    {
                        ReamainingTime = CalculateTotalTimefortransfrInMS - UsedTime;
                        ReamainingTime /= 1000;
                        retMin = ReamainingTime / 60;
                        retSec = ReamainingTime % 60;
                        minSec = "";
                        if (retMin > 0)
                        {
                            minSec = retMin.ToString() + "  Minutes";
                        }
                        if (retSec > 0)
                        {
                            minSec = minSec + " " + retSec.ToString() + " Seconds";
                        }
                        if ((retMin) > 0)
                        {
                            sendpcAdapterUpgradeMesage((cnt2).ToString() + " Packets of " + sendPackets.Count.ToString() + " Copied.  " + minSec + " remaining.", false, 100);
                        }
                        else
                        {
                            sendpcAdapterUpgradeMesage((cnt2).ToString() + " Packets of " + sendPackets.Count.ToString() + " Copied.  " + ReamainingTime.ToString() + "  Seconds remaining.", false, 100);
                        }
                    }
                }
                sendDeviceUpgradeMesage("Verifying CRC.");
               
                // Final check: the echo, then the update-done reply, each waited on until the
                // seconds part exceeds 20.
                cmdACK.CMD = "RFFRU";
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                erase_cmd = "RFFRU" + termAddress + DeviceCommand.CR;
                cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                ExecuteDeviceCommand(erase_cmd);
                WaitForMS(160);
                prvTime = DateTime.Now;
                while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                {
                    if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                    {
                        return false;
                    }
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 20)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                prvTime = DateTime.Now;
                while (cmdACKRadioUpgrade.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                {
                    if (rawDataThreadStatus == (int)deviceThreadStatus.THREAD_ABORT)
                    {
                        return false;
                    }
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 20)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }

                // With the echo in and the update-done reply OK, its text is split on ":"; field 1
                // equal to "P" (any case) and field 2 equal to "1" mean success. Other texts with
                // three or more fields give a failure message, and the call returns true in both
                // cases. An update-done reply that is not OK returns false.
                if (CR_ResponseFlag == ResponseStatus.RESPONSE_SUCCESS)
                {
                    if ((cmdACKRadioUpgrade.responseStatus == DeviceCommandAck.OK))
                    {
                        string tempStr = cmdACKRadioUpgrade.deviceid;
                        string[] key = tempStr.Split(new char[] { ':' });
                        if (key.Length >= 3)
                        {
                            if (String.Compare(key[1], "P", true) == 0)
                            {
                                if (key[2].Equals("1"))
                                {
                                    if (devx > 0)
                                    {
                                        WaitForMS(260);
                                        sendDeviceUpgradeMesage("Radio Upgrade Passed.");
                                    }
                                    else
                                    {
                                        sendpcAdapterUpgradeMesage("Radio Upgrade Passed.", true, 0);
                                    }
                                }
                                else if (devx > 0)
                                {
                                    sendDeviceUpgradeMesage("Radio Upgrade Failed.");
                                }
                                else
                                {
                                    sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                                }
                            }
                            else if (devx > 0)
                            {
                                sendDeviceUpgradeMesage("Radio Upgrade Failed.");
                            }
                            else
                            {
                                sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                            }
                        }
                    }
                    else
                    {
                        if (devx > 0)
                        {
                            sendDeviceUpgradeMesage("Radio Upgrade Failed.");
                        }
                        else
                        {
                            sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                        }
                        ackresponse = cmdACKPCAdapterUpgrade;
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }
             // Reached on a completed run or after an exception; for ID 0, the port is closed.
             DeviceUpGradeIsinProgress = false;
             if (devx == 0)
             {
                 serialPort.Close();
             }
             return status;
        }
        /// <summary>
        /// Radio upgrade that writes one record per "RFNPF" command, pausing about 260 ms after
        /// each. It then checks the result with "RFFRU", reading the final outcome from the
        /// fragment acknowledgement.
        /// </summary>
        public bool UpgradeDeviceRadio_old(string hexFilePath, string deviceid, ref AckResonse ackresponse, int UpgradeFileType)
        {
            Boolean status = true;
            cmdACKRadioUpgrademep = new AckResonse();
            try
            {
                DeviceUpGradeIsinProgress = true;
                cmdACK.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACK.deviceid = deviceid;
                cmdACKRadioUpgrade = new AckResonse();
                cmdACKRadioUpgrade.CMD = "rfsru";
                cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACKRadioUpgrademep.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                cmdACK.CMD = "rfsru";
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                string erase_cmd = "rfsru" + Convert.ToInt32(deviceid).ToString() + DeviceCommand.CR;
                ExecuteDeviceCommand(erase_cmd);
                sendDeviceUpgradeMesage(" Erasing the memory in the attached module.");
                WaitForMS(160);
                DateTime prvTime = DateTime.Now;
                while (cmdACKRadioUpgrademep.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 10)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                prvTime = DateTime.Now;
                CR_ResponseFlag = ResponseStatus.RESPONSE_SUCCESS;
                string name = null;
                string strNewFirmwareData = "";
                if (UpgradeFileType > 0)
                {
                    if (ReadSelmetraXmlFile(hexFilePath, ref strNewFirmwareData) == false)
                    {
                        ackresponse.responseStatus = DeviceCommandAck.INVALID_F3U_FILE;
                        DeviceUpGradeIsinProgress = false;
                        return false;
                    }
                }
                else
                {
                    strNewFirmwareData = System.IO.File.ReadAllText(hexFilePath);
                }
                strNewFirmwareData = strNewFirmwareData.Replace("\r", "");
                strNewFirmwareData = strNewFirmwareData.Replace("\n", "");
                string[] hexFiles = strNewFirmwareData.Split(new char[] { ':' });
                UInt32 CalculateTotalTimefortransfrInMS = (uint)hexFiles.Length * 160;
                uint ReamainingTime = CalculateTotalTimefortransfrInMS;                
                ReamainingTime /= 1000;
                ReamainingTime /= 60;

                string termAddress = "";
                long counting = 0;
                string addressPrefix = "0";
                string array = "";
                UInt32 rec_address = 0;
                Boolean RAS = false;
                sendDeviceUpgradeMesage("Total number of lines in Image File: " + hexFiles.Length.ToString() + ".   "+ReamainingTime.ToString()+"  Minutes remaining. ");
                int endIndx = hexFiles.Length;
                string termfile = hexFiles[endIndx - 2];
                termAddress = termfile.Substring(0, termfile.Length - 2);
                termAddress = termAddress.Substring(termAddress.Length - 8);
                termAddress = ConvertToLSB(termAddress);
                int cnt = 0;
                List<string> sendPackets = new List<string>();
                for (int cnt2 = 0; cnt2 < hexFiles.Length - 1; cnt2++)
                {
                    if ((cnt2 >= hexFiles.Length - 10) &&
                        (cnt2 <= hexFiles.Length - 2))
                    {
                        ReamainingTime = 0;
                    }
                    name = hexFiles[cnt2];
                    int len = name.Length;
                    if (len != 0)
                    {
                        string newName = name;
                        newName = newName.Substring(0, len - 2);
                        string typeOfrecord = newName.Substring(0,2);
                        if (typeOfrecord.Equals("02"))
                        {
                            string bytecount = newName.Substring(2, 4);
                            bytecount = newName.Substring(6, 2);
                            if (bytecount.Equals("04"))
                            {
                                array = newName.Substring(8, 4);
                                addressPrefix = "";
                                RAS = true;
                                continue;
                            }
                        }
                        string rec = "";
                        string address = newName.Substring(2, 4);
                        UInt32 currAddress = Convert.ToUInt32(array + address, 16);
                        if ((minAddress <= currAddress) && (RAS != false))
                        {
                            RAS = false;
                            rec_address = Convert.ToUInt32(address,16);
                            addressPrefix = address;
                            addressPrefix = array + address;
                            addressPrefix = Pad0(addressPrefix, 8);
                            cnt = cnt2;
                        }
                        else if (currAddress < minAddress)
                        {
                            rec = "";
                            continue;
                        }
                        int size = 5;
                        string payload = GetPayLoad(hexFiles, cnt2, ref size, ref rec);
                        cnt2 = cnt2 + size - 1;
                        payload = addressPrefix + rec + payload;
                        sendPackets.Add(payload);
                        UInt32 len1 = Convert.ToUInt32(address, 16);
                        rec_address = rec_address + Convert.ToUInt32(rec, 16);
                        len1 = Convert.ToUInt32(addressPrefix, 16);
                        addressPrefix = array + rec_address.ToString("X");
                        addressPrefix = Pad0(addressPrefix, 8);
                    }
                }
                // Sending pass: the same record parsing as before, but GetPayLoad takes one record
                // at a time.
                for (int cnt2 = 0; cnt2 < hexFiles.Length - 1; cnt2++)
                {
                    ReamainingTime = 0;
                    name = hexFiles[cnt2];
                    int len = name.Length;
                    if (len != 0)
                    {
                        string newName = name;
                        newName = newName.Substring(0, len - 2);
                        string typeOfrecord = newName.Substring(0,2);
                        if (typeOfrecord.Equals("02"))
                        {
                            string bytecount = newName.Substring(2, 4);
                            bytecount = newName.Substring(6, 2);
                            if (bytecount.Equals("04"))
                            {
                                array = newName.Substring(8, 4);
                                addressPrefix = "";
                                RAS = true;
                                continue;
                            }
                        }
                        string address = newName.Substring(2, 4);
                        UInt32 currAddress = Convert.ToUInt32(array + address, 16);
                        if ((minAddress <= currAddress) && (RAS != false))
                        {
                            RAS = false;
                            rec_address = Convert.ToUInt32(address,16);
                            addressPrefix = address;
                            addressPrefix = array + address;
                            addressPrefix = Pad0(addressPrefix, 8);
                            cnt = cnt2;
                        }
                        else if (currAddress < minAddress)
                        {
                            continue;
                        }
                        int size = 1;
                        string rec = "";
                        string payload = GetPayLoad(hexFiles, cnt2, ref size, ref rec);
                        // cnt counts on from the segment start, and sending stops once it reaches
                        // the last element.
                        cnt = cnt + size;
                        if(cnt >= hexFiles.Length-1)
                        {
                            break;
                        }
                        payload = addressPrefix + rec + payload;
                        cmdACK.CMD = "RFNPF";
                        cmdACKRadioUpgrade.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                        CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                        setLogSettingsStatus = ResponseStatus.RESPONSE_PENDING;
                        string prog_cmd = "RFNPF" + payload + DeviceCommand.CR;
                        cmdACK.responseStatus = DeviceCommandAck.OK;
                        ExecuteDeviceCommand(prog_cmd);
                        WaitForMS(260);
                        UInt32 len1 = Convert.ToUInt32(address, 16);
                        rec_address = rec_address + Convert.ToUInt32(rec, 16);
                        len1 = Convert.ToUInt32(addressPrefix, 16);
                        addressPrefix = array + rec_address.ToString("X");
                        addressPrefix = Pad0(addressPrefix, 8);
                        prvTime = DateTime.Now;
                        while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                        {
                            DateTime currentTime = DateTime.Now;
                            TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                            if (elapsedTime.Seconds > 5)
                            {
                                break;
                            }
                        }
                        if (cmdACK.responseStatus != DeviceCommandAck.OK)
                        {
                            string errMsg = "";
                            if (cmdACK.responseStatus == DeviceCommandAck.EXECUTION_ERR)
                            {
                                errMsg = "Execution Error.";
                            }
                            else if (cmdACK.responseStatus == DeviceCommandAck.SYNTAX_ERR)
                            {
                                errMsg = "Syntax Error.";
                            }
                            else if (cmdACK.responseStatus == DeviceCommandAck.InvalidCMD)
                            {
                                errMsg = "Invalid Error.";
                            }
                            else if (cmdACK.responseStatus == DeviceCommandAck.ASSERT_ERR)
                            {
                                errMsg = "Assert Error.";
                            }
                            ackresponse = cmdACKPCAdapterUpgrade;
                            sendpcAdapterUpgradeMesage(errMsg+"  Upgrade operation terminated.", true, 0);
                            watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                            rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                            return false;
                        }
                        uint UsedTime = (uint)cnt2 * 160;
                        counting = counting + 1;
                        if ((counting % 10) == 0)
                        {
                            ReamainingTime = CalculateTotalTimefortransfrInMS - UsedTime;
                            ReamainingTime /= 1000;
                            if ((ReamainingTime/60) > 0)
                            {
                                sendDeviceUpgradeMesage(cnt.ToString() + " lines of " + hexFiles.Length.ToString() + " copied.  " + (ReamainingTime/60).ToString() + "  Minutes remaining.");
                            }
                            else
                            {
                                sendDeviceUpgradeMesage(cnt.ToString() + " lines of " + hexFiles.Length.ToString() + " copied.  " + ReamainingTime.ToString() + "  Seconds remaining.");
                            }
                        }
                    }
                }
                sendDeviceUpgradeMesage("Verifying CRC.");
                cmdACK.CMD = "RFFRU";
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                erase_cmd = "RFFRU" + termAddress + DeviceCommand.CR;
                cmdACKRadioUpgrademep.responseStatus = DeviceCommandAck.RESPONSE_NOT_RECEIVED;
                CR_ResponseFlag = ResponseStatus.RESPONSE_PENDING;
                ExecuteDeviceCommand(erase_cmd);
                WaitForMS(160);
                prvTime = DateTime.Now;
                while (CR_ResponseFlag == ResponseStatus.RESPONSE_PENDING)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 20)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                prvTime = DateTime.Now;
                while (cmdACKRadioUpgrademep.responseStatus == DeviceCommandAck.RESPONSE_NOT_RECEIVED)
                {
                    DateTime currentTime = DateTime.Now;
                    TimeSpan elapsedTime = currentTime.Subtract(prvTime);
                    if (elapsedTime.Seconds > 20)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
                
                if (CR_ResponseFlag == ResponseStatus.RESPONSE_SUCCESS)
                {
                    if ((cmdACKRadioUpgrademep.responseStatus == DeviceCommandAck.OK))
                    {
                        string tempStr = cmdACKRadioUpgrademep.deviceid;
                        string[] key = tempStr.Split(new char[] { ':' });
                        if (key.Length >= 3)
                        {
                            if (String.Compare(key[1], "P", true) == 0)
                            {
                                if (key[2].Equals("1"))
                                {
                                    sendpcAdapterUpgradeMesage("Radio Upgrade Passed.", true, 0);
                                }
                                else
                                {
                                    sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                                }
                            }
                            else
                            {
                                sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                            }
                        }
                    }
                    else
                    {
                        sendpcAdapterUpgradeMesage("Radio Upgrade Failed.", true, 0);
                        ackresponse = cmdACKPCAdapterUpgrade;
                        watchDogThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        rawDataThreadStatus = (int)deviceThreadStatus.THREAD_ABORT;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }
            DeviceUpGradeIsinProgress = false;
            return status;
        }
        
        /// <summary>
        /// Left-pads with "0" up to numberof0 characters; longer strings come back unchanged.
        /// Example: ("2A", 4) gives "002A".
        /// </summary>
        private string Pad0(string startAddress, int numberof0)
        {
            while (startAddress.Length < numberof0)
            {
                startAddress = "0" + startAddress;
            }
            return startAddress;
        }

        private string FormatPayLoad(string[] hexFileAddress, Int64 startIndx, ref int numberOFrecord)
        {
            Int64 totalNumberOfLines = hexFileAddress.Length;
            string retString = "";
            int totalLines = (int)startIndx + numberOFrecord;
            if ((startIndx + numberOFrecord) > totalNumberOfLines)
            {
                totalLines = (int)totalNumberOfLines;
            }
            numberOFrecord = 0;
            for (Int64 cnt2 = startIndx; cnt2 < totalLines; cnt2++)
            {
                string name = hexFileAddress[cnt2];
                int len = name.Length;
                if (len != 0)
                {
                    string lenformat = name.Substring(0, len - 2);
                    retString = retString + lenformat;
                    numberOFrecord = numberOFrecord + 1;
                }
            }
            return retString;
        }
        /// <summary>
        /// Concatenates the data digits of up to numberOFrecord records starting at startIndx. It
        /// stops early at an extended linear address record, so one packet never spans two upper
        /// addresses. On return, numberOFrecord holds the records used and programAddress the
        /// payload's byte count in hex.
        /// </summary>
        private string GetPayLoad( string[] hexFileAddress, Int64 startIndx, ref  int numberOFrecord, ref string programAddress)
        {
            // The last element is never read here, matching the callers' loops.
            Int64 totalNumberOfLines = hexFileAddress.Length-1;
            string retString = "";
            int totalLines = (int)startIndx + numberOFrecord;
            if ((startIndx + numberOFrecord) > totalNumberOfLines)
            {
                totalLines = (int)totalNumberOfLines;
            }
            int cntr = 0;
            numberOFrecord = 0;
            for (Int64 cnt2 = startIndx; cnt2 < totalLines; cnt2++)
            {
                cntr++;
                string name = hexFileAddress[cnt2];
                string recordType = name.Substring(0, 2);
                if (recordType.CompareTo("02") == 0 && name.Substring(6, 2).Equals("04"))
                {
                    break;
                }
                numberOFrecord = numberOFrecord + 1;
                int len = Convert.ToInt32(recordType, 16);
                string address = name.Substring(2, 4);
                string reocrdTyp = name.Substring(6, 2);
                retString = retString + name.Substring(8, len*2);
            }
            programAddress = (retString.Length / 2).ToString("X");
            return retString;
        }



        private void GenerateHexPack( string hexfiles, ref string pack)
        {
            int len = hexfiles.Length;
            pack = hexfiles.Substring(0, len - 2);
        }
        private bool ReadSelmetraXmlFile(string fileName, ref string strNewFirmwareData)
        {
            string xmlfileread;
            try
            {

                xmlfileread = File.ReadAllText(fileName); 
                StringReader strReader = new StringReader(xmlfileread);
                XmlTextReader reader = new XmlTextReader(strReader);
                reader.XmlResolver = null;
                bool CanExit = false;
                while (reader.Read())
                {
                    if (CanExit)
                        break;
                    XmlNodeType nType = reader.NodeType;
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "PackageFormatVersion":
                                break;
                            case "ExistingFirmwareVersion":
                                break;
                            case "DeviceModel":
                                break;
                            case "NewFirmwareData":
                                strNewFirmwareData = reader.ReadString();
                                strNewFirmwareData = strNewFirmwareData.Replace("\r", "");
                                strNewFirmwareData = strNewFirmwareData.Replace("\n", "");
                                strNewFirmwareData = strNewFirmwareData.Trim();
                                CanExit = true;
                                break;
                            case "ReleaseNotes":
                                break;
                            case "IsRecalibrationRequired":
                                break;
                            case "NewFirmwareVersion":
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }

}
