/*
 * One-way WPF converter that turns a boolean binding into an underline decoration.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ThermalPrinterApp;

/// <summary>
/// trueなら下線を付けるコンバーター
/// </summary>
public class BoolToDecorationConverter : IValueConverter
{
    /// <summary>
    /// False yields null rather than an empty collection, which leaves the text undecorated.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => (bool)value ? TextDecorations.Underline : null;

    // 一方向のバインディングでのみ使うため逆変換はしない
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
