/*
 * Shows, on a SharePoint application page, every event receiver registered on one list as a grid.
 * OnInit sets the page title from a resource file. Page_Load looks up the list from the ListId
 * query string and checks that the user can manage lists. It then runs three steps in a fixed
 * order: build the DataTable columns, add one row per receiver, and bind the grid, because rows
 * need the columns and binding needs the rows. Exceptions in either handler are written to the
 * SharePoint diagnostics trace and are not rethrown, so a failure leaves a partly empty page
 * rather than an error page.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace SPEventReceiverListing.Layouts.SPEventReceiversListing
{
    public class ViewAllEventReceivers : LayoutsPageBase
	{
		#region Controls

        protected System.Web.UI.WebControls.Label lblCount;
        protected SPGridView grdView;
        protected System.Web.UI.WebControls.Literal lblPageTitle;
        protected System.Web.UI.WebControls.Literal lblPageTitleInTitleArea;

		#endregion //Controls

		#region Private Fields

        /// <summary>
        /// Shared state for the page request: BuildTableSchema defines its columns,
        /// GetAllEventRegisteredReceivers fills it, and BindToGridView reads it.
        /// </summary>
        readonly DataTable dataTable = new DataTable("AllEvents");
        SPList spList = null;
        /// <summary>
        /// Each of these names is used both as a DataTable column name and as a BoundField
        /// DataField, so the two must stay identical or binding will not find the column.
        /// </summary>
        readonly string _ID = "Id";
        readonly string TYPE = "Type";
        readonly string NAME = "Name";
        readonly string CLASS = "Class";
        readonly string ASSEMBLY = "Assembly";
        readonly string SEQUENCENO = "SequenceNumber";
        readonly string SYNCHRONIZATION = "Synchronization";
        readonly string DATA = "Data";

		#endregion //Private Fields

        #region Control Events

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // If the title resource cannot be read, the error is traced and page initialization
            // continues.
            try
            {
                lblPageTitle.Text = GetResourceValue("PageTitle");
            }
            catch (Exception ex)
            {
                SPDiagnosticsService.Local.WriteTrace(0, new SPDiagnosticsCategory("SPEventReceiversListing", TraceSeverity.Unexpected, EventSeverity.Error), TraceSeverity.Unexpected,
                               ex.Message, ex.StackTrace);
            }
        }

		protected void Page_Load(object sender, EventArgs e)
		{
			try
			{
                // If ListId is missing or is not a GUID, the Guid constructor throws and the catch
                // below traces it, so no grid is built.
                spList = SPContext.Current.Web.Lists[new Guid(GetQueryStringVal("ListId"))];

                // Listing receivers needs the ManageLists permission on this specific list. Users
                // without it are sent to SharePoint's access-denied handling instead.
                if (spList != null && spList.DoesUserHavePermissions(SPBasePermissions.ManageLists))
                {
                    // The list title is HTML-encoded before it is put into the resource format
                    // string, because the result is written into the page.
                    lblPageTitleInTitleArea.Text = string.Format(GetResourceValue("PageTitleInTitleArea"), System.Web.HttpUtility.HtmlEncode(spList.Title));

                    BuildTableSchema();

                    GetAllEventRegisteredReceivers();

                    BindToGridView();

                }
                else
                {
                    SPUtility.HandleAccessDenied(new Exception());
                }
			}
			catch (Exception ex)
			{
                SPDiagnosticsService.Local.WriteTrace(0, new SPDiagnosticsCategory("SPEventReceiversListing", TraceSeverity.Unexpected, EventSeverity.Error), TraceSeverity.Unexpected,
                               ex.Message, ex.StackTrace);
			}
        }

        #endregion  //Control Events

        #region Private Methods

        private void BindToGridView()
        {
            // An empty table adds no columns and binds nothing. In that case lblCount, already set
            // to the no-events message, is the only output.
            if (dataTable.Rows.Count > 0)
            {
                // The columns are created in code on each load, in the order ID, Type, Name,
                // Class, Assembly, Sequence No, Synchronization, Data. The header texts are fixed
                // strings, not resource lookups.
                BoundField boundFieldID = new BoundField();
                boundFieldID.HeaderText = "ID";
                boundFieldID.DataField = _ID;
                grdView.Columns.Add(boundFieldID);

                BoundField boundFieldType = new BoundField();
                boundFieldType.HeaderText = "Type";
                boundFieldType.DataField = TYPE;
                grdView.Columns.Add(boundFieldType);

                BoundField boundFieldName = new BoundField();
                boundFieldName.HeaderText = "Name";
                boundFieldName.DataField = NAME;
                grdView.Columns.Add(boundFieldName);

                BoundField boundFieldClass = new BoundField();
                boundFieldClass.HeaderText = "Class";
                boundFieldClass.DataField = CLASS;
                grdView.Columns.Add(boundFieldClass);

                BoundField boundFieldAssembly = new BoundField();
                boundFieldAssembly.HeaderText = "Assembly";
                boundFieldAssembly.DataField = ASSEMBLY;
                grdView.Columns.Add(boundFieldAssembly);
                
                BoundField boundFieldSequenceNumber = new BoundField();
                boundFieldSequenceNumber.HeaderText = "Sequence No";
                boundFieldSequenceNumber.DataField = SEQUENCENO;
                grdView.Columns.Add(boundFieldSequenceNumber);

                BoundField boundFieldSynchronization = new BoundField();
                boundFieldSynchronization.HeaderText = "Synchronization";
                boundFieldSynchronization.DataField = SYNCHRONIZATION;
                grdView.Columns.Add(boundFieldSynchronization);

                BoundField boundFieldData = new BoundField();
                boundFieldData.HeaderText = "Data";
                boundFieldData.DataField = DATA;
                grdView.Columns.Add(boundFieldData);

                // The grid binds to the table's DefaultView, so rows appear in the order the
                // receivers were enumerated.
                grdView.DataSource = dataTable.DefaultView;
                grdView.DataBind();
            }
        }

        private void BuildTableSchema()
        {
            // Every column is a string, so numbers and enum values such as SequenceNumber and Type
            // are stored as their ToString text.
            dataTable.Columns.Add(_ID, typeof(string));
            dataTable.Columns.Add(TYPE, typeof(string));
            dataTable.Columns.Add(NAME, typeof(string));
            dataTable.Columns.Add(CLASS, typeof(string));
            dataTable.Columns.Add(ASSEMBLY, typeof(string));
            dataTable.Columns.Add(SEQUENCENO, typeof(string));
            dataTable.Columns.Add(SYNCHRONIZATION, typeof(string));
            dataTable.Columns.Add(DATA, typeof(string));
        }

        private void GetAllEventRegisteredReceivers()
        {
            if (null != spList)
            {
                SPEventReceiverDefinitionCollection spEventReceiverDefinitionCol = spList.EventReceivers;
                // The count is both the test for emptiness and the total shown in the message.
                int spEventReceiverDefinitionColCount = spEventReceiverDefinitionCol.Count;
                if (spEventReceiverDefinitionCol != null && spEventReceiverDefinitionColCount > 0)
                {
                    // MsgTotalEvents gets the encoded list title as {0} and the count as {1}. For
                    // example, a list with 3 receivers passes 3.
                    lblCount.Text = string.Format(GetResourceValue("MsgTotalEvents"),System.Web.HttpUtility.HtmlEncode(spList.Title), spEventReceiverDefinitionColCount);
                    
                    DataRow drEventDataRow = null;

                    foreach (SPEventReceiverDefinition receiver in spEventReceiverDefinitionCol)
                    {
                        // One row is created for each receiver, and it is added to the table only
                        // after all eight fields are set.
                        drEventDataRow = dataTable.NewRow();

                        drEventDataRow[TYPE] = receiver.Type.ToString();
                        drEventDataRow[NAME] = receiver.Name.ToString();
                        drEventDataRow[SEQUENCENO] = receiver.SequenceNumber.ToString();
                        drEventDataRow[_ID] = receiver.Id.ToString();
                        drEventDataRow[CLASS] = receiver.Class.ToString();
                        drEventDataRow[ASSEMBLY] = receiver.Assembly.ToString();
                        drEventDataRow[SYNCHRONIZATION] = receiver.Synchronization.ToString();

                        // When a receiver has a null or empty Data value, the row shows "N/A"
                        // instead of an empty cell.
                        if(!string.IsNullOrEmpty(receiver.Data))                        
                        {
                            drEventDataRow[DATA] = receiver.Data;
                        }
                        else
                        {
                            drEventDataRow[DATA] = "N/A";
                        }

                        dataTable.Rows.Add(drEventDataRow);
                    }
                }
                else
                {
                    lblCount.Text = string.Format(GetResourceValue("MsgNoEvent"), System.Web.HttpUtility.HtmlEncode(spList.Title));
                }

            }
        }

        private string GetQueryStringVal(string key)
        {
            try
            {
                // QueryString returns null for a key that is absent, and that null reaches the
                // caller. The catch below rethrows without changing the exception.
                return Request.QueryString[key];
            }
            catch
            {
                throw;
            }
        }

        private string GetResourceValue(string key)
        {
            try
            {
                // The key is wrapped as "$Resources:key", for example "$Resources:PageTitle", and
                // looked up in the SPEventReceiversListing resource file for the current web's
                // language.
                return SPUtility.GetLocalizedString(string.Format("$Resources:{0}", key), "SPEventReceiversListing", SPContext.Current.Web.Language);
            }
            catch
            {
                throw;
            }
        }

        #endregion //Private Methods
        
    }
}
