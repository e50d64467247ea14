/*
 * Loads a list of downloadable files from an XML document when the view model is built, and opens
 * a chosen link with the system's default handler. The constructor fetches and deserializes the
 * list, publishing the result through observable properties. If loading fails, the list is left as
 * it was and an error tip is shown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using HandyControl.Controls;
using System.Diagnostics;
using System.Net.Http;
using System.Xml;
using System.Xml.Serialization;
using SeltaVia.Model;
using CommunityToolkit.Mvvm.Input;



namespace SeltaVia.Vm
{
    public partial class DownloadVM:ObservableObject
    {

        /// <summary>
        /// The environment variable overrides the fallback URL, so the list source can change
        /// without rebuilding.
        /// </summary>
        private string xmlUrl = System.Environment.GetEnvironmentVariable("SELTAVIA_DOWNLOADS_URL") ?? "http://files.example/app/DownloadList.xml";

        [ObservableProperty]
        private DownloadList myDownloadList = new DownloadList();

        [ObservableProperty]
        private string tip = "";


        public DownloadVM()
        {
            // The fetch runs synchronously here, so building the view model waits for the network
            // read or its failure.
            UpdateDownloadList();
        }


        [RelayCommand]
        private void DownloadFile(string link)
        {
            // Links that fail the URL check never reach the shell.
            if (!HandyControl.Tools.RegexJudgment.IsUrl(link))
            {
                Growl.Info("下载地址出错!", "");
                return;
            }
            // UseShellExecute lets the operating system open the URL in its registered handler
            // instead of running it as a program.
            Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
        }

        private bool UpdateDownloadList()
        {
            try
            {
                XmlSerializer dserializer = new(typeof(DownloadList));
                using XmlTextReader xmlTextReader = new (xmlUrl);
                // With no resolver, the reader does not fetch external resources such as a
                // referenced DTD.
                xmlTextReader.XmlResolver = null;
                MyDownloadList = (dserializer.Deserialize(xmlTextReader) as DownloadList)!;
            }
            catch
            {
                Tip = "获取资料列表出错，请检查网络后重启软件！";
                return false;
            }

            // The cast uses 'as', so it yields null when the deserialized object is not a
            // DownloadList.
            if (MyDownloadList == null) return false;

            return true;
        }
    }
}
