/*
 * Builds a borderless window that shows live readings for up to twenty devices as a grid of meter
 * panels and keeps them current. SetNumberOfDevice must run before the form loads, because the
 * Load handler sizes the grid from the count and device list it stores. Load creates, for each
 * device, a name label, a meter panel with a value label and two alert icons, and a graph link. It
 * also fills static LiveData collections and lookup maps keyed by sequence number or meter index.
 * SetLiveData and UpdateDisconnectedMeter use those maps to update or hide one device's widgets,
 * and a graph link opens a modal graph window that SetLiveData keeps refreshed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FWCS.Controls;
using System.Linq;
using SELMETRA.Cyretro.Properties;
using SELMETRA.FWCS;


namespace FWCS.FWCS
{
    public partial class GUI_LIVEVIEW : Form
    {
        /// <summary>
        /// Horizontal form padding as a percentage of the form width, used only when the grid has
        /// one column; a 994-pixel-wide form gets 10 * 994 / 100 = 99 pixels on each side.
        /// </summary>
        static readonly int FORM_LEFT_PADDING_SINGLE_DEVICE = 10;

        static readonly int FORM_RIGHT_PADDING_SINGLE_DEVICE = 10;

        /// <summary>
        /// Form paddings as percentages: left and right of the form width when there is more than
        /// one column, top and bottom of the form height. Integer division truncates, so a
        /// 618-pixel height gives 30 pixels at the top and 92 at the bottom.
        /// </summary>
        static readonly int FORM_LEFT_PADDING = 3;
        static readonly int FORM_RIGHT_PADDING = 3;
        static readonly int FORM_TOP_PADDING = 5;
        static readonly int FORM_BOTTOM_PADDING = 15;


        /// <summary>
        /// Paddings inside each grid cell, as percentages of the cell width (left, right) or cell
        /// height (top, bottom); what they leave over becomes the meter panel size.
        /// </summary>
        static readonly int RECT_LEFT_PADDING = 10;
        static readonly int RECT_RIGHT_PADDING = 10;
        static readonly int RECT_TOP_PADDING = 20;
        static readonly int RECT_BOTTOM_PADDING = 20;

        /// <summary>
        /// Pixel width of the black frame drawn around the panel, and also the inset of the close
        /// button from the top-right corner.
        /// </summary>
        static readonly int FORM_BORDER_THICKNESS = 3;


        /// <summary>
        /// Relative icon paths that are appended to the application base directory; GetImageName
        /// picks one per device type.
        /// </summary>
        static readonly string IMG_DEVICE_TYPE1 = @"\images\AC_NoBolt.png";
        static readonly string IMG_DEVICE_TYPE2 = @"\images\Humidity_1.png";
        static readonly string IMG_DEVICE_TYPE3 = @"\images\Temp_11.png";
        static readonly string IMG_DEVICE_TYPE4 = @"\images\Volt_Nobolt_1.png";
        static readonly string IMG_CLOSE = @"images\liveViewX.png";
        static readonly string IMG_GRAPH = @"images\graph.png";

        /// <summary>
        /// Lookups built in Load. The three widget maps are keyed by device sequence number and are
        /// what HideMeter hides; listValues holds value labels in meter-index order, so position i
        /// is the label for meter index i.
        /// </summary>
        Dictionary<string, A1Panel> listDigMeters = new Dictionary<string, A1Panel>();
        Dictionary<string, Label> listDeviceNames = new Dictionary<string, Label>();
        List<Label> listValues = new List<Label>();
        Dictionary<string, LinkLabel> listLiveGraph = new Dictionary<string, LinkLabel>();
        /// <summary>
        /// Turns an incoming device ID into the meter index that selects the value label and both
        /// alert icons.
        /// </summary>
        Dictionary<string, int> deviceIDAndMeterIndex = new Dictionary<string, int>();
        Dictionary<int, PictureBox> meterIndexAndInrush = new Dictionary<int, PictureBox>();
        Dictionary<int, PictureBox> meterIndexAndHighVoltage = new Dictionary<int, PictureBox>();

        /// <summary>
        /// Upper limit on the length of the displayed name text; Load lowers it for denser layouts
        /// and cuts longer names to it.
        /// </summary>
        int maxLengthOFDeviceName = 100;


        /// <summary>
        /// Number of meters to show, replaced by SetNumberOfDevice; the row and column rules in
        /// Load cover counts 1 to 20.
        /// </summary>
        int iDigMeterCount = 10;
        Random random = new Random();
        int iNoOfRows;
        int iNoOfColumns;

        /// <summary>
        /// Meter index of the device whose graph window was opened last; SetLiveData compares it
        /// with each reading's meter index to decide whether the graph gets that reading. It stays
        /// -1 until a graph is opened.
        /// </summary>
        int currentgraphForDevice = -1;


        /// <summary>
        /// Font sets named by layout, rows then columns; Load picks one set of value, name and
        /// graph-link fonts, smaller as the grid gets denser.
        /// </summary>
        Font fontVal_1R1C = new Font("Verdana", 42, FontStyle.Bold);
        Font fontVal_1R2C = new Font("Verdana", 34, FontStyle.Bold);
        Font fontVal_2R2C = new Font("Verdana", 28, FontStyle.Bold);
        Font fontVal_2R3C = new Font("Verdana", 24, FontStyle.Bold);
        Font fontVal_3R3C = new Font("Verdana", 21, FontStyle.Bold);
        Font fontVal_4R3C = new Font("Verdana", 18, FontStyle.Bold);
        Font fontVal_4R4C = new Font("Verdana", 16, FontStyle.Bold);
        Font fontVal_4R5C = new Font("Verdana", 16, FontStyle.Bold);

        Font fontNam_1R1C = new Font("Verdana", 16, FontStyle.Bold);
        Font fontNam_1R2C = new Font("Verdana", 14, FontStyle.Bold);
        Font fontNam_2R2C = new Font("Verdana", 12, FontStyle.Bold);//16 for 1 device 14 for 2 device
        Font fontNam_2R3C = new Font("Verdana", 10, FontStyle.Bold);
        Font fontNam_3R3C = new Font("Verdana", 9, FontStyle.Bold);
        Font fontNam_4R3C = new Font("Verdana", 8, FontStyle.Bold);
        Font fontNam_4R4C = new Font("Verdana", 8, FontStyle.Bold);
        Font fontNam_4R5C = new Font("Verdana", 8, FontStyle.Bold);

        Font fontGraph_1R1C = new Font("Verdana", 16, FontStyle.Regular);
        Font fontGraph_1R2C = new Font("Verdana", 14, FontStyle.Regular);
        Font fontGraph_2R2C = new Font("Verdana", 12, FontStyle.Regular);
        Font fontGraph_2R3C = new Font("Verdana", 10, FontStyle.Regular);
        Font fontGraph_3R3C = new Font("Verdana", 9, FontStyle.Regular);
        Font fontGraph_4R3C = new Font("Verdana", 8, FontStyle.Regular);
        Font fontGraph_4R4C = new Font("Verdana", 8, FontStyle.Regular);
        Font fontGraph_4R5C = new Font("Verdana", 8, FontStyle.Regular);
        Size imagesize = new Size(24, 24);
        Size imgInRushSize = new Size(69, 17);
        Size imgHVsize = new Size(24, 24);
        /// <summary>
        /// Icon sizes per layout for the device and graph icons (img_), the high-voltage icon
        /// (imgHV_) and the inrush badge (imgIR_).
        /// </summary>
        Size img_1R1C = new Size(24, 24);
        Size img_1R2C = new Size(24, 24);
        Size img_2R2C = new Size(24, 24);
        Size img_2R3C = new Size(22, 22);
        Size img_3R3C = new Size(16, 16);
        Size img_4R3C = new Size(16, 16);
        Size img_4R4C = new Size(16, 16);
        Size img_4R5C = new Size(16, 16);

        Size imgHV_1R1C = new Size(32, 32);
        Size imgHV_1R2C = new Size(32, 32);
        Size imgHV_2R2C = new Size(24, 24);
        Size imgHV_2R3C = new Size(24, 24);
        Size imgHV_3R3C = new Size(16, 16);
        Size imgHV_4R3C = new Size(16, 16);
        Size imgHV_4R4C = new Size(16, 16);
        Size imgHV_4R5C = new Size(16, 16);

        Size imgIR_1R1C = new Size(69, 17);
        Size imgIR_1R2C = new Size(69, 17);
        Size imgIR_2R2C = new Size(69, 17);
        Size imgIR_2R3C = new Size(50, 12);
        Size imgIR_3R3C = new Size(50, 12);
        Size imgIR_4R3C = new Size(40, 10);
        Size imgIR_4R4C = new Size(40, 10);
        Size imgIR_4R5C = new Size(40, 10);
        /// <summary>
        /// Layout geometry computed once in Load and read again by panelLiveView_Paint to draw the
        /// grid lines, so the lines match the meter positions.
        /// </summary>
        int iformLeftPadding;
        int iformRightPadding;
        int iformTopPadding;
        int iformBottomPadding;

        int iWidthForMeters;
        int iHeightForMeters;

        int iRectangleWidth;
        int iRectangleHeight;

        int iMeterLeftPadding;
        int iMeterRightPadding;
        int iMeterTopPadding;
        int iMeterBottomPadding;

        ToolTip toolTips;
        /// <summary>
        /// Devices to display, in meter-index order; supplied through SetNumberOfDevice and indexed
        /// by meterIndex throughout.
        /// </summary>
        List<DeviceInfo> LiveView_deviceList;
        /// <summary>
        /// Graph window opened from a meter's link; SetLiveData checks it for null and visibility
        /// before pushing data to it.
        /// </summary>
        LIVEGRAPH livegraph;

        int key;

        /// <summary>
        /// Starts with an empty device list, which SetNumberOfDevice replaces before the form
        /// loads.
        /// </summary>
        public GUI_LIVEVIEW()
        {
            InitializeComponent();
            LiveView_deviceList = new List<DeviceInfo>();
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lays out the whole grid once, before the form is first shown. Nothing here runs again on
        /// resize, so meter geometry stays fixed to the form size at load time.
        /// </summary>
        void GUI_LIVEVIEW_Load(object sender, EventArgs e)
        {
            int diggrap_count = 0;
            toolTips = new ToolTip();
            try
            {
                // A missing or unreadable button image is ignored and the button keeps its
                // designer look.
                String imgLocation = AppDomain.CurrentDomain.BaseDirectory + "images\\btn.png";
                btnDone.Image = new Bitmap(imgLocation);
            }
            catch (Exception ex)
            { }
            string spcsinDevName = " ";

            // Row count by meter total: 1-2 give 1 row, 3-6 give 2, 7-9 give 3, 10-16 give 4,
            // 17-20 give 5. Each band also sets the space prefix put before names and graph link
            // text, and the name length limit.
            if (iDigMeterCount >= 1 && iDigMeterCount <= 2)
            {
                iNoOfRows = 1;
                spcsinDevName = "    ";
                if (iDigMeterCount == 2)
                {
                    maxLengthOFDeviceName = 34;
                }
            }
            if (iDigMeterCount >= 3 && iDigMeterCount <= 6)
            {
                iNoOfRows = 2;
                spcsinDevName = "    ";
                maxLengthOFDeviceName = 30;
            }
            if (iDigMeterCount >= 7 && iDigMeterCount <= 9)
            {
                iNoOfRows = 3;
                spcsinDevName = "     ";
                maxLengthOFDeviceName = 33;
            }
            if (iDigMeterCount >= 10 && iDigMeterCount <= 16)
            {
                iNoOfRows = 4;
                spcsinDevName = "     ";
                maxLengthOFDeviceName = 30;
            }
            if (iDigMeterCount >= 17 && iDigMeterCount <= 20)
            {
                iNoOfRows = 5;
                spcsinDevName = "  ";
                maxLengthOFDeviceName = 25;
            }

            // Column count by meter total: 1 gives 1, 2-4 give 2, 5-12 give 3, 13-20 give 4. For
            // example 5 meters yield 2 rows by 3 columns, and 11 meters yield 4 by 3.
            if (iDigMeterCount == 1)
            {
                iNoOfColumns = 1;
            }


            if (iDigMeterCount >= 2 && iDigMeterCount <= 4)
            {
                iNoOfColumns = 2;
            }

            if (iDigMeterCount >= 5 && iDigMeterCount <= 12)
            {
                iNoOfColumns = 3;
            }

            if (iDigMeterCount >= 13 && iDigMeterCount <= 20)
            {
                iNoOfColumns = 4;
            }

            Font l_fontVal;
            Font l_fontNam;
            Font l_fontGraph;
            Size l_imgIR;
            Size l_img;
            // Picks fonts and icon sizes for the grid shape; shapes without their own branch (4x4
            // and 5x4) share the 4x4 set. The high-voltage size goes into the imgHVsize field,
            // which the icon load below reads.
            if (iNoOfRows == 1 && iNoOfColumns == 1)
            {
                l_fontVal = fontVal_1R1C;
                l_fontNam = fontNam_1R1C;
                l_fontGraph = fontGraph_1R1C;
                imgHVsize = imgHV_1R1C;
                l_imgIR = imgIR_1R1C;
                l_img = img_1R1C;
            }
            else if (iNoOfRows == 1 && iNoOfColumns == 2)
            {
                l_fontVal = fontVal_1R2C;
                l_fontNam = fontNam_1R2C;
                l_fontGraph = fontGraph_1R2C;
                imgHVsize = imgHV_1R2C;
                l_imgIR = imgIR_1R2C;
                l_img = img_1R2C;
            }
            else if (iNoOfRows == 2 && iNoOfColumns == 2)
            {
                l_fontVal = fontVal_2R2C;
                l_fontNam = fontNam_2R2C;
                l_fontGraph = fontGraph_2R2C;
                imgHVsize = imgHV_2R2C;
                l_imgIR = imgIR_2R2C;
                l_img = img_2R2C;
            }
            else if (iNoOfRows == 2 && iNoOfColumns == 3)
            {
                l_fontVal = fontVal_2R3C;
                l_fontNam = fontNam_2R3C;
                l_fontGraph = fontGraph_2R3C;
                imgHVsize = imgHV_2R3C;
                l_imgIR = imgIR_2R3C;
                l_img = img_2R3C;
            }
            else if (iNoOfRows == 3 && iNoOfColumns == 3)
            {
                l_fontVal = fontVal_3R3C;
                l_fontNam = fontNam_3R3C;
                l_fontGraph = fontGraph_3R3C;
                imgHVsize = imgHV_3R3C;
                l_imgIR = imgIR_3R3C;
                l_img = img_3R3C;
            }
            else if (iNoOfRows == 4 && iNoOfColumns == 3)
            {
                l_fontVal = fontVal_4R3C;
                l_fontNam = fontNam_4R3C;
                l_fontGraph = fontGraph_4R3C;
                imgHVsize = imgHV_4R3C;
                l_imgIR = imgIR_4R3C;
                l_img = img_4R3C;
            }
            else
            {
                l_fontVal = fontVal_4R4C;
                l_fontNam = fontNam_4R4C;
                l_fontGraph = fontGraph_4R4C;
                imgHVsize = imgHV_4R4C;
                l_imgIR = imgIR_4R4C;
                l_img = img_4R4C;
            }




            // Worked through for 5 meters on a 994 by 618 form: side paddings 29, top 30, bottom
            // 92, leaving 936 by 496; cells are 936 / 3 = 312 wide and 496 / 2 = 248 high; meter
            // paddings come to 31 left and right and 49 top and bottom.
            if (iNoOfColumns > 1)
            {
                iformLeftPadding = (FORM_LEFT_PADDING * this.Width) / 100;
                iformRightPadding = (FORM_RIGHT_PADDING * this.Width) / 100;
            }
            else
            {
                iformLeftPadding = (FORM_LEFT_PADDING_SINGLE_DEVICE * this.Width) / 100;
                iformRightPadding = (FORM_RIGHT_PADDING_SINGLE_DEVICE * this.Width) / 100;
            }
            iformTopPadding = (FORM_TOP_PADDING * this.Height) / 100;
            iformBottomPadding = (FORM_BOTTOM_PADDING * this.Height) / 100;

            iWidthForMeters = this.Width - (iformLeftPadding + iformRightPadding);
            iHeightForMeters = this.Height - (iformTopPadding + iformBottomPadding);

            iRectangleWidth = iWidthForMeters / iNoOfColumns;
            iRectangleHeight = iHeightForMeters / iNoOfRows;

            iMeterLeftPadding = (RECT_LEFT_PADDING * iRectangleWidth) / 100;
            iMeterRightPadding = (RECT_RIGHT_PADDING * iRectangleWidth) / 100;
            iMeterTopPadding = (RECT_TOP_PADDING * iRectangleHeight) / 100;
            iMeterBottomPadding = (RECT_BOTTOM_PADDING * iRectangleHeight) / 100;


            // Origin of the first meter panel: the form padding plus the cell's own padding.
            int arrX = iformLeftPadding + iMeterLeftPadding;
            int arrY = iformTopPadding + iMeterTopPadding;

            //to name them dig meters
            int count = 1;
            int deviceCount = 0;
            // These LiveData collections are static; clearing them first keeps entries from an
            // earlier load out, so their keys and positions match this view's meter indexes.
            LiveData.DeviceNames.Clear();
            LiveData.DeviceData.Clear();
            LiveData.listDevicesData.Clear();
            int meterIndex = 0;


            // Cells are filled row by row, left to right, and meterIndex advances with each cell,
            // so a device's list position is its meter index. For every count from 1 to 20 the
            // unused cells number fewer than the columns, so the break below falls in the last row
            // and both loops end together.
            for (int row = 0; row < iNoOfRows; row++)
            {
                for (int column = 0; column < iNoOfColumns; column++)
                {
                    Label deviceName = new Label();

                    deviceName.AutoSize = true;

                    // The name label sits at the cell's left edge plus the meter side padding, 5%
                    // of the cell height below the cell's top.
                    int tempX = iformLeftPadding + iRectangleWidth * column + iMeterRightPadding;
                    int tempY = iformTopPadding + iRectangleHeight * row + (5 * iRectangleHeight / 100);

                    deviceName.Location = new Point(tempX, tempY);
                    deviceName.Font = l_fontNam;
                    deviceName.ForeColor = Color.Black;
                    deviceName.BackColor = Color.Transparent;
                    // Label text is the layout's space prefix, the sequence number and the name,
                    // cut to maxLengthOFDeviceName; with two meters a 40-character result is cut
                    // to 34. The tooltip keeps the full name.
                    string tempDevName = spcsinDevName + LiveView_deviceList[meterIndex].devicesequenceNo + " " + LiveView_deviceList[meterIndex].deviceName;
                    if (tempDevName.Length > maxLengthOFDeviceName)
                    {
                        tempDevName = tempDevName.Substring(0, maxLengthOFDeviceName);
                    }
                    deviceName.Text = tempDevName;

                    toolTips.SetToolTip(deviceName, LiveView_deviceList[meterIndex].deviceName);
                    deviceName.Visible = true;

                    try
                    {
                        // The device icon is loaded from disk, scaled to the layout's icon size,
                        // and the source image disposed so the file is released. An empty or
                        // missing path throws, and the label is simply left without an icon.
                        Image img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + GetImageName(LiveView_deviceList[meterIndex].DeviceType));
                        Bitmap bit = new Bitmap(img, l_img);
                        img.Dispose();
                        deviceName.ImageAlign = ContentAlignment.MiddleLeft;
                        deviceName.TextAlign = ContentAlignment.MiddleRight;
                        deviceName.Image = bit;
                    }
                    catch (Exception ex)
                    {
                    }

                    // Sequence numbers must be unique here: Dictionary.Add throws on a repeated
                    // key, whereas the meter-index map below skips a repeat.
                    listDeviceNames.Add(LiveView_deviceList[meterIndex].devicesequenceNo, deviceName);


                    panelLiveView.Controls.Add(deviceName);

                    if (!deviceIDAndMeterIndex.ContainsKey(LiveView_deviceList[meterIndex].devicesequenceNo))
                    {
                        deviceIDAndMeterIndex.Add(LiveView_deviceList[meterIndex].devicesequenceNo, meterIndex);
                    }

                    A1Panel digMeter = new A1Panel();
                    digMeter.SuspendLayout();
                    digMeter.Name = "DeviceName # " + count.ToString();
                    digMeter.RoundCornerRadius = 01;
                    digMeter.ShadowOffSet = 01;
                    digMeter.BorderColor = Color.Gray;
                    digMeter.GradientStartColor = Color.White;
                    digMeter.GradientEndColor = Color.Silver;
                    // The meter panel fills its cell minus the paddings: 312 - 31 - 31 = 250 wide
                    // and 248 - 49 - 49 = 150 high in the 5-meter example.
                    digMeter.Height = iRectangleHeight - iMeterTopPadding - iMeterBottomPadding;
                    digMeter.Width = iRectangleWidth - iMeterLeftPadding - iMeterRightPadding;
                    digMeter.Visible = true;

                    // Width plus both side paddings equals the cell width, so columns step by the
                    // cell width; rows step likewise by the cell height, since the height is read
                    // before the clamp below.
                    int tempX1 = (arrX + ((digMeter.Width + iMeterRightPadding + iMeterLeftPadding) * column));
                    int tempY1 = (arrY + ((digMeter.Height + iMeterBottomPadding + iMeterTopPadding) * row));
                    // With three or more rows the panel height is capped at 30% of its width; for
                    // 9 meters a 250-wide, 99-high panel becomes 75 high, while its top stays
                    // where it was placed.
                    if (iNoOfRows > 2)
                    {
                        if (digMeter.Height >= (30 * digMeter.Width) / 100)
                        {
                            digMeter.Height = (30 * digMeter.Width) / 100;
                        }
                    }
                    digMeter.Location = new Point(tempX1, tempY1);
                    digMeter.BackColor = Color.Gainsboro;

                    listDigMeters.Add(LiveView_deviceList[meterIndex].devicesequenceNo, digMeter);


                    // The value label fills the panel inset by one pixel on each side and carries
                    // both alert icons as child controls.
                    Label digMeterValue = new Label();
                    int tdigMeterX = 1;
                    int tdigMeterY = 1;
                    digMeterValue.AutoSize = false;
                    digMeterValue.TextAlign = ContentAlignment.MiddleCenter;

                    digMeterValue.Location = new Point(tdigMeterX, tdigMeterY);
                    digMeterValue.Height = digMeter.Height - 2;
                    digMeterValue.Width = digMeter.Width - 2;
                    digMeterValue.Font = l_fontVal;
                    digMeterValue.ForeColor = Color.Black;
                    digMeterValue.BackColor = Color.Transparent;

                    PictureBox HighVoltage = new PictureBox();
                    HighVoltage.BackColor = Color.Transparent;
                    // High-voltage icon near the top-left, 4% in from each edge, loaded from an
                    // .ico at the layout size and converted to a bitmap.
                    HighVoltage.Location = new Point((int)(0.04 * digMeterValue.Width), (int)(0.04 * digMeterValue.Height));
                    String imlocation2 = AppDomain.CurrentDomain.BaseDirectory + "images\\High Voltage_symbol.ico";
                    Icon icon = new Icon(imlocation2, imgHVsize);
                    HighVoltage.Image = icon.ToBitmap();
                    icon.Dispose();
                    digMeterValue.Controls.Add(HighVoltage);
                    meterIndexAndHighVoltage.Add(meterIndex, HighVoltage);

                    PictureBox Inrush = new PictureBox();
                    Inrush.BackColor = Color.Transparent;
                    // Inrush badge at 70% of the label width, with the same top offset, scaled to
                    // the layout's badge size.
                    Inrush.Location = new Point((int)(0.7 * digMeterValue.Width), (int)(0.04 * digMeterValue.Height));
                    String imlocation3 = AppDomain.CurrentDomain.BaseDirectory + "images\\IN_rush.ico";
                    Image imageInRush = Image.FromFile(imlocation3);
                    Bitmap bitInRush = new Bitmap(imageInRush, l_imgIR);
                    imageInRush.Dispose();
                    Inrush.Image = bitInRush;
                    digMeterValue.Controls.Add(Inrush);
                    meterIndexAndInrush.Add(meterIndex, Inrush);

                    // Outside simulate mode both alert icons start hidden, and only SetLiveData
                    // shows them when a reading flags them.
                    if (!MivatecConstants.SimulateMode)
                    {
                        Inrush.Hide();
                        HighVoltage.Hide();
                    }


                    listValues.Add(digMeterValue);
                    digMeter.Controls.Add(digMeterValue);

                    panelLiveView.Controls.Add(digMeter);

                    diggrap_count++;


                    // The link's Name is the sequence number; the click handler reads it back to
                    // find the device.
                    LinkLabel liveGraph = new LinkLabel();


                    liveGraph.AutoSize = true;
                    liveGraph.Name = LiveView_deviceList[meterIndex].devicesequenceNo;
                    // LiveData.DeviceNames gets (meter index, sequence number) pairs in
                    // meter-index order, so an entry's position equals its Key.
                    KeyValuePair<int, String> t = new KeyValuePair<int, string>(meterIndex, LiveView_deviceList[meterIndex].devicesequenceNo);

                    LiveData.DeviceNames.Add(t);

                    deviceCount++;



                    int lfGraphX = iformLeftPadding + iRectangleWidth * column + iMeterRightPadding;
                    // The graph link goes under the meter: cell top plus meter top padding plus
                    // the panel height (after any clamp) plus 20% of the bottom padding.
                    int lfGraphY = iformTopPadding + iRectangleHeight * row + iMeterTopPadding + digMeter.Height + (20 * iMeterBottomPadding / 100);

                    liveGraph.Location = new Point(lfGraphX, lfGraphY);
                    liveGraph.Font = l_fontGraph;
                    liveGraph.ForeColor = Color.Black;
                    liveGraph.BackColor = Color.Transparent;

                    liveGraph.Text = spcsinDevName + "View Graph  ";
                    liveGraph.Visible = true;
                    // A single click on the link opens the graph window.
                    liveGraph.Click += new EventHandler(DigMeter_DoubleClick);
                    liveGraph.LinkBehavior = LinkBehavior.HoverUnderline;
                    try
                    {
                        Image img = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + IMG_GRAPH);
                        Bitmap bit = new Bitmap(img, l_img);
                        img.Dispose();
                        liveGraph.ImageAlign = ContentAlignment.MiddleLeft;
                        liveGraph.TextAlign = ContentAlignment.MiddleRight;
                        liveGraph.Image = bit;
                    }
                    catch (Exception ex)
                    {
                    }

                    listLiveGraph.Add(LiveView_deviceList[meterIndex].devicesequenceNo, liveGraph);
                    panelLiveView.Controls.Add(liveGraph);
                    // Stops once the requested number of meters is placed, before meterIndex
                    // advances.
                    if (diggrap_count == iDigMeterCount)
                    {
                        break;
                    }
                    meterIndex++;
                    count++;
                }
            }
        }

        /// <summary>
        /// Maps a device type to a relative icon path that starts with a backslash; types not in
        /// the switch give an empty string, which makes the later file load fail and leaves the
        /// label without an icon.
        /// </summary>
        private string GetImageName(SELMETRA.FWCS.DeviceModuleType deviceType)
        {
            string retunrStr = "";
            DeviceModuleType dt = deviceType;
            switch (dt)
            {
                case DeviceModuleType.FLUKEA3000:
                    retunrStr = IMG_DEVICE_TYPE1;
                    break;
                case DeviceModuleType.DEVICE_TYPE2:
                    retunrStr = IMG_DEVICE_TYPE2;
                    break;
                case DeviceModuleType.FLUKET3000:
                    retunrStr = IMG_DEVICE_TYPE3;
                    break;
                case DeviceModuleType.FLUKEV3000:
                    retunrStr = IMG_DEVICE_TYPE4;
                    break;
                case DeviceModuleType.SELMETRA3000: //3000 meter
                    retunrStr = @"\images\dmm.PNG";
                    break;
                case DeviceModuleType.FLUKEI3000: //ac clamp meter
                    retunrStr = @"\images\acClamp.PNG";
                    break;
                case DeviceModuleType.DEVICE_TYPE_UNKNOWN:
                    retunrStr = @"\images\about.png";
                    break;
                case DeviceModuleType.DEVICE_TYPE_KNOWN:
                    retunrStr = @"\images\about.png";
                    break;
            }
            return retunrStr;
        }

        private void timLiveTimer_Tick(object sender, EventArgs e)
        {
        }//end timLiveTimer_Tick()


        /// <summary>
        /// Opens a modal graph for the device whose link was clicked. It looks the link name up in
        /// LiveData.DeviceNames; since positions there equal meter indexes, the found position both
        /// indexes LiveView_deviceList and becomes currentgraphForDevice for SetLiveData.
        /// </summary>
        private void DigMeter_DoubleClick(object sender, EventArgs e)
        {
            Label labDevice = (Label)sender;
            LiveData.SelectedDevice = labDevice.Name;
            livegraph = new LIVEGRAPH();
 
            try
            {
                for (int i = 0; i < LiveData.DeviceNames.Count; i++)
                {
                    if(LiveData.DeviceNames[i].Value == labDevice.Name)
                    {
                        LiveData.SelectedDeviceId = LiveData.DeviceNames[i].Key;
                        currentgraphForDevice = i;
                        break;
                    }

                }
                DeviceInfo deviceInformation = LiveView_deviceList[currentgraphForDevice];
                LiveData.SerialNumber = deviceInformation.serialNumber;
                String imagenamae = GetImageName(deviceInformation.DeviceType);
                // Drops the extension: \images\dmm.PNG becomes \images\dmm, which is what the
                // graph receives as its icon name.
                String[] imagenamaeSplitted = imagenamae.Split('.');
                livegraph.Title = deviceInformation.deviceName;
                livegraph.SetIconName(imagenamaeSplitted[0]);
                livegraph.setId(labDevice.Name);
            }
            catch(Exception except)
            {

            }

            // Any failure above is swallowed and the window is still shown. ShowDialog blocks
            // until the window closes; while it is open and visible, SetLiveData forwards readings
            // for its device to it.
            livegraph.LiveUpdate();
            livegraph.ShowDialog();
            livegraph.Dispose();
            
        }//End DigMeter_DoubleClick()

        /// <summary>
        /// Applies one reading to the meter it belongs to. The device ID is looked up as a sequence
        /// number, and an unknown ID returns with no change. Any exception is swallowed, so a bad
        /// reading leaves whatever was already updated before the failure.
        /// </summary>
        public void SetLiveData(DeviceData liveData)
        {
            try
            {

                string devID = liveData.deviceID;
                int meterIndex = -1;

                if (deviceIDAndMeterIndex.ContainsKey(devID))
                {
                    meterIndex = deviceIDAndMeterIndex[devID];
                }
                else
                {
                    return;
                }

                string dataString = "";
                if (liveData.MeterData.acOrdc == LiveDataEnum.LIVEDATA_UNIT_AC)
                {
                    dataString = "AC";
                }
                else if (liveData.MeterData.acOrdc == LiveDataEnum.LIVEDATA_UNIT_DC)
                {
                    dataString = "DC";
                }

                // Text is the reading, the trimmed multiplier, a space, the trimmed unit, then AC
                // or DC; reading 12.5 with multiplier m and unit V in AC shows 12.5m VAC. Other
                // acOrdc values add nothing.
                listValues[meterIndex].Text = liveData.MeterData.deviceMeterReading + liveData.MeterData.unitMultiplyer.Trim() + " " + liveData.MeterData.Unit.Trim() + dataString.Trim();

                // Each icon follows its flag; any other flag value leaves the icon as it was.
                if (liveData.MeterData.InRush == LiveDataEnum.LIVEDATA_INRUSH)
                {
                    meterIndexAndInrush[meterIndex].Show();
                }
                else if (liveData.MeterData.InRush == LiveDataEnum.LIVEDATA_NO_INRUSH ||
                    liveData.MeterData.InRush == LiveDataEnum.LIVEDATA_NONE)
                {
                    meterIndexAndInrush[meterIndex].Hide();
                }

                if (liveData.MeterData.bolt == LiveDataEnum.LIVEDATA_BOLT)
                {
                    meterIndexAndHighVoltage[meterIndex].Show();
                }
                else if (liveData.MeterData.bolt == LiveDataEnum.LIVEDATA_NO_BOLT ||
                    liveData.MeterData.bolt == LiveDataEnum.LIVEDATA_NONE)
                {
                    meterIndexAndHighVoltage[meterIndex].Hide();
                }

                bool conversionFailed = false;
                try
                {
                    if (livegraph != null)
                    {
                        // The graph's unit changes only for the device it is showing, and only
                        // while it is visible.
                        if (currentgraphForDevice == meterIndex && livegraph.Visible)
                        {
                            livegraph.setUnit(liveData.MeterData.unitMultiplyer.Trim() +liveData.MeterData.Unit.Trim());
                        }
                    }
                    double d = Convert.ToDouble(liveData.MeterData.deviceMeterReading);

                    // Holds the latest numeric value per meter index, replacing any earlier one.
                    if (LiveData.listDevicesData.ContainsKey(meterIndex))
                    {
                        LiveData.listDevicesData[meterIndex] = d;
                    }
                    else
                    {
                        LiveData.listDevicesData.Add(meterIndex, d);
                    }

                }
                catch (Exception ex)
                {
                    // Conversion Failed Abort Here
                    conversionFailed = true;

                }

                //Update Live Data
                if (livegraph != null && livegraph.Visible && currentgraphForDevice == meterIndex && !conversionFailed)
                {
                    // Refreshes the open graph only for its own device and only when the value
                    // converted.
                    livegraph.LiveUpdate();
                }
                }
                catch (Exception ex)
                {
                }

            }// end SetLiveData()

        /// <summary>
        /// Public entry point for a device disconnect; res reports whether an open graph window was
        /// told about a full close.
        /// </summary>
        public void UpdateDisconnectedMeter(string id, ref bool res, int type = 0, string msg = "")
        {
            HideMeter(id, ref res, type, msg);
        }
        /// <summary>
        /// Type 777 closes the whole view: a visible graph is told first and graphClosed becomes
        /// true. Otherwise only the given device's widgets are hidden, and the form closes when no
        /// meters remain. A second call for the same ID does nothing, since the ID is removed from
        /// listDigMeters.
        /// </summary>
        void HideMeter(String DeviceID, ref bool graphClosed, int type = 0, String msg = "" )
        {
            graphClosed = false;
            if(type == 777)
            {
                if (livegraph != null && livegraph.Visible)
                {
                    livegraph.NotifyWhenDeviceDisconnected(DeviceID, type, msg);
                    graphClosed = true;
                }
                Close();
                return;
            }
            if(this.listDigMeters.ContainsKey(DeviceID))
            {
                // Only listDigMeters loses the entry; the other maps keep theirs.
                this.listDigMeters[DeviceID].Name = "";
                this.listDigMeters[DeviceID].Hide();
                this.listLiveGraph[DeviceID].Hide();
                this.listDeviceNames[DeviceID].Hide();

                if (livegraph != null && livegraph.Visible)
                {
                    livegraph.NotifyWhenDeviceDisconnected(DeviceID, type, msg);
                }

                // The removal drives the count check below, so the form closes after its last
                // meter is hidden.
                listDigMeters.Remove(DeviceID);
                if(this.listDigMeters.Count() == 0)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Must be called before the form loads. The caller's list is kept by reference, not
        /// copied, and the old list is emptied first.
        /// </summary>
        public void SetNumberOfDevice(int numberOfDevice, List<DeviceInfo> deviceList)
        {
            iDigMeterCount = numberOfDevice;
            LiveView_deviceList.Clear();
            LiveView_deviceList = deviceList;
        }

        /// <summary>
        /// Reloads the close image from disk on every paint, disposing the previous one, and pins
        /// the button to the panel's top-right corner inside the border. A failed load keeps the
        /// old image.
        /// </summary>
        private void GUI_LIVEVIEW_Paint(object sender, PaintEventArgs e)
        {
            String imgLocation = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                string imgclose = imgLocation + IMG_CLOSE;
                Image previous = labCloseBtn.Image;
                labCloseBtn.Image = new Bitmap(imgclose);
                if (previous != null)
                    previous.Dispose();
            }
            catch (Exception ex)
            {
            }
            labCloseBtn.Location = new Point(panelLiveView.Width - labCloseBtn.Width - FORM_BORDER_THICKNESS
                , FORM_BORDER_THICKNESS);
        }

        /// <summary>
        /// Stretches the panel over the whole form, draws the 3-pixel black frame, then draws
        /// silver lines between grid cells from the geometry saved by Load. For 5 meters, two
        /// vertical lines at x = 341 and 653 run from y 30 to 526, and one horizontal line at y =
        /// 278 runs from x 29 to 965.
        /// </summary>
        private void panelLiveView_Paint(object sender, PaintEventArgs e)
        {
            this.panelLiveView.Location = new System.Drawing.Point(0, 0);
            this.panelLiveView.Height = this.Height;
            this.panelLiveView.Width = this.Width;
            this.panelLiveView.BorderStyle = BorderStyle.FixedSingle;

            ControlPaint.DrawBorder(e.Graphics, this.panelLiveView.ClientRectangle,
                Color.Black, FORM_BORDER_THICKNESS, ButtonBorderStyle.Solid,
                Color.Black, 3, ButtonBorderStyle.Solid,
                Color.Black, 3, ButtonBorderStyle.Solid,
                Color.Black, 3, ButtonBorderStyle.Solid);


            int vertOffset = iNoOfRows - 1;
            int horzOffset = iNoOfColumns - 1;
            int x = iformLeftPadding + iRectangleWidth;
            int y = iformTopPadding + iRectangleHeight;
            // One vertical line fewer than the columns, so a single column draws none.
            for (int counter = 0; counter < horzOffset; counter++)
            {

                System.Drawing.Graphics graphicsObj;

                graphicsObj = panelLiveView.CreateGraphics();
                System.Drawing.Pen MyPen = new System.Drawing.Pen(System.Drawing.Color.Silver);
                System.Drawing.Point point1 = new System.Drawing.Point();
                point1.X = (x) + (iRectangleWidth * counter);
                point1.Y = iformTopPadding;
                System.Drawing.Point point2 = new System.Drawing.Point();
                point2.X = (x) + (iRectangleWidth * counter);
                point2.Y = iformTopPadding + (iRectangleHeight * iNoOfRows);
                graphicsObj.DrawLine(MyPen, point1, point2);
                graphicsObj.Dispose();
                MyPen.Dispose();
            }

            // One horizontal line fewer than the rows, each spanning all columns.
            for (int counter = 0; counter < vertOffset; counter++)
            {
                System.Drawing.Graphics graphicsObj;

                graphicsObj = panelLiveView.CreateGraphics();
                System.Drawing.Pen MyPen = new System.Drawing.Pen(System.Drawing.Color.Silver);
                System.Drawing.Point point1 = new System.Drawing.Point();
                point1.X = iformLeftPadding;
                point1.Y = (y) + (iRectangleHeight * counter);
                System.Drawing.Point point2 = new System.Drawing.Point();
                point2.X = iformLeftPadding + (iRectangleWidth * (iNoOfColumns));
                point2.Y = (y) + (iRectangleHeight * counter);
                graphicsObj.DrawLine(MyPen, point1, point2);
                graphicsObj.Dispose();
                MyPen.Dispose();
            }
        }

        /// <summary>
        /// Repaints the form so its Paint handler moves the close button to the new top-right
        /// corner.
        /// </summary>
        private void panelLiveView_Resize(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        /// <summary>
        /// Drag state for the borderless form: whether a left-button drag is under way and where in
        /// the panel it began.
        /// </summary>
        bool blnMouseFirstClick;
        Point pointMousefirstClick;

        private void labCloseBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Moves the borderless window by dragging the panel with the left button. The first move
        /// records the grab point; each move then shifts the form by the pointer's offset from it,
        /// so the grab point stays under the cursor. Grabbed at (100, 50), a move reported at (110,
        /// 55) shifts the form 10 right and 5 down. Any move without the left button ends the drag.
        /// </summary>
        private void panelLiveView_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (!blnMouseFirstClick)
                {

                    this.blnMouseFirstClick = true;
                    this.pointMousefirstClick = new Point(e.X, e.Y);

                }

                //trying to move as soon as we start pressing the mouse button
                //after the first click
                this.Location = new Point(this.Location.X + e.X - this.pointMousefirstClick.X,
                        this.Location.Y + e.Y - this.pointMousefirstClick.Y);
            }
            else
            {
                this.blnMouseFirstClick = false;
            }
        }
    }
}
