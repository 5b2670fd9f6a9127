/*
 * Holds one template's title and content; only Title raises PropertyChanged, so changes to Content
 * are not pushed to bindings.
 */
using System.ComponentModel;

namespace ThermalPrinterApp;

/// <summary>
/// 定型文（タイトルと挿入する内容）を保持するクラス
/// </summary>
public class TemplateItem : INotifyPropertyChanged
{
    private string _title = "";

    public event PropertyChangedEventHandler? PropertyChanged;

    // 一覧に表示するタイトル（編集後も一覧に反映させるため変更を通知する）
    public string Title
    {
        get => _title;
        set
        {
            // Raised on every set, even when the new title equals the old one.
            _title = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }
    }

    // 本文に挿入する内容
    public string Content { get; set; } = "";
}
