using SELMETRA.Cyretro;
using ARGENTA_Utilities.Config;

namespace SELMETRA.FWCS
{
}
