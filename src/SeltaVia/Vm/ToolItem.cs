/*
 * Observable item exposing four bindable string properties (Type, MainTitle, SubString, Tag) and
 * an ItemClick command that takes a string argument.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SeltaVia.Vm
{
    public partial class ToolItem : ObservableObject
    {
        [ObservableProperty]
        private string type = "";

        [ObservableProperty]
        private string mainTitle = "001";
        [ObservableProperty]
        private string subString = "002";
        [ObservableProperty]
        private string tag = "";

        [RelayCommand]
        void ItemClick(string type)
        {
        }

    }
}
