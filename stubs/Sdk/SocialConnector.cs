// Stands in for SocialConnector (the native share sheet): Share prints what it was given and
// keeps the last call's arguments; no sheet opens.
using System;

namespace SocialConnector {
    public class SocialConnector {
        public static string LastText { get; private set; }
        public static string LastUrl { get; private set; }
        public static string LastImagePath { get; private set; }

        public static void Share(string text, string url, string imagePath) {
            LastText = text;
            LastUrl = url;
            LastImagePath = imagePath;
            Console.WriteLine("[Share] " + text + (string.IsNullOrEmpty(url) ? "" : " " + url) + " image: " + imagePath);
        }
    }
}
