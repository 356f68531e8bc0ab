// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.ASPxGridView): the grid as this site's
// pages use it. Written from the pages' calls, not from DevExpress's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Data;
using Script = DevExpress.Web.ASPxClasses.ClientScript;

namespace DevExpress.Web.ASPxGridView
{
    // ---- columns -------------------------------------------------------------------------------
    [ParseChildren(true)]
    public abstract class GridViewColumn
    {
        private bool visible = true;
        private int visibleIndex = -1;
        public string Name { get; set; }
        public virtual string Caption { get; set; }
        public bool Visible { get { return visible; } set { visible = value; } }
        public int VisibleIndex { get { return visibleIndex; } set { visibleIndex = value; } }
        public Unit Width { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
        public override string Caption { get { return string.IsNullOrEmpty(base.Caption) ? FieldName : base.Caption; } set { base.Caption = value; } }
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }

    /// <summary>Markup: &lt;dxwgv:GridViewCommandColumn ShowDeleteButton="True" /&gt;.</summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowDeleteButton { get; set; }
    }

    public class GridViewColumnCollection : CollectionBase
    {
        public GridViewColumn this[int index] { get { return (GridViewColumn)List[index]; } }
        /// <summary>By Name, FieldName or Caption.</summary>
        public GridViewColumn this[string name]
        {
            get
            {
                foreach (GridViewColumn c in List)
                    if (c.Name == name || (c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == name)) return c;
                foreach (GridViewColumn c in List) if (c.Caption == name) return c;
                return null;
            }
        }
        public void Add(GridViewColumn column) { List.Add(column); }
    }

    // ---- settings, templates -------------------------------------------------------------------
    public class ASPxGridViewSettings { public bool ShowFilterRow { get; set; } }
    public class ASPxGridViewText { public ASPxGridViewText() { EmptyDataRow = "No data to display"; } public string EmptyDataRow { get; set; } }
    public class GridViewStyles
    {
        private readonly Style emptyDataRow = new Style();
        public Style EmptyDataRow { get { return emptyDataRow; } }
    }

