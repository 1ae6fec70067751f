// CSLA .NET stand-in (not CSLA .NET, which NuGet does not serve here): only the data source control
// that 004_WebUI binds its GridView and DetailsView to, written from its callers.
using System;
using System.Collections;
using System.Web.UI;

namespace Csla.Web
{
    /// <summary>
    /// A data source whose select, insert and update are done by the page's handlers of the
    /// SelectObject, InsertObject and UpdateObject events.
    /// </summary>
    public class CslaDataSource : DataSourceControl
    {
        private CslaDataSourceView m_View;

        public event EventHandler<SelectObjectArgs> SelectObject;
        public event EventHandler<InsertObjectArgs> InsertObject;
        public event EventHandler<UpdateObjectArgs> UpdateObject;

        protected override DataSourceView GetView(string viewName)
        {
            if (m_View == null)
                m_View = new CslaDataSourceView(this, viewName);
            return m_View;
        }

        protected override ICollection GetViewNames()
        {
            return new string[] { "Default" };
        }

        internal void OnSelectObject(SelectObjectArgs e)
        {
            if (SelectObject != null)
                SelectObject(this, e);
        }

        internal void OnInsertObject(InsertObjectArgs e)
        {
            if (InsertObject != null)
                InsertObject(this, e);
        }

        internal void OnUpdateObject(UpdateObjectArgs e)
        {
            if (UpdateObject != null)
                UpdateObject(this, e);
        }
    }

    /// <summary>
    /// Hands the bound control's requests to its CslaDataSource's events.
    /// </summary>
    public class CslaDataSourceView : DataSourceView
    {
        private CslaDataSource m_Owner;

        public CslaDataSourceView(CslaDataSource owner, string viewName) : base(owner, viewName)
        {
            m_Owner = owner;
        }

        public override bool CanInsert { get { return true; } }
        public override bool CanUpdate { get { return true; } }
        public override bool CanDelete { get { return true; } }

        /// <summary>
        /// A list is bound as it is, a single object as a list of one and null as no rows.
        /// </summary>
        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            SelectObjectArgs e = new SelectObjectArgs();
            m_Owner.OnSelectObject(e);
            if (e.BusinessObject == null)
                return new object[0];
            return e.BusinessObject as IEnumerable ?? new object[] { e.BusinessObject };
        }

        protected override int ExecuteInsert(IDictionary values)
        {
            InsertObjectArgs e = new InsertObjectArgs(values);
            m_Owner.OnInsertObject(e);
            return e.RowsAffected;
        }

        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            UpdateObjectArgs e = new UpdateObjectArgs(values);
            m_Owner.OnUpdateObject(e);
            return e.RowsAffected;
        }

        /// <summary>
        /// The page deletes in its own command handler, so this changes nothing.
        /// </summary>
        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            return 0;
        }
    }

    public class SelectObjectArgs : EventArgs
    {
        private object m_BusinessObject;

        public object BusinessObject
        {
            get { return m_BusinessObject; }
            set { m_BusinessObject = value; }
        }
    }

    public class InsertObjectArgs : EventArgs
    {
        private IDictionary m_Values;
        private int m_RowsAffected;

        public InsertObjectArgs(IDictionary values)
        {
            m_Values = values;
        }

        public IDictionary Values { get { return m_Values; } }

        public int RowsAffected
        {
            get { return m_RowsAffected; }
            set { m_RowsAffected = value; }
        }
    }

    public class UpdateObjectArgs : InsertObjectArgs
    {
        public UpdateObjectArgs(IDictionary values) : base(values) { }
    }
}
