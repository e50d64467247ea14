/*
 * Drives an LTE/SIM query tool against one remote endpoint. Every request carries a User header
 * and names its operation in a Function header. A successful login returns a token in the response
 * body and switches the view from the login page to the main page. Later get-bind and bind calls
 * send that token, and they only run while IfLogin is set and a token is held. Credentials are
 * kept in UserInfo.Default, with the password protected by Windows DPAPI for the current user.
 * Device names arrive through WeakReferenceMessenger and are added to BindItems.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using HandyControl.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using SeltaVia.Setting;

namespace SeltaVia.Tool.LteQuery
{
    public partial class LteQueryVM : ObservableObject
    {
        #region 云函数地址
        /// <summary>
        /// The environment variable overrides the default address, and the login, get-bind and bind
        /// requests all go to this one URL.
        /// </summary>
        static readonly string fc_siminfo = System.Environment.GetEnvironmentVariable("SELTAVIA_SIMINFO_URL") ?? "https://siminfo.example";
        #endregion

        /// <summary>
        /// Switches between the two views built in the constructor: LoginAsync shows ucMain on
        /// success, and Logout shows ucLogin again.
        /// </summary>
        [ObservableProperty]
        UserControl displayPage = new ();

        [ObservableProperty]
        bool ifLogin;

        [ObservableProperty]
        string username;

        [ObservableProperty]
        string password;

        [ObservableProperty]
        string infoText = "";

        [ObservableProperty]
        string statusText = "";

        /// <summary>
        /// Holds the last list the server returned, while DisplayQueryItems is what the view shows.
        /// That is either this same instance or a filtered copy of it.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<QueryItem> queryItems = new();

        [ObservableProperty]
        ObservableCollection<QueryItem> displayQueryItems = new();

        [ObservableProperty]
        BindItem selectBindItem;

        [ObservableProperty]
        ObservableCollection<BindItem> bindItems = new();

        /// <summary>
        /// This is the whole response body of a successful login, and it is sent back as the Token
        /// header on later calls.
        /// </summary>
        string Token { get; set; }

        /// <summary>
        /// Counts credential failures only, since network failures do not increase it, and a
        /// successful login resets it. It is not persisted, so a new view model starts again at
        /// zero.
        /// </summary>
        int error;

        LteQueryLogin ucLogin;

        LteQueryMain ucMain;

        public LteQueryVM()
        {
            Username = UserInfo.Default.Username;
            // The stored value is normally protected. If it cannot be decoded, UnprotectPassword
            // returns it unchanged and it is used as plain text.
            Password = UnprotectPassword(UserInfo.Default.Password);

            // Both views are created once and reused each time DisplayPage switches.
            ucLogin = new LteQueryLogin(this);
            ucMain = new LteQueryMain(this);

            DisplayPage = ucLogin;

            // Device names may come from another thread. The collection is bound to the UI, so the
            // check and the add are marshalled to the dispatcher. Names already in the list are
            // ignored.
            WeakReferenceMessenger.Default.Register<MessageDeviceName>(this, (r, m) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (BindItems.Any(item => item.DeviceName == m.Value)) return;
                    BindItem item = new()
                    {
                        DeviceName = m.Value,
                    };
                    BindItems.Add(item);
                });
            });
        }

        [RelayCommand]
        async Task Login()
        {
            // This command is a toggle. When already logged in, it only drops the login state and
            // the token and leaves the current page in place.
            if (!IfLogin)
            {
                // After ten wrong-credential results, logging in is refused for the rest of this
                // view model's lifetime.
                if (error >= 10)
                {
                    Growl.Error("错误次数太多，禁止登录");
                    return;
                }
                // The result has three states: true for success, null for an unreachable server,
                // and false for rejected or invalid credentials.
                bool? login = await LoginAsync();
                if (login == true)
                {
                    error = 0;
                    IfLogin = true;
                    StatusText = "登录成功";
                }
                else if (login == null)
                {
                    StatusText = "登录失败";
                    InfoText = "请检查网络";
                    Growl.Error("请检查网络");
                }
                else
                {
                    error++;
                    StatusText = "登录失败";
                    InfoText = "请检查用户名和密码";
                    Growl.Error("请检查用户名和密码");
                }
            }
            else
            {
                IfLogin = false;
                Token = null;
                StatusText = "已退出登录";
            }
        }

        [RelayCommand]
        void Logout()
        {
            IfLogin = false;
            // When DisplayQueryItems points at this same instance, clearing it empties the display
            // too; a filtered copy stays as it is.
            QueryItems?.Clear();
            DisplayPage = ucLogin;
        }

        [RelayCommand]
        async Task<bool> SaveBind()
        {
            return await SaveBindAsync();
        }

        [RelayCommand]
        void AddBindItem()
        {
            BindItem item = new();
            BindItems.Add(item);
        }

        [RelayCommand]
        async Task<bool> QueryBind()
        {
            bool r = await QueryBindAsync();
            if (r)
            {
                // The display now aliases QueryItems instead of holding a copy of it.
                DisplayQueryItems = QueryItems;
            }
            return r;
        }

        [RelayCommand]
        void DeleteBindItem()
        {
            // Does nothing when no row is selected.
            if (SelectBindItem != null)
            {
                BindItems.Remove(SelectBindItem);
            }
        }

        [RelayCommand]
        void ClearLoginInfo()
        {
            // Writes empty strings straight to the settings. UnprotectPassword passes an empty
            // string through, so the next start shows empty fields.
            Username = "";
            Password = "";

            UserInfo.Default.Username = Username;
            UserInfo.Default.Password = Password;
            UserInfo.Default.Save();
        }


        [RelayCommand]
        void UseFilter(string filterText)
        {
            // Matches a case-insensitive substring in any of the four fields. For example, the
            // filter "ab" matches a Name of "xABy". A null field yields a null comparison, which
            // is false, so that field is skipped.
            var filteredItems = QueryItems?
                .Where(item =>
                    (item.Name?.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (item.Alias?.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (item.Group?.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (item.Iccid?.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0));

            // Takes a copy, so later changes to QueryItems do not show up in the filtered view.
            DisplayQueryItems = new ObservableCollection<QueryItem>(filteredItems.ToList());
        }

        [RelayCommand]
        void ClearFilter()
        {
            DisplayQueryItems = QueryItems;
        }

        /// <summary>
        /// Null when the server could not be reached, which says nothing of the credentials.
        /// </summary>
        async Task<bool?> LoginAsync()
        {
            // Only null is rejected here; an empty username or password goes on to the request.
            if (Username == null)
                return false;
            if (Password == null)
                return false;

            // The credentials are saved before the request is made, so they are remembered even
            // when the login fails.
            UserInfo.Default.Username = Username;
            UserInfo.Default.Password = ProtectPassword(Password);
            UserInfo.Default.Save();

            // A null auth key from the helper counts as bad credentials and not as a network
            // failure.
            string authKey = Crypt.GetLoginAuthkey(Username, Password);
            if (authKey == null)
                return false;

            try
            {
                using (HttpClient http = new())
                {
                    http.DefaultRequestHeaders.Add("User", Username);
                    // TryAddWithoutValidation skips the header-format check that Add applies, so
                    // the key is sent exactly as it is.
                    http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authKey);
                    http.DefaultRequestHeaders.Add("Function", "login");

                    HttpResponseMessage r = await http.GetAsync(fc_siminfo);
                    // Any status other than 200, including server errors, is reported as a
                    // credential failure.
                    if (r.StatusCode != HttpStatusCode.OK)
                        return false;

                    Token = await r.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(Token))
                        return false;

                    DisplayPage = ucMain;
                    return true;
                }
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                return null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ProtectPassword(string value)
        {
            // Null or empty input is returned as it is, so an empty password is stored as empty
            // instead of being encrypted.
            if (string.IsNullOrEmpty(value))
                return value;
            // The CurrentUser scope means only the same Windows account can unprotect the value,
            // and no extra entropy is used.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        private static string UnprotectPassword(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                // The value was not Base64, so it is treated as plain text.
                return value;
            }
            catch (CryptographicException)
            {
                // The data could not be decrypted, for example under another Windows user, so the
                // raw stored string is returned.
                return value;
            }
        }

        async Task<bool> QueryBindAsync()
        {
            if (!IfLogin)
                return false;

            if (string.IsNullOrEmpty(Username))
                return false;
            if (string.IsNullOrEmpty(Token))
                return false;

            try
            {
                using (HttpClient http = new())
                {
                    http.DefaultRequestHeaders.Add("User", Username);
                    http.DefaultRequestHeaders.TryAddWithoutValidation("Token", Token);
                    http.DefaultRequestHeaders.Add("Function", "get-bind");

                    HttpResponseMessage r = await http.GetAsync(fc_siminfo);
                    // A 403 response means the token was rejected, but IfLogin stays true. Other
                    // non-200 statuses fail without a message.
                    if (r.StatusCode == HttpStatusCode.Forbidden)
                    {
                        Growl.Error("登录失效，请重新登录！");
                        return false;
                    }
                    else if (r.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }

                    string json = await r.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(json))
                    {
                        // An empty body keeps the previous list and still reports success. A JSON
                        // "null" body gives an empty list.
                        QueryItems = JsonConvert.DeserializeObject<ObservableCollection<QueryItem>>(json) ?? new();
                    }
                    // The message reports the count of the current list, which may be the previous
                    // one if the response body was empty.
                    Growl.Success($"查询成功：数量{QueryItems?.Count}");

                    return true;
                }
            }
            catch
            {
                Growl.Error("查询失败");
                return false;
            }
        }

        async Task<bool> SaveBindAsync()
        {
            if (!IfLogin)
                return false;

            if (string.IsNullOrEmpty(Username))
                return false;
            if (string.IsNullOrEmpty(Token))
                return false;

            // The loop runs backwards so that RemoveAt does not shift the items still to be
            // visited. For example, with [A, "", B], index 2 keeps B, index 1 removes the blank
            // entry and index 0 keeps A.
            for (int i = BindItems.Count - 1; i >= 0; i--)
            {
                BindItems[i].Status = "";
                if (string.IsNullOrEmpty(BindItems[i].DeviceName))
                {
                    BindItems.RemoveAt(i);
                }
            }
            if (BindItems.Count == 0)
            {
                Growl.Error("请先添加设备信息");
                return false;
            }

            try
            {
                using (HttpClient http = new())
                {
                    http.DefaultRequestHeaders.Add("User", Username);
                    http.DefaultRequestHeaders.TryAddWithoutValidation("Token", Token);
                    http.DefaultRequestHeaders.Add("Function", "bind");

                    // Blank entries are removed before serializing, so the server's indexes match
                    // the positions in BindItems.
                    HttpContent c = new StringContent(JsonConvert.SerializeObject(BindItems));
                    HttpResponseMessage r = await http.PostAsync(fc_siminfo, c);
                    if (r.StatusCode == HttpStatusCode.Forbidden)
                    {
                        Growl.Error("登录失效，请重新登录！");
                        return false;
                    }
                    else if (r.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }

                    // Every item is marked successful first, and then the failures listed in the
                    // response overwrite their status.
                    foreach (var item in BindItems)
                    {
                        item.Status = "成功";
                    }

                    string json = await r.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The body is read as a list of zero-based indexes of failed items, so [1]
                        // marks the second item. Any non-empty body shows the partial-failure
                        // message, even if the list is empty.
                        var list = JsonConvert.DeserializeObject<System.Collections.Generic.List<int>>(json);
                        if (list != null)
                        {
                            foreach (var item in list)
                            {
                                // An index outside BindItems throws, and the catch below reports
                                // the whole save as failed, even though some statuses are already
                                // set.
                                BindItems[item].Status = "失败";
                            }
                        }
                        Growl.Info("部分失败，请检查！");
                    }
                    else
                    {
                        Growl.Success("添加成功");
                    }

                    return true;
                }
            }
            catch
            {
                Growl.Error("添加失败");
                return false;
            }
        }
    }
}
