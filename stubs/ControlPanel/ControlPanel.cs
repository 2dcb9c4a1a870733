// Stand-in for the maker's Control Panel library, which says for which modules an add-on is
// enabled. It answers from the active company's list of enabled add-ons (ControlPanelAddon rows).
using System.Linq;
using Sage.ObjectStore;

namespace Drareno
{
    public enum ModuleType { SalesOrderProcessing, Commercials }
}

namespace Drareno.ControlPanel
{
    public static class ModuleName2
    {
        public const string DRADARIO01 = "DRADARIO01";
    }

    public static class AddonHelper
    {
        public static bool IsEnabled(string name, ModuleType module) =>
            CompanyData.Active != null && CompanyData.Active.Rows("ControlPanelAddon").Any(row =>
                (string)row.Attribute("Name") == name && (string)row.Attribute("Module") == module.ToString());
    }
}
