/*
 * One-way WPF converter that derives a line height from a font size.
 */
using System.Globalization;
using System.Windows.Data;

namespace ThermalPrinterApp;

/// <summary>
/// 行が重ならないよう、フォントサイズより少し大きい行の高さにするコンバーター
/// </summary>
public class FontSizeToLineHeightConverter : IValueConverter
{
    /// <summary>
    /// Example: a size of 12 gives 12 × 1.2 = 14.4; the source must be a double, or the cast
    /// throws.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => (double)value * 1.2;

    // 一方向のバインディングでのみ使うため逆変換はしない
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
