/*
 * Plain data holder for the saved settings, with nearly the same property names as
 * SettingsViewModel; the font is kept as a name string and the template list is stored here only.
 */
namespace ThermalPrinterApp;

/// <summary>
/// settings.jsonに保存する設定の内容
/// </summary>
public class AppSettings
{
    public double PaperWidth { get; set; }
    public double PaperHeight { get; set; }
    public bool IsAutoHeight { get; set; }
    public double MarginTop { get; set; }
    public double MarginBottom { get; set; }
    public double MarginLeft { get; set; }
    public double MarginRight { get; set; }
    public string? FontName { get; set; }
    public double FontSize { get; set; }
    public bool IsBold { get; set; }
    public bool IsItalic { get; set; }
    public bool IsUnderline { get; set; }
    public bool IsBorderEnabled { get; set; }
    /// <summary>
    /// A length in millimetres, since the view model turns the matching value into DIPs by
    /// multiplying by 96/25.4, for example 2 mm gives about 7.6 DIPs.
    /// </summary>
    public double BorderCornerRadius { get; set; }
    // 定型文（ファイルに無い場合も読み込めるよう空のリストで始める）
    public List<TemplateItem> Templates { get; set; } = new();
    public string? MainText { get; set; }
    public double PreviewZoomFactor { get; set; }
    public double PrintOffsetX { get; set; }
    public double PrintOffsetY { get; set; }
    public bool UseStrictDriverCompatibility { get; set; }
}
