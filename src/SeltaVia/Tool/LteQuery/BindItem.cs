using CommunityToolkit.Mvvm.ComponentModel;

namespace SeltaVia.Tool.LteQuery
{
    /// <summary>
    /// A device to bind to the signed-in user, with the outcome of the last save.
    /// </summary>
    public partial class BindItem : ObservableObject
    {
        [ObservableProperty] private string deviceName;
        [ObservableProperty] private string status;
    }
}
