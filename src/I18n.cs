/*
 * Keeps the desktop client's UI text in Chinese or English and looks strings up by key. Init or
 * SetLanguage first settles a stored preference (zh, en or auto), resolves auto against the
 * Windows UI language, then rebuilds one shared dictionary. That dictionary is seeded from a
 * built-in table and overlaid by an optional JSON file beside the executable. T reads the
 * dictionary, so it only returns translated text after one of those two calls has run. Every
 * registry, culture and file step swallows its exceptions, so a bad environment falls back to
 * defaults instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace TalteVik.Client {
    // Windows 端国际化：zh / en，默认跟随系统，手动可切换并记住。
    // 语言偏好存注册表 HKCU\Software\TalteVik\Lang（丢失即回退到系统语言，绝不崩溃）。
    // 文案不写死在每个调用点——全部走 I18n.T("desk.*")，中英各一份，切换只换语言表。
    //
    // 外置翻译：locales/zh.json、locales/en.json（exe 同目录），覆盖内置表的同名项。
    // 表里找不到的 key 直接返回 key 本身，永远不会显示空白。
    internal static class I18n {
        /// <summary>
        /// Preference value meaning "follow the system"; it is stored in the registry as-is and is
        /// never returned by Current.
        /// </summary>
        public const string Auto = "auto";
        /// <summary>
        /// Path under HKEY_CURRENT_USER; the preference lives in its "Lang" value.
        /// </summary>
        private const string RegPath = @"Software\TalteVik";

        /// <summary>
        /// Raw user choice, which may be Auto; Current holds what it resolved to.
        /// </summary>
        private static string _lang = Auto; // zh / en / auto
        /// <summary>
        /// Replaced by a fresh instance on every LoadMap, so T reads whichever table was built
        /// last.
        /// </summary>
        private static Dictionary<string, string> _map = new Dictionary<string, string>();

        /// <summary>
        /// Stays null until Init or SetLanguage runs; after that it is only ever "zh" or "en".
        /// </summary>
        public static string Current { get; private set; }
        public static string Preference { get { return _lang; } }
        /// <summary>
        /// Returns false while Current is still null, so code that runs before Init sees the
        /// Chinese branch.
        /// </summary>
        public static bool IsEnglish { get { return Current == "en"; } }

        /// <summary>
        /// Order matters: the preference must be read before Resolve, and Current must be set
        /// before LoadMap picks a table.
        /// </summary>
        public static void Init() {
            _lang = LoadPref();
            Current = Resolve(_lang);
            LoadMap(Current);
        }

        /// <summary>
        /// Null or empty becomes Auto. Any other string is saved unchanged, but Resolve treats an
        /// unknown value such as "fr" like auto, and LoadPref reads it back as Auto on the next
        /// start.
        /// </summary>
        public static void SetLanguage(string pref) {
            _lang = string.IsNullOrEmpty(pref) ? Auto : pref;
            SavePref(_lang);
            Current = Resolve(_lang);
            LoadMap(Current);
        }

        private static bool SystemIsChinese() {
            try {
                // For a zh-TW or zh-CN UI culture this returns "zh", so the registry fallback is
                // only consulted for other languages.
                string n = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; // zh / en ...
                if (string.Equals(n, "zh", StringComparison.OrdinalIgnoreCase)) return true;
                // 兜底：部分系统 UI 语言走的是 LocaleName（如 zh-CN）
                object v = Registry.GetValue(
                    @"HKEY_CURRENT_USER\Control Panel\International", "LocaleName", null);
                // GetValue returns null when the key or value is missing; the as-cast also turns a
                // non-string value into null, which counts as not Chinese.
                string loc = v as string;
                return loc != null && loc.StartsWith("zh", StringComparison.OrdinalIgnoreCase);
            } catch { return false; }
        }

        private static string Resolve(string pref) {
            // Only exact lowercase "zh" or "en" are taken literally; "ZH" or "auto" fall through
            // to detection, and detection yields "en" for every non-Chinese system.
            if (pref == "zh" || pref == "en") return pref;
            // auto：中文系统用中文，其余一律英文。
            return SystemIsChinese() ? "zh" : "en";
        }

        private static string LoadPref() {
            try {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(RegPath)) {
                    if (k != null) {
                        string v = k.GetValue("Lang") as string;
                        // Rejects anything but the three known values, so a corrupted or
                        // hand-edited registry entry yields Auto rather than an unsupported
                        // language.
                        if (v == "zh" || v == "en" || v == Auto) return v;
                    }
                }
            } catch { }
            // Also reached when the key is absent (first run) or the read throws.
            return Auto;
        }

        private static void SavePref(string pref) {
            try {
                // CreateSubKey opens the key or creates it. A failed write is ignored, so the
                // choice still applies for this session but is forgotten on the next start.
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RegPath)) {
                    if (k != null) k.SetValue("Lang", pref, RegistryValueKind.String);
                }
            } catch { }
        }

        private static void LoadMap(string lang) {
            // A new dictionary is built each time, so entries overridden by a previous language's
            // JSON do not leak into the new one.
            _map = new Dictionary<string, string>();
            // Anything other than "en" gets the Chinese table, which matches Resolve only ever
            // producing zh or en.
            Fill(_map, lang == "en" ? BuiltinEn : BuiltinZh);

            // 外置翻译文件覆盖同名项（locales/xx.json，只有 desk.* 项）
            try {
                // Resolves the folder of the running assembly, so locales must sit beside the
                // executable, not in the working directory.
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // For example, with lang "en" and the program in C:\App this gives
                // C:\App\locales\en.json.
                string file = Path.Combine(Path.Combine(dir, "locales"), lang + ".json");
                if (File.Exists(file)) {
                    // If reading or parsing throws, the catch below leaves the built-in entries in
                    // place.
                    var obj = Json.ParseObject(File.ReadAllText(file, Encoding.UTF8));
                    // Overrides are applied one by one, so an exception partway through keeps the
                    // entries already copied.
                    foreach (var kv in obj) {
                        // Null values and keys outside the desk. prefix are skipped. A file key
                        // not in the built-in table is still added, and a non-string value is
                        // converted to text.
                        if (kv.Value != null && kv.Key.StartsWith("desk."))
                            _map[kv.Key] = Convert.ToString(kv.Value);
                    }
                }
            } catch { }
        }

        private static void Fill(Dictionary<string, string> d, string[][] pairs) {
            // Later pairs with the same key overwrite earlier ones; each inner array needs at
            // least two elements or indexing throws.
            foreach (var p in pairs) d[p[0]] = p[1];
        }

        /// <summary>
        /// Looks up the current table, and a missing key comes back unchanged, so an untranslated
        /// label shows up as its key.
        /// </summary>
        public static string T(string key) {
            string s;
            // For example, with Current "en", T("desk.login") gives "Sign in", while
            // T("desk.unknown") gives "desk.unknown".
            return _map.TryGetValue(key, out s) ? s : key;
        }

        /// <summary>
        /// Formats the translated text with string.Format, so the text's placeholders must be
        /// composite-format ones such as {0}; a missing key is used as the format string itself.
        /// </summary>
        public static string T(string key, object arg0) {
            return string.Format(T(key), arg0);
        }

        // ---- 内置表（保证单文件 exe 也有文案，外置文件可在同目录覆盖）----
        // key → 中文
        private static readonly string[][] BuiltinZh = new string[][] {
            new[]{"desk.title","轻桥速连 · 账号中心"},
            new[]{"desk.brand","轻桥速连"},
            new[]{"desk.subtitle","免费注册 · 不记录访问日志 · 邀请可加时长"},
            new[]{"desk.loginBox","登录 / 注册"},
            new[]{"desk.account","账号"},
            new[]{"desk.password","口令"},
            new[]{"desk.inviteCode","邀请码（填了送 15 天，不填只能试用 3 天）"},
            new[]{"desk.inviteTip","填邀请码得 15 天；不填只能试用 3 天"},
            new[]{"desk.login","登录"},
            new[]{"desk.register","免费注册"},
            new[]{"desk.myAccount","我的账号"},
            new[]{"desk.connect","连接加速"},
            new[]{"desk.disconnect","断开连接"},
            new[]{"desk.notConnected","未连接"},
            new[]{"desk.connected","已连接 · 系统代理已开启"},
            new[]{"desk.switchAccount","退出登录 / 切换账号"},
            new[]{"desk.hideToTray","隐藏到托盘"},
            new[]{"desk.myInvites","我的邀请（双方各得 15 天，邀请越多奖励越多）"},
            new[]{"desk.createInvite","生成邀请码"},
            new[]{"desk.viewInvites","查看邀请记录"},
            new[]{"desk.copyShare","复制分享文案"},
            new[]{"desk.notices","公告 / 客服消息"},
            new[]{"desk.noNews","暂无新消息"},
            new[]{"desk.needLogin","请先注册或登录"},
            new[]{"desk.trayTip","已隐藏到托盘，代理继续运行。右键托盘图标可打开或退出。"},
            new[]{"desk.showWindow","显示窗口"},
            new[]{"desk.hideWindow","隐藏窗口"},
            new[]{"desk.exit","退出轻桥速连"},
            new[]{"desk.language","语言"},
            new[]{"desk.privacy","隐私说明"},
            new[]{"desk.line","线路"},
            new[]{"desk.ping","测速"},
            new[]{"desk.lineNeedLogin","登录后可选择线路"},
            new[]{"desk.langAuto","跟随系统"},
            new[]{"desk.langZh","中文"},
            new[]{"desk.langEn","English"},
            new[]{"desk.expired","账号已到期，请续期后再连接。"},
            new[]{"desk.sessionExpired","登录已失效，请重新登录。"},
            new[]{"desk.serverBusy","服务器暂时无法签发连接，请稍后重试。"},
            new[]{"desk.noCredentials","无法获取连接凭据："},
            new[]{"desk.bridgeMissing","找不到 taltevik-proxy.exe，请与主程序放在同一目录。\n\n如果在压缩包里运行，请先解压再运行。"},
            new[]{"desk.bridgeFail","本地代理启动失败。\n\n请确认账号有效期未过期、并且能正常打开网页。"},
            new[]{"desk.bridgeDied","本地代理进程意外退出，已自动断开并恢复网络。\n\n点「连接加速」可以重连。"},
            new[]{"desk.connectFail","连接失败："},
            new[]{"desk.proxyDead","代理进程已退出"},
            new[]{"desk.cannotReach","代理已启动，但连不出去。\n\n常见原因：\n· 账号已过期或凭据失效 → 点「退出登录」重新登录\n· 服务器线路暂时不通 → 稍后再试\n\n系统代理已保持关闭，你的网络不受影响。"},
            new[]{"desk.cannotReachTitle","连不上"},
            new[]{"desk.inviteReady","邀请已就绪"},
            new[]{"desk.noInvites","还没有邀请记录。"},
            new[]{"desk.inviteRecords","邀请记录"},
            new[]{"desk.noNotices","暂无新消息。"},
            new[]{"desk.support","公告 / 客服"},
            new[]{"desk.contactSupport","联系客服"},
            new[]{"desk.emptyQuestion","请先填写问题内容。"},
            new[]{"desk.ticketOk","已提交，工单号 #{id}。客服回复后会推送消息。"},
            new[]{"desk.submitFail","提交失败："},
            new[]{"desk.scopeTip","✅ 走代理：Chrome/Edge/Firefox、Telegram、Discord、Steam 商店、Spotify\n❌ 不走代理：游戏本体、命令行(curl/git)、微信/QQ 内置浏览器、系统更新\n电脑版是系统代理，不是全局 VPN。手机版才是全局。"},
        };

        // key → English
        private static readonly string[][] BuiltinEn = new string[][] {
            new[]{"desk.title","Prironex · Account Center"},
            new[]{"desk.brand","Prironex"},
            new[]{"desk.subtitle","Free signup · No access logs · Invite to add days"},
            new[]{"desk.loginBox","Sign in / Sign up"},
            new[]{"desk.account","Username"},
            new[]{"desk.password","Password"},
            new[]{"desk.inviteCode","Invite code (15 days with code, 3 days without)"},
            new[]{"desk.inviteTip","Use an invite code for 15 days; 3 days without one"},
            new[]{"desk.login","Sign in"},
            new[]{"desk.register","Sign up free"},
            new[]{"desk.myAccount","My account"},
            new[]{"desk.connect","Connect"},
            new[]{"desk.disconnect","Disconnect"},
            new[]{"desk.notConnected","Not connected"},
            new[]{"desk.connected","Connected · System proxy on"},
            new[]{"desk.switchAccount","Sign out / Switch account"},
            new[]{"desk.hideToTray","Hide to tray"},
            new[]{"desk.myInvites","My invites (15 days each for both sides)"},
            new[]{"desk.createInvite","Create invite code"},
            new[]{"desk.viewInvites","View invites"},
            new[]{"desk.copyShare","Copy share text"},
            new[]{"desk.notices","Announcements / Support"},
            new[]{"desk.noNews","No new messages"},
            new[]{"desk.needLogin","Please sign up or sign in"},
            new[]{"desk.trayTip","Minimized to tray, proxy keeps running. Right-click the tray icon to open or exit."},
            new[]{"desk.showWindow","Show window"},
            new[]{"desk.hideWindow","Hide window"},
            new[]{"desk.exit","Exit Prironex"},
            new[]{"desk.language","Language"},
            new[]{"desk.privacy","Privacy"},
            new[]{"desk.line","Line"},
            new[]{"desk.ping","Ping"},
            new[]{"desk.lineNeedLogin","Sign in to choose a line"},
            new[]{"desk.langAuto","Follow system"},
            new[]{"desk.langZh","中文"},
            new[]{"desk.langEn","English"},
            new[]{"desk.expired","Your account has expired. Please renew to connect."},
            new[]{"desk.sessionExpired","Session expired. Please sign in again."},
            new[]{"desk.serverBusy","Server cannot issue a connection right now. Try again later."},
            new[]{"desk.noCredentials","Cannot get connection credentials: "},
            new[]{"desk.bridgeMissing","taltevik-proxy.exe not found. Keep it in the same folder as the main program.\n\nIf you are running from a zip, extract it first."},
            new[]{"desk.bridgeFail","Local proxy failed to start.\n\nCheck that your account is still valid and that websites open normally."},
            new[]{"desk.bridgeDied","The local proxy exited unexpectedly. Disconnected and restored your network.\n\nClick Connect to retry."},
            new[]{"desk.connectFail","Connection failed: "},
            new[]{"desk.proxyDead","Proxy process exited"},
            new[]{"desk.cannotReach","Proxy started but cannot reach the internet.\n\nCommon causes:\n· Account expired or credentials invalid → Sign out and sign in again\n· Server route temporarily unavailable → Try later\n\nYour system proxy has been left off, so your network is unaffected."},
            new[]{"desk.cannotReachTitle","Cannot connect"},
            new[]{"desk.inviteReady","Invite ready"},
            new[]{"desk.noInvites","No invites yet."},
            new[]{"desk.inviteRecords","Invite records"},
            new[]{"desk.noNotices","No messages."},
            new[]{"desk.support","Announcements / Support"},
            new[]{"desk.contactSupport","Contact support"},
            new[]{"desk.emptyQuestion","Please describe your issue first."},
            new[]{"desk.ticketOk","Submitted, ticket #{id}. You will be notified when support replies."},
            new[]{"desk.submitFail","Submit failed: "},
            new[]{"desk.scopeTip","✅ Proxied: Chrome/Edge/Firefox, Telegram, Discord, Steam store, Spotify\n❌ Not proxied: games, command line (curl/git), WeChat/QQ in-app browser, system updates\nDesktop uses the system proxy, not a full VPN. The Android app is full-tunnel."},
        };
    }
}
