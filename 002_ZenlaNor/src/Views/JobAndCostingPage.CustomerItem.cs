/*
 * Builds, in code, the view for one customer item in a list. The result is a container with two
 * children: a customer card and an empty layout, whose visibility is the inverse of the card's.
 * The card shows either an "Add new customer..." tap target or an expandable card. That card holds
 * name and code entries, a deactivate button, a re-activate checkbox and, when expanded, a
 * sub-projects list. Data bindings resolve against the item's binding context. Commands come from
 * CustomerList's binding context and take the item as their parameter. Sub-project rows are built
 * by CreateSubProjectTaskView.
 */
using ZenlaNor.TriggerActions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Expander = Xamarin.CommunityToolkit.UI.Views.Expander;

namespace ZenlaNor.Views
{
	public partial class JobAndCostingPage : JobAndCostingPageXaml
	{
		/// <summary>
		/// Looks in the page's own resources first and falls back to the application dictionary,
		/// whose indexer throws if the key is in neither.
		/// </summary>
		private object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}

		/// <summary>
		/// Each call builds a new, independent tree, so every item gets its own controls and name
		/// scope.
		/// </summary>
		private object CreateCustomerItem()
		{
			var boolInverter = (IValueConverter)GetStaticResource("boolInverter");

			var container = new StackLayout { Spacing = 0 };
			var customerLayout = new StackLayout { StyleId = "xCustomer" };

			// The scope is attached to the returned root, so FindByName on it can locate
			// "xCustomer" and "projectSubitemList" within this item only; repeated items do not
			// clash.
			INameScope nameScope = new NameScope();
			NameScope.SetNameScope(container, nameScope);
			nameScope.RegisterName("xCustomer", customerLayout);

			// The card is shown only while ShouldHide is false; the zero-height layout at the end
			// is bound the opposite way.
			customerLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldHide", converter: boolInverter));

			var addCustomerLabel = new Label
			{
				Margin = new Thickness(0, 10, 0, 0),
				FontSize = 16,
				Padding = new Thickness(15),
				TextColor = (Color)GetStaticResource("TextBody"),
				Text = "Add new customer..."
			};
			// A placeholder item shows only this label, and the frame below is bound with the
			// inverse, so exactly one of the two is visible.
			addCustomerLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNewItemPlaceholder");

