/*
 * Runs the event receiver page through one shared LayoutsHost and checks the text it returns,
 * which starts with the status line and continues with the HTML. Each test builds a list, puts it
 * in a fresh SPWeb under a fixed id and requests the page, naming that id in the query unless the
 * test supplies its own query. The cases are a list with receivers, a list with none, a user
 * without ManageLists, and a malformed or missing ListId.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Xunit;

namespace SPEventReceiverListing
{
    public class ViewAllEventReceiversTests
    {
        /// <summary>
        /// Static, so all tests share one application domain; the web root is ../../web from the
        /// test run's base directory.
        /// </summary>
        static readonly LayoutsHost Host = LayoutsHost.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../web"));
        const string Page = "_layouts/SPEventReceiversListing/ViewAllEventReceivers.aspx";

        static string Get(SPList list, string query)
        {
            SPWeb web = new SPWeb();
            // The query built by the one-argument Get names this same id, so the page finds the
            // list only through that query.
            web.Lists[new Guid("11111111-1111-1111-1111-111111111111")] = list;
            return Host.Get(web, Page + query);
        }

        static string Get(SPList list)
        {
            return Get(list, "?ListId=11111111-1111-1111-1111-111111111111");
        }

        [Fact]
        public void ListsEveryReceiverOfTheList()
        {
            SPList list = new SPList { Title = "R&D Tasks", EffectiveBasePermissions = SPBasePermissions.ManageLists };
            list.EventReceivers.Add(new SPEventReceiverDefinition { Id = new Guid("aaaaaaaa-0000-0000-0000-000000000001"), Type = SPEventReceiverType.ItemAdding, Name = "Validator", Class = "Receivers.Validator", Assembly = "Receivers", SequenceNumber = 10000, Synchronization = SPEventReceiverSynchronization.Synchronous, Data = "strict" });
            list.EventReceivers.Add(new SPEventReceiverDefinition { Id = new Guid("aaaaaaaa-0000-0000-0000-000000000002"), Type = SPEventReceiverType.ItemUpdated, Name = "Notifier", Class = "Receivers.Notifier", Assembly = "Receivers", SequenceNumber = 9, Synchronization = SPEventReceiverSynchronization.Asynchronous });

            string page = Get(list);

            Assert.StartsWith("200 OK", page);
            Assert.Contains("<title>Event Receivers</title>", page);
            // The title "R&D Tasks" must come out HTML-encoded as "R&amp;D".
            Assert.Contains("<h1>Event receivers of R&amp;D Tasks</h1>", page);
            Assert.Contains("The list R&amp;D Tasks has 2 event receivers.", page);
            Assert.Contains("<th scope=\"col\">ID</th><th scope=\"col\">Type</th><th scope=\"col\">Name</th><th scope=\"col\">Class</th><th scope=\"col\">Assembly</th><th scope=\"col\">Sequence No</th><th scope=\"col\">Synchronization</th><th scope=\"col\">Data</th>", page);
            Assert.Contains("<td>aaaaaaaa-0000-0000-0000-000000000001</td><td>ItemAdding</td><td>Validator</td><td>Receivers.Validator</td><td>Receivers</td><td>10000</td><td>Synchronous</td><td>strict</td>", page);
            // The second receiver has no Data, so its cell is expected to read N/A. Each Contains
            // check stands alone, so the order of the rows is not tested.
            Assert.Contains("<td>aaaaaaaa-0000-0000-0000-000000000002</td><td>ItemUpdated</td><td>Notifier</td><td>Receivers.Notifier</td><td>Receivers</td><td>9</td><td>Asynchronous</td><td>N/A</td>", page);
        }

        [Fact]
        public void SaysSoWhenTheListHasNoReceivers()
        {
            string page = Get(new SPList { Title = "R&D Documents", EffectiveBasePermissions = SPBasePermissions.ManageLists });

            Assert.StartsWith("200 OK", page);
            Assert.Contains("The list R&amp;D Documents has no event receivers.", page);
            // An empty list gets the sentence alone, with no grid.
            Assert.DoesNotContain("<table", page);
        }

        [Fact]
        public void RefusesAUserWithoutManageLists()
        {
            // EffectiveBasePermissions is left at zero, so (0 & ManageLists) == ManageLists is
            // false and the user lacks ManageLists.
            SPList list = new SPList { Title = "Payroll" };
            list.EventReceivers.Add(new SPEventReceiverDefinition { Name = "Auditor", Class = "Receivers.Auditor", Assembly = "Receivers" });

            string page = Get(list);

            Assert.StartsWith("403 Forbidden", page);
            // Neither the list title nor the receiver may appear, because HandleAccessDenied sets
            // SuppressContent before ending the response.
            Assert.DoesNotContain("Payroll", page);
            Assert.DoesNotContain("Auditor", page);
        }

        /// <summary>
        /// With an empty query the url has no '?', so the request carries no ListId at all.
        /// </summary>
        [Theory]
        [InlineData("?ListId=not-a-guid")]
        [InlineData("")]
        public void ShowsNoDataForAMalformedOrMissingListId(string query)
        {
            string page = Get(new SPList { Title = "Tasks", EffectiveBasePermissions = SPBasePermissions.ManageLists }, query);

            Assert.StartsWith("200 OK", page);
            // An empty heading and no list title mean no list was shown; the absence of
            // "Exception" means no error text reached the page.
            Assert.Contains("<h1></h1>", page);
            Assert.DoesNotContain("Tasks", page);
            Assert.DoesNotContain("Exception", page);
        }
    }
}
