// Stand-in for Xamarin.CommunityToolkit's EventToCommandBehavior (package not served here): only the members the app calls.
// On attach it subscribes to the event named by EventName on the view (by reflection, any EventHandler-shaped
// event) and runs Command with CommandParameter, or with the event args when no parameter is set. The
// behavior takes the view's BindingContext, so a binding on Command resolves against the view's view model.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Resubscribe());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        static readonly MethodInfo _onEventMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic);

        VisualElement _view;
        EventInfo _eventInfo;
        Delegate _handler;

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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            BindingContext = null;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = _view?.BindingContext;

        void Resubscribe()
        {
            Unsubscribe();
            Subscribe();
        }

        void Subscribe()
        {
            if (_view == null || string.IsNullOrWhiteSpace(EventName))
                return;
            _eventInfo = _view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: Couldn't resolve the event '{EventName}' on {_view.GetType().FullName}.");
            _handler = _onEventMethod.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(_view, _handler);
        }

        void Unsubscribe()
        {
            if (_eventInfo != null && _handler != null && _view != null)
                _eventInfo.RemoveEventHandler(_view, _handler);
            _eventInfo = null;
            _handler = null;
        }

        void OnTriggerHandled(object sender, object eventArgs)
        {
            var parameter = CommandParameter ?? eventArgs;
            var command = Command;
            if (command?.CanExecute(parameter) ?? false)
                command.Execute(parameter);
        }
    }
}
