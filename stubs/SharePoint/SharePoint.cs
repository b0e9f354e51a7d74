// Stand-in for the SharePoint server, not SharePoint: only the members that the page and its host call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        /// <summary>Set by the host for the request.</summary>
        public static SPContext Current { get; set; }

        public SPWeb Web { get; set; }
    }

    [Serializable]
    public class SPWeb
    {
        public SPListCollection Lists { get; } = new SPListCollection();
        public uint Language { get; set; } = 1033;
    }

    [Serializable]
    public class SPListCollection
    {
        readonly Dictionary<Guid, SPList> lists = new Dictionary<Guid, SPList>();

        public SPList this[Guid id]
        {
            get { return lists[id]; }
            set { lists[id] = value; }
        }
    }

    [Serializable]
    public class SPList
    {
        public string Title { get; set; }
        public SPEventReceiverDefinitionCollection EventReceivers { get; } = new SPEventReceiverDefinitionCollection();

        /// <summary>What the host granted the current user on this list.</summary>
        public SPBasePermissions EffectiveBasePermissions { get; set; }

        public bool DoesUserHavePermissions(SPBasePermissions permissions)
        {
            return (EffectiveBasePermissions & permissions) == permissions;
        }
    }

    [Flags]
    public enum SPBasePermissions : ulong
    {
        ManageLists = 1
    }

    [Serializable]
    public class SPEventReceiverDefinitionCollection : List<SPEventReceiverDefinition>
    {
    }

    [Serializable]
    public class SPEventReceiverDefinition
    {
        public Guid Id { get; set; }
        public SPEventReceiverType Type { get; set; }
        public string Name { get; set; }
        public string Class { get; set; }
        public string Assembly { get; set; }
        public int SequenceNumber { get; set; }
        public SPEventReceiverSynchronization Synchronization { get; set; }
        public string Data { get; set; }
    }

    public enum SPEventReceiverType
    {
        ItemAdding,
        ItemUpdated
    }

    public enum SPEventReceiverSynchronization
    {
        Synchronous,
        Asynchronous
    }
}

namespace Microsoft.SharePoint.Administration
{
    public enum TraceSeverity
    {
        Unexpected
    }

    public enum EventSeverity
    {
        Error
    }

    public class SPDiagnosticsCategory
    {
        public SPDiagnosticsCategory(string name, TraceSeverity traceDefault, EventSeverity eventDefault)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class SPDiagnosticsService
    {
        public static SPDiagnosticsService Local { get; } = new SPDiagnosticsService();

        /// <summary>Writes one line to standard error: category, message, data.</summary>
        public void WriteTrace(uint id, SPDiagnosticsCategory category, TraceSeverity severity, string output, params object[] data)
        {
            Console.Error.WriteLine((category.Name + ": " + output + " " + string.Join(" ", data)).Replace('\n', ' '));
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>Returns Key of "$Resources:Key" from App_GlobalResources/file.resx in that language.</summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            string key = source.Substring("$Resources:".Length);
            return (string)HttpContext.GetGlobalResourceObject(defaultResourceFile, key, new CultureInfo((int)language));
        }

        /// <summary>Refuses the request: status 403, response ended.</summary>
        public static void HandleAccessDenied(Exception ex)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.StatusCode = 403;
            // Under Mono a page that catches the end of the response still renders: send none of it.
            response.SuppressContent = true;
            response.End();
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : System.Web.UI.Page
    {
    }

    /// <summary>Shows only the columns added to it; none are generated.</summary>
    public class SPGridView : System.Web.UI.WebControls.GridView
    {
        public SPGridView()
        {
            AutoGenerateColumns = false;
        }
    }
}
