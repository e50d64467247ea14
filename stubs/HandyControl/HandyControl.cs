// Stand-in for the HandyControl UI library (not served by the package registry): only the members
// that SeltaVia calls, done with plain WPF.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>
    /// Shows each message in a message box.
    /// </summary>
    public static class Growl
    {
        public static void Error(string message) => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Error);

        public static void Info(string message, string token = "") => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Information);

        public static void Success(string message) => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>
    /// Lays its children over each other, as a Grid without rows or columns does.
    /// </summary>
    public class SimplePanel : Grid
    {
    }
}

namespace HandyControl.Tools
{
    public static class RegexJudgment
    {
        /// <summary>
        /// True for an absolute http or https address.
        /// </summary>
        public static bool IsUrl(string str) =>
            Uri.TryCreate(str, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
