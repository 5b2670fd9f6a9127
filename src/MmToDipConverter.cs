/*
 * One-way WPF converter from millimetres to WPF device-independent units.
 */
using System.Globalization;
using System.Windows.Data;

namespace ThermalPrinterApp;

/// <summary>
/// mmをDIP(1/96インチ)に変換するコンバーター
/// </summary>
public class MmToDipConverter : IValueConverter
{
    /// <summary>
    /// Example: 40 mm gives 40 × 96 / 25.4 ≈ 151.2 DIPs.
    /// </summary>
    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture) => (double)value * 96.0 / 25.4;

    // 一方向のバインディングでのみ使うため逆変換はしない
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
