// Plays SharePoint's part for the page: serves web/ through ASP.NET and hands each request its SPContext.
using System;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Microsoft.SharePoint;

namespace SPEventReceiverListing
{
    public class LayoutsHost : MarshalByRefObject
    {
        /// <summary>
        /// Creates a new application domain whose virtual root "/" maps to the full path of
        /// webRoot, builds a LayoutsHost inside it and returns a proxy; deriving from
        /// MarshalByRefObject is what lets calls on that proxy run in the new domain.
        /// </summary>
        public static LayoutsHost Create(string webRoot)
        {
            return (LayoutsHost)ApplicationHost.CreateApplicationHost(typeof(LayoutsHost), "/", Path.GetFullPath(webRoot));
        }

        /// <summary>Runs the request for url on that web; returns the status line, then the page.</summary>
        public string Get(SPWeb web, string url)
        {
            // SPContext.Current is static, so it is set in the host's domain just before the
            // request runs, and the page finds this web through it.
            SPContext.Current = new SPContext { Web = web };
            StringWriter output = new StringWriter();
            Request request = new Request(url, output);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest can return before the response is finished, so this waits until
            // EndOfRequest sets Ended; reading output earlier could give a partial page.
            request.Ended.WaitOne();
            return output.ToString();
        }

        class Request : SimpleWorkerRequest
        {
            readonly string path;
            readonly TextWriter output;
            public readonly ManualResetEvent Ended = new ManualResetEvent(false);

            /// <summary>
            /// The base gets the part before the first '?' as the page and the part after it as the
            /// query, or an empty query when there is no '?': "a.aspx?ListId=x" gives "a.aspx" and
            /// "ListId=x".
            /// </summary>
            public Request(string url, TextWriter output)
                : base(url.Split('?')[0], url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "", output)
            {
                // The url is taken relative to the site root, so a slash is prefixed, and
                // GetFilePath and GetUriPath both return that path.
                path = "/" + url.Split('?')[0];
                this.output = output;
            }

            public override string GetFilePath() { return path; }
            public override string GetUriPath() { return path; }
            public override string GetPathInfo() { return ""; }
            /// <summary>
            /// The status line goes to the same writer before any body, which is why Get's result
            /// starts with it, as in "200 OK".
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { output.WriteLine(statusCode + " " + statusDescription); }
            public override void EndOfRequest() { Ended.Set(); }
        }

        /// <summary>A site of three lists; prints the page for each URL.</summary>
        public static void Main(string[] urls)
        {
            SPWeb web = new SPWeb();
            SPList list = new SPList { Title = "Tasks", EffectiveBasePermissions = SPBasePermissions.ManageLists };
            list.EventReceivers.Add(new SPEventReceiverDefinition { Id = new Guid("aaaaaaaa-0000-0000-0000-000000000001"), Type = SPEventReceiverType.ItemAdding, Name = "TaskValidator", Class = "Tasks.Receivers.TaskValidator", Assembly = "Tasks.Receivers, Version=1.0.0.0", SequenceNumber = 10000, Synchronization = SPEventReceiverSynchronization.Synchronous, Data = "strict" });
            list.EventReceivers.Add(new SPEventReceiverDefinition { Id = new Guid("aaaaaaaa-0000-0000-0000-000000000002"), Type = SPEventReceiverType.ItemUpdated, Name = "TaskNotifier", Class = "Tasks.Receivers.TaskNotifier", Assembly = "Tasks.Receivers, Version=1.0.0.0", SequenceNumber = 9, Synchronization = SPEventReceiverSynchronization.Asynchronous });
            web.Lists[new Guid("11111111-1111-1111-1111-111111111111")] = list;
            web.Lists[new Guid("22222222-2222-2222-2222-222222222222")] = new SPList { Title = "Documents", EffectiveBasePermissions = SPBasePermissions.ManageLists };
            // Payroll keeps the default of no permissions, so DoesUserHavePermissions(ManageLists)
            // is false for it.
            web.Lists[new Guid("33333333-3333-3333-3333-333333333333")] = new SPList { Title = "Payroll" };
            // Two GetDirectoryName calls step up past the assembly's folder: for root/bin/App.exe
            // the site root is root.
            LayoutsHost host = Create(Path.GetDirectoryName(Path.GetDirectoryName(typeof(LayoutsHost).Assembly.Location)));
            foreach (string url in urls)
            {
                Console.WriteLine(host.Get(web, url));
            }
        }
    }
}
