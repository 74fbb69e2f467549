namespace talreZa.Commerce.App.Views;

public partial class TransactionHistoryView : global::Microsoft.Maui.Controls.ContentView
{
    private static global::Microsoft.Maui.Controls.DataTemplate CreateReceiptTemplate()
    {
        // The factory runs once per templated entry, so each receipt gets its own web view and
        // source.
        return new global::Microsoft.Maui.Controls.DataTemplate(() =>
        {
            var htmlWebViewSource = new global::Microsoft.Maui.Controls.HtmlWebViewSource();
            // "ReceiptHtml" is resolved against each entry's binding context.
            htmlWebViewSource.SetBinding(global::Microsoft.Maui.Controls.HtmlWebViewSource.HtmlProperty, "ReceiptHtml");

            var webView = new global::Microsoft.Maui.Controls.WebView();
            webView.Source = htmlWebViewSource;

            return webView;
        });
    }
}
