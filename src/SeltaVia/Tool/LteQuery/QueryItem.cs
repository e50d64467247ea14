/*
 * Holds one LTE card's query record as bindable data: the CommunityToolkit source generator turns
 * each annotated field into a public property that raises change notifications when assigned a
 * different value, so the class must stay partial.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SeltaVia.Tool.LteQuery
{
    /// <summary>
    /// LTE 卡片資料查詢項目。
    /// </summary>
    public partial class QueryItem : ObservableObject
    {
        /// <summary>
        /// These fields only back the generated properties (Name, Alias and so on); writing a field
        /// directly skips the change notifications.
        /// </summary>
        [ObservableProperty] private string name;
        [ObservableProperty] private string alias;
        [ObservableProperty] private string bindUserName;
        [ObservableProperty] private string fwVer;
        [ObservableProperty] private string group;
        [ObservableProperty] private string iccid;
        [ObservableProperty] private string imei;
        [ObservableProperty] private string model;
        [ObservableProperty] private string simCarrier;
        [ObservableProperty] private string simExpireDate;
        [ObservableProperty] private string simFlowSpec;
        [ObservableProperty] private double simRemainData;
        [ObservableProperty] private string simStartDate;
        [ObservableProperty] private double simTotalData;
        [ObservableProperty] private double simUseData;
        [ObservableProperty] private string simVendor;
        [ObservableProperty] private string updateTime;
    }
}
