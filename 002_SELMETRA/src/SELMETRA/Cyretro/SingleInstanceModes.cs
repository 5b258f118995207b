/*
 * Defines the enum that selects how single-instance behaviour applies.
 */
using ARGENTA_Utilities.Config;

namespace SELMETRA.Cyretro
{
    public enum SingleInstanceModes
    {
        /// <summary>
        /// Zero, so an unassigned field of this type reads as NotInited.
        /// </summary>
        NotInited = 0,
        ForEveryUser = 1
    }

    
}
