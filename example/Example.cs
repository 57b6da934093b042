/*
 * Initializes localization, optionally sets the first argument as the language, prints the current
 * language and preference, then translates each remaining argument.
 */
using System;

namespace TalteVik.Client {
    // 示例：客户端启动时的语言初始化。用法：Example.exe [zh|en|auto] [desk.key ...]
    internal static class Example {
        private static void Main(string[] args) {
            I18n.Init();
            int i = 0;
            // A first argument starting with desk. is a key, not a language.
            if (args.Length > 0 && !args[0].StartsWith("desk.")) I18n.SetLanguage(args[i++]);
            Console.WriteLine("Current: " + I18n.Current);
            Console.WriteLine("Preference: " + I18n.Preference);
            for (; i < args.Length; i++) Console.WriteLine(args[i] + " = " + I18n.T(args[i]));
        }
    }
}
