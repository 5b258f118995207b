using System;
using System.Runtime.InteropServices;

namespace SELMETRA.FWCS
{
    /// <summary>
    /// Carries either a device reply or an error to the event subscribers.
    /// </summary>
    public class DataEventArgs : EventArgs
    {
        public DeviceData Data;
        public ErrorInfo ErrInfo;

        public DataEventArgs(DeviceData data)
        {
            Data = data;
        }

        public DataEventArgs(ErrorInfo errInfo)
        {
            ErrInfo = errInfo;
        }
    }

    /// <summary>
    /// Cooperative stop flags of the worker threads. The fields start at 0, so ABORT is not 0.
    /// </summary>
    public enum deviceThreadStatus
    {
        THREAD_ACTIVE = 0,
        THREAD_ABORT = 1
    }

    /// <summary>
    /// DeviceData.blnIsBulkData: 1 for a live reading, 2 for a bulk-data packet.
    /// </summary>
    public enum eBulkData
    {
        NO = 0,
        YES = 1,
        EXTEND = 2
    }

    public static class DeviceCommand
    {
        /// <summary>
        /// Ends every command; the replies are split on it too.
        /// </summary>
        public const string CR = "\r";
    }

    /// <summary>
    /// Keeps the PC awake during a download. Only on Windows: elsewhere the call throws and the
    /// caller catches it.
    /// </summary>
    public static class Hibernation
    {
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_AWAYMODE_REQUIRED = 0x00000040;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern uint SetThreadExecutionState(uint esFlags);
    }

    /// <summary>
    /// Why a meter is reported disconnected to the live view and the configuration window.
    /// DONGLE (the adapter was removed) closes the whole view.
    /// </summary>
    public static class EventReasons
    {
        public const int NONE = 0;
        public const int DONGLE = 777;
    }

    /// <summary>
    /// The reply codes of the adapter. Each index is the parser's case number or, for Ack, the
    /// DeviceCommandAck value.
    /// </summary>
    public static class deviceResponseCode
    {
        /// <summary>
        /// Who sent a reply: ME (a module through the radio), SE, RE (the adapter's radio), SS and
        /// CR (the echo of a command).
        /// </summary>
        public static readonly string[] ResponseFrom = { "ME", "SE", "RE", "SS", "CR" };
        /// <summary>
        /// discovery start, discovery completed, attention, reply, bulk data, module lost, next
        /// radio fragment, radio update done ("ME:P:1" when the radio image passed its check).
        /// </summary>
        public static readonly string[] MEResponseStr = { "DS", "DC", "AT", "R", "BD", "SL", "N", "P" };
        /// <summary>
        /// Index 3 is the adapter's radio-version reply ("RE:V:PH...").
        /// </summary>
        public static readonly string[] REResponseStr = { "A", "B", "C", "V" };
        public static readonly string[] Ack =
        {
            "OK", "SYNTAX", "EXEC", "SYNC", "VALID", "COM", "TEST", "ASSERT",
            "INVALID", "SPECIFIC", "BAD", "NORESP", "DISCON", "NOTSAVED", "BADFILE"
        };
    }
}
