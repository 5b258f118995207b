/*
 * Lets the user work with up to two PC adapters, each wrapped in a DeviceManager kept in
 * deviceManagerList under adapter index 0 or 1, and lists the devices an adapter finds in a
 * ten-row ListView. At startup a splash worker enumerates the adapters. The discovery worker
 * rebuilds the manager for the selected adapter and posts progress codes, and those codes drive
 * the status text. Manager events arrive on other threads and are re-posted to the dispatcher,
 * where they refresh the list or the live-view or device-config dialog held in liveView and
 * deviceConfig while that dialog is open. activeDongleID chooses which manager every button and
 * public helper acts on, and adapter firmware upgrades run on a separate thread tracked in
 * pcAdapterUpGradeisInProgress.
 */
using System;
using ARGENTA_Utilities.Config;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using CYRETRO.DeviceConfig;
using SELMETRA.FWCS;
using FWCS.FWCS;
using Microsoft.Win32;
using FirmwareUpdate  = fwupgradevalidation;

using Microsoft.Windows.Controls;
using MessageBox = Microsoft.Windows.Controls.MessageBox;
namespace SELMETRA.Cyretro
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Local Variable
        /// <summary>
        /// ScrollViewer found inside the ListView's visual tree by RegisterEvents. Its ActualHeight
        /// sets row heights and its ViewportWidth sizes the third column. It stays null until the
        /// Loaded handler walks the tree, so it cannot be used before then.
        /// </summary>
        private ScrollViewer scrollViewer = null;
        private Border listBoxItemBorder = null;
        /// <summary>
        /// Second status line, shared between the discovery worker, which writes it, and the
        /// progress handler on the UI thread, which appends it under the first status line after
        /// every progress report.
        /// </summary>
        private string msgStatusUpdate = "";
        /// <summary>
        /// Holds the path of the help file that BtnHelp_Click hands to the Windows Forms help
        /// viewer.
        /// </summary>
        private System.Windows.Forms.HelpProvider helpProviderSelmetra;
        /// <summary>
        /// Worker that runs DiscoverDevices off the UI thread. Its busy state is checked by the
        /// adapter tabs, Release, About, upgrade and closing logic.
        /// </summary>
        private BackgroundWorker deviceDiscoveryBackGroundThread;
        /// <summary>
        /// Maps adapter index 0 or 1 to its DeviceManager. An entry exists only after discovery or
        /// an upgrade has created it. It is removed when that adapter is rediscovered or reported
        /// as unplugged, which is why most lookups check ContainsKey first.
        /// </summary>
        private Dictionary<int, DeviceManager> deviceManagerList;
        /// <summary>
        /// Read from LanguageSetting.ini when the window loads; it chooses the resource set for the
        /// discovery status texts.
        /// </summary>
        private LanguageIDs currentlanguageID;
        /// <summary>
        /// Non-null only while the live-view dialog is open. Manager events use it to forward live
        /// data and disconnections into that dialog.
        /// </summary>
        private GUI_LIVEVIEW liveView;
        /// <summary>
        /// Non-null only while the device-config dialog is open. Disconnection events use it to
        /// tell the dialog which device dropped.
        /// </summary>
        private DeviceConfigGUI deviceConfig;
        /// <summary>
        /// Backing list for the ListView. PopulateDeviceList refills it with ten rows and
        /// ClearListViewData empties it; the ListView keeps pointing at this same instance.
        /// </summary>
        private List<ListViewBindedData> DeviceListInListView;
        /// <summary>
        /// Row whose bulk download was started last. The download-event handler passes it on to
        /// DownloadImageStatus.
        /// </summary>
        private ListViewBindedData bulkdatadeviceRow = null;
        /// <summary>
        /// Index of the adapter the discovery worker is handling. Status prefixes show it plus one,
        /// so index 1 reads as PC Adapter-2. RunWorkerCompleted resets it to 0.
        /// </summary>
        private int deviceDiscoveryisinProcess = 0;
        /// <summary>
        /// Serial ports of the adapters found by the splash worker; the 100% handler shows their
        /// count.
        /// </summary>
        private List<string> dongleList;
        /// <summary>
        /// Modal splash dialog, opened by the 0% progress report and closed by the 100% report.
        /// </summary>
        private SplashWindow splash;
        /// <summary>
        /// True only around adapter calls made during discovery (enumeration, manager insertion,
        /// discovery start). While it is true and the discovery worker is busy, Window_Closing
        /// refuses to close the window.
        /// </summary>
        private bool notifyonCloseInProgress = false;
        private string strDownloadHeaderText = string.Empty;
        /// <summary>
        /// Worker that enumerates adapters behind the splash dialog at startup.
        /// </summary>
        private BackgroundWorker backgroundWorkerSplashThread;
        //for pc adapter firmware update

        private string HexFilepath = "";
        /// <summary>
        /// These strings receive the trimmed element texts of the .f3u package being checked. They
        /// keep their previous values when a later package lacks an element.
        /// </summary>
        private string strPkgFormatVer = "";
        private string strExistingFirmwareVersion = "";
        private string strDeviceModel = "";
        private string strNewFirmwareData = "";
        private string strReleaseNotes = "";
        private string strIsRecalibrationRequired = "";
        private string NewFirmwareVersion = "";
        /// <summary>
        /// Keys are adapter indexes with an upgrade thread running. A key is added just before the
        /// thread starts and removed by the thread when it ends. While a key is present, closing is
        /// blocked, a second upgrade on that adapter is refused and discovery is disabled on that
        /// adapter's tab.
        /// </summary>
        private Dictionary<int, bool> pcAdapterUpGradeisInProgress;
        /// <summary>
        /// Upgrade kind: 0 for an .f3u package until it has been read, 1 for radio firmware (.rhex,
        /// or a package whose DeviceModel is FWCS), 2 for adapter firmware (.hex, or a package of
        /// any other model).
        /// </summary>
        private int UpgradeFileType = 0;
        /// <summary>
        /// 0 when the chosen file is an .f3u package, 1 when it is a raw .rhex or .hex file. It
        /// decides whether the package dialogs run and which file-type argument the upgrade thread
        /// passes on.
        /// </summary>
        private int UpgradeUsingHexORf3u = 0;
        #endregion Local Variable



        public MainWindow()
        {
            
            InitializeComponent();
            // The splash worker is started here on the UI thread, so its ProgressChanged calls are
            // marshalled back to this thread, where the splash window can be shown.
            backgroundWorkerSplashThread = new BackgroundWorker();
            backgroundWorkerSplashThread.WorkerReportsProgress = true;
            backgroundWorkerSplashThread.WorkerSupportsCancellation = true;
            backgroundWorkerSplashThread.DoWork += backgroundWorkerSplashThread_DoWork;
            backgroundWorkerSplashThread.ProgressChanged += backgroundWorkerSplashThread_ProgressChanged;
            backgroundWorkerSplashThread.RunWorkerCompleted += backgroundWorkerSplashThread_RunWorkerCompleted;
            backgroundWorkerSplashThread.RunWorkerAsync();
            // Release stays disabled until a discovery finishes or an adapter tab lists devices.
            this.btnRleaseDevices.IsEnabled = false;
            helpProviderSelmetra = new System.Windows.Forms.HelpProvider();


            this.lblModule.Content = "Module";
            this.lblDeviceID.Content = "Device ID";
            this.lblDeviceName.Content = "Device Name";
            this.lblConnection.Content = "Connection";
            this.lblDownLoad.Content = "Download";
            this.lblLiveView.Content = "Live View";
            // DeviceConfigGUI.OnDeviceDataChanged is static, so this one subscription receives
            // name updates from every config dialog opened later.
            DeviceConfigGUI.OnDeviceDataChanged += DeviceConfigGUI_OnDeviceDataChanged;
        }

        public void backgroundWorkerSplashThread_DoWork(object sender,DoWorkEventArgs e)
        {
            try
            {
                // Progress 0 makes the UI thread open the splash dialog while enumeration goes on
                // in this worker.
                backgroundWorkerSplashThread.ReportProgress(0);

                DeviceManager.SetRICommand();
                // The list is assigned before the 100% report, so the handler that prints its
                // count sees the result.
                dongleList = DeviceManager.GetConnectedDongleList(0);
                backgroundWorkerSplashThread.ReportProgress(100);
            }
             catch (Exception ex)
            {
                // Reporting 100 even when enumeration fails lets the splash screen close, with
                // no adapters listed.
                dongleList = new List<string>();
                backgroundWorkerSplashThread.ReportProgress(100);
            }
        }

        private void backgroundWorkerSplashThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        void backgroundWorkerSplashThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Only 0 (open the splash) and 100 (print the count and close the splash) are
                // handled; other progress values do nothing.
                if (e.ProgressPercentage == 0)
                {
                    splash = new SplashWindow();
                    // ShowDialog blocks here, inside the progress callback, until the 100% report
                    // closes the splash.
                    splash.Owner = this;
                    splash.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    splash.ShowDialog();
                }
                else if (e.ProgressPercentage == 100)
                {
                    // With two adapters found, for example, the text ends with 'Number Of PC
                    // Adapters Connected:  2' followed by a line break.
                    this.txtStatus.Text = "Status : " +  "Number Of PC Adapters Connected:  " + dongleList.Count().ToString();
                    this.txtStatus.AppendText("\r\n");
                    int dongleCount = dongleList.Count();
                    
                    // Closing the splash ends the ShowDialog call that is still waiting inside the
                    // 0% branch.
                    if (splash != null && splash.IsVisible == true)
                        splash.Close();
                }
            }
            catch (Exception ew)
            {
            }
        }
        /// <summary>
        /// Device config form updates the device name and Id dynamically.
        /// </summary>
        /// <param name="Device id"></param>
        /// <param name="Device name"></param>
        /// <param name="Device Status"></param>
        private void DeviceConfigGUI_OnDeviceDataChanged(string deviceID, string deviceName, string deviceStatus)
        {
            // Forwards a rename from the device-config dialog to the list row with the matching
            // sequence number.
            Updating_Grid_From_DeviceConfiguration(deviceID, deviceName, deviceStatus);
        }

        /// <summary>
        /// Device Discovery (ponts connected check), Dongle check, List Device Data to List View. 
        /// Functions: Live view, Button Navigation, scrolling the device list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            deviceManagerList = new Dictionary<int, DeviceManager>();
            // Loaded is the first point where the ListView's template exists. RegisterEvents must
            // find the ScrollViewer here because the next line dereferences it.
            RegisterEvents(ListViewDeviceInfo);
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            
            deviceDiscoveryBackGroundThread = new BackgroundWorker();
            deviceDiscoveryBackGroundThread.WorkerReportsProgress = true;
            deviceDiscoveryBackGroundThread.WorkerSupportsCancellation = true;
            deviceDiscoveryBackGroundThread.DoWork += new DoWorkEventHandler(deviceDiscoveryBackGroundThread_DoWork);
            deviceDiscoveryBackGroundThread.ProgressChanged += new ProgressChangedEventHandler(deviceDiscoveryBackGroundThread_ProgressChanged);
            deviceDiscoveryBackGroundThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deviceDiscoveryBackGroundThread_RunWorkerCompleted);
            // ErrorEvent is static, so this one subscription covers every DeviceManager created
            // later, unlike the per-instance events wired in CreateDeviceManager.
            DeviceManager.ErrorEvent += new EventHandler<DataEventArgs>(deviceMgr_ErrorEvent);
            // The first adapter tab (index 0) is the starting selection.
            MivatecConstants.activeDongleID = 0;
            CultureInfo cInfo = CultureInfo.InstalledUICulture;
            // The integer under [LANGUAGE] LANGUAGEID is cast straight to LanguageIDs. Any value
            // other than CHINESE gets the English texts in GetResourceFile.
            currentlanguageID = (LanguageIDs)IniFileUtility.ReadintData("LANGUAGE", "LANGUAGEID", "LanguageSetting.ini");
            DeviceListInListView = new List<ListViewBindedData>();

           //btnPcAdapterUpgrade Declare
            btnPcAdapterUpgrade.Background = Brushes.Gray;
            pcAdapterUpGradeisInProgress = new Dictionary<int, bool>();

            Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            MivatecConstants.VERSION = "V" + version.ToString();

            // A resume from sleep or hibernation releases the active adapter's devices; see the
            // handler below.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }
        /// <summary>
        /// this event is Triggred when the PC Hibernates or shut Down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                if (e.Mode == PowerModes.Suspend)
                {
                }
                else if (e.Mode == PowerModes.Resume)
                {
                    // Reuses the Release handler, which ignores sender and arguments, so nulls
                    // work. It releases and resets the active adapter's devices, clears the list
                    // and re-enables Discovery unless the worker is busy.
                    btnRleaseDevices_Click(null, null);
                    Mouse.OverrideCursor = Cursors.Arrow;
                    Mouse.UpdateCursor();
                }
            }
            catch(Exception er)
            {
            }
        }
        /// <summary>
        /// Event Trigger the DongleDiscovery after disconnecting the pc adapter.
        /// </summary>
        private void DetectConnectedDongle()
        {
            try
            {
                DeviceManager.SetRICommand();
                DeviceManager.GetConnectedDongleList(1);
            }
            catch (Exception ex)
            {
            }
        }
        #region Back Background Work Device Discover
        /// <summary>
        /// RunWorkComplited Event of Backgroundworker Thread Device Disvorery Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deviceDiscoveryBackGroundThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork returns, whether or not an adapter was found, and
            // turns both buttons back on.
            btnDeviceDiscovery.IsEnabled = true;
            btnRleaseDevices.IsEnabled = true;

            // Cleared so the next run starts from index 0 until btnDeviceDiscovery_Click sets it
            // to the selected adapter again.
            deviceDiscoveryisinProcess = 0;
        }
        /// <summary>
        /// Dowrk (Ball rolling) Event of Backgroundworker Thread Device Disvorery Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deviceDiscoveryBackGroundThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs entirely on the worker thread. Every UI update of the run goes through the
            // ReportProgress codes handled below.
            DiscoverDevices();
        }
        /// <summary>
        /// ProgressChanged  (new custom events) Event of Backgroundworker Thread Device Disvorery Handler
        /// Function is a messanger between thread and UI, Updates the status message to UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deviceDiscoveryBackGroundThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // A new ResourceManager is built on each report. Each code maps to a resource key,
                // and codes 0 and 10 share the same start message.
                ResourceManager resManager = GetResourceFile();
                string errMsg = "";
                // The prefix uses the one-based adapter number; index 1 gives 'Status: [PC
                // Adapter-2] '.
                string portmsg = "Status: [PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString() + "] ";
                switch (e.ProgressPercentage)
                {
                    case 0:
                        {
                            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_0", ref errMsg);
                            this.txtStatus.Text = portmsg + errMsg + "...";//"Status: port discovery has started...";
                            break;
                        }
                    case 1:
                        {
                            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_8", ref errMsg);
                            this.txtStatus.Text = portmsg + errMsg + "...";// "Status: For PC Adapter powering down devices...";
                            break;
                        }
                    case 10: //dongle detctected
                        {
                            // Code 10 is posted by the click handler right after the worker
                            // starts. Clearing msgStatusUpdate drops any text left from an earlier
                            // run.
                            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_0", ref errMsg);
                            this.txtStatus.Text = portmsg + errMsg + "...";//"Status: port discovery has started...";
                            msgStatusUpdate = "";
                            break;
                        }
                    case 100:
                        {
                            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_7", ref errMsg);
                            if (deviceManagerList.ContainsKey(deviceDiscoveryisinProcess))
                            {
                               
                                // Counts the devices of the adapter just discovered. Three devices
                                // give 'Number of Devices Found:  3'; none gives a line naming the
                                // adapter.
                                int nDeviceFound = deviceManagerList[deviceDiscoveryisinProcess].numberOfDeviceFound(false);
                                if (nDeviceFound == 0)
                                {
                                    msgStatusUpdate = "No Devices found on PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString();
                                }
                                else
                                {
                                    msgStatusUpdate = "Number of Devices Found:  " + nDeviceFound;
                                }
                            }
                            this.txtStatus.Text = portmsg + errMsg;//"Status: Device Discovery Complete. ";
                            break;
                        }
                }
                //Status messages in UI bottom
                this.txtStatus.AppendText("\r\n");
                if (msgStatusUpdate.Length == 0)
                {
                    msgStatusUpdate = "";
                }
                this.txtStatus.AppendText("\t" + msgStatusUpdate);
                // Code 1000 means no adapter was found. It replaces everything written above,
                // including the appended line.
                if (e.ProgressPercentage == 1000)
                {
                    this.txtStatus.Text = "Status: [PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString() + "] Device not Detected.";
                    this.txtStatus.AppendText("\r\n");
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion Back Ground Work Device Discover

        #region Generic Functions

        private ResourceManager GetResourceFile()
        {
            // Picks the embedded resource set for currentlanguageID and returns a new manager on
            // every call; any value other than CHINESE yields the English set.
            ResourceManager resourcemanage;
            string locresfile = "SELMETRA.Cyretro.Language_English";
            switch (currentlanguageID)
            {
                case LanguageIDs.ENGLISH:
                    locresfile = "SELMETRA.Cyretro.Language_English";
                    break;
                case LanguageIDs.CHINESE:
                    locresfile = "SELMETRA.Cyretro.Language_Chinese";
                    break;
                default:
                    locresfile = "SELMETRA.Cyretro.Language_English";
                    break;
            }

            Assembly assembly = this.GetType().Assembly;
            resourcemanage = new ResourceManager(locresfile, assembly);
            return resourcemanage;
        }
        /// <summary>
        /// Get Related language Text.
        /// </summary>
        /// <param name="rcManager"></param>
        /// <param name="id"></param>
        /// <param name="Msg"></param>
        /// <returns></returns>
        private bool GetDataFromResourceFile(ResourceManager rcManager, string id, ref string Msg)
        {
            // With a null manager, Msg is left as it was and false is returned. Callers ignore the
            // result and use Msg either way.
            if (rcManager == null)
            {
                return false;
            }
            // GetString returns null for a key it cannot find. Callers concatenate the result, and
            // string concatenation treats null as empty.
            Msg = rcManager.GetString(id);
            return true;
        }

        #endregion Generic Functions
        /// <summary>
        /// Eqch PC Adapter will have a unique Dongle ID. Dongle Discovery finds correct COM Port.
        /// Device manager manages all the functionality with PC Adapter and Sensor Devices.
        /// </summary>
        /// <param name="DongleID"></param>
        /// <param name="portName"></param>
        /// <returns></returns>
        private bool CreateDeviceManager(int DongleID, string portName)
        {
            // An existing manager for DongleID is kept with its original port and the method still
            // returns true, so portName only matters on first creation.
            if (!deviceManagerList.ContainsKey(DongleID))
            {
                DeviceManager deviceManagerInstance = new DeviceManager(DongleID, portName);
                // The per-instance events are wired only when a manager is created, so each
                // manager gets exactly one subscription from this window.
                deviceManagerInstance.deviceCommandEvent += new EventHandler<DataEventArgs>(deviceMgr_deviceCommandEvent);
                deviceManagerInstance.LiveDataEvent += new EventHandler<DataEventArgs>(deviceMgr_LiveDataEvent);
                deviceManagerInstance.DataDownloadEvent += new EventHandler<DataEventArgs>(deviceMgr_DataDownloadEvent);
                // Setting the flag around the insert makes Window_Closing refuse while the
                // dictionary changes during discovery.
                notifyonCloseInProgress = true;
                deviceManagerList.Add(DongleID, deviceManagerInstance);
                notifyonCloseInProgress = false;
            }
            return true;
        }

        private void deviceMgr_ErrorEvent(object sender, DataEventArgs e)
        {
            try
            {
                // Manager events arrive on non-UI threads. BeginInvoke queues this same handler on
                // the dispatcher without making the sender wait, and the return stops the
                // off-thread call from touching controls.
                if (this.Dispatcher.Thread != Thread.CurrentThread)
                {
                    this.Dispatcher.BeginInvoke(new EventHandler<DataEventArgs>(deviceMgr_ErrorEvent), sender, e);
                    return;
                }
                // For this error only the status text is cleared.
                if (e.ErrInfo.errCode == ErrorCode.ERR_CMD_DONGLE_RFDOG)
                {
                    this.txtStatus.Text = "";
                    bool isThisErrorMsgisPartofResp = e.ErrInfo.showHide;
                    if (isThisErrorMsgisPartofResp == false)
                    {

                    }
                }
                // Unplugged adapter. If it is the adapter on screen, the open dialog is told (live
                // view first, otherwise device config) or a message box appears, and then the list
                // is cleared. In every case its manager is released, reset and removed, so the
                // next discovery builds a new one.
                if (e.ErrInfo.errCode == ErrorCode.ERR_CMD_DONGLE_REMOVED)
                {
                    if (MivatecConstants.activeDongleID == Convert.ToInt32(e.ErrInfo.DongleID))
                    {
                        if (liveView != null)
                        {
                            bool isValid = false;
                            // The live view reports through isValid whether it handled the
                            // removal; when it did not, the main window also shows the removal
                            // message.
                            liveView.UpdateDisconnectedMeter(e.Data.deviceID, ref isValid, EventReasons.DONGLE, e.ErrInfo.Errmsg);
                            // Dropping the reference stops later live data from being forwarded to
                            // that dialog.
                            liveView = null;
                            if (!isValid)
                            {
                                MessageBox.Show(this, e.ErrInfo.Errmsg, "PC Adapter Removed.");
                            }
                        }
                        else if (deviceConfig != null)
                        {
                            deviceConfig.UpdateDeviceDisconnection(e.Data.deviceID, EventReasons.DONGLE, e.ErrInfo.Errmsg);
                        }
                        else
                        {
                            MessageBox.Show(this, e.ErrInfo.Errmsg, "PC Adapter Removed.");
                            Mouse.OverrideCursor = Cursors.Arrow;
                            Mouse.UpdateCursor();
                        }
                        this.ClearListViewData();
                    }
                    
                    if (deviceManagerList.ContainsKey(e.ErrInfo.DongleID))
                    {
                        deviceManagerList[e.ErrInfo.DongleID].ReleaseAllDevices();
                        deviceManagerList[e.ErrInfo.DongleID].ResetDevicess();
                        deviceManagerList.Remove(e.ErrInfo.DongleID);
                    }
                }
                else if (e.ErrInfo.errCode == ErrorCode.ERR_CMD_MSG_DEVICEUPGRADE)
                {
                    // showHide marks adapter-upgrade messages. The message box is suppressed when
                    // the message comes from the adapter that is not on screen while the on-screen
                    // adapter also has a manager. For example, with adapter 0 active, a message
                    // from 1 and managers {0,1}, it is suppressed; with only manager {1} it is
                    // shown.
                    bool allowMsgBox = true;
                    if (e.ErrInfo.showHide)
                    {

                        if (deviceManagerList.ContainsKey(e.ErrInfo.DongleID))
                        {
                            if (MivatecConstants.activeDongleID == e.ErrInfo.DongleID)
                            {
                                allowMsgBox = true;
                            }
                            else if (MivatecConstants.activeDongleID != e.ErrInfo.DongleID)
                            {
                                if (e.ErrInfo.DongleID == 0)
                                {
                                    if (deviceManagerList.ContainsKey(1))
                                    {
                                        allowMsgBox = false;
                                    }
                                }
                                else if (e.ErrInfo.DongleID == 1)
                                {
                                    if (deviceManagerList.ContainsKey(0))
                                    {
                                        allowMsgBox = false;
                                    }
                                }
                            }
                        }

                        if (allowMsgBox)
                        {
                            {
                                this.txtStatus.Text = "Status : " + "[PC Adapter-" + (e.ErrInfo.DongleID + 1).ToString() + "] Software Upgrade.";
                                this.txtStatus.AppendText("\r\n");
                                this.txtStatus.AppendText("\t" + e.ErrInfo.Errmsg);
                                Mouse.OverrideCursor = Cursors.Arrow;
                                Mouse.UpdateCursor();
                                // msgIndx 1 means the upgrade completed and 0 means it failed.
                                // Both re-enable discovery and turn the upgrade button gray; any
                                // other index only updates the status text.
                                if (e.ErrInfo.msgIndx == 1)//Upgrade completed
                                {
                                    MessageBox.Show(this, e.ErrInfo.Errmsg, "PC Adapter Upgrade.");
                                    this.btnDeviceDiscovery.IsEnabled = true;
                                    btnPcAdapterUpgrade.Background = Brushes.Gray;
                                }
                                else if (e.ErrInfo.msgIndx == 0)//upgrade failed
                                {
                                    MessageBox.Show(this, e.ErrInfo.Errmsg, "PC Adapter Upgrade.");
                                    this.btnDeviceDiscovery.IsEnabled = true;
                                    btnPcAdapterUpgrade.Background = Brushes.Gray;
                                }
                            }
                        }
                        
                    }
                    else
                    {
                        // Messages without showHide are device upgrade progress and are shown only
                        // for the adapter on screen.
                        if (MivatecConstants.activeDongleID == e.ErrInfo.DongleID)
                        {
                            this.txtStatus.Text = "Status : " + "Device Upgrade.";
                            this.txtStatus.AppendText("\r\n");
                            this.txtStatus.AppendText("\t" + e.ErrInfo.Errmsg);
                        }
                    }
                }

            }
            catch (Exception exmsg)
            {
                exmsg.ToString();
            }
        }
        /// <summary>
        /// Event for Commands GetSlaveData and Device Error.
        /// </summary>
        /// <param name="sender">device manager</param>
        /// <param name="e">dataeventsargs - event argument data</param>
        private void deviceMgr_deviceCommandEvent(object sender, DataEventArgs e)
        {
            // Same dispatcher hand-off as the error handler: re-queue on the UI thread and return.
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(new EventHandler<DataEventArgs>(deviceMgr_deviceCommandEvent), sender, e);
                return;
            }
            DeviceData aData = e.Data;
            switch (aData.ResponseType)
            {
                case DeviceResponse.RESPONSE_SLAVE_LOST:
                    
                    // A lost device: the list is rebuilt from the manager first, and then any open
                    // dialog is told which device dropped.
                    PopulateDeviceList(MivatecConstants.activeDongleID,0);
                    bool isValid = false;
                    if (liveView != null)
                    {
                        liveView.UpdateDisconnectedMeter(e.Data.deviceID, ref isValid, EventReasons.NONE, "");
                    }
                    if (deviceConfig != null)
                    {
                        deviceConfig.UpdateDeviceDisconnection(e.Data.deviceID, EventReasons.NONE, "");
                    }
                    // The loss raises a message box only while a bulk download is running on the
                    // active adapter.
                    if (deviceManagerList[MivatecConstants.activeDongleID].BulkDataState())
                    {
                        string Caption = "Device Status ";
                        string Message = "Device Disconnected.";
                        MessageBox.Show(this, Message, Caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    }
                    break;
                case DeviceResponse.RESPONSE_DEVICEDISCOVERY_START:
                    // This status and the completion message below use the adapter index of the
                    // running discovery, not the selected tab.
                    DisplayMessage(" [PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString() + "] Discovering Devices...", "Device Discovery Started.");
                    break;

                case DeviceResponse.RESPONSE_ATTENTION:    // response expected soon? (but no responder yet)
                    DisplayMessage("Attention", "Response From Device" + e.Data.deviceID);
                    break;

                case DeviceResponse.RESPONSE_DEVICEDISCOVERY_COMPLETED:
                    DisplayMessage(" [PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString() + "] Device Discovery", "Number Of Device Found :  " + e.Data.numberOfDevice + ".");
                    break;

                case DeviceResponse.RESPONSE_NEW_DEVICE:    // @I field, or first "O" field?
                    // Only responses flagged newDevice rebuild the list, and they always rebuild
                    // it for the adapter on screen.
                    if (aData.newDevice)
                    {
                        PopulateDeviceList(MivatecConstants.activeDongleID,0);
                    }
                    break;

               case DeviceResponse.RESPONSE_DEVICE_ID:    // first few characters of "V" field
                    DisplayMessage("Device Discovery", "Retrieving Device ID for device " + e.Data.deviceID);
                    break;

                // These responses are accepted but change nothing here; live data arrives through
                // its own event.
                case DeviceResponse.RESPONSE_LIVEDATA:       // "D" fields
                    break;

                case DeviceResponse.RESPONSE_DEVICE_SERIALID:   // end of "V" field
                    break;

                case DeviceResponse.RESPONSE_BULKDATA: break;
                default:
                    break;
            }
        }

        // This method is called by the event "LiveDataEvent" passing in
        // various categories of live data messages and also new device
        // detection and allows the main user interface to respond
        // to it according to the "response_type" and "bValid" fields:
        private void deviceMgr_LiveDataEvent(object sender, DataEventArgs e)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(new EventHandler<DataEventArgs>(deviceMgr_LiveDataEvent), sender, e);
                return;
            }
            // Anything other than RESPONSE_LIVEDATA is ignored by this handler.
            switch (e.Data.ResponseType)
            {
                case DeviceResponse.RESPONSE_LIVEDATA: break;
                default: return;
            }
            DeviceData data = e.Data;
            // Update table of discovered devices as new ones are found:
            if (data.newDevice)
            {
                // The list is rebuilt only when the new device belongs to the adapter on screen,
                // but the connected message appears for either adapter.
                if (data.dongleID == MivatecConstants.activeDongleID)
                {
                    PopulateDeviceList(data.dongleID, 0);
                }
                DisplayMessage("Device  Connected  ", data.deviceID);
                
            }
            // Display all meter data received, if any:
            if (data.MeterData.IsValidDataPackage == LiveDataEnum.LIVEDATA_VALID_PACKAGE)
            {
                // Valid packages reach the live view only while its dialog is open. HideinStatus
                // suppresses the status line for that package.
                if (liveView != null)
                {
                    liveView.SetLiveData(data);
                }
                if (!data.HideinStatus)
                {
                    this.txtStatus.Text = "Status :Live Data.:- " + data.deviceID;
                    this.txtStatus.AppendText("\r\n");
                }
            }
            else if (data.MeterData.IsValidDataPackage == LiveDataEnum.LIVEDATA_INVALID_PACKAGE) // or use it for Debug messages only...
            {
                this.txtStatus.Text = "Status :  " + "Live data_1 -Debugg Mode";
                this.txtStatus.AppendText("\r\n");
            }
        }
        private void deviceMgr_DataDownloadEvent(object sender, DataEventArgs e)
        {
            if (this.Dispatcher.Thread != Thread.CurrentThread)
            {
                this.Dispatcher.BeginInvoke(new EventHandler<DataEventArgs>(deviceMgr_DataDownloadEvent), sender, e);
                return;
            }
            DeviceData aData = e.Data;
            switch (aData.ResponseType)
            {
                case DeviceResponse.RESPONSE_BULKDATA:
                    // For bulk-data responses the dongleID field carries a phase code, not an
                    // adapter index: 5000 start, 1000 finished, 6000 byte-count progress, 7000
                    // file generation.
                    if (aData.dongleID == 5000)// Intial Condition
                    {
                        this.txtStatus.Text = "Status : " + "Data Download is in Progress.";
                        this.txtStatus.AppendText("\r\n");
                        // Start rebuilds the list normally; the completion branch below rebuilds
                        // it with special case 100, which swaps in the finished-download icon.
                        DownloadImageStatus(1, ref bulkdatadeviceRow);
                    }
                    else if (aData.dongleID == 1000)
                    {
                        this.txtStatus.Text = "Status : " + "Data Download Completed.";
                        this.txtStatus.AppendText("\r\n");
                        Mouse.OverrideCursor = Cursors.Arrow;
                        Mouse.UpdateCursor();
                        DownloadImageStatus(2, ref bulkdatadeviceRow);
                    }
                    else if (aData.dongleID == 6000)
                    {
                        //for display number of bytes recieved usage :  aData.serialNumber  (contains number of bytes read)
                        this.txtStatus.Text = "Status : " + "Data Download is in Progress.";
                        this.txtStatus.AppendText("\r\n");
                        // serialNumber carries the byte count here, giving for example '2048 data
                        // bytes downloaded.'
                        this.txtStatus.AppendText(aData.serialNumber + " data bytes downloaded.");
                    }
                    else if (aData.dongleID == 7000)
                    {
                        this.txtStatus.Text = "";
                        string statusmsg = "Status : " + "File generation is in Progress.";
                        // numberOfDevice steps the dots: 0 gives none, 1 two, 2 four, 3 five.
                        // Other values leave the first line empty because the text was cleared
                        // just above.
                        if (aData.numberOfDevice == 0)
                        {
                            this.txtStatus.Text = statusmsg;
                        }
                        else if (aData.numberOfDevice == 1)
                        {
                            this.txtStatus.Text = statusmsg + "..";
                        }
                        else if (aData.numberOfDevice == 2)
                        {
                            this.txtStatus.Text = statusmsg + "....";
                        }
                        else if (aData.numberOfDevice == 3)
                        {
                            this.txtStatus.Text =  statusmsg + ".....";
                        }
                        this.txtStatus.AppendText("\r\n");
                        this.txtStatus.AppendText(aData.serialNumber + " data bytes downloaded.");
                    }
                    break;
                case DeviceResponse.RESPONSE_TERMINATE_BULKDATA:
                    // Transfer failure: the list is rebuilt as after a finished download, the user
                    // is asked to retry and the cursor override is returned to the arrow.
                    DownloadImageStatus(2, ref bulkdatadeviceRow);
                    MessageBox.Show(this, "Data download was terminated due to data transfer problems. Please try again.", "Data download", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    Mouse.OverrideCursor = Cursors.Arrow;
                    Mouse.UpdateCursor();
                    break;
                case DeviceResponse.RESPONSE_TERMINATE_BULKDATA_DEVICELOST:
                    
                    // The device dropped during the transfer, so the list is rebuilt before the
                    // failure message appears.
                    PopulateDeviceList(MivatecConstants.activeDongleID, 0);
                    MessageBox.Show(this, "Device Disconnected.\nData download was terminated due to data transfer problems. Please try again.", "Data download", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    Mouse.OverrideCursor = Cursors.Arrow;
                    Mouse.UpdateCursor();
                    break;
                default: return;
            }
        }
        #region Device Discovery
        #region One Dongle case
        /// <summary>
        /// Gets the Connected dongle port name.
        /// Creates device Manager instance if, dongle found or exsisting.
        /// </summary>
        /// <returns></returns>
        private void DiscoverDevices()
        {
           

            // Runs on the discovery worker. The adapter's old manager is released and removed
            // first, so discovery always starts from a new manager on the first port found.
            MivatecConstants.SimulateMode = false;

            ResourceManager resManager = GetResourceFile();
            
            if (deviceManagerList.ContainsKey(deviceDiscoveryisinProcess))
            {
                deviceManagerList[deviceDiscoveryisinProcess].ReleaseAllDevices();
                deviceManagerList.Remove(deviceDiscoveryisinProcess);
            }
            GC.Collect();
            

            // WaitFor(1) spins until the elapsed-seconds component exceeds 1, which takes about
            // two seconds; WaitFor(2) below takes about three.
            WaitFor(1);
            // Enumeration is one of the adapter calls during which closing the window is refused.
            notifyonCloseInProgress = true;
            List<string> portNames = DeviceManager.GetConnectedDongleList(0);
            notifyonCloseInProgress = false;
            string message = "";
            message = "PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString();
            string temp = "";
            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_1", ref temp);

            message += temp;// "  Not Detected";
            // With no adapter, the worker reports 1000 (Device not Detected) and ends;
            // RunWorkerCompleted still re-enables the buttons.
            if (portNames.Count == 0)
            {
                deviceDiscoveryBackGroundThread.ReportProgress(1000);
                MivatecConstants.SimulateMode = false;
                return;
            }
            else
            {
                // Only the first port is used, whichever adapter index is being discovered. The
                // line reads like '   PC Adapter-1' + resource text + ' :  COM5'.
                msgStatusUpdate = "   " + message + " :  " + portNames[0];
            }

            deviceDiscoveryBackGroundThread.ReportProgress(0);
            WaitFor(2);

            // The manager for this index was removed above, so a new one is created on
            // portNames[0] with its events wired.
            CreateDeviceManager(deviceDiscoveryisinProcess, portNames[0]);
            notifyonCloseInProgress = false;
            DiscoverDeviceSteps(deviceDiscoveryisinProcess);
        }



        /// <summary>
        /// Discover Device from the connected Dongle Port. This functon executes the DISCOVER_INITIATE CMD.
        /// </summary>
        /// <param name="masterID"></param>
        /// <returns></returns>
        private bool DiscoverDeviceSteps(int masterID)
        {

            // Announces the discovery step, starts discovery on the manager for masterID and then
            // reports 100 whether or not the start succeeded; DiscoverDevices does not look at the
            // returned value.
            ResourceManager resManager = GetResourceFile();
            
            string msg = "";
            GetDataFromResourceFile(resManager, "ID_DEVICEDISCOVER_MESSAGE_3", ref msg);
            msgStatusUpdate = msg + " for PC Adapter- " + (masterID + 1).ToString();
            deviceDiscoveryBackGroundThread.ReportProgress(1);
            // ReportProgress only queues the UI update, which reads msgStatusUpdate when it runs.
            // The pause before clearing the field lets that handler still see the message.
            WaitFor(1);
            msgStatusUpdate = "";
            notifyonCloseInProgress = true;
            // Relies on the manager just created for masterID. Closing is refused while discovery
            // is being started.
            bool returncode = deviceManagerList[masterID].InitiateDeviceDiscovery(false);
            notifyonCloseInProgress = false;
            // Reported on failure as well, so the UI always shows the completion text and the
            // device count.
            deviceDiscoveryBackGroundThread.ReportProgress(100);
            if (!returncode)
            {
                return false;
            }
            return true;
        }

        #endregion One Dongle case
        #endregion Device Discovery

        #region Back Ground Work Device Discover
        /// <summary>
        /// Generic Working messages in UI Text box.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="msg"></param>
        private void DisplayMessage(string status, string msg)
        {
            this.txtStatus.Text = "Status :" + status;
            this.txtStatus.AppendText("\r\n");
            this.txtStatus.AppendText("\t" + msg);
        }
        /// <summary>
        /// Enable the Buttons when Devices are Populated. 
        /// Delegate the activity id to DeviceManager instance based on Dung button selection 0  / 1
        /// </summary>
        /// <param name="masterID"></param>
        /// <returns></returns>
        private bool PopulateDeviceList(int DongleID,int specialcases = 0)
        {

            // Rebuilds the ten-row list from the manager of DongleID. It returns false and
            // disables Release when that adapter has no manager or no devices. When devices exist
            // it also makes DongleID the active adapter and highlights its tab.
            if (!deviceManagerList.ContainsKey(DongleID))
            {
                this.btnRleaseDevices.IsEnabled = false;
                return false;
            }
            DeviceManager deviceMgr = deviceManagerList[DongleID];
            List<DeviceInfo> deviceList = new List<DeviceInfo>();
            if (deviceMgr != null)
            {
                deviceMgr.GetDeviceList(ref deviceList);

            }

            if (deviceList.Count() > 0)
            {
                // activeDongleID switches only when the adapter actually has devices.
                MivatecConstants.activeDongleID = DongleID;
                DongleButton(MivatecConstants.activeDongleID);
                
            }
            else
            {
                this.txtStatus.Text = "Status: ";
                this.ClearListViewData();
                this.btnRleaseDevices.IsEnabled = false;
                return false;
            }
            DeviceListInListView.Clear();
            // The list always holds ten rows, and unused rows stay as default ListViewBindedData
            // objects. Rows exist only for indexes 0 to 9, so deviceList must not hold more than
            // ten entries.
            for (int i = 0; i < 10; i++)
            {
                ListViewBindedData ddata = new ListViewBindedData();
                DeviceListInListView.Add(ddata);
            }
            
            GC.Collect();
            string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            for (int i = 0; i < deviceList.Count; i++)
            {
                ListViewBindedData ddata = DeviceListInListView[i];
                DeviceInfo dev = deviceList[i];
                ddata.DeviceID = dev.devicesequenceNo;
                ddata.DeviceSequenceNumber = dev.devicesequenceNo;
                ddata.DeviceName = dev.deviceName;
                ddata.ModuleType = dev.DeviceType;
                string FileName = "";
                // The module type picks the icon. Types not listed leave FileName empty, so the
                // image path becomes the application folder alone.
                switch (dev.DeviceType)
                {
                    case DeviceModuleType.FLUKEA3000:
                        FileName = @"\images\AC_NoBolt.png";
                        break;
                    case DeviceModuleType.DEVICE_TYPE2:
                        FileName = @"\images\Humidity_1.png";
                        break;
                    case DeviceModuleType.FLUKET3000:
                        FileName = @"\images\Temp_11.png";
                        break;
                    case DeviceModuleType.FLUKEV3000:
                        FileName = @"\images\Volt_Nobolt_1.png";
                        break;
                    case DeviceModuleType.FLUKEI3000:
                        FileName = @"\images\acClamp.PNG";
                        break;
                    case DeviceModuleType.SELMETRA3000:
                        FileName = @"\images\dmm.PNG";
                        break;
                    case DeviceModuleType.DEVICE_TYPE_UNKNOWN:
                    case DeviceModuleType.DEVICE_TYPE_KNOWN:
                        FileName = @"\images\about.png";
                        break;
                }
                try
                {
                    FileName = applicationPath + FileName;
                    ddata.ModuleTypeImage = FileName;
                   
                    // The row checkbox mirrors the device's paired status.
                    if (dev.pairedStatus == false)
                    {
                        ddata.isChecked = false;
                    }
                    else
                    {
                        ddata.isChecked = true;
                    }
                    FileName = @"\images\DownLoad_1.png";
                    FileName = applicationPath + FileName;
                    ddata.downLoadIcon = FileName;

                    // The logging state picks the status text; only DownLoading also changes the
                    // download icon.
                    if (dev.deviceStatus.Loggingstate == LoggingState.Logging)
                    {
                        ddata.status = "Connected";
                    }
                    else if (dev.deviceStatus.Loggingstate == LoggingState.NotSupported)
                    {
                        ddata.status = "Not Supported";
                    }
                    else if (dev.deviceStatus.Loggingstate == LoggingState.Idle)
                    {
                        ddata.status = "Standby";
                    }
                    else if (dev.deviceStatus.Loggingstate == LoggingState.UnDefined)
                    {
                        ddata.status = "UnDefined";
                    }
                    else if (dev.deviceStatus.Loggingstate == LoggingState.DownLoading)
                    {
                        ddata.status = "Downloading Data";
                        FileName = @"\images\Connection_3.png";
                        FileName = applicationPath + FileName;
                        ddata.downLoadIcon = FileName;
                    }
                    else
                    {
                        ddata.status = "UnDefined";
                    }
                    // Special case 100, passed after a download finishes, clears the status text
                    // and shows the second download icon.
                    if (specialcases == 100)
                    {
                        ddata.status = "";
                        FileName = @"\images\Download_2.png";
                        FileName = applicationPath + FileName;
                        ddata.downLoadIcon = FileName;
                    }

                    ddata.IsCheckBoxVisible = true;
                    // Connection_1 is used for unpaired devices and Connection_2 for paired ones.
                    // Other handlers read these file names back to tell connected rows from
                    // disconnected ones.
                    if (dev.pairedStatus == false)
                    {
                        FileName = @"\images\Connection_1.png";
                    }
                    else
                    {
                        FileName = @"\images\Connection_2.png";
                    }
                    FileName = applicationPath + FileName;
                    ddata.ConnectionImage = FileName;

                    // Every populated row ends with status Connected, which replaces the text
                    // chosen above; the icons chosen above are kept.
                    ddata.status = "Connected";

                    DongleButton(MivatecConstants.activeDongleID);
                }
                catch (Exception e)
                {
                    
                }
            }
            try
            {
                ListViewDeviceInfo.ItemsSource = DeviceListInListView;
                ListViewDeviceInfo.Items.Refresh();
                // Row height is the viewer height divided by 11 and truncated, so 440 px gives 40
                // per row.
                double itemactheight = scrollViewer.ActualHeight;
                itemactheight /= 11;
                foreach (ListViewBindedData data in ListViewDeviceInfo.Items)
                {
                    data.rowHeight = (int)itemactheight;
                }
            }
            catch (Exception ecx)
            {
                
            }
            return true;
        }
        /// <summary>
        /// GUI Button Navigation UP-Down
        /// </summary>
        /// <param name="blnDongleOne"></param>
        private void DongleButton(int blnDongleOne)
        {
            // 0 highlights the first adapter tab in orange and dims the second, and 1 does the
            // reverse. Any other value, such as the -1 used by Release, turns both gray.
            var bc = new BrushConverter();
            if (blnDongleOne == 1)
            {
                this.btnDongle1.Background = (Brush)bc.ConvertFrom("#FFAAAAAA");
                this.btnDongle2.Background = Brushes.Orange;
            }
            else if (blnDongleOne == 0)
            {
                this.btnDongle2.Background = (Brush)bc.ConvertFrom("#FFAAAAAA");
                this.btnDongle1.Background = Brushes.Orange;
            }
            else
            {
                this.btnDongle2.Background = Brushes.Gray;
                this.btnDongle1.Background = Brushes.Gray;
            }
        }
        /// <summary>
        /// Time Intervel for Sleep.
        /// </summary>
        /// <param name="sec"></param>
        private void WaitFor(int sec)
        {
            // Busy-waits on the calling thread and checks the Seconds component of the elapsed
            // time, so it returns after sec + 1 whole seconds for waits under a minute. Here it is
            // only called from the discovery worker.
            DateTime tnow = DateTime.Now;
            do
            {
                DateTime tnew = DateTime.Now;

                TimeSpan ts = tnew - tnow;
                if (ts.Seconds > sec)//not accurate...
                    break;
            } while (true);
        }
        #endregion Back Ground Work Device Discover
        /// <summary>
        /// Recursive function
        /// Register Evens ScrollChanged event in Vertical ScrollViewer to ListView.
        /// </summary>
        /// <param name="start"></param>
        private void RegisterEvents(DependencyObject start)
        {
            // Depth-first walk of the visual tree under start that keeps the first Border and the
            // first ScrollViewer it meets. The ScrollViewer gets the scroll handler and hidden
            // scroll bars; the null checks keep the first match, so nested viewers found later are
            // ignored.
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
                {
                    Visual child = VisualTreeHelper.GetChild(start, i) as Visual;
                    if (this.listBoxItemBorder == null && child is Border)
                    {
                        this.listBoxItemBorder = child as Border;

                    }
                    else if (this.scrollViewer == null && child is ScrollViewer)
                    {
                        this.scrollViewer = (child as ScrollViewer);
                        this.scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
                        this.scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                    // Recurses into every child, including one that was just matched.
                    RegisterEvents(child);
                }
            }
            catch (Exception e)
            {
            }
        }


        private void ClearListViewData()
        {
            
            
            // Empties the shared backing list in place and refreshes, so the ListView stays bound
            // to the same instance.
            DeviceListInListView.Clear();
            this.ListViewDeviceInfo.Items.Refresh();
        }
        private void AddDeviceList()
        {

            this.DeviceListInListView.Clear();
            string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            string modulefile = applicationPath + @"images\AC_NoBolt.png";
            string connectionfile = applicationPath + @"images\Connection_2.png";
            string statusfile = applicationPath + @"images\DownLoad_1.png";
            ListViewBindedData data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "001", DeviceSequenceNumber="001", DeviceName = "frg001", ConnectionImage = connectionfile, status = "Not Recording", downLoadIcon = statusfile, isChecked = true, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEA3000 };
            this.DeviceListInListView.Add(data); 
            modulefile = applicationPath + @"images\Humidity_1.png";
            connectionfile = applicationPath + @"images\Connection_1.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "002", DeviceSequenceNumber = "002", DeviceName = "frg002", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = true, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.DEVICE_TYPE2 };
            this.DeviceListInListView.Add(data);
             modulefile = applicationPath + @"images\AC_NoBolt.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_2.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "003", DeviceSequenceNumber = "003", DeviceName = "frg003", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = true, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEA3000 };
            this.DeviceListInListView.Add(data);
             modulefile = applicationPath + @"images\Volt_Nobolt_1.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_2.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "004", DeviceSequenceNumber = "004", DeviceName = "frg004", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = true, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEV3000 };
            this.DeviceListInListView.Add(data);
             modulefile = applicationPath + @"images\Temp_11.png";
            connectionfile = applicationPath + @"images\Connection_1.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "005", DeviceSequenceNumber = "005", DeviceName = "frg005", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKET3000 };
            this.DeviceListInListView.Add(data);
            modulefile = applicationPath + @"images\AC_NoBolt.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "006", DeviceSequenceNumber = "006", DeviceName = "frg006", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEA3000 };
            this.DeviceListInListView.Add(data);

            modulefile = applicationPath + @"images\Temp_11.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "007", DeviceSequenceNumber = "007", DeviceName = "frg007", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKET3000 };
            this.DeviceListInListView.Add(data);

            modulefile = applicationPath + @"images\AC_NoBolt.png";
            connectionfile = applicationPath + @"images\Connection_1.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "008", DeviceSequenceNumber = "008", DeviceName = "frg008", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEA3000 };
            this.DeviceListInListView.Add(data);

            modulefile = applicationPath + @"images\Temp_11.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "009", DeviceSequenceNumber = "009", DeviceName = "frg009", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKET3000 };
            this.DeviceListInListView.Add(data);

            modulefile = applicationPath + @"images\Volt_Nobolt_1.png";
            connectionfile = applicationPath + @"images\Connection_2.png";
            statusfile = applicationPath + @"images\DownLoad_1.png";
            data = new ListViewBindedData { ModuleTypeImage = modulefile, DeviceID = "010", DeviceSequenceNumber = "010", DeviceName = "frg010", ConnectionImage = connectionfile, status = "Recording", downLoadIcon = statusfile, isChecked = false, IsCheckBoxVisible = true, ModuleType = DeviceModuleType.FLUKEV3000 };
            this.DeviceListInListView.Add(data);

            //action buttons
            this.ListViewDeviceInfo.ItemsSource = DeviceListInListView;
            this.ListViewDeviceInfo.Items.Refresh();

            this.btnDongle1.Background = Brushes.Orange;

            try
            {
                double itemactheight = scrollViewer.ActualHeight;
                itemactheight /= 11;
                foreach (ListViewBindedData data1 in ListViewDeviceInfo.Items)
                {
                    data1.rowHeight = (int)itemactheight;
                    string[] Tokensimg = data1.ConnectionImage.Split('\\');
                    if (Tokensimg[Tokensimg.Length - 1].Equals("Connection_1.png"))
                    {
                        data1.status = "Disconnected";
                        data1.isChecked = true; 
                    }
                    if (Tokensimg[Tokensimg.Length - 1].Equals("Connection_2.png"))
                    {
                        data1.status = "Connected";
                        data1.isChecked = true;
                 }
                }
            }
            catch (Exception xe)
            {
                xe.ToString();
            }

        } 
   /// <summary>
        /// change in the scroll view updats the column width in the list view
   /// </summary>
   /// <param name="sender"></param>
   /// <param name="e"></param>
        void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (this.scrollViewer != null)
                {
                    // Gives column 2 the width left over by the other columns. With a viewport of
                    // 800 and columns totalling 700, of which column 2 has 200, the others take
                    // 500 and column 2 becomes 300. Results of 100 or less leave it unchanged.
                    double Width = this.scrollViewer.ViewportWidth;
                    GridView myGridView = this.ListViewDeviceInfo.View as GridView;

                    int count = myGridView.Columns.Count();
                    double columnwidth = 0;
                    for (int i = 0; i < count; i++)
                    {
                        columnwidth += myGridView.Columns[i].Width;
                    }
                    double ToSubstarct = columnwidth - myGridView.Columns[2].Width;

                    double columnwidth3 = Width - ToSubstarct;
                    if (columnwidth3 > 100)
                    {
                        myGridView.Columns[2].Width = columnwidth3;
                    } 
                }
            }
            catch (Exception e1)
            {
            }
        }

        /// <summary>
        /// Updates the list view row height when window size is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (this.scrollViewer != null)
                {
                    // Unlike the other height updates, this sets the Height of each generated
                    // ListViewItem container directly, using the same ActualHeight / 11 rule.
                    double itemactheight = scrollViewer.ActualHeight;
                    itemactheight /= 11;
                    foreach (var listviewItem in ListViewDeviceInfo.Items)
                    {
                        ListViewItem listItem = (ListViewItem)ListViewDeviceInfo.ItemContainerGenerator.ContainerFromItem(listviewItem);
                        listItem.Height = itemactheight;
                    }
                }
            }
            catch (Exception e1)
            {
            }

        }

        #region UIControls
        /// <summary>
        /// Confirms  the PC ADapter copnnected and Sensors  discoveyred, 
        /// Launchs the device discovery 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDeviceDiscovery_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // A click while the worker is running only disables Release.
                if (deviceDiscoveryBackGroundThread.IsBusy != true)
                {
                    try
                    {
                        this.txtStatus.Text = "";
                        this.btnDeviceDiscovery.IsEnabled = false;
                        this.ClearListViewData();
                    }
                    catch (Exception ex)
                    {

                    }
                    // Discovery targets the adapter tab that is currently selected.
                    deviceDiscoveryisinProcess = MivatecConstants.activeDongleID;
                    this.DongleButton(deviceDiscoveryisinProcess);
                    deviceDiscoveryBackGroundThread.RunWorkerAsync();
                    // Posted from the UI thread right after the start. The handler shows the start
                    // text and clears msgStatusUpdate.
                    deviceDiscoveryBackGroundThread.ReportProgress(10);
                }
                this.btnRleaseDevices.IsEnabled = false;
            }
            catch (Exception ex)
            {

            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Requests cancellation and disposes the worker, and then cleans up every manager
            // before emptying the dictionary.
            deviceDiscoveryBackGroundThread.CancelAsync();
            deviceDiscoveryBackGroundThread.Dispose();
            try
            {
                // Walks every adapter's key, whichever adapters have a manager.
                foreach (int i in deviceManagerList.Keys.ToList())
                {
                    if (deviceManagerList.ContainsKey(i))
                    {
                        deviceManagerList[i].ResetDevicess();
                        deviceManagerList[i].CleanUpdata();
                    }
                }
                deviceManagerList.Clear();

            }
            catch (Exception ew)
            {
            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            backgroundWorkerSplashThread.CancelAsync();
            backgroundWorkerSplashThread.CancelAsync();
            // Closing is refused in two cases: discovery is running and inside an adapter call
            // (notifyonCloseInProgress), or an adapter upgrade thread has not finished. Discovery
            // between those calls does not block closing.
            if (deviceDiscoveryBackGroundThread.IsBusy && notifyonCloseInProgress)
            {
                MessageBox.Show(this, "Device Discovery is in Progress.\nPlease try closing after the completion of Device Discovery. ", "Selmetra SW3000");
                e.Cancel = true;
                return;
            }
            else if (pcAdapterUpGradeisInProgress.Count > 0)
            {
                MessageBox.Show(this, "PC Adapter Upgrade is in Progress.\nPlease try closing after the completion of PC Adapter Upgrade. ", "Selmetra SW3000");
                e.Cancel = true;
                return;
            }
           
        }
        /// <summary>
        /// Switching the deviceswhen two dongles are connected/ enables the discovery button if not enabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDongle2_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Switches the screen to the second adapter (index 1). While that adapter
                // upgrades, the upgrade button turns orange and discovery is disabled; otherwise
                // discovery comes back unless the worker is busy. The list is rebuilt from that
                // adapter's manager, and Release is enabled only when devices were listed.
                if (MivatecConstants.activeDongleID == 1)
                {
                    return;
                }
                
                if (pcAdapterUpGradeisInProgress.ContainsKey(1))
                {
                    EnableDisablePCAdapterBtn(true);
                    this.btnDeviceDiscovery.IsEnabled = false;
                }
                else
                {
                    EnableDisablePCAdapterBtn(false);
                    if (deviceDiscoveryBackGroundThread.IsBusy == false)
                    {
                        this.btnDeviceDiscovery.IsEnabled = true;
                    }
                }
                if (deviceDiscoveryBackGroundThread.IsBusy)
                {
                    this.txtStatus.Text = "Status: Device Discovery is in Progress for PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString();
                }
                else
                {
                    this.txtStatus.Text = "Status:";
                }
                this.DongleButton(1);
                MivatecConstants.activeDongleID = 1;
                this.ClearListViewData();
                bool enablebtn =  this.PopulateDeviceList(1,0);
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    if (enablebtn)
                    {
                        this.btnRleaseDevices.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Switching the deviceswhen two dongles are connected/ enables the discovery button if not enabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDongle1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of btnDongle2_Click for index 0. A click on the tab that is already
                // active only re-applies its highlight.
                if (MivatecConstants.activeDongleID == 0)
                {
                    this.DongleButton(0);
                    return;
                }
                if (pcAdapterUpGradeisInProgress.ContainsKey(0))
                {
                    EnableDisablePCAdapterBtn(true);
                    this.btnDeviceDiscovery.IsEnabled = false;
                }
                else
                {
                    EnableDisablePCAdapterBtn(false);
                    if (deviceDiscoveryBackGroundThread.IsBusy == false)
                    {
                        this.btnDeviceDiscovery.IsEnabled = true;
                    }
                }
                if (deviceDiscoveryBackGroundThread.IsBusy)
                {
                    this.txtStatus.Text = "Status: Device Discovery is in Progress for PC Adapter-" + (deviceDiscoveryisinProcess + 1).ToString();
                }
                else
                {
                    this.txtStatus.Text = "Status: ";
                }
                this.DongleButton(0);
                MivatecConstants.activeDongleID = 0;
                this.ClearListViewData();
                bool enablebtn =  this.PopulateDeviceList(0,0);
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    if (enablebtn)
                    {
                        this.btnRleaseDevices.IsEnabled = true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Function to Clear the Device List from the device list and Reset/Cleanup.
        /// for the release button is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRleaseDevices_Click(object sender, RoutedEventArgs e)
        {
            this.btnRleaseDevices.IsEnabled = false;
            btnDeviceDiscovery.IsEnabled = false;
            // Releases and resets only the active adapter's devices. The manager stays in
            // deviceManagerList, so both tabs turn gray only when no manager exists at all.
            int dongleID = MivatecConstants.activeDongleID;
            if (deviceManagerList.ContainsKey(dongleID))
            {
                deviceManagerList[dongleID].ReleaseAllDevices();
                deviceManagerList[dongleID].ResetDevicess();
            }
            this.txtStatus.Text = "Status: ";
            if (deviceDiscoveryBackGroundThread.IsBusy == true)
            {
                btnDeviceDiscovery.IsEnabled = false;
            }
            else
            {
                btnDeviceDiscovery.IsEnabled = true;
            }
            this.ClearListViewData();
            if (deviceManagerList.Count() == 0)
            {
                DongleButton(-1);
            }
        }
        /// <summary>
        /// Cursor and color change for deviceName.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceName_MouseOver(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application until it is reset, which the
            // matching MouseLeave handler does.
            Mouse.OverrideCursor = Cursors.Hand;
            Mouse.UpdateCursor();
            ((TextBlock)sender).TextDecorations = System.Windows.TextDecorations.Underline;
            ((TextBlock)sender).Foreground = System.Windows.Media.Brushes.Blue;
        }
        /// <summary>
        /// Cursor and color change for deviceName.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceName_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Mouse.UpdateCursor();
            ((TextBlock)sender).TextDecorations = null;
            ((TextBlock)sender).Foreground = System.Windows.Media.Brushes.Black;
        }
        /// <summary>
        /// Cursor change for Device Status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblConnection_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            Mouse.UpdateCursor();
        }
        /// <summary>
        /// Cursor change for Device Status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblConnection_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Mouse.UpdateCursor();
        }
        /// <summary>
        /// Button under button bar liveview launch
        /// launch the native offline window with UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLiveview_Click(object sender, RoutedEventArgs e)
        {
            // Builds device descriptors from the checked rows, and the row's DeviceID goes into
            // serialNumber. Nothing happens when no row is checked.
            List<DeviceInfo> selecteddevicelist = new List<DeviceInfo>();
            foreach (ListViewBindedData devD in this.ListViewDeviceInfo.Items)
            {
                if (devD.isChecked)
                {
                    DeviceInfo deviceinfo = new DeviceInfo();
                    deviceinfo.deviceName = devD.DeviceName;
                    deviceinfo.serialNumber = devD.DeviceID; 
                    deviceinfo.DeviceType = devD.ModuleType;
                    deviceinfo.devicesequenceNo = devD.DeviceSequenceNumber;
                    selecteddevicelist.Add(deviceinfo);
                }
            }
            if (selecteddevicelist.Count() > 0)
            {
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    // Live view is refused while a bulk download runs on the active adapter.
                    if (deviceManagerList[MivatecConstants.activeDongleID].BulkDataState() == true)
                    {
                        MessageBox.Show(this, "This operation is not allowed while download is in progress.", "Live Data", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                        return;
                    }
                }
                liveView = new GUI_LIVEVIEW();
                liveView.SetNumberOfDevice(selecteddevicelist.Count, selecteddevicelist);
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    // Live data is switched on just before the modal dialog opens and off after it
                    // returns. liveView is non-null only for that span, which is how manager
                    // events reach the dialog.
                    deviceManagerList[MivatecConstants.activeDongleID].setLiveDataonOff(true);
                }
                liveView.ShowDialog();
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    deviceManagerList[MivatecConstants.activeDongleID].setLiveDataonOff(false);
                }
                liveView = null;
            }
        }

        private void LiveViewCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A row can stay checked only if its connection icon file is Connection_2, and
                // checking a Connection_1 row is undone at once. Any other icon leaves the check
                // as the user set it.
                CheckBox chk = (CheckBox)sender;
                ListViewBindedData device = (ListViewBindedData)chk.DataContext;
                string[] images = device.ConnectionImage.Split('\\');
                if (images[images.Length - 1].Equals("Connection_1.png"))
                {
                    device.isChecked = false;
                    chk.IsChecked = false;
                }
                else if (images[images.Length - 1].Equals("Connection_2.png"))
                {
                    device.isChecked = true;
                    chk.IsChecked = true;
                }
            }
            catch (Exception xe)
            {

            }
            
        }
        /// <summary>
        /// All Row Selection of device list in  the html table.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveViewCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            ListViewBindedData device = (ListViewBindedData)chk.DataContext;
            // Copies the checkbox state back to the row object.
            device.isChecked = chk.IsChecked.Value;
        }

        /// <summary>
        /// Deselect Checkbox header to de select all the columns in ListView.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckboxAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = (CheckBox)sender;
                foreach (ListViewBindedData data in ListViewDeviceInfo.Items)
                {
                    // Checks every row whose status is not 'Disconnected' and then resets the row
                    // heights; the Refresh after the try redraws the rows.
                    if (!data.status.Equals("Disconnected"))
                    {
                        data.isChecked = true;
                    }
                }
                double itemactheight = scrollViewer.ActualHeight;
                itemactheight /= 11;
                foreach (ListViewBindedData data in ListViewDeviceInfo.Items)
                {
                    data.rowHeight = (int)itemactheight;
                }
            }
            catch (Exception w)
            {

            }
            this.ListViewDeviceInfo.Items.Refresh();
        }
        /// <summary>
        /// Deselect Checkbox header to de select all the columns in ListView.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckboxAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                CheckBox chk = (CheckBox)sender;
                foreach (ListViewBindedData data in ListViewDeviceInfo.Items)
                {

                    // Unchecks every row, whatever its status.
                    data.isChecked = false;
                }
                double itemactheight = scrollViewer.ActualHeight;
                itemactheight /= 11;
                foreach (ListViewBindedData data in ListViewDeviceInfo.Items)
                {
                    data.rowHeight = (int)itemactheight;
                }
                this.ListViewDeviceInfo.Items.Refresh();
            }
            catch (Exception w)
            {

            }
        }

        /// <summary>
        /// On click of device name row in listview
        /// gets the Device Config data from device to UI form ,
        /// allow to download
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceNameCol_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int activeDongleID = MivatecConstants.activeDongleID;
               
                // Re-raises the click on the containing row so the ListView selects it. It must
                // run before SelectedItem is read, or the previously selected row would be used.
                BubleEvents(sender, e, 2);
                int Indx = ListViewDeviceInfo.SelectedIndex;
                ListViewBindedData device = (ListViewBindedData)ListViewDeviceInfo.SelectedItem;
                if (deviceManagerList.ContainsKey(activeDongleID))
                {
                    // Opening the config dialog is refused while a bulk download runs on the
                    // active adapter.
                    if (deviceManagerList[activeDongleID].BulkDataState() == true)
                    {
                        MessageBox.Show(this, "This operation is not allowed while download is in progress.", device.DeviceName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                        return;
                    }
                }
                string sequenceNumber = device.DeviceSequenceNumber;
                // Rows marked Disconnected do nothing. For other rows, status and firmware version
                // are queried from the device before the config dialog opens.
                if (!device.status.Equals("Disconnected"))
                {
                    DeviceStatusFormat devicestatus = new DeviceStatusFormat();
                    string fwversion = "";
                    AckResonse ack = new AckResonse();
                    ack.responseStatus = DeviceCommandAck.OK;
                    if (deviceManagerList.ContainsKey(activeDongleID))
                    {
                        ack = deviceManagerList[activeDongleID].ExecuteGetSlaveDataCMD(sequenceNumber, ref devicestatus, ref fwversion);
                    }
                    // Any non-OK ack aborts, and the user sees its text from ErrMsg plus a retry
                    // hint.
                    if (ack.responseStatus != DeviceCommandAck.OK)
                    {
                        string errmsg = ErrMsg(ack.responseStatus);
                        errmsg += "\n Please try again";
                        MessageBox.Show(this, errmsg, device.DeviceName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                        return;
                    }

                    string radioVersion = GetSlaveDeviceRadioVersion(sequenceNumber, ref ack);
                    if (radioVersion.Length == 0)
                    {
                        ack.responseStatus = DeviceCommandAck.OK;
                    }
                    // deviceConfig is set only while the modal dialog is open, so error and
                    // command events can tell it about disconnections. Afterwards the list is
                    // rebuilt to show any changes.
                    deviceConfig = new DeviceConfigGUI();
                    deviceConfig.BringIntoView();
                    deviceConfig.FirmwareVersion = fwversion;
                    deviceConfig.DeviceID = device.DeviceID;
                    deviceConfig.DeviceName = device.DeviceName;
                    deviceConfig.ImageFilePath = device.ModuleTypeImage;
                    deviceConfig.SetDevicestatus(devicestatus);
                    deviceConfig.DeviceSequenceNo = sequenceNumber;
                    deviceConfig.ModuleType = device.ModuleType;
                    deviceConfig.RadioVersion = radioVersion;
                    deviceConfig.Owner = this;
                    deviceConfig.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    deviceConfig.ShowDialog();
                    this.PopulateDeviceList(MivatecConstants.activeDongleID,0);
                    deviceConfig = null;
                    this.txtStatus.Text = "Status: ";
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Error Not responding viusal messanges 
        /// </summary>
        /// <param name="ERRcode"></param>
        /// <returns></returns>
        private string ErrMsg(DeviceCommandAck ERRcode)
        {
            string ERRMSG = "";
            // Maps an ack code to a user message. Codes not listed, including OK, give 'Invalid
            // Command'.
            switch (ERRcode)
            {
                case DeviceCommandAck.RESPONSE_NOT_RECEIVED:
                    ERRMSG = "No Response From Module";
                    break;
                case DeviceCommandAck.EXECUTION_ERR:
                    ERRMSG = "Execution Error";
                    break;
                case DeviceCommandAck.BadCMD:
                    ERRMSG = "Bad Command";
                    break;
                case DeviceCommandAck.ASSERT_ERR:
                    ERRMSG = "ASSERT";
                    break;
                case DeviceCommandAck.SPECIFIC_ERR:
                    ERRMSG = "Specific Error";
                    break;
                case DeviceCommandAck.SYNTAX_ERR:
                    ERRMSG = "Syntax Error";
                    break;
                case DeviceCommandAck.InvalidCMD:
                    ERRMSG = "There was a timing conflict, please try again.";
                    break;
                default:
                    ERRMSG = "Invalid Command";
                    break;

            }
            return ERRMSG;
        }
        /// <summary>
        /// Update the ist view when deviceconfig form messages the updated name and ID to main form.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="deviceName"></param>
        /// <param name="deviceStatus"></param>
        public void Updating_Grid_From_DeviceConfiguration(string deviceID, string deviceName, string deviceStatus)
        {
            bool isvaluesupdated = false;
            try
            {
                if (this.scrollViewer != null)
                {
                    double itemactheight = scrollViewer.ActualHeight;
                    itemactheight /= 11;
                    foreach (ListViewBindedData device in ListViewDeviceInfo.Items)
                    {
                        // The row whose DeviceSequenceNumber equals deviceID, ignoring case, is
                        // renamed unless deviceName is empty. Every row's height is reset along
                        // the way, and the list refreshes only when a row matched.
                        if (string.Compare(device.DeviceSequenceNumber, deviceID, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (deviceName.Length > 0)
                            {
                                device.DeviceName = deviceName;
                            }
                            isvaluesupdated = true;
                        }
                        device.rowHeight = (int)itemactheight;
                    }
                }
            }
            catch (Exception ge)
            {

            }
            try
            {
                if (isvaluesupdated)
                {
                    this.ListViewDeviceInfo.Items.Refresh();
                }
            }
            catch (Exception ew)
            {
            }
        }

        /// <summary>
        /// Foce ListView to invoke a mouse event from listveiw item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="columnIndx"></param>
        private void BubleEvents(object sender, MouseButtonEventArgs e, int columnIndx)//0, 1, 2, 3, 4, 5,
        {
            try
            {
                ListViewItem SelectedItem = null;
                TextBlock textBlock = null;
                Image img = null;
                DependencyObject obj = null;
                // Finds the ListViewItem holding the clicked element by walking up at most 100
                // visual parents, then raises MouseDown on it so the ListView selects that row.
                // Column 2 (TextBlock) and columns 3 and 5 (Image) are handled. For other indexes
                // obj stays null, the walk throws into the empty catch, and no row is selected.
                switch (columnIndx)
                {
                    case 0: break;
                    case 1: break;
                    case 2:
                        textBlock = sender as TextBlock;
                        obj = textBlock;
                        break;
                    case 3:
                        img = sender as Image; obj = img; break;
                    case 4: break;
                    case 5:
                        img = sender as Image; obj = img; break;
                }
                for (int i = 0; !(obj is ListViewItem) && i < 100; i++,obj = VisualTreeHelper.GetParent(obj))
                {
                }
                SelectedItem = obj as ListViewItem;
                if (SelectedItem != null)
                {
                    // A new args object copies the device, timestamp and button from the original
                    // click; Source is set to the clicked element.
                    MouseButtonEventArgs me = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice);
                    me.RoutedEvent = Mouse.MouseDownEvent;
                    me.Source = sender;
                    SelectedItem.RaiseEvent(me);
				}
            }
            catch (Exception ex)
            {

            }
        }

       
        /// <summary>
        /// Image connect and disconnect change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image connectImg = sender as Image;
                // Clicking the connection icon disconnects the row's device. The icon file name
                // comes from the image Source URI split on '/'. Only a Connection_2 icon asks for
                // confirmation; any other icon goes ahead as if Yes had been chosen.
                string[] Tokensimg = connectImg.Source.ToString().Split('/');
                BubleEvents(sender, e, 3);
                int Indx = ListViewDeviceInfo.SelectedIndex;
                ListViewBindedData device = (ListViewBindedData)ListViewDeviceInfo.SelectedItem;
                var prevImage = device.ConnectionImage;
                MessageBoxResult msgbtnResult = MessageBoxResult.Yes;
                if (Tokensimg[Tokensimg.Length - 1].Equals("Connection_2.png"))
                {
                    msgbtnResult = MessageBox.Show(this, "Are you sure you want to disconnect?", device.DeviceName, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                }
                if (msgbtnResult == MessageBoxResult.Yes)
                {
                    {
                        device.status = "Disconnected";
                        string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
                        var disconection1 = (applicationPath + @"images\Connection_1.png");
                        // The drop command is sent only when the row's stored path differs from
                        // the Connection_1 path built here; the comparison is by exact string.
                        if (prevImage.CompareTo(disconection1) != 0)
                        {
                            device.ConnectionImage = disconection1;
                            if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                            {
                                deviceManagerList[MivatecConstants.activeDongleID].ExecuteDeviceDropCMD(device.DeviceSequenceNumber);
                            }
                        } 
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Checks and enables the donwload device.
        /// Only for the device Logging is completed and device is ont LoggingOFF mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DownLoadImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Starts a bulk download for the clicked row after these checks: device status
                // read from the adapter, module support, not logging, row not Disconnected, and no
                // download already running.
                int nDongleID = MivatecConstants.activeDongleID;
                BubleEvents(sender, e, 5);
                int Indx = ListViewDeviceInfo.SelectedIndex;
                ListViewBindedData device = (ListViewBindedData)ListViewDeviceInfo.SelectedItem;
                
               DeviceStatusFormat devicestatus = new DeviceStatusFormat();
               string fwversion = "";
               bool blocked=false;
               bool isdevicedownloadsupport = true;
                if (deviceManagerList.ContainsKey(nDongleID))
                {
                    // If the status query fails, both flags keep their defaults and do not block
                    // the download.
                    AckResonse ack = deviceManagerList[nDongleID].ExecuteGetSlaveDataCMD(device.DeviceSequenceNumber, ref devicestatus, ref fwversion);
                    if (ack.responseStatus == DeviceCommandAck.OK)
                    {
                        if (devicestatus.Loggingstate == LoggingState.NotSupported)
                        {
                            isdevicedownloadsupport = false;
                        }
                        if (devicestatus.Loggingstate == LoggingState.Logging)
                        {
                            blocked = true;
                        }
                    }
                }

                // DEVICE_TYPE_KNOWN modules and devices reporting NotSupported cannot download.
                if (device.ModuleType == DeviceModuleType.DEVICE_TYPE_KNOWN || !isdevicedownloadsupport)
                {
                    MessageBox.Show(this, "Data download is not supported for this module.", device.DeviceName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                    return;
                }
                else if (blocked)
                {
                    string verificationmsg = "This operation is not allowed during logging.";
                    MessageBox.Show(this, verificationmsg, device.DeviceName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    return;
                }
                if (!device.status.Equals("Disconnected"))
                {
                    if (deviceManagerList.ContainsKey(nDongleID) && deviceManagerList[nDongleID].BulkDataState() == true)
                    {
                        MessageBox.Show(this, "Data download is in Progress.", device.DeviceName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                        return;
                    }

                    if (MivatecConstants.downLoadFolderPath.Length == 0)
                    {
                        // The default folder is the user's Personal (Documents) folder. It is
                        // stored in the shared constant and reused for later downloads.
                        MivatecConstants.downLoadFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
					System.Windows.MessageBoxResult confirmeveryDonglemsgresult = System.Windows.MessageBoxResult.Yes;

                    // With more than one device found, the user must accept that all other devices
                    // are released before the transfer; Cancel aborts.
                    if (deviceManagerList[nDongleID].numberOfDeviceFound(true) > 1)
                    {
                        confirmeveryDonglemsgresult = MessageBox.Show(this, "Click OK to release other devices and continue with the operation. Click Cancel to abort operation.", device.DeviceName, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                        if (confirmeveryDonglemsgresult == System.Windows.MessageBoxResult.Cancel)
                        {
                            return;
                        }
                        deviceManagerList[nDongleID].ReleaseDevicesExcept(device.DeviceID, false);
                    }
                    System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                    dialog.SelectedPath = MivatecConstants.downLoadFolderPath;
                    var result = dialog.ShowDialog();
                    // The chosen path is stored even when the dialog is cancelled.
                    MivatecConstants.downLoadFolderPath = dialog.SelectedPath;
                    // if user cancelled dialog, do nothing
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // The row is remembered before the transfer starts, so the download events
                        // can update it.
                        bulkdatadeviceRow = device;

                        bool ret = true;
                        string returnmessage = "";
                        if (deviceManagerList.ContainsKey(nDongleID))
                        {
                            ret = deviceManagerList[nDongleID].ExecuteBulkDataTransferCMD(device.DeviceSequenceNumber, ref returnmessage);
                        }
                        if (!ret)
                        {
                            MessageBox.Show(this, returnmessage, "Data Download Failed.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                        }
                    }
                }
            }
            catch (Exception es)
            {

            }
        }
        #endregion UIControls

        #region Button Bar

        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {

            // ShowHelp needs a Control parent, so a new Form that is never shown serves as the
            // parent for the compiled help file in the images folder.
            System.Windows.Forms.Form f = new System.Windows.Forms.Form();
            string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            string chmPath = applicationPath + @"images\CNX sw3000.chm";
            helpProviderSelmetra.HelpNamespace = chmPath;
            
            System.Windows.Forms.Help.ShowHelp(f, helpProviderSelmetra.HelpNamespace);
        }
        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            // Fills the About dialog with the adapter ID and radio version. They come from the
            // active adapter's manager while its port is connected; otherwise they are parsed from
            // the strings DongleDiscovery collected during enumeration.
            About ab = new About();
            ab.Owner = this;
            ab.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            string pcAdatpterID = "";
            string radioVersion = "";
            try
            {
                bool dongleConnected = false;
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
                {
                    dongleConnected = deviceManagerList[MivatecConstants.activeDongleID].IsPortConnected();
                }
                if (dongleConnected)
                {
                    deviceManagerList[MivatecConstants.activeDongleID].GetPCAdapterID(ref pcAdatpterID);
                    radioVersion = deviceManagerList[MivatecConstants.activeDongleID].GetPCAdapterRadioVersion();
                }
                else
                {
                    // numOfDonges is an index into those lists. It normally stays the active
                    // index. It drops to 0 when only one adapter is plugged in, the second tab is
                    // active and the first adapter's manager is still connected. While discovery
                    // runs it becomes 100, so both lookups below are skipped unless a list holds
                    // more than 100 entries.
                    int numOfDonges = MivatecConstants.activeDongleID;
                    if (deviceDiscoveryBackGroundThread.IsBusy == false)
                    {
                        List<string> dongles = DeviceManager.GetConnectedDongleList(0);
                        if (dongles.Count >= 2)
                        {
                            numOfDonges = MivatecConstants.activeDongleID;
                        }
                        else if (dongles.Count == 1 && MivatecConstants.activeDongleID == 1)
                        {
                            if (deviceManagerList.ContainsKey(0))
                            {
                                if (deviceManagerList[0].IsPortConnected())
                                {
                                    numOfDonges = 0;
                                }
                                else
                                {
                                    numOfDonges = MivatecConstants.activeDongleID;
                                }
                            }

                        }
                    }
                    else
                    {
                        numOfDonges = 100;
                    }
                    if (DongleDiscovery.pcadapterandFWVersion.Count > numOfDonges)
                    {
                        pcAdatpterID = DongleDiscovery.pcadapterandFWVersion[numOfDonges];
                        //SW3000   ID:SELMETRA3000,
                        string[] tokens = pcAdatpterID.Split(':');
                        pcAdatpterID = tokens[3];
                        tokens = pcAdatpterID.Split(',');
                        pcAdatpterID = tokens[1];
                    }
                    if (DongleDiscovery.pcadapterandRadioVersion.Count > numOfDonges)
                    {
                        radioVersion = DongleDiscovery.pcadapterandRadioVersion[numOfDonges];
                        string[] tokens = radioVersion.Split(':');
                        // Takes the third colon field without its first three characters and reads
                        // it as hex byte pairs turned into characters. For 'xyz41422C43' the
                        // digits are '41422C43': 'A' and 'B' are kept, then ',' stops the loop,
                        // giving 'AB'. NUL pairs are skipped, and FF is appended and then ends the
                        // loop. An odd digit count throws at Substring into the outer catch, which
                        // leaves the undecoded digits.
                        radioVersion = tokens[2].Substring(3);
                        string final = "";
                        for (int i = 0; i < radioVersion.Length; i += 2)
                        {
                            string hex = radioVersion.Substring(i, 2);
                            int hexVal = Convert.ToInt32(hex, 16);
                            string strHexVal = Char.ConvertFromUtf32(hexVal);
                            if (strHexVal.Equals(","))
                            {
                                break;
                            }
                            if (strHexVal != "\0")
                            {
                                final = final + strHexVal;
                            }
                            if (hexVal >= 255)
                            {
                                break;
                            }
                        }
                        radioVersion = final;
                    }
                }
            }
            catch (Exception exmsg)
            {
            }
            // Re-applies the highlight for the active adapter's tab before the dialog opens.
            DongleButton(MivatecConstants.activeDongleID);
            ab.FirmwareVersion = pcAdatpterID;
            ab.RadioVersion = radioVersion;
            ab.ShowDialog();
        }
        #endregion Button Bar

        private void txtStatus_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a double-click with Control as the sole modifier continues; any other key
                // combination produces a different string and returns early.
                string modifiers = System.Windows.Forms.Control.ModifierKeys.ToString();
                if (modifiers.CompareTo("Control") != 0)
                {
                    return;
                }
                // The log file in the user's temp folder is deleted and written again on each such
                // double-click.
                string path = System.IO.Path.GetTempPath();
                path = path + "Selmetra_SW3000_log.txt";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                string lastMsg = string.Empty;
                int dongleId = MivatecConstants.activeDongleID;
                Queue<string> logHistory = new Queue<string>();
                if (deviceManagerList.ContainsKey(dongleId))
                {
                    // With no manager for the active adapter the queue stays empty, and the file
                    // holds only the trailing line.
                    deviceManagerList[dongleId].GetDiagnosticLog(ref logHistory);
                }
                using (StreamWriter sw = File.AppendText(path))
                {
                    try
                    {
                        // Entries are numbered from 1, for example '1.,    first entry'.
                        int i = 0;
                        while (logHistory.Count() > 0)
                        {
                            i++;
                            string txt = "";
                            txt = logHistory.Dequeue();
                            string text = i + ".,    " + txt;
                            if (text.Length > 0)
                            {
                                sw.WriteLine(text);
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        sw.Close();

                    }
                    // The first writer is closed before the file is reopened. File.AppendText
                    // opens for writing with read-only sharing, so a second writer on the same
                    // path would fail while the first is open.
                    sw.Close();
                    using (StreamWriter swlog = File.AppendText(path))
                    {
                        // lastMsg is empty, so this adds a trailing blank line.
                        swlog.WriteLine(lastMsg);
                        swlog.Flush();
                        swlog.Close();
                    }
                }
                // Process.Start on a .txt path opens the file with the program associated with
                // that type.
                Process.Start(path);
            }
            catch (Exception xer)
            {
                xer.ToString();
            }
        }

        #region Device Drop Command

        public int ExecuteDeviceDropCommand(string deviceID,bool CheckwithoutRelease = false)
        {
            // From here on, the public helpers act on the manager of activeDongleID. Those without
            // a ContainsKey check need that manager to exist, because the dictionary indexer
            // throws KeyNotFoundException otherwise. This one releases every device except
            // deviceID and returns the manager's result.
            int dongleID = MivatecConstants.activeDongleID;
            return deviceManagerList[dongleID].ReleaseDevicesExcept(deviceID, CheckwithoutRelease);
        }
        #endregion Device Drop Command

        #region Setting Config
        //***********This function will be used to get the status of the Logging, Memory state,
        //*********** Set the clock related actions to execute for Data Logging.
        /// <summary>
        /// DeviceStatusFormat devicestatus
        /// Status is updated by UI Device Config Console during page loaded event to know the last configurations.
        /// </summary>
        /// <param name="deviceid"></param>
        /// <param name="devicestatus">DeviceStatusFormat state</param>
        /// <returns></returns>
        public bool GetDeviceStatus(string deviceid, ref bool memState, ref decimal memstatus, ref double batteryLevel, ref AckResonse response)
        {
            // Queries the device and returns true only when it reports Logging; memory fill and
            // battery level come back through the refs. logUsed 37 of LogTotal 200 gives 0.185,
            // times 100 is 18.5, rounded up to 19. memState becomes true when used equals total or
            // the percentage reaches 100. With LogTotal 0, memstatus keeps the caller's value.
            DeviceStatusFormat stateinfo = new DeviceStatusFormat();
            string fwversion = "";
            bool isdevicedownloadsupport = false;
            memState = false;
            if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
            {
                response = deviceManagerList[MivatecConstants.activeDongleID].ExecuteGetSlaveDataCMD(deviceid, ref stateinfo, ref fwversion);
                if (response.responseStatus == DeviceCommandAck.OK)
                {
                    if (stateinfo.Loggingstate == LoggingState.NotSupported)
                    {
                        isdevicedownloadsupport = false;
                    }
                    if (stateinfo.Loggingstate == LoggingState.Logging)
                    {
                        isdevicedownloadsupport = true;
                    }

                    if (stateinfo.LogTotal > 0)
                    {
                        memstatus = (decimal)stateinfo.logUsed / (decimal)stateinfo.LogTotal;
                        memstatus = decimal.Ceiling(memstatus * 100);
                    }
                    if ((stateinfo.LogTotal > 0 && stateinfo.logUsed == stateinfo.LogTotal) || memstatus >= 100)
                    {
                        memState = true;
                    }

                    batteryLevel = stateinfo.powerBatteryLevel;
                }
            }
            return isdevicedownloadsupport;
        }

        #endregion Setting Config
        #region Device Firmware Upgrade
        /// <summary>
        /// function to update the f3u file into sensorDevice
        /// </summary>
        /// <param name="HexFilepath"></param>
        /// <param name="ackResponse"></param>
        /// <returns></returns>
        public bool UpgradeDevice(string FileName, string id, ref AckResonse ackResponse, int UpgradeFileType)
        {
            // Passes the caller's file, target id and file-type code straight to the active
            // adapter's manager; the radio variant below does the same.
            int nDongleID = MivatecConstants.activeDongleID;
            bool returnSuccess = deviceManagerList[nDongleID].UpgradeDevice(FileName, id, ref ackResponse, UpgradeFileType);
            return returnSuccess;
        }
        public bool UpgradeRadio(string FileName, string id, ref AckResonse ackResponse, int UpgradeFileType)
        {
            int nDongleID = MivatecConstants.activeDongleID;
            bool returnSuccess = deviceManagerList[nDongleID].UpgradeDeviceRadio(FileName, id, ref ackResponse, UpgradeFileType);
            return returnSuccess;
        }
        #endregion Device Firmware Upgrade

        public void StatusLog(string str)
        {
        }

        public AckResonse SetLoggingSetting(string setLogSettingCmd,string duration, string interval)
        {
            // The logging, naming and clear-log commands below forward to the active adapter's
            // manager and return its ack or result.
            AckResonse ackResponse = deviceManagerList[MivatecConstants.activeDongleID].ExecuteSetLogSettingCMD(setLogSettingCmd, duration, interval);
            return ackResponse;
        }
        public AckResonse SetSlaveDeviceName(string deviceid, string devicename, string HexDeviceName)
        {
            AckResonse ackResponse = deviceManagerList[MivatecConstants.activeDongleID].ExecuteSetDeviceNameCMD(deviceid, devicename, HexDeviceName);
            return ackResponse;
        }
        
        public bool SetLoggingMode(string setLogModeCmd, int logsetting, ref AckResonse ack)
        {
            bool ret = false;
            // Returns false and leaves ack untouched when the active adapter has no manager.
            if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
            {
                ret = deviceManagerList[MivatecConstants.activeDongleID].ExecuteSetLogModeCMD(setLogModeCmd, logsetting, ref ack);
            }
            return ret;
        }
        public bool GetSlaveData(string getSlaveDataCmd, ref DeviceStatusFormat devicestatus)
        {
            bool ret = false;
            return ret;
        }
        public bool SetClearLogData(string setClrLogDataCmd, ref AckResonse ack)
        {
            bool ret = false;
            ret = deviceManagerList[MivatecConstants.activeDongleID].ExecuteSetClearLogDataCMD(setClrLogDataCmd,ref ack);
            return ret;
        }
        public ResponseStatus GetSetDataResposneStatus()
        {
            ResponseStatus ret = deviceManagerList[MivatecConstants.activeDongleID].GetSetClrLogDataRspStatus();
            return ret;
        }
        public string GetSlaveDeviceRadioVersion(string slaveid, ref AckResonse ackresp)
        {
            // Used by the device-name click to fill the config dialog's radio version.
            return deviceManagerList[MivatecConstants.activeDongleID].RertrieveSlaveRadioVer(slaveid, ref ackresp);
        }

        public void WaitForSecs(int secs)
        {
            // The wait is delegated to the manager's own Wait.
            deviceManagerList[MivatecConstants.activeDongleID].Wait(secs);
        }

        public ResponseStatus GetSlaveDataResposneStatus()
        {
            // With no manager the result is RESPONSE_SUCCESS.
            if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID))
            {
                return deviceManagerList[MivatecConstants.activeDongleID].GetSlaveDataRspStatus();
            }
            return ResponseStatus.RESPONSE_SUCCESS;
        }


        #region BulkDataDownLoad Status
        private void DownloadImageStatus(int intStatus, ref ListViewBindedData DeviceData)
        {
            string applicationPath = AppDomain.CurrentDomain.BaseDirectory;
            string filepath = "";
            // Status 1 rebuilds the list normally, and status 2 rebuilds it with special case 100
            // (finished-download icon). Statuses 0 and 3 set the icon on the given row only, and
            // other values do nothing. Only 0 and 3 touch the row, so it may be null for 1 and 2.
            switch (intStatus)
            {
                case 0:
                    filepath = @"\images\Connection_3.png";
                    filepath = applicationPath + filepath;
                    DeviceData.downLoadIcon = filepath;
                    break;
                case 1:
                    this.PopulateDeviceList(MivatecConstants.activeDongleID,0);
                    break;
                case 2:
                    this.PopulateDeviceList(MivatecConstants.activeDongleID,100);
                    break;
                case 3:
                    filepath = @"\images\Download_2.png";
                    filepath = applicationPath + filepath;
                    DeviceData.downLoadIcon = filepath;
                    break;
            }
        }
        #endregion BulkDataDownLoad Status

        #region pc adapter upgrade
        private void btnPcAdapterUpgrade_Click(object sender, RoutedEventArgs e)
        {
            
            // Upgrade flow for the active adapter. It refuses during discovery or download,
            // releases listed devices after confirmation and refuses a second upgrade on the same
            // adapter. It then makes sure a manager exists, picks and classifies the file, runs
            // the package checks for .f3u, and starts the upgrade thread.
            int nDongleID = MivatecConstants.activeDongleID;
            if (deviceDiscoveryBackGroundThread.IsBusy)
            {
                MessageBox.Show(this, "This operation is not allowed while device discovery is in progress.", "PC Adapter Upgrade", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                return;
            }
            int numberofdevice = 0;
            bool bulkdataState = false;
            if (deviceManagerList.ContainsKey(nDongleID))
            {
                numberofdevice = deviceManagerList[nDongleID].numberOfDeviceFound(false);
                bulkdataState = deviceManagerList[nDongleID].BulkDataState();
            }

            if (bulkdataState)
            {
                MessageBox.Show(this, "This operation is not allowed while download is in progress.", "Data download", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
                return;
            }
            string message = "Click OK to release other devices and continue with the operation. Click Cancel to abort operation.";
            MessageBoxResult confirmeveryDonglemsgresult = System.Windows.MessageBoxResult.Yes;
            // Confirmation is needed only when devices are listed; OK releases them through the
            // Release handler.
            if(numberofdevice >0)
            { 
            confirmeveryDonglemsgresult = MessageBox.Show(this, message, "PC Adapter Upgrade", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation, System.Windows.MessageBoxResult.No);
            if (confirmeveryDonglemsgresult == System.Windows.MessageBoxResult.Cancel)
            {
                return;
            }
            btnRleaseDevices_Click(null,null);
            }
            if (pcAdapterUpGradeisInProgress.ContainsKey(nDongleID))
            {
                this.btnDeviceDiscovery.IsEnabled = false;
                MessageBox.Show(this, "PC Adapter-" + (nDongleID + 1).ToString() + " Upgrade is in Progress.", "PC Adapter Upgrade.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                return;
            }
            List<string> ports = new List<string>();
            bool pcadapterConnected = false;
            string comportname = "";
            
            // ports is filled only when the adapter has no manager, and a manager is then created
            // on the first enumerated port. An adapter that already has a manager shows its own
            // port.
            if (deviceManagerList.ContainsKey(nDongleID))
            {
                pcadapterConnected = true;
                comportname = deviceManagerList[nDongleID].GetPortName();
            }
            else
            {
                ports = DeviceManager.GetConnectedDongleList(0);
            }
            if (ports.Count > 0)
            {
                comportname = ports[0];
                this.CreateDeviceManager(nDongleID, ports[0]);
                pcadapterConnected = true;
            }
            if (pcadapterConnected)
            {
                this.txtStatus.Text = "Status: PC Adapter-" + (nDongleID + 1).ToString() + " is connected  on the COM Port: " + comportname;
                //show file broser
                int index = 0;
                if (!OpenFileBrowser(ref HexFilepath, ref index))
                {
                    this.EnableDisablePCAdapterBtn(false);
                    return;
                }
                string ext = Path.GetExtension(HexFilepath);
                // The extension decides the path, ignoring case: .f3u is a package (0/0), .rhex is
                // radio (1/1), .hex is adapter (2/1). Anything else aborts with the upgrade button
                // unchanged.
                if ((string.Compare(ext,".f3u", true) == 0 ))
                {
                    UpgradeFileType = 0;
                    UpgradeUsingHexORf3u = 0;
                }
                else if ((string.Compare(ext,".rhex", true) == 0))
                {
                    UpgradeFileType = 1;
                    UpgradeUsingHexORf3u = 1;
                }
                else if (string.Compare(ext, ".hex", true) == 0)
                {
                    UpgradeFileType = 2;
                    UpgradeUsingHexORf3u = 1;
                }
                else
                {
                    string message1 = "Unknown file type; aborting firmware update.";
                    MessageBox.Show(this, message1, "Device Upgrade. ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    return;
                }
                this.EnableDisablePCAdapterBtn(true);
                deviceManagerList[nDongleID].StartPCAdapterValidation();
                
                // For packages, UpgradePcAdapter runs the checks and dialogs and may change
                // UpgradeFileType to 1 or 2 from the package's DeviceModel; a false result ends
                // the flow without a thread.
                if (UpgradeUsingHexORf3u == 0 && UpgradePcAdapter(nDongleID) == false)
                {
                    this.EnableDisablePCAdapterBtn(false);
                    return;
                }
                ThreadStart childref = new ThreadStart(() => ThreadPCAdapterUpgrade(nDongleID));
                // The upgrade runs on a plain thread that reads the upgrade fields and manager
                // dictionaries without any locking. The dictionary entry is added before Start,
                // so the thread's removal always finds it.
                System.Threading.Thread objSecondThread = new System.Threading.Thread(new ThreadStart(() => ThreadPCAdapterUpgrade(nDongleID)));
                pcAdapterUpGradeisInProgress.Add(nDongleID, true);
                objSecondThread.Start();
                DongleButton(nDongleID);
                // Discovery stays disabled until the upgrade result arrives through ErrorEvent and
                // re-enables it.
                this.btnDeviceDiscovery.IsEnabled = false;
            }
            else
            {
                MessageBox.Show(this, "PC Adapter is not Detected.", "PC Adapter Upgrade.", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
            }
        }
        private bool OpenFileBrowser(ref string fileName, ref int findex)
        {
            // Shows the open dialog in the last upgrade folder and remembers the chosen file's
            // folder. It returns false on cancel or when the dialog throws, and fileName is then
            // untouched.
            Nullable<bool> dialogOk = false;
                try
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.InitialDirectory = MivatecConstants.UpgradeFolderPath;
                    dlg.DefaultExt = ".hex";
                    dlg.DefaultExt = ".hex";
                    // Filter index 1 shows packages only and index 2 shows all files; raw .hex and
                    // .rhex files need the second entry.
                    dlg.Filter = "Update Package (*.f3u)|*.f3u|All Files(*.*)|*.*";

                    dialogOk = dlg.ShowDialog();
                    if (dialogOk == true)
                    {
                        findex = dlg.FilterIndex;
                        fileName = dlg.FileName;
                        string filename = Path.GetDirectoryName(fileName);
                        MivatecConstants.UpgradeFolderPath = filename;
                    }
                }
                catch (Exception r)
                {
                }
                return (bool)dialogOk;
        }
        private void EnableDisablePCAdapterBtn(bool flag)
        {
            // true marks the upgrade as running with an orange button; false returns it to gray.
            if (flag)
            {
                var bc = new BrushConverter();
                this.btnPcAdapterUpgrade.Background = (Brush)bc.ConvertFrom("#FFAAAAAA");
                this.btnPcAdapterUpgrade.Background = Brushes.Orange;
            }
            else
            {
                this.btnPcAdapterUpgrade.Background = Brushes.Gray;
            }
        }
        private void ThreadPCAdapterUpgrade(int dongleID)
        {
            // The adapter is the one chosen when the upgrade started, even if the user switches
            // adapters meanwhile.
            AckResonse ack = new AckResonse();
            // A package resolved to type 2 calls UpgradePCAdapter and type 1 calls
            // UpgradeDeviceRadio, passing the type. Raw files make the same choice but pass 0 as
            // the file-type argument. A package still at type 0 starts neither.
            if (UpgradeUsingHexORf3u == 0)
            {
                if (UpgradeFileType == 2)
                {
                    deviceManagerList[dongleID].UpgradePCAdapter(HexFilepath, ref ack, UpgradeFileType);
                }
                else if (UpgradeFileType == 1)
                {
                    deviceManagerList[dongleID].UpgradeDeviceRadio(HexFilepath, "0", ref ack, UpgradeFileType);
                }
            }
            else
            {
                if (UpgradeFileType == 2)
                {
                    deviceManagerList[dongleID].UpgradePCAdapter(HexFilepath, ref ack, 0);
                }
                else if (UpgradeFileType == 1)
                {
                    deviceManagerList[dongleID].UpgradeDeviceRadio(HexFilepath, "0", ref ack, 0);
                }
            }
            // Removing the key lets the window close and allows another upgrade on this adapter.
            pcAdapterUpGradeisInProgress.Remove(dongleID);
        }
        private bool UpgradePcAdapter(int dongleID)
        {
            // The dialogs below are followed by a check of the static UpgradeCancel flag, which is
            // cleared here first. Any false return means the upgrade thread is not started.
            MivatecConstants.UpgradeCancel = false;
            if (!ReadFluckXmlFile(HexFilepath))
            {
                return false;
            }

            // The package format version must match the application's major version and must not
            // exceed its minor version.
            bool isvalidpkgformatversion = CompareVersionNumber(strPkgFormatVer);
            if (!isvalidpkgformatversion)
            {
                string message = "A newer version of the Selmetra SW3000 software is required to perform a software update using this firmware.";
                message += "\nPlease visit the Selmetra web site for information on updates to the Selmetra SW3000 PC Software Utility.";
                MessageBox.Show(this, message, "Device Upgrade. ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                return false;
            }
            // Release notes count as present only if text remains after removing line breaks and
            // trimming; the dialog still gets the raw text.
            bool releasenotespresent = false;
            string releaseNotes = strReleaseNotes;
            releaseNotes = releaseNotes.Replace("\r", "");
            releaseNotes = releaseNotes.Replace("\n", "");
            releaseNotes = releaseNotes.Trim();
            if (releaseNotes.Length > 0)
            {
                releasenotespresent = true;
            }
            

            //Intro
            FirmwareUpdate.FirmwareUpdateIntro frmintro = new FirmwareUpdate.FirmwareUpdateIntro();
            // A DeviceModel of FWCS, in any case, marks a radio update (type 1); every other model
            // is treated as adapter firmware (type 2).
            if (string.Compare(strDeviceModel, "FWCS", true) == 0)
            {
                frmintro.FWVersion(NewFirmwareVersion, "FWCS Radio", releasenotespresent);
                UpgradeFileType = 1;
            }
            else
            {
                frmintro.FWVersion(NewFirmwareVersion, strDeviceModel, releasenotespresent);
                UpgradeFileType = 2;
            }
            frmintro.ReleaseNote(strReleaseNotes);
            
            frmintro.Owner = this;
            frmintro.ShowDialog();
            if (MivatecConstants.UpgradeCancel)
            {
                return false;
            }

            FirmwareUpdate.frmLicenseAgreement licenseAgreement = new FirmwareUpdate.frmLicenseAgreement();
            licenseAgreement.Owner = this;
            licenseAgreement.ShowDialog();
            if (MivatecConstants.UpgradeCancel)
            {
                return false;
            }

            string id = "SELMETRA Unknown";
            string versionrequiredtoupgrade = " ";
            // Only adapter firmware is checked for a model match. That check fills
            // versionrequiredtoupgrade with the adapter's current version, which isValidVersion
            // then uses.
            if (UpgradeFileType == 2)
            {
                if (isValidModule(dongleID, ref id, ref versionrequiredtoupgrade) == false)
                {
                    string combinedMsg1 = "Cannot update " + id + " instrument with " + strDeviceModel + " firmware. Aborting.";
                    {
                        MessageBox.Show(this, combinedMsg1, "Device Upgrade. ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                        return false;
                    }
                }
            }
            string IDOFEXISTING = "";
            // Both types require the installed version to equal the package's
            // ExistingFirmwareVersion, ignoring case; the message quotes the version found.
            if (isValidVersion(dongleID, ref IDOFEXISTING, versionrequiredtoupgrade) == false)
            {
                string combinedMsg = "";
                if (UpgradeFileType == 1)
                {
                    combinedMsg = "This firmware update file only updates instruments running firmware version " + strExistingFirmwareVersion + " \nYour instrument currently is running firmware version " + IDOFEXISTING + ".";
                }
                else if (UpgradeFileType == 2)
                {
                    combinedMsg = "This firmware update file only updates instruments running firmware version " + strExistingFirmwareVersion + " \nYour instrument currently is running firmware version " + versionrequiredtoupgrade + ".";
                }
                    MessageBox.Show(this, combinedMsg, "Device Upgrade. ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    return false;
            }
            // The recalibration warning appears for the texts 1, True or Yes, compared
            // case-sensitively; Cancel aborts.
            if (strIsRecalibrationRequired.CompareTo("1") == 0 || strIsRecalibrationRequired.CompareTo("True") == 0 || strIsRecalibrationRequired.CompareTo("Yes") == 0)
            {
                string message = "WARNING:\nThis instrument will require calibration after it is updated with this firmware.\nDo you wish to proceed with the firmware update?";
                MessageBoxResult cnfrmRecalbration = MessageBox.Show(this, message, "Device Upgrade. ", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                if (cnfrmRecalbration == System.Windows.MessageBoxResult.Cancel)
                {
                    return false;
                }
            }

            //Caution
            FirmwareUpdate.frmCaution cauMsg = new FirmwareUpdate.frmCaution();
            cauMsg.Owner = this;
            cauMsg.ShowDialog();
            if (MivatecConstants.UpgradeCancel)
            {
                return false;
            }
            return true;
        }
        
        private bool isValidModule(int dongleID, ref string ID, ref string version)
        {
            // The adapter ID matches when it equals DeviceModel ignoring case or contains it
            // case-sensitively; ID 'ABC-100X' matches model '100X'. GetPCAdapterID also fills
            // version, which the mismatch message quotes as the running firmware version.
            ID = deviceManagerList[dongleID].GetPCAdapterID(ref version);
            if (string.Compare(ID, strDeviceModel, true) == 0 || ID.Contains(strDeviceModel))
                return true;

            return false;
        }
        private bool isValidVersion(int dongleID, ref string versionFromDevice, string version)
        {
            // Type 1 reads the radio version from the adapter and returns it through
            // versionFromDevice, while type 2 compares the version passed in. Any other type is
            // treated as invalid.
            if (UpgradeFileType == 1)
            {
                //for radio
                versionFromDevice = deviceManagerList[dongleID].GetPCAdapterRadioVersion();
                if (string.Compare(versionFromDevice, strExistingFirmwareVersion, true) == 0)
                    return true;
            }
            else if (UpgradeFileType == 2)
            {
                //for pc adapter
                if (string.Compare(version, strExistingFirmwareVersion, true) == 0)
                    return true;
            }
            return false;
        }
        private bool ReadFluckXmlFile(string fileName)
        {
            // Loads the whole package as text and scans start elements by name, taking their text
            // content. Values lose CR, LF and surrounding spaces, except ReleaseNotes, which is
            // kept raw. With XmlResolver null, external resources are not resolved. Only
            // XmlException is reported to the user as a badly formatted file.
            var file = System.IO.File.ReadAllText(fileName);
            var stringReader = new System.IO.StringReader(file);
            using (var reader = new XmlTextReader(stringReader))
            {
                reader.XmlResolver = null;
                try
                {
                    while (reader.Read())
                    {
                        XmlNodeType nType = reader.NodeType;
                        if (reader.IsStartElement())
                        {
                            var s = reader.Name;
                            switch (s)
                            {
                                case "PackageFormatVersion":
                                    strPkgFormatVer = reader.ReadString();
                                    strPkgFormatVer = strPkgFormatVer.Replace("\r", "");
                                    strPkgFormatVer = strPkgFormatVer.Replace("\n", "");
                                    strPkgFormatVer = strPkgFormatVer.Trim();
                                    break;
                                case "ExistingFirmwareVersion":
                                    strExistingFirmwareVersion = reader.ReadString();
                                    strExistingFirmwareVersion = strExistingFirmwareVersion.Replace("\r", "");
                                    strExistingFirmwareVersion = strExistingFirmwareVersion.Replace("\n", "");
                                    strExistingFirmwareVersion = strExistingFirmwareVersion.Trim();
                                    break;
                                case "DeviceModel":
                                    strDeviceModel = reader.ReadString();
                                    strDeviceModel = strDeviceModel.Replace("\r", "");
                                    strDeviceModel = strDeviceModel.Replace("\n", "");
                                    strDeviceModel = strDeviceModel.Trim();
                                    break;
                                case "NewFirmwareData":
                                    break;
                                case "ReleaseNotes":
                                    strReleaseNotes = reader.ReadString();
                                    break;
                                case "IsRecalibrationRequired":
                                    strIsRecalibrationRequired = reader.ReadString();
                                    strIsRecalibrationRequired = strIsRecalibrationRequired.Replace("\r", "");
                                    strIsRecalibrationRequired = strIsRecalibrationRequired.Replace("\n", "");
                                    strIsRecalibrationRequired = strIsRecalibrationRequired.Trim();
                                    break;
                                case "NewFirmwareVersion":
                                    NewFirmwareVersion = reader.ReadString();
                                    NewFirmwareVersion = NewFirmwareVersion.Replace("\r", "");
                                    NewFirmwareVersion = NewFirmwareVersion.Replace("\n", "");
                                    NewFirmwareVersion = NewFirmwareVersion.Trim();
                                    break;
                            }
                        }
                    }
                }
                catch (System.Xml.XmlException ex1)
                {
                    string msg = ex1.Message;
                    msg = "The .f3u file you have selected does not appear to have been properly formatted and is possibly corrupted. \nPlease contact Selmetra support or download the file again from the Selmetra website.";
                    MessageBox.Show(this,msg, "Device Upgrade. ", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, System.Windows.MessageBoxResult.No);
                    return false;
                }
            }
            return true;
        }

        private bool CompareVersionNumber(string PackagedFormatVersion)
        {
            try
            {

                // With application version 2.3, '2.1' and '2.3' pass, while '2.4' and '3.0' fail.
                // '2' also fails, because the missing minor part throws into the catch.
                Version version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                int myMajorNumber = version.Major;
                int myMinorNumber = version.Minor;

                string[] versionParts = PackagedFormatVersion.Split('.');// 1.0
                int packageMajorNumber = Convert.ToInt32(versionParts[0]);
                int packageMinorNumber = Convert.ToInt32(versionParts[1]);
                if (myMajorNumber != packageMajorNumber)
                {
                    return false;
                }
                if (packageMinorNumber > myMinorNumber)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        #endregion pc adapter upgrade


        private void ListViewDeviceInfo_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void ListViewDeviceInfo_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Shows the wait cursor over the list while the active adapter is upgrading or
                // downloading; nothing changes when that adapter has no manager.
                bool isbulkdatadownloading = false;
                if (deviceManagerList.ContainsKey(MivatecConstants.activeDongleID) == false)
                {
                    return;
                }
                isbulkdatadownloading = deviceManagerList[MivatecConstants.activeDongleID].BulkDataState();
                if (pcAdapterUpGradeisInProgress.ContainsKey(MivatecConstants.activeDongleID)
                    || isbulkdatadownloading)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    Mouse.UpdateCursor();
                }
            }
            catch (Exception er)
            {
            }
        }

        private void ListViewDeviceInfo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                // Returns the application-wide cursor override to the arrow when the pointer
                // leaves the list.
                Mouse.OverrideCursor = Cursors.Arrow;
                Mouse.UpdateCursor();
            }
            catch (Exception er)
            {
            }
        }
    }
}
