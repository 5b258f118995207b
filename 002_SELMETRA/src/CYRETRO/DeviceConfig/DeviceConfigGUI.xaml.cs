/*
 * Drives a dialog for one connected logging device: it shows battery, memory use and firmware,
 * renames the device, edits logging interval and duration, starts or stops logging, clears memory
 * and runs firmware upgrades. Every device command goes through the owning main window, so Owner
 * must be that window. The setter properties and SetDevicestatus must be filled before the window
 * loads. Values shown at load are kept as _Old* snapshots that OK, Cancel and start logging
 * compare against. Upgrades are vetted on the UI thread, then run on a BackgroundWorker whose
 * integer progress codes carry the outcome back for display.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SELMETRA.FWCS;
using Microsoft.Windows.Controls;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Media;
using System.Xml;
using System.Reflection;
using System.Text;
using System.Linq;

namespace CYRETRO.DeviceConfig
{
    /// <summary>
    /// Interaction logic for DeviceConfigGUI.xaml
    /// </summary>
    public partial class DeviceConfigGUI : Window
    {
        /// <summary>
        /// Prefix joined with the device firmware string when the grid loads.
        /// </summary>
        const string versionstring = "Firmware: ";

        /// <summary>
        /// Package metadata filled by the XML package reader below. A field is only overwritten
        /// when its element is present, so a value from an earlier package stays if a later one
        /// lacks that element.
        /// </summary>
        string strPkgFormatVer = "";
        string strExistingFirmwareVersion = "";
        string strDeviceModel = "";
        string strNewFirmwareData = "";
        string strReleaseNotes = "";
        string strIsRecalibrationRequired = "";
        string NewFirmwareVersion = "";
        /// <summary>
        /// Set trimmed by the RadioVersion property, and refreshed from the device during a radio
        /// version check.
        /// </summary>
        string _RadioVersion = "";

        /// <summary>
        /// For .f3u packages this starts at 0 and UpgradeFirmware then sets it to 1 or 2 from the
        /// package model, which picks the parent upgrade call the worker makes.
        /// </summary>
        int UpgradeFileType = 0; //0:f3u 1:rhex 2:hex
        int UpgradeUsingHexORf3u = 0; //0:f3u needed files 1:hex take binary using checksum
        /// <summary>
        /// The _Old* strings hold the values last taken as the device's own. They fill the spinners
        /// at load, are restored by Cancel and are the baseline for detecting edits.
        /// </summary>
        private string _OldDeviceName;
        private string _OldLoggingIntervalDays;
        private string _OldLoggingIntervalMins;
        private string _OldLoggingIntervalSec;
        private string _OldLoggingDurationHrs;
        private string _OldLoggingDurationMins;
        private string _OldRecordingStatus;
        /// <summary>
        /// Local view of whether the device is logging. GetDeviceLoggingStatus resyncs it from the
        /// device, and the Start/Stop button text follows it.
        /// </summary>
        private bool _btnStartStopFlag = false;
        /// <summary>
        /// Path picked in the file dialog; it may be an .f3u, .rhex or .hex file.
        /// </summary>
        string HexFileName = "";
        string _DeviceName = "device-1";
        DeviceStatusFormat _DeviceStatus = new DeviceStatusFormat();
        string _DeviceID = "device ID";
        /// <summary>
        /// Default image, replaced through ImageFilePath.
        /// </summary>
        string strDeviceImagePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\Humidity_1.png";
        string strfirmwareVer = "";
        /// <summary>
        /// Passed to the parent for rename, logging settings, logging mode and clear memory.
        /// _DeviceID is used instead for status, device drop and upgrade calls.
        /// </summary>
        string devicesequenceNo = "";
        /// <summary>
        /// Last battery percentage; it sets the icon and its tooltip.
        /// </summary>
        short battaryLevel = 0;

        DeviceModuleType _moduleType;
        /// <summary>
        /// Created in the Loaded handler. Closing and UpdateDeviceDisconnection read its IsBusy, so
        /// they rely on Loaded having run.
        /// </summary>
        BackgroundWorker deviceUpgradeBackGroundThread;
        SELMETRA.Cyretro.MainWindow parentWindow;
        /// <summary>
        /// Written by DoWork on the worker thread and read by the progress handler to build the
        /// text for code 6000.
        /// </summary>
        AckResonse response;
        /// <summary>
        /// Set when the dialog should close once upgrade feedback has been shown; the progress
        /// handler checks and clears it.
        /// </summary>
        bool AutocloseAfterUpgrade = false;
        /// <summary>
        /// Raised after a successful rename with the sequence number and the new name.
        /// </summary>
        public static event DeviceDataChangedEventHandler OnDeviceDataChanged;

        /// <summary>
        /// Starts with an empty memory bar and the empty battery icon, because a percentage of 0
        /// maps to level 0 whatever the first argument is.
        /// </summary>
        public DeviceConfigGUI()
        {
            InitializeComponent();
            pgrBarMemory.Value = 0;
            battaryLevel = 0;
            BatteryStatus(1, battaryLevel);
        }
       
        /// <summary>
        /// Copies a status snapshot into the dialog: battery level, memory bar, and the logging
        /// duration and interval split into spinner strings. It must run before the window loads,
        /// because the Loaded handler copies those strings into the spinners. Any exception is
        /// swallowed, leaving earlier values in place.
        /// </summary>
        public void SetDevicestatus(DeviceStatusFormat devStatus)
        {
            try
            {
                // The battery level is cast to short. This method does not refresh the icon;
                // Loaded does that.
                battaryLevel = (short)devStatus.powerBatteryLevel;

                _DeviceStatus = devStatus;
                // With a LogTotal of zero the ratio stays 0, and the bar shows 0.
                decimal total = new decimal(0);
               
                // Memory use in percent, rounded up. For 37 used of 400: 0.0925, times 100 is
                // 9.25, and the ceiling is 10. Because the division is done in decimal, 1 of 400
                // still shows as 1.
                if (devStatus.LogTotal > 0)
                      { total = (decimal)(devStatus.logUsed) / devStatus.LogTotal; }
                else
                    pgrBarMemory.Value = 0;
                total = total * 100;
                total = Math.Ceiling(total);
               pgrBarMemory.Value = (double)(total);

                // The duration in seconds becomes days, hours and minutes. For example, 95400
                // seconds gives 1 day, 2 hours and 30 minutes.
                ConvertTohmsDays((uint)devStatus.logduration, ref _OldLoggingIntervalDays, ref _OldLoggingDurationHrs, ref _OldLoggingDurationMins);
                // The hours part of the interval is discarded; the interval spinners only show
                // minutes and seconds.
                string hr1 = "";
                ConvertTohms(devStatus.logInterval, ref hr1, ref _OldLoggingIntervalMins, ref _OldLoggingIntervalSec);
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Splits seconds into strings: sec is the remainder below a minute, and min is the total
        /// of whole minutes, not the minutes past the hour. For 3725 seconds, hr is 1, min is 62
        /// and sec is 5.
        /// </summary>
        void ConvertTohms(uint totalinSecond, 
                                           ref string hr, ref string min, ref string sec)
        {
            uint tsec = totalinSecond;

            uint divmin = tsec / 60;
            uint remsec = tsec % 60;

            uint divhr = divmin / 60;

            hr = divhr.ToString();
            min = divmin.ToString();
            sec = remsec.ToString();
        }
        /// <summary>
        /// Splits seconds into whole days, hours past the day and minutes past the hour; leftover
        /// seconds are dropped. For 90061 seconds: 1 day, 25 - 24 = 1 hour, and 1501 - 1440 - 60 =
        /// 1 minute.
        /// </summary>
        void ConvertTohmsDays(uint totalinSecond, ref string day, ref string hr, ref string min)
        {

            uint tsec = totalinSecond;

            // Integer division throughout. Each smaller unit subtracts what the larger units
            // already account for.
            uint divday = tsec / 86400;
            uint remhm = tsec / 3600 - divday * 24;
            uint remmm = tsec / 60 - divday * 24 * 60 - remhm * 60;

            hr = remhm.ToString();
            min = remmm.ToString();
            day = divday.ToString();
        }
        /// <summary>
        /// Shared spin handler for the five logging spinners. It steps the content by one and
        /// floors it at 0. It then applies limits chosen by the spinner's Name, writing
        /// neighbouring spinners where a limit is hit. Empty content counts as 0; non-numeric
        /// content throws from Convert.
        /// </summary>
        private void ButtonSpinner_Spin(object sender, SpinEventArgs e)
        {
            var spinner = (ButtonSpinner)sender;

            string content = (string)spinner.Content;
            int value = string.IsNullOrEmpty(content) ? 0 : System.Convert.ToInt32(content);

            if (e.Direction == SpinDirection.Increase)
                value++;
            else
                value--;
            // Decreasing below zero is held at 0 before the per-spinner rules run.
            if (value <= 0)
                value = 0;
            // Interval minutes are capped at 60, and reaching 60 zeroes the seconds, so the
            // interval tops out at 60:00. At 0 minutes a 0-second value is raised to 1, so the
            // interval cannot become zero from this spinner.
            if (spinner.Name.CompareTo("btnspinIntmin") == 0)
            {
                if (value >= 60)
                {

                    value = 60;
                    btnspinIntsec.Content = "0";
                }
                if (value <= 0)
                {
                    uint Secvalue = System.Convert.ToUInt32(btnspinIntsec.Content);
                    if (Secvalue <= 0)
                        btnspinIntsec.Content = "1";

                }
            }
            // Interval seconds are forced to 0 while minutes are 60 or more, and otherwise capped
            // at 59. They become 1 when both minutes and seconds would be 0. For example, at 0 min
            // 1 s a decrease gives 0, which is then set back to 1.
            if (spinner.Name.CompareTo("btnspinIntsec") == 0)
            {
                uint minvalue = System.Convert.ToUInt32(btnspinIntmin.Content);
                
                if (minvalue >= 60)
                {
                    value = 0;
                }
                else if (value >= 60)
                {
                    value = 59;
                }
                if (minvalue <= 0 && value <= 0)
                {
                    value = 1;
                }

            }
            // Duration days are capped at 99, and reaching 99 zeroes the hours and minutes
            // spinners, so 99 days is the longest duration entered here.
            if (spinner.Name.CompareTo("btnspinIntDays") == 0)
            {
                if (value >= 99)
                {
                    value = 99;
                    btnspindurhrs.Content = "0";
                    btnspinDurMin.Content = "0";
                }
            }
            // Duration hours are forced to 0 while days are at 99, and otherwise capped at 23.
            if (spinner.Name.CompareTo("btnspindurhrs") == 0)
            {
                uint Daysvalue = System.Convert.ToUInt32(btnspinIntDays.Content);

                if (Daysvalue >= 99)
                {
                    value = 0;
                }
                else if (value >= 23)
                {
                    value = 23;
                }
            }

            // Duration minutes: whatever the local variable name suggests, the value read is the
            // days spinner. While days are at 99 the minutes are forced to 0; otherwise they are
            // capped at 59.
            if (spinner.Name.CompareTo("btnspinDurMin") == 0)
            {
                uint hrsValue = System.Convert.ToUInt32(btnspinIntDays.Content);

                if (hrsValue >= 99)
                {
                    value = 0;
                }
                else if (value >= 60)
                {
                    value = 59;
                }
                
            }
            spinner.Content = value.ToString();
        }

        /// <summary>
        /// Closes the dialog directly, without restoring the spinners as Cancel does.
        /// </summary>
        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Fills the controls from the values set before showing and picks the layout by module
        /// type. It snapshots the name, fills the spinners from the _Old* strings and wires up the
        /// upgrade worker. It also caches Owner as parentWindow for the worker, so Owner must be
        /// set before the window is shown. Any exception is swallowed, leaving the remaining steps
        /// undone.
        /// </summary>
        private void MeterConfigWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                lbldeviceNameLabel.Text = _DeviceID + " " + _DeviceName;
                txtDeviceName.Text = _DeviceName;
                string[] sep = new string[] { ":" };



                string slogmode = (lblStatus.Content.ToString().Split(sep, StringSplitOptions.None))[0].Trim();
                // This value is overwritten just below from the snapshot's logging state.
                _OldRecordingStatus = lblStatus.Content.ToString();

                BatteryStatus(1, battaryLevel);

                textRadioVersion.Text = "Radio: " + _RadioVersion;
                // The start/stop flag starts from the snapshot given through SetDevicestatus or
                // the DeviceStatus property; later status queries may change it.
                if (DeviceStatus.Loggingstate == LoggingState.Logging)
                { 
                    _btnStartStopFlag = true; 
                    _OldRecordingStatus = "Logging";
                }
                else
                { 
                    _btnStartStopFlag = false;
                   _OldRecordingStatus = "Not Logging";
                }
                // Module type 0 hides every logging control (mode 0) and leaves only name editing.
                // Other types keep those controls and only set the Start/Stop button text.
                if (_moduleType == 0)
                {
                    Disable_LogSetting_DMM(0);
                }
                else
                {
                    StartRecording_Toggle();
                }

                // An absolute URI is built from strDeviceImagePath, so ImageFilePath must be a
                // full path.
                Uri resourceUri = new Uri(strDeviceImagePath, UriKind.Absolute);
                BitmapImage bitMapImage = new BitmapImage(resourceUri);
                DeviceImage.Source = bitMapImage;

                _OldDeviceName = txtDeviceName.Text.Trim();
                btnspinIntDays.Content = _OldLoggingIntervalDays;
                btnspinIntmin.Content = _OldLoggingIntervalMins;
                btnspinIntsec.Content = _OldLoggingIntervalSec;
                btnspindurhrs.Content = _OldLoggingDurationHrs;
                btnspinDurMin.Content = _OldLoggingDurationMins;

                // The worker reports progress so that DoWork can hand result codes to the UI
                // thread, where the message boxes are shown.
                deviceUpgradeBackGroundThread = new BackgroundWorker();
                deviceUpgradeBackGroundThread.WorkerReportsProgress = true;
                deviceUpgradeBackGroundThread.WorkerSupportsCancellation = true;
                deviceUpgradeBackGroundThread.DoWork += new DoWorkEventHandler(deviceUpgradeBackGroundThread_DoWork);
                deviceUpgradeBackGroundThread.ProgressChanged += new ProgressChangedEventHandler(deviceUpgradeBackGroundThread_ProgressChanged);
                deviceUpgradeBackGroundThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deviceUpgradeBackGroundThread_RunWorkerCompleted);

                parentWindow = (SELMETRA.Cyretro.MainWindow)this.Owner;

            }
            catch (Exception) { }


        }

        /// <summary>
        /// Runs the upgrade off the UI thread through the parent window and turns the outcome into
        /// a progress code. The codes are: 5000 disconnected, 100 success, 200 invalid package,
        /// 6000 any other non-OK ack, and 0 for a failed result with an OK ack. UpgradeFileType
        /// picks the parent routine: 2 for device firmware, 1 for radio.
        /// </summary>
        public void deviceUpgradeBackGroundThread_DoWork(object sender, DoWorkEventArgs e)
        {
            bool uploadStatus = false;
            response = new AckResonse();
            response.responseStatus = DeviceCommandAck.OK;
            uploadStatus = true;
            // The .f3u path passes the file type through to the parent, while the raw hex path
            // passes 0 as the last argument.
            if (UpgradeUsingHexORf3u == 0)
            {
                if (UpgradeFileType == 2)
                {
                    uploadStatus = parentWindow.UpgradeDevice(HexFileName, _DeviceID, ref response, UpgradeFileType);
                }
                else if (UpgradeFileType == 1)
                {
                    uploadStatus = parentWindow.UpgradeRadio(HexFileName, _DeviceID, ref response, UpgradeFileType);
                }
            }
            else //using hex
            {
                if (UpgradeFileType == 2)
                {
                    uploadStatus = parentWindow.UpgradeDevice(HexFileName, _DeviceID, ref response, 0);
                }
                else if (UpgradeFileType == 1)
                {
                    uploadStatus = parentWindow.UpgradeRadio(HexFileName, _DeviceID, ref response, 0);
                }
            }
            // Disconnection is checked first, so it wins even if the call reported success.
            if ((response.responseStatus == DeviceCommandAck.DEVICE_DISCONNECTED))
            {
                this.deviceUpgradeBackGroundThread.ReportProgress(5000);
                return;
            }
            if (uploadStatus)
                this.deviceUpgradeBackGroundThread.ReportProgress(100);
            else
            {
                // An invalid package status is tested before the generic non-OK case, so it gets
                // its own message.
                if (response.responseStatus == DeviceCommandAck.INVALID_F3U_FILE)
                {
                    this.deviceUpgradeBackGroundThread.ReportProgress(200);
                    return;
                }
                else if (response.responseStatus != DeviceCommandAck.OK)
                {
                    this.deviceUpgradeBackGroundThread.ReportProgress(6000);
                    return;
                }

                // A false result with an OK ack is reported as 0, which the UI shows as a
                // verification failure.
                this.deviceUpgradeBackGroundThread.ReportProgress(0);
            }

        }
        /// <summary>
        /// Runs on the UI thread and maps each code from DoWork to a message box. Success and
        /// disconnection also mark the dialog to close. Any code not listed, including 0, shows the
        /// verification failure text.
        /// </summary>
        private void deviceUpgradeBackGroundThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 100)
            {
                Microsoft.Windows.Controls.MessageBox.Show(this, "Device Upgraded Successfully (and now disconnected)."
                    , "Device Status.", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.No);
                AutocloseAfterUpgrade = true;
            }
            else if (e.ProgressPercentage == 5000)
            {
                Microsoft.Windows.Controls.MessageBox.Show(this, "Device Upgrade terminated.\nDevice Disconnected.", "Device Status.", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.No);
                AutocloseAfterUpgrade = true;
            }
            else if (e.ProgressPercentage == 6000)
            {
                // ErrMsg text followed by the failing command from the shared response, in
                // parentheses.
                string faultMsg = ErrMsg(response.responseStatus);
                faultMsg += " (" + response.CMD + ").";

                Microsoft.Windows.Controls.MessageBox.Show(this, faultMsg + "\nDevice Upgrade terminated..", "Device Status.", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.No);
            }

            else if (e.ProgressPercentage == 200)
            {
                string Msg = "The .f3u file you have selected does not appear to have been properly formatted and is possibly corrupted. \nPlease contact Selmetra support or download the file again from the Selmetra website.";
                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status.", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.No);
            }
            else
            {
                Microsoft.Windows.Controls.MessageBox.Show(this, "Device Upgrade Verification Failed.", "Device Status.", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.No);
            }
            // The flag may also have been set by UpdateDeviceDisconnection during the upgrade.
            // Clearing it before Close keeps a later code from closing again.
            if (AutocloseAfterUpgrade)
            {
                AutocloseAfterUpgrade = false;
                Close();
            }
        }
        /// <summary>
        /// Runs after DoWork returns, whatever the outcome. It restores the update button,
        /// re-enables the controls (mode 1) and resets the cursor.
        /// </summary>
        private void deviceUpgradeBackGroundThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            btnFirmwareUpdate.IsEnabled = true;
            Disable_LogSetting_DMM(1);
            setMouseCursor(false);
        }

        /// <summary>
        /// DragMove throws when the left button is not down, so its errors are swallowed.
        /// </summary>
        private void MeterConfigWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Initial name for the text box and title label; it becomes the rename baseline at load.
        /// </summary>
        public string DeviceName
        {
            set { _DeviceName = value; }
        }
        /// <summary>
        /// Trims the given version. The value is shown as "Radio: ..." at load and in the mismatch
        /// message of a radio upgrade.
        /// </summary>
        public string RadioVersion
            {
            set
            {
                _RadioVersion = value;
                _RadioVersion=_RadioVersion.Trim();
            }
        }
        /// <summary>
        /// Same backing field that SetDevicestatus fills, but setting it here does not update the
        /// memory bar, battery or spinner strings.
        /// </summary>
        public DeviceStatusFormat DeviceStatus
        {
            get
            { return _DeviceStatus; }
            set { _DeviceStatus = value; }
        }
        /// <summary>
        /// Used for status, device drop and upgrade calls, and matched against disconnection
        /// notices.
        /// </summary>
        public string DeviceID
        {
            get { return _DeviceID; }
            set { _DeviceID = value; }
        }
        /// <summary>
        /// Must be an absolute path, because Loaded builds an absolute URI from it.
        /// </summary>
        public string ImageFilePath
        {
            set { strDeviceImagePath = value; }
        }
        /// <summary>
        /// Shown in the firmware label and compared with a package's required existing version for
        /// device upgrades.
        /// </summary>
        public string FirmwareVersion
        {
            set { strfirmwareVer = value; }
        }
        /// <summary>
        /// Maps an ack code to user text for the failure messages in this dialog. Codes without a
        /// case, OK included, fall through to "Invalid Command.".
        /// </summary>
        private string ErrMsg(DeviceCommandAck ERRcode)
        {

            string errMsg="";
            switch (ERRcode)
            {
                case DeviceCommandAck.InvalidCMD:
                    errMsg = "There was a timing conflict, please try again.";
                    break;
                case DeviceCommandAck.RESPONSE_NOT_RECEIVED:
                    errMsg = "No Response From Module.";
                    break;
                case DeviceCommandAck.EXECUTION_ERR:
                    errMsg = "Execution Error.";
                    break;
                case DeviceCommandAck.BadCMD:
                    errMsg = "Bad Command.";
                    break;

                case DeviceCommandAck.ASSERT_ERR:
                    errMsg = "ASSERT.";
                    break;

                case DeviceCommandAck.SPECIFIC_ERR:
                    errMsg = "Specific Error.";
                    break;

                case DeviceCommandAck.SYNTAX_ERR:
                    errMsg = "Syntax Error.";
                    break;

                case DeviceCommandAck.DEVICE_DATA_NOTSAVED:
                    errMsg = "Saved data not matched with the Module data.";
                    break;
                
                default:
                    errMsg = "Invalid Command.";
                    break;

            }
            return errMsg;
        }

        /// <summary>
        /// Sets an application-wide cursor override around blocking device calls; UpdateCursor
        /// applies it at once.
        /// </summary>
        private void setMouseCursor(bool waitorArrow)
        {
            if (waitorArrow == true)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                Mouse.UpdateCursor();
            }
            else
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                Mouse.UpdateCursor();
            }
        }
        /// <summary>
        /// Clears device memory only after a fresh status check shows the device is not logging and
        /// its battery is not at 0, and the user confirms. The parent call runs synchronously on
        /// the UI thread under a wait cursor. On success the memory bar is reset to 0.
        /// </summary>
        private void btncleanMemory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool loggingState = false;
                bool memoryFull = false;
                double batteryLevel = 0;


                bool devstatus = GetDeviceLoggingStatus(ref loggingState, ref memoryFull, ref batteryLevel);
                if (devstatus == false)
                    return;
                // Either the dialog's flag or the fresh device state blocks the operation;
                // GetDeviceLoggingStatus has already synced the flag.
                if (_btnStartStopFlag || loggingState)
                {
                    string infomsg1 = "This operation is not allowed during logging.";
                    Microsoft.Windows.Controls.MessageBox.Show(this, infomsg1, "Clear Memory", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                  
                    return;
                }

                // Only exactly 0 is blocked; any nonzero level is allowed.
                if (batteryLevel == 0)
                {

                    string infomsg2 = "This operation is not allowed because the batteries are too low. Please put new batteries in the device and try again.";
                    Microsoft.Windows.Controls.MessageBox.Show(this, infomsg2, "Clear Memory", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);

                    return;
                }

                string Msg = "Clearing Memory will now start. Do not turn off the device while clearing is in progress.";
                MessageBoxResult retVal = Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Clear Memory", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.No);
                
                // The box offers only OK and Cancel, so only OK goes on.
                if (retVal != MessageBoxResult.Cancel) 
                {
                    if (retVal == MessageBoxResult.OK)
                    {
                        setMouseCursor(true);
                        SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
                        AckResonse response = new AckResonse();
                        bool devCmteStatus = parentForm.SetClearLogData(devicesequenceNo, ref response);
                        setMouseCursor(false);

                        // A non-OK ack shows its error and stops before the boolean result is
                        // looked at.
                        if (response.responseStatus != DeviceCommandAck.OK)
                        {

                            string faultMsg = ErrMsg(response.responseStatus);
                            Microsoft.Windows.Controls.MessageBox.Show(this, faultMsg, "Clear Memory", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                            
                            return;
                        }

                        string returnInfo = "Memory of the device cleared successfully.";
                        if (devCmteStatus == true)
                        {
                            pgrBarMemory.Value = 0;
                            retVal = Microsoft.Windows.Controls.MessageBox.Show(this, returnInfo, "Clear Memory", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                        }
                        else
                        {
                            returnInfo = "Unable to Clear the Memory.";

                            retVal = Microsoft.Windows.Controls.MessageBox.Show(this, returnInfo, "Clear Memory", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);

                        }
                    }
                }

            }
            catch (Exception) { }

            // Reached after the try block completes or after a swallowed exception; the early
            // returns above skip it.
            btncleanMemory.IsEnabled = true;

        }

        /// <summary>
        /// Refreshes the tooltip from the last stored percentage.
        /// </summary>
        private void Batteryimage1_MouseEnter(object sender, MouseEventArgs e)
        {
            Batteryimage1.ToolTip = battaryLevel + "%";
        }

        /// <summary>
        /// Picks one of five battery icons from a percentage and sets the tooltip. The first
        /// argument is only a starting level and is overwritten for 0 to 100. In that range the
        /// level is 0 for 0, 1 for 1–25, 2 for 26–50, 3 for 51–75 and 4 for 76–100. Outside that
        /// range the level passed in is kept, so callers passing 1 get the 25 % icon.
        /// </summary>
        void BatteryStatus(short batteryLevel, short batteryPercent)
        {
            double batteryPercentvalue = 0.0;
            if (batteryPercent == 0)
                batteryLevel = 0;
            else if (batteryPercent > 0 && batteryPercent <= 25)
                batteryLevel = 1;
            else if (batteryPercent > 25 && batteryPercent <= 50)
            {
                // The percentage is scaled against the band's top. For 30: 30 / 50 * 100 = 60,
                // which is above 40, so the level is 2.
                batteryPercentvalue = batteryPercent / 50.0;
                batteryPercentvalue = batteryPercentvalue * 100;
                if (batteryPercentvalue <= 40)
                    batteryLevel = 1;
                else
                    batteryLevel = 2;

            }
            else if (batteryPercent > 50 && batteryPercent <= 75)
            {
                batteryPercentvalue = batteryPercent / 75.0;
                batteryPercentvalue = batteryPercentvalue * 100;
                if (batteryPercentvalue <= 40)
                    batteryLevel = 2;
                else
                    batteryLevel = 3;
            }
            else if (batteryPercent > 75 && batteryPercent <= 100)
            {
                batteryPercentvalue = batteryPercent / 100.0;
                batteryPercentvalue = batteryPercentvalue * 100;
                if (batteryPercentvalue <= 40)
                    batteryLevel = 3;
                else
                    batteryLevel = 4;
            }
            
            // Image load errors are swallowed, leaving the previous icon.
            try
            {
                Batteryimage1.ToolTip = batteryPercent + "%";
                switch (batteryLevel)
                {
                    case 0:
                        Batteryimage1.Source = new ImageSourceConverter().ConvertFromString(System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\Empty_battery.png") as ImageSource;
                        break;
                    case 1:
                        Batteryimage1.Source = new ImageSourceConverter().ConvertFromString(System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\25%_battery.png") as ImageSource;
                        break;
                    case 2:
                        Batteryimage1.Source = new ImageSourceConverter().ConvertFromString(System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\50%_battery.png") as ImageSource;
                        break;
                    case 3:
                        Batteryimage1.Source = new ImageSourceConverter().ConvertFromString(System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\75%_battery.png") as ImageSource;
                        break;
                    case 4:
                        Batteryimage1.Source = new ImageSourceConverter().ConvertFromString(System.AppDomain.CurrentDomain.BaseDirectory + "\\images\\Full_battery.png") as ImageSource;
                        break;

                }
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Puts the snapshot values back into the name box and the spinners, then closes; nothing
        /// is sent to the device.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtDeviceName.Text = _OldDeviceName;

                btnspinIntDays.Content = _OldLoggingIntervalDays;
                btnspinIntmin.Content = _OldLoggingIntervalMins;
                btnspinIntsec.Content = _OldLoggingIntervalSec;
                btnspindurhrs.Content = _OldLoggingDurationHrs;
                btnspinDurMin.Content = _OldLoggingDurationMins;

                Close();
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Queries the device through the parent and returns true only on an OK ack, filling the
        /// logging state, memory-full flag and battery level by ref. On OK it also resyncs the
        /// start/stop flag and button text, the memory bar and the battery icon. On failure it
        /// shows the error and returns false, and every caller then aborts or skips its update.
        /// </summary>
        bool GetDeviceLoggingStatus(ref bool logstatus, ref bool ismemoryFull, ref double batteryLevel)
        {
            //checking device state before updating again.
            SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
            // The current bar value is passed in by ref as the starting percentage.
            decimal percentFull = new decimal(pgrBarMemory.Value);

            AckResonse response = new AckResonse();
            response.responseStatus = DeviceCommandAck.OK;
            logstatus = parentForm.GetDeviceStatus(_DeviceID, ref ismemoryFull, ref percentFull, ref batteryLevel, ref response);

            if (response.responseStatus == DeviceCommandAck.OK)
            {
                if (_btnStartStopFlag != logstatus)
                {
                    _btnStartStopFlag = logstatus;
                    StartRecording_Toggle();
                }
                if (ismemoryFull == true)
                    pgrBarMemory.Value = 100;
                else
                    pgrBarMemory.Value = (double)(percentFull);
                    // Whatever its indentation, this call is outside the else, so the battery icon
                    // is refreshed on both memory branches.
                    BatteryStatus(1, (short)(batteryLevel));
            }
            else
            {
                string faultMsg = ErrMsg(response.responseStatus);
                faultMsg += "\nFailed to retrieve device status.";
                faultMsg += "\nPlease try again.";
                
                Microsoft.Windows.Controls.MessageBox.Show(this, faultMsg, "Device Status ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Applies edits and closes. A rename goes first if the name changed. Logging settings
        /// follow if any spinner differs from its snapshot and the device is not logging. Each
        /// step's result is added to one summary shown at the end, and the dialog closes on every
        /// path, exceptions included.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isLogsettingUpdated = false;
                string info="";
                // The name is compared trimmed, and an empty box skips the rename. The name is
                // sent both as text and as UTF-8 hex.
                if (!txtDeviceName.Text.Trim().Equals(_OldDeviceName.Trim()))
                    if (txtDeviceName.Text.Length > 0)
                    {
                        string strDeviceName = txtDeviceName.Text.Trim();
                        string[] sep = new string[] { ":" };
                        string slogmode = (lblStatus.Content.ToString().Split(sep, StringSplitOptions.None))[0].Trim();
                        string strhexdeviceName = "";
                        if (strDeviceName.Length > 0)
                            strhexdeviceName = convertToHexaStringUTF8(strDeviceName);
                        if (strhexdeviceName.Length > 0)
                        {
                            isLogsettingUpdated = true;
                            setMouseCursor(true);
                            SELMETRA.Cyretro.MainWindow parentWnd = (SELMETRA.Cyretro.MainWindow)this.Owner;
                            AckResonse response = parentWnd.SetSlaveDeviceName(devicesequenceNo, strDeviceName, strhexdeviceName);
                            setMouseCursor(false);
                            if (response.responseStatus == DeviceCommandAck.OK)
                            {
                                lbldeviceNameLabel.Text = _DeviceID + " " + strDeviceName;
                                _OldDeviceName = strDeviceName;
                                // The static event is raised with an empty third argument.
                                OnDeviceDataChanged(devicesequenceNo, strDeviceName, "");
                                info = "Name Changed successfully.";
                            }
                            else
                            {
                                info = "Failed to change Name.";
                                string faultMsg = ErrMsg(response.responseStatus);
                                info += "\n" + faultMsg;
                            }
                        }
                    }

                bool isLoggingUpdated = false;
                // Each differing spinner marks a change and also moves its snapshot to the new
                // value at once, before the device has accepted it.
                if (!((string)btnspinIntDays.Content).Trim().Equals(_OldLoggingIntervalDays))
                {
                    isLoggingUpdated = true;
                    _OldLoggingIntervalDays = ((string)btnspinIntDays.Content).Trim();
                }

                if (!((string)btnspinIntmin.Content).Trim().Equals(_OldLoggingIntervalMins))
                {
                    isLoggingUpdated = true;
                    _OldLoggingIntervalMins = ((string)btnspinIntmin.Content).Trim();
                }
                if (!((string)btnspinIntsec.Content).Trim().Equals(_OldLoggingIntervalSec))
                {
                    isLoggingUpdated = true;
                    _OldLoggingIntervalSec = ((string)btnspinIntsec.Content).Trim();
                }
                if (!((string)btnspindurhrs.Content).Trim().Equals(_OldLoggingDurationHrs))
                {
                    isLoggingUpdated = true;
                    _OldLoggingDurationHrs = ((string)btnspindurhrs.Content).Trim();
                }
                if (!((string)btnspinDurMin.Content).Trim().Equals(_OldLoggingDurationMins))
                {
                    isLoggingUpdated = true;
                    _OldLoggingDurationMins = ((string)btnspinDurMin.Content).Trim();
                }

                // The interval is minutes * 60 + seconds. The duration is days * 86400 + hours *
                // 3600 + minutes * 60, with the days spinner feeding the duration. Example: 5 min
                // 0 s gives 300, and 1 day 2 h 30 min gives 95400.
                uint minvalue = System.Convert.ToUInt32(btnspinIntmin.Content);
                uint secvalue = System.Convert.ToUInt32(btnspinIntsec.Content);

                uint logintervalmin = (minvalue * 60);
                uint logintervalsec = (secvalue);
                uint logIntervaltime = logintervalmin + logintervalsec;
                uint logdaysintervalsec = (System.Convert.ToUInt32(btnspinIntDays.Content)) * 24 * 60 * 60;
                uint logdurationhrs = (System.Convert.ToUInt32(btnspindurhrs.Content)) * 60 * 60; ;
                uint logdurationmins = (System.Convert.ToUInt32(btnspinDurMin.Content)) * 60;
                uint logdurationtime = logdaysintervalsec + logdurationhrs + logdurationmins;
                SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;

                bool loggingState = false;
                bool memoryFull = false;
                double batteryLevel = 0;
                // Status is only queried when something changed. A failed query cancels the
                // logging update after showing its own error.
                if (isLoggingUpdated == true)
                {
                    bool devstatus = GetDeviceLoggingStatus(ref loggingState, ref memoryFull, ref batteryLevel);
                    if (devstatus == false)
                        isLoggingUpdated = false;
                }
                // While logging, logging settings are never sent. The refusal message appears only
                // when there was a logging edit and no rename attempt.
                if ((_btnStartStopFlag == true)||(loggingState==true))
                {
                    if (isLogsettingUpdated == false)
                    {
                        if (isLoggingUpdated == true)
                        {
                            string Msg = "This operation is not allowed during logging.";
                            Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                        }
                    }
                    isLoggingUpdated = false;
                }

                // A nonzero duration shorter than the interval needs confirmation, and a zero
                // duration skips this check. Example: a 300 s interval with a 240 s duration
                // prompts, and Cancel drops the update.
                if (logdurationtime > 0 && logdurationtime < logIntervaltime)
                {
                    if (isLoggingUpdated == true)
                    {
                        string Msg = "The current Logging Duration has been set to a value less than the Logging Interval.\nPlease be sure these settings are what you intend before you start logging.";
                        MessageBoxResult msgstatus = Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                       
                        if (msgstatus != MessageBoxResult.OK)
                        {
                            isLoggingUpdated = false; //CANCEL
                        }
                    }
                }
                if (isLoggingUpdated == true)
                {
                    setMouseCursor(true);
                    // Both values are sent as decimal strings of seconds, duration first.
                    AckResonse response = parentForm.SetLoggingSetting(devicesequenceNo, logdurationtime.ToString(), logIntervaltime.ToString());
                    setMouseCursor(false);
                    if (response.responseStatus == DeviceCommandAck.OK)
                    {
                        info += "\n";
                        info += "Logging Interval and Logging Duration updated.";
                    }
                    else
                    {
                        info += "\n";
                        info += "Failed to update Logging Interval and Logging duration.";
                        string faultMsg = ErrMsg(response.responseStatus);
                        info += "\n";
                        info += faultMsg;
                    }
                }
                // The summary appears only if a rename was attempted or settings were sent.
                // Without a rename it begins with a newline.
                if ((isLogsettingUpdated == true)||(isLoggingUpdated == true))
                {
                    string label = "Device Status ";

                    Microsoft.Windows.Controls.MessageBox.Show(this, info, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                }
                Close();
            }
            catch (Exception e1)
            {
                e1.ToString();
                Close();
            }
        }

        /// <summary>
        /// Same comparisons and totals as in OK, but read-only. It returns the interval and
        /// duration in seconds by ref and reports whether any spinner differs from its snapshot,
        /// leaving the snapshots unchanged.
        /// </summary>
        bool VarifyChangesInLogIntervalAndDuration(ref uint Logduration, ref uint logInterval)
        {
            bool changed = false;
            if (!((string)btnspinIntDays.Content).Trim().Equals(_OldLoggingIntervalDays))
            {
                changed = true;
            }
            if (!((string)btnspinIntmin.Content).Trim().Equals(_OldLoggingIntervalMins))
            {
                changed = true;
            }
            if (!((string)btnspinIntsec.Content).Trim().Equals(_OldLoggingIntervalSec))
            {
                changed = true;
            }
            if (!((string)btnspindurhrs.Content).Trim().Equals(_OldLoggingDurationHrs))
            {
                changed = true;
            }
            if (!((string)btnspinDurMin.Content).Trim().Equals(_OldLoggingDurationMins))
            {
                changed = true;
            }

            uint minvalue = System.Convert.ToUInt32(btnspinIntmin.Content);
            uint secvalue = System.Convert.ToUInt32(btnspinIntsec.Content);

            uint logintervalmin = (minvalue * 60);
            uint logintervalsec = (secvalue);
            uint logIntervaltime = logintervalmin + logintervalsec;
            uint logdaysintervalsec = (System.Convert.ToUInt32(btnspinIntDays.Content)) * 24 * 60 * 60;
            uint logdurationhrs = (System.Convert.ToUInt32(btnspindurhrs.Content)) * 60 * 60; ;
            uint logdurationmins = (System.Convert.ToUInt32(btnspinDurMin.Content)) * 60;
            uint logdurationtime = logdaysintervalsec + logdurationhrs + logdurationmins;
            logInterval = logIntervaltime;
            Logduration = logdurationtime;

            return changed;

        }

        /// <summary>
        /// Commits the current spinner values as the new snapshots; it is called just before the
        /// settings are sent at logging start.
        /// </summary>
        void UpdateLogstatus()
        {
            _OldLoggingDurationMins = ((string)btnspinDurMin.Content).Trim();
            _OldLoggingDurationHrs = ((string)btnspindurhrs.Content).Trim();

            _OldLoggingIntervalSec = ((string)btnspinIntsec.Content).Trim();
            _OldLoggingIntervalMins = ((string)btnspinIntmin.Content).Trim();
            _OldLoggingIntervalDays = ((string)btnspinIntDays.Content).Trim();
        }
        /// <summary>
        /// Writes each UTF-16 code unit as uppercase hex with no padding. "A" becomes 41, but a
        /// newline becomes just A, so the width varies per character.
        /// </summary>
        string convertToHexaString(string userName)
        {
            string username1 = "";
            for (int i = 0; i < userName.Length; i++)
            {
                System.Char c = userName[i];
                int a = System.Convert.ToInt32(c);
                username1 += String.Format("{0:X}", a);
            }
            return username1;
        }
        /// <summary>
        /// Encodes the name as UTF-8 and writes each byte as two uppercase hex digits. For "Aé" the
        /// bytes 41 C3 A9 give "41C3A9". On an error it returns what was built so far, possibly
        /// empty, and an empty result makes OK skip the rename.
        /// </summary>
        string convertToHexaStringUTF8(string userName)
        {
            string username1 = "";
            try
            {
                System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
                System.Text.Encoding utf16 = System.Text.Encoding.Unicode;

                byte[] utfBytes = utf16.GetBytes(userName);
                byte[] hexBytes = System.Text.Encoding.Convert(utf16, utf8, utfBytes);

                foreach (byte b in hexBytes)
                {
                    int a = System.Convert.ToByte(b);
                    username1 += String.Format("{0:X2}", a);
                }
            }
            catch (Exception) { }
            return username1;
        }

        /// <summary>
        /// Restores the spinners from the snapshots; used when the user cancels the short-duration
        /// warning before starting logging.
        /// </summary>
        void RevertTheChanges()
        {
            btnspinIntDays.Content = _OldLoggingIntervalDays;
            btnspinIntmin.Content = _OldLoggingIntervalMins;
            btnspinIntsec.Content = _OldLoggingIntervalSec;
            btnspindurhrs.Content = _OldLoggingDurationHrs;
            btnspinDurMin.Content = _OldLoggingDurationMins;
        }
        /// <summary>
        /// Before logging starts, sends any edited interval and duration. It returns the ack, which
        /// is OK if nothing was sent, and sets msg to the success text for the start summary. It
        /// sets cancel when the user declines the short-duration warning or the device rejects the
        /// settings. It never sets cancel back to false, so callers pass it in false.
        /// </summary>
        AckResonse UpdateLogsettingAndDurationBeforeStarLogging(ref string msg, ref bool cancel)
        {
            bool isLogsettingUpdated = false;
            AckResonse response = new AckResonse();
            response.responseStatus = DeviceCommandAck.OK;
            msg = "";
            try
            {
                uint logduration = 0;
                uint logInterval = 0;
                if (VarifyChangesInLogIntervalAndDuration(ref logduration, ref logInterval) == true)
                {
                    isLogsettingUpdated = true;

                    // Example: an interval of 600 s with a duration of 300 s asks for
                    // confirmation, and Cancel reverts the spinners and aborts the start.
                    if (logduration > 0 && logduration < logInterval)
                    {
                        string Msg = "The current Logging Duration has been set to a value less than the Logging Interval.\nPlease be sure these settings are what you intend before you start logging.";
                        MessageBoxResult msgstatus = Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                       

                        if (msgstatus == MessageBoxResult.OK)
                        {
                            isLogsettingUpdated = true;
                        }
                        else
                        {
                            isLogsettingUpdated = false;
                            cancel = true;
                            RevertTheChanges();
                        }
                    }

                    if (isLogsettingUpdated == true)
                    {
                        // Snapshots are committed before the send, so after a failed send they
                        // still match the spinners.
                        UpdateLogstatus();
                        setMouseCursor(true);
                        SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
                        response = parentForm.SetLoggingSetting(devicesequenceNo, logduration.ToString(), logInterval.ToString());
                        setMouseCursor(false);

                        if (response.responseStatus == DeviceCommandAck.OK)
                        {
                            msg = "Logging Interval and Logging Duration updated.";
                        }
                        else
                        {
                            cancel = true;
                            string label = "Device Status ";
                            string faultMsg = ErrMsg(response.responseStatus);
                            msg = "Failed to update Logging Interval and Logging Duration.";
                            faultMsg += "\n" + msg;
                            faultMsg += "\nPlease try again.";


                            Microsoft.Windows.Controls.MessageBox.Show(this, faultMsg, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                        }
                    }
                }
            }
            catch (Exception) { }
            return response;
        }
        /// <summary>
        /// Tells the user that the device's logging state differs from what the dialog showed. Its
        /// only caller uses it when the fresh status flipped the flag; with equal states msg would
        /// stay empty.
        /// </summary>
        void ManuallyUpdatedDevice(bool prevstate, bool currentState)
        {
            string msg = "";
            string label = "Device Status ";
            if (prevstate == true)
            {
                if (currentState == false)
                    msg = "The connected device is not currently logging.";

            }
            else if (prevstate == false)
            {
                if (currentState == true)
                    msg = "The connected device is already logging.";
            }
            Microsoft.Windows.Controls.MessageBox.Show(this, msg, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
        }
        /// <summary>
        /// Toggles logging. It refreshes status and stops if the device had already changed state,
        /// and it refuses to start with full memory. Before a start it pushes pending settings. It
        /// then sends opt 1 (start) or 0 (stop) and flips the flag only on success.
        /// </summary>
        private void btnStarRec_Click(object sender, RoutedEventArgs e)
        {
            string msg = "";
            // Captured before the status query, because GetDeviceLoggingStatus may flip the flag.
            // A difference afterwards means the state changed outside this dialog, and the button
            // text has already been updated.
            bool prevState = _btnStartStopFlag;

            bool memoryFull = false;
            bool logState = false;
            double batteryLevel = 0;

            bool devstatus = GetDeviceLoggingStatus(ref logState, ref memoryFull, ref batteryLevel);
            if (devstatus == false)
                return;
            string label = "Device Status ";
            if (_btnStartStopFlag != prevState)
            {
                ManuallyUpdatedDevice(prevState, _btnStartStopFlag);
                return;
            }

            // Full memory blocks only starting; stopping is still allowed.
            if ((memoryFull == true)&&(_btnStartStopFlag==false))
            {
                string errMsg = "The module can't start logging because logging memory is 100% full. \nTo allow logging to start, please Clear Memory first and then select Start Logging again.";
                Microsoft.Windows.Controls.MessageBox.Show(this, errMsg, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                return;
            }

            if (_btnStartStopFlag == false)
            {
                bool cancelFlag = false;
                UpdateLogsettingAndDurationBeforeStarLogging(ref msg, ref cancelFlag);
                if (cancelFlag == true)
                    return;
            }
            try
            {
                int opt = 0;
                
                string info = "";
                if (_btnStartStopFlag == true)
                {
                    info = "Logging Stopped.";
                    opt = 0;
                }
                else
                {
                    opt = 1;
                    info = "Logging Started.";
                    // msg holds the settings text from the pre-start step, or is empty.
                    info += "\n" + msg;

                }
                setMouseCursor(true);
                SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
                AckResonse response = new AckResonse();
                response.responseStatus = DeviceCommandAck.OK;

                bool devCmteStatus = parentForm.SetLoggingMode(devicesequenceNo, opt, ref response);
                setMouseCursor(false);

                // A non-OK ack ends here without touching the flag.
                if (response.responseStatus != DeviceCommandAck.OK)
                {
                    string faultMsg = ErrMsg(response.responseStatus);

                    Microsoft.Windows.Controls.MessageBox.Show(this, faultMsg, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                    return;
                }

                if (devCmteStatus == true)
                {
                    if (opt == 1)
                    {
                        _btnStartStopFlag = true;
                        Microsoft.Windows.Controls.MessageBox.Show(this, info, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                    }
                    else if (opt == 0)
                    {
                        _btnStartStopFlag = false;
                        Microsoft.Windows.Controls.MessageBox.Show(this, info, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);
                    }
                    StartRecording_Toggle();
                }
                else
                {

                    if (opt == 1)
                    {
                        info = "Failed to start Logging.";
                        Microsoft.Windows.Controls.MessageBox.Show(this, info, label, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.No);

                    }
                    else if (opt == 0)
                    {
                        info = "Failed to stop Logging.";
                        Microsoft.Windows.Controls.MessageBox.Show(this, info, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);

                    }

                }
            }
            catch (Exception) { }
        }
       
        /// <summary>
        /// Starts a firmware upgrade after a fresh status check, battery and logging guards, and
        /// handling other live devices. The chosen file's extension sets the upgrade mode, and .f3u
        /// packages must also pass the UpgradeFirmware checks. The worker then runs the upgrade
        /// while the controls are locked and the cursor waits; RunWorkerCompleted undoes both.
        /// </summary>
        private void btnFirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            string label = "Device Status ";
            bool memoryFull = false;
            bool logState=false;
            double batteryLevel = 0;
            bool devstatus = GetDeviceLoggingStatus(ref logState, ref memoryFull, ref batteryLevel);
            if (devstatus == false)
                return;


            if (batteryLevel == 0)
            { 
                string Msg = "This operation is not allowed because the batteries are too low. Please put new batteries in the device and try again.";
                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                return;
            }
            // Only the flag is checked here, because GetDeviceLoggingStatus has just synced it
            // with the device.
            if (_btnStartStopFlag == true)
            {
                string Msg = "This operation is not allowed during logging.";

                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                return;
            }

            try
            {
                SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
                // The first call, with true, returns a count: above 1 the user must confirm, and 0
                // aborts with no message. The call is then repeated with false.
                int DevicealiveCount = parentForm.ExecuteDeviceDropCommand(_DeviceID, true);
                string Msg = "Click OK to release other devices and continue with the operation. Click Cancel to abort operation.";
                MessageBoxResult result = MessageBoxResult.Yes;
                if (DevicealiveCount > 1)
                {
                    result = Microsoft.Windows.Controls.MessageBox.Show(this, Msg, label, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.No);
                       
                    if (result == MessageBoxResult.Cancel)
                        return;
                }
                else if (DevicealiveCount == 0)
                    return;


                // An empty stored folder defaults to the user's Documents folder. After a pick it
                // becomes the chosen file's folder for next time.
                if (MivatecConstants.UpgradeFolderPath.Length == 0)
                {
                    MivatecConstants.UpgradeFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                DevicealiveCount = parentForm.ExecuteDeviceDropCommand(_DeviceID, false);

                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.InitialDirectory = MivatecConstants.UpgradeFolderPath;

                dlg.DefaultExt = ".hex";
                dlg.DefaultExt = ".hex";
                // Only .f3u is listed, but .rhex and .hex files can still be picked through All
                // Files.
                dlg.Filter = "Update Package (*.f3u)|*.f3u|All Files(*.*)|*.*";
                Nullable<bool> FWresult = dlg.ShowDialog();
                if (FWresult == true)
                {
                    HexFileName = dlg.FileName;

                    MivatecConstants.UpgradeFolderPath = Path.GetDirectoryName(HexFileName);
                    string fileExe = Path.GetExtension(HexFileName);
                    // Extensions are compared case-insensitively. .f3u gives type 0 in package
                    // mode; .rhex gives type 1 and .hex type 2 in raw mode. Anything else aborts.
                    if (string.Compare(fileExe, ".f3u", true) == 0)
                    {
                        UpgradeFileType = 0;
                        UpgradeUsingHexORf3u = 0;
                    }
                    else if (string.Compare(fileExe, ".rhex", true) == 0)
                    {
                        UpgradeFileType = 1;
                        UpgradeUsingHexORf3u = 1;
                    }
                    else if (string.Compare(fileExe, ".hex", true) == 0)
                    {
                        UpgradeFileType = 2;
                        UpgradeUsingHexORf3u = 1;
                    }
                    else
                    {
                        string Msg1 = "Unknown file type; aborting firmware update.";
                        Microsoft.Windows.Controls.MessageBox.Show(this, Msg1, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                        return;
                    }

                    // The shared cancel flag is cleared before the vetting dialogs, which set it
                    // when the user cancels.
                    MivatecConstants.UpgradeCancel = false;
                    if (UpgradeUsingHexORf3u == 0) 
                    {
                        bool isValidUpgrade = UpgradeFirmware();
                        if (!isValidUpgrade)
                        {
                            return;
                        }
                    }


                    // Every result comes back through the progress codes rather than here.
                    deviceUpgradeBackGroundThread.RunWorkerAsync();
                    btnFirmwareUpdate.IsEnabled = false;
                    Disable_LogSetting_DMM(2);
                    setMouseCursor(true);
                }
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Vets an .f3u package through a fixed chain of checks and dialogs and returns true only
        /// if all pass. The chain is: parse, format version, intro with release notes, an extra
        /// warning for device firmware on nonzero module types, license, model match,
        /// existing-version match, an optional recalibration prompt and a final caution. It also
        /// sets UpgradeFileType to 1 or 2 from the package model.
        /// </summary>
        bool UpgradeFirmware()
        {
            //first check file format version 
              if (!ReadFluckXmlFile(HexFileName))
                return false;

            // Fails when the package format needs a newer application version than the running
            // entry assembly.
            bool formatStatus = CompareVersionNumber(strPkgFormatVer);
            string ErrMsg;
            if (!formatStatus)
            {
                ErrMsg = "A newer version of the Selmetra SW3000 software is required to perform a software update using this firmware.";
                ErrMsg += "\nPlease visit the Selmetra web site for information on updates to the Selmetra SW3000 PC Software Utility.";

                Microsoft.Windows.Controls.MessageBox.Show(this, ErrMsg, "Device Status ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                return false;
            }

            // Notes count as present only if something other than line breaks and whitespace
            // remains.
            bool isthereReleaseNotes = false;
            string ReleaseNotestemp = strReleaseNotes;
            ReleaseNotestemp = ReleaseNotestemp.Replace("\r", "");
            ReleaseNotestemp = ReleaseNotestemp.Replace("\n", "");
            ReleaseNotestemp = ReleaseNotestemp.Trim();
            if (ReleaseNotestemp.Length > 0)
                isthereReleaseNotes = true;


            fwupgradevalidation.FirmwareUpdateIntro frmcaution = new fwupgradevalidation.FirmwareUpdateIntro();
            // A package whose model equals this literal (case-insensitive) is treated as radio
            // firmware (type 1); any other model is device firmware (type 2).
            if (string.Compare(strDeviceModel, "FWCS", true) == 0)
            {
                frmcaution.FWVersion(NewFirmwareVersion, "FWCS Radio", isthereReleaseNotes);
                UpgradeFileType = 1;
            }
            else
            {
                frmcaution.FWVersion(NewFirmwareVersion, strDeviceModel, isthereReleaseNotes);
                UpgradeFileType = 2;
            }
            frmcaution.ReleaseNote(strReleaseNotes); ;
            frmcaution.Owner = this;
            frmcaution.ShowDialog();

            
            // Each dialog signals Cancel through the shared static flag rather than a return
            // value, so the flag is checked after every ShowDialog.
            if (MivatecConstants.UpgradeCancel)
                return false;

            if ((_moduleType != 0) && (UpgradeFileType == 2))
            {
                fwupgradevalidation.frmwarning frmwarn = new fwupgradevalidation.frmwarning();
                frmwarn.Owner = this;
                frmwarn.ShowDialog();

                if (MivatecConstants.UpgradeCancel)
                    return false;
            }

            fwupgradevalidation.frmLicenseAgreement frmlicenseAgreement = new fwupgradevalidation.frmLicenseAgreement();
            frmlicenseAgreement.Owner = this;
            frmlicenseAgreement.ShowDialog();

            if (MivatecConstants.UpgradeCancel)
                return false;

          
            // The module type indexes the device name list. An index past its end keeps the
            // fallback name for the model check.
            int iModelType = (int)_moduleType;
            string SelmetraDevices = "SELMETRA Unknown";
            if (iModelType < MivatecConstants.DEVICELIST.Count())
                SelmetraDevices = MivatecConstants.DEVICELIST[iModelType];

            // Only device firmware is tied to the module's model; radio packages skip this check.
            if ((UpgradeFileType == 2) && (isValidModule(SelmetraDevices) ==  false))
            {
                string Msg = "Cannot update " + SelmetraDevices + " instrument with " + strDeviceModel + " firmware. Aborting.";
                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                 
                return false;
            }

            // The package applies to one exact installed version. The mismatch message shows the
            // device or the radio version to match the package type.
            if (isValidVersion() == false)
            {
                string ver = strfirmwareVer;
                if (UpgradeFileType == 1)
                    ver = _RadioVersion;
                string Msg = "This firmware update file only updates instruments running firmware version " + strExistingFirmwareVersion + " \nYour instrument currently is running firmware version " + ver + ".";
                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);

                return false;
            }

            // Only the exact strings 1, True or Yes, compared case-sensitively, ask for
            // confirmation; any other value goes on without a prompt.
            if ((strIsRecalibrationRequired.CompareTo("1") == 0) || (strIsRecalibrationRequired.CompareTo("True") == 0) || (strIsRecalibrationRequired.CompareTo("Yes") == 0))
            {
                string Msg = "WARNING:\nThis instrument will require calibration after it is updated with this firmware.\nDo you wish to proceed with the firmware update?";
                MessageBoxResult ret = Microsoft.Windows.Controls.MessageBox.Show(this, Msg, "Device Status ", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.No);

              
                if (ret == MessageBoxResult.Cancel)
                    return false;
            }

            //Caution
            fwupgradevalidation.frmCaution frmCaution = new fwupgradevalidation.frmCaution();
            frmCaution.Owner = this;
            frmCaution.ShowDialog();

            if (MivatecConstants.UpgradeCancel)
                return false;
            return true;

        }

        /// <summary>
        /// Case-insensitive ordinal equality between the device's list name and the package's
        /// model.
        /// </summary>
        bool isValidModule(string modelfromdevice)
        {
            int ret = string.Compare(modelfromdevice, strDeviceModel, StringComparison.OrdinalIgnoreCase);
            if (ret == 0)
                return true;
            return false;
        }
        /// <summary>
        /// Compares, case-insensitively, the package's required existing version with the running
        /// one. For type 2 that is the stored device firmware string. For type 1 it is a radio
        /// version fetched from the device now, which also updates _RadioVersion. Any other type
        /// returns false.
        /// </summary>
        bool isValidVersion()
        {
            if (UpgradeFileType == 2)
            { 
                if(string.Compare(strExistingFirmwareVersion, strfirmwareVer, true) == 0)
                    return true;
            }
            else if (UpgradeFileType == 1)
            {
              AckResonse response  = new AckResonse();
              SELMETRA.Cyretro.MainWindow parentForm = (SELMETRA.Cyretro.MainWindow)this.Owner;
              _RadioVersion = parentForm.GetSlaveDeviceRadioVersion(_DeviceID, ref response);
              _RadioVersion = _RadioVersion.Trim();
              if (string.Compare(strExistingFirmwareVersion, _RadioVersion, true) == 0)
                  return true;
            }
            return false;
        }
        /// <summary>
        /// Reads the whole package as XML and copies the text of six known elements into the
        /// package fields. All of them except ReleaseNotes have CR/LF stripped and are trimmed;
        /// ReleaseNotes is kept as read. Other elements are ignored. Any read or parse error shows
        /// the corrupt-package message and returns false.
        /// </summary>
        bool ReadFluckXmlFile(string fileName)
        {
            try
            {

                string xmlString = File.ReadAllText(fileName);
                System.IO.StringReader strReader = new System.IO.StringReader(xmlString);

                XmlTextReader xmlFile = new XmlTextReader(strReader);
                // A null resolver keeps the reader from fetching external resources such as DTDs
                // that the file references.
                xmlFile.XmlResolver = null;
                while (xmlFile.Read())
                {
                    if (xmlFile.IsStartElement())
                    {
                        switch (xmlFile.Name)
                        {
                            case "PackageFormatVersion":
                                // ReadString returns the element's text content.
                                strPkgFormatVer = xmlFile.ReadString();
                                strPkgFormatVer = strPkgFormatVer.Replace("\r", "");
                                strPkgFormatVer = strPkgFormatVer.Replace("\n", "");
                                strPkgFormatVer = strPkgFormatVer.Trim();
                                break;
                            case "ExistingFirmwareVersion":
                                strExistingFirmwareVersion = xmlFile.ReadString();
                                strExistingFirmwareVersion = strExistingFirmwareVersion.Replace("\r", "");
                                strExistingFirmwareVersion = strExistingFirmwareVersion.Replace("\n", "");
                                strExistingFirmwareVersion = strExistingFirmwareVersion.Trim();
                                break;
                            case "DeviceModel":
                                strDeviceModel = xmlFile.ReadString();
                                strDeviceModel = strDeviceModel.Replace("\r", "");
                                strDeviceModel = strDeviceModel.Replace("\n", "");
                                strDeviceModel = strDeviceModel.Trim();
                                break;
                            case "NewFirmwareVersion":
                                NewFirmwareVersion = xmlFile.ReadString();
                                NewFirmwareVersion = NewFirmwareVersion.Replace("\r", "");
                                NewFirmwareVersion = NewFirmwareVersion.Replace("\n", "");
                                NewFirmwareVersion = NewFirmwareVersion.Trim();
                                break;
                            case "ReleaseNotes":
                                strReleaseNotes = xmlFile.ReadString();
                                break;
                            case "IsRecalibrationRequired":
                                strIsRecalibrationRequired = xmlFile.ReadString();
                                strIsRecalibrationRequired = strIsRecalibrationRequired.Replace("\r", "");
                                strIsRecalibrationRequired = strIsRecalibrationRequired.Replace("\n", "");
                                strIsRecalibrationRequired = strIsRecalibrationRequired.Trim();
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                string Msg = "The .f3u file you have selected does not appear to have been properly formatted and is possibly corrupted. \nPlease contact Selmetra support or download the file again from the Selmetra website.";
                string label = "Device Status ";

                Microsoft.Windows.Controls.MessageBox.Show(this, Msg, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Accepts a "major.minor" package format when its major equals the entry assembly's major
        /// and its minor is not above the assembly's minor. With application 3.2, "3.1" and "3.2"
        /// pass while "3.4" and "4.0" fail. A value that cannot be parsed, such as "3" alone,
        /// throws, is caught and counts as acceptable.
        /// </summary>
        bool CompareVersionNumber(string PackagedFormatVersion)
        {
            try
            {
                Version asmVer = Assembly.GetEntryAssembly().GetName().Version;
                int major = asmVer.Major; int minor = asmVer.Minor;

                string[] version = PackagedFormatVersion.Split('.');
                int fileMajor = System.Convert.ToInt32(version[0]);
                int fileminor = System.Convert.ToInt32(version[1]);

                if (major != fileMajor) //file version not matching with aplication version
                    return false;
                else if (fileminor > minor)
                {
                    
                    return false;
                }
            }
            catch (Exception) { }
            return true;
        }
        /// <summary>
        /// Sets the Start/Stop button text from _btnStartStopFlag; every place that changes the
        /// flag calls it afterwards.
        /// </summary>
        void StartRecording_Toggle()
        {
            try
            {

                string[] sep = new string[] { ":" };

                string slogmode = (lblStatus.Content.ToString().Split(sep, StringSplitOptions.None))[0].Trim();
                if (_btnStartStopFlag == true)
                    btnStarRec.Content = "Stop Logging";
                else if (_btnStartStopFlag == false)
                    btnStarRec.Content = "Start Logging";
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Sets control state by mode. Mode 0 hides every logging control for module type 0. Mode 1
        /// re-enables the inputs after an upgrade, and mode 2 locks them during one and zeroes the
        /// memory bar. Mode 1 only enables and does not unhide what mode 0 hid; any other value
        /// changes nothing.
        /// </summary>
        void Disable_LogSetting_DMM(int enable = 0)
        {
            try
            {
                if (enable == 0) //dmm
                {
                    txtDeviceName.IsReadOnly = false;
                    
                    btnCancel.IsEnabled = true;
                    btnOK.IsEnabled = true;

                    btnStarRec.Visibility = System.Windows.Visibility.Hidden;
                    btncleanMemory.Visibility = System.Windows.Visibility.Hidden;

                    btnspinIntDays.Visibility = System.Windows.Visibility.Hidden;
                    btnspinIntmin.Visibility = System.Windows.Visibility.Hidden;
                    btnspinIntsec.Visibility = System.Windows.Visibility.Hidden;
                    btnspindurhrs.Visibility = System.Windows.Visibility.Hidden;
                    btnspinDurMin.Visibility = System.Windows.Visibility.Hidden;
                    pgrBarMemory.Visibility = System.Windows.Visibility.Hidden;
                    lbllogInterval.Visibility = System.Windows.Visibility.Hidden;
                    lblIntmin.Visibility = System.Windows.Visibility.Hidden;
                    lblIntsec.Visibility = System.Windows.Visibility.Hidden;
                    lblLogDuration.Visibility = System.Windows.Visibility.Hidden;
                    lblInthrs.Visibility = System.Windows.Visibility.Hidden;
                    lblDurhrs.Visibility = System.Windows.Visibility.Hidden;
                    lblDurmin.Visibility = System.Windows.Visibility.Hidden;
                    set0label1.Visibility = System.Windows.Visibility.Hidden;
                    lblMemory.Visibility = System.Windows.Visibility.Hidden;
                    lblMemoryStatus.Visibility = System.Windows.Visibility.Hidden;
                    lblpercentfull.Visibility = System.Windows.Visibility.Hidden;
                    

                }
               else if (enable == 1)
                {
                    
                    txtDeviceName.IsReadOnly = false;
                    btnStarRec.IsEnabled = true;
                    btncleanMemory.IsEnabled = true;
                    btnCancel.IsEnabled = true;
                    btnOK.IsEnabled = true;
                    btnspinIntDays.IsEnabled = true;
                    btnspinIntmin.IsEnabled = true;
                    btnspinIntsec.IsEnabled = true;
                    btnspindurhrs.IsEnabled = true;
                    btnspinDurMin.IsEnabled = true;
                }
                else if (enable == 2)
                {
                    txtDeviceName.IsReadOnly = true;
                    btnStarRec.IsEnabled = false;
                    btncleanMemory.IsEnabled = false;
                    btnCancel.IsEnabled = false;
                    btnOK.IsEnabled = false;
                    btnspinIntDays.IsEnabled = false;
                    btnspinIntmin.IsEnabled = false;
                    btnspinIntsec.IsEnabled = false;
                    btnspindurhrs.IsEnabled = false;
                    btnspinDurMin.IsEnabled = false;
                    pgrBarMemory.Value = 0;

                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// The firmware label is filled when the grid loads, from the FirmwareVersion property.
        /// </summary>
        private void DeviceConfigGrid_Loaded(object sender, RoutedEventArgs e)
        {
            lblFirmare.Text = versionstring + strfirmwareVer;
        }
        /// <summary>
        /// Called from outside when a device drops or activation fails. Type 777 shows errmsg and
        /// closes. Any other type acts only when id matches this dialog's device,
        /// case-insensitively. While an upgrade runs, the dialog stays open and the auto-close flag
        /// is set for the progress handler; type 777 still shows errmsg, but the disconnect message
        /// is not shown.
        /// </summary>
        public void UpdateDeviceDisconnection(string id, int type = 0, string errmsg="")
        {
            // Cleared first, so the flag only triggers a close if it is set again below.
            AutocloseAfterUpgrade = false;
            string label = "Device Status ";
            if (type == 777) //for activation
            {
                Microsoft.Windows.Controls.MessageBox.Show(this, errmsg, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
                if (deviceUpgradeBackGroundThread.IsBusy == false)
                {
                    Close();
                    return;
                }
                else
                    AutocloseAfterUpgrade = true;
                return;
            }
            if (string.Compare(id, _DeviceID, StringComparison.OrdinalIgnoreCase) == 0)
            {
                string deviceLabel = "Device- " + id + " Disconnected.";
                if (deviceUpgradeBackGroundThread.IsBusy == false)
                {
                    Microsoft.Windows.Controls.MessageBox.Show(this, deviceLabel, label, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.No);
               
                    Close();
                }
                else
                    AutocloseAfterUpgrade = true;
            }
        }
        /// <summary>
        /// Sequence number used for the rename, logging and clear-memory commands.
        /// </summary>
        public string DeviceSequenceNo
        {
            set { devicesequenceNo = value; }
        }
        /// <summary>
        /// Module type 0 hides the logging controls at load and skips the extra device-firmware
        /// warning; the value also indexes the device name list.
        /// </summary>
        public DeviceModuleType ModuleType
        {
            set
            {
                _moduleType = value;
            }
        }
        /// <summary>
        /// Cancels any close request while the upgrade worker is busy.
        /// </summary>
        private void MeterConfigWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (deviceUpgradeBackGroundThread.IsBusy == true)
            {                
                Microsoft.Windows.Controls.MessageBox.Show(this, "Device Upgrade is in Progress.\nPlease try closing after the completion of Device Upgrade operation. ", "Selmetra SW3000");
                e.Cancel = true;
            }
        }
    }
}
