// Classes the pages only create; they hold nothing.
namespace BusinessLogicLayer
{
    public class ExcelFile { }
    public class TransctionDescription { }
}

namespace ExportCSV.Classes
{
    public class ClsSQLCSV { }
}
