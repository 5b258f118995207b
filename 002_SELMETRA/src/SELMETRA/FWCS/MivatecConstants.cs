namespace SELMETRA.FWCS
{
    /// <summary>
    /// Settings shared by the windows and the device code for the whole run.
    /// </summary>
    public static class MivatecConstants
    {
        /// <summary>
        /// Index of the adapter whose devices the main window shows, 0 or 1.
        /// </summary>
        public static int activeDongleID = 0;
        /// <summary>
        /// Set by a firmware-update dialog's Cancel; read after each dialog closes.
        /// </summary>
        public static bool UpgradeCancel = false;
        public static bool SimulateMode = false;
        /// <summary>
        /// Keeps the downloaded hex text beside the CSV file when true.
        /// </summary>
        public static bool GenerateRawData = false;
        public static string ImageSaveFolderpath = "";
        public static string downLoadFolderPath = "";
        public static string UpgradeFolderPath = "";
        public static string VERSION = "";
        /// <summary>
        /// One model string per DeviceModuleType value 0 to 4. A module whose serial-number reply
        /// contains an entry takes that entry's index as its type.
        /// </summary>
        public static string[] DEVICELIST = { "SW3000-DMM", "SW3000-T", "SW3000-V", "SW3000-A", "SW3000-I" };
    }
}
