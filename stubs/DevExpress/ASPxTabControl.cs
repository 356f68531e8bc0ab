// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.ASPxTabControl): the page control with
// tab pages, as this site's pages use it. Written from the pages' calls, not from DevExpress's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using Script = DevExpress.Web.ASPxClasses.ClientScript;

namespace DevExpress.Web.ASPxTabControl
{
    public class TabControlEventArgs : EventArgs
    {
        public TabControlEventArgs(TabPage tab) { Tab = tab; }
        public TabPage Tab { get; private set; }
    }
    public delegate void TabControlEventHandler(object source, TabControlEventArgs e);

    internal class TabPageBuilder : ChildTagControlBuilder
    {
        protected override Type GetTagType(string tagName)
        {
            return string.Equals(tagName, "ContentCollection", StringComparison.OrdinalIgnoreCase) ? typeof(ContentCollection) : null;
        }
    }

    /// <summary>One tab. Its markup children (directly or in ContentCollection/ContentControl) are its content.</summary>
    [ControlBuilder(typeof(TabPageBuilder))]
    public class TabPage : Control
    {
        public string Name { get { return (string)ViewState["Name"] ?? ""; } set { ViewState["Name"] = value; } }
        public string Text { get { return (string)ViewState["Text"] ?? Name; } set { ViewState["Text"] = value; } }
        /// <summary>False: rendered, but hidden in the browser (Visible=false is not rendered at all).</summary>
        public bool ClientVisible { get { return (bool?)ViewState["CV"] ?? true; } set { ViewState["CV"] = value; } }
    }

    /// <summary>The &lt;TabPages&gt; collection; its pages are also the child controls of the page control.</summary>
    public class TabPageCollection : CollectionBase
    {
        private readonly ASPxPageControl owner;
        internal TabPageCollection(ASPxPageControl owner) { this.owner = owner; }
        public TabPage this[int index] { get { return (TabPage)List[index]; } }
        public void Add(TabPage page) { List.Add(page); }
        public TabPage FindByName(string name)
        {
            foreach (TabPage p in List) if (p.Name == name) return p;
            return null;
        }
        protected override void OnInsertComplete(int index, object value) { owner.Controls.Add((TabPage)value); }
    }

    /// <summary>
    /// Tabs rendered as links over the pages' contents; switching is done in the browser and the
    /// active index posts back in a hidden field (ActiveTabChanged fires on the next postback).
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPageControl : WebControl, IPostBackDataHandler
    {
        private readonly TabPageCollection tabPages;
        private static readonly object EventActiveTabChanged = new object();

        public ASPxPageControl() : base(HtmlTextWriterTag.Div) { tabPages = new TabPageCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabPageCollection TabPages { get { return tabPages; } }
        public int ActiveTabIndex { get { return (int?)ViewState["ATI"] ?? 0; } set { ViewState["ATI"] = value; } }
        public TabPage ActiveTabPage
        {
            get { var t = TabPages; return ActiveTabIndex >= 0 && ActiveTabIndex < t.Count ? t[ActiveTabIndex] : null; }
        }

        public event TabControlEventHandler ActiveTabChanged
        {
            add { Events.AddHandler(EventActiveTabChanged, value); }
            remove { Events.RemoveHandler(EventActiveTabChanged, value); }
        }
        protected virtual void OnActiveTabChanged(TabControlEventArgs e)
        {
            var h = (TabControlEventHandler)Events[EventActiveTabChanged];
            if (h != null) h(this, e);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int i;
            if (!int.TryParse(postCollection[postDataKey], out i) || i == ActiveTabIndex) return false;
            ActiveTabIndex = i;
            return true;
        }
        void IPostBackDataHandler.RaisePostDataChangedEvent() { OnActiveTabChanged(new TabControlEventArgs(ActiveTabPage)); }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Script.EnsurePostBack(this);
        }

        /// <summary>
        /// DevExpress renders a themed tab strip driven by its own client-side object. This stub
        /// writes plain links with inline styles and a script method, SetActiveTabIndex, that shows
        /// one page's div and hides the others.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            var pages = TabPages;
            int active = ActiveTabIndex;
            if (active < 0 || active >= pages.Count || !pages[active].Visible || !pages[active].ClientVisible)
                for (int i = 0; i < pages.Count; i++)
                    if (pages[i].Visible && pages[i].ClientVisible) { active = i; break; }
            w.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_ATI\" value=\"" + active + "\" />");
            w.Write("<div class=\"dxtcTabs\">");
            for (int i = 0; i < pages.Count; i++)
            {
                TabPage p = pages[i];
                if (!p.Visible) continue;
                w.Write("<a href=\"#\" id=\"" + ClientID + "_T" + i +
                    "\" onclick=\"window[" + HttpUtility.HtmlAttributeEncode(Script.Literal(Script.Name(this, null))) +
                    "].SetActiveTabIndex(" + i + ");return false;\" style=\"padding:2px 8px;margin-right:2px;border:1px solid #999;" +
                    (i == active ? "font-weight:bold;" : "") + (p.ClientVisible ? "" : "display:none;") + "\">" +
                    HttpUtility.HtmlEncode(p.Text) + "</a>");
            }
            w.Write("</div>");
            for (int i = 0; i < pages.Count; i++)
            {
                TabPage p = pages[i];
                if (!p.Visible) continue;
                w.Write("<div id=\"" + ClientID + "_C" + i + "\" class=\"dxtcPage\"" + (i == active ? "" : " style=\"display:none\"") + ">");
                p.RenderControl(w);
                w.Write("</div>");
            }
            string methods =
                "SetActiveTabIndex:function(i){var t=document.getElementById(id+'_T'+i);if(!t)return;" +
                "for(var k=0;k<" + pages.Count + ";k++){var c=document.getElementById(id+'_C'+k),h=document.getElementById(id+'_T'+k);" +
                "if(c)c.style.display=k==i?'':'none';if(h)h.style.fontWeight=k==i?'bold':'';}" +
                "document.getElementById(id+'_ATI').value=i;}";
            Script.Render(w, this, null, methods, null, null);
        }
    }
}
