/*
 * Loads, edits and saves up to three nominees for one contact, each with an optional minor block
 * holding a guardian's details, through the stored procedure PRC_CONTACTNOMINEEINSERTUPDATEFETCH.
 * On the first signed-in request Page_Load puts a placeholder in every list. ShowData then calls
 * NomineeBind, which fetches the saved row, prefills the cascading country, state and city lists
 * and keeps the DataSet in ViewState; ShowData then copies the row into the controls. Checkbox
 * handlers enable, fill or clear each block, and country and state handlers cascade the lists
 * below them. btnSave_Click reads the DataSet back from ViewState, checks the user's entry
 * profile, then either deletes the record or validates it and writes it.
 */
#region USING DIRECTIVES

using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using BusinessLogicLayer;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxTabControl;
using DevExpress.Web.ASPxClasses;

#endregion


public partial class management_Contact_Nominee : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region ------------------CLASS INITIALISATION---------------------


    Converter objConverter = new Converter();
    /// <summary>
    /// Shared helper for the lookups and list fills on this page, built from the
    /// DBConnectionDefault app setting. NomineeBind and btnSave_Click open their own SqlConnection
    /// from the same setting for the stored-procedure calls. A new instance is created with each
    /// page object, so it lives for one request only.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

    /// <summary>
    /// Filled from Session ContactType on each signed-in request; every new page object starts it
    /// empty.
    /// </summary>
    string cnttype = string.Empty;
    string intid = string.Empty;
    /// <summary>
    /// Holds the fetched nominee row for the current request only. NomineeBind fills it and stores
    /// it in ViewState, and ShowData and btnSave_Click reassign it from ViewState. That is how the
    /// row read on the first request is still known when Save is clicked on a later postback.
    /// </summary>
    DataSet dsNomineeDetail = new DataSet();
    #endregion ---------------------------------------------------------

    #region------MAIN EVENTS ----------------

    #region Page_PreInit ... Event
    /// <summary>
    /// The access check runs on every request, postbacks included.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Uri.ToString yields the full address including the query string, so the check sees
        // parameters such as formtype as well as the page path.
        string page = System.Web.HttpContext.Current.Request.Url.ToString();
        // PreInit runs before controls are built or view state is loaded, so this call happens
        // ahead of Page_Load and every event handler.
        oDBEngine.Call_CheckPageaccessebility(page);
    }
    #endregion

    #region Page_Unload ... Event

    protected void Page_Unload(object sender, EventArgs e)
    {
        Page.ClientScript.RegisterStartupScript(GetType(), "jscript",
           "<script language='javascript'>iframesource();</script>");
    }

    #endregion

    #region Page_Load ... Event

    /// <summary>
    /// Runs on every request. With nobody signed in it only registers the SignOff script and
    /// returns, before the Session lookups below.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Checks the live session rather than a page field, because nothing else on the page keeps
        // the user id between requests.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            // The three-argument overload adds no script tags, so the tags are part of the string.
            // The key SighOff is only an identifier and just has to differ from the other keys
            // registered on this page.
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }


        // Both this key and KeyVal_InternalID are read without a null check, so any session that
        // has userid must also carry them. A missing key ends the request with a
        // NullReferenceException.
        cnttype = Session["ContactType"].ToString();
        intid = Session["KeyVal_InternalID"].ToString();

        // GetFieldValue returns a grid of strings, and [0, 0] is the first column of the first
        // row, User_EntryProfile. The value is fetched again on every request, postbacks included,
        // so the next btnSave_Click sees a change to the user's profile without the user signing
        // in again.
        Session["userEntryProfileNominee"] = Convert.ToString(oDBEngine.GetFieldValue("tbl_master_user", " User_EntryProfile as User_EntryProfile ", "user_id = " + Session["userid"].ToString(), 1)[0, 0]);
        // Mirrors the profile value into a hidden field so client script can read it; the
        // server-side rights check in btnSave_Click still uses the Session copy.
        hdnRights.Value = Session["userEntryProfileNominee"].ToString();
        oDBEngine.GetDate();

        // The order matters on the first request. DDLBind puts a placeholder at the top of every
        // list, then ShowData runs NomineeBind, which rebuilds the lists that have saved values.
        // Last, ShowData selects the saved entries by their text.
        if (!IsPostBack)
        {
           

            // Name is optional; when it is absent the label keeps whatever the markup gives it.
            if (Session["Name"] != null)
            {
                lblName.Text = Session["Name"].ToString();
            }
            // requesttype is read without a null check, so it must be set for every signed-in
            // session that opens this page. For either of the two listed values three tabs are
            // hidden. Any other value, including one that differs only in letter case, leaves all
            // tabs shown.
            if (Session["requesttype"].ToString() == "Investors" || Session["requesttype"].ToString() == "Fund Managers")
            {
                // FindByName looks tabs up by the name given in the markup, so these three strings
                // must match those names exactly, including the space and dot in Trad. Prof.
                TabPage page0001 = ASPxPageControl1.TabPages.FindByName("Other");
                // ClientVisible only changes how the tab is shown in the browser; the tab and its
                // controls remain part of the page on the server.
                page0001.ClientVisible = false;
                TabPage page0002 = ASPxPageControl1.TabPages.FindByName("Deposit");
                page0002.ClientVisible = false;
                TabPage page0003 = ASPxPageControl1.TabPages.FindByName("Trad. Prof.");
                page0003.ClientVisible = false;
            }

            chkOptOutNominee.Focus();
            DDLBind();
            ShowData(intid);

        }
        else
        {
            // The same hiding is repeated on every postback, so the tabs stay hidden whichever
            // event caused the round trip.
            if (Session["requesttype"].ToString() == "Investors" || Session["requesttype"].ToString() == "Fund Managers")
            {
                TabPage page0001 = ASPxPageControl1.TabPages.FindByName("Other");
                page0001.ClientVisible = false;
                TabPage page0002 = ASPxPageControl1.TabPages.FindByName("Deposit");
                page0002.ClientVisible = false;
                TabPage page0003 = ASPxPageControl1.TabPages.FindByName("Trad. Prof.");
                page0003.ClientVisible = false;
            }

        }

    }
    #endregion

    #endregion------MAIN EVENTS ----------------

    #region------DefaultDDL BIND ----------------
    /// <summary>
    /// Puts a --Select-- item with value 0 at index 0 of 24 lists: relation, country, state and
    /// city for each nominee, country, state and city for each guardian, and the three guardian
    /// relation lists. Inserting at index 0 keeps the placeholder first even if the markup already
    /// declares items. It is called only from the first-request branch of Page_Load, before
    /// ShowData; a second call would add another placeholder to each list.
    /// </summary>
    public void DDLBind()
    {
        // Two placeholder forms exist on this page. The ListItem built here has the text
        // --Select-- and the value 0, while Items.Add with a plain string, used by the handlers,
        // makes an item whose value is also --Select--. btnSave_Click turns the second form into
        // 0, so either placeholder reaches the stored procedure as 0.
        CmbNomineeRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
        CmbNomineeCountry1.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeState1.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeCity1.Items.Insert(0, new ListItem("--Select--", "0"));

        CmbNomineeRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
        CmbNomineeCountry2.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeState2.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeCity2.Items.Insert(0, new ListItem("--Select--", "0"));

        CmbNomineeRelation3.Items.Insert(0, new ListItem("--Select--", "0"));
        CmbNomineeCountry3.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeState3.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeCity3.Items.Insert(0, new ListItem("--Select--", "0"));

        cmbNomineeMinorCountry1.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorState1.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorCity1.Items.Insert(0, new ListItem("--Select--", "0"));

        cmbNomineeMinorCountry2.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorState2.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorCity2.Items.Insert(0, new ListItem("--Select--", "0"));

        cmbNomineeMinorCountry3.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorState3.Items.Insert(0, new ListItem("--Select--", "0"));
        cmbNomineeMinorCity3.Items.Insert(0, new ListItem("--Select--", "0"));

        CmbNomineeMinorRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
        CmbNomineeMinorRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
        CmbNomineeMinorRelation3.Items.Insert(0, new ListItem("--Select--", "0"));


        // Registered under the key JScript. This method runs only on the first request and
        // btnSave_Click only on postbacks. The success alert that btnSave_Click registers under
        // the same key therefore never meets this call within one request.
        Page.ClientScript.RegisterStartupScript(GetType(), "JScript", "<script language='javascript'>PageLoad();</script>");

    }
    #endregion

    #region------Bind Controller Data ----------------

    /// <summary>
    /// Fetches the saved record with the FetchNomineeDetails action and keeps it in ViewState for
    /// ShowData and btnSave_Click. It then prepares the lists ShowData will select from in six
    /// address blocks, three for nominees and three for guardians. The relation list is loaded when
    /// a relation is stored, the country and state lists when a country id is stored, and the city
    /// list when a state id is stored. Lists whose stored value is empty or 0 keep the placeholders
    /// from DDLBind.
    /// </summary>
    public void NomineeBind()
    {
        // The using blocks close the connection and dispose the adapter even if Fill throws.
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlDataAdapter da = new SqlDataAdapter("PRC_CONTACTNOMINEEINSERTUPDATEFETCH", con))
            {
                // One procedure serves fetch, delete and save, and @Action selects which. This
                // call also sends the contact id and the signed-in user id.
                da.SelectCommand.Parameters.AddWithValue("@Action", "FetchNomineeDetails");
                da.SelectCommand.Parameters.AddWithValue("@Cnt_internalId", intid);
                da.SelectCommand.Parameters.AddWithValue("@USERID", System.Web.HttpContext.Current.Session["userid"]);
                da.SelectCommand.CommandType = CommandType.StoredProcedure;
                // A CommandTimeout of 0 lets the fetch wait with no time limit instead of the
                // default 30 seconds.
                da.SelectCommand.CommandTimeout = 0;

                // Fill would open a closed connection itself and close it again afterwards;
                // opening it here keeps it open until the using block ends.
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                // Reset drops all tables and their schema, so a second fill on the same object
                // starts clean instead of merging rows into the old table.
                dsNomineeDetail.Reset();
                da.Fill(dsNomineeDetail);
                da.Dispose();
                // A DataSet is serializable, so it can be kept in view state. It travels to the
                // browser inside the page and comes back on the next postback, where btnSave_Click
                // reads it.
                ViewState["dataset"] = dsNomineeDetail;




                // Only the first row of the first table is read anywhere on the page, so the code
                // works with one record per contact. With no rows every list keeps its
                // placeholder.
                if (dsNomineeDetail.Tables[0].Rows.Count > 0)
                {
                    // An empty string means no relation was saved. The relation lookup returns two
                    // columns per row, the id and the relationship text, and AddDataToDropDownList
                    // turns them into items. The placeholder is then inserted at index 0 so it
                    // sits above the loaded relations.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation1"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation1);
                        CmbNomineeRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    // The id columns are compared as text with 0, which marks no country. Example:
                    // a Nominee_CountryID1 of 5 rebuilds the country list from the single row
                    // whose cou_id is 5 and the state list from every state whose countryId is 5.
                    // A value of 0 skips this block.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID1"].ToString() != "0")
                    {
                        // All three lists are cleared here, so the city list loses its old items
                        // even when the state check below finds no saved state.
                        CmbNomineeCountry1.Items.Clear();
                        CmbNomineeCountry1.Items.Add("--Select--");
                        cmbNomineeState1.Items.Clear();
                        cmbNomineeState1.Items.Add("--Select--");
                        cmbNomineeCity1.Items.Clear();
                        cmbNomineeCity1.Items.Add("--Select--");

                        // The stored value is joined into the filter text, so the column must hold
                        // a plain number for the query to be valid. Only the saved country is
                        // loaded here; the full country list is loaded by the nominee checkbox
                        // handler.
                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID1"].ToString());
                        CmbNomineeCountry1.DataSource = dtCountry;
                        CmbNomineeCountry1.DataBind();

                        // Every state of the saved country is loaded, not just the saved one, so
                        // the user can pick another state without choosing the country again.
                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID1"].ToString());
                        cmbNomineeState1.DataSource = dtState;
                        cmbNomineeState1.DataBind();
                    }
                    // This check does not depend on the country check above; a saved state id with
                    // a country id of 0 still loads that state's cities.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID1"].ToString() != "0")
                    {                        
                        cmbNomineeCity1.Items.Clear();
                        cmbNomineeCity1.Items.Add("--Select--");

                        // The alias City gives the city name column a fixed name in the bound
                        // table, as the alias Country does for the country list.
                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID1"].ToString());
                        cmbNomineeCity1.DataSource = dtCity;
                        cmbNomineeCity1.DataBind();
                    }

                    // Second nominee: the same three steps as the first block, driven by the
                    // columns ending in 2 and applied to the controls ending in 2.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation2"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation2);
                        CmbNomineeRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID2"].ToString() != "0")
                    {
                        CmbNomineeCountry2.Items.Clear();
                        CmbNomineeCountry2.Items.Add("--Select--");
                        cmbNomineeState2.Items.Clear();
                        cmbNomineeState2.Items.Add("--Select--");
                        cmbNomineeCity2.Items.Clear();
                        cmbNomineeCity2.Items.Add("--Select--");

                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID2"].ToString());
                        CmbNomineeCountry2.DataSource = dtCountry;
                        CmbNomineeCountry2.DataBind();

                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID2"].ToString());
                        cmbNomineeState2.DataSource = dtState;
                        cmbNomineeState2.DataBind();
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID2"].ToString() != "0")
                    {
                        cmbNomineeCity2.Items.Clear();
                        cmbNomineeCity2.Items.Add("--Select--");

                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID2"].ToString());
                        cmbNomineeCity2.DataSource = dtCity;
                        cmbNomineeCity2.DataBind();
                    }

                    // Third nominee: the same pattern with the columns and controls ending in 3.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation3"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation3);
                        CmbNomineeRelation3.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID3"].ToString() != "0")
                    {
                        CmbNomineeCountry3.Items.Clear();
                        CmbNomineeCountry3.Items.Add("--Select--");
                        cmbNomineeState3.Items.Clear();
                        cmbNomineeState3.Items.Add("--Select--");
                        cmbNomineeCity3.Items.Clear();
                        cmbNomineeCity3.Items.Add("--Select--");

                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID3"].ToString());
                        CmbNomineeCountry3.DataSource = dtCountry;
                        CmbNomineeCountry3.DataBind();

                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_CountryID3"].ToString());
                        cmbNomineeState3.DataSource = dtState;
                        cmbNomineeState3.DataBind();
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID3"].ToString() != "0")
                    {
                        cmbNomineeCity3.Items.Clear();
                        cmbNomineeCity3.Items.Add("--Select--");

                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_StateID3"].ToString());
                        cmbNomineeCity3.DataSource = dtCity;
                        cmbNomineeCity3.DataBind();
                    }

                    // The guardian blocks follow. The Grdn columns feed the Minor controls of the
                    // matching nominee, with the same relation, country and state rules as the
                    // nominee blocks.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation1"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeMinorRelation1);
                        CmbNomineeMinorRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    // A saved guardian country of 0 leaves the first guardian's country, state and
                    // city lists with the DDLBind placeholders.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID1"].ToString() != "0")
                    {
                        cmbNomineeMinorCountry1.Items.Clear();
                        cmbNomineeMinorCountry1.Items.Add("--Select--");
                        cmbNomineeMinorState1.Items.Clear();
                        cmbNomineeMinorState1.Items.Add("--Select--");
                        cmbNomineeMinorCity1.Items.Clear();
                        cmbNomineeMinorCity1.Items.Add("--Select--");

                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID1"].ToString());
                        cmbNomineeMinorCountry1.DataSource = dtCountry;
                        cmbNomineeMinorCountry1.DataBind();

                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID1"].ToString());
                        cmbNomineeMinorState1.DataSource = dtState;
                        cmbNomineeMinorState1.DataBind();
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID1"].ToString() != "0")
                    {
                        cmbNomineeMinorCity1.Items.Clear();
                        cmbNomineeMinorCity1.Items.Add("--Select--");

                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID1"].ToString());
                        cmbNomineeMinorCity1.DataSource = dtCity;
                        cmbNomineeMinorCity1.DataBind();
                    }

                    // Second guardian: same rules, using the Grdn columns ending in 2.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation2"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeMinorRelation2);
                        CmbNomineeMinorRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID2"].ToString() != "0")
                    {
                        cmbNomineeMinorCountry2.Items.Clear();
                        cmbNomineeMinorCountry2.Items.Add("--Select--");
                        cmbNomineeMinorState2.Items.Clear();
                        cmbNomineeMinorState2.Items.Add("--Select--");
                        cmbNomineeMinorCity2.Items.Clear();
                        cmbNomineeMinorCity2.Items.Add("--Select--");

                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID2"].ToString());
                        cmbNomineeMinorCountry2.DataSource = dtCountry;
                        cmbNomineeMinorCountry2.DataBind();

                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID2"].ToString());
                        cmbNomineeMinorState2.DataSource = dtState;
                        cmbNomineeMinorState2.DataBind();
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID2"].ToString() != "0")
                    {
                        cmbNomineeMinorCity2.Items.Clear();
                        cmbNomineeMinorCity2.Items.Add("--Select--");

                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID2"].ToString());
                        cmbNomineeMinorCity2.DataSource = dtCity;
                        cmbNomineeMinorCity2.DataBind();
                    }

                    // Third guardian: same rules, using the Grdn columns ending in 3.
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation3"].ToString() != "")
                    {
                        string[,] ddlRelation;
                        ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
                        oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeMinorRelation3);
                        CmbNomineeMinorRelation3.Items.Insert(0, new ListItem("--Select--", "0"));
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID3"].ToString() != "0")
                    {
                        cmbNomineeMinorCountry3.Items.Clear();
                        cmbNomineeMinorCountry3.Items.Add("--Select--");
                        cmbNomineeMinorState3.Items.Clear();
                        cmbNomineeMinorState3.Items.Add("--Select--");
                        cmbNomineeMinorCity3.Items.Clear();
                        cmbNomineeMinorCity3.Items.Add("--Select--");

                        DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", "cou_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID3"].ToString());
                        cmbNomineeMinorCountry3.DataSource = dtCountry;
                        cmbNomineeMinorCountry3.DataBind();

                        DataTable dtState = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountryID3"].ToString());
                        cmbNomineeMinorState3.DataSource = dtState;
                        cmbNomineeMinorState3.DataBind();
                    }
                    if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID3"].ToString() != "0")
                    {
                        cmbNomineeMinorCity3.Items.Clear();
                        cmbNomineeMinorCity3.Items.Add("--Select--");

                        DataTable dtCity = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnStateID3"].ToString());
                        cmbNomineeMinorCity3.DataSource = dtCity;
                        cmbNomineeMinorCity3.DataBind();
                    }

                }
            }

        }
    }
    #endregion


    #region ------boo hoo ---Nominee1---- hoo hoo---------
    /// <summary>
    /// Handles the first nominee checkbox. When it is checked, the nominee fields are enabled, the
    /// full relation and country lists are loaded and the seven ID-type items are rebuilt; state
    /// and city stay unfilled until a country is picked. When it is unchecked, every field is
    /// disabled and blanked, the share is reset to 0.00 and each list is reduced to one
    /// placeholder. The minor box is also unticked and the guardian block cleared. The second and
    /// third nominee handlers follow the same steps with their own controls.
    /// </summary>
    protected void ChckedChangedNominee1(object sender, EventArgs e)
    {

        if (chkNominee1.Checked == true)
        {
            // ClientEnabled is the switch on the DevExpress editors, while Enabled is used for the
            // standard lists and checkboxes; both kinds are set together for one nominee.
            txtNomenee1.ClientEnabled = true;
            txtNomenee1.Focus();
            txtShareNominee1.ClientEnabled = true;
            CmbNomineeRelation1.Enabled = true;
            string[,] ddlRelation;
            ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation1);
            // The placeholder is inserted after the relations are loaded so that it ends up at
            // index 0.
            CmbNomineeRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
            txtNomineeAddress1.ClientEnabled = true;
            CmbNomineeCountry1.Enabled = true;
            // No filter is passed, unlike NomineeBind, which loads only the saved country, so
            // every country is offered here.
            DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            CmbNomineeCountry1.DataSource = dtCountry;
            CmbNomineeCountry1.DataBind();
            // State and city are only enabled here; CmbNomineeCountry1_SelectedIndexChanged fills
            // them once a country is chosen.
            cmbNomineeState1.Enabled = true;
            cmbNomineeCity1.Enabled = true;
            txtNomineePIN1.ClientEnabled = true;
            txtNomineeMobPh1.ClientEnabled = true;
            txtNomineeEmail1.ClientEnabled = true;



            CmbNomineeID1.Enabled = true;
            // Clearing first keeps the ID-type list at exactly seven items: the placeholder with
            // value 0 and six types with values 1 to 6. btnSave_Click matches these items by their
            // text, so the labels here and in its checks must stay identical.
            CmbNomineeID1.Items.Clear();
            CmbNomineeID1.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeID1.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeID1.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeID1.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeID1.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeID1.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeID1.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeID1.ClientEnabled = true;
            chkNomineeMinor1.Enabled = true;
        }
        else
        {
            txtNomenee1.ClientEnabled = false;
            txtNomenee1.Text = "";
            txtShareNominee1.ClientEnabled = false;
            // 0.00 rather than an empty box keeps the share parseable by Convert.ToDecimal in
            // btnSave_Click and adds nothing to the 100 total. Example: nominee 1 unticked at
            // 0.00, nominee 2 at 60 and nominee 3 at 40 sum to 100 and pass.
            txtShareNominee1.Text = "0.00";
            CmbNomineeRelation1.Enabled = false;
            CmbNomineeRelation1.Items.Clear();
            // Items.Add with a plain string makes an item whose value is also --Select--, which
            // btnSave_Click maps to 0 before saving.
            CmbNomineeRelation1.Items.Add("--Select--");
            txtNomineeAddress1.ClientEnabled = false;
            txtNomineeAddress1.Text = "";
            CmbNomineeCountry1.Enabled = false;
            CmbNomineeCountry1.Items.Clear();
            CmbNomineeCountry1.Items.Add("--Select--");
            cmbNomineeState1.Enabled = false;
            cmbNomineeState1.Items.Clear();
            cmbNomineeState1.Items.Add("--Select--");
            cmbNomineeCity1.Enabled = false;
            cmbNomineeCity1.Items.Clear();
            cmbNomineeCity1.Items.Add("--Select--");
            txtNomineePIN1.ClientEnabled = false;
            txtNomineePIN1.Text = "";
            txtNomineeMobPh1.ClientEnabled = false;
            txtNomineeMobPh1.Text = "";
            txtNomineeEmail1.ClientEnabled = false;
            txtNomineeEmail1.Text = "";
            CmbNomineeID1.Enabled = false;
            CmbNomineeID1.Items.Clear();
            CmbNomineeID1.Items.Add("--Select--");
            txtNomineeID1.ClientEnabled = false;
            txtNomineeID1.Text = "";
            chkNomineeMinor1.Enabled = false;
            // Setting Checked from code does not raise the CheckedChanged event, so the guardian
            // block is cleared by calling the helper directly.
            chkNomineeMinor1.Checked = false;
            ChckedUnCheckNomineeMinor1();
        }
    }
    #endregion


    #region ------boo hoo ---Nominee2---- hoo hoo---------
    /// <summary>
    /// Second nominee checkbox: the same steps as ChckedChangedNominee1, applied to the controls
    /// ending in 2, and it clears the second guardian block when unticked.
    /// </summary>
    protected void ChckedChangedNominee2(object sender, EventArgs e)
    {

        if (chkNominee2.Checked == true)
        {
            txtNomenee2.ClientEnabled = true;
            txtNomenee2.Focus();
            txtShareNominee2.ClientEnabled = true;
            CmbNomineeRelation2.Enabled = true;
            string[,] ddlRelation;
            ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation2);
            CmbNomineeRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
            txtNomineeAddress2.ClientEnabled = true;
            CmbNomineeCountry2.Enabled = true;
            // The full country list is loaded, as for the first nominee; the second nominee's
            // state and city wait for its country handler.
            DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            CmbNomineeCountry2.DataSource = dtCountry;
            CmbNomineeCountry2.DataBind();
            cmbNomineeState2.Enabled = true;
            cmbNomineeCity2.Enabled = true;
            txtNomineePIN2.ClientEnabled = true;
            txtNomineeMobPh2.ClientEnabled = true;
            txtNomineeEmail2.ClientEnabled = true;


            CmbNomineeID2.Enabled = true;
            // Rebuilt from empty so the list always holds the same seven items whose texts
            // btnSave_Click checks.
            CmbNomineeID2.Items.Clear();
            CmbNomineeID2.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeID2.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeID2.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeID2.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeID2.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeID2.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeID2.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeID2.ClientEnabled = true;
            chkNomineeMinor2.Enabled = true;
        }
        else
        {
            txtNomenee2.ClientEnabled = false;
            txtNomenee2.Text = "";
            txtShareNominee2.ClientEnabled = false;
            // Reset to 0.00 for the same reason as the first nominee: the box must still parse and
            // must add nothing to the total.
            txtShareNominee2.Text = "0.00";
            CmbNomineeRelation2.Enabled = false;
            CmbNomineeRelation2.Items.Clear();
            CmbNomineeRelation2.Items.Add("--Select--");
            txtNomineeAddress2.ClientEnabled = false;
            txtNomineeAddress2.Text = "";
            CmbNomineeCountry2.Enabled = false;
            CmbNomineeCountry2.Items.Clear();
            CmbNomineeCountry2.Items.Add("--Select--");
            cmbNomineeState2.Enabled = false;
            cmbNomineeState2.Items.Clear();
            cmbNomineeState2.Items.Add("--Select--");
            cmbNomineeCity2.Enabled = false;
            cmbNomineeCity2.Items.Clear();
            cmbNomineeCity2.Items.Add("--Select--");
            txtNomineePIN2.ClientEnabled = false;
            txtNomineePIN2.Text = "";
            txtNomineeMobPh2.ClientEnabled = false;
            txtNomineeMobPh2.Text = "";
            txtNomineeEmail2.ClientEnabled = false;
            txtNomineeEmail2.Text = "";
            CmbNomineeID2.Enabled = false;
            CmbNomineeID2.Items.Clear();
            CmbNomineeID2.Items.Add("--Select--");
            txtNomineeID2.ClientEnabled = false;
            txtNomineeID2.Text = "";
            chkNomineeMinor2.Enabled = false;
            chkNomineeMinor2.Checked = false;
            // Unticks the second minor box and clears its guardian block through a direct call,
            // since setting Checked raises no event.
            ChckedUnCheckNomineeMinor2();
        }
    }
    #endregion


    #region ------boo hoo ---Nominee3---- hoo hoo---------
    /// <summary>
    /// Third nominee checkbox: the same steps as ChckedChangedNominee1, applied to the controls
    /// ending in 3.
    /// </summary>
    protected void ChckedChangedNominee3(object sender, EventArgs e)
    {

        if (chkNominee3.Checked == true)
        {
            txtNomenee3.ClientEnabled = true;
            txtNomenee3.Focus();
            txtShareNominee3.ClientEnabled = true;
            CmbNomineeRelation3.Enabled = true;
            string[,] ddlRelation;
            ddlRelation = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelation, CmbNomineeRelation3);
            CmbNomineeRelation3.Items.Insert(0, new ListItem("--Select--", "0"));
            txtNomineeAddress3.ClientEnabled = true;
            CmbNomineeCountry3.Enabled = true;
            DataTable dtCountry = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            CmbNomineeCountry3.DataSource = dtCountry;
            CmbNomineeCountry3.DataBind();
            cmbNomineeState3.Enabled = true;
            cmbNomineeCity3.Enabled = true;
            txtNomineePIN3.ClientEnabled = true;
            txtNomineeMobPh3.ClientEnabled = true;
            txtNomineeEmail3.ClientEnabled = true;

            CmbNomineeID3.Enabled = true;
            // Rebuilt from empty so the third nominee's ID types match the labels btnSave_Click
            // compares.
            CmbNomineeID3.Items.Clear();
            CmbNomineeID3.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeID3.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeID3.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeID3.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeID3.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeID3.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeID3.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeID3.ClientEnabled = true;
            chkNomineeMinor3.Enabled = true;
        }
        else
        {
            txtNomenee3.ClientEnabled = false;
            txtNomenee3.Text = "";
            txtShareNominee3.ClientEnabled = false;
            // Reset to 0.00 so the third share still parses and adds nothing to the 100 total.
            txtShareNominee3.Text = "0.00";
            CmbNomineeRelation3.Enabled = false;
            CmbNomineeRelation3.Items.Clear();
            CmbNomineeRelation3.Items.Add("--Select--");
            txtNomineeAddress3.ClientEnabled = false;
            txtNomineeAddress3.Text = "";
            CmbNomineeCountry3.Enabled = false;
            CmbNomineeCountry3.Items.Clear();
            CmbNomineeCountry3.Items.Add("--Select--");
            cmbNomineeState3.Enabled = false;
            cmbNomineeState3.Items.Clear();
            cmbNomineeState3.Items.Add("--Select--");
            cmbNomineeCity3.Enabled = false;
            cmbNomineeCity3.Items.Clear();
            cmbNomineeCity3.Items.Add("--Select--");
            txtNomineePIN3.ClientEnabled = false;
            txtNomineePIN3.Text = "";
            txtNomineeMobPh3.ClientEnabled = false;
            txtNomineeMobPh3.Text = "";
            txtNomineeEmail3.ClientEnabled = false;
            txtNomineeEmail3.Text = "";
            CmbNomineeID3.Enabled = false;
            CmbNomineeID3.Items.Clear();
            CmbNomineeID3.Items.Add("--Select--");
            txtNomineeID3.ClientEnabled = false;
            txtNomineeID3.Text = "";
            chkNomineeMinor3.Enabled = false;
            chkNomineeMinor3.Checked = false;
            // Clears the third guardian block through a direct call, for the same reason as the
            // other two nominees.
            ChckedUnCheckNomineeMinor3();
        }
    }
    #endregion

    #region ------Numeric id for lookups---------

    /// <summary>
    /// Normalises a list value before it goes into a lookup filter. Text that int.TryParse accepts
    /// comes back as the plain digits of the parsed number, and anything else becomes 0. Examples:
    /// 12 gives 12, a padded ' 7 ' gives 7, -3 gives -3, and the placeholder value --Select-- or an
    /// empty string gives 0. Only digits and a sign can therefore reach the filter strings built by
    /// the country and state handlers.
    /// </summary>
    private static string ToSqlId(string value)
    {
        int id;
        // TryParse with its default integer style permits surrounding white space and a leading
        // sign but no decimal point or thousands separator, so 1,000 or 5.0 both return 0.
        return int.TryParse(value, out id) ? id.ToString() : "0";
    }
    #endregion

    #region ------boo hoo ---CountryChanged1---- hoo hoo---------

    /// <summary>
    /// Runs when the first nominee's country changes on a postback. It resets the state and city
    /// lists to one placeholder each, then loads the states whose countryId matches the selected
    /// country, so no stale city can remain under a new country. Choosing the placeholder gives a
    /// countryId of 0 through ToSqlId. The other five country handlers below repeat this for
    /// nominees 2 and 3 and for the three guardian blocks.
    /// </summary>
    protected void CmbNomineeCountry1_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeState1.Items.Clear();
        cmbNomineeState1.Items.Add("--Select--");
        cmbNomineeCity1.Items.Clear();
        cmbNomineeCity1.Items.Add("--Select--");

        // The selected value is the cou_id of the chosen country, or the placeholder's value when
        // --Select-- is chosen.
        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(CmbNomineeCountry1.SelectedItem.Value));
        cmbNomineeState1.DataSource = dt;
        cmbNomineeState1.DataBind();
        cmbNomineeState1.Focus();
        // A DropDownList with items and no explicit selection reports its first item as selected,
        // so after the rebind this marks the first state item.
        cmbNomineeState1.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---StateChanged1---- hoo hoo---------

    /// <summary>
    /// Reloads the city list for the chosen state while leaving the state list untouched, so the
    /// user's pick stays in place.
    /// </summary>
    protected void cmbNomineeState1_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeCity1.Items.Clear();
        cmbNomineeCity1.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeState1.SelectedItem.Value));
        cmbNomineeCity1.DataSource = dt;
        cmbNomineeCity1.DataBind();
        cmbNomineeCity1.Focus();
        // Unlike the other state handlers, which re-mark the city list's selected item, this one
        // re-marks the state list's chosen item.
        cmbNomineeState1.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---CountryChanged2---- hoo hoo---------

    /// <summary>
    /// Second nominee: the same reset and state reload as the first, driven by CmbNomineeCountry2.
    /// </summary>
    protected void CmbNomineeCountry2_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeState2.Items.Clear();
        cmbNomineeState2.Items.Add("--Select--");
        cmbNomineeCity2.Items.Clear();
        cmbNomineeCity2.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(CmbNomineeCountry2.SelectedItem.Value));
        cmbNomineeState2.DataSource = dt;
        cmbNomineeState2.DataBind();
        cmbNomineeState2.Focus();
        cmbNomineeState2.SelectedItem.Selected = true;


    }
    #endregion

    #region ------boo hoo ---StateChanged2---- hoo hoo---------

    /// <summary>
    /// Reloads cities for the second nominee's chosen state; after the bind the city list's first
    /// item is the selected one.
    /// </summary>
    protected void cmbNomineeState2_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeCity2.Items.Clear();
        cmbNomineeCity2.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeState2.SelectedItem.Value));
        cmbNomineeCity2.DataSource = dt;
        cmbNomineeCity2.DataBind();
        cmbNomineeCity2.Focus();
        cmbNomineeCity2.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---CountryChanged3---- hoo hoo---------

    /// <summary>
    /// Third nominee: the same reset and state reload, driven by CmbNomineeCountry3.
    /// </summary>
    protected void CmbNomineeCountry3_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeState3.Items.Clear();
        cmbNomineeState3.Items.Add("--Select--");
        cmbNomineeCity3.Items.Clear();
        cmbNomineeCity3.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(CmbNomineeCountry3.SelectedItem.Value));
        cmbNomineeState3.DataSource = dt;
        cmbNomineeState3.DataBind();
        cmbNomineeState3.Focus();
        cmbNomineeState3.SelectedItem.Selected = true;


    }
    #endregion

    #region ------boo hoo ---StateChanged3---- hoo hoo---------

    /// <summary>
    /// Reloads cities for the third nominee's chosen state, leaving the state list as picked.
    /// </summary>
    protected void cmbNomineeState3_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeCity3.Items.Clear();
        cmbNomineeCity3.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeState3.SelectedItem.Value));
        cmbNomineeCity3.DataSource = dt;
        cmbNomineeCity3.DataBind();
        cmbNomineeCity3.Focus();
        cmbNomineeCity3.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---CountryMinorChanged1---- hoo hoo---------

    /// <summary>
    /// First guardian: the same cascade as the nominee country handler, applied to the Minor
    /// country, state and city lists.
    /// </summary>
    protected void cmbNomineeMinorCountry1_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeMinorState1.Items.Clear();
        cmbNomineeMinorState1.Items.Add("--Select--");
        cmbNomineeMinorCity1.Items.Clear();
        cmbNomineeMinorCity1.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(cmbNomineeMinorCountry1.SelectedItem.Value));
        cmbNomineeMinorState1.DataSource = dt;
        cmbNomineeMinorState1.DataBind();
        cmbNomineeMinorState1.Focus();
        cmbNomineeMinorState1.SelectedItem.Selected = true;



    }
    #endregion

    #region ------boo hoo ---StateMinorChanged1---- hoo hoo---------

    /// <summary>
    /// Reloads the first guardian's cities for the chosen state.
    /// </summary>
    protected void cmbNomineeMinorState1_SelectedIndexChanged(object sender, EventArgs e)
    {

        cmbNomineeMinorCity1.Items.Clear();
        cmbNomineeMinorCity1.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeMinorState1.SelectedItem.Value));
        cmbNomineeMinorCity1.DataSource = dt;
        cmbNomineeMinorCity1.DataBind();
        cmbNomineeMinorCity1.Focus();
        cmbNomineeMinorCity1.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---CountryMinorChanged2---- hoo hoo-----------

    /// <summary>
    /// Second guardian: resets state and city, then loads the states of the chosen country.
    /// </summary>
    protected void cmbNomineeMinorCountry2_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeMinorState2.Items.Clear();
        cmbNomineeMinorState2.Items.Add("--Select--");
        cmbNomineeMinorCity2.Items.Clear();
        cmbNomineeMinorCity2.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(cmbNomineeMinorCountry2.SelectedItem.Value));
        cmbNomineeMinorState2.DataSource = dt;
        cmbNomineeMinorState2.DataBind();
        cmbNomineeMinorState2.Focus();
        cmbNomineeMinorState2.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---StateMinorChanged2---- hoo hoo---------

    /// <summary>
    /// Reloads the second guardian's cities for the chosen state.
    /// </summary>
    protected void cmbNomineeMinorState2_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeMinorCity2.Items.Clear();
        cmbNomineeMinorCity2.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeMinorState2.SelectedItem.Value));
        cmbNomineeMinorCity2.DataSource = dt;
        cmbNomineeMinorCity2.DataBind();
        cmbNomineeMinorCity2.Focus();
        cmbNomineeMinorCity2.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---CountryMninorChanged3---- hoo hoo---------

    /// <summary>
    /// Third guardian: resets state and city, then loads the states of the chosen country.
    /// </summary>
    protected void cmbNomineeMinorCountry3_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeMinorState3.Items.Clear();
        cmbNomineeMinorState3.Items.Add("--Select--");
        cmbNomineeMinorCity3.Items.Clear();
        cmbNomineeMinorCity3.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_state", "id,state", "countryId=" + ToSqlId(cmbNomineeMinorCountry3.SelectedItem.Value));
        cmbNomineeMinorState3.DataSource = dt;
        cmbNomineeMinorState3.DataBind();
        cmbNomineeMinorState3.Focus();
        cmbNomineeMinorState3.SelectedItem.Selected = true;
    }
    #endregion

    #region ------boo hoo ---StateMinorChanged3---- hoo hoo---------
    /// <summary>
    /// Reloads the third guardian's cities for the chosen state.
    /// </summary>
    protected void cmbNomineeMinorState3_SelectedIndexChanged(object sender, EventArgs e)
    {
        cmbNomineeMinorCity3.Items.Clear();
        cmbNomineeMinorCity3.Items.Add("--Select--");

        DataTable dt = oDBEngine.GetDataTable("tbl_master_city", "city_id,city_name as City", "state_id=" + ToSqlId(cmbNomineeMinorState3.SelectedItem.Value));
        cmbNomineeMinorCity3.DataSource = dt;
        cmbNomineeMinorCity3.DataBind();
        cmbNomineeMinorCity3.Focus();
        cmbNomineeMinorCity3.SelectedItem.Selected = true;
    }
    #endregion





    #region ------boo hoo ---NomineeMinor1---- hoo hoo---------
    /// <summary>
    /// Thin event handler; the work lives in ChckedUnCheckNomineeMinor1 so that the first nominee's
    /// uncheck path can reuse it without raising an event.
    /// </summary>
    protected void ChckedChangedNomineeMinor1(object sender, EventArgs e)
    {
        ChckedUnCheckNomineeMinor1();
    }
    /// <summary>
    /// Sets up or clears the first guardian block from the current state of chkNomineeMinor1. When
    /// ticked, it enables every guardian field, loads all countries and the relation list, rebuilds
    /// the seven ID-type items and empties the date of birth. When unticked, it disables the block,
    /// blanks its text and reduces each list to one placeholder, whose value btnSave_Click maps to
    /// 0.
    /// </summary>
    public void ChckedUnCheckNomineeMinor1()
    {
        if (chkNomineeMinor1.Checked == true)
        {
            txtNomineeMinorDOB1.ClientEnabled = true;

            txtNomineeMinorGurdianName1.ClientEnabled = true;
            txtNomineeMinorAddress1.ClientEnabled = true;
            cmbNomineeMinorCountry1.Enabled = true;
            // All countries are loaded with no filter, as in the nominee handler; the guardian's
            // state and city lists wait for cmbNomineeMinorCountry1_SelectedIndexChanged.
            DataTable dtCMinor = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            cmbNomineeMinorCountry1.DataSource = dtCMinor;
            cmbNomineeMinorCountry1.DataBind();
            cmbNomineeMinorState1.Enabled = true;
            cmbNomineeMinorCity1.Enabled = true;
            txtNomineeMinorPIN1.ClientEnabled = true;
            txtNomineeMinorMobPh1.ClientEnabled = true;
            txtNomineeMinorEmail1.ClientEnabled = true;

            CmbNomineeMinorRelation1.Enabled = true;
            string[,] ddlRelationMinor;
            ddlRelationMinor = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelationMinor, CmbNomineeMinorRelation1);
            CmbNomineeMinorRelation1.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID1.Enabled = true;
            // Cleared first so the list holds exactly the placeholder and six types, whose texts
            // btnSave_Click compares when checking that an ID value was typed.
            CmbNomineeMinorGurdianID1.Items.Clear();
            CmbNomineeMinorGurdianID1.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID1.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeMinorGurdianID1.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeMinorGurdianID1.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeMinorGurdianID1.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeMinorGurdianID1.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeMinorGurdianID1.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeMinorGurdianID1.ClientEnabled = true;
            txtNomineeMinorDOB1.Focus();
            // The date is blanked on every tick, so unticking and ticking the box again discards
            // any date already entered.
            txtNomineeMinorDOB1.Text = "";
        }
        else
        {
            // Clearing the text as well as disabling it means btnSave_Click sends empty guardian
            // values for a nominee who is no longer marked as a minor.
            txtNomineeMinorDOB1.ClientEnabled = false;
            txtNomineeMinorDOB1.Text = "";
            txtNomineeMinorGurdianName1.ClientEnabled = false;
            txtNomineeMinorGurdianName1.Text = "";
            txtNomineeMinorAddress1.ClientEnabled = false;
            txtNomineeMinorAddress1.Text = "";
            cmbNomineeMinorCountry1.Enabled = false;
            cmbNomineeMinorCountry1.Items.Clear();
            cmbNomineeMinorCountry1.Items.Add("--Select--");
            cmbNomineeMinorState1.Enabled = false;
            cmbNomineeMinorState1.Items.Clear();
            cmbNomineeMinorState1.Items.Add("--Select--");
            cmbNomineeMinorCity1.Enabled = false;
            cmbNomineeMinorCity1.Items.Clear();
            cmbNomineeMinorCity1.Items.Add("--Select--");
            txtNomineeMinorPIN1.ClientEnabled = false;
            txtNomineeMinorPIN1.Text = "";
            txtNomineeMinorMobPh1.ClientEnabled = false;
            txtNomineeMinorMobPh1.Text = "";
            txtNomineeMinorEmail1.ClientEnabled = false;
            txtNomineeMinorEmail1.Text = "";
            CmbNomineeMinorRelation1.Enabled = false;
            CmbNomineeMinorRelation1.Items.Clear();
            CmbNomineeMinorRelation1.Items.Add("--Select--");
            CmbNomineeMinorGurdianID1.Enabled = false;
            CmbNomineeMinorGurdianID1.Items.Clear();
            CmbNomineeMinorGurdianID1.Items.Add("--Select--");
            txtNomineeMinorGurdianID1.ClientEnabled = false;
            txtNomineeMinorGurdianID1.Text = "";
        }
    }
    #endregion


    #region ------boo hoo ---NomineeMinor2---- hoo hoo---------
    /// <summary>
    /// Thin handler so the second nominee's uncheck path can call ChckedUnCheckNomineeMinor2
    /// directly.
    /// </summary>
    protected void ChckedChangedNomineeMinor2(object sender, EventArgs e)
    {
        ChckedUnCheckNomineeMinor2();
    }
    /// <summary>
    /// The second guardian block: the same enable-and-fill or disable-and-clear steps as
    /// ChckedUnCheckNomineeMinor1, on the controls ending in 2.
    /// </summary>
    public void ChckedUnCheckNomineeMinor2()
    {
        if (chkNomineeMinor2.Checked == true)
        {
            txtNomineeMinorDOB2.ClientEnabled = true;
            txtNomineeMinorGurdianName2.ClientEnabled = true;
            txtNomineeMinorAddress2.ClientEnabled = true;
            cmbNomineeMinorCountry2.Enabled = true;
            DataTable dtCMinor = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            cmbNomineeMinorCountry2.DataSource = dtCMinor;
            cmbNomineeMinorCountry2.DataBind();
            cmbNomineeMinorState2.Enabled = true;
            cmbNomineeMinorCity2.Enabled = true;
            txtNomineeMinorPIN2.ClientEnabled = true;
            txtNomineeMinorMobPh2.ClientEnabled = true;
            txtNomineeMinorEmail2.ClientEnabled = true;

            CmbNomineeMinorRelation2.Enabled = true;
            string[,] ddlRelationMinor;
            ddlRelationMinor = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelationMinor, CmbNomineeMinorRelation2);
            CmbNomineeMinorRelation2.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID2.Enabled = true;
            CmbNomineeMinorGurdianID2.Items.Clear();
            CmbNomineeMinorGurdianID2.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID2.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeMinorGurdianID2.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeMinorGurdianID2.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeMinorGurdianID2.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeMinorGurdianID2.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeMinorGurdianID2.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeMinorGurdianID2.ClientEnabled = true;
            txtNomineeMinorDOB2.Focus();
            // As for the first minor, ticking the box again clears any date already entered.
            txtNomineeMinorDOB2.Text = "";
        }
        else
        {
            txtNomineeMinorDOB2.ClientEnabled = false;
            txtNomineeMinorDOB2.Text = "";
            txtNomineeMinorGurdianName2.ClientEnabled = false;
            txtNomineeMinorGurdianName2.Text = "";
            txtNomineeMinorAddress2.ClientEnabled = false;
            txtNomineeMinorAddress2.Text = "";
            cmbNomineeMinorCountry2.Enabled = false;
            cmbNomineeMinorCountry2.Items.Clear();
            cmbNomineeMinorCountry2.Items.Add("--Select--");
            cmbNomineeMinorState2.Enabled = false;
            cmbNomineeMinorState2.Items.Clear();
            cmbNomineeMinorState2.Items.Add("--Select--");
            cmbNomineeMinorCity2.Enabled = false;
            cmbNomineeMinorCity2.Items.Clear();
            cmbNomineeMinorCity2.Items.Add("--Select--");
            txtNomineeMinorPIN2.ClientEnabled = false;
            txtNomineeMinorPIN2.Text = "";
            txtNomineeMinorMobPh2.ClientEnabled = false;
            txtNomineeMinorMobPh2.Text = "";
            txtNomineeMinorEmail2.ClientEnabled = false;
            txtNomineeMinorEmail2.Text = "";

            CmbNomineeMinorRelation2.Enabled = false;
            CmbNomineeMinorRelation2.Items.Clear();
            CmbNomineeMinorRelation2.Items.Add("--Select--");
            CmbNomineeMinorGurdianID2.Enabled = false;
            CmbNomineeMinorGurdianID2.Items.Clear();
            CmbNomineeMinorGurdianID2.Items.Add("--Select--");
            txtNomineeMinorGurdianID2.ClientEnabled = false;
            txtNomineeMinorGurdianID2.Text = "";
        }
    }
    #endregion


    #region ------boo hoo ---NomineeMinor3---- hoo hoo---------
    /// <summary>
    /// Thin handler so the third nominee's uncheck path can call ChckedUnCheckNomineeMinor3
    /// directly.
    /// </summary>
    protected void ChckedChangedNomineeMinor3(object sender, EventArgs e)
    {
        ChckedUnCheckNomineeMinor3();
    }
    /// <summary>
    /// The third guardian block: the same enable-and-fill or disable-and-clear steps as the first,
    /// on the controls ending in 3.
    /// </summary>
    public void ChckedUnCheckNomineeMinor3()
    {
        if (chkNomineeMinor3.Checked == true)
        {
            txtNomineeMinorDOB3.ClientEnabled = true;
            txtNomineeMinorGurdianName3.ClientEnabled = true;
            txtNomineeMinorAddress3.ClientEnabled = true;
            cmbNomineeMinorCountry3.Enabled = true;
            DataTable dtCMinor = oDBEngine.GetDataTable("tbl_master_country", "cou_id,cou_country as Country", null);
            cmbNomineeMinorCountry3.DataSource = dtCMinor;
            cmbNomineeMinorCountry3.DataBind();
            cmbNomineeMinorState3.Enabled = true;
            cmbNomineeMinorCity3.Enabled = true;
            txtNomineeMinorPIN3.ClientEnabled = true;
            txtNomineeMinorMobPh3.ClientEnabled = true;
            txtNomineeMinorEmail3.ClientEnabled = true;

            CmbNomineeMinorRelation3.Enabled = true;
            string[,] ddlRelationMinor;
            ddlRelationMinor = oDBEngine.GetFieldValue("tbl_master_familyrelationship", "fam_id, fam_familyRelationship", null, 2, "fam_familyRelationship");
            oDBEngine.AddDataToDropDownList(ddlRelationMinor, CmbNomineeMinorRelation3);
            CmbNomineeMinorRelation3.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID3.Enabled = true;
            CmbNomineeMinorGurdianID3.Items.Clear();
            CmbNomineeMinorGurdianID3.Items.Insert(0, new ListItem("--Select--", "0"));
            CmbNomineeMinorGurdianID3.Items.Insert(1, new ListItem("Photograph & Signature", "1"));
            CmbNomineeMinorGurdianID3.Items.Insert(2, new ListItem("PAN", "2"));
            CmbNomineeMinorGurdianID3.Items.Insert(3, new ListItem("Aadhaar", "3"));
            CmbNomineeMinorGurdianID3.Items.Insert(4, new ListItem("Saving Bank account no.", "4"));
            CmbNomineeMinorGurdianID3.Items.Insert(5, new ListItem("Proof of Identity", "5"));
            CmbNomineeMinorGurdianID3.Items.Insert(6, new ListItem("Demat Account ID", "6"));
            txtNomineeMinorGurdianID3.ClientEnabled = true;
            txtNomineeMinorDOB3.Focus();
            // Ticking the box again clears the third minor's date of birth as well.
            txtNomineeMinorDOB3.Text = "";
        }
        else
        {
            txtNomineeMinorDOB3.ClientEnabled = false;
            txtNomineeMinorDOB3.Text = "";
            txtNomineeMinorGurdianName3.ClientEnabled = false;
            txtNomineeMinorGurdianName3.Text = "";
            txtNomineeMinorAddress3.ClientEnabled = false;
            txtNomineeMinorAddress3.Text = "";
            cmbNomineeMinorCountry3.Enabled = false;
            cmbNomineeMinorCountry3.Items.Clear();
            cmbNomineeMinorCountry3.Items.Add("--Select--");
            cmbNomineeMinorState3.Enabled = false;
            cmbNomineeMinorState3.Items.Clear();
            cmbNomineeMinorState3.Items.Add("--Select--");
            cmbNomineeMinorCity3.Enabled = false;
            cmbNomineeMinorCity3.Items.Clear();
            cmbNomineeMinorCity3.Items.Add("--Select--");
            txtNomineeMinorPIN3.ClientEnabled = false;
            txtNomineeMinorPIN3.Text = "";
            txtNomineeMinorMobPh3.ClientEnabled = false;
            txtNomineeMinorMobPh3.Text = "";
            txtNomineeMinorEmail3.ClientEnabled = false;
            txtNomineeMinorEmail3.Text = "";
            CmbNomineeMinorRelation3.Enabled = false;
            CmbNomineeMinorRelation3.Items.Clear();
            CmbNomineeMinorRelation3.Items.Add("--Select--");
            CmbNomineeMinorGurdianID3.Enabled = false;
            CmbNomineeMinorGurdianID3.Items.Clear();
            CmbNomineeMinorGurdianID3.Items.Add("--Select--");
            txtNomineeMinorGurdianID3.ClientEnabled = false;
            txtNomineeMinorGurdianID3.Text = "";
        }
    }
    #endregion




    #region -----NominSave---------------

    #region -----NominSave---------------


    /// <summary>
    /// Parsed share percentages, set in btnSave_Click from the three share boxes and used only for
    /// the 100 percent check; the saved values are the text of the boxes, not these fields.
    /// </summary>
    private decimal NomineShare1;
    private decimal NomineShare2;
    private decimal NomineShare3;




    /// <summary>
    /// Saves the edits in three stages. First, the entry-profile check stops any user whose profile
    /// is not F. Then, if a record was fetched and no nominee box is ticked, the record is deleted;
    /// otherwise shares, names, ID values and guardian details are checked in a fixed order, and
    /// the first failure shows an alert and returns without saving. Records that pass go to the
    /// stored procedure as AddOREdit. The delete and save paths both end with the success alert.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // The DataSet comes from the view state written by NomineeBind on the first request; the
        // page field is new on this postback and has not been filled.
        dsNomineeDetail = (DataSet)ViewState["dataset"];

        // Only the exact value F passes; Page_Load refreshed this Session copy earlier in the same
        // request.
        if (Session["userEntryProfileNominee"].ToString() != "F")
        {
            // With addScriptTags set to true the framework wraps the alert in script tags. Every
            // alert in this method uses the key nomineealert, which causes no clash because each
            // one is followed by a return.
            Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('You have no Rights to Save.');", true);
            txtNomenee1.Focus();
            return;
        }

        // The delete applies only when a record exists and all three boxes are unticked. With no
        // record and nothing ticked, the else branch runs instead. If the share boxes parse, the
        // name checks pass, the share block is skipped because nothing is ticked, and AddOREdit is
        // sent with all three IsDetails flags false.
        if (dsNomineeDetail.Tables[0].Rows.Count > 0 && chkNominee1.Checked == false && chkNominee2.Checked == false && chkNominee3.Checked == false)
        {
            // Reads the same DBConnectionDefault key that oDBEngine and NomineeBind use.
            string conStr = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            SqlConnection Objconn = new SqlConnection(conStr);
            Objconn.Open();
            SqlCommand cmd = new SqlCommand("PRC_CONTACTNOMINEEINSERTUPDATEFETCH", Objconn);
            cmd.CommandType = CommandType.StoredProcedure;
            string type = Session["requesttype"].ToString();
            // The delete sends only the action, the contact id and the user id; the opt-out flag
            // is not part of this call.
            cmd.Parameters.AddWithValue("@Action", "DeleteNomineeDetails");
            cmd.Parameters.AddWithValue("@Cnt_internalId", intid);
            cmd.Parameters.AddWithValue("@USERID", System.Web.HttpContext.Current.Session["userid"]);
            cmd.ExecuteNonQuery();
            Objconn.Close();
        }
        else
        {
            // Each ticked nominee needs a name. The checks run for nominee 1, then 2, then 3, and
            // only the first failing one is reported.
            if (chkNominee1.Checked == true && txtNomenee1.Text.Length == 0)
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter atleast one Nominee Details of 1st Nominee.');", true);
                txtNomenee1.Focus();
                return;
            }
            if (chkNominee2.Checked == true && txtNomenee2.Text.Length == 0)
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter atleast one Nominee Details of 2nd Nominee.');", true);
                txtNomenee2.Focus();
                return;
            }
            if (chkNominee3.Checked == true && txtNomenee3.Text.Length == 0)
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter atleast one Nominee Details of 3rd Nominee.');", true);
                txtNomenee3.Focus();
                return;
            }

            // All three boxes are parsed whether ticked or not. An unticked box holds 0.00 after
            // its handler ran, or the stored share when ShowData filled it. Convert.ToDecimal
            // reads the text with the server's current culture.
            NomineShare1 = Convert.ToDecimal(txtShareNominee1.Text);
            NomineShare2 = Convert.ToDecimal(txtShareNominee2.Text);
            NomineShare3 = Convert.ToDecimal(txtShareNominee3.Text);


            // These checks apply only when at least one nominee is ticked. When nothing is ticked
            // at this point, which means no record was fetched, the whole block is skipped.
            if (chkNominee1.Checked == true || chkNominee2.Checked == true || chkNominee3.Checked == true)
            {
                // The shares must total exactly 100. Example: 33.33 + 33.33 + 33.34 = 100 passes,
                // while 33.33 three times is 99.99 and fails the lower check. Decimal arithmetic
                // keeps these sums exact.
                if (NomineShare1 + NomineShare2 + NomineShare3 > 100)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Nominee Share should not more than 100%.');", true);
                    txtShareNominee1.Focus();
                    return;
                }
                if (NomineShare1 + NomineShare2 + NomineShare3 < 100)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Nominee Share should not less than 100%.');", true);
                    txtShareNominee1.Focus();
                    return;
                }
                // For each nominee, choosing any of the six ID types and leaving the value empty
                // is refused. The placeholder, and the single --Select-- item that an unticked
                // nominee's list holds, match none of the six texts, so those nominees pass.
                if (CmbNomineeID1.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                if (CmbNomineeID1.SelectedItem.Text.Equals("PAN") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                if (CmbNomineeID1.SelectedItem.Text.Equals("Aadhaar") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                if (CmbNomineeID1.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                if (CmbNomineeID1.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                if (CmbNomineeID1.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeID1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 1st Nominee !');", true);
                    txtNomineeID1.Focus();
                    return;
                }
                // Second nominee: the same six checks against CmbNomineeID2 and txtNomineeID2.
                if (CmbNomineeID2.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                if (CmbNomineeID2.SelectedItem.Text.Equals("PAN") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                if (CmbNomineeID2.SelectedItem.Text.Equals("Aadhaar") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                if (CmbNomineeID2.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                if (CmbNomineeID2.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                if (CmbNomineeID2.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeID2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 2nd Nominee !');", true);
                    txtNomineeID2.Focus();
                    return;
                }
                // Third nominee: the same six checks against CmbNomineeID3 and txtNomineeID3.
                if (CmbNomineeID3.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }
                if (CmbNomineeID3.SelectedItem.Text.Equals("PAN") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }
                if (CmbNomineeID3.SelectedItem.Text.Equals("Aadhaar") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }
                if (CmbNomineeID3.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }
                if (CmbNomineeID3.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }
                if (CmbNomineeID3.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeID3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 3rd Nominee !');", true);
                    txtNomineeID3.Focus();
                    return;
                }

                if (txtNomenee1.Text.Length == 0 && txtNomenee2.Text.Length == 0 && txtNomenee3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter atleast one Nominee Details.');", true);
                    txtNomenee1.Focus();
                    return;
                }
                // A ticked minor box needs a guardian name. The guardian ID checks that follow use
                // the same six texts as the nominee ID checks.
                if (chkNomineeMinor1.Checked == true && txtNomineeMinorGurdianName1.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter Name of Guardian of 1st Minor.');", true);
                    txtNomineeMinorGurdianName1.Focus();
                    return;
                }
                if (chkNomineeMinor1.Checked == true)
                {
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        // The C# text \\' becomes \' in the emitted script, so the apostrophe in
                        // Minor's stays inside the JavaScript string.
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("PAN") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("Aadhaar") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID1.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeMinorGurdianID1.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 1st Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID1.Focus();
                        return;
                    }
                }
                // Second minor: the guardian name is checked first, then the same six guardian ID
                // checks.
                if (chkNomineeMinor2.Checked == true && txtNomineeMinorGurdianName2.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter Name of Guardian of 2nd Minor.');", true);
                    txtNomineeMinorGurdianName2.Focus();
                    return;
                }
                if (chkNomineeMinor2.Checked == true)
                {
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("PAN") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("Aadhaar") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID2.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeMinorGurdianID2.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 2nd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID2.Focus();
                        return;
                    }
                }
                // Third minor: the guardian name is checked first, then the same six guardian ID
                // checks.
                if (chkNomineeMinor3.Checked == true && txtNomineeMinorGurdianName3.Text.Length == 0)
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Please Enter Name of Guardian of 3rd Minor.');", true);
                    txtNomineeMinorGurdianName3.Focus();
                    return;
                }
                if (chkNomineeMinor3.Checked == true)
                {
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("Photograph & Signature") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Photograph & Signature for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("PAN") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid PAN for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("Aadhaar") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Aadhaar for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("Saving Bank account no.") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Saving Bank account no. for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("Proof of Identity") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Proof of Identity for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                    if (CmbNomineeMinorGurdianID3.SelectedItem.Text.Equals("Demat Account ID") && txtNomineeMinorGurdianID3.Text.Length == 0)
                    {
                        Page.ClientScript.RegisterStartupScript(GetType(), "nomineealert", "alert('Enter valid Demat Account ID for 3rd Minor\\'s Guardian !');", true);
                        txtNomineeMinorGurdianID3.Focus();
                        return;
                    }
                }

            }

            // Uses the same connection setting as the delete branch. The save sends every field of
            // all three nominees and guardians in one call, whether or not a block is ticked, so
            // disabled blocks are sent with their cleared values.
            string conStr = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            SqlConnection Objconn = new SqlConnection(conStr);
            Objconn.Open();
            SqlCommand cmd = new SqlCommand("PRC_CONTACTNOMINEEINSERTUPDATEFETCH", Objconn);
            cmd.CommandType = CommandType.StoredProcedure;
            string type = Session["requesttype"].ToString();
            // AddOREdit covers both a new record and an update; the stored procedure decides which
            // of the two happens.
            cmd.Parameters.AddWithValue("@Action", "AddOREdit");
            cmd.Parameters.AddWithValue("@Cnt_internalId", intid);
            cmd.Parameters.AddWithValue("@Nominee_IsDetails1", chkNominee1.Checked);
            cmd.Parameters.AddWithValue("@Nominee_Name1", txtNomenee1.Text);
            cmd.Parameters.AddWithValue("@Nominee_IsDetails2", chkNominee2.Checked);
            cmd.Parameters.AddWithValue("@Nominee_Name2", txtNomenee2.Text);
            cmd.Parameters.AddWithValue("@Nominee_IsDetails3", chkNominee3.Checked);
            cmd.Parameters.AddWithValue("@Nominee_Name3", txtNomenee3.Text);
            // Shares are sent as the raw text of the boxes, not as the parsed NomineShare values.
            cmd.Parameters.AddWithValue("@Nominee_Share1", txtShareNominee1.Text);
            cmd.Parameters.AddWithValue("@Nominee_Share2", txtShareNominee2.Text);
            cmd.Parameters.AddWithValue("@Nominee_Share3", txtShareNominee3.Text);
            // Lists reset by the handlers carry an item whose value is the text --Select--. This
            // maps it to 0, so every unset list reaches the procedure as 0, the same value
            // DDLBind's placeholder already has. The same mapping follows for every relation,
            // country, state, city and ID-type list.
            if (CmbNomineeRelation1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation1", CmbNomineeRelation1.SelectedItem.Value);
            }
            if (CmbNomineeRelation2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation2", CmbNomineeRelation2.SelectedItem.Value);
            }
            if (CmbNomineeRelation3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Relation3", CmbNomineeRelation3.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_Address1", txtNomineeAddress1.Text);
            if (CmbNomineeCountry1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Country1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Country1", CmbNomineeCountry1.SelectedItem.Value);
            }
            if (cmbNomineeState1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_State1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_State1", cmbNomineeState1.SelectedItem.Value);
            }
            if (cmbNomineeCity1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_City1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_City1", cmbNomineeCity1.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_PinCode1", txtNomineePIN1.Text);
            cmd.Parameters.AddWithValue("@Nominee_Address2", txtNomineeAddress2.Text);
            if (CmbNomineeCountry2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Country2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Country2", CmbNomineeCountry2.SelectedItem.Value);
            }
            if (cmbNomineeState2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_State2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_State2", cmbNomineeState2.SelectedItem.Value);
            }
            if (cmbNomineeCity2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_City2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_City2", cmbNomineeCity2.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_PinCode2", txtNomineePIN2.Text);
            cmd.Parameters.AddWithValue("@Nominee_Address3", txtNomineeAddress3.Text);
            if (CmbNomineeCountry3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_Country3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_Country3", CmbNomineeCountry3.SelectedItem.Value);
            }
            if (cmbNomineeState3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_State3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_State3", cmbNomineeState3.SelectedItem.Value);
            }
            if (cmbNomineeCity3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_City3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_City3", cmbNomineeCity3.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_PinCode3", txtNomineePIN3.Text);
            cmd.Parameters.AddWithValue("@Nominee_MobilePhone1", txtNomineeMobPh1.Text);
            cmd.Parameters.AddWithValue("@Nominee_MobilePhone2", txtNomineeMobPh2.Text);
            cmd.Parameters.AddWithValue("@Nominee_MobilePhone3", txtNomineeMobPh3.Text);
            cmd.Parameters.AddWithValue("@Nominee_Email1", txtNomineeEmail1.Text);
            cmd.Parameters.AddWithValue("@Nominee_Email2", txtNomineeEmail2.Text);
            cmd.Parameters.AddWithValue("@Nominee_Email3", txtNomineeEmail3.Text);
            if (CmbNomineeID1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType1", CmbNomineeID1.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_IDValue1", txtNomineeID1.Text);
            if (CmbNomineeID2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType2", CmbNomineeID2.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_IDValue2", txtNomineeID2.Text);
            if (CmbNomineeID3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_IDType3", CmbNomineeID3.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_IDValue3", txtNomineeID3.Text);
            cmd.Parameters.AddWithValue("@Nominee_IsMinor1", chkNomineeMinor1.Checked);
            // The date editor's Value is null when no date is set, and then an empty string is
            // sent; otherwise the editor's value is passed as it is.
            if (txtNomineeMinorDOB1.Value != null)
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB1", txtNomineeMinorDOB1.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB1", "");
            }
            cmd.Parameters.AddWithValue("@Nominee_IsMinor2", chkNomineeMinor2.Checked);
            if (txtNomineeMinorDOB2.Value != null)
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB2", txtNomineeMinorDOB2.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB2", "");
            }
            cmd.Parameters.AddWithValue("@Nominee_IsMinor3", chkNomineeMinor3.Checked);
            if (txtNomineeMinorDOB3.Value != null)
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB3", txtNomineeMinorDOB3.Value);
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_MinorDOB3", "");
            }
            // Guardian names and details are sent for all three nominees even when the minor box
            // is unticked; in that case the uncheck handler has already blanked them.
            cmd.Parameters.AddWithValue("@Nominee_Guardian1", txtNomineeMinorGurdianName1.Text);
            cmd.Parameters.AddWithValue("@Nominee_Guardian2", txtNomineeMinorGurdianName2.Text);
            cmd.Parameters.AddWithValue("@Nominee_Guardian3", txtNomineeMinorGurdianName3.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnAddress1", txtNomineeMinorAddress1.Text);
            if (cmbNomineeMinorCountry1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry1", cmbNomineeMinorCountry1.SelectedItem.Value);
            }
            if (cmbNomineeMinorState1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState1", cmbNomineeMinorState1.SelectedItem.Value);
            }
            if (cmbNomineeMinorCity1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity1", cmbNomineeMinorCity1.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnPinCode1", txtNomineeMinorPIN1.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnAddress2", txtNomineeMinorAddress2.Text);
            if (cmbNomineeMinorCountry2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry2", cmbNomineeMinorCountry2.SelectedItem.Value);
            }
            if (cmbNomineeMinorState2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState2", cmbNomineeMinorState2.SelectedItem.Value);
            }
            if (cmbNomineeMinorCity2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity2", cmbNomineeMinorCity2.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnPinCode2", txtNomineeMinorPIN2.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnAddress3", txtNomineeMinorAddress3.Text);
            if (cmbNomineeMinorCountry3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCountry3", cmbNomineeMinorCountry3.SelectedItem.Value);
            }
            if (cmbNomineeMinorState3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnState3", cmbNomineeMinorState3.SelectedItem.Value);
            }
            if (cmbNomineeMinorCity3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnCity3", cmbNomineeMinorCity3.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnPinCode3", txtNomineeMinorPIN3.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnMobilePhone1", txtNomineeMinorMobPh1.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnMobilePhone2", txtNomineeMinorMobPh2.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnMobilePhone3", txtNomineeMinorMobPh3.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnEmail1", txtNomineeMinorEmail1.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnEmail2", txtNomineeMinorEmail2.Text);
            cmd.Parameters.AddWithValue("@Nominee_GrdnEmail3", txtNomineeMinorEmail3.Text);
            if (CmbNomineeMinorRelation1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation1", CmbNomineeMinorRelation1.SelectedItem.Value);
            }
            if (CmbNomineeMinorRelation2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation2", CmbNomineeMinorRelation2.SelectedItem.Value);
            }
            if (CmbNomineeMinorRelation3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnRelation3", CmbNomineeMinorRelation3.SelectedItem.Value);
            }
            if (CmbNomineeMinorGurdianID1.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType1", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType1", CmbNomineeMinorGurdianID1.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnIDValue1", txtNomineeMinorGurdianID1.Text);
            if (CmbNomineeMinorGurdianID2.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType2", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType2", CmbNomineeMinorGurdianID2.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnIDValue2", txtNomineeMinorGurdianID2.Text);
            if (CmbNomineeMinorGurdianID3.SelectedItem.Value == "--Select--")
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType3", "0");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Nominee_GrdnIDType3", CmbNomineeMinorGurdianID3.SelectedItem.Value);
            }
            cmd.Parameters.AddWithValue("@Nominee_GrdnIDValue3", txtNomineeMinorGurdianID3.Text);
            cmd.Parameters.AddWithValue("@USERID", System.Web.HttpContext.Current.Session["userid"]);
            // Opt-out is recorded only by this save call; the delete branch does not send it.
            cmd.Parameters.AddWithValue("@Nominee_OptedOut", chkOptOutNominee.Checked);
            cmd.ExecuteNonQuery();
            Objconn.Close();
        }
        // Reached after a delete or a save but never after a failed check, since every failed
        // check returns first. It calls the same client PageLoad function as DDLBind, under its
        // own key JScript3.
        Page.ClientScript.RegisterStartupScript(GetType(), "JScript3", "<script language='javascript'>PageLoad();</script>");
        
        // The success alert uses the key JScript, which DDLBind also uses but never on a postback,
        // so the two registrations do not meet in one request.
        Page.ClientScript.RegisterStartupScript(GetType(), "JScript", "<script>alert('Updated Succesfully')</script>");
    }


    #endregion -----NominSave---------------------







    #endregion

    #region -----btnCancel---------------
    /// <summary>
    /// Closes the edit window through the parent page's editwin object. Both branches register the
    /// same script under different keys, so the formtype query value changes only the key used.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        if (Request.QueryString["formtype"] != null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript4", "<script>parent.editwin.close();</script>");
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript2", "<script>parent.editwin.close();</script>");
        }

    }
    #endregion -----btnCancel---------------

    #region -----ASPXPageControl1---------------
    protected void ASPxPageControl1_ActiveTabChanged(object source, DevExpress.Web.ASPxTabControl.TabControlEventArgs e)
    {

    }

    #endregion

    #region ----SHOW DATA--------------
    /// <summary>
    /// Loads the saved record into the form on the first request. It calls NomineeBind so the lists
    /// hold the saved entries, then reads the row back from view state and copies each column into
    /// its control. Ticked flags enable their fields, text goes straight into the boxes, and list
    /// entries are selected by their display text. The opt-out flag is applied last so it can
    /// override the enabling done above.
    /// </summary>
    protected void ShowData(string InternalId)
    {
        NomineeBind();

        // This is the same DataSet NomineeBind has just stored, taken back out of view state.
        dsNomineeDetail = (DataSet)ViewState["dataset"];

        // With no saved row the form stays as DDLBind left it, with every checkbox unticked.
        if (dsNomineeDetail.Tables[0].Rows.Count > 0)
        {
            // A bit column prints as True or False, so the Trim and the comparison with True read
            // the flag, and any other text counts as unticked. Ticking here only enables the
            // fields; unlike ChckedChangedNominee1 it loads no lists and relies on NomineeBind for
            // them.
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsDetails1"].ToString().Trim() == "True")
            {
                chkNominee1.Checked = true;
                txtNomenee1.ClientEnabled = true;
                txtNomenee1.Focus();
                txtShareNominee1.ClientEnabled = true;
                CmbNomineeRelation1.Enabled = true;
                txtNomineeAddress1.ClientEnabled = true;
                CmbNomineeCountry1.Enabled = true;
                cmbNomineeState1.Enabled = true;
                cmbNomineeCity1.Enabled = true;
                txtNomineePIN1.ClientEnabled = true;
                txtNomineeMobPh1.ClientEnabled = true;
                txtNomineeEmail1.ClientEnabled = true;
                CmbNomineeID1.Enabled = true;
                txtNomineeID1.ClientEnabled = true;
                chkNomineeMinor1.Enabled = true;
            }
            else
            {
                chkNominee1.Checked = false;
            }
            // The name is copied even when the nominee is unticked, so a stored name can appear in
            // a disabled box.
            txtNomenee1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Name1"].ToString();

            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsDetails2"].ToString().Trim() == "True")
            {
                chkNominee2.Checked = true;
                txtNomenee2.ClientEnabled = true;
                txtNomenee2.Focus();
                txtShareNominee2.ClientEnabled = true;
                CmbNomineeRelation2.Enabled = true;
                txtNomineeAddress2.ClientEnabled = true;
                CmbNomineeCountry2.Enabled = true;
                cmbNomineeState2.Enabled = true;
                cmbNomineeCity2.Enabled = true;
                txtNomineePIN2.ClientEnabled = true;
                txtNomineeMobPh2.ClientEnabled = true;
                txtNomineeEmail2.ClientEnabled = true;
                CmbNomineeID2.Enabled = true;
                txtNomineeID2.ClientEnabled = true;
                chkNomineeMinor2.Enabled = true;
            }
            else
            {
                chkNominee2.Checked = false;
            }
            txtNomenee2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Name2"].ToString();

            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsDetails3"].ToString().Trim() == "True")
            {
                chkNominee3.Checked = true;
                txtNomenee3.ClientEnabled = true;
                txtNomenee3.Focus();
                txtShareNominee3.ClientEnabled = true;
                CmbNomineeRelation3.Enabled = true;
                txtNomineeAddress3.ClientEnabled = true;
                CmbNomineeCountry3.Enabled = true;
                cmbNomineeState3.Enabled = true;
                cmbNomineeCity3.Enabled = true;
                txtNomineePIN3.ClientEnabled = true;
                txtNomineeMobPh3.ClientEnabled = true;
                txtNomineeEmail3.ClientEnabled = true;
                CmbNomineeID3.Enabled = true;
                txtNomineeID3.ClientEnabled = true;
                chkNomineeMinor3.Enabled = true;
            }
            else
            {
                chkNominee3.Checked = false;
            }
            txtNomenee3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Name3"].ToString();

            // Shares are shown as stored; btnSave_Click later parses this text, so it must be a
            // number the server culture can read.
            txtShareNominee1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Share1"].ToString();
            txtShareNominee2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Share2"].ToString();
            txtShareNominee3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Share3"].ToString();


            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation1"].ToString() != "")
            {
                // FindByText selects by the item's display text, so Nominee_Relation1 must hold
                // the relationship text exactly as loaded, not its id. NomineeBind filled this
                // list because the same column is non-empty.
                CmbNomineeRelation1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation2"].ToString() != "")
            {
                CmbNomineeRelation2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation3"].ToString() != "")
            {
                CmbNomineeRelation3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Relation3"].ToString()).Selected = true;
            }


            txtNomineeAddress1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Address1"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country1"].ToString() != "")
            {
                // Country, state and city are matched by name here, while NomineeBind loaded these
                // lists from the CountryID and StateID columns. The name and id columns of the row
                // must therefore describe the same place.
                CmbNomineeCountry1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_State1"].ToString() != "")
            {
                cmbNomineeState1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_State1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_City1"].ToString() != "")
            {
                cmbNomineeCity1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_City1"].ToString()).Selected = true;
            }
            txtNomineePIN1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_PinCode1"].ToString();

            txtNomineeAddress2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Address2"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country2"].ToString() != "")
            {
                CmbNomineeCountry2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_State2"].ToString() != "")
            {
                cmbNomineeState2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_State2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_City2"].ToString() != "")
            {
                cmbNomineeCity2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_City2"].ToString()).Selected = true;
            }
            txtNomineePIN2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_PinCode2"].ToString();

            txtNomineeAddress3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Address3"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country3"].ToString() != "")
            {
                CmbNomineeCountry3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_Country3"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_State3"].ToString() != "")
            {
                cmbNomineeState3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_State3"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_City3"].ToString() != "")
            {
                cmbNomineeCity3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_City3"].ToString()).Selected = true;
            }

            txtNomineePIN3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_PinCode3"].ToString();

            txtNomineeMobPh1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_MobilePhone1"].ToString();
            txtNomineeMobPh2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_MobilePhone2"].ToString();
            txtNomineeMobPh3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_MobilePhone3"].ToString();

            txtNomineeEmail1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Email1"].ToString();
            txtNomineeEmail2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Email2"].ToString();
            txtNomineeEmail3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Email3"].ToString();

            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType1"].ToString() != "")
            {
                // The ID type is matched by text, so the stored value must equal one of the list's
                // labels exactly.
                CmbNomineeID1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType1"].ToString()).Selected = true;
            }
            txtNomineeID1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDValue1"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType2"].ToString() != "")
            {
                CmbNomineeID2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType2"].ToString()).Selected = true;
            }
            txtNomineeID2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDValue2"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType3"].ToString() != "")
            {
                CmbNomineeID3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDType3"].ToString()).Selected = true;
            }
            txtNomineeID3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_IDValue3"].ToString();

            // Minor flags use the same True test. Enabling here loads nothing either, so the
            // guardian lists are the ones NomineeBind prepared.
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsMinor1"].ToString().Trim() == "True")
            {
                chkNomineeMinor1.Checked = true;
                txtNomineeMinorDOB1.ClientEnabled = true;
                txtNomineeMinorGurdianName1.ClientEnabled = true;
                txtNomineeMinorAddress1.ClientEnabled = true;
                cmbNomineeMinorCountry1.Enabled = true;
                cmbNomineeMinorState1.Enabled = true;
                cmbNomineeMinorCity1.Enabled = true;
                txtNomineeMinorPIN1.ClientEnabled = true;
                txtNomineeMinorMobPh1.ClientEnabled = true;
                txtNomineeMinorEmail1.ClientEnabled = true;
                CmbNomineeMinorRelation1.Enabled = true;
                CmbNomineeMinorGurdianID1.Enabled = true;
                txtNomineeMinorGurdianID1.ClientEnabled = true;
            }
            else
            {
                chkNomineeMinor1.Checked = false;
            }
            // This stored value means no DOB was set. The comparison is of dates, so it holds under
            // any server culture.
            if (Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB1"]) != new DateTime(1900, 1, 1))
            {
                // The editor receives a DateTime value, so the date is shown without passing
                // through a string format.
                txtNomineeMinorDOB1.Value = Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB1"]);
            }
            else
            {
                txtNomineeMinorDOB1.Value = "";
            }

             // Second minor: the same flag and date handling as the first, using the columns
             // ending in 2.
             if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsMinor2"].ToString().Trim() == "True")
            {
                chkNomineeMinor2.Checked = true;
                txtNomineeMinorDOB2.ClientEnabled = true;
                txtNomineeMinorGurdianName2.ClientEnabled = true;
                txtNomineeMinorAddress2.ClientEnabled = true;
                cmbNomineeMinorCountry2.Enabled = true;
                cmbNomineeMinorState2.Enabled = true;
                cmbNomineeMinorCity2.Enabled = true;
                txtNomineeMinorPIN2.ClientEnabled = true;
                txtNomineeMinorMobPh2.ClientEnabled = true;
                txtNomineeMinorEmail2.ClientEnabled = true;
                CmbNomineeMinorRelation2.Enabled = true;
                CmbNomineeMinorGurdianID2.Enabled = true;
                txtNomineeMinorGurdianID2.ClientEnabled = true;
            }
            else
            {
                chkNomineeMinor2.Checked = false;
            }
             if (Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB2"]) != new DateTime(1900, 1, 1))
            {
                txtNomineeMinorDOB2.Value = Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB2"]);
            }
            else
            {
                txtNomineeMinorDOB2.Value = "";
            }

             // Third minor: the same flag and date handling, using the columns ending in 3.
             if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_IsMinor3"].ToString().Trim() == "True")
            {
                chkNomineeMinor3.Checked = true;
                txtNomineeMinorDOB3.ClientEnabled = true;
                txtNomineeMinorGurdianName3.ClientEnabled = true;
                txtNomineeMinorAddress3.ClientEnabled = true;
                cmbNomineeMinorCountry3.Enabled = true;
                cmbNomineeMinorState3.Enabled = true;
                cmbNomineeMinorCity3.Enabled = true;
                txtNomineeMinorPIN3.ClientEnabled = true;
                txtNomineeMinorMobPh3.ClientEnabled = true;
                txtNomineeMinorEmail3.ClientEnabled = true;
                CmbNomineeMinorRelation3.Enabled = true;
                CmbNomineeMinorGurdianID3.Enabled = true;
                txtNomineeMinorGurdianID3.ClientEnabled = true;
            }
            else
            {
                chkNomineeMinor3.Checked = false;
            }
            if (Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB3"]) != new DateTime(1900, 1, 1))
            {
                txtNomineeMinorDOB3.Value = Convert.ToDateTime(dsNomineeDetail.Tables[0].Rows[0]["Nominee_MinorDOB3"]);
            }
            else
            {
                txtNomineeMinorDOB3.Value = "";
            }
            // Guardian names are copied whether or not the matching minor box is ticked.
            txtNomineeMinorGurdianName1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Guardian1"].ToString();
            txtNomineeMinorGurdianName2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Guardian2"].ToString();
            txtNomineeMinorGurdianName3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_Guardian3"].ToString();

            txtNomineeMinorAddress1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnAddress1"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry1"].ToString() != "")
            {
                // Guardian country, state and city are selected by name from the lists NomineeBind
                // loaded using the Grdn id columns.
                cmbNomineeMinorCountry1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState1"].ToString() != "")
            {
                cmbNomineeMinorState1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity1"].ToString() != "")
            {
                cmbNomineeMinorCity1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity1"].ToString()).Selected = true;
            }
            txtNomineeMinorPIN1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnPinCode1"].ToString();

            txtNomineeMinorAddress2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnAddress2"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry2"].ToString() != "")
            {
                cmbNomineeMinorCountry2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState2"].ToString() != "")
            {
                cmbNomineeMinorState2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity2"].ToString() != "")
            {
                cmbNomineeMinorCity2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity2"].ToString()).Selected = true;
            }
            txtNomineeMinorPIN2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnPinCode2"].ToString();

            txtNomineeMinorAddress3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnAddress3"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry3"].ToString() != "")
            {
                cmbNomineeMinorCountry3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCountry3"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState3"].ToString() != "")
            {
                cmbNomineeMinorState3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnState3"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity3"].ToString() != "")
            {
                cmbNomineeMinorCity3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnCity3"].ToString()).Selected = true;
            }
            txtNomineeMinorPIN3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnPinCode3"].ToString();

            txtNomineeMinorMobPh1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnMobilePhone1"].ToString();
            txtNomineeMinorMobPh2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnMobilePhone2"].ToString();
            txtNomineeMinorMobPh3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnMobilePhone3"].ToString();

            txtNomineeMinorEmail1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnEmail1"].ToString();
            txtNomineeMinorEmail2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnEmail2"].ToString();
            txtNomineeMinorEmail3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnEmail3"].ToString();

            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation1"].ToString() != "")
            {
                // Guardian relations are matched by text, like the nominee relations.
                CmbNomineeMinorRelation1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation1"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation2"].ToString() != "")
            {
                CmbNomineeMinorRelation2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation2"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation3"].ToString() != "")
            {
                CmbNomineeMinorRelation3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnRelation3"].ToString()).Selected = true;
            }
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType1"].ToString() != "")
            {
                // Guardian ID types are matched by text, like the nominee ID types.
                CmbNomineeMinorGurdianID1.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType1"].ToString()).Selected = true;
            }
            txtNomineeMinorGurdianID1.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDValue1"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType2"].ToString() != "")
            {
                CmbNomineeMinorGurdianID2.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType2"].ToString()).Selected = true;
            }
            txtNomineeMinorGurdianID2.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDValue2"].ToString();
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType3"].ToString() != "")
            {
                CmbNomineeMinorGurdianID3.Items.FindByText(dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDType3"].ToString()).Selected = true;
            }
            txtNomineeMinorGurdianID3.Text = dsNomineeDetail.Tables[0].Rows[0]["Nominee_GrdnIDValue3"].ToString();

            // Applied last, after every enable above. When ticked it disables all three blocks;
            // when unticked it recomputes each block from its nominee checkbox. Calling the helper
            // in both branches therefore leaves one consistent state.
            if (dsNomineeDetail.Tables[0].Rows[0]["Nominee_OptedOut"].ToString().Trim() == "True")
            {
                chkOptOutNominee.Checked = true;
                ChckedUnCheckOptOutNominee();
            }
            else
            {
                chkOptOutNominee.Checked = false;
                ChckedUnCheckOptOutNominee();
            }

        }
    }
    #endregion ----SHOW DATA--------------


    #region-------------OPT OUT NOMINEE ---------------
    /// <summary>
    /// Thin handler, so ShowData can apply the same logic without raising an event.
    /// </summary>
    protected void ChckedChangedOptOutNominee(object sender, EventArgs e)
    {
        ChckedUnCheckOptOutNominee();
    }
    /// <summary>
    /// Changes only enabled states, never values. When opt-out is ticked it disables every nominee
    /// and guardian control, including the three nominee checkboxes. When unticked it re-enables
    /// each nominee checkbox and makes that nominee's whole block, guardian fields included, follow
    /// it. Values and list items stay in place, so btnSave_Click still sends whatever the disabled
    /// fields contain.
    /// </summary>
    public void ChckedUnCheckOptOutNominee()
    {
        if (chkOptOutNominee.Checked == true)
        {
            // The nominee checkboxes are disabled as well, so no block can be ticked while the
            // contact is opted out.
            chkNominee1.Enabled = false;
            txtNomenee1.ClientEnabled = false;
            txtShareNominee1.ClientEnabled = false;
            CmbNomineeRelation1.Enabled = false;
            txtNomineeAddress1.ClientEnabled = false;
            CmbNomineeCountry1.Enabled = false;
            cmbNomineeState1.Enabled = false;
            cmbNomineeCity1.Enabled = false;
            txtNomineePIN1.ClientEnabled = false;
            txtNomineeMobPh1.ClientEnabled = false;
            txtNomineeEmail1.ClientEnabled = false;
            CmbNomineeID1.Enabled = false;
            txtNomineeID1.ClientEnabled = false;
            chkNomineeMinor1.Enabled = false;
            txtNomineeMinorDOB1.ClientEnabled = false;
            txtNomineeMinorGurdianName1.ClientEnabled = false;
            txtNomineeMinorAddress1.ClientEnabled = false;
            cmbNomineeMinorCountry1.Enabled = false;
            cmbNomineeMinorState1.Enabled = false;
            cmbNomineeMinorCity1.Enabled = false;
            txtNomineeMinorPIN1.ClientEnabled = false;
            txtNomineeMinorMobPh1.ClientEnabled = false;
            txtNomineeMinorEmail1.ClientEnabled = false;
            CmbNomineeMinorRelation1.Enabled = false;
            CmbNomineeMinorGurdianID1.Enabled = false;
            txtNomineeMinorGurdianID1.ClientEnabled = false;

            chkNominee2.Enabled = false;
            txtNomenee2.ClientEnabled = false;

            txtShareNominee2.ClientEnabled = false;
            CmbNomineeRelation2.Enabled = false;
            txtNomineeAddress2.ClientEnabled = false;
            CmbNomineeCountry2.Enabled = false;
            cmbNomineeState2.Enabled = false;
            cmbNomineeCity2.Enabled = false;
            txtNomineePIN2.ClientEnabled = false;
            txtNomineeMobPh2.ClientEnabled = false;
            txtNomineeEmail2.ClientEnabled = false;
            CmbNomineeID2.Enabled = false;
            txtNomineeID2.ClientEnabled = false;
            chkNomineeMinor2.Enabled = false;
            txtNomineeMinorDOB2.ClientEnabled = false;
            txtNomineeMinorGurdianName2.ClientEnabled = false;
            txtNomineeMinorAddress2.ClientEnabled = false;
            cmbNomineeMinorCountry2.Enabled = false;
            cmbNomineeMinorState2.Enabled = false;
            cmbNomineeMinorCity2.Enabled = false;
            txtNomineeMinorPIN2.ClientEnabled = false;
            txtNomineeMinorMobPh2.ClientEnabled = false;
            txtNomineeMinorEmail2.ClientEnabled = false;
            CmbNomineeMinorRelation2.Enabled = false;
            CmbNomineeMinorGurdianID2.Enabled = false;
            txtNomineeMinorGurdianID2.ClientEnabled = false;

            chkNominee3.Enabled = false;
            txtNomenee3.ClientEnabled = false;
            txtShareNominee3.ClientEnabled = false;
            CmbNomineeRelation3.Enabled = false;
            txtNomineeAddress3.ClientEnabled = false;
            CmbNomineeCountry3.Enabled = false;
            cmbNomineeState3.Enabled = false;
            cmbNomineeCity3.Enabled = false;
            txtNomineePIN3.ClientEnabled = false;
            txtNomineeMobPh3.ClientEnabled = false;
            txtNomineeEmail3.ClientEnabled = false;
            CmbNomineeID3.Enabled = false;
            txtNomineeID3.ClientEnabled = false;
            chkNomineeMinor3.Enabled = false;
            txtNomineeMinorDOB3.ClientEnabled = false;
            txtNomineeMinorGurdianName3.ClientEnabled = false;
            txtNomineeMinorAddress3.ClientEnabled = false;
            cmbNomineeMinorCountry3.Enabled = false;
            cmbNomineeMinorState3.Enabled = false;
            cmbNomineeMinorCity3.Enabled = false;
            txtNomineeMinorPIN3.ClientEnabled = false;
            txtNomineeMinorMobPh3.ClientEnabled = false;
            txtNomineeMinorEmail3.ClientEnabled = false;
            CmbNomineeMinorRelation3.Enabled = false;
            CmbNomineeMinorGurdianID3.Enabled = false;
            txtNomineeMinorGurdianID3.ClientEnabled = false;
        }
        else
        {
            // Each checkbox is re-enabled before its block is set, so the user can tick it again
            // at once.
            chkNominee1.Enabled = true;
            if (chkNominee1.Checked == true)
            {
                txtNomenee1.ClientEnabled = true;
                txtShareNominee1.ClientEnabled = true;
                CmbNomineeRelation1.Enabled = true;
                txtNomineeAddress1.ClientEnabled = true;
                CmbNomineeCountry1.Enabled = true;
                cmbNomineeState1.Enabled = true;
                cmbNomineeCity1.Enabled = true;
                txtNomineePIN1.ClientEnabled = true;
                txtNomineeMobPh1.ClientEnabled = true;
                txtNomineeEmail1.ClientEnabled = true;
                CmbNomineeID1.Enabled = true;
                txtNomineeID1.ClientEnabled = true;
                chkNomineeMinor1.Enabled = true;
                txtNomineeMinorDOB1.ClientEnabled = true;
                txtNomineeMinorGurdianName1.ClientEnabled = true;
                txtNomineeMinorAddress1.ClientEnabled = true;
                cmbNomineeMinorCountry1.Enabled = true;
                cmbNomineeMinorState1.Enabled = true;
                cmbNomineeMinorCity1.Enabled = true;
                txtNomineeMinorPIN1.ClientEnabled = true;
                txtNomineeMinorMobPh1.ClientEnabled = true;
                txtNomineeMinorEmail1.ClientEnabled = true;
                CmbNomineeMinorRelation1.Enabled = true;
                CmbNomineeMinorGurdianID1.Enabled = true;
                txtNomineeMinorGurdianID1.ClientEnabled = true;
            }
            else
            {
                // An unticked nominee has its whole block disabled, its minor checkbox included.
                txtNomenee1.ClientEnabled = false;
                txtShareNominee1.ClientEnabled = false;
                CmbNomineeRelation1.Enabled = false;
                txtNomineeAddress1.ClientEnabled = false;
                CmbNomineeCountry1.Enabled = false;
                cmbNomineeState1.Enabled = false;
                cmbNomineeCity1.Enabled = false;
                txtNomineePIN1.ClientEnabled = false;
                txtNomineeMobPh1.ClientEnabled = false;
                txtNomineeEmail1.ClientEnabled = false;
                CmbNomineeID1.Enabled = false;
                txtNomineeID1.ClientEnabled = false;
                chkNomineeMinor1.Enabled = false;
                txtNomineeMinorDOB1.ClientEnabled = false;
                txtNomineeMinorGurdianName1.ClientEnabled = false;
                txtNomineeMinorAddress1.ClientEnabled = false;
                cmbNomineeMinorCountry1.Enabled = false;
                cmbNomineeMinorState1.Enabled = false;
                cmbNomineeMinorCity1.Enabled = false;
                txtNomineeMinorPIN1.ClientEnabled = false;
                txtNomineeMinorMobPh1.ClientEnabled = false;
                txtNomineeMinorEmail1.ClientEnabled = false;
                CmbNomineeMinorRelation1.Enabled = false;
                CmbNomineeMinorGurdianID1.Enabled = false;
                txtNomineeMinorGurdianID1.ClientEnabled = false;
            }

            // Second nominee: the same rule, driven by chkNominee2.
            chkNominee2.Enabled = true;
            if (chkNominee2.Checked == true)
            {
                txtNomenee2.ClientEnabled = true;
                txtShareNominee2.ClientEnabled = true;
                CmbNomineeRelation2.Enabled = true;
                txtNomineeAddress2.ClientEnabled = true;
                CmbNomineeCountry2.Enabled = true;
                cmbNomineeState2.Enabled = true;
                cmbNomineeCity2.Enabled = true;
                txtNomineePIN2.ClientEnabled = true;
                txtNomineeMobPh2.ClientEnabled = true;
                txtNomineeEmail2.ClientEnabled = true;
                CmbNomineeID2.Enabled = true;
                txtNomineeID2.ClientEnabled = true;
                chkNomineeMinor2.Enabled = true;
                txtNomineeMinorDOB2.ClientEnabled = true;
                txtNomineeMinorGurdianName2.ClientEnabled = true;
                txtNomineeMinorAddress2.ClientEnabled = true;
                cmbNomineeMinorCountry2.Enabled = true;
                cmbNomineeMinorState2.Enabled = true;
                cmbNomineeMinorCity2.Enabled = true;
                txtNomineeMinorPIN2.ClientEnabled = true;
                txtNomineeMinorMobPh2.ClientEnabled = true;
                txtNomineeMinorEmail2.ClientEnabled = true;
                CmbNomineeMinorRelation2.Enabled = true;
                CmbNomineeMinorGurdianID2.Enabled = true;
                txtNomineeMinorGurdianID2.ClientEnabled = true;
            }
            else
            {
                txtNomenee2.ClientEnabled = false;
                txtShareNominee2.ClientEnabled = false;
                CmbNomineeRelation2.Enabled = false;
                txtNomineeAddress2.ClientEnabled = false;
                CmbNomineeCountry2.Enabled = false;
                cmbNomineeState2.Enabled = false;
                cmbNomineeCity2.Enabled = false;
                txtNomineePIN2.ClientEnabled = false;
                txtNomineeMobPh2.ClientEnabled = false;
                txtNomineeEmail2.ClientEnabled = false;
                CmbNomineeID2.Enabled = false;
                txtNomineeID2.ClientEnabled = false;
                chkNomineeMinor2.Enabled = false;
                txtNomineeMinorDOB2.ClientEnabled = false;
                txtNomineeMinorGurdianName2.ClientEnabled = false;
                txtNomineeMinorAddress2.ClientEnabled = false;
                cmbNomineeMinorCountry2.Enabled = false;
                cmbNomineeMinorState2.Enabled = false;
                cmbNomineeMinorCity2.Enabled = false;
                txtNomineeMinorPIN2.ClientEnabled = false;
                txtNomineeMinorMobPh2.ClientEnabled = false;
                txtNomineeMinorEmail2.ClientEnabled = false;
                CmbNomineeMinorRelation2.Enabled = false;
                CmbNomineeMinorGurdianID2.Enabled = false;
                txtNomineeMinorGurdianID2.ClientEnabled = false;
            }

            // Third nominee: the same rule, driven by chkNominee3.
            chkNominee3.Enabled = true;
            if (chkNominee3.Checked == true)
            {
                txtNomenee3.ClientEnabled = true;
                txtShareNominee3.ClientEnabled = true;
                CmbNomineeRelation3.Enabled = true;
                txtNomineeAddress3.ClientEnabled = true;
                CmbNomineeCountry3.Enabled = true;
                cmbNomineeState3.Enabled = true;
                cmbNomineeCity3.Enabled = true;
                txtNomineePIN3.ClientEnabled = true;
                txtNomineeMobPh3.ClientEnabled = true;
                txtNomineeEmail3.ClientEnabled = true;
                CmbNomineeID3.Enabled = true;
                txtNomineeID3.ClientEnabled = true;
                chkNomineeMinor3.Enabled = true;
                txtNomineeMinorDOB3.ClientEnabled = true;
                txtNomineeMinorGurdianName3.ClientEnabled = true;
                txtNomineeMinorAddress3.ClientEnabled = true;
                cmbNomineeMinorCountry3.Enabled = true;
                cmbNomineeMinorState3.Enabled = true;
                cmbNomineeMinorCity3.Enabled = true;
                txtNomineeMinorPIN3.ClientEnabled = true;
                txtNomineeMinorMobPh3.ClientEnabled = true;
                txtNomineeMinorEmail3.ClientEnabled = true;
                CmbNomineeMinorRelation3.Enabled = true;
                CmbNomineeMinorGurdianID3.Enabled = true;
                txtNomineeMinorGurdianID3.ClientEnabled = true;
            }
            else
            {
                txtNomenee3.ClientEnabled = false;
                txtShareNominee3.ClientEnabled = false;
                CmbNomineeRelation3.Enabled = false;
                txtNomineeAddress3.ClientEnabled = false;
                CmbNomineeCountry3.Enabled = false;
                cmbNomineeState3.Enabled = false;
                cmbNomineeCity3.Enabled = false;
                txtNomineePIN3.ClientEnabled = false;
                txtNomineeMobPh3.ClientEnabled = false;
                txtNomineeEmail3.ClientEnabled = false;
                CmbNomineeID3.Enabled = false;
                txtNomineeID3.ClientEnabled = false;
                chkNomineeMinor3.Enabled = false;
                txtNomineeMinorDOB3.ClientEnabled = false;
                txtNomineeMinorGurdianName3.ClientEnabled = false;
                txtNomineeMinorAddress3.ClientEnabled = false;
                cmbNomineeMinorCountry3.Enabled = false;
                cmbNomineeMinorState3.Enabled = false;
                cmbNomineeMinorCity3.Enabled = false;
                txtNomineeMinorPIN3.ClientEnabled = false;
                txtNomineeMinorMobPh3.ClientEnabled = false;
                txtNomineeMinorEmail3.ClientEnabled = false;
                CmbNomineeMinorRelation3.Enabled = false;
                CmbNomineeMinorGurdianID3.Enabled = false;
                txtNomineeMinorGurdianID3.ClientEnabled = false;
            }
        }
    }
    #endregion-------------OPT OUT NOMINEE ---------------
}
