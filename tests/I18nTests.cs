/*
 * Exercises the static I18n class through its real inputs: the saved Lang registry value, the
 * thread UI culture, the Windows LocaleName and JSON files in a locales folder beside the
 * assembly. xUnit creates an instance per test, so the constructor and Dispose bracket each test
 * and wipe the saved preference and locale files. I18n keeps state between tests, so each test
 * calls Init or SetLanguage itself.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace TalteVik.Client {
    // I18n 是静态类、注册表是当前用户的：全部测试放在一个类里，前后都清掉自己写的键和文件，用户原有的 LocaleName 测完还原。
    public class I18nTests : IDisposable {
        private const string RegPath = @"Software\TalteVik";
        private const string Intl = @"Control Panel\International";
        private static readonly string Locales =
            Path.Combine(Path.GetDirectoryName(typeof(I18n).Assembly.Location), "locales");

        public I18nTests() {
            // Cleaning first removes leftovers from an aborted run. en-US makes Auto resolve to
            // English unless a test changes the culture.
            Dispose();
            UiCulture("en-US");
        }

        public void Dispose() {
            // false lets this succeed when the key is absent.
            Registry.CurrentUser.DeleteSubKeyTree(RegPath, false);
            if (Directory.Exists(Locales)) Directory.Delete(Locales, true);
        }

        private static void UiCulture(string name) {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
        }

        private static void SavedLang(string v) {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(RegPath)) k.SetValue("Lang", v);
        }

        private static void LocaleFile(string lang, string json) {
            Directory.CreateDirectory(Locales);
            File.WriteAllText(Path.Combine(Locales, lang + ".json"), json);
        }

        [Fact]
        public void InitUsesSavedPreference() {
            SavedLang("zh");
            I18n.Init();
            Assert.Equal("zh", I18n.Current);
            Assert.Equal("zh", I18n.Preference);
            Assert.False(I18n.IsEnglish);
        }

        [Fact]
        public void InitWithUnknownOrMissingPreferenceIsAuto() {
            I18n.Init();
            Assert.Equal(I18n.Auto, I18n.Preference);
            Assert.True(I18n.IsEnglish);
            // A saved value that I18n does not recognize, such as fr, is treated like no saved
            // value.
            SavedLang("fr");
            I18n.Init();
            Assert.Equal(I18n.Auto, I18n.Preference);
            Assert.Equal("en", I18n.Current);
        }

        [Fact]
        public void AutoFollowsChineseUiCulture() {
            UiCulture("zh-CN");
            I18n.Init();
            Assert.Equal("zh", I18n.Current);
        }

        [Fact]
        public void AutoFallsBackToLocaleName() {
            // This changes the real user setting while the UI culture is still en-US, so zh-TW
            // alone must select Chinese. The finally block restores the old value, or removes the
            // value if it was added.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Intl)) {
                object saved = k.GetValue("LocaleName");
                k.SetValue("LocaleName", "zh-TW");
                try {
                    I18n.Init();
                    Assert.Equal("zh", I18n.Current);
                } finally {
                    if (saved != null) k.SetValue("LocaleName", saved); else k.DeleteValue("LocaleName", false);
                }
            }
        }

        [Fact]
        public void SetLanguageAppliesAndIsRemembered() {
            I18n.Init();
            I18n.SetLanguage("zh");
            Assert.Equal("测速", I18n.T("desk.ping"));
            I18n.Init();
            Assert.Equal("zh", I18n.Current);
            // null clears the remembered choice, so the next Init falls back to Auto.
            I18n.SetLanguage(null);
            I18n.Init();
            Assert.Equal(I18n.Auto, I18n.Preference);
            Assert.Equal("en", I18n.Current);
        }

        [Fact]
        public void TranslatesFromBuiltinTable() {
            I18n.SetLanguage("en");
            Assert.Equal("Ping", I18n.T("desk.ping"));
            Assert.Equal("desk.nope", I18n.T("desk.nope"));
            // Format arguments still apply to text with no table entry: {0} days with 3 gives 3
            // days.
            Assert.Equal("3 days", I18n.T("{0} days", 3));
        }

        [Fact]
        public void LocaleFileOverridesDeskKeys() {
            // Expected results: null keeps the built-in title, the non-desk key other is not
            // translated, and the number 15 is read as the text 15.
            LocaleFile("en", "{\"desk.ping\":\"Speed test\",\"desk.title\":null,\"other\":\"x\",\"desk.days\":15}");
            I18n.SetLanguage("en");
            Assert.Equal("Speed test", I18n.T("desk.ping"));
            Assert.Equal("Prironex · Account Center", I18n.T("desk.title"));
            Assert.Equal("other", I18n.T("other"));
            Assert.Equal("15", I18n.T("desk.days"));
        }

        [Fact]
        public void UnparsableLocaleFileKeepsBuiltin() {
            // Truncated JSON must leave the built-in Chinese table in place.
            LocaleFile("zh", "{\"desk.ping\":");
            I18n.SetLanguage("zh");
            Assert.Equal("测速", I18n.T("desk.ping"));
        }
    }
}
