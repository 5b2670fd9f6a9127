using System.Windows;

namespace ThermalPrinterApp;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
