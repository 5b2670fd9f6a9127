/*
 * One-way WPF converter that turns the auto-fit flag into the text wrapping mode.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ThermalPrinterApp;

/// <summary>
/// 自動適応(true)なら折り返し、それ以外は折り返さないコンバーター
/// </summary>
public class BoolToTextWrapConverter : IValueConverter
{
    /// <summary>
    /// False keeps each line on a single row however long it is; true breaks lines at the available
    /// width.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? TextWrapping.Wrap : TextWrapping.NoWrap;

    // 一方向のバインディングでのみ使うため逆変換はしない
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