    /// <summary>Holds the edit form built from Templates.EditForm (Bind() values are read back from it).</summary>
    public class GridViewEditFormTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        public GridViewEditFormTemplateContainer(ASPxGridView grid) { Grid = grid; }
        public ASPxGridView Grid { get; private set; }
        public object DataItem { get { return null; } }
        public int DataItemIndex { get { return -1; } }
        public int DisplayIndex { get { return -1; } }
        public int VisibleIndex { get { return -1; } }
    }

    [ParseChildren(true)]
    public class GridViewTemplates
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(GridViewEditFormTemplateContainer), BindingDirection.TwoWay)]
        public ITemplate EditForm { get; set; }
    }

    // ---- events --------------------------------------------------------------------------------
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public class ASPxGridViewClientJSPropertiesEventArgs : CustomJSPropertiesEventArgs
    {
        public ASPxGridViewClientJSPropertiesEventArgs() { }
        public ASPxGridViewClientJSPropertiesEventArgs(Dictionary<string, object> properties) : base(properties) { }
    }
    public delegate void ASPxGridViewClientJSPropertiesEventHandler(object sender, ASPxGridViewClientJSPropertiesEventArgs e);

    /// <summary>
    /// The arguments carry no row data in this stub. DevExpress's row arguments give the row's
    /// type, visible index, key value and table row.
    /// </summary>
    public class ASPxGridViewTableRowEventArgs : EventArgs { }
    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    // ---- the grid ------------------------------------------------------------------------------
    /// <summary>
    /// An HTML table of its bound rows (kept in ViewState, so postbacks need no rebinding). Client
    /// methods post back: PerformCallback(arg) raises CustomCallback; the delete link raises
    /// RowDeleting, then deletes through DataSourceID's view; the edit form's Update inserts its
    /// Bind() values through that view.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : WebControl, IPostBackEventHandler, INamingContainer
    {
        private static readonly object EventCustomCallback = new object(), EventCustomJS = new object(),
            EventRowCreated = new object(), EventRowDeleting = new object();
        private readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        private readonly GridViewTemplates templates = new GridViewTemplates();
        private readonly ASPxGridViewSettings settings = new ASPxGridViewSettings();
        private readonly ASPxGridViewText settingsText = new ASPxGridViewText();
        private readonly GridViewStyles styles = new GridViewStyles();
        private readonly Dictionary<string, object> jsProperties = new Dictionary<string, object>();
        private string[] fields = new string[0];
        private string[] values = new string[0];   // rows × fields, flattened
        private TypeCode keyType = TypeCode.String;
        private bool boundThisRequest;
        private GridViewEditFormTemplateContainer editForm;

        public ASPxGridView() : base(HtmlTextWriterTag.Div) { }

        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewColumnCollection Columns { get { return columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewTemplates Templates { get { return templates; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ASPxGridViewSettings Settings { get { return settings; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public ASPxGridViewText SettingsText { get { return settingsText; } }
        [PersistenceMode(PersistenceMode.InnerProperty)] public GridViewStyles Styles { get { return styles; } }
        public Dictionary<string, object> JSProperties { get { return jsProperties; } }

        public object DataSource { get; set; }
        public string DataSourceID { get { return (string)ViewState["DSID"] ?? ""; } set { ViewState["DSID"] = value; } }
        public string KeyFieldName { get { return (string)ViewState["KFN"] ?? ""; } set { ViewState["KFN"] = value; } }
        public string ClientInstanceName { get { return (string)ViewState["CIN"]; } set { ViewState["CIN"] = value; } }
        /// <summary>
        /// FilterExpression is only kept in ViewState here and is never applied to the rows.
        /// DevExpress filters the grid's data by it.
        /// </summary>
        public string FilterExpression { get { return (string)ViewState["FE"] ?? ""; } set { ViewState["FE"] = value; } }
        public bool IsNewRowEditing { get { return (bool?)ViewState["NR"] ?? false; } private set { ViewState["NR"] = value; } }
        public int VisibleRowCount { get { return fields.Length == 0 ? 0 : values.Length / fields.Length; } }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback { add { Events.AddHandler(EventCustomCallback, value); } remove { Events.RemoveHandler(EventCustomCallback, value); } }
        public event ASPxGridViewClientJSPropertiesEventHandler CustomJSProperties { add { Events.AddHandler(EventCustomJS, value); } remove { Events.RemoveHandler(EventCustomJS, value); } }
        public event ASPxGridViewTableRowEventHandler HtmlRowCreated { add { Events.AddHandler(EventRowCreated, value); } remove { Events.RemoveHandler(EventRowCreated, value); } }
        public event ASPxDataDeletingEventHandler RowDeleting { add { Events.AddHandler(EventRowDeleting, value); } remove { Events.RemoveHandler(EventRowDeleting, value); } }
        protected virtual void OnCustomCallback(ASPxGridViewCustomCallbackEventArgs e) { var h = (ASPxGridViewCustomCallbackEventHandler)Events[EventCustomCallback]; if (h != null) h(this, e); }
        protected virtual void OnCustomJSProperties(ASPxGridViewClientJSPropertiesEventArgs e) { var h = (ASPxGridViewClientJSPropertiesEventHandler)Events[EventCustomJS]; if (h != null) h(this, e); }
        protected virtual void OnHtmlRowCreated(ASPxGridViewTableRowEventArgs e) { var h = (ASPxGridViewTableRowEventHandler)Events[EventRowCreated]; if (h != null) h(this, e); }
        protected virtual void OnRowDeleting(ASPxDataDeletingEventArgs e) { var h = (ASPxDataDeletingEventHandler)Events[EventRowDeleting]; if (h != null) h(this, e); }

        public void ClearSort() { /* the stand-in does not sort */ }

        // ---- data ----
        private IDataSource FindDataSource()
        {
            for (Control c = NamingContainer; c != null; c = c.NamingContainer)
            {
                var ds = c.FindControl(DataSourceID) as IDataSource;
                if (ds != null) return ds;
            }
            throw new HttpException("ASPxGridView '" + ID + "': data source '" + DataSourceID + "' not found.");
        }
        private DataSourceView View { get { return DataSourceID.Length == 0 ? null : FindDataSource().GetView(""); } }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);   // binds <%# %> in the grid's own attributes; the edit form is not data-bound
            IEnumerable data = null;
            if (DataSourceID.Length > 0) View.Select(DataSourceSelectArguments.Empty, d => data = d);
            else
            {
                object ds = DataSource;
                if (ds is DataSet) ds = ((DataSet)ds).Tables.Count == 0 ? null : ((DataSet)ds).Tables[0];
                if (ds is DataTable) ds = ((DataTable)ds).DefaultView;
                if (ds is IListSource) ds = ((IListSource)ds).GetList();
                data = ds as IEnumerable;
            }
            PropertyDescriptorCollection props = null;
            var rows = new List<object>();
            if (data != null)
            {
                foreach (object item in data) rows.Add(item);
                if (data is ITypedList) props = ((ITypedList)data).GetItemProperties(null);
                else if (rows.Count > 0) props = TypeDescriptor.GetProperties(rows[0]);
            }
            fields = props == null ? new string[0] : props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            values = new string[rows.Count * fields.Length];
            keyType = TypeCode.String;
            int k = FieldIndex(KeyFieldName);
            for (int r = 0; r < rows.Count; r++)
                for (int f = 0; f < fields.Length; f++)
                {
                    object v = props[f].GetValue(rows[r]);
                    values[r * fields.Length + f] = v == null || v is DBNull ? "" : Convert.ToString(v, CultureInfo.CurrentCulture);
                    if (f == k && v != null && !(v is DBNull)) keyType = Type.GetTypeCode(v.GetType());
                }
            boundThisRequest = true;
        }

        private int FieldIndex(string name)
        {
            for (int i = 0; i < fields.Length; i++) if (string.Equals(fields[i], name, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
        private string Cell(int row, string field) { int f = FieldIndex(field); return f < 0 ? "" : values[row * fields.Length + f]; }
        private object KeyOf(string keyText)
        {
            if (keyType == TypeCode.String || keyType == TypeCode.Object || keyText.Length == 0) return keyText;
            try { return Convert.ChangeType(keyText, keyType, CultureInfo.CurrentCulture); } catch { return keyText; }
        }

        private List<GridViewColumn> VisibleColumns()
        {
            if (columns.Count == 0)
                return fields.Select(f => (GridViewColumn)new GridViewDataTextColumn { FieldName = f }).ToList();
            var all = columns.Cast<GridViewColumn>().ToList();
            return all.Where(c => c.Visible).OrderBy(c => c.VisibleIndex >= 0 ? c.VisibleIndex : all.IndexOf(c)).ToList();
        }

        /// <summary>Visible data columns' captions and the bound rows' texts (for the exporter).</summary>
        internal void GetExportData(out string[] captions, out List<string[]> rows)
        {
            if (!boundThisRequest && DataSourceID.Length > 0 && fields.Length == 0) DataBind();
            var cols = VisibleColumns().OfType<GridViewDataColumn>().ToList();
            captions = cols.Select(c => c.Caption ?? "").ToArray();
            rows = new List<string[]>();
            for (int r = 0; r < VisibleRowCount; r++) { int row = r; rows.Add(cols.Select(c => Cell(row, c.FieldName)).ToArray()); }
        }

        // ---- state ----
        protected override object SaveViewState()
        {
            ViewState["F"] = fields;
            ViewState["V"] = values;
            ViewState["KT"] = (int)keyType;
            ViewState["CV"] = new string(columns.Cast<GridViewColumn>().Select(c => c.Visible ? '1' : '0').ToArray());
            ViewState["SFR"] = settings.ShowFilterRow;
            return base.SaveViewState();
        }
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            fields = (string[])ViewState["F"] ?? new string[0];
            values = (string[])ViewState["V"] ?? new string[0];
            keyType = (TypeCode)((int?)ViewState["KT"] ?? (int)TypeCode.String);
            var cv = (string)ViewState["CV"];
            if (cv != null && cv.Length == columns.Count)
                for (int i = 0; i < cv.Length; i++) columns[i].Visible = cv[i] == '1';
            settings.ShowFilterRow = (bool?)ViewState["SFR"] ?? settings.ShowFilterRow;
            if (IsNewRowEditing && ChildControlsCreated && editForm == null) ChildControlsCreated = false;
        }

        // ---- edit form ----
        protected override void CreateChildControls()
        {
            Controls.Clear();
            editForm = null;
            if (IsNewRowEditing && templates.EditForm != null)
            {
                editForm = new GridViewEditFormTemplateContainer(this) { ID = "EF" };
                templates.EditForm.InstantiateIn(editForm);
                Controls.Add(editForm);
            }
        }
        public void AddNewRow()
        {
            IsNewRowEditing = true;
            ChildControlsCreated = false;
            EnsureChildControls();
        }
        public void CancelEdit()
        {
            IsNewRowEditing = false;
            ChildControlsCreated = false;
        }
        /// <summary>Inserts the edit form's Bind() values through the data source, then closes the form.</summary>
        public void UpdateEdit()
        {
            EnsureChildControls();
            // Only a new row is handled here, and it is inserted without a RowInserting event.
            // DevExpress also edits existing rows and raises RowInserting before an insert.
            if (!IsNewRowEditing || editForm == null) return;
            var bindable = templates.EditForm as IBindableTemplate;
            IOrderedDictionary newValues = bindable != null ? bindable.ExtractValues(editForm) : new OrderedDictionary();
            DataSourceView view = View;
            if (view != null) view.Insert(newValues, (n, ex) => ex == null);
            CancelEdit();
            if (view != null) DataBind();
        }
        public Control FindEditFormTemplateControl(string id)
        {
            EnsureChildControls();
            return editForm == null ? null : editForm.FindControl(id);
        }

        public void DeleteRowByKey(object key)
        {
            string keyText = Convert.ToString(key, CultureInfo.CurrentCulture);
            var keys = new OrderedDictionary();
            keys[KeyFieldName] = KeyOf(keyText);
            var old = new OrderedDictionary();
            int kf = FieldIndex(KeyFieldName);
            for (int r = 0; kf >= 0 && r < VisibleRowCount; r++)
                if (values[r * fields.Length + kf] == keyText)
                {
                    for (int f = 0; f < fields.Length; f++) old[fields[f]] = values[r * fields.Length + f];
                    break;
                }
            var e = new ASPxDataDeletingEventArgs(keys, old);
            OnRowDeleting(e);
            DataSourceView view = View;
            if (e.Cancel || view == null) return;
            view.Delete(keys, old, (n, ex) => ex == null);
            DataBind();
        }

        void IPostBackEventHandler.RaisePostBackEvent(string arg)
        {
            arg = arg ?? "";
            // CustomCallback comes from a full page postback here. DevExpress raises it from a
            // callback request that re-renders only the grid.
            if (arg.StartsWith("CB|", StringComparison.Ordinal)) OnCustomCallback(new ASPxGridViewCustomCallbackEventArgs(arg.Substring(3)));
            else if (arg.StartsWith("DEL|", StringComparison.Ordinal)) DeleteRowByKey(arg.Substring(4));
            else if (arg == "UPDATE") UpdateEdit();
            else if (arg == "CANCEL") CancelEdit();
        }

        // ---- rendering ----
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!boundThisRequest && DataSourceID.Length > 0 && !Page.IsPostBack) DataBind();
            Script.EnsurePostBack(this);
        }

        private string PostBackHref(string arg)
        {
            return HttpUtility.HtmlAttributeEncode("javascript:" + Script.PostBack(this, Script.Literal(arg)));
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            var cols = VisibleColumns();
            int n = Math.Max(cols.Count, 1);
            w.Write("<table id=\"" + ClientID + "_DXMainTable\" class=\"dxgvTable\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"border-collapse:collapse\">");
            if (cols.Count > 0) w.Write("<tr class=\"dxgvHeader\">");
            foreach (var c in cols)
                w.Write("<th" + (c.Width.IsEmpty ? "" : " style=\"width:" + c.Width + "\"") + ">" + HttpUtility.HtmlEncode(c.Caption ?? "") + "</th>");
            if (cols.Count > 0) w.Write("</tr>");
            // The filter row here only hides, in the browser, rows whose cell text does not
            // contain the typed text, ignoring case. DevExpress applies the filter row to the
            // grid's data on the server.
            if (settings.ShowFilterRow && cols.Count > 0)
            {
                w.Write("<tr class=\"dxgvFilterRow\">");
                for (int i = 0; i < cols.Count; i++)
                    w.Write(cols[i] is GridViewDataColumn ? "<td><input type=\"text\" data-col=\"" + i + "\" oninput=\"window[" +
                        HttpUtility.HtmlAttributeEncode(Script.Literal(Script.Name(this, ClientInstanceName))) + "].ApplyFilter()\" /></td>" : "<td></td>");
                w.Write("</tr>");
            }
            if (editForm != null)
            {
                w.Write("<tr class=\"dxgvEditFormRow\"><td colspan=\"" + n + "\">");
                editForm.RenderControl(w);
                w.Write("<div class=\"dxgvEditFormButtons\"><a href=\"" + PostBackHref("UPDATE") + "\">Update</a> <a href=\"" + PostBackHref("CANCEL") + "\">Cancel</a></div></td></tr>");
            }
            // Every bound row is written here, with no paging. DevExpress pages the rows, ten to a
            // page by default.
            for (int r = 0; r < VisibleRowCount; r++)
            {
                string key = Cell(r, KeyFieldName);
                OnHtmlRowCreated(new ASPxGridViewTableRowEventArgs());
                w.Write("<tr class=\"dxgvDataRow\" data-key=\"" + HttpUtility.HtmlAttributeEncode(key) + "\" data-index=\"" + r + "\">");
                foreach (var c in cols)
                {
                    w.Write("<td>");
                    var cmd = c as GridViewCommandColumn;
                    if (cmd != null && cmd.ShowDeleteButton)
                        w.Write("<a class=\"dxgvDelete\" href=\"" + PostBackHref("DEL|" + key) + "\">Delete</a>");
                    else if (c is GridViewDataColumn)
                        w.Write(HttpUtility.HtmlEncode(Cell(r, ((GridViewDataColumn)c).FieldName)));
                    w.Write("</td>");
                }
                w.Write("</tr>");
            }
            if (VisibleRowCount == 0)
            {
                var sw = new System.IO.StringWriter();
                var hw = new HtmlTextWriter(sw);
                styles.EmptyDataRow.AddAttributesToRender(hw);
                hw.RenderBeginTag(HtmlTextWriterTag.Td);
                hw.Write(HttpUtility.HtmlEncode(settingsText.EmptyDataRow ?? ""));
                hw.RenderEndTag();
                w.Write("<tr class=\"dxgvEmptyDataRow\">" + sw.ToString().Replace("<td", "<td colspan=\"" + n + "\"") + "</tr>");
            }
            w.Write("</table>");
            var e = new ASPxGridViewClientJSPropertiesEventArgs();
            OnCustomJSProperties(e);
            Script.Render(w, this, ClientInstanceName,
                "PerformCallback:function(a){" + Script.PostBack(this, "'CB|'+(a==null?'':a)") + ";}," +
                "rows:function(){return document.getElementById(id+'_DXMainTable').querySelectorAll('tr.dxgvDataRow');}," +
                "GetRowKey:function(i){var r=this.rows()[i];return r?r.getAttribute('data-key'):null;}," +
                "ApplyFilter:function(){var t=document.getElementById(id+'_DXMainTable'),f=t.querySelectorAll('tr.dxgvFilterRow input'),rs=this.rows();" +
                "for(var i=0;i<rs.length;i++){var ok=true;for(var j=0;j<f.length;j++){var v=f[j].value.toLowerCase(),c=rs[i].cells[+f[j].getAttribute('data-col')];" +
                "if(v&&c&&c.textContent.toLowerCase().indexOf(v)<0)ok=false;}rs[i].style.display=ok?'':'none';}}",
                jsProperties, e.Properties);
        }
    }
}
