/*
 * Holds the main window's editable print settings and reports every change to WPF bindings through
 * PropertyChanged. Each setter goes through SetProperty, which writes the field and raises the
 * event only when the value really changes. The two border setters also announce CornerRadius,
 * which is computed from both and converts millimetres to DIPs. The font list is built once from
 * the installed fonts, and the constructor picks a starting font from it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace ThermalPrinterApp;

/// <summary>
/// メインウィンドウの設定とプレビューを結び付けるビューモデル
/// </summary>
public class SettingsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Starting values: 40 by 30 paper, size 12 font and zoom 1.0; every other number starts at 0
    /// and every flag at false.
    /// </summary>
    private double _paperWidth = 40;
    private double _paperHeight = 30;
    private double _marginTop;
    private double _marginBottom;
    private double _marginLeft;
    private double _marginRight;
    private double _fontSize = 12;
    private double _borderCornerRadius;
    private double _previewZoomFactor = 1.0;
    private double _printOffsetX;
    private double _printOffsetY;
    private bool _isAutoHeight;
    private bool _isBold;
    private bool _isItalic;
    private bool _isUnderline;
    private bool _isBorderEnabled;
    private bool _useStrictDriverCompatibility;
    private string? _mainText;
    private FontFamilyViewModel? _selectedFontFamily;

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The SystemFontFamilies initializer runs before this body, so the list is already filled
    /// here; if no fonts are installed at all, the selection stays null.
    /// </summary>
    public SettingsViewModel()
    {
        // 初回起動時はシステムの標準フォントを選択（無ければ先頭のフォント）
        SelectedFontFamily = SystemFontFamilies.FirstOrDefault(f => f.SourceName == SystemFonts.MessageFontFamily.Source) ?? SystemFontFamilies.FirstOrDefault();
    }

    // インストールされているフォントの一覧
    public List<FontFamilyViewModel> SystemFontFamilies { get; } = Fonts.SystemFontFamilies.Select(f => new FontFamilyViewModel(f)).ToList();

    public double PaperWidth { get => _paperWidth; set => SetProperty(ref _paperWidth, value); }
    public double PaperHeight { get => _paperHeight; set => SetProperty(ref _paperHeight, value); }
    public double MarginTop { get => _marginTop; set => SetProperty(ref _marginTop, value); }
    public double MarginBottom { get => _marginBottom; set => SetProperty(ref _marginBottom, value); }
    public double MarginLeft { get => _marginLeft; set => SetProperty(ref _marginLeft, value); }
    public double MarginRight { get => _marginRight; set => SetProperty(ref _marginRight, value); }
    public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }
    public double PreviewZoomFactor { get => _previewZoomFactor; set => SetProperty(ref _previewZoomFactor, value); }
    public double PrintOffsetX { get => _printOffsetX; set => SetProperty(ref _printOffsetX, value); }
    public double PrintOffsetY { get => _printOffsetY; set => SetProperty(ref _printOffsetY, value); }
    public bool IsAutoHeight { get => _isAutoHeight; set => SetProperty(ref _isAutoHeight, value); }
    public bool IsBold { get => _isBold; set => SetProperty(ref _isBold, value); }
    public bool IsItalic { get => _isItalic; set => SetProperty(ref _isItalic, value); }
    public bool IsUnderline { get => _isUnderline; set => SetProperty(ref _isUnderline, value); }
    public bool UseStrictDriverCompatibility { get => _useStrictDriverCompatibility; set => SetProperty(ref _useStrictDriverCompatibility, value); }
    public string? MainText { get => _mainText; set => SetProperty(ref _mainText, value); }
    public FontFamilyViewModel? SelectedFontFamily { get => _selectedFontFamily; set => SetProperty(ref _selectedFontFamily, value); }

    // 角丸ボーダーの有効・無効と半径(mm)はプレビューの角丸にも反映する
    public bool IsBorderEnabled
    {
        get => _isBorderEnabled;
        // CornerRadius has no field of its own, so it is announced here only when the flag
        // actually changed.
        set { if (SetProperty(ref _isBorderEnabled, value)) OnPropertyChanged(nameof(CornerRadius)); }
    }
    public double BorderCornerRadius
    {
        get => _borderCornerRadius;
        set { if (SetProperty(ref _borderCornerRadius, value)) OnPropertyChanged(nameof(CornerRadius)); }
    }

    // プレビューの角丸(DIP)。ボーダーが無効なら0
    public CornerRadius CornerRadius => new CornerRadius(IsBorderEnabled ? BorderCornerRadius * 96.0 / 25.4 : 0);

    /// <summary>
    /// CallerMemberName fills in the calling property's name, and the returned flag tells the
    /// border setters whether to also announce CornerRadius.
    /// </summary>
    private bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // Setting an equal value, for example FontSize 12 again, returns false and raises nothing.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        // The field is written before the event, so handlers that read the property already see
        // the new value.
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    private void OnPropertyChanged(string? propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