			var addCustomerTap = new TapGestureRecognizer();
			// The recognizer's context is pointed at the list's context so AddCustomerCommand
			// resolves there, while the parameter is still the item, taken from customerLayout's
			// context.
			addCustomerTap.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: CustomerList));
			addCustomerTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddCustomerCommand");
			addCustomerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("BindingContext", source: customerLayout));
			addCustomerLabel.GestureRecognizers.Add(addCustomerTap);
			customerLayout.Children.Add(addCustomerLabel);

			var customerFrame = new Frame
			{
				HasShadow = false,
				Margin = new Thickness(0, 10, 0, 0),
				Padding = new Thickness(15),
				CornerRadius = 10,
				BackgroundColor = (Color)GetStaticResource("EntryBackgroundColor")
			};
			customerFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewItemPlaceholder", converter: boolInverter));

			var frameLayout = new StackLayout { Spacing = 0, Padding = new Thickness(0) };
			var expander = new Expander();

			var headerLayout = new StackLayout { Spacing = 0 };

			// The star widths share 12 units: arrow 1, name 7, code 3, button 1. On a 360-unit row
			// that gives 30, 210, 90 and 30.
			var customerGrid = new Grid
			{
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, 7*, 3*, *")
			};

			var arrowLabel = new Label
			{
				Text = "\uF078",
				Margin = new Thickness(0, 0, 0, 0),
				FontSize = 16,
				TextColor = (Color)GetStaticResource("OriginalPrimary"),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				FontFamily = "fontawesome-solid"
			};
			Grid.SetColumn(arrowLabel, 0);
			// Finds the enclosing Expander and swaps the arrow glyph while it is expanded; the
			// setter reverts when IsExpanded turns false.
			var expandedTrigger = new DataTrigger(typeof(Label))
			{
				Binding = new Binding("IsExpanded", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Expander))),
				Value = "True"
			};
			expandedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = "\uF077" });
			arrowLabel.Triggers.Add(expandedTrigger);
			customerGrid.Children.Add(arrowLabel);

			var nameLayout = new SfTextInputLayout
			{
				ContainerBackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				ReserveSpaceForAssistiveLabels = false,
				ShowCharCount = false,
				ShowHelperText = false,
				ContainerType = ContainerType.Filled,
				UnfocusedColor = Color.Gray,
				FocusedColor = (Color)GetStaticResource("OriginalPrimary")
			};
			Grid.SetColumn(nameLayout, 1);

			var nameEntry = new Entry
			{
				VerticalOptions = LayoutOptions.Center,
				FontSize = 14
			};
			nameEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderText");
			// The name and code entries share the same three handlers.
			nameEntry.TextChanged += Entry_TextChanged;
			nameEntry.Focused += Entry_Focused;
			nameEntry.Unfocused += Entry_Unfocused;
			nameEntry.PlaceholderColor = Color.Gray;
			// Two-way, so typing writes back to fldName on the item.
			nameEntry.SetBinding(Entry.TextProperty, "fldName", BindingMode.TwoWay);
			nameEntry.TextColor = Color.Black;
			nameEntry.FontFamily = "proximanova-regular";
			nameEntry.BackgroundColor = Color.Transparent;

			// The focus action runs only when ShouldFocus becomes true, so the item must go false
			// and then true again to refocus the entry.
			var focusTrigger = new DataTrigger(typeof(Entry))
			{
				Binding = new Binding("ShouldFocus"),
				Value = "True"
			};
			focusTrigger.EnterActions.Add(new FocusTriggerAction { Focused = true });
			nameEntry.Triggers.Add(focusTrigger);

			nameLayout.InputView = nameEntry;
			customerGrid.Children.Add(nameLayout);

			var codeLayout = new SfTextInputLayout
			{
				ContainerBackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				ReserveSpaceForAssistiveLabels = false,
				ShowCharCount = false,
				ShowHelperText = false,
				ContainerType = ContainerType.Filled,
				UnfocusedColor = Color.Gray,
				FocusedColor = (Color)GetStaticResource("OriginalPrimary")
			};
			Grid.SetColumn(codeLayout, 2);

			var codeEntry = new Entry
			{
				VerticalOptions = LayoutOptions.Center,
				FontSize = 14,
				Placeholder = "code",
				PlaceholderColor = Color.Gray
			};
			codeEntry.SetBinding(Entry.TextProperty, "fldCode", BindingMode.TwoWay);
			codeEntry.TextChanged += Entry_TextChanged;
			codeEntry.Focused += Entry_Focused;
			codeEntry.Unfocused += Entry_Unfocused;
			codeEntry.TextColor = Color.Black;
			codeEntry.FontFamily = "proximanova-regular";
			codeEntry.BackgroundColor = Color.Transparent;

			codeLayout.InputView = codeEntry;
			customerGrid.Children.Add(codeLayout);

			var deactivateButton = new ImageButton();
			// Visible only when ShouldShowDeactivateOption is true. The command binds through the
			// list's BindingContext path rather than by rebinding this button's context, so the
			// button's other bindings still use the item.
			deactivateButton.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowDeactivateOption");
			deactivateButton.HeightRequest = 25;
			deactivateButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.DeactivateCommand", source: CustomerList));
			deactivateButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("BindingContext", source: customerLayout));
			deactivateButton.Source = "CancelSearch";
			Grid.SetColumn(deactivateButton, 3);
			deactivateButton.Margin = new Thickness(5, 0, 0, 0);
			deactivateButton.BackgroundColor = Color.Transparent;
			deactivateButton.VerticalOptions = LayoutOptions.Center;
			customerGrid.Children.Add(deactivateButton);

			headerLayout.Children.Add(customerGrid);

			var activeGrid = new Grid
			{
				ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("*, 7*, 3*, *")
			};
			// Tied explicitly to the item's context. Its height and visibility come from the item:
			// it is shown when ShouldHideActiveCheckbox is false.
			activeGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: customerLayout));
			activeGrid.SetBinding(VisualElement.HeightRequestProperty, "ActiveCheckBoxLayoutHeight");
			activeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShouldHideActiveCheckbox", converter: boolInverter));

			var activeLayout = new StackLayout
			{
				Spacing = 0,
				Margin = new Thickness(0),
				Orientation = StackOrientation.Horizontal
			};
			Grid.SetColumn(activeLayout, 1);

			var activeCheckBox = new CheckBox { Color = (Color)GetStaticResource("OriginalPrimary") };
			// Two-way, so ticking "re-activate" sets fldActive on the item.
			activeCheckBox.SetBinding(CheckBox.IsCheckedProperty, "fldActive", BindingMode.TwoWay);
			activeCheckBox.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: customerLayout));
			activeCheckBox.VerticalOptions = LayoutOptions.Center;
			activeLayout.Children.Add(activeCheckBox);

			activeLayout.Children.Add(new Label
			{
				Text = "re-activate",
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center
			});
			activeGrid.Children.Add(activeLayout);
			headerLayout.Children.Add(activeGrid);

			// Both grids form the expander header, so the sub-projects frame appears below them
			// only when expanded.
			expander.Header = headerLayout;

			var subProjectsFrame = new Frame
			{
				HasShadow = false,
				Margin = new Thickness(0, 10, 0, 0),
				Padding = new Thickness(0),
				CornerRadius = 10,
				BackgroundColor = Color.White
			};

			var subProjectsLayout = new StackLayout { Spacing = 0, Padding = new Thickness(0) };
			subProjectsLayout.Children.Add(new Label
			{
				Text = "Sub Projects",
				TextColor = Color.White,
				FontSize = 16,
				Padding = new Thickness(10, 10, 10, 10),
				FontFamily = "proximanova-bold",
				BackgroundColor = (Color)GetStaticResource("OriginalPrimary")
			});

			var listLayout = new StackLayout { Padding = new Thickness(10) };

			var projectSubitemList = new SfListView { StyleId = "projectSubitemList" };
			nameScope.RegisterName("projectSubitemList", projectSubitemList);
			projectSubitemList.SetBinding(SfListView.ItemsSourceProperty, "ProjectSubItems");
			projectSubitemList.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
			projectSubitemList.SelectionBackgroundColor = Color.Transparent;
			projectSubitemList.IsScrollBarVisible = false;
			// With scrolling off and DynamicHeight autofit, the inner list grows to fit its rows
			// inside the outer list; 90 is the starting height for each row.
			projectSubitemList.IsScrollingEnabled = false;
			projectSubitemList.ItemSize = 90;
			projectSubitemList.AutoFitMode = Syncfusion.ListView.XForms.AutoFitMode.DynamicHeight;
			// Called once per sub-item to build that row's view.
			projectSubitemList.ItemTemplate = new DataTemplate(CreateSubProjectTaskView);
			listLayout.Children.Add(projectSubitemList);

			subProjectsLayout.Children.Add(listLayout);
			subProjectsFrame.Content = subProjectsLayout;
			expander.Content = subProjectsFrame;

			frameLayout.Children.Add(expander);
			customerFrame.Content = frameLayout;
			customerLayout.Children.Add(customerFrame);
			container.Children.Add(customerLayout);

			// A zero-height layout shown only when ShouldHide is true, so a hidden item takes no
			// visible space.
			var hiddenLayout = new StackLayout();
			hiddenLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldHide");
			hiddenLayout.HeightRequest = 0;
			hiddenLayout.Spacing = 0;
			container.Children.Add(hiddenLayout);

			// The container, not customerLayout, is returned because the name scope is registered
			// on it.
			return container;
		}
	}
}
