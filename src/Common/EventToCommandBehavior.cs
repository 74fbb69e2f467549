using System.Globalization;
using System.Reflection;
using System.Windows.Input;

namespace talreZa.Commerce.App.Common;

/// <summary>
/// Runs Command when the attached view raises the event named EventName. The parameter is the
/// event args, or what Converter makes of them (it gets the sender as its parameter).
/// </summary>
public class EventToCommandBehavior : Behavior<View>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

    private EventInfo _eventInfo;
    private Delegate _handler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public IValueConverter Converter { get; set; }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        // Behaviors do not inherit the binding context; the Command binding needs the view's.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnBindingContextChanged;

        _eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
        _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
            .CreateDelegate(_eventInfo.EventHandlerType, this);
        _eventInfo.AddEventHandler(bindable, _handler);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        _eventInfo.RemoveEventHandler(bindable, _handler);
        bindable.BindingContextChanged -= OnBindingContextChanged;
        base.OnDetachingFrom(bindable);
    }

    private void OnBindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = ((BindableObject)sender).BindingContext;
    }

    private void OnEvent(object sender, object eventArgs)
    {
        var parameter = Converter == null
            ? eventArgs
            : Converter.Convert(eventArgs, typeof(object), sender, CultureInfo.CurrentCulture);
        if (Command != null && Command.CanExecute(parameter))
        {
            Command.Execute(parameter);
        }
    }
}
