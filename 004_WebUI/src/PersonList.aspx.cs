using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Data;


namespace WebUI
{
    public class PersonList : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected BulletedList blBrokenRules;
        protected Label lblErrors;
        protected LinkButton lbAdd;
        protected GridView gvPersonList;
        protected Csla.Web.CslaDataSource dsPersonList;

        protected void lbAdd_Click(object sender, EventArgs e)
        {
            Response.Redirect("PersonEdit.aspx?mode=new");
        }

        /// <summary>
        /// A GridView row select must have Id among its DataKeyNames, or this lookup fails.
        /// </summary>
        protected void gvPersonList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Called when a member in the list is selected.

            // Get the Id of the selected person and navigate to the
            // PersonEdit.aspx page passing it.
            string id = 
                gvPersonList.SelectedDataKey["Id"].ToString();
            // The Id is passed unescaped; the edit page accepts it only if it parses as an int.
            Response.Redirect("PersonEdit.aspx?Id=" + id);
        }

        /// <summary>
        /// Runs each time the grid binds, so the list is read from the store again on every bind
        /// with no caching.
        /// </summary>
        protected void dsPersonList_SelectObject(
            object sender, Csla.Web.SelectObjectArgs e)
        {
            try
            {
                // Get the list of persons to fill the grid with and
                // assign it to the SelectObjectArgs object
                PersonDAL dalPersonList = new PersonDAL();
                e.BusinessObject = dalPersonList.ListPersons();
            }
            catch (Exception ex)
            {
                // On failure BusinessObject stays unset and the grid binds to nothing while the
                // message is shown.
                lblErrors.Text = ex.Message;
            }
        }
    }
}
