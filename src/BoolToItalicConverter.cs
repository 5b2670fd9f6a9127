/*
 * One-way WPF converter that turns a boolean binding into an italic or normal font style.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ThermalPrinterApp;

/// <summary>
/// trueなら斜体にするコンバーター
/// </summary>
public class BoolToItalicConverter : IValueConverter
{
    /// <summary>
    /// A null or non-boolean source value makes the cast to bool throw.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? FontStyles.Italic : FontStyles.Normal;

    // 一方向のバインディングでのみ使うため逆変換はしない
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
