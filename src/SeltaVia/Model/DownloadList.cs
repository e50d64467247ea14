/*
 * Holds a file list for XML reading and writing: a version, a time and a list of entries that each
 * carry a header and a link. Every field becomes a property that raises change notifications.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SeltaVia.Model
{
    [XmlRoot("DownloadObj")]
    public partial class DownloadObj : ObservableObject
    {
        [ObservableProperty]
        private string header;

        [ObservableProperty]
        private string link;
    }

    [XmlRoot("DownloadList")]
    public partial class DownloadList : ObservableObject
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [ObservableProperty]
        private string version;

        /// <summary>
        /// Kept as plain text; nothing here parses or checks it as a date.
        /// </summary>
        [ObservableProperty]
        private string time;

        /// <summary>
        /// 文件列表
        /// </summary>
        [XmlElement("Files")]
        [ObservableProperty]
        private List<DownloadObj> files = new List<DownloadObj>();
    }
}
