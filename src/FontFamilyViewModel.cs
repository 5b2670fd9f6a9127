/*
 * Wraps a WPF FontFamily for display in a font list. It keeps the font object, exposes its source
 * string as the value to save, and fixes a display name once at construction.
 */
using System.Windows.Markup;
using System.Windows.Media;

namespace ThermalPrinterApp;

/// <summary>
/// UIに表示するフォント情報を保持するクラス
/// </summary>
public class FontFamilyViewModel
{
    public FontFamily FontObject { get; }
    // 保存用にフォント名のソース文字列を取得
    public string SourceName => FontObject.Source;
    // UI表示用に日本語名（またはデフォルトの英語名）を取得
    public string DisplayName { get; }

    public FontFamilyViewModel(FontFamily fontFamily)
    {
        FontObject = fontFamily;
        XmlLanguage japaneseLang = XmlLanguage.GetLanguage("ja-jp");
        // Falls back to the source string when no name is registered under ja-jp.
        if (fontFamily.FamilyNames.ContainsKey(japaneseLang))
        {
            // 日本語名があればそれを使用
            DisplayName = fontFamily.FamilyNames[japaneseLang];
        }
        else
        {
            // なければソース名（英語名やファイル名）を使用
            DisplayName = fontFamily.Source;
        }
    }
}
