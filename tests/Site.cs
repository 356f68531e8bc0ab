/*
 * Gives the tests a minimal browser and direct database access. Site keeps cookies and the last
 * response; Fields rebuilds the form a browser would submit from the last page, and Post and
 * PostBack send it back to that page's own address, so every post must follow a Get or another
 * post. Db opens a new Npgsql connection per call for one scalar or one non-query, and Uploads
 * lists the copies an import leaves in its two folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Npgsql;

namespace BackOffice.Tests
{
    // A browser's part, enough for Web Forms: keeps the cookies and the last page, reads its form's
    // fields (with __VIEWSTATE and __EVENTVALIDATION) and posts them back.
    public class Site
    {
        public const string Root = "http://127.0.0.1:8088/";
        /// <summary>
        /// Shared with the handler, so EndSession can expire the cookies the client would otherwise
        /// send.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient client;
        public Site() { client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = new Uri(Root) }; }
        public string Html { get; private set; } = "";
        public Uri Url { get; private set; }
        public HttpResponseMessage Response { get; private set; }
        public byte[] Body { get; private set; }

        /// <summary>
        /// Loads the sign-in page, finds the option whose text is the segment and posts its numeric
        /// value; with no such option the value is empty. The site comes back holding whatever page
        /// the sign-in answered with, so after a wrong password Html is the sign-in page with its
        /// error.
        /// </summary>
        public static async Task<Site> SignIn(string segment = "NSE-CM", string user = "admin", string password = "admin")
        {
            var site = new Site();
            await site.Get("Login.aspx");
            // For an option such as <option value="3">CDSL</option> and segment CDSL, group 1
            // yields "3".
            string value = Regex.Match(site.Html, "<option[^>]*value=\"(\\d+)\"[^>]*>" + Regex.Escape(segment) + "<").Groups[1].Value;
            await site.Post(new() { ["txtUserId"] = user, ["txtPassword"] = password, ["ddlSegment"] = value, ["btnLogin"] = "Sign in" });
            return site;
        }

        public async Task<string> Get(string path)
        {
            return await Keep(await client.GetAsync(path));
        }

        /// <summary>
        /// Both Get and Post pass their responses through here, so Url, Response, Body and Html
        /// describe the last request; Url is the final address after redirects, which is how tests
        /// see a redirect to Login.aspx.
        /// </summary>
        async Task<string> Keep(HttpResponseMessage response)
        {
            Response = response;
            Url = response.RequestMessage.RequestUri;
            Body = await response.Content.ReadAsByteArrayAsync();
            // Html is the body decoded as UTF-8 even for binary exports; Body keeps the bytes for
            // those.
            Html = Encoding.UTF8.GetString(Body);
            return Html;
        }

        // The session times out: the browser keeps the page it shows, the site no longer knows who it was.
        public void EndSession()
        {
            // Marking each cookie for Root expired stops the container sending them, session
            // cookie included.
            foreach (Cookie cookie in cookies.GetCookies(new Uri(Root))) cookie.Expired = true;
        }

        // The fields a browser would post: hidden and text inputs, checked boxes, selected options.
        public Dictionary<string, string> Fields()
        {
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
            {
                // A missing type counts as text, as browsers treat it.
                string name = Attribute(input.Value, "name"), type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                // Buttons and file inputs are left out, so a post names no button unless the
                // caller adds one; disabled inputs are not submitted either.
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file" || Regex.IsMatch(input.Value, "\\sdisabled", RegexOptions.IgnoreCase)) continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "\\schecked", RegexOptions.IgnoreCase)) continue;
                // A later input with the same name overwrites an earlier one; a checked box or
                // radio without a value posts "on".
                fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" || type == "radio" ? "on" : ""));
            }
            foreach (Match select in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attribute(select.Groups[1].Value, "name");
                if (name == null) continue;
                var options = Regex.Matches(select.Groups[2].Value, "<option\\b[^>]*>", RegexOptions.IgnoreCase).Select(m => m.Value).ToList();
                // With no selected option the first one is taken, as a browser does for a single
                // select; a select with no options posts nothing.
                string chosen = options.FirstOrDefault(o => Regex.IsMatch(o, "\\sselected", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
                if (chosen != null) fields[name] = WebUtility.HtmlDecode(Attribute(chosen, "value") ?? "");
            }
            foreach (Match area in Regex.Matches(Html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attribute(area.Groups[1].Value, "name");
                if (name != null) fields[name] = WebUtility.HtmlDecode(area.Groups[2].Value);
            }
            return fields;
        }

        static string Attribute(string tag, string name)
        {
            // Finds the attribute only when whitespace precedes it and its value is in double or
            // single quotes; an unquoted value gives null. The name goes into the pattern as is.
            var m = Regex.Match(tag, "\\s" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }

        // Posts the page's own fields, changed by `changes` (a null value drops a field), with files
        // as (field, file name, content).
        public async Task<string> Post(Dictionary<string, string> changes, params (string field, string name, byte[] content)[] files)
        {
            // Starts from the current page's fields, so a page must have been loaded first;
            // changes override them or, with a null value, remove them.
            var fields = Fields();
            foreach (var change in changes)
                if (change.Value == null) fields.Remove(change.Key); else fields[change.Key] = change.Value;
            HttpContent content;
            // Without files the form is url-encoded; with any file everything goes as multipart,
            // each field as a text part.
            if (files.Length == 0)
                content = new FormUrlEncodedContent(fields);
            else
            {
                var multipart = new MultipartFormDataContent();
                foreach (var field in fields) multipart.Add(new StringContent(field.Value), field.Key);
                foreach (var file in files) multipart.Add(new ByteArrayContent(file.content), file.field, file.name);
                content = multipart;
            }
            // Posts to Url, the address of the last page, as a Web Forms form posts to itself.
            return await Keep(await client.PostAsync(Url, content));
        }

        // A __doPostBack(target, argument) from the page.
        public Task<string> PostBack(string target, string argument, Dictionary<string, string> changes = null)
        {
            // The changes are copied so the caller's dictionary stays as it was; the two event
            // fields overwrite any entries of the same names.
            var all = new Dictionary<string, string>(changes ?? new()) { ["__EVENTTARGET"] = target, ["__EVENTARGUMENT"] = argument };
            return Post(all);
        }

        // The text of the first alert('...') the page registered, or null.
        public string Alert()
        {
            // Takes the text between the quotes of the first alert( anywhere in the page; escaped
            // characters come back as written.
            var m = Regex.Match(Html, "alert\\(['\"](.*?)['\"]\\)");
            return m.Success ? m.Groups[1].Value : null;
        }
    }

    // Reads and changes the database the site runs on.
    public static class Db
    {
        public const string Connection = "Host=127.0.0.1;Port=55432;Username=postgres;Database=backoffice";

        public static object Scalar(string sql, params (string name, object value)[] parameters)
        {
            using var connection = new NpgsqlConnection(Connection);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            foreach (var p in parameters) command.Parameters.AddWithValue(p.name, p.value);
            // Gives the first column of the first row; count(*) comes back as a long, which is why
            // the tests compare with 2L.
            return command.ExecuteScalar();
        }

        public static int Execute(string sql, params (string name, object value)[] parameters)
        {
            using var connection = new NpgsqlConnection(Connection);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            foreach (var p in parameters) command.Parameters.AddWithValue(p.name, p.value);
            // Returns the number of rows affected.
            return command.ExecuteNonQuery();
        }
    }

    // The folders an import copies its upload to: the site's Documents/SaveCSV and the database's SaveCSVsql.
    public static class Uploads
    {
        /// <summary>
        /// The first folder is found by climbing four levels from the test binaries into the source
        /// tree; the second is a fixed absolute path.
        /// </summary>
        static readonly string[] Folders = { Path.Combine(AppContext.BaseDirectory, "../../../../src/Documents/SaveCSV"), "/tmp/backoffice-run/SaveCSVsql" };

        // The copies of an upload still on disk, under its name with any extension.
        public static string[] Left(string name) =>
            Folders.SelectMany(folder => Directory.GetFiles(folder, Path.GetFileNameWithoutExtension(name) + ".*")).ToArray();
    }
}
