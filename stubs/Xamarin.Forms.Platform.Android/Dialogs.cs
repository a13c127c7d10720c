// Stand-in for the platform's dialogs (no renderer draws them): a page's DisplayAlert, DisplayActionSheet
// and DisplayPromptAsync reach the platform through MessagingCenter, as on Android. Each one is kept in
// Shown and printed, and answered by the answer functions a host or test sets: by default an alert is
// accepted, an action sheet cancelled and a prompt cancelled, as a user dismissing them would.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Dialogs
    {
        static readonly object _lock = new object();
        static readonly List<string> _shown = new List<string>();

        /// <summary>What the user answers to an alert: true for the accept button.</summary>
        public static Func<AlertArguments, bool> AlertAnswer { get; set; } = args => args.Accept != null;

        /// <summary>The button the user picks in an action sheet, or null to cancel.</summary>
        public static Func<ActionSheetArguments, string> ActionSheetAnswer { get; set; } = args => args.Cancel;

        /// <summary>The text the user enters in a prompt, or null to cancel.</summary>
        public static Func<PromptArguments, string> PromptAnswer { get; set; } = args => null;

        /// <summary>"title: message" of each dialog shown, in order.</summary>
        public static IReadOnlyList<string> Shown
        {
            get { lock (_lock) return _shown.ToArray(); }
        }

        internal static void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Dialogs), Page.AlertSignalName, (page, args) =>
            {
                Record(args.Title, args.Message);
                args.SetResult(AlertAnswer(args));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Dialogs), Page.ActionSheetSignalName, (page, args) =>
            {
                Record(args.Title, string.Join(", ", args.Buttons ?? new string[0]));
                args.SetResult(ActionSheetAnswer(args));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(typeof(Dialogs), Page.PromptSignalName, (page, args) =>
            {
                Record(args.Title, args.Message);
                args.SetResult(PromptAnswer(args));
            });
        }

        static void Record(string title, string message)
        {
            lock (_lock)
                _shown.Add($"{title}: {message}");
            Console.WriteLine($"[dialog] {title}: {message}");
        }
    }
}
