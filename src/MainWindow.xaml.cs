/*
 * Runs the main window of a text printing tool with custom paper sizes. At construction it loads
 * settings into a SettingsViewModel and a template collection, and it writes them back to
 * settings.json when the window closes. Printing renders the preview element into a 600 dpi
 * bitmap, places it on a single FixedPage sized to the configured paper, and sends it through a
 * PrintDialog after checking the paper size against the printer. While auto height is on, size
 * changes in the preview feed back into the paper height. The template buttons act on the list
 * box's current selection and change the shared Templates collection in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Text.Json;
using System.Collections.ObjectModel;
using System.IO;
namespace ThermalPrinterApp;

public partial class MainWindow : Window
{
    // データバインディング用のプロパティを公開
    public SettingsViewModel ViewModel { get; set; }
    public ObservableCollection<TemplateItem> Templates { get; set; }

    /// <summary>
    /// Lets PrintPreviewArea_SizeChanged skip auto height while LoadSettings is still assigning
    /// properties one by one, so a half-loaded margin or height is not used.
    /// </summary>
    private bool _isLoadingSettings = false; // 設定の読み込み中はtrue

    public MainWindow()
    {
        InitializeComponent();

        // LoadSettings must run first because it creates both ViewModel and Templates, and both
        // are bound right after.
        LoadSettings();
        this.DataContext = ViewModel;
        if (TemplateListBox != null)
        {
            TemplateListBox.ItemsSource = Templates;
        }
    }

    // mmをDIP(Device Independent Pixel)に変換するヘルパーメソッド
    private static double MmToDip(double mm) => mm * 96.0 / 25.4;
    // DIPをmmに変換するヘルパーメソッド
    private static double DipToMm(double dip) => dip * 25.4 / 96.0;

    /// <summary>
    /// Steps run in order: check the text, show the dialog, fit the ticket to the configured paper,
    /// read the printable area, render the preview to a bitmap, confirm with the user, then print
    /// one fixed page. Each failure or cancel returns without printing.
    /// </summary>
    private void PrintButton_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrEmpty(ViewModel.MainText))
        {
            MessageBox.Show("印刷するテキストがありません。", "情報", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        if (PrintPreviewArea is not FrameworkElement elementToPrint)
        {
            return;
        }

        var pd = new PrintDialog();
        if (pd.ShowDialog() != true)
        {
            return;
        }

        try
        {
            double paperWidthDip = MmToDip(ViewModel.PaperWidth);
            double paperHeightDip = MmToDip(ViewModel.PaperHeight);
            try
            {
                // 現在のプリンター設定(OSの設定)ではなく、コードで生成した用紙情報を強制的に適用
                var ticket = pd.PrintTicket.Clone();
                // PageMediaSize takes its width and height in 1/96 inch, which is why the
                // millimetre values are converted to DIP first.
                ticket.PageMediaSize = new PageMediaSize(paperWidthDip, paperHeightDip);

                // プリンターに設定を渡して、受け入れられるか確認だけしてもらう
                var result = pd.PrintQueue.MergeAndValidatePrintTicket(pd.PrintTicket, ticket);

                // 互換モードのチェック
                if (ViewModel.UseStrictDriverCompatibility)
                {
                    // --- 高機能ドライバ互換モード ---
                    if (result.ConflictStatus == ConflictStatus.NoConflict ||
                        result.ConflictStatus == ConflictStatus.ConflictResolved)
                    {
                        // 成功: 受け入れられた通りの設定（調整後の値）を使用する
                        pd.PrintTicket = result.ValidatedPrintTicket;
                    }
                    else
                    {
                        // 失敗: 互換モードなので、警告を出す
                        MessageBox.Show(
                            "指定された用紙サイズをプリンターが受け入れませんでした。(互換モード)",
                            "印刷設定エラー",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
                else
                {
                    // --- 汎用ドライバモード（従来の動作） ---
                    // 受け入れられなくてもプリンターのデフォルト設定で進める
                    if (result.ConflictStatus == ConflictStatus.NoConflict)
                    {
                        pd.PrintTicket = result.ValidatedPrintTicket;
                    }
                    // StrictモードのようにMessageBox.Showは出さない
                }
            }
            catch (Exception ex)
            {
                // この処理自体がエラーになる場合は、回復不能な致命的エラーとして対応する
                MessageBox.Show($"用紙サイズの設定中にエラーが発生しました: {ex.Message}", "印刷設定エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                // An exception while building or validating the ticket ends printing here, before
                // anything is rendered.
                return;
            }
            // 有効になった設定（ユーザーが高機能ドライバで設定した値）を取得
            PrintCapabilities capabilities = pd.PrintQueue.GetPrintCapabilities(pd.PrintTicket);
            if (capabilities?.PageImageableArea == null)
            {
                MessageBox.Show("プリンターから印刷可能領域を取得できませんでした。", "印刷エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // このプリンターが許可している「最大」の印刷可能領域を取得
            var printableAreaOriginX = capabilities.PageImageableArea.OriginWidth;
            var printableAreaOriginY = capabilities.PageImageableArea.OriginHeight;
            var printableAreaExtentWidth = capabilities.PageImageableArea.ExtentWidth;
            var printableAreaExtentHeight = capabilities.PageImageableArea.ExtentHeight;

            // 印刷コンテンツのサイズを、UIから直接取得
            elementToPrint.UpdateLayout();
            
            // contentWidthInDip (印刷するコンテンツ全体の幅) を印刷したい用紙サイズから計算
            double printingContentWidthInDip = MmToDip(ViewModel.PaperWidth - ViewModel.MarginLeft - ViewModel.MarginRight);

            // RenderTargetBitmapの解像度はActualWidthに合わせて計算
            double renderWidth = Math.Min(elementToPrint.ActualWidth, printingContentWidthInDip);
            double renderHeight = elementToPrint.ActualHeight;

            // 幅か高さが0以下の場合は、処理を続行できないのでエラーにする
            if (renderWidth <= 0 || renderHeight <= 0)
            {
                MessageBox.Show("印刷するコンテンツのサイズが無効です。", "印刷エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The scale factor 600/96 = 6.25 turns DIP into 600 dpi pixels, and rounding up keeps
            // the bitmap from being one pixel short. For example, 204.1 DIP × 6.25 = 1275.6, which
            // becomes 1276 pixels.
            int pixelWidth = (int)Math.Ceiling(renderWidth * (600.0 / 96.0));
            int pixelHeight = (int)Math.Ceiling(renderHeight * (600.0 / 96.0));

            // Because the bitmap is created at 600 dpi, its size in DIP equals renderWidth ×
            // renderHeight.
            var rtb = new RenderTargetBitmap(pixelWidth, pixelHeight, 600, 600, PixelFormats.Pbgra32);

            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                // The white background goes down first, so transparent parts of the preview print
                // as white instead of black.
                drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, renderWidth, renderHeight));
                // When the preview was clamped to a narrower width, Uniform scales it down to fit
                // while keeping its aspect ratio. It is pinned to the top left, and the rest of
                // the area stays white.
                var visualBrush = new VisualBrush(elementToPrint)
                {
                    Stretch = Stretch.Uniform,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top
                };
                drawingContext.DrawRectangle(visualBrush, null, new Rect(0, 0, renderWidth, renderHeight));
            }
            rtb.Render(drawingVisual);
            // Freezing makes the bitmap immutable before it is handed to the page.
            rtb.Freeze();

            // マージンとオフセットを考慮して最終的な描画位置を計算
            double marginL = MmToDip(ViewModel.MarginLeft);
            double marginT = MmToDip(ViewModel.MarginTop);
            double offsetX = MmToDip(ViewModel.PrintOffsetX);
            double offsetY = MmToDip(ViewModel.PrintOffsetY);

            // 描画開始位置(Printer origin + Margin + Offset)
            double renderX = printableAreaOriginX + marginL + offsetX;
            double renderY = printableAreaOriginY + marginT + offsetY;

            // 最終確認
            if (MessageBox.Show(
                $"""
                --- 印刷設定の最終確認 ---
                
                アプリが認識している設定:
                用紙サイズ: {ViewModel.PaperWidth:F1} x {ViewModel.PaperHeight:F1} mm

                プリンターから取得した情報:
                最大印刷サイズ: {DipToMm(printableAreaExtentWidth):F1} x {DipToMm(printableAreaExtentHeight):F1} mm

                ★【最大印刷サイズ】が【用紙サイズ】以上であれば問題ありません。

                この内容で印刷を続行しますか？
                (この後にシステム警告が出ても、印刷が正常なら無視して構いません)
                """
                , "最終確認", MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
            {
                return; // ユーザーがキャンセルした場合は中断
            }

            // The right and bottom edges are checked against the end of the imageable area. An
            // overflow only warns, and the user may still print.
            if (renderX + renderWidth > printableAreaOriginX + printableAreaExtentWidth ||
                renderY + renderHeight > printableAreaOriginY + printableAreaExtentHeight)
            {
                if (MessageBox.Show(
                    "コンテンツが印刷可能領域を超えている可能性があります。続行しますか？",
                    "警告 (アプリ内部チェック)",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
            }

            // The Image is sized in DIP to match the bitmap, so Stretch.Fill maps it one to one.
            var image = new Image
            {
                Source = rtb,
                Width = renderWidth,
                Height = renderHeight,
                Stretch = Stretch.Fill
            };

            // The page has the full paper size, and the image is placed on it with absolute
            // coordinates.
            var fixedPage = new FixedPage
            {
                Width = paperWidthDip,
                Height = paperHeightDip
            };
            fixedPage.Children.Add(image);
            FixedPage.SetLeft(image, renderX);
            FixedPage.SetTop(image, renderY);

            var pageContent = new PageContent();
            pageContent.Child = fixedPage;
            var fixedDocument = new FixedDocument();
            fixedDocument.Pages.Add(pageContent);

            pd.PrintDocument(fixedDocument.DocumentPaginator, "印刷ジョブ");
        }
        catch (Exception ex)
        {
            MessageBox.Show($"印刷中に予期せぬエラーが発生しました。\n\n詳細: {ex.Message}",
                "印刷エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void PrintPreviewArea_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The handler does nothing during loading, when auto height is off, or before the preview
        // has a height.
        if (ViewModel == null || _isLoadingSettings || sender is not FrameworkElement preview || !ViewModel.IsAutoHeight || preview.ActualHeight == 0) return;

        // プレビューエリアの実際の高さ(DIP)をmmに変換
        double previewHeightMm = DipToMm(preview.ActualHeight);
        // SettingsViewModelから上下のマージンを取得
        double totalMarginMm = ViewModel.MarginTop + ViewModel.MarginBottom;
        // 最終的な用紙の高さは、プレビューの高さとマージンを足し合わせたもの
        // 小数点第1位で丸める
        double requiredPaperHeight = Math.Round(previewHeightMm + totalMarginMm, 1);

        // 小数点以下の丸め誤差を無視するため、差が0.1mm以上ある場合のみ更新する
        if (Math.Abs(ViewModel.PaperHeight - requiredPaperHeight) > 0.1)
        {
            // The result is capped at 300 mm, so very long text cannot raise the paper height past
            // that value.
            ViewModel.PaperHeight = Math.Min(requiredPaperHeight, 300);
        }
    }

    // 
    // 設定ファイルのパスを取得します。
    // 
    private string GetSettingsFilePath()
    {
        // The settings file lives in the folder of the running assembly, not in a per-user folder.
        string? exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        return Path.Combine(exePath, "settings.json");
    }
    // 
    // settings.jsonから設定を読み込みます。
    // 
    private void LoadSettings()
    {
        string filePath = GetSettingsFilePath();
        if (File.Exists(filePath))
        {
            try
            {
                string json = File.ReadAllText(filePath);
                // A JSON literal null turns into default settings instead of a null object.
                var settings = JsonSerializer.Deserialize<AppSettings>(json) ?? new AppSettings();

                // ViewModelを作成し、各値をセット
                ViewModel = new SettingsViewModel();
                _isLoadingSettings = true; // 読み込み中の自動更新を抑止

                // 各プロパティにデータをセット
                ViewModel.PaperWidth = settings.PaperWidth;
                ViewModel.PaperHeight = settings.PaperHeight;
                ViewModel.IsAutoHeight = settings.IsAutoHeight;
                ViewModel.MarginTop = settings.MarginTop;
                ViewModel.MarginBottom = settings.MarginBottom;
                ViewModel.MarginLeft = settings.MarginLeft;
                ViewModel.MarginRight = settings.MarginRight;
                ViewModel.FontSize = settings.FontSize;
                ViewModel.IsBold = settings.IsBold;
                ViewModel.IsItalic = settings.IsItalic;
                ViewModel.IsUnderline = settings.IsUnderline;
                ViewModel.IsBorderEnabled = settings.IsBorderEnabled;
                ViewModel.BorderCornerRadius = settings.BorderCornerRadius;

                // If the saved font name matches no installed family, the ViewModel keeps the font
                // it already selected.
                ViewModel.SelectedFontFamily = ViewModel.SystemFontFamilies.FirstOrDefault(f => f.SourceName == settings.FontName) ?? ViewModel.SelectedFontFamily;

                // The loaded list is copied into a new ObservableCollection, which the constructor
                // then binds to the list box.
                Templates = new ObservableCollection<TemplateItem>(settings.Templates);
                ViewModel.MainText = settings.MainText;
                // A stored zoom factor of zero or less becomes 1.0.
                ViewModel.PreviewZoomFactor = settings.PreviewZoomFactor > 0 ? settings.PreviewZoomFactor : 1.0;
                ViewModel.PrintOffsetX = settings.PrintOffsetX;
                ViewModel.PrintOffsetY = settings.PrintOffsetY;

                ViewModel.UseStrictDriverCompatibility = settings.UseStrictDriverCompatibility;

                _isLoadingSettings = false; // ロード完了
            }
            catch (Exception ex)
            {
                // A read or parse error shows a message, then falls back to defaults, as a missing
                // file does.
                MessageBox.Show("設定の読み込みに失敗しました。\n" + ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
                // エラー時はデフォルト設定
                InitializeDefaultSettings();
            }
        }
        else
        {
            InitializeDefaultSettings();
        }
    }

    // 
    // 現在の設定をsettings.jsonに保存します。
    // 
    private void SaveSettings()
    {
        if (ViewModel == null) return;

        // ViewModelから保存用のオブジェクトにデータを移し替える
        var settings = new AppSettings
        {
            PaperWidth = ViewModel.PaperWidth,
            PaperHeight = ViewModel.PaperHeight,
            IsAutoHeight = ViewModel.IsAutoHeight,
            MarginTop = ViewModel.MarginTop,
            MarginBottom = ViewModel.MarginBottom,
            MarginLeft = ViewModel.MarginLeft,
            MarginRight = ViewModel.MarginRight,
            FontName = ViewModel.SelectedFontFamily?.SourceName,
            FontSize = ViewModel.FontSize,
            IsBold = ViewModel.IsBold,
            IsItalic = ViewModel.IsItalic,
            IsUnderline = ViewModel.IsUnderline,
            IsBorderEnabled = ViewModel.IsBorderEnabled,
            BorderCornerRadius = ViewModel.BorderCornerRadius,
            Templates = new List<TemplateItem>(Templates),
            MainText = ViewModel.MainText,
            PreviewZoomFactor = ViewModel.PreviewZoomFactor,
            PrintOffsetX = ViewModel.PrintOffsetX,
            PrintOffsetY = ViewModel.PrintOffsetY,
            UseStrictDriverCompatibility = ViewModel.UseStrictDriverCompatibility
        };

        try
        {
            string filePath = GetSettingsFilePath();
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            string json = JsonSerializer.Serialize(settings, options);
            // The whole file is overwritten each time. A failure only shows a message and does not
            // stop the window from closing.
            File.WriteAllText(filePath, json);
        }
        catch (Exception ex)
        {
            MessageBox.Show("設定の保存に失敗しました。\n" + ex.Message, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // 
    // 設定ファイルがない場合のデフォルト値を設定
    // 
    private void InitializeDefaultSettings()
    {
        ViewModel = new SettingsViewModel();
        Templates = new ObservableCollection<TemplateItem>
        {
            new TemplateItem { Title = "日時", Content = $"日付: {DateTime.Now:yyyy/MM/dd}\n時刻: {DateTime.Now:HH:mm:ss}\n" },
            new TemplateItem { Title = "区切り線", Content = "--------------------------------\n" },
        };
    }

    // 
    // Window_Closing: ウィンドウが閉じる時に設定を保存
    // 
    private void MainWindow_Closing(object sender, CancelEventArgs e)
    {
        // The close is never cancelled here, even when saving fails.
        SaveSettings();
    }

    private void TemplateListBox_MouseDoubleClick_ForInsertion(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (TemplateListBox == null || MainTextBox == null) return;

        if (TemplateListBox.SelectedItem is TemplateItem selectedTemplate)
        {
            int caretIndex = MainTextBox.CaretIndex;
            // The content is inserted at the caret, and the caret moves to just after it. For
            // example, with the caret at 5 and 10 inserted characters, the caret ends at 15.
            MainTextBox.Text = MainTextBox.Text.Insert(caretIndex, selectedTemplate.Content);
            MainTextBox.CaretIndex = caretIndex + selectedTemplate.Content.Length;
            MainTextBox.Focus();

            // 「挿入」の際のみ選択解除する
            TemplateListBox.SelectedItem = null;
        }
    }

    private void AddNewButton_Click(object sender, RoutedEventArgs e)
    {
        // The editor fills this new item in place, and it joins Templates only when the dialog
        // returns true.
        var newItem = new TemplateItem { Title = "", Content = "" };
        var editWindow = new TemplateEditorWindow(newItem);
        if (editWindow.ShowDialog() == true)
        {
            Templates.Add(newItem);
        }
    }

    private void EditButton_Click(object sender, RoutedEventArgs e)
    {
        if (TemplateListBox == null) return;
        if (TemplateListBox.SelectedItem is not TemplateItem selectedItem) return;
        // The editor receives the selected item itself, not a copy, and the dialog result is not
        // checked.
        var editWindow = new TemplateEditorWindow(selectedItem);
        editWindow.ShowDialog();
    }

    private void DeleteButton_Click(object sender, RoutedEventArgs e)
    {
        if (TemplateListBox == null) return;
        if (TemplateListBox.SelectedItem is not TemplateItem selectedItem) return;
        if (MessageBox.Show($"「{selectedItem.Title}」を削除しますか？", "確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        {
            Templates.Remove(selectedItem);
        }
    }

    private void MoveUpButton_Click(object sender, RoutedEventArgs e)
    {
        if (TemplateListBox == null) return;
        if (TemplateListBox.SelectedItem is not TemplateItem selectedItem) return;
        int index = Templates.IndexOf(selectedItem);
        // Moving up is skipped when the item is already first.
        if (index > 0)
        {
            Templates.Move(index, index - 1);
        }
    }

    private void MoveDownButton_Click(object sender, RoutedEventArgs e)
    {
        if (TemplateListBox == null) return;
        if (TemplateListBox.SelectedItem is not TemplateItem selectedItem) return;
        int index = Templates.IndexOf(selectedItem);
        // Moving down is skipped when the item is already last.
        if (index < Templates.Count - 1)
        {
            Templates.Move(index, index + 1);
        }
    }

}
