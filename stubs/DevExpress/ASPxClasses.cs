// Stand-in for DevExpress's ASPx web controls (DevExpress.Web.ASPxClasses): only the shared pieces
// this site's pages use. Written from the pages' calls, not from DevExpress's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    /// <summary>Arguments of a control's server Callback (raised by the client PerformCallback(arg)).</summary>
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }
    public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

    /// <summary>Arguments of CustomJSProperties: names starting with "cp" become properties of the client object.</summary>
    public class CustomJSPropertiesEventArgs : EventArgs
    {
        public CustomJSPropertiesEventArgs() : this(new Dictionary<string, object>()) { }
        public CustomJSPropertiesEventArgs(Dictionary<string, object> properties) { Properties = properties; }
        public Dictionary<string, object> Properties { get; private set; }
    }
    public delegate void CustomJSPropertiesEventHandler(object sender, CustomJSPropertiesEventArgs e);

    /// <summary>Holds a tab page's controls (markup: &lt;dxw:ContentControl&gt;...&lt;/dxw:ContentControl&gt;).</summary>
    public class ContentControl : Control { }

    /// <summary>The &lt;ContentCollection&gt; tag inside a TabPage: a plain holder of ContentControls.</summary>
    public class ContentCollection : Control { }

    /// <summary>Writes the one inline script that makes a control a global client object.</summary>
    internal static class ClientScript
    {
        internal static string Name(Control c, string clientInstanceName)
        {
            return string.IsNullOrEmpty(clientInstanceName) ? c.ID : clientInstanceName;
        }

        /// <summary>Registers __doPostBack on the page (called from OnPreRender).</summary>
        internal static void EnsurePostBack(Control c)
        {
            if (c.Page != null) c.Page.ClientScript.GetPostBackEventReference(c, string.Empty);
        }

        /// <summary>JS expression that posts the control back with the given JS argument expression.</summary>
        internal static string PostBack(Control c, string argExpr)
        {
            return "__doPostBack(" + Literal(c.UniqueID) + "," + argExpr + ")";
        }

        /// <summary>&lt;script&gt; that sets window[name] = { methods..., cp properties... }.</summary>
        internal static void Render(HtmlTextWriter w, Control c, string clientInstanceName, string methods,
            IDictionary<string, object> props1, IDictionary<string, object> props2)
        {
            string name = Name(c, clientInstanceName);
            if (string.IsNullOrEmpty(name)) return;
            var sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\">(function(){var id=").Append(Literal(c.ClientID))
              .Append(";function el(){return document.getElementById(id);}var o={").Append(methods).Append("};");
            foreach (var props in new[] { props1, props2 })
                if (props != null)
                    foreach (var kv in props)
                        sb.Append("o[").Append(Literal(kv.Key)).Append("]=").Append(Literal(kv.Value)).Append(";");
            sb.Append("window[").Append(Literal(name)).Append("]=o;})();</script>");
            w.Write(sb.ToString());
        }

        /// <summary>A JSON-like literal of a server value.</summary>
        internal static string Literal(object v)
        {
            if (v == null || v is DBNull) return "null";
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is int || v is long || v is short || v is byte || v is decimal || v is double || v is float)
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            string s = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : v.ToString();
            var sb = new StringBuilder("\"");
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    case '&': sb.Append("\\u0026"); break;
                    case '\'': sb.Append("\\u0027"); break;
                    default:
                        if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4")); else sb.Append(ch);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }

    /// <summary>Builds a control from markup, treating some unprefixed tags as child controls of a given type.</summary>
    public class ChildTagControlBuilder : ControlBuilder
    {
        protected virtual Type GetTagType(string tagName) { return null; }
        public override Type GetChildControlType(string tagName, IDictionary attribs)
        {
            int colon = tagName.IndexOf(':');
            Type t = colon < 0 ? GetTagType(tagName) : null;
            return t ?? base.GetChildControlType(tagName, attribs);
        }
    }
}
