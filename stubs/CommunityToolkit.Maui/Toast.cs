// Stands in for CommunityToolkit.Maui's Toast: showing one prints its text to the console.
namespace CommunityToolkit.Maui.Alerts;

public class Toast
{
    private string _text;

    public static Toast Make(string message) => new Toast { _text = message };

    public Task Show()
    {
        Console.WriteLine(_text);
        return Task.CompletedTask;
    }
}
