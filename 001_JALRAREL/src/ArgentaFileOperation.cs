/*
 * Turns a device's bulk log, held as text of hex digits, into a CSV report formatted for the
 * current culture. SetFileName sets the dated output folder and the device details. StoreBulkData
 * hands the hex text to CSVFileWriter for a raw-data file. ParseBlkdata reads that file back,
 * walks its header and detail records, and writes the report. setLocale runs at the start of each
 * parse and sets the separators and the date and time orders that every formatting helper reads.
 * StopParsing sets a flag that is checked before each record, and CheckDataLoss reports whether
 * the last parse threw or found a row count that differs from its header.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;

namespace JALRAREL
{
    /// <summary>
    /// Holds state across calls. SetFileName must run before StoreBulkData and ParseBlkdata,
    /// because both build their paths from the filePath and fileName it sets.
    /// </summary>
    public class ArgentaFileOperation
    {       
        #region Enum

        /// <summary>
        /// One enum serves both orders. The first six members are date orders, kept in
        /// dateTimeFormat, and the last six are time orders, kept in TimeFormat. Each name lists
        /// the fields from left to right, so DDMMYY means day, then month, then year.
        /// </summary>
        enum FDayTimeFormat
        {
            MMDDYY, //Date Formats
            DDMMYY,
            YYMMDD,
            YYDDMM,
            MMYYDD,
            DDYYMM,
            //Time Formats
            HHMMSS,
            HHSSMM,
            MMHHSS,
            MMSSHH,
            SSMMHH,
            SSHHMM
        }
        #endregion
        #region Constant
        /// <summary>
        /// Radix for every Convert call on the raw text, since each field is read as base-16
        /// digits.
        /// </summary>
        public static int RESPONSE_BASE = 16;

        /// <summary>
        /// Byte widths of the record fields. The raw text holds two hex characters per byte, so
        /// offsets use these values times 2. The bulk header's three fields total 8 bytes (16
        /// characters). The log status header, from record type through detail byte count, totals
        /// 18 bytes (36 characters), and a detail record, from log record type through time of min,
        /// also totals 18 bytes.
        /// </summary>
        public const int BYTES_FOR_MAX_SCHEMA_REVNO  =           2;
        public const int BYTES_FOR_MIN_SCHEMA_REVNO =            2;
        public const int BYTES_FOR_BYTES_TO_FOLLOW  =	        4;    
        public  const int BYTES_FOR_REC_TYPE = 	                1;
        public const int BYTES_FOR_PRIM_UNIT_OF_MEASURE =       1;
        public const int BYTES_FOR_SEC_UNIT_OF_MEASURE =        1;
        public const int BYTES_FOR_FEATURE_FLAG =               1;
        public const int BYTES_FOR_INTERVAL	=                   2;
        public const int BYTES_FOR_START_TIME	=               4;
        public const int BYTES_FOR_STOP_TIME =                  4;
        public const int BYTES_FOR_DETAIL_BYTE_COUNT    =       4;
        public const int BYTES_FOR_LOG_REC_TYPE =               1;
        public const int BYTES_FOR_AVG_ATTRIBUTE		=       1;
        public const int BYTES_FOR_MAX_ATTRIBUTE =              1;
        public const int BYTES_FOR_MIN_ATTRIBUTE	=           1;
        public const int BYTES_FOR_AVG_READING	=               2;
        public const int BYTES_FOR_MAX_READING	=               2;
        public const int BYTES_FOR_MIN_READING	=               2;
        public const int BYTES_FOR_TIME_OF_MAX    =             4;
        public const int BYTES_FOR_TIME_OF_MIN	=               4;        
        /// <summary>
        /// Suffix added to fileName for the raw hex file; the report is fileName plus .csv in the
        /// same folder.
        /// </summary>
        private const string strRawdataExtn="_rawData.csv";
        #endregion

        #region PrivateMemebers


        /// <summary>
        /// Date order chosen by setLocale. Until then it holds the enum's first member, MMDDYY,
        /// which is what FormatDate reads.
        /// </summary>
        private FDayTimeFormat dateTimeFormat;
        /// <summary>
        /// Set by StopParsing and read before each header record and each detail record in
        /// ParseBlkdata; SetFileName and StoreBulkData clear it.
        /// </summary>
        private bool blnStopParsing;
        /// <summary>
        /// When false, ParseBlkdata deletes the raw-data file after a parse, whether it succeeded
        /// or threw.
        /// </summary>
        private bool blnGeneraterawData;
        #endregion

        #region Constructor

        public ArgentaFileOperation()
        {
            blnStopParsing = false;
        }
        #endregion

        #region public Functions
        /// <summary>
        /// Returns false, with the exception text in msg, when the dated subfolder cannot be
        /// created or written. A failure while removing the probe file only sets msg and still
        /// returns true. infrmwareVersion is read as comma-separated type, version and name. With
        /// fewer than three parts the whole string stays as firmwareVersion, and deviceType and
        /// DeviceName keep their earlier values.
        /// </summary>
        public bool SetFileName(string infileName, string FolderPath,string infrmwareVersion, ref string msg,bool generateRawData)
        {
            blnGeneraterawData = generateRawData;
            // The trailing backslash lets the dated subfolder name be appended directly.
            filePath = FolderPath + "\\";
            fileName = infileName;
            firmwareVersion = infrmwareVersion;
            string[] VersionDetails = infrmwareVersion.Split(',');
            if (VersionDetails.Count() >=3)
            {
                deviceType = VersionDetails[0];
                firmwareVersion = VersionDetails[1];
                DeviceName = VersionDetails[2];
            }

            DateTime dtime = System.DateTime.Now;
            // Month and day are not zero-padded, so month 3 and day 7 give SW3000_3-7- followed by
            // the four-digit year. A call on a different day therefore gets a different folder.
            string filepath = @"SW3000_" + dtime.Month.ToString() + "-" + dtime.Day + "-" + dtime.Year;

            string tempFile = @"CheckWritePermission.txt";
            try
            {
                if (!Directory.Exists(filePath + filepath))
                {
                    System.IO.Directory.CreateDirectory(filePath + filepath);
                }
                // From here on filePath names the dated subfolder, which StoreBulkData and
                // ParseBlkdata both use.
                filePath = filePath + filepath + "\\";

                // Opening the probe file for append and closing it at once checks that the folder
                // can be written to; an exception here returns false.
                StreamWriter sw = new StreamWriter(filePath + tempFile, true);
                sw.Close();
            }
            catch (Exception ex)
            {
                msg = ex.ToString();
                return false;
            }
            try
            {
                // Removing the probe file leaves only data files in the folder. An error here is
                // reported in msg but does not fail the call.
                if (File.Exists(filePath + tempFile))
                {
                    File.Delete(filePath + tempFile);
                }
            }
            catch(Exception ex) 
            {
                msg = ex.ToString();
            }
            blnStopParsing = false;
            return true;

        }


        private bool CheckAndCreateFolder(string folderName)
        {
            string folderPath= "";
            if (!Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }
            return true;
        }
        private bool WriteFileHeadingsInCSVformat()
        {

            return true;


        }

        /// <summary>
        /// Writes the hex text to the raw-data file that ParseBlkdata reads later. How the file is
        /// opened is decided inside CSVFileWriter.
        /// </summary>
        public void StoreBulkData(string data)
        {
            blnStopParsing = false;
            CSVFileWriter writer = new CSVFileWriter(filePath + fileName + strRawdataExtn);
            writer.WriteData(data);
        }
        /// <summary>
        /// Only requests a stop. ParseBlkdata checks the flag before each record, so a stop in the
        /// middle of a detail block leaves fewer rows than the header's count, and that block is
        /// then reported as lost data.
        /// </summary>
        public void StopParsing()
        {
            blnStopParsing = true;
        }


        /// <summary>
        /// Places hour, minute and second in the order held by TimeFormat, joined by TimeSeparator,
        /// without padding. For example, 9, 5 and 30 in HHMMSS with ':' give 9:5:30. If TimeFormat
        /// held a date member, the default case would return an empty string.
        /// </summary>
        private string FormatTime(int nhr,int nmin,int nsec)
        {
            string hr = nhr.ToString();
            string min = nmin.ToString();
            string sec = nsec.ToString();
            string strFormat = "";

            switch (TimeFormat)
            {
                case FDayTimeFormat.HHMMSS:
                    strFormat = hr + TimeSeparator + min + TimeSeparator + sec;
                    break;
                case FDayTimeFormat.HHSSMM:
                    strFormat = hr + TimeSeparator + sec + TimeSeparator + min;
                    break;
                case FDayTimeFormat.MMHHSS:
                    strFormat = min + TimeSeparator + hr + TimeSeparator + sec;
                    break;
                case FDayTimeFormat.MMSSHH:
                    strFormat = min + TimeSeparator + sec + TimeSeparator + hr;
                    break;
                case FDayTimeFormat.SSHHMM:
                    strFormat = sec + TimeSeparator + hr + TimeSeparator + min;
                    break;
                case FDayTimeFormat.SSMMHH:
                    strFormat = sec + TimeSeparator + min + TimeSeparator + hr;
                    break;
                default:
                    break;
            }
            return strFormat;
        }

        /// <summary>
        /// String form of the same ordering, used with values already padded by FormatHrMinSec. For
        /// example, 09, 05 and 30 in SSHHMM give 30:09:05.
        /// </summary>
        private string FormatTime(string hr, string min, string sec)
        {
            string strFormat = "";

            switch (TimeFormat)
            {
                case FDayTimeFormat.HHMMSS:
                    strFormat = hr + TimeSeparator + min + TimeSeparator + sec;
                    break;
                case FDayTimeFormat.HHSSMM:
                    strFormat = hr + TimeSeparator + sec + TimeSeparator + min;
                    break;
                case FDayTimeFormat.MMHHSS:
                    strFormat = min + TimeSeparator + hr + TimeSeparator + sec;
                    break;
                case FDayTimeFormat.MMSSHH:
                    strFormat = min + TimeSeparator + sec + TimeSeparator + hr;
                    break;
                case FDayTimeFormat.SSHHMM:
                    strFormat = sec + TimeSeparator + hr + TimeSeparator + min;
                    break;
                case FDayTimeFormat.SSMMHH:
                    strFormat = sec + TimeSeparator + min + TimeSeparator + hr;
                    break;
                default:
                    break;
            }
            return strFormat;
        }

        /// <summary>
        /// Places month, day and year in the order held by dateTimeFormat, joined by dateSeparator;
        /// a time member there would give an empty string.
        /// </summary>
        private string FormatDate(string mon, string day, string year)
        {
            string strFormat = "";

            switch (dateTimeFormat)
            {
                case FDayTimeFormat.MMDDYY:
                    strFormat = mon + dateSeparator + day + dateSeparator + year;
                    break;
                case FDayTimeFormat.DDMMYY:
                    strFormat = day + dateSeparator + mon + dateSeparator + year;
                    break;
                case FDayTimeFormat.YYMMDD:
                    strFormat = year + dateSeparator + mon + dateSeparator + day;
                    break;
                case FDayTimeFormat.YYDDMM:
                    strFormat = year + dateSeparator + day + dateSeparator + mon;
                    break;
                case FDayTimeFormat.DDYYMM:
                    strFormat = day + dateSeparator + year + dateSeparator + mon;
                    break;
                case FDayTimeFormat.MMYYDD:
                    strFormat = mon + dateSeparator + year + dateSeparator + day;
                    break;
                default:
                    break;
            }
            return strFormat;
        }

        /// <summary>
        /// Integer form. Numbers are written without padding, so month 3 and day 7 in DDMMYY with
        /// '/' give 7/3/ followed by the year.
        /// </summary>
        private string FormatDate(int nmon, int nday, int nyear)
        {
            string day = nday.ToString();
            string mon = nmon.ToString();
            string year = nyear.ToString();
            string strFormat ="";

            switch (dateTimeFormat)
            {
                case FDayTimeFormat.MMDDYY:
                    strFormat = mon + dateSeparator + day + dateSeparator + year;
                    break;
                case FDayTimeFormat.DDMMYY:
                    strFormat = day + dateSeparator + mon + dateSeparator + year;
                    break;
                case FDayTimeFormat.YYMMDD:
                    strFormat = year + dateSeparator + mon + dateSeparator + day;
                    break;
                case FDayTimeFormat.YYDDMM:
                    strFormat = year + dateSeparator + day + dateSeparator + mon;
                    break;
                case FDayTimeFormat.DDYYMM:
                    strFormat = day + dateSeparator + year + dateSeparator + mon;
                    break;
                case FDayTimeFormat.MMYYDD:
                    strFormat = mon + dateSeparator + year + dateSeparator + day;
                    break;
                default:
                    break;
            }
            return strFormat;
        }

        /// <summary>
        /// Reads the current culture's list, decimal, date and time separators, and works out the
        /// date and time field order from its short date and long time patterns. It is called at
        /// the start of each parse, so a culture change takes effect on the next ParseBlkdata.
        /// </summary>
        private void setLocale()
        {
            try
            {
                comaSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                DecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                dateSeparator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                TimeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                string ShortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                // Splitting on the separator's characters gives the pattern's fields in display
                // order, such as dd, MM and yyyy for a dd/MM/yyyy pattern.
                string[] strTokenArray = ShortDatePattern.Split(dateSeparator.ToCharArray());
                string LongTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                string[] strTokenArray1 = LongTimePattern.Split(TimeSeparator.ToCharArray());


                // Each DateN ends up as the position of dateFormat[N] (month, day, year) in the
                // pattern. Positions start at 0, 1 and 2, so a field that never matches, such as M
                // against MM, keeps its default. Tracing dd/MM/yyyy: dd sets Date1 to 0, MM sets
                // Date0 to 1 and yyyy sets Date2 to 2, which selects DDMMYY. Tracing M/d/yyyy: no
                // token equals MM or dd, so 0, 1, 2 remains and gives MMDDYY.
                int Date0 = 0;
                int Date1 = 1;
                int Date2 = 2;
                // The loop reads three tokens. A pattern that splits into fewer throws, and the
                // catch then falls back to fixed separators while leaving both orders as they
                // were.
                for (int index = 0; index < dateFormat.Length; index++)
                {
                    if (string.Compare(dateFormat[0], strTokenArray[index], true) == 0)
                        Date0 = index;
                    if (string.Compare(dateFormat[1], strTokenArray[index], true) == 0)
                        Date1 = index;
                    if (string.Compare(dateFormat[2], strTokenArray[index], true) == 0)
                        Date2 = index;
                }
                // Time positions are found the same way, except that a token also matches when it
                // contains the field, so ss tt still counts as seconds. For h:mm:ss tt, mm sets
                // Time1 to 1, ss tt sets Time2 to 2 and h matches nothing, so Time0 stays 0 and
                // HHMMSS results.
                int Time0 = 0;
                int Time1 = 1;
                int Time2 = 2;                 
                for (int index = 0; index < HRMINFormat.Length; index++)
                {
                    if ((string.Compare(HRMINFormat[0], strTokenArray1[index], true) == 0)
                        || strTokenArray1[index].Contains(HRMINFormat[0]))
                        Time0 = index;
                    if ((string.Compare(HRMINFormat[1], strTokenArray1[index], true) == 0) ||
                        strTokenArray1[index].Contains(HRMINFormat[1]))
                        Time1 = index;
                    if ((string.Compare(HRMINFormat[2], strTokenArray1[index], true) == 0) ||
                        strTokenArray1[index].Contains(HRMINFormat[2]))
                        Time2 = index;
                }

                // Each branch turns positions into an order. Date0 1, Date1 2 and Date2 0 put the
                // year first, the month second and the day third, hence YYMMDD. A combination not
                // listed leaves dateTimeFormat unchanged.
                if ((Date0 == 0) && (Date1 == 1) && (Date2 == 2)) dateTimeFormat = FDayTimeFormat.MMDDYY;
                else if ((Date0 == 1) && (Date1 == 0) && (Date2 == 2)) dateTimeFormat = FDayTimeFormat.DDMMYY;
                else if ((Date0 == 1) && (Date1 == 2) && (Date2 == 0)) dateTimeFormat = FDayTimeFormat.YYMMDD;
                else if ((Date0 == 2) && (Date1 == 1) && (Date2 == 0)) dateTimeFormat = FDayTimeFormat.YYDDMM;
                else if ((Date0 == 0) && (Date1 == 2) && (Date2 == 1)) dateTimeFormat = FDayTimeFormat.MMYYDD;
                else if ((Date0 == 2) && (Date1 == 0) && (Date2 == 1)) dateTimeFormat = FDayTimeFormat.DDYYMM;

                // The same mapping for time: Time0 2, Time1 0 and Time2 1 put minutes, then
                // seconds, then hours, which is MMSSHH. Combinations not listed leave TimeFormat
                // as it was.
                if ((Time0 == 0) && (Time1 == 1) && (Time2 == 2)) TimeFormat = FDayTimeFormat.HHMMSS;
                else if ((Time0 == 0) && (Time1 == 2) && (Time2 == 1)) TimeFormat = FDayTimeFormat.HHSSMM;
                else if ((Time0 == 1) && (Time1 == 0) && (Time2 == 2)) TimeFormat = FDayTimeFormat.MMHHSS;
                else if ((Time0 == 2) && (Time1 == 0) && (Time2 == 1)) TimeFormat = FDayTimeFormat.MMSSHH;
                else if ((Time0 == 2) && (Time1 == 1) && (Time2 == 0)) TimeFormat = FDayTimeFormat.SSMMHH;
                else if ((Time0 == 1) && (Time1 == 2) && (Time2 == 0)) TimeFormat = FDayTimeFormat.SSHHMM;
            }
            catch (Exception) 
            {
                // Fallback when any culture lookup or the position search throws.
                comaSeparator = ",";
                DecimalSeparator = ".";
                dateSeparator = "/";
                TimeSeparator = ":";
            }
        }

        /// <summary>
        /// Reflects only the most recent ParseBlkdata call, which clears it first.
        /// </summary>
        public bool CheckDataLoss()
        {
            return NotifyDataLoss;
        }
        /// <summary>
        /// Reads the raw hex file, walks it record by record and writes the CSV report. Each log
        /// starts with a log status header, optionally preceded by a bulk header. Detail records of
        /// 36 characters follow until the next header or the end of the text. Each log gets a
        /// summary row, a column heading and one row per record, and the last row's duration and
        /// stop time are recomputed from the header's stop time.
        /// </summary>
        public void ParseBlkdata()
        {
            NotifyDataLoss = false;
            // The locale must be read before any formatting below, because every separator and
            // order used in the report comes from it.
            setLocale();

            string RawDataFile = filePath + fileName + strRawdataExtn;

            // An empty list or decimal separator is replaced with a fixed one, because the report
            // joins cells with it and ConvertToString splits numbers on it.
            if (comaSeparator.Length == 0)
                comaSeparator = ",";

            if (DecimalSeparator.Length == 0)
                DecimalSeparator = ".";

            try
            {
                
                // The whole file is read into memory. A missing file throws into the outer catch,
                // which marks data loss.
                string RawHexData = System.IO.File.ReadAllText(RawDataFile);
                CSVFileWriter writer = new CSVFileWriter(filePath + fileName +".csv");

                
                // Line breaks are removed so that record offsets count only hex characters.
                RawHexData = RawHexData.Replace("\r", "");
                RawHexData = RawHexData.Replace("\n", "");

                UInt32 StartTime = 0;
                UInt32 StopTime=0;
               
                if (RawHexData.Length > 0)
                {                    
                    // The first report line holds the device type, firmware version and device
                    // name stored by SetFileName.
                    string filedata1 =  deviceType + comaSeparator+ firmwareVersion +  comaSeparator + DeviceName ;
                    writer.WriteLine(filedata1);
                    writer.WriteLine("");
                    writer.WriteLine(@"To display full timestamps use Format Cells ‘m/d/y hh:mm:ss' ");
                    
                    int Index = 0;
                    string primaryUnit = "";

                    // i1dx only moves forward. It passes headers here and moves 36 characters per
                    // detail record in the inner loop, so after that loop it points at the next
                    // header or past the end.
                    for (int i1dx = 0; i1dx < RawHexData.Length; ) // main loop begin
                    {
                        if (blnStopParsing)
                            break;
                        double Avgweighted = 1;
                        string parseData = "";

                        // The first byte of every record is its type. A pair that is not hex
                        // throws and ends the whole parse through the outer catch.
                        string strRecordType = RawHexData.Substring(i1dx, 2);

                        int nRecordType = Convert.ToInt32(strRecordType, RESPONSE_BASE);
                        UInt32 NumberOfLogRecords = 0;
                        int Interval = 1;

                        Index = i1dx;
                        string HeaderStopTime = "";
                        string Filedata2 = "";

                        writer.WriteLine("");

                        #region write line 1-stating point to the test-(writer.WriteLine) writes one line multiple cells
                        // Heading for the summary row; it is written only after a header has been
                        // parsed.
                        Filedata2 = "Start Time " + comaSeparator + "Stop Time " + comaSeparator + "Elapsed Time " + comaSeparator +
                                            "Interval " + comaSeparator + "Total Readings" + comaSeparator;

                        #endregion
                        string Filedata3 = "";
                        // Type 0 is a bulk header, whose revision numbers and byte count occupy 16
                        // characters, followed directly by a log status header.
                        if (nRecordType == 0)
                        {
                            string HeaderMinMaxRevisionNUM = "";
                            string HeaderRecordBulkHeader = RawHexData.Substring(i1dx, 18);
                            ParseBulkDataHeader(HeaderRecordBulkHeader, ref HeaderMinMaxRevisionNUM);

                            // Index and i1dx move together past the 8-byte bulk header, and Index
                            // then marks where the status header and the detail records begin.
                            Index = Index + (BYTES_FOR_MAX_SCHEMA_REVNO + BYTES_FOR_MIN_SCHEMA_REVNO + BYTES_FOR_BYTES_TO_FOLLOW) * 2;
                            i1dx = i1dx + (BYTES_FOR_MAX_SCHEMA_REVNO + BYTES_FOR_MIN_SCHEMA_REVNO + BYTES_FOR_BYTES_TO_FOLLOW) * 2;

                            // The 18-byte status header fills the first summary cells and returns
                            // the detail byte count, unit, interval, start and stop times, and the
                            // weighting span used later.
                            string strHexFileData = RawHexData.Substring(Index, 36);
                            Index = Index + 36;
                            i1dx = i1dx + 36;
                            ParseBulkLogStatusHeader(strHexFileData, ref Filedata3, ref NumberOfLogRecords, ref primaryUnit, ref Interval, ref HeaderStopTime, ref StartTime, ref StopTime, ref Avgweighted);
                            writer.WriteLine(Filedata2);

                        }
                        else if (strRecordType.Equals("01"))
                        {
                            
                            // Type 01 starts directly with the log status header.
                            Index = i1dx;
                            
                            string strHexFileData = RawHexData.Substring(Index, 36);
                            Index = Index + 36;
                            ParseBulkLogStatusHeader(strHexFileData, ref Filedata3, ref NumberOfLogRecords, ref primaryUnit, ref Interval, ref HeaderStopTime, ref StartTime, ref StopTime, ref Avgweighted);
                            i1dx = i1dx + 36;
                            writer.WriteLine(Filedata2);
                        }
                        else
                        {
                            // Any other type writes a warning with the character offset. i1dx is
                            // not advanced, so the detail loop below starts at this same position
                            // and reads the rest of the text as detail records.
                            Filedata2 = "Invalid BulkDataFormat-  Header Format not matched or Header not exist. At" + i1dx.ToString();
                            writer.WriteLine(Filedata2);
                            Filedata2 = "Please find the UnParsedData in " + RawDataFile ;
                            writer.WriteLine(Filedata2);
                            Filedata2 = "This may lead invalid parsing ";
                            writer.WriteLine(Filedata2);
                        }

                        #region "variable initialization"
                        string detailData = "";
                        double max_Value = 0;
                        double min_Value = 0;
                        UInt32 TimeOfMax = 0;
                        UInt32 TimeOfMin = 0;
                        // Per-log trackers passed by reference to ParseBulkLogDetailRecord. Max
                        // and min start at flag 100, which the summary prints as Invalid unless a
                        // reading changes it. The average starts at 0, meaning no reading has been
                        // classified yet.
                        minMaxAvgStatusInfo maxValueStatusInfo = new minMaxAvgStatusInfo();
                        minMaxAvgStatusInfo MinValueStatusInfo = new minMaxAvgStatusInfo();
                        minMaxAvgStatusInfo AvgValueStatusInfo = new minMaxAvgStatusInfo();
                        AvgValueStatusInfo.InavlidFlag = 0;
                        AvgValueStatusInfo.DecimalPlace = 0;
                        MinValueStatusInfo.InavlidFlag = 100;
                        MinValueStatusInfo.DecimalPlace = 0;
                        maxValueStatusInfo.InavlidFlag = 100;
                        MinValueStatusInfo.TimeOfReading = 0;
                        maxValueStatusInfo.TimeOfReading = 0;
                        maxValueStatusInfo.DecimalPlace = 0;

                        // uDTime adds up interval times average value, and TotalAvgDuration adds
                        // up the seconds counted, so their ratio is the time-weighted average.
                        double uDTime = 0;
                        UInt32 hour = 0;
                        uint mins = 0;
                        uint sec = 0;
                        string scale = "";
                        UInt32 TotalAvgDuration =0;
                        List<string> ParsedData = new List<string>();


                        // Detail records are 18 bytes, so a detail byte count of 180 means 10
                        // expected records.
                        UInt32 TotalLogRecords = NumberOfLogRecords / 18;
                        // A zero count, or no parsed header at all, lets detail parsing run to the
                        // end of the text. TotalLogRecords is then 0, so any parsed row makes the
                        // counts differ below. Otherwise the byte count is doubled into a span of
                        // hex characters, so 180 bytes become 360.
                        if (NumberOfLogRecords == 0)
                        {
                            NumberOfLogRecords = (UInt32)RawHexData.Length - (UInt32)Index;
                        }
                        else
                        {
                            NumberOfLogRecords = NumberOfLogRecords * 2;//for string
                        }
                        #endregion
                        
                        if (NumberOfLogRecords > 0)//detail block start
                        {
                            Int32 LogCount = 0;
                            bool init = true;
                            bool initMin = true;
                            string LastStartDate = "";
                            minMaxAvgStatusInfo LastValueStatusInfo = new minMaxAvgStatusInfo();
                            LastValueStatusInfo.InavlidFlag = 0;
                            string FileData2DetailsTime1 = "";
                            string FileData2DetailsTime2 = "";


                            // Rows are collected in ParsedData rather than written at once,
                            // because the summary row must come before them and the list is
                            // dropped if the count check fails.
                            for (int i2dx = Index; i2dx < Index + NumberOfLogRecords; )
                            {
                                if (blnStopParsing)
                                    break;
                                // A trailing piece shorter than 36 characters is skipped, though
                                // both indices still move past it.
                                if (RawHexData.Length >= i2dx + 36)
                                {
                                    string strHexFileDetayRecordLength = RawHexData.Substring(i2dx, 36);

                                    // A chunk that begins with 00 or 01 is the next header, so
                                    // this log ends here and i1dx is left pointing at that header
                                    // for the main loop.
                                    int psRecordType = string.Compare(strHexFileDetayRecordLength.Substring(0, 2), "00", true);
                                    int bulkRecordType = string.Compare(strHexFileDetayRecordLength.Substring(0, 2), "01", true);
                                    if ((psRecordType == 0 || bulkRecordType == 0))
                                        break;

                                    FileData2DetailsTime1 = "";
                                    mins = 0;
                                    sec = 0;
                                    hour = 0;
                                    DateTime dtTime = new DateTime(1970, 1, 1);
                                    // ConvertTohms fills hr, min and sec by position, so the
                                    // locals mins, sec and hour receive hour, minute and second in
                                    // that order. Passing them in the same order to FormatTime
                                    // keeps the hour first. Row n starts at StartTime plus (n-1)
                                    // times Interval, so with Interval 60 the third row starts 120
                                    // seconds after StartTime.
                                    ConvertTohms((UInt32)(StartTime + (LogCount * Interval)), ref dtTime, ref mins, ref sec, ref hour);
                                    FileData2DetailsTime1 = FormatTime(FormatHrMinSec(mins), FormatHrMinSec(sec), FormatHrMinSec(hour));
                                    FileData2DetailsTime2 = FormatDate(dtTime.Month, dtTime.Day, dtTime.Year);

                                    // Row numbers are 1-based. The row's first cells are its
                                    // number, its start date-time and, added below, its duration.
                                    string DetailStartTime = (LogCount + 1).ToString() + comaSeparator + FileData2DetailsTime2 + " "
                                        + FileData2DetailsTime1 + comaSeparator;
                                    detailData = "";
                                    // Appends max time, max, average, min time and min, each value
                                    // followed by its unit cell, plus a description. It also
                                    // updates the running max, min and average trackers.
                                    ParseBulkLogDetailRecord(strHexFileDetayRecordLength, ref detailData, ref max_Value, ref min_Value, ref uDTime, ref scale, primaryUnit, ref init, ref TimeOfMax, ref TimeOfMin, Interval, StartTime, ref LastValueStatusInfo, ref maxValueStatusInfo, ref MinValueStatusInfo, ref AvgValueStatusInfo, ref initMin, ref TotalAvgDuration);

                                    // After the increment, LogCount times Interval is the end of
                                    // this row's interval, which serves as its stop time and as
                                    // the end point of its duration.
                                    LogCount = LogCount + 1;
                                    DateTime DTensureStop = new DateTime(1970, 1, 1);
                                    ConvertTohms((UInt32)(StartTime + ((LogCount) * Interval)), ref DTensureStop, ref mins, ref sec, ref hour);
                                    FileData2DetailsTime1 = FormatTime(FormatHrMinSec(mins), FormatHrMinSec(sec), FormatHrMinSec(hour));
                                    FileData2DetailsTime2 = FormatDate(DTensureStop.Month, DTensureStop.Day, DTensureStop.Year);
                                    LastStartDate = FileData2DetailsTime2 + " " + FileData2DetailsTime1;


                                    TimeSpan t1;
                                    // The duration is the gap between consecutive interval
                                    // boundaries, normally one interval. TotalHours is truncated,
                                    // so a gap longer than a day still shows as hours, for example
                                    // 26 for 26 hours.
                                    t1 = DTensureStop.Subtract(dtTime);

                                    FileData2DetailsTime1 = FormatTime(FormatHrMinSec(t1.TotalHours), FormatHrMinSec(t1.Minutes), FormatHrMinSec(t1.Seconds));
                                    DetailStartTime = DetailStartTime + FileData2DetailsTime1 + comaSeparator;

                                    // Final row layout: number, start, duration, the record's nine
                                    // cells, then the stop date-time. That makes 13 cells, with
                                    // the description at index 11 and the stop time at 12, which
                                    // the rewrite of the last row depends on.
                                    detailData = DetailStartTime + detailData + LastStartDate;
                                    ParsedData.Add(detailData);
                                }
                                i2dx = i2dx + 36;
                                i1dx = i1dx + 36;
                            }

                            // A differing count means the data ended early, a header came too soon
                            // or parsing was stopped. The rows are discarded, so no partial table
                            // is written, and the expected and received byte counts are reported
                            // instead.
                            if (TotalLogRecords != LogCount)
                            {
                                ParsedData.Clear();
                                writer.WriteLine("");
                                writer.WriteLine("Data download was terminated due to data transfer problems. Please try again.");
                                writer.WriteLine("Expected: " + (TotalLogRecords * 18) + " bytes   Logged:  " + (LogCount * 18) + "  bytes");
                                writer.WriteLine("");
                                NotifyDataLoss = true;
                            }

                            // Total Readings cell: the number of detail rows actually parsed.
                            Filedata3 = Filedata3 + LogCount;
                            Filedata2 = "Max Time " + comaSeparator + "Max " + comaSeparator + comaSeparator +
                                       "Average " + comaSeparator + comaSeparator + "Min " + comaSeparator +
                                       comaSeparator + "Min Time";
                            #region write line 2-stating point to the test-(same writer.WriteLine) writes one line multiple cells
                            DateTime StopDate = new DateTime(1970, 1, 1);


                            TimeSpan ts;
                            // The summary and the rows are written only when rows survived the
                            // count check.
                            if (ParsedData.Count > 0)
                            {
                                writer.WriteLine(Filedata3);
                                writer.WriteLine(Filedata2);
                                // Avgweighted starts at 1 and the status header multiplies it by
                                // stop minus start, so StartTime plus Avgweighted is the header's
                                // stop time. EndDate is the start of the last interval, and ts is
                                // how long that interval actually lasted before logging stopped.
                                ConvertTohms((UInt32)(StartTime + Avgweighted), ref StopDate, ref mins, ref sec, ref hour);
                                DateTime EndDate = new DateTime(1970, 1, 1); 
                                ConvertTohms((UInt32)(StartTime + ((LogCount - 1) * Interval)), ref EndDate, ref mins, ref sec, ref hour);
                                ts = StopDate.Subtract(EndDate);
                                double t = ts.TotalSeconds;

                                // When the last average reading was counted, its full-interval
                                // weight is replaced by its real length. For example, with
                                // Interval 60, a last reading of 5.0 and a last interval of 30
                                // seconds, uDTime loses 300 and gains 150, and TotalAvgDuration
                                // loses 60 and gains 30.
                                if (LastValueStatusInfo.InavlidFlag == 0)
                                {
                                    TotalAvgDuration = TotalAvgDuration - (UInt32)(Interval);
                                    uDTime = uDTime - LastValueStatusInfo.value * Interval;
                                    uDTime = uDTime + LastValueStatusInfo.value * t;
                                    TotalAvgDuration = TotalAvgDuration + (UInt32)t;
                                }
                                // Division is skipped when no seconds were counted, which leaves
                                // uDTime as it was summed.
                                if (TotalAvgDuration > 0)
                                {
                                    uDTime = uDTime / TotalAvgDuration;
                                }

                                // The average uses the decimal places of the last counted reading.
                                // Flag 3 means some special readings other than OPEN were seen and
                                // none was counted. Flag 5 means the only uncounted readings were
                                // OPEN with raw value 7FFF.
                                string averageVal = ConvertToString(uDTime, LastValueStatusInfo.DecimalPlace) + comaSeparator +
                                                primaryUnit;
                                if (AvgValueStatusInfo.InavlidFlag == 3)
                                {
                                    averageVal = "Invalid" + comaSeparator;
                                }
                                else if (AvgValueStatusInfo.InavlidFlag == 5)
                                {
                                    averageVal = "OPEN" + comaSeparator;
                                }
                                // Max flags name the special reading that decides the summary: 100
                                // Invalid, 102 OL, 103 OPEN and 104 -OL, each with that reading's
                                // time replacing TimeOfMax. A normal state leaves 500, and the
                                // numeric max is shown with its own time.
                                string Max_Value_str = ConvertToString(max_Value, maxValueStatusInfo.DecimalPlace) + comaSeparator + primaryUnit;
                                if (maxValueStatusInfo.InavlidFlag == 100)
                                {
                                    Max_Value_str = "Invalid" + comaSeparator;
                                    TimeOfMax = maxValueStatusInfo.TimeOfReading;
                                }
                                else if (maxValueStatusInfo.InavlidFlag == 102)
                                {
                                    Max_Value_str = "OL" + comaSeparator;
                                    TimeOfMax = maxValueStatusInfo.TimeOfReading;
                                }
                                else if (maxValueStatusInfo.InavlidFlag == 103)
                                {
                                    Max_Value_str = "OPEN" + comaSeparator;
                                    TimeOfMax = maxValueStatusInfo.TimeOfReading;
                                }
                                else if (maxValueStatusInfo.InavlidFlag == 104)
                                {
                                    Max_Value_str = " -OL" + comaSeparator;
                                    TimeOfMax = maxValueStatusInfo.TimeOfReading;
                                }

                                // Min uses the same numbers with different meanings: 102 is -OL,
                                // 103 is OL and 104 is OPEN, matching how ParseBulkLogDetailRecord
                                // sets them for the min reading.
                                string minVal_str = ConvertToString(min_Value, MinValueStatusInfo.DecimalPlace) + comaSeparator + primaryUnit;
                                if (MinValueStatusInfo.InavlidFlag == 100)
                                {
                                    minVal_str = "Invalid" + comaSeparator;
                                    TimeOfMin = MinValueStatusInfo.TimeOfReading;
                                }
                                else if (MinValueStatusInfo.InavlidFlag == 102)
                                {
                                    minVal_str = " -OL" + comaSeparator;
                                    TimeOfMin = MinValueStatusInfo.TimeOfReading;

                                }
                                else if (MinValueStatusInfo.InavlidFlag == 104)
                                {
                                    minVal_str = "OPEN" + comaSeparator;
                                    TimeOfMin = MinValueStatusInfo.TimeOfReading;
                                }
                                else if (MinValueStatusInfo.InavlidFlag == 103)
                                {
                                    minVal_str = "OL" + comaSeparator;
                                    TimeOfMin = MinValueStatusInfo.TimeOfReading;
                                }

                                // Summary cells: max time, max and unit, average and unit, min and
                                // unit, then min time. Time offsets from the records are added to
                                // StartTime.
                                string str_last_data = Max_Value_str + comaSeparator + averageVal + comaSeparator +
                                    minVal_str + comaSeparator;
                                DateTime DTMaxTime = new DateTime(1970, 1, 1);
                                ConvertTohms(StartTime + TimeOfMax, ref DTMaxTime, ref mins, ref sec, ref hour);
                                FileData2DetailsTime1 = FormatTime(FormatHrMinSec(mins), FormatHrMinSec(sec), FormatHrMinSec(hour));
                                FileData2DetailsTime2 = FormatDate(DTMaxTime.Month, DTMaxTime.Day, DTMaxTime.Year);
                                string FileData3DetailsTime = FileData2DetailsTime2 + " " + FileData2DetailsTime1;
                                Filedata2 = FileData3DetailsTime + comaSeparator;
                                DTMaxTime = new DateTime(1970, 1, 1);
                                ConvertTohms(StartTime + TimeOfMin, ref DTMaxTime, ref mins, ref sec, ref hour);
                                FileData2DetailsTime1 = FormatTime(FormatHrMinSec(mins), FormatHrMinSec(sec), FormatHrMinSec(hour));
                                FileData2DetailsTime2 = FormatDate(DTMaxTime.Month, DTMaxTime.Day, DTMaxTime.Year);
                                FileData3DetailsTime = FileData2DetailsTime2 + " " + FileData2DetailsTime1;
                                Filedata2 = Filedata2 + str_last_data + FileData3DetailsTime;

                                if (ParsedData.Count > 0)
                                {
                                    writer.WriteLine(Filedata2);
                                    writer.WriteLine("");
                                }


                                // Column heading for the detail rows, in the cell order that the
                                // rows are built in.
                                Filedata2 = "Reading " + comaSeparator + "Start Time " + comaSeparator + "Duration " + comaSeparator +
                                    "Max Time " + comaSeparator + "Max " + comaSeparator + comaSeparator + "Average " + comaSeparator +
                                    comaSeparator + "Min Time " + comaSeparator + "Min" + comaSeparator + comaSeparator + "Description " +
                                    comaSeparator + "Stop Time";
                                if (ParsedData.Count > 0)
                                {
                                    writer.WriteLine(Filedata2);
                                }

                                #endregion

                                // Rows are written as built, except the last one, whose duration
                                // and stop time are recomputed.
                                for (int i4dx = 0; i4dx < ParsedData.Count(); i4dx++)
                                {
                                    string detailLine = ParsedData[i4dx];
                                    // Only the final row is rewritten: its duration becomes ts and
                                    // its stop time becomes the header's stop time from StopDate.
                                    if (i4dx >= ParsedData.Count() - 1)
                                    {
                                        try
                                        {
                                            char[] chSeparator = comaSeparator.ToCharArray();
                                            string[] strsplitValue1;
                                            // Splitting on the list separator relies on no cell
                                            // text containing that separator.
                                            strsplitValue1 = detailLine.Split(chSeparator);
                                            int nCount = strsplitValue1.Count();
                                            if (nCount >= 10)
                                            {

                                                string stopResonValue = strsplitValue1[11];
                                                // An empty description (cell 11) marks an ordinary
                                                // last row. Cells 0 and 1 are kept and the duration
                                                // is replaced. The stop time and the separator
                                                // before it are cut, and Logging Stopped becomes the
                                                // description ahead of the new stop time.
                                                if (stopResonValue.Length == 0)
                                                {
                                                    stopResonValue = strsplitValue1[12];
                                                    string initilaVal = strsplitValue1[0] + strsplitValue1[1];
                                                    string t1= FormatTime(FormatHrMinSec(ts.TotalHours), FormatHrMinSec(ts.Minutes), FormatHrMinSec(ts.Seconds));
                                                    initilaVal = strsplitValue1[0] + comaSeparator + strsplitValue1[1] + comaSeparator +
                                                        t1;
                                                    string removedString = strsplitValue1[0] + comaSeparator + strsplitValue1[1] + comaSeparator + strsplitValue1[2];
                                                    detailLine = detailLine.Substring(removedString.Length);
                                                    detailLine = initilaVal + detailLine;
                                                    // The extra 1 removes the separator that ended the
                                                    // empty description cell, so Logging Stopped takes
                                                    // over that cell.
                                                    detailLine = detailLine.Substring(0, detailLine.Length - stopResonValue.Length - 1);
                                                    detailLine = detailLine + "Logging Stopped" + comaSeparator;

                                                    // StopDate's own Month, Day and Year are used here,
                                                    // so no positional swapping is involved.
                                                    FileData2DetailsTime2 = FormatDate(StopDate.Month.ToString(),
                                                        StopDate.Day.ToString(), 
                                                        StopDate.Year.ToString());
                                                    FileData2DetailsTime1 = FormatTime(FormatHrMinSec(StopDate.Hour), 
                                                        FormatHrMinSec(StopDate.Minute), 
                                                        FormatHrMinSec(StopDate.Second));
                                                    detailLine = detailLine + FileData2DetailsTime2 + " " + FileData2DetailsTime1;
                                                }
                                                else
                                                {

                                                    // A description that is not empty is kept; only the
                                                    // duration and the stop-time cell change.
                                                    string initilaVal = strsplitValue1[0] + strsplitValue1[1];
                                                    string t1 = FormatTime(FormatHrMinSec(ts.TotalHours), FormatHrMinSec(ts.Minutes), FormatHrMinSec(ts.Seconds));
                                                    initilaVal = strsplitValue1[0] + comaSeparator + strsplitValue1[1] + comaSeparator 
                                                        + t1;
                                                    string removeString = strsplitValue1[0] + comaSeparator + strsplitValue1[1] +
                                                    comaSeparator + strsplitValue1[2];
                                                    detailLine = detailLine.Substring(removeString.Length);
                                                    detailLine = initilaVal + detailLine;

                                                    string removeString1 = strsplitValue1[12];
                                                    // Cuts the old stop date-time from the end, leaving
                                                    // the description's trailing separator in place for
                                                    // the new stop time.
                                                    removeString1 = detailLine.Substring(0, detailLine.Length - removeString1.Length);
                                                    FileData2DetailsTime2 = FormatDate(StopDate.Month.ToString(),
                                                        StopDate.Day.ToString(),
                                                        StopDate.Year.ToString());
                                                    FileData2DetailsTime1 = FormatTime(FormatHrMinSec(StopDate.Hour), 
                                                        FormatHrMinSec(StopDate.Minute), 
                                                        FormatHrMinSec(StopDate.Second));
                                                    detailLine = removeString1 + FileData2DetailsTime2 + " " + FileData2DetailsTime1;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                    }
                                    writer.WriteLine(detailLine);
                                }
                            }
                        } //detail block end
                    } // main loop end
                    
                    // The raw file is removed unless SetFileName asked to keep it; a failure to
                    // delete is ignored.
                    try
                    {
                        if (!blnGeneraterawData)
                            File.Delete(filePath + fileName + strRawdataExtn);
                    }
                    catch (Exception ex)
                    { }
                }
                else
                    RawDataFile = "";
            }
            catch (Exception ex)
            {
                //close files
                RawDataFile = ex.ToString();
                // A record that cannot be parsed or written leaves the report incomplete, which
                // the caller learns as data loss.
                NotifyDataLoss = true;
                if (!blnGeneraterawData && File.Exists(filePath + fileName + strRawdataExtn))
                    File.Delete(filePath + fileName + strRawdataExtn);
            }


        }



        #endregion 
        #region Private functions

        /// <summary>
        /// Reads the 8-byte bulk header: maximum and minimum schema revision, 2 bytes each, then a
        /// 4-byte byte count. Only the byte count, with its byte order reversed by MSBTOLSB,
        /// reaches parsedData. Text that is not hex throws inside the try and leaves parsedData as
        /// it was passed.
        /// </summary>
        private void ParseBulkDataHeader(string BlukDataHeader, ref string parsedData)
        {
            try
            {
                if (BlukDataHeader.Length >= 16)
                {
                    int index = 0;
                    string MaxRevisionNUmber = BlukDataHeader.Substring(index, BYTES_FOR_MAX_SCHEMA_REVNO * 2);
                    index = index + BYTES_FOR_MAX_SCHEMA_REVNO * 2;
                    string MinRevisionNUmber = BlukDataHeader.Substring(index, BYTES_FOR_MIN_SCHEMA_REVNO * 2);
                    index = index + BYTES_FOR_MIN_SCHEMA_REVNO * 2;
                    string ByteCount = BlukDataHeader.Substring(index, 8);
                    string tempMsg = MSBTOLSB(MaxRevisionNUmber);
                    UInt32 hexValue = Convert.ToUInt32(MaxRevisionNUmber, RESPONSE_BASE);
                    tempMsg = MSBTOLSB(MinRevisionNUmber);
                    hexValue = Convert.ToUInt32(MinRevisionNUmber, RESPONSE_BASE);
                    tempMsg = MSBTOLSB(ByteCount);
                    hexValue = Convert.ToUInt32(ByteCount, RESPONSE_BASE);
                    parsedData = tempMsg;

                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Parses the 18-byte log status header. Multi-byte fields are little-endian, so MSBTOLSB
        /// reverses their byte pairs before conversion. Results go to the ref parameters, and
        /// parsedData receives the first four summary cells: start date-time, stop date-time,
        /// elapsed time and interval. Errors are swallowed, which can leave the outputs partly or
        /// wholly unset.
        /// </summary>
        private void ParseBulkLogStatusHeader(string LoggingStatusHeader, ref string parsedData,
                                                    ref UInt32 numberOfLogRecord, ref String primaryUnit,
                                                    ref int Interval, ref string stoptime, ref UInt32 uStartTime, ref UInt32 uStopTime, ref double Avgweightedsum)
        {
            try
            {
                if (LoggingStatusHeader.Length >= 36)
                {
                    int index = 0;
                    // Character offsets: type 0-1, primary unit 2-3, secondary unit 4-5, feature
                    // flag 6-7, interval 8-11, start 12-19, stop 20-27, detail byte count 28-35.
                    string RecordType = LoggingStatusHeader.Substring(index, BYTES_FOR_REC_TYPE * 2);
                    index = index + BYTES_FOR_REC_TYPE * 2;
                    string PrimUting = LoggingStatusHeader.Substring(index, BYTES_FOR_PRIM_UNIT_OF_MEASURE * 2);
                    index = index + BYTES_FOR_PRIM_UNIT_OF_MEASURE * 2;
                    string secondaryUting = LoggingStatusHeader.Substring(index, BYTES_FOR_SEC_UNIT_OF_MEASURE * 2);
                    index = index + BYTES_FOR_SEC_UNIT_OF_MEASURE * 2;
                    string featureFlag = LoggingStatusHeader.Substring(index, BYTES_FOR_FEATURE_FLAG * 2);
                    index = index + BYTES_FOR_FEATURE_FLAG * 2;
                    string interval = LoggingStatusHeader.Substring(index, BYTES_FOR_INTERVAL * 2);
                    index = index + BYTES_FOR_INTERVAL * 2;
                    string starttime = LoggingStatusHeader.Substring(index, BYTES_FOR_START_TIME * 2);
                    index = index + BYTES_FOR_START_TIME * 2;
                    string stopTime = LoggingStatusHeader.Substring(index, BYTES_FOR_STOP_TIME * 2);
                    index = index + BYTES_FOR_STOP_TIME * 2;
                    string detailByteCount = LoggingStatusHeader.Substring(index, BYTES_FOR_DETAIL_BYTE_COUNT * 2);
                    index = index + BYTES_FOR_DETAIL_BYTE_COUNT * 2;

                    byte RecType = Convert.ToByte(RecordType, RESPONSE_BASE);
                    byte paimaryUnit = Convert.ToByte(PrimUting, RESPONSE_BASE);
                    byte secondaryUnit = Convert.ToByte(secondaryUting, RESPONSE_BASE);
                    byte FeatureFlag = Convert.ToByte(featureFlag, RESPONSE_BASE);

                    // The unit byte indexes UNITMEASURE. A byte past the end of the table leaves
                    // primaryUnit as the caller passed it.
                    if (UNITMEASURE.Count() > paimaryUnit)
                        primaryUnit = UNITMEASURE[paimaryUnit];
                    primaryUnit = primaryUnit.Trim();
                    // Interval bytes 3C 00 are read as 003C, which is 60 seconds.
                    string tempStr = MSBTOLSB(interval);
                    UInt32 hexValue = Convert.ToUInt32(tempStr, RESPONSE_BASE);
                    Interval = (int)hexValue;
                    tempStr = MSBTOLSB(starttime);
                    UInt32 StartTime = Convert.ToUInt32(tempStr, RESPONSE_BASE);
                    tempStr = MSBTOLSB(stopTime);
                    UInt32 StopTime = Convert.ToUInt32(tempStr, RESPONSE_BASE);
                    tempStr = MSBTOLSB(detailByteCount);
                    UInt32 DetailByteCount = Convert.ToUInt32(tempStr, RESPONSE_BASE);
                    UInt32 hr = 0;
                    UInt32 min = 0;
                    UInt32 sec = 0;
                    DateTime dtime = new DateTime(1970, 1, 1);
                    string strdate;
                    string strtime;
                    string strdatetime;
                    // Times are second offsets added to the epoch by ConvertTohms; here hr, min
                    // and sec are passed in their own order.
                    ConvertTohms(StartTime, ref dtime, ref hr, ref min, ref sec);
                    strdate = FormatDate(dtime.Month, dtime.Day, dtime.Year);
                    strtime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    strdatetime = strdate + " " + strtime;
                    parsedData = strdatetime + comaSeparator; 
                    DateTime StopDate = new DateTime(1970, 1, 1);
                    ConvertTohms(StopTime, ref StopDate, ref hr, ref min, ref sec);

                    uStartTime = StartTime;
                    uStopTime = StopTime;
                    strdate = FormatDate(StopDate.Month, StopDate.Day, StopDate.Year);
                    strtime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    strdatetime = strdate + " " + strtime;
                    parsedData = parsedData + strdatetime + comaSeparator;
                    strtime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    stoptime = strtime;
                    // The caller passes 1, so this leaves the span from start to stop in seconds,
                    // which ParseBlkdata adds to StartTime to get the stop instant.
                    UInt32 AvgInterval = StopTime - StartTime;
                    Avgweightedsum = Avgweightedsum * AvgInterval;

                    TimeSpan timedif;
                    // Elapsed time uses truncated TotalHours, so hours run past 24: a span of 26
                    // hours 5 minutes shows as 26, 05 and 00 in the time order.
                    timedif = StopDate - dtime;
                    strdatetime = FormatTime(FormatHrMinSec(timedif.TotalHours), FormatHrMinSec(timedif.Minutes),
                                            FormatHrMinSec(timedif.Seconds));
                    parsedData = parsedData + strdatetime + comaSeparator;

                    DateTime tempDatetime = new DateTime(1970, 1, 1);
                    // The overload without a date turns the interval itself into hours, minutes
                    // and seconds, so 90 gives 00:01:30.
                    ConvertTohms((UInt32)Interval, ref hr, ref min, ref sec);
                    strdatetime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    parsedData = parsedData + strdatetime + comaSeparator; 
                    // Byte count of the detail records that follow; ParseBlkdata divides it by 18
                    // to get the expected row count.
                    numberOfLogRecord = DetailByteCount;

                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Parses one 18-byte detail record and appends its cells to parseData: max time, max,
        /// unit, average, unit, min time, min, unit, description. Through its ref parameters it
        /// also updates the running max and min with their times, the weighted average sum and the
        /// seconds counted, the last average reading, and the three status trackers that decide the
        /// summary text.
        /// </summary>
        private void ParseBulkLogDetailRecord(string LoggingDetailRecord, ref string parseData, ref double max, ref double minvalue,
            ref double avg, ref string scale, string primaryUnit, ref bool initialize, ref UInt32 TimeOFmax, ref UInt32 TimeOfMin,
            double interval, UInt32 uStartTime, ref minMaxAvgStatusInfo lastAvgValue, ref minMaxAvgStatusInfo maxStatus, 
            ref minMaxAvgStatusInfo minStatus, ref minMaxAvgStatusInfo avgStatus, ref bool intializeMin, ref UInt32 TotalAvgDuration)
        {
            try
            {
                if (LoggingDetailRecord.Length >= 36)
                {
                    int index = 0;
                    string RecordType = LoggingDetailRecord.Substring(index, BYTES_FOR_LOG_REC_TYPE);
                    index = index + 2;
                    // Fields are the record type, the average, max and min attribute bytes, three
                    // 2-byte readings and two 4-byte times; index advances two characters per byte
                    // to match these widths.
                    string avgVAttribute = LoggingDetailRecord.Substring(index, BYTES_FOR_AVG_ATTRIBUTE * 2);
                    index = index + 2;
                    string maxVattribute = LoggingDetailRecord.Substring(index, BYTES_FOR_MAX_ATTRIBUTE * 2);
                    index = index + 2;
                    string minattribute = LoggingDetailRecord.Substring(index, BYTES_FOR_MIN_ATTRIBUTE * 2);
                    index = index + 2;
                    string avgReadings = LoggingDetailRecord.Substring(index, BYTES_FOR_AVG_READING * 2);
                    index = index + 4;
                    string maxReading = LoggingDetailRecord.Substring(index, BYTES_FOR_MAX_READING * 2);
                    index = index + 4;
                    string minReadings = LoggingDetailRecord.Substring(index, BYTES_FOR_MIN_READING * 2);
                    index = index + 4;
                    string maxTime = LoggingDetailRecord.Substring(index, BYTES_FOR_TIME_OF_MAX * 2);
                    index = index + 8;
                    string minTime = LoggingDetailRecord.Substring(index, BYTES_FOR_TIME_OF_MIN * 2);
                    index = index + 8;


                    // Bounds for signed 16-bit readings: 8000 to FFFF hex are negative, and the
                    // raw value 7FFF on an OPEN average keeps that reading out of the average.
                    int n2sComplementMax = System.Convert.ToInt32("7FFF", 16);
                    int n2sComplementMin = System.Convert.ToInt32("FFFF", 16);
                    int nComplimentFlag = System.Convert.ToInt32("8000", 16);

                    byte RecType = Convert.ToByte(RecordType, RESPONSE_BASE);
                    byte avgattribute = Convert.ToByte(avgVAttribute, RESPONSE_BASE);
                    byte maxattribute = Convert.ToByte(maxVattribute, RESPONSE_BASE);
                    byte minAttribute = Convert.ToByte(minattribute, RESPONSE_BASE);

                    // Attribute bytes become binary strings without leading zeros. GetDecimalPlace
                    // takes the low two bits and GetStatus the top three. For example, attribute
                    // 45 hex is 1000101, which gives 1 decimal place and status 2, OPEN.
                    string Binaryvalue = Convert.ToString(avgattribute, 2);
                    string AvgUnit = "";
                    int decimalPlace = 0;

                    decimalPlace = GetDecimalPlace(Binaryvalue);
                    string magintude = "";
                    string status = "";
                    int magCount = -1;
                    int intStatus = -1;
                    // Status and magnitude start at -1 here, so an attribute below 32, which has
                    // no status bits, leaves the status text empty in scale.
                    GetStatus(Binaryvalue, ref magCount, ref intStatus);
                    if (Magnetude.Count() > magCount && magCount >= 0)
                        magintude = Magnetude[magCount];
                    if (Status.Count() > intStatus && intStatus >= 0)
                        status = Status[intStatus];
                    scale = "Magnitude-" + magintude + comaSeparator + "Status-" + status;
                    // The times of max and min are 4-byte little-endian offsets in seconds from
                    // the log's start time.
                    string strHexValue = MSBTOLSB(maxTime);
                    UInt32 MaxTime = Convert.ToUInt32(strHexValue, RESPONSE_BASE);
                    strHexValue = MSBTOLSB(minTime);
                    UInt32 MinTime = Convert.ToUInt32(strHexValue, RESPONSE_BASE);
                    DateTime dttime = new DateTime(1970, 1, 1);
                    UInt32 hr = 0;
                    UInt32 min = 0;
                    UInt32 sec = 0;
                    
                    ConvertTohms(uStartTime + MaxTime, ref dttime, ref hr, ref min, ref sec);
                    string strdatetime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    string strdate = FormatDate(dttime.Month, dttime.Day, dttime.Year);
                    parseData = parseData + strdate + " " + strdatetime + comaSeparator; ;
                    dttime = new DateTime(1970, 1, 1);
                    strHexValue = MSBTOLSB(maxReading);
                    // Readings are 16-bit little-endian. Raw 38 FF becomes FF38, which is 65336.
                    // Because that is at least 8000 hex, it is two's-complemented to 200, scaled
                    // by the decimal places (1 place gives 20.0) and then negated to -20.0.
                    int MaximumReading = Convert.ToInt32(strHexValue, RESPONSE_BASE);
                    bool ByteComplement = false;
                    if (MaximumReading >= nComplimentFlag && MaximumReading <= n2sComplementMin)
                    {
                        ByteComplement = true;
                        MaximumReading = Convert2sComplement(strHexValue);
                    }
                    string DecimalString = Convert.ToString(maxattribute, 2);
                    decimalPlace = GetDecimalPlace(DecimalString);
                    double Max_Value = CovertToDecimalValue(MaximumReading, decimalPlace);
                    if (ByteComplement)
                    {
                        Max_Value = 0 - Max_Value;
                    }
                    string max_Value_str = "";
                    max_Value_str = ConvertToString(Max_Value, decimalPlace);
                    intStatus = 0;
                    magCount = 0;
                    status = "";
                    AvgUnit = "";
                    GetStatus(DecimalString, ref magCount, ref intStatus);
                    // A normal max sets the tracker to 500 and clears its time, so a later Invalid
                    // can set 100 again. OL (102), once set, is never replaced.
                    if (intStatus == 0)
                    {
                        if (maxStatus.InavlidFlag != 102)
                        {
                            maxStatus.status = intStatus;
                            maxStatus.InavlidFlag = 500;
                            maxStatus.TimeOfReading = 0;
                        }
                    }
                    // Normal readings show their value. Other readings show their status text,
                    // which also becomes the row's description unless the average replaces it.
                    if (intStatus == 0)
                    {
                        parseData = parseData + max_Value_str + comaSeparator + primaryUnit + comaSeparator;
                    }
                    else if (intStatus != 0)
                    {
                        AvgUnit = GetDescription(primaryUnit, intStatus);
                        parseData = parseData + AvgUnit + comaSeparator + primaryUnit + comaSeparator;
                    }
                    // Max precedence: OL (status 3) sets 102, which outlasts everything after it.
                    // OPEN (2) sets 103 and -OL (4) sets 104, but only while the tracker is not at
                    // 500. Invalid (1) sets 100 only while no time is held, that is at the start
                    // or after a normal reading.
                    if (intStatus == 3)
                    {
                        if (maxStatus.InavlidFlag != 102)
                        {
                            maxStatus.status = intStatus;
                            maxStatus.InavlidFlag = 102;
                            maxStatus.TimeOfReading = MaxTime;
                        }
                    }
                    else if (intStatus == 2)
                    {
                        if (maxStatus.InavlidFlag != 102)
                        {
                            if (maxStatus.InavlidFlag != 500 && maxStatus.InavlidFlag != 103)
                            {
                                maxStatus.status = intStatus;
                                maxStatus.InavlidFlag = 103;
                                maxStatus.TimeOfReading = MaxTime;
                            }
                        }

                    }
                    else if (intStatus == 4)
                    {
                        if (maxStatus.InavlidFlag != 102)
                        {
                            if (maxStatus.InavlidFlag != 500 && maxStatus.InavlidFlag != 104)
                            {
                                maxStatus.status = intStatus;
                                maxStatus.InavlidFlag = 104;
                                maxStatus.TimeOfReading = MaxTime;
                            }
                        }
                    }
                    else if (intStatus == 1)
                    {
                        if (maxStatus.TimeOfReading == 0)
                        {
                            maxStatus.status = intStatus;
                            maxStatus.InavlidFlag = 100;
                            maxStatus.TimeOfReading = MaxTime;
                        }
                    }

                    // The first normal max seeds the running max, and later ones replace it only
                    // when larger. The winner's decimal places are kept for printing.
                    if (initialize && intStatus == 0)
                    {
                        max = Max_Value;
                        TimeOFmax = MaxTime;
                        initialize = false;
                        maxStatus.DecimalPlace = decimalPlace;
                    }
                    if (max < Max_Value && intStatus == 0)
                    {
                        max = Max_Value;
                        maxStatus.DecimalPlace = decimalPlace;
                        TimeOFmax = MaxTime;
                    }
                    strHexValue = MSBTOLSB(avgReadings);
                    // The average reading is decoded the same way as the max, including the
                    // two's-complement step for negatives.
                    int AvgReading = Convert.ToInt32(strHexValue, RESPONSE_BASE);
                    ByteComplement = false;
                    if (AvgReading >= nComplimentFlag && AvgReading <= n2sComplementMin)
                    {
                        ByteComplement = true;
                        AvgReading = Convert2sComplement(strHexValue);
                    }
                    DecimalString = Convert.ToString(avgattribute, 2);
                    decimalPlace = GetDecimalPlace(DecimalString);
                    double Avg_Value = CovertToDecimalValue(AvgReading, decimalPlace);
                    if (ByteComplement)
                    {
                        Avg_Value = 0 - Avg_Value;
                    }
                    string Avg_Value_str = "";
                    Avg_Value_str = ConvertToString(Avg_Value, decimalPlace);
                    intStatus = 0;
                    GetStatus(DecimalString, ref magCount, ref intStatus);
                    // Every average reading is kept as the last one, with its status, for the
                    // final-interval adjustment in ParseBlkdata.
                    lastAvgValue.value = Avg_Value;
                    lastAvgValue.InavlidFlag = intStatus;
                    // The average is weighted by the interval, which the caller passes
                    // in. Only normal readings, and OPEN readings without the 7FFF raw
                    // value, add to the sum and the duration.
                    if (intStatus == 0)
                    {
                        // Flag 2 on the average tracker means at least one reading was counted,
                        // which keeps the summary numeric instead of showing OPEN or Invalid.
                        avgStatus.InavlidFlag = 2;
                        avg = avg + interval * Avg_Value;
                        TotalAvgDuration = TotalAvgDuration + (UInt32)interval;

                        parseData = parseData + Avg_Value_str + comaSeparator + primaryUnit + comaSeparator;
                        lastAvgValue.DecimalPlace = decimalPlace;
                    }
                    else if (intStatus == 2)
                    {

                        // The comparison uses the raw unsigned value from before the two's
                        // complement, so only exactly 7FFF takes the uncounted branch.
                        int t = Convert.ToInt32(strHexValue, RESPONSE_BASE);
                        if (t != n2sComplementMax)
                        {
                            avg = avg + interval * Avg_Value;
                            TotalAvgDuration = TotalAvgDuration + (UInt32)interval;
                            parseData = parseData + Avg_Value_str + comaSeparator + primaryUnit + comaSeparator;
                            // An OPEN reading with a real value is counted, and its last-value
                            // flag is set to 0 so the final adjustment treats it as normal; Open
                            // TC becomes the row's description.
                            AvgUnit = "Open TC";
                            avgStatus.InavlidFlag = 2;
                            lastAvgValue.InavlidFlag = 0;
                            lastAvgValue.DecimalPlace = decimalPlace;
                        }
                        else if (t == n2sComplementMax)
                        {
                            AvgUnit = GetDescription(primaryUnit, intStatus);
                            parseData = parseData + AvgUnit + comaSeparator + primaryUnit + comaSeparator;
                            // Flag 5 is set only when nothing has been counted and no other
                            // special reading has set 3.
                            if (avgStatus.InavlidFlag != 2 && avgStatus.InavlidFlag != 3)
                                avgStatus.InavlidFlag = 5;
                        }
                    }
                    else
                    {
                        AvgUnit = GetDescription(primaryUnit, intStatus);
                        parseData = parseData + AvgUnit + comaSeparator + primaryUnit + comaSeparator;
                        // Flag 3 marks special readings other than OPEN while none has been
                        // counted; a later counted reading still raises it to 2.
                        if (avgStatus.InavlidFlag != 2)
                            avgStatus.InavlidFlag = 3;
                    }

                    strHexValue = MSBTOLSB(minReadings);
                    int MinReading = Convert.ToInt32(strHexValue, RESPONSE_BASE);
                    ByteComplement = false;
                    if (MinReading >= nComplimentFlag && MinReading <= n2sComplementMin)
                    {
                        ByteComplement = true;
                        MinReading = Convert2sComplement(strHexValue);
                    }
                    DecimalString = Convert.ToString(minAttribute, 2);
                    decimalPlace = GetDecimalPlace(DecimalString);
                    double Min_Value = CovertToDecimalValue(MinReading, decimalPlace);
                    if (ByteComplement)
                    {
                        Min_Value = 0 - Min_Value;
                    }
                    string min_Value_str = "";
                    min_Value_str = ConvertToString(Min_Value, decimalPlace);
                    intStatus = 0;
                    GetStatus(DecimalString, ref magCount, ref intStatus);

                    // The min tracker mirrors the max one with the statuses swapped: -OL (4) is
                    // the one that sets 102 and sticks, OPEN (2) sets 104, and OL (3) sets 103.
                    if (intStatus == 0)
                    {
                        if (minStatus.InavlidFlag != 102)
                        {
                            minStatus.status = intStatus;
                            minStatus.InavlidFlag = 500;
                            minStatus.TimeOfReading = 0;
                        }
                    }
                    if (intStatus == 4)
                    {
                        if (minStatus.InavlidFlag != 102)
                        {
                            minStatus.status = intStatus;
                            minStatus.InavlidFlag = 102;
                            minStatus.TimeOfReading = MinTime;
                        }

                    }
                    else if (intStatus == 2)
                    {
                        if (minStatus.InavlidFlag != 102)
                        {
                            if (minStatus.InavlidFlag != 500 && minStatus.InavlidFlag != 104)
                            {
                                minStatus.status = intStatus;
                                minStatus.InavlidFlag = 104;
                                minStatus.TimeOfReading = MinTime;
                            }
                        }
                    }
                    else if (intStatus == 3)
                    {
                        if (minStatus.InavlidFlag != 102)
                        {
                            if (minStatus.InavlidFlag != 500 && minStatus.InavlidFlag != 103)
                            {
                                minStatus.status = intStatus;
                                minStatus.InavlidFlag = 103;
                                minStatus.TimeOfReading = MinTime;
                            }
                        }

                    }
                    else if (intStatus == 1)
                    {
                        if (minStatus.TimeOfReading == 0)
                        {
                            minStatus.status = intStatus;
                            minStatus.InavlidFlag = 100;
                            minStatus.TimeOfReading = MinTime;
                        }
                    }
                    // Running minimum, seeded by the first normal min and replaced by smaller
                    // ones.
                    if (intializeMin && intStatus == 0)
                    {
                        minvalue = Min_Value;
                        TimeOfMin = MinTime;
                        intializeMin = false;
                        minStatus.DecimalPlace = decimalPlace;
                    }

                    if (minvalue > Min_Value && intStatus == 0)
                    {
                        minvalue = Min_Value;
                        TimeOfMin = MinTime;
                        minStatus.DecimalPlace = decimalPlace;
                    }

                    dttime = new DateTime(1970, 1, 1);
                    // The min time cell follows the average cells, so the cell order differs from
                    // the order in which the values were decoded.
                    ConvertTohms(uStartTime + MinTime, ref dttime, ref hr, ref min, ref sec);
                    strdatetime = FormatTime(FormatHrMinSec(hr), FormatHrMinSec(min), FormatHrMinSec(sec));
                    strdate = FormatDate(dttime.Month, dttime.Day, dttime.Year);
                    parseData = parseData + strdate + " " + strdatetime + comaSeparator;

                    if (intStatus == 0)
                    {
                        parseData = parseData + min_Value_str + comaSeparator + primaryUnit + comaSeparator;
                    }
                    else
                    {
                        string min_Val = GetDescription(primaryUnit, intStatus);
                        parseData = parseData + min_Val + comaSeparator + primaryUnit + comaSeparator;
                    }

                    // Description: a status text from the max or the average, or Open TC, if one
                    // was set; otherwise RANGE or empty as decided by RangeValue.
                    if (AvgUnit.Length == 0)
                    {
                        AvgUnit = AvgUnit + RangeValue(maxattribute, minAttribute, primaryUnit);
                    }
                    parseData = parseData + AvgUnit + comaSeparator;
                }
                else
                    return;

            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }


        #region Convert_To_String

        /// <summary>
        /// Pads to two digits, so 5 gives 05 while 123 stays 123.
        /// </summary>
        private string FormatHrMinSec(int Hr)
        {
            string str = Hr.ToString();
            if (str.Length < 2)
                str = "0" + str;
            return str;

        }

        /// <summary>
        /// Truncates toward zero before padding, so 26.9 hours gives 26.
        /// </summary>
        private string FormatHrMinSec(double Hr)
        {
            string str = ((int)Hr).ToString();
            if (str.Length < 2)
                str = "0" + str;
            return str;

        }

        /// <summary>
        /// Unsigned form of the same two-digit padding.
        /// </summary>
        private string FormatHrMinSec(UInt32 Hr)
        {
            string str = Hr.ToString();
            if (str.Length < 2)
                str = "0" + str;
            return str;

        }

        /// <summary>
        /// Formats a scaled reading with exactly decimalPlace fractional digits, using the current
        /// decimal separator, padding with zeros or truncating without rounding. With separator '.'
        /// and 2 places: 12 gives 12.00, 12.5 gives 12.50 and 12.345 gives 12.34. With 0 places the
        /// number is returned as converted.
        /// </summary>
        private string ConvertToString(double dblvalue, int decimalPlace = 0)
        {
            // decimal.ToString uses the current culture, whose decimal separator setLocale stored,
            // so the Contains check below finds it.
            string cnvrtedData = Convert.ToDecimal(dblvalue).ToString();

            if (decimalPlace == 0)
            {
                return cnvrtedData;
            }
            int len = 0;

            string chr = "";
            // No separator means a whole number, so the separator and decimalPlace zeros are
            // appended.
            if (!cnvrtedData.Contains(DecimalSeparator))
            {
                len = decimalPlace;
                chr = DecimalSeparator;
            }
            else
            {
                char[] strValue = DecimalSeparator.ToCharArray();
                string[] IntDec = cnvrtedData.Split(strValue);
                string DecimalValue = IntDec[1];
                len = 0;
                if (DecimalValue.Length < decimalPlace)
                {
                    len = decimalPlace - DecimalValue.Length;
                    chr = "";
                }
                else if (DecimalValue.Length > decimalPlace)
                {
                    DecimalValue = DecimalValue.Substring(0, decimalPlace);
                    len = 0;
                    cnvrtedData = IntDec[0] + DecimalSeparator + DecimalValue;
                }
            }
            // Padding covers up to four zeros. decimalPlace comes from two bits, so it never asks
            // for more than three.
            switch (len)
            {
                case 1:
                    cnvrtedData = string.Format("{0}", cnvrtedData + chr + "0");
                    break;
                case 2:
                    cnvrtedData = string.Format("{0}", cnvrtedData + chr + "00");
                    break;
                case 3:
                    cnvrtedData = string.Format("{0}", cnvrtedData + chr + "000");
                    break;
                case 4:
                    cnvrtedData = string.Format("{0}", cnvrtedData + chr + "0000");
                    break;
                default:
                    break;
            }

            return cnvrtedData;
        }
        #endregion

        #region Get_Info

        /// <summary>
        /// Maps a positive status code to its Status text, and 0 or a negative code to an empty
        /// string. Codes taken from three bits stay within the table's eight entries.
        /// </summary>
        private string GetDescription(string primaryUnit, int nstatus)
        {
            string value = "";
            if (nstatus > 0)
                value = Status[nstatus];
            else 
                value = "";

            return value;

        }
        /// <summary>
        /// Returns RANGE when the max and min attributes carry different decimal places and the unit
        /// is not °C or °F, otherwise an empty string.
        /// </summary>
        private string RangeValue(byte byteMaxAttr, byte byteMinAttr, string primaryUnit)
        {
            string Description = "";
            // Example: a max attribute with 2 places and a min attribute with 1 place give RANGE
            // for VDC, but an empty string for °C.
            if ((!primaryUnit.Equals(UNITMEASURE[7])) && (!primaryUnit.Equals(UNITMEASURE[8])))
            {
                string binstring = Convert.ToString(byteMaxAttr, 2);
                int nMaxDecimalPlace = GetDecimalPlace(binstring);
                string binstring1 = Convert.ToString(byteMinAttr, 2);
                int nMinDecimalPlace = GetDecimalPlace(binstring1);
                if (nMinDecimalPlace != nMaxDecimalPlace)
                {
                    Description = "RANGE";
                }
                else
                    Description = "";
            }
            return Description;
        }


        #endregion
        #region convert2sComplement

        /// <summary>
        /// Returns the magnitude of a negative 16-bit value by inverting its bits and adding 1.
        /// Callers pass only values from 8000 to FFFF hex, whose binary form has exactly 16 digits,
        /// so the inversion covers the full word. For example, FF38 inverts to C7, which is 199,
        /// and adding 1 gives 200. A conversion error returns 0.
        /// </summary>
        private int Convert2sComplement(string hexvalue)
        {
            int ret = 0;

            try
            {
                int tmpHex = Convert.ToInt32(hexvalue, 16);
                string binary = Convert.ToString(tmpHex, 2);
                string newStr = "";
                for (int i = 0; i < binary.Length; i++)
                {
                    if (binary[i] == '0')
                    {
                        newStr = newStr + "1";
                    }
                    else if (binary[i] == '1')
                    {
                        newStr = newStr + "0";
                    }

                }

                // get the one way complement
                Int32 temp1 = Convert.ToInt32(newStr, 2);

                // add a binary one
                ret = temp1 + 1;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }


        #endregion

        /// <summary>
        /// Status is the attribute's top three bits, the value shifted right by 5: binary strings
        /// of 6, 7 or 8 digits supply 1, 2 or 3 leading bits. Shorter strings leave nStatus as the
        /// caller set it. Magnitude comes from a three-bit slice whose position depends on the
        /// string length, and errors are swallowed.
        /// </summary>
        private void GetStatus(string binaryValye, ref int nmagnetude, ref int nStatus)
        {
            try
            {
                if (binaryValye.Length == 3)
                {
                    string binaryvalue = binaryValye.Substring(0, 1);
                    nmagnetude = Convert.ToInt32(binaryvalue, 2);
                }
                else if (binaryValye.Length == 4)
                {
                    string binaryvalue = binaryValye.Substring(0, 2);
                    nmagnetude = Convert.ToInt32(binaryvalue, 2);
                }
                else if (binaryValye.Length == 5)
                {
                    string binaryvalue = binaryValye.Substring(0, 3);
                    nmagnetude = Convert.ToInt32(binaryvalue, 2);
                }
                else if (binaryValye.Length > 5)
                {
                    string binaryvalue = binaryValye.Substring(binaryValye.Length - 4, 3);
                    nmagnetude = Convert.ToInt32(binaryvalue, 2);
                }


                if (binaryValye.Length == 6)
                {
                    string binaryvalue = binaryValye.Substring(0, 1);
                    nStatus = Convert.ToInt32(binaryvalue, 2);
                }
                else if (binaryValye.Length == 7)
                {
                    string binaryvalue = binaryValye.Substring(0, 2);
                    nStatus = Convert.ToInt32(binaryvalue, 2);
                }
                else if (binaryValye.Length >= 8)
                {
                    string binaryvalue = binaryValye.Substring(0, 3);
                    nStatus = Convert.ToInt32(binaryvalue, 2);
                }
            }
            catch (Exception ex)
            { }
        }



        /// <summary>
        /// Returns the low two bits of the attribute, 0 to 3. For example, 101 ends in 01, giving
        /// 1, and 0 gives 0.
        /// </summary>
        private int GetDecimalPlace(string binaryValye)
        {
            int returnvalue = 0;
            if (binaryValye.Length == 1)
            {
                string binaryvalue = binaryValye.Substring(0, 1);
                returnvalue = Convert.ToInt32(binaryvalue, 2);
            }
            else if (binaryValye.Length == 2)
            {
                string binaryvalue = binaryValye.Substring(0, 2);
                returnvalue = Convert.ToInt32(binaryvalue, 2);
            }
            else if (binaryValye.Length > 2)
            {
                string binaryvalue = binaryValye.Substring(binaryValye.Length - 2);
                returnvalue = Convert.ToInt32(binaryvalue, 2);
            }

            return returnvalue;
        }
        #region convert MSB to LSB

        /// <summary>
        /// Reverses the order of two-character byte pairs, turning little-endian hex into the
        /// big-endian text that Convert expects, so 78563412 becomes 12345678. An odd trailing
        /// character throws and is dropped, and empty input gives 0 so that later conversions still
        /// succeed.
        /// </summary>
        private string MSBTOLSB(string MSB)
        {
            string retVal = "";
            List<string> list = new List<string>();
            try
            {
                for (int i = 0; i < MSB.Length; i = i + 2)
                {
                    string str = MSB.Substring(i, 2);
                    list.Add(str);
                }
            }
            catch (Exception ex)
            {
            }

            for (int i = list.Count() - 1; i >= 0; i--)
            {
                retVal = retVal + list[i];
            }
            if (retVal.Length == 0)
                retVal = "0";

            return retVal;
        }

        #endregion

        /// <summary>
        /// Scales a raw reading down by 10 to the power decimalPlace, so 1234 with 2 places gives
        /// 12.34. Place counts of 0 or outside 1 to 3 leave the value unscaled.
        /// </summary>
        private double CovertToDecimalValue(int value, int decimalPlace)
        {
            double retValue = value;
            if (decimalPlace == 0)
            {

            }
            else if (decimalPlace == 1)
            {
                retValue = value / 10.0;
            }
            else if (decimalPlace == 2)
            {
                retValue = value / 100.0;
            }
            else if (decimalPlace == 3)
            {
                retValue = value / 1000.0;
            }
            return retValue;
        }
        #region Timer Fuuctions
        /// <summary>
        /// Turns a seconds offset into a date-time by adding it to dateTime, which every caller
        /// passes as the Unix epoch. If the sum falls before the threshold in the comparison, the
        /// offset is applied to a later fixed base instead, so small offsets are read relative to
        /// that base. The returned hr, min and sec are the resulting time of day.
        /// </summary>
        private void ConvertTohms(UInt32 time, ref DateTime dateTime, ref UInt32 hr, ref UInt32 min, ref UInt32 sec)
        {

            UInt32 months = (time / 2629743);
            UInt32 t1 = (time / 31556926);
            UInt32 t2 = months - (t1 * 12);
            UInt32 year_rem_seconds = time - ((t2 * 2629743) + (t1 * 31556926));
            UInt32 t3 = (year_rem_seconds) / (86400);                    // quotient is days
            UInt32 days = (time / (86400));
            UInt32 remSeconds = (time - (days * 86400));
            hr = (time / 3600) - (days * 24);
            min = (time / 60) - (days * 24 * 60) - (hr * 60);
            sec = (time % 60);
            dateTime = dateTime.AddSeconds(time);
            // DateTime ticks are 100-nanosecond units, so subtracting the epoch's ticks and
            // dividing by ten million gives whole seconds since the Unix epoch.
            long udate = (dateTime.Ticks - 621355968000000000) / 10000000;
            if (udate < 1325419200) // 2012-01-01
            {
                dateTime = new DateTime(2012, 1, 1);
                dateTime = dateTime.AddSeconds(time);
                hr = (UInt32)dateTime.Hour;
                min = (UInt32)dateTime.Minute;
                sec = (UInt32)dateTime.Second;
            }
            else
            {
                hr = (UInt32)dateTime.Hour;
                min = (UInt32)dateTime.Minute;
                sec = (UInt32)dateTime.Second;
            }


        }

        /// <summary>
        /// Splits a duration into total hours, minutes and seconds with no date involved: 90 gives
        /// 0, 1 and 30, and 3661 gives 1, 1 and 1. It is used for the interval cell.
        /// </summary>
        private void ConvertTohms(UInt32 time, ref UInt32 hr, ref UInt32 min, ref UInt32 sec)
        {
            UInt32 months = (time / 2629743);
            UInt32 t1 = (time / 31556926);
            UInt32 t2 = months - (t1 * 12);
            UInt32 year_rem_seconds = time - ((t2 * 2629743) + (t1 * 31556926));
            UInt32 t3 = (year_rem_seconds) / (86400);                    // quotient is days
            UInt32 days = (time / (86400));
            UInt32 remSeconds = (time - (days * 86400));
            hr = (time / 3600);
            min = (time / 60) - (days * 24 * 60) - (hr * 60);
            sec = (time % 60);
        }
        #endregion
        #endregion

        #region VARIABLE
        /// <summary>
        /// Separators start with fixed values and are replaced by setLocale at each parse;
        /// comaSeparator, the culture's list separator, joins the report cells.
        /// </summary>
        private string comaSeparator = ",";
        private string DecimalSeparator = ".";
        private string dateSeparator = "/";
        private string TimeSeparator = ":";
        /// <summary>
        /// Set by ParseBlkdata when a log's row count differs from its header or the parse throws;
        /// it is read through CheckDataLoss.
        /// </summary>
        private Boolean NotifyDataLoss;

        /// <summary>
        /// Tokens that setLocale looks for, ignoring case, in the culture's short date pattern, in
        /// month, day, year order.
        /// </summary>
        private string[] dateFormat= {"MM", 
                    "dd", 
                    "yyyy" };
        /// <summary>
        /// Tokens that setLocale looks for in the culture's long time pattern, in hour, minute,
        /// second order.
        /// </summary>
        private string[] HRMINFormat = {"HH", 
                    "mm", 
                    "ss" };
        /// <summary>
        /// Time order used by FormatTime; it stays HHMMSS when setLocale finds no listed
        /// combination.
        /// </summary>
        FDayTimeFormat TimeFormat = FDayTimeFormat.HHMMSS;

        /// <summary>
        /// Set by SetFileName; filePath ends with the dated subfolder and a backslash.
        /// </summary>
        string filePath = "";
        string fileName = "";

        /// <summary>
        /// Cells of the report's first line, split from the comma-separated device string.
        /// </summary>
        string firmwareVersion = "";
        string deviceType = "";
        string DeviceName = "";


        /// <summary>
        /// Indexed by the unit byte of the status header; entries 7 and 8 are the temperature units
        /// that RangeValue excludes. Some entries carry leading spaces, but
        /// ParseBulkLogStatusHeader trims the chosen unit.
        /// </summary>
        private string[] UNITMEASURE  = {"None","VAC", //1
                            "VDC","AAC","ADC","Hz","%RH","°C",  //7
                            "°F","DegreesRankine","Kelvin",     //10
                            "Ohms","Siemens","%Duty","Seconds", //14
                            "Farads", "dB","dBm","Watts",       //18
                            "Joule","Henry","psi","metersHg", //22
                            "inches Hg","feet Water","" +
                            " meters Water","inches Water",  //26    
                            " inches Water at 60F","bar","Pascals", //29
                            "g/cm_squared"};
        /// <summary>
        /// Indexed by the magnitude bits from GetStatus to build the scale text.
        /// </summary>
        private string[] Magnetude = {"no scaling", 
                            " giga (G)", 
                            " mega (M)",
                            "kilo (K)", 
                            " milli (m)", 
                            "micro (Î¼)", 
                            "nano (n)", 
                            " pico (p)"};
        /// <summary>
        /// Indexed by the three status bits; codes 1 to 4 are the ones the parser branches on, and
        /// GetDescription returns an empty string for code 0 instead of this table's entry.
        /// </summary>
        private string[] Status = { " Normal", //0
                          " Invalid", //1
                          " OPEN",      //2
                          "  OL",      //3
                          " −OL",     //4
                          "future use", "future use", "future use" 
                        };




        /// <summary>
        /// A struct passed by reference, so changes made in ParseBulkLogDetailRecord reach
        /// ParseBlkdata's variables. InavlidFlag holds codes 100, 102, 103, 104 and 500 for max and
        /// min, 0, 2, 3 and 5 for the average, and the raw status for the last reading.
        /// TimeOfReading is the offset of the special reading that set the flag.
        /// </summary>
        private struct minMaxAvgStatusInfo
        {
            public double value;
            public int status;
            public UInt32 TimeOfReading;
            public int InavlidFlag;
            public int DecimalPlace;
        }
        #endregion
    }
}
