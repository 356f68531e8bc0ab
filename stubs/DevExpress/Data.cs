// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.Data): the row-deleting event arguments
// this site's pages use. Written from the pages' calls, not from DevExpress's code.
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.Web.Data
{
    /// <summary>RowDeleting: Keys holds KeyFieldName → key; set Cancel to stop the data source delete.</summary>
    public class ASPxDataDeletingEventArgs : CancelEventArgs
    {
        public ASPxDataDeletingEventArgs(OrderedDictionary keys, OrderedDictionary values) { Keys = keys; Values = values; }
        public OrderedDictionary Keys { get; private set; }
        public OrderedDictionary Values { get; private set; }
    }
    public delegate void ASPxDataDeletingEventHandler(object sender, ASPxDataDeletingEventArgs e);
}
