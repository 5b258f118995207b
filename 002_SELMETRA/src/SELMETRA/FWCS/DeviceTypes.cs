/*
 * Shared enums and value types describe what devices report and how commands are acknowledged.
 * DeviceData bundles a response kind, identifiers, live meter readings, status and a command
 * acknowledgement in one value. LiveDataFormat and DeviceStatusFormat nest inside it. Every type
 * here is an enum or a struct, so assignments copy them. For several enums the zero value is a
 * meaningful member, which matters for struct fields that are never set.
 */
using ARGENTA_Utilities.Config;
using SELMETRA.FWCS;
using System;
namespace SELMETRA.FWCS
{
    public enum FirmwareEnum
    {
        Idle,
        ErasingFlash,
        ProgrammingFlash,
        Verifyinprogress,
        Verifypassed,
        Verifyfailed,
        /// <summary>
        /// Members before this one are numbered 0 to 5. Unknown jumps to 10, so casting 6 to 9
        /// gives values with no name.
        /// </summary>
        Unknown = 10
    }
    public enum BatteryState
    {
        Good,
        Low,
        LockDown,
        NoBattery,
        ExternalPower,
    }
    /// <summary>
    /// UnDefined is 5. Device sets it explicitly as the starting state.
    /// </summary>
    public enum LoggingState
    {
        Idle,
        Logging,
        NotSupported,
        NotMatchted,
        DownLoading,
        UnDefined,
    }
    public enum LiveDataEnum
    {
        LIVEDATA_UNIT_AC = 0,
        LIVEDATA_UNIT_DC,
        LIVEDATA_BOLT,
        LIVEDATA_NO_BOLT,
        LIVEDATA_INRUSH,
        LIVEDATA_NO_INRUSH,
        LIVEDATA_NONE,
        LIVEDATA_VALID_PACKAGE,
        LIVEDATA_INVALID_PACKAGE,
    };
    /// <summary>
    /// SELMETRA3000 is 0, so an unset field of this type reads as SELMETRA3000, not
    /// DEVICE_TYPE_UNKNOWN.
    /// </summary>
    public enum DeviceModuleType
    {
        SELMETRA3000 = 0,
        FLUKET3000,
        FLUKEV3000,
        FLUKEA3000,
        FLUKEI3000,
        DEVICE_TYPE2,
        DEVICE_TYPE_UNKNOWN,
        DEVICE_TYPE_KNOWN,
        DEVICE_TYPE_INPROGRESS,
    };
    public struct AckResonse
    {
        public string deviceid;
        public DeviceCommandAck responseStatus;
        public string CMD;
    }
    /// <summary>
    /// Copying this struct copies only the array references, so both copies share the same data and
    /// rawData contents.
    /// </summary>
    public struct DeviceRawData
    {
        public int numberOfBytes;
        public byte[] data;
        public DateTime dt;
        public char[] rawData;
    }
    public struct ErrorInfo
    {
        public ErrorCode errCode;
        public string Errmsg;
        public int DongleID;
        public bool showHide;
        public int msgIndx;
    }
    public struct BulkDataTransferHeader
    {
        public int Record_Type;
        public int Major_Rev, Minor_Rev;
        public int Bytes_to_follow;
    };
    public struct LoggingDetailRecord
    {
        public int RecordType;
        public int AvgAttributs;
        public int MaxAttrib;
        public int MinAttrib;
        public int AvgReading;
        public int MaxReading;
        public int MinReading;
        public int TimeMax;
        public int TimeMin;
    };
    /// <summary>
    /// The fields have no access modifier, so they are private to this struct.
    /// </summary>
    public struct BulkDatatFormat
    {
        BulkDataTransferHeader bulkTransferHeader;
        LoggingHeaderRecord loggingHeaderRecord;
        LoggingDetailRecord loggingDetailRecords;
        string deviceID;
        bool blnFirstPacketWithHeader;
    };
    /// <summary>
    /// As a struct it is copied on every assignment, including when it is read from
    /// Device.DeviceStatus.
    /// </summary>
    public struct DeviceStatusFormat
    {
        public int FirstByteTBD;
        public int powerBatteryLevel;
        public BatteryState PowerState;
        public FirmwareEnum Firmwarestate;
        public LoggingState Loggingstate;
        public uint LogTotal;
        public uint logUsed;
        public uint logInterval;
        public uint logduration;
    }
    public struct LiveDataFormat
    {
        public string Meterstyle;
        public string deviceMeterReading;
        public string unitMultiplyer;
        public string Unit;
        public LiveDataEnum acOrdc;
        public LiveDataEnum bolt;
        public LiveDataEnum InRush;
        public LiveDataEnum IsValidDataPackage;
    }    
    /// <summary>
    /// ERR_NO_ERROR is 8, not 0. An ErrorInfo whose errCode is never set reads as
    /// ERR_CMD_PORT_OPEN_FAILED.
    /// </summary>
    public enum ErrorCode
    {
        ERR_CMD_PORT_OPEN_FAILED = 0,
        ERR_CMD_PCMODE_FAILED,
        ERR_CMD_POWERON_FAILED,
        ERR_CMD_DONGLE_ID_FAILED,
        ERR_CMD_DONGLE_ID_NOTMATCHED,
        ERR_CMD_DONGLE_REMOVED,
        ERR_CMD_DONGLE_RFDOG,
        ERR_CMD_MSG_DEVICEUPGRADE,
        ERR_NO_ERROR,
    };
    /// <summary>
    /// The zero value is RESPONSE_MASTERPOWERON, so a DeviceData whose ResponseType is left unset
    /// looks like a master power-on response.
    /// </summary>
    public enum DeviceResponse
    {
        RESPONSE_MASTERPOWERON,
        RESPONSE_DEVICEDISCOVERY_START,
        RESPONSE_DEVICEDISCOVERY_COMPLETED,
        RESPONSE_SLAVE_LOST,
        RESPONSE_LIVEDATA,
        RESPONSE_DEVICE_SERIALID,
        RESPONSE_BULKDATA,
        RESPONSE_ATTENTION,
        RESPONSE_DEVICE_TYPE,
        RESPONSE_SETTIME,
        RESPONSE_SETLOGRATE,
        RESPONSE_SETDATE,
        RESPONSE_SETDEVICEID,
        RESPONSE_RADIO_VERSION,
        RESPONSE_SLAVE_RADIO_VERSION,
        RESPONSE_NEW_DEVICE,
        RESPONSE_DEVICE_ID,
        RESPONSE_DEVICE_NAME,
        RESPONSE_DEVICE_STATUS,
        RESPONSE_DEVICE_CMD_ACK,
        RESPONSE_DEVICE_CMD_CR_ACK,
        RESPONSE_DEVICE_CMD_RFDOG,
        RESPONSE_TERMINATE_BULKDATA,
        RESPONSE_UNKNOWN,
        RESPONSE_RADIO_NEXTFRAGMENT,
        RESPONSE_RADIO_UPDATEDONE,
        RESPONSE_PCADAPTER_ID,
        RESPONSE_PCADAPTER_RADIO_VERSION,
        RESPONSE_TERMINATE_BULKDATA_DEVICELOST
    };
    public enum LoggingStatus
    {
        LOGGING_OFF,
        LOGGING_ON,
    };
    public enum LanguageIDs
    {
        ENGLISH,
        CHINESE
    }
    /// <summary>
    /// Left at its default, this struct reports isValidResponse false, CMDAck OK and null strings.
    /// </summary>
    public struct DeviceData
    {
        public DeviceResponse ResponseType;
        public string serialNumber;
        public string deviceID;
        public int dongleID;
        public bool isValidResponse;
        public LiveDataFormat MeterData;
        public DeviceStatusFormat deviceStatus;
        public byte numberOfDevice;
        public bool newDevice;
        public string DiagnosticData;
        public DeviceCommandAck CMDAck;
        public int blnIsBulkData;
        public string bulkDataPacket;
        public bool HideinStatus;
    } ;
    public struct LoggingHeaderRecord
    {
        public int RecordType;
        public int PrimaryUnits;
        public int SecondUnits;
        public int Featureflags;
        public int IntervalTime;
        public int StartTime;
        public int EndTime;
        public int DetailByteCount;
    } ;
    /// <summary>
    /// dongleID is text here, while Device.DongleID and DeviceData.dongleID are integers, so moving
    /// between them needs a conversion.
    /// </summary>
    public struct DeviceInfo
    {
        public string serialNumber;
        public string deviceName;
        public bool pairedStatus;
        public string dongleID;
        public string devicesequenceNo;
        public DeviceModuleType DeviceType;
        public DeviceStatusFormat deviceStatus;        
    };
    public enum SlaveData
    {
        MEASUREMENT_DATA = 0,
        USER_STRING = 1,
        TIME = 2,
        STATUS =3,
        DEVICE_ID =4
    };
    public struct DeviceCmdArg
    {
        public string deviceid;
        public int CmdID;
    };
    /// <summary>
    /// Values are 0, 1 and then 5 for RESPONSE_NOTVALID.
    /// </summary>
    public enum ResponseStatus
    {
        RESPONSE_SUCCESS,
        RESPONSE_PENDING,
        RESPONSE_NOTVALID = 5,
    };
    /// <summary>
    /// OK is 0, so an AckResonse or DeviceData built without setting the acknowledgement reads as
    /// OK.
    /// </summary>
    public enum DeviceCommandAck
    {
        OK,
        SYNTAX_ERR,
        EXECUTION_ERR,
        SYNC_ERR,
        ValidCMD,
        COM_ERR,
        TEST_FAIL_ERR,
        ASSERT_ERR,
        InvalidCMD,
        SPECIFIC_ERR,
        BadCMD,
        RESPONSE_NOT_RECEIVED,
        DEVICE_DISCONNECTED,
        DEVICE_DATA_NOTSAVED,
        INVALID_F3U_FILE,
        
    };

}
