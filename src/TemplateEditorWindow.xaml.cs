/*
 * Modal editor that shows a TemplateItem's title and content in two text boxes and copies them
 * back into that same item only when OK is pressed.
 */
using System.Windows;

namespace ThermalPrinterApp;

/// <summary>
/// 定型文のタイトルと内容を編集するダイアログ
/// </summary>
public partial class TemplateEditorWindow : Window
{
    private readonly TemplateItem _item;

    public TemplateEditorWindow(TemplateItem item)
    {
        InitializeComponent();
        _item = item;
        TitleTextBox.Text = item.Title;
        ContentTextBox.Text = item.Content;
    }

    // OK: 入力内容を定型文に書き戻して閉じる（キャンセル時は何も書き戻さない）
    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        _item.Title = TitleTextBox.Text;
        _item.Content = ContentTextBox.Text;
        // Setting DialogResult closes the window and makes ShowDialog return true.
        DialogResult = true;
    }
}
