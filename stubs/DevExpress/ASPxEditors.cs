// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.ASPxEditors): the text box, date edit
// and combo box as this site's pages use them. Written from the pages' calls, not from DevExpress's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using Script = DevExpress.Web.ASPxClasses.ClientScript;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>Shared part of ASPxTextBox and ASPxDateEdit: an &lt;input type=text&gt;.</summary>
    public abstract class ASPxTextEditBase : TextBox
    {
        /// <summary>False renders the input disabled; its Text then keeps its ViewState value (a disabled input is not posted).</summary>
        public bool ClientEnabled { get { return (bool?)ViewState["CE"] ?? true; } set { ViewState["CE"] = value; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Script.EnsurePostBack(this);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!ClientEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }
    }

    public class ASPxTextBox : ASPxTextEditBase
    {
        public object Value { get { return Text.Length == 0 ? null : Text; } set { Text = value == null ? "" : value.ToString(); } }
    }

    public enum EditFormat { Date, DateTime, Time, Custom }

    /// <summary>Date entry box: Text is the date in EditFormatString (default dd-MM-yyyy); Value is a DateTime or null.</summary>
    public class ASPxDateEdit : ASPxTextEditBase
    {
        private static readonly object EventDateChanged = new object();
        public ASPxDateEdit() { TextChanged += delegate (object s, EventArgs e) { OnDateChanged(e); }; }

        public string EditFormatString
        {
            get { var f = (string)ViewState["EFS"]; return string.IsNullOrEmpty(f) ? "dd-MM-yyyy" : f; }
            set { DateTime? d = Parse(base.Text); ViewState["EFS"] = value; if (d.HasValue) base.Text = Format(d.Value); }
        }
        public EditFormat EditFormat { get { return (EditFormat?)ViewState["EF"] ?? EditFormat.Date; } set { ViewState["EF"] = value; } }
        public DateTime MinDate { get { return (DateTime?)ViewState["Min"] ?? DateTime.MinValue; } set { ViewState["Min"] = value; } }

        private string Format(DateTime d) { return d.ToString(EditFormatString, CultureInfo.InvariantCulture); }
        private DateTime? Parse(string s)
        {
            DateTime d;
            if (string.IsNullOrEmpty(s)) return null;
            if (DateTime.TryParseExact(s.Trim(), EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            if (DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return null;
        }

        /// <summary>Set with a DateTime, a date string, or null/"" for no date.</summary>
        public object Value
        {
            get { DateTime? d = Parse(Text); return d.HasValue ? (object)d.Value : null; }
            set
            {
                if (value == null || value is DBNull || (value is string && ((string)value).Trim().Length == 0)) Text = "";
                else if (value is DateTime) Text = Format((DateTime)value);
                else { DateTime? d = Parse(value.ToString()); Text = d.HasValue ? Format(d.Value) : ""; }
            }
        }
        public DateTime Date
        {
            get { object v = Value; return v == null ? DateTime.MinValue : (DateTime)v; }
            set { Value = value; }
        }

        public event EventHandler DateChanged
        {
            add { Events.AddHandler(EventDateChanged, value); }
            remove { Events.RemoveHandler(EventDateChanged, value); }
        }
        protected virtual void OnDateChanged(EventArgs e)
        {
            var h = (EventHandler)Events[EventDateChanged];
            if (h != null) h(this, e);
        }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("placeholder", EditFormatString);
            base.AddAttributesToRender(writer);
        }
    }

    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        public object Value { get; set; }
        public override string ToString() { return Text; }
    }

    public class ListEditItemCollection : CollectionBase
    {
        public ListEditItem this[int index] { get { return (ListEditItem)List[index]; } }
        public void Add(ListEditItem item) { List.Add(item); }
        public ListEditItem Add(string text, object value) { var i = new ListEditItem(text, value); Add(i); return i; }
        public int IndexOf(ListEditItem item) { return List.IndexOf(item); }
    }

    /// <summary>
    /// A &lt;select&gt;. Items and selection are kept in ViewState. Client PerformCallback(arg) is a
    /// full postback that raises Callback with arg.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxComboBox : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        private static readonly object EventSelectedIndexChanged = new object(), EventCallback = new object(), EventCustomJS = new object();
        private readonly ListEditItemCollection items = new ListEditItemCollection();
        private Dictionary<string, object> jsProperties;
        private int selectedIndex = -1;

        public ASPxComboBox() : base(HtmlTextWriterTag.Select) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
        public string ClientInstanceName { get { return (string)ViewState["CIN"]; } set { ViewState["CIN"] = value; } }
        public bool AutoPostBack { get { return (bool?)ViewState["APB"] ?? false; } set { ViewState["APB"] = value; } }
        public bool ClientEnabled { get { return (bool?)ViewState["CE"] ?? true; } set { ViewState["CE"] = value; } }
        public Dictionary<string, object> JSProperties { get { return jsProperties ?? (jsProperties = new Dictionary<string, object>()); } }

        public int SelectedIndex
        {
            get { return selectedIndex < items.Count ? selectedIndex : -1; }
            set { selectedIndex = value; }
        }
        public ListEditItem SelectedItem
        {
            get { int i = SelectedIndex; return i >= 0 ? items[i] : null; }
            set { SelectedIndex = value == null ? -1 : items.IndexOf(value); }
        }

        public event EventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EventSelectedIndexChanged, value); }
            remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
        }
        public event CallbackEventHandlerBase Callback
        {
            add { Events.AddHandler(EventCallback, value); }
            remove { Events.RemoveHandler(EventCallback, value); }
        }
        public event CustomJSPropertiesEventHandler CustomJSProperties
        {
            add { Events.AddHandler(EventCustomJS, value); }
            remove { Events.RemoveHandler(EventCustomJS, value); }
        }
        protected virtual void OnSelectedIndexChanged(EventArgs e) { var h = (EventHandler)Events[EventSelectedIndexChanged]; if (h != null) h(this, e); }
        protected virtual void OnCallback(CallbackEventArgsBase e) { var h = (CallbackEventHandlerBase)Events[EventCallback]; if (h != null) h(this, e); }
        protected virtual void OnCustomJSProperties(CustomJSPropertiesEventArgs e) { var h = (CustomJSPropertiesEventHandler)Events[EventCustomJS]; if (h != null) h(this, e); }

        protected override object SaveViewState()
        {
            var flat = new string[items.Count * 2];
            for (int i = 0; i < items.Count; i++)
            {
                flat[2 * i] = items[i].Text;
                flat[2 * i + 1] = items[i].Value == null ? null : Convert.ToString(items[i].Value, CultureInfo.InvariantCulture);
            }
            return new Triplet(base.SaveViewState(), flat, SelectedIndex);
        }
        protected override void LoadViewState(object state)
        {
            var t = state as Triplet;
            if (t == null) { base.LoadViewState(state); return; }
            base.LoadViewState(t.First);
            items.Clear();
            var flat = (string[])t.Second;
            for (int i = 0; i + 1 < flat.Length; i += 2) items.Add(flat[i], flat[i + 1]);
            selectedIndex = (int)t.Third;
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            int i; // options post their index
            if (!int.TryParse(posted, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) || i >= items.Count) i = -1;
            if (i == SelectedIndex) return false;
            SelectedIndex = i;
            return true;
        }
        void IPostBackDataHandler.RaisePostDataChangedEvent() { OnSelectedIndexChanged(EventArgs.Empty); }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != null && eventArgument.StartsWith("CB|", StringComparison.Ordinal))
                OnCallback(new CallbackEventArgsBase(eventArgument.Substring(3)));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Script.EnsurePostBack(this);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!ClientEnabled || !IsEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack) writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Script.PostBack(this, "''"));
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            int sel = SelectedIndex;
            if (sel < 0) w.Write("<option value=\"-1\" selected=\"selected\"></option>");
            for (int i = 0; i < items.Count; i++)
                w.Write("<option value=\"" + i + "\" data-value=\"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(items[i].Value, CultureInfo.InvariantCulture)) + "\"" +
                    (i == sel ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(items[i].Text) + "</option>");
        }

        protected override void Render(HtmlTextWriter w)
        {
            base.Render(w);
            var e = new CustomJSPropertiesEventArgs();
            OnCustomJSProperties(e);
            // PerformCallback here posts the whole page back, and RaisePostBackEvent then raises
            // Callback with the text after "CB|". DevExpress instead sends a callback request that
            // leaves the rest of the page unposted.
            Script.Render(w, this, ClientInstanceName,
                "PerformCallback:function(a){" + Script.PostBack(this, "'CB|'+(a==null?'':a)") + ";}," +
                "GetValue:function(){var s=el(),o=s.options[s.selectedIndex];return o&&o.value!='-1'?o.getAttribute('data-value'):null;}," +
                "SetValue:function(v){var s=el();for(var k=0;k<s.options.length;k++)if(s.options[k].value!='-1'&&s.options[k].getAttribute('data-value')==String(v))s.selectedIndex=k;}",
                jsProperties, e.Properties);
        }
    }
}
