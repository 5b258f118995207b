/*
 * Shows a live line chart of the selected device's readings in a WinForms chart. It keeps a
 * sliding buffer of recent values, widens the Y-axis limits as readings grow, and has a Save
 * button that writes the chart as a PNG. The owner feeds it by calling LiveUpdate (or through the
 * timer handler) and setUnit, and can close it through NotifyWhenDeviceDisconnected. Once a close
 * starts, later LiveUpdate and setUnit calls return at once. Readings come from the shared
 * LiveData tables indexed by LiveData.SelectedDeviceId, and the save folder is kept in
 * MivatecConstants.ImageSaveFolderpath across windows. LIVEGRAPH_Load must run before any update,
 * since it creates the buffer and caches the chart area and series.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SELMETRA.FWCS;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing.Imaging;
using Microsoft.Windows.Controls;
using System.Windows;
using fwupgradevalidation;
namespace FWCS.FWCS
{
    /// <summary>
    /// LIVEGRAPH
    /// </summary>
    public partial class LIVEGRAPH : Form
    {

        /// <summary>
        /// Starting Y limits. LiveUpdate overwrites both with the first reading, while the timer
        /// handler widens them from these values.
        /// </summary>
        private double Y_AxisScale_Max = 10;
        private double Y_AxisScale_Min = 0.25;
        /// <summary>
        /// Buffer cap. It is also the number of LiveUpdate calls after which the saved-path labels
        /// are cleared.
        /// </summary>
        private const int MAX_VALUE = 256;
        private string Image_type = String.Empty;
        private string Unit_type = String.Empty;
        private string path = AppDomain.CurrentDomain.BaseDirectory;
        private string strUnit = "";
        private string deviceID = "";
        private string _nameOfThedevice = "";

        private List<double> iBuffer;
        ChartArea chartArea;

        Series series;
        /// <summary>
        /// Counts LiveUpdate calls since the last save or label clearing. SaveImage_Click resets it
        /// to 0, so a saved path stays on screen for about 256 updates.
        /// </summary>
        private int iDataCount;
        private static readonly string IMG_BUTTON = "images\\btn.png";
        private static readonly int DATA_COUNT_FOR_IMG_MESSAGE = MAX_VALUE;//just show path message for few count durig keep increasing image value in graph
        public string IconImage = "";
        private Double Y_AxisScale_Interval;
        /// <summary>
        /// Becomes true after the first point LiveUpdate sees and is not reset, so limits are
        /// seeded from a reading only once per window.
        /// </summary>
        private bool InitializeRange =false;  
        private bool InitializeUnit=false;
        /// <summary>
        /// Set when the window is about to close, so incoming LiveUpdate and setUnit calls stop
        /// touching the chart.
        /// </summary>
        private bool closingIsinPorgress = false;
        /// <summary>
        /// Keeps the close paths from starting a second save while one is already running.
        /// </summary>
        private bool SaveInProgress = false;
        /// <summary>
        /// Write-only. It sets the name shown in the window caption at Load and used as the
        /// file-name prefix when saving, so it must be set before the form loads to reach the
        /// caption.
        /// </summary>
        public string Title
        {
            
            set
            {
                _nameOfThedevice = value;
                
            }
        }
        public LIVEGRAPH()
        {
            InitializeComponent();
        }
        private void LIVEGRAPH_Load(object sender, EventArgs e)
        {            
          // LiveData.SelectedDevice must be non-null here, or Trim throws during Load.
          this.Text = LiveData.SelectedDevice.Trim() + " " + this._nameOfThedevice;
          iBuffer = new List<double>();
            chart1.BackColor = Color.FromArgb(211, 223, 240);
            chart1.BackGradientStyle = System.Windows.Forms.DataVisualization.Charting.GradientStyle.TopBottom;
            chart1.BackSecondaryColor = Color.White;
            chart1.BorderlineColor = Color.FromArgb(26, 59, 105);
            chart1.BorderlineDashStyle = ChartDashStyle.Solid;
            chart1.BorderlineWidth = 2;
            chart1.BorderSkin.SkinStyle = BorderSkinStyle.Emboss;

            Font stdFonts1 = new Font("Verdana", 8.0f, System.Drawing.FontStyle.Regular);

            ImgPath.Text = "";
            ImgPath.Font = stdFonts1;
            ImgPath.LinkBehavior = LinkBehavior.HoverUnderline;
            ImgSavePath.Text = "";
            ImgSavePath.Font = stdFonts1;

            chart1.Series[0].BorderWidth = 2;
            // Captures the designer's Y-axis title so setUnit can append the unit to it each time
            // instead of stacking units.
            Unit_type = chart1.ChartAreas[0].AxisY.Title;
            // Missing button-image or icon files are ignored and leave the default images and icon
            // in place.
            try
            {
                string mpath = AppDomain.CurrentDomain.BaseDirectory;
                string path = mpath + IMG_BUTTON;
                this.CloseBtn.Image = new Bitmap(path);
                this.SaveImage.Image = new Bitmap(path);

                // The icon file is IconImage plus ".ico" in the base directory, so SetIconName
                // must be called before Load.
                this.Image_type = mpath + this.IconImage + ".ico";
                System.Drawing.Icon icon = new System.Drawing.Icon(this.Image_type);
                this.Icon = icon;
            }
            catch (Exception) { }

            // Cached after the try block so the chart references exist even when image loading
            // fails.
            this.chartArea = this.chart1.ChartAreas[0];
            this.series = this.chart1.Series[0];

        }


        /// <summary>
        /// Only the Y-axis values are applied. The X parameters are accepted and ignored, and any
        /// chart exception is swallowed.
        /// </summary>
        private void UpdateGraphOutParameters(double Y_AxisScale_Max, double Y_AxisScale_Min, double X_AxisScale, double Y_AxisScale_Interval, double X_AxisScale_Interval)
        {
            try
            {
                this.chartArea.AxisY.Maximum = Y_AxisScale_Max;
                this.chartArea.AxisY.Minimum = Y_AxisScale_Min;
                this.chartArea.AxisY.Interval = Y_AxisScale_Interval;
            }
            catch (Exception) { }
        }

        public void SetIconName(string iconName)
        {
            this.IconImage = iconName;
        }

        public void setId(string id)
        {
            this.deviceID = id;
        }

        /// <summary>
        /// LIVEGRAPH
        /// </summary>
        public void LiveUpdate()
        {
            try
            {
                // Skips work once a close has started, so no data lands on a form that is closing.
                if (this.closingIsinPorgress == true)
                {
                    return;
                }
                
                // Adds while Count <= 256, so the buffer grows to 257 entries. From then on each
                // call drops the oldest entry and appends one, keeping 257.
                if (this.iBuffer.Count <= LIVEGRAPH.MAX_VALUE)
                {
                    double currentReading = LiveData.DeviceData[LiveData.SelectedDeviceId];
                    this.iBuffer.Add(currentReading);
                }
                else
                {
                    this.iBuffer.RemoveAt(0);
                    this.iBuffer.Add(LiveData.DeviceData[LiveData.SelectedDeviceId]);
                }

                // The whole series is redrawn from the buffer on each call, so X values are buffer
                // positions 0..Count-1, not time.
                this.series.Points.Clear();

                // Add new points to the series
                for (int i = 0; i < this.iBuffer.Count; i++)
                {
                    // Seeds both limits from the first point ever seen. That point equals both
                    // limits, so both branches below fire: a first reading of 5 gives max 7 and
                    // min 3, with interval (7-3)/10 = 0.4.
                    if (this.InitializeRange == false)
                    {
                        Y_AxisScale_Max = Y_AxisScale_Max = this.iBuffer[i];
                        Y_AxisScale_Min = Y_AxisScale_Min = this.iBuffer[i];  
                    }
                    
                    this.InitializeRange = true;
                    // Limits only widen, by 2 for each point that touches a limit on each call. A
                    // reading far above max raises it 2 at a time over successive calls until it
                    // fits.
                    if (this.iBuffer[i] >= Y_AxisScale_Max)
                    {
                        Y_AxisScale_Max = Y_AxisScale_Max + 2;
                        this.Y_AxisScale_Interval = (Y_AxisScale_Max - Y_AxisScale_Min) / 10;
                        this.UpdateGraphOutParameters(Y_AxisScale_Max, Y_AxisScale_Min, 0, Y_AxisScale_Interval, 0);
                    }
                    if (this.iBuffer[i] <= Y_AxisScale_Min)
                    {
                        Y_AxisScale_Min = Y_AxisScale_Min - 2;
                        this.Y_AxisScale_Interval = (Y_AxisScale_Max - Y_AxisScale_Min) / 10;
                        this.UpdateGraphOutParameters(Y_AxisScale_Max, Y_AxisScale_Min, 0, Y_AxisScale_Interval, 0);
                    }

                    this.series.Points.AddXY(i,this.iBuffer[i]);
                    series.Points[i].ToolTip = this.iBuffer[i].ToString();
                }

                // After 256 updates without a save, the path labels are cleared and the count
                // starts again.
                if (this.iDataCount >= DATA_COUNT_FOR_IMG_MESSAGE)
                {
                    this.iDataCount = 0;
                    ImgSavePath.Text = "";
                    ImgPath.Text = "";
                }
                else this.iDataCount++;
            }
            catch (Exception) { }

        }
        /// <summary>
        /// The first unit received becomes the reference. A later unit that differs, ignoring case,
        /// closes the window when it is visible, after offering to save. While the window is
        /// hidden, a differing unit only changes the axis title.
        /// </summary>
        public void setUnit(string unit)
        {
            if (this.closingIsinPorgress == true)
            {
                return;
            }
            if (this.InitializeUnit == false)
                this.strUnit = unit;
            this.InitializeUnit = true;
            if (String.Compare(strUnit, unit, StringComparison.OrdinalIgnoreCase) != 0)
            {
                if (this.Visible)
                {
                    closingIsinPorgress = true;
                    MessageBoxResult result = MessageBoxResult.Yes;
                    result = Microsoft.Windows.Controls.MessageBox.Show("The selected device has changed functions.  Do you want to Save before closing the graph view?",
                        "Save Image", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

                    // The save runs before Close returns, so the PNG shows the chart as it stands
                    // at that moment.
                    if (result == MessageBoxResult.Yes && !SaveInProgress)
                    {
                        this.SaveImage_Click(null, null);
                    }
                    closingIsinPorgress = true;
                    this.Close();

                }
            }
            // Runs even after the Close above. The title becomes, for example, "Reading Unit(mV)".
            chartArea.AxisY.Title = Unit_type + "(" + unit + ")";
        }
        /// <summary>
        /// LIVEGRAPH
        /// </summary>
        public void NotifyWhenDeviceDisconnected(String id, int type = 0, String msg = "")
        {

            // Type 777 closes the window for any id and shows msg in the prompt. Otherwise the
            // window closes only when id matches the value given to setId, compared with
            // string.CompareTo.
            MessageBoxResult result;
            if (type == 777)
            {
                closingIsinPorgress = true;
                result = Microsoft.Windows.Controls.MessageBox.Show(msg + ".  Do you want to Save before closing the graph view?", "Save Image", MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes && !SaveInProgress)
                {
                    this.SaveImage_Click(null, null);
                }

                this.Close();
                return;
            }

            if (this.deviceID.CompareTo(id) != 0)
                return;
            closingIsinPorgress = true;
            closingIsinPorgress = true;
            result = MessageBoxResult.Yes;
            result = Microsoft.Windows.Controls.MessageBox.Show("The selected device is disconnected.  Do you want to Save before closing the graph view?", "Save Image", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
           
            if (result == MessageBoxResult.Yes && !SaveInProgress)
            {
                this.SaveImage_Click(null, null);
            }
            closingIsinPorgress = true;
            this.Close();
        }
        /// <summary>
        /// Uses the same sliding buffer as LiveUpdate, but the limits start from the field values
        /// and widen by 50 whenever a point comes within 50 of a limit. With the defaults max 10
        /// and min 0.25, a reading of 0 satisfies 0 &gt;= -40, raising max to 60, and 0 &lt;=
        /// 50.25, lowering min to -49.75, for an interval of 10.975. There is no closing check and
        /// no label clearing here.
        /// </summary>
        private void liveFraphTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this.iBuffer.Count <= LIVEGRAPH.MAX_VALUE)
                {
                    this.iBuffer.Add(LiveData.DeviceData[LiveData.SelectedDeviceId]);
                }
                else
                {
                    this.iBuffer.RemoveAt(0);
                    this.iBuffer.Add(LiveData.DeviceData[LiveData.SelectedDeviceId]);
                }

                this.series.Points.Clear();

                // Add new points to the series
                for (int i = 0; i < this.iBuffer.Count; i++)
                {
                    if (this.iBuffer[i] >= Y_AxisScale_Max - 50)
                    {
                        Y_AxisScale_Max = Y_AxisScale_Max + 50;
                        this.Y_AxisScale_Interval = (Y_AxisScale_Max - Y_AxisScale_Min) / 10;
                        this.UpdateGraphOutParameters(Y_AxisScale_Max, Y_AxisScale_Min, 0, Y_AxisScale_Interval, 0);
                    }
                    if (this.iBuffer[i] <= Y_AxisScale_Min + 50)
                    {
                        Y_AxisScale_Min = Y_AxisScale_Min - 50;
                        this.Y_AxisScale_Interval = (Y_AxisScale_Max - Y_AxisScale_Min) / 10;
                        this.UpdateGraphOutParameters(Y_AxisScale_Max, Y_AxisScale_Min, 0, Y_AxisScale_Interval, 0);

                    }

                    this.series.Points.AddXY(i, this.iBuffer[i]);
                    series.Points[i].ToolTip = this.iBuffer[i].ToString();
                }
            }
            catch (Exception) { }

        }
        private void SaveImage_Click(object sender, EventArgs e)
        {

            try
            {
               
                // Set first, so the close paths that call this with null arguments do not start
                // another save while the folder dialog is open.
                SaveInProgress = true;
                 this.ImgSavePath.Text = "";
                    this.ImgPath.Text = "";
                    this.iDataCount = 0;
                    string documentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    DateTime st = DateTime.Now;
                    // The default name is the trimmed device name and the serial number.
                    string imageName = LiveData.SelectedDevice.Trim() + "_" + LiveData.SerialNumber + "_";
                    
                     string[] specialChars = {"<" ,">",":","|","?","*","\\","/","\"" };
                    int i;

                    if (_nameOfThedevice.Length == 0)
                    {
                        imageName = LiveData.SelectedDevice.Trim() + "_" + LiveData.SerialNumber + "_";
                    }
                    else
                    {
                        // Characters not allowed in Windows file names become underscores. This
                        // rewrites _nameOfThedevice itself, so the stored name stays changed
                        // afterward.
                        for (i = 0; i < specialChars.Length; i++)
                        {
                            if (_nameOfThedevice.Contains(specialChars[i]))
                            {
                                _nameOfThedevice = _nameOfThedevice.Replace(specialChars[i], "_");
                            }
                        

                        }
                        imageName = _nameOfThedevice + "_";
                    }

                    // Date and time parts are appended without zero padding, joined by underscores
                    // and then hyphens. The name ends in milliseconds, so quick repeated saves get
                    // distinct names.
                    imageName += st.Day.ToString();
                    imageName += "_";
                    imageName += st.Month.ToString();
                    imageName += "_";
                    imageName += st.Year.ToString();
                    imageName += "-";
                    imageName += st.Hour.ToString();
                    imageName += "-";
                    imageName += st.Minute.ToString();
                    imageName += "-";
                    imageName += st.Second.ToString();
                    imageName += "-";
                    imageName += st.Millisecond.ToString();
                    imageName += ".png";
                    

                    // The Documents folder is the default only until a folder is chosen. The
                    // choice is kept in the shared constant for later saves.
                    if (MivatecConstants.ImageSaveFolderpath.Length == 0)
                        MivatecConstants.ImageSaveFolderpath = documentFolderPath;
                    FolderBrowserDialog FOLDERDLG = new FolderBrowserDialog();
                    FOLDERDLG.SelectedPath = MivatecConstants.ImageSaveFolderpath;
                    DialogResult dresult = FOLDERDLG.ShowDialog();
                    // Cancelling the dialog saves nothing and leaves the path labels empty.
                    if (dresult == DialogResult.OK)
                    {
                        MivatecConstants.ImageSaveFolderpath = FOLDERDLG.SelectedPath;

                        documentFolderPath = MivatecConstants.ImageSaveFolderpath + "\\";
                            
                    chart1.SaveImage(documentFolderPath + imageName, ImageFormat.Png);
                    string mess = "Image path :";
                    this.ImgSavePath.Text = mess;
                    // The folder path, with its trailing backslash, becomes the link target that
                    // ImgPath_LinkClicked opens.
                    this.ImgPath.Text = documentFolderPath;
                    }
                    FOLDERDLG.Dispose();

            }
            catch (Exception ex)
            {
                // Any failure, including one inside the dialog, is reported with the full
                // exception text. SaveInProgress is cleared after either outcome.
                System.Windows.MessageBox.Show(ex.ToString(), "Failed to Save File.");
            }
            SaveInProgress = false;
        }

        private void Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ImgPath_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the saved folder through the shell. Empty text means nothing has been saved
            // since the labels were last cleared.
            if (this.ImgPath.Text != "")
                System.Diagnostics.Process.Start(this.ImgPath.Text);
        }
    }
}
