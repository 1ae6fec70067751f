/*
 * Page for viewing, editing, creating and deleting one Person, with a DetailsView bound through a
 * CslaDataSource whose select, update and insert events are handled here. The record's Id comes
 * from the query string, and the loaded Person is kept in ViewState across postbacks, so later
 * selects, updates and deletes all work on that same cached instance. Inserts build a fresh Person
 * instead. Any object that fails validation is not saved, and its broken rules are listed in
 * blBrokenRules. Exceptions from the data layer are caught and their messages shown in lblErrors.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Light;
using Business;
using Data;
using Csla.Web;
using Csla.Data;

namespace WebUI
{
    public class PersonEdit : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected BulletedList blBrokenRules;
        protected Label lblChanged;
        protected Label lblErrors;
        protected DetailsView dvPerson;
        protected CslaDataSource dsPerson;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request: a "mode=new" query string opens the view in insert
            // mode, and on postbacks the DetailsView keeps whatever mode it already had.
            if (!IsPostBack)
                if (Request.QueryString["mode"] == "new")
                    dvPerson.ChangeMode(DetailsViewMode.Insert);
        }

        /// <summary>
        /// Kept in ViewState so the loaded Person survives postbacks without another database read,
        /// which means the object must be serializable.
        /// </summary>
        private Person m_Person
        {
            get { return (Person)ViewState["Person"]; }
            set { ViewState["Person"] = value; }
        }

        protected void dsPerson_SelectObject(object sender, SelectObjectArgs e)
        {
            int id;
            // If Id is missing or not an integer, no business object is assigned, as happens when
            // the page is opened with mode=new.
            if (int.TryParse(Request.QueryString["Id"], out id))
            {
                try
                {
                    // The cache is null on the first select and after Cancel clears it; in both
                    // cases the record is reloaded through PersonDAL.
                    if (m_Person == null)
                    {
                        PersonDAL dalPerson = new PersonDAL();
                        Person objPerson = dalPerson.GetPerson(id);
                        m_Person = objPerson;
                        e.BusinessObject = objPerson;
                    }
                    else
                    {
                        e.BusinessObject = m_Person;
                    }
                }
                catch (Exception ex)
                {
                    lblErrors.Text = ex.Message;
                }
            }
        }

        protected void dsPerson_UpdateObject(object sender, UpdateObjectArgs e)
        {
            try
            {
                // Posted values are mapped onto the cached instance rather than a new one, so the
                // dirty check and the update act on the object as it was loaded.
                Person objPerson = m_Person;
                DataMapper.Map(e.Values, objPerson);
                if (objPerson.IsDirty)
                    lblChanged.Text = "Entity has changed.";
                else
                    lblChanged.Text = "Entity has not changed.";
                // An invalid object is not saved and the view stays in edit mode, so the user can
                // correct the values listed from BrokenRules.
                if (objPerson.IsValid)
                {
                    PersonDAL dalPerson = new PersonDAL();
                    // RowsAffected is also handed to dvPerson_ItemUpdated, where a value of 0
                    // keeps the view in edit mode.
                    e.RowsAffected = dalPerson.UpdatePerson(objPerson);
                    lblErrors.Text = "Rows affected: " + e.RowsAffected.ToString();
                    dvPerson.ChangeMode(DetailsViewMode.ReadOnly);
                }
                else
                {                    
                    blBrokenRules.DataSource =
                        objPerson.BrokenRules;
                    blBrokenRules.DataTextField = "Description";
                    blBrokenRules.DataBind();
                }
            }
            catch (Exception ex)
            {
                lblErrors.Text = ex.Message;
            }
        }

        protected void dsPerson_InsertObject(object sender, InsertObjectArgs e)
        {
            try
            {
                Person objPerson = new Person();
                DataMapper.Map(e.Values, objPerson);
                if (objPerson.IsValid)
                {
                    PersonDAL dalPerson = new PersonDAL();
                    e.RowsAffected = dalPerson.AddPerson(objPerson);
                    Response.Redirect("PersonList.aspx");
                }
                else
                {
                    blBrokenRules.DataSource =
                        objPerson.BrokenRules;
                    blBrokenRules.DataTextField = "Description";
                    blBrokenRules.DataBind();
                }
            }
            catch (Exception ex)
            {
                lblErrors.Text = ex.Message;
            }
        }



        protected void dvPerson_ItemInserted(object sender, DetailsViewInsertedEventArgs e)
        {
            // When no row was added, for example because validation failed, the view stays in
            // insert mode so the entered values are not lost.
            if (e.AffectedRows == 0)
            {
                e.KeepInInsertMode = true;
            }
        }

        protected void dvPerson_ItemUpdated(object sender, DetailsViewUpdatedEventArgs e)
        {
            if (e.AffectedRows == 0)
            {
                e.KeepInEditMode = true;
            }
        }

        protected void dvPerson_ItemCommand(object sender, DetailsViewCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "ViewAll":
                    Response.Redirect("PersonList.aspx");
                    break;
                case "Edit":
                    dvPerson.ChangeMode(DetailsViewMode.Edit);
                    break;
                case "Cancel":
                    // Cancelling a new record returns to the list. Otherwise, clearing the cache
                    // makes the next select reload the stored record, which discards any edits
                    // that were mapped onto the cached copy.
                    if (Request.QueryString["mode"] == "new")
                        Response.Redirect("PersonList.aspx");
                    else
                    {
                        m_Person = null;
                        dvPerson.ChangeMode(DetailsViewMode.ReadOnly);
                    }
                    break;
                case "Delete":
                    // Delete only acts when a Person is cached; if 0 rows are affected, the page
                    // stays and shows that count.
                    if (m_Person != null)
                    {
                        PersonDAL dalPerson = new PersonDAL();
                        int rowsAffected = dalPerson.DeletePerson(m_Person);
                        if (rowsAffected == 0)
                            lblErrors.Text = "Rows affected: 0";
                        else
                            Response.Redirect("PersonList.aspx");
                    }
                    break;
            }
        }


    }
}
