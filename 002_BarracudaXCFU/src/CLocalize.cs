using System.Globalization;

namespace BarracudaXCFU
{
    /// <summary>
    /// Picks the UI culture of the wizard: Simplified Chinese (zh-CN) when the system UI language
    /// is Chinese, else English (en-US), the language of the resources.
    /// </summary>
    public class CLocalize
    {
        private static CLocalize instance;

        public static CLocalize getInstance()
        {
            if (instance == null)
                instance = new CLocalize();
            return instance;
        }

        public CultureInfo getCulture()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                return new CultureInfo("zh-CN");
            return new CultureInfo("en-US");
        }
    }
}
