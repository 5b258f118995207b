// DongleDiscovery imports System.Windows, which holds nothing it uses; outside WPF the namespace
// has to be declared for that import to compile.
namespace System.Windows
{
}
