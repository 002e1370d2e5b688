// Stands in for the phone's screen and touch: what the Android renderers would draw (the visible
// page, its toolbar, the open alert) is printed as text, and the user's taps, typing, back button
// and menu swipe are commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rendator.Phone
{
    /// <summary>
    /// Prints the visible page with its elements numbered, and carries out the commands on them.
    /// Like a renderer, it also makes the pages on screen platform-enabled and sends them
    /// Appearing and Disappearing.
    /// </summary>
    public class Screen
    {
        readonly Action<string> print;
        readonly List<(Element Element, Action Tap)> targets = new List<(Element, Action)>();
        readonly List<object> alerts = new List<object>();
        List<Page> shown = new List<Page>();
        StringBuilder text;
        string indent = string.Empty;

        public Screen(Action<string> print)
        {
            this.print = print;
            // On a phone the Android platform opens a dialog as soon as these arrive. Here alerts
            // and action sheets are only queued, so the awaiting task in the app stays pending
            // until an "alert" or "back" command calls SetResult.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => alerts.Add(sheet));
            MessagingCenter.Subscribe<Page, string>(this, "ShowToast", (page, message) => print("TOAST " + message));
        }

        /// <summary>True while an alert or action sheet waits for an answer.</summary>
        public bool HasOpenAlert => alerts.Count > 0;

        #region Renderer

        /// <summary>
        /// The pages on screen, outermost first: the top modal page (or MainPage) through its
        /// master/detail and navigation stack, then any popups over it.
        /// </summary>
        static List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            var mainPage = Application.Current?.MainPage;
            if (mainPage == null)
                return pages;
            var modals = mainPage.Navigation.ModalStack;
            var bottom = modals.Count - 1;
            while (bottom >= 0 && modals[bottom] is PopupPage)
                bottom--;
            AddChain(bottom >= 0 ? modals[bottom] : mainPage, pages);
            for (var i = bottom + 1; i < modals.Count; i++)
                AddChain(modals[i], pages);
            return pages;
        }

        static void AddChain(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                if (flyoutPage.IsPresented)
                    AddChain(flyoutPage.Flyout, pages);
                AddChain(flyoutPage.Detail, pages);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddChain(container.CurrentPage, pages);
            }
        }

        /// <summary>
        /// The renderer's part, after every piece of main-thread work: pages that left the screen
        /// disappear, pages that came on it are platform-enabled and appear.
        /// </summary>
        public void Update()
        {
            var pages = VisiblePages();
            var gone = shown.Where(page => !pages.Contains(page)).Reverse().ToList();
            shown = pages;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in pages)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                foreach (var map in Maps(page))
                    map.MarkerSelector = map.MarkerSelector ?? new MapRenderer(map);
            }
        }

        static IEnumerable<TPMap> Maps(Element element)
        {
            if (element is TPMap map)
                yield return map;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var childMap in Maps(child))
                    yield return childMap;
        }

        /// <summary>The page the user sees: the top popup, the open menu, or the current page.</summary>
        static Page TopPage()
        {
            var pages = VisiblePages();
            var top = pages.LastOrDefault();
            if (top is PopupPage)
                return top;
            var presented = pages.OfType<FlyoutPage>().LastOrDefault(page => page.IsPresented);
            return presented != null ? presented.Flyout : top;
        }

        static FlyoutPage Menu()
        {
            return VisiblePages().OfType<FlyoutPage>().LastOrDefault();
        }

        #endregion

        #region Printing

        /// <summary>
        /// The visible page as text: its title, toolbar items, elements and open alerts.
        /// </summary>
        public string Render()
        {
            targets.Clear();
            text = new StringBuilder();
            var top = TopPage();
            if (top == null)
                return "(no page)";
            text.AppendLine("== " + (top.Title ?? top.GetType().Name) + " ==");
            var pages = VisiblePages();
            var toolbarPages = top is PopupPage || !NavigationPage.GetHasNavigationBar(top) ? new Page[0] : pages.Take(pages.IndexOf(top) + 1);
            foreach (var page in toolbarPages)
            {
                foreach (var item in page.ToolbarItems)
                    Add(item, item.Order == ToolbarItemOrder.Secondary ? "more" : "tool", item.Text, ((IMenuItemController)item).Activate);
            }
            if (top is ContentPage contentPage)
                Walk(contentPage.Content, false);
            foreach (var alert in alerts)
                text.AppendLine(AlertText(alert));
            return text.ToString().TrimEnd();
        }

        static string AlertText(object alert)
        {
            if (alert is AlertArguments a)
                return $"ALERT {a.Title}: {a.Message} " + Buttons(a.Accept, a.Cancel);
            var sheet = (ActionSheetArguments)alert;
            return $"SHEET {sheet.Title}: " + Buttons(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).ToArray());
        }

        static string Buttons(params string[] buttons)
        {
            return string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));
        }

        void Add(Element element, string kind, string value, Action tap)
        {
            targets.Add((element, tap));
            text.AppendLine($"{indent}[{targets.Count}] {kind} {Line(value)}{(Disabled(element) ? " (disabled)" : string.Empty)}".TrimEnd());
        }

        static bool Disabled(Element element)
        {
            // On a real screen an input-transparent view lets touches pass through to whatever
            // lies beneath it. Here such a view is counted as disabled, and commands on it are
            // refused.
            return element is VisualElement v && (!v.IsEnabled || v.InputTransparent) || element is MenuItem m && !m.IsEnabled || element is Cell c && !c.IsEnabled;
        }

        static string Line(string value)
        {
            return (value ?? string.Empty).Replace("\r", string.Empty).Replace("\n", " / ").Trim();
        }

        static string Field(string value, string placeholder)
        {
            return $"\"{value}\" ({placeholder})";
        }

        /// <summary>
        /// One line per visible element in tree order. Inside a tappable area or a list row the
        /// labels are part of its line, so only what can be touched inside gets a line of its own.
        /// </summary>
        void Walk(Element element, bool inTappable)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    WalkLabel(label, inTappable);
                    return;
                case Button button:
                    Add(button, "button", string.IsNullOrEmpty(button.Text) ? button.ImageSource?.ToString() : button.Text, ((IButtonController)button).SendClicked);
                    return;
                case Entry entry:
                    Add(entry, "entry", Field(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text, entry.Placeholder), null);
                    return;
                case Editor editor:
                    Add(editor, "editor", Field(editor.Text, editor.Placeholder), null);
                    return;
                case SearchBar searchBar:
                    Add(searchBar, "search", Field(searchBar.Text, searchBar.Placeholder), null);
                    return;
                case Switch toggle:
                    Add(toggle, "switch", toggle.IsToggled ? "on" : "off", () => toggle.IsToggled = !toggle.IsToggled);
                    return;
                case CheckBox checkBox:
                    Add(checkBox, "check", checkBox.IsChecked ? "[x]" : "[ ]", () => checkBox.IsChecked = !checkBox.IsChecked);
                    return;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : string.Empty;
                    Add(picker, "picker", Field(selected, picker.Title) + " " + string.Join(" | ", picker.Items.Select((item, i) => i + ":" + item)), null);
                    return;
                case DatePicker datePicker:
                    Add(datePicker, "date", datePicker.Date.ToString("yyyy-MM-dd"), null);
                    return;
                case ListView listView:
                    WalkList(listView);
                    return;
                case TPMap map:
                    foreach (var pin in map.CustomPins ?? new List<CustomPin>())
                        Add(map, "pin", pin.Pin?.Label ?? pin.Title, () => map.OnMarkerClick(pin));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.AppendLine(indent + "(loading)");
                    return;
            }
            if (element is View view && Taps(view).Any())
            {
                var texts = Texts(view).ToList();
                if (texts.Count == 0 && view is Image image)
                    texts.Add(image.Source?.ToString());
                Add(view, "tap", string.Join(" | ", texts), () => Tap(view));
                inTappable = true;
            }
            foreach (var child in element.LogicalChildren)
                Walk(child, inTappable);
        }

        void WalkLabel(Label label, bool inTappable)
        {
            var spans = label.FormattedText?.Spans.Where(span => span.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).ToList();
            if (Taps(label).Any())
                Add(label, "link", LabelText(label), () => Tap(label));
            else if (spans != null && spans.Count > 0)
                foreach (var span in spans)
                    Add(label, "link", span.Text, () => span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(tap => tap.SendTapped(label)));
            else if (!inTappable && !string.IsNullOrWhiteSpace(LabelText(label)))
                text.AppendLine(indent + Line(LabelText(label)));
        }

        static string LabelText(Label label)
        {
            return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(span => span.Text)) : label.Text;
        }

        /// <summary>
        /// The rows are read through TemplatedItems, which sets up each row's cell as the list
        /// would when it is scrolled into view, so a paging list asks for its next page.
        /// </summary>
        void WalkList(ListView listView)
        {
            var controller = (IListViewController)listView;
            Walk(controller.HeaderElement, false);
            var rows = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            // A phone's list builds only the rows that fit on screen. Here every row, and every
            // row of every group, is set up and printed on each Render.
            for (var i = 0; i < rows.Count; i++)
            {
                var index = i;
                if (!listView.IsGroupingEnabled)
                {
                    WalkRow(rows[i], () => controller.NotifyRowTapped(index, rows[index]));
                    continue;
                }
                text.AppendLine("-- " + CellText(rows[i]));
                var group = rows.GetGroup(i);
                for (var j = 0; j < group.Count; j++)
                {
                    var inGroup = j;
                    WalkRow(group[j], () => controller.NotifyRowTapped(index, inGroup, group[inGroup]));
                }
            }
            Walk(controller.FooterElement, false);
        }

        /// <summary>A list row with its context actions and what can be touched inside it.</summary>
        void WalkRow(Cell cell, Action tap)
        {
            Add(cell, "row", CellText(cell), tap);
            indent = "    ";
            foreach (var action in cell.ContextActions)
                Add(action, "action", action.Text, ((IMenuItemController)action).Activate);
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, true);
            indent = string.Empty;
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                case SwitchCell switchCell:
                    return switchCell.Text + (switchCell.On ? " (on)" : " (off)");
                case EntryCell entryCell:
                    return entryCell.Label + " " + entryCell.Text;
                case ViewCell viewCell:
                    return string.Join(" | ", Texts(viewCell.View));
                default:
                    return cell.ToString();
            }
        }

        /// <summary>The visible label texts inside the element, in tree order.</summary>
        static IEnumerable<string> Texts(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label)
            {
                if (!string.IsNullOrWhiteSpace(LabelText(label)))
                    yield return Line(LabelText(label));
                yield break;
            }
            foreach (var child in element.LogicalChildren)
                foreach (var childText in Texts(child))
                    yield return childText;
        }

        static IEnumerable<TapGestureRecognizer> Taps(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>();
        }

        static void Tap(View view)
        {
            foreach (var tap in Taps(view).ToList())
                tap.SendTapped(view);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Carries out one command: tap N, type N TEXT, pick N INDEX, back, menu, alert BUTTON.
        /// </summary>
        public void Execute(string command)
        {
            var words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = words[0];
            if (verb == "alert")
            {
                Answer(command.Substring(5).Trim());
                return;
            }
            if (verb == "back")
            {
                Back();
                return;
            }
            if (alerts.Count > 0)
            {
                print("? an alert is open; answer it with: alert BUTTON");
                return;
            }
            if (verb == "menu")
            {
                var menu = Menu();
                if (menu == null)
                    print("? this page has no menu");
                else
                    menu.IsPresented = !menu.IsPresented;
                return;
            }
            int number;
            if (words.Length < 2 || !int.TryParse(words[1], out number) || number < 1 || number > targets.Count)
            {
                print("? unknown command or element: " + command);
                return;
            }
            var target = targets[number - 1];
            var element = target.Element;
            if (Disabled(element))
            {
                print("? element " + number + " is disabled");
                return;
            }
            var argument = words.Length > 2 ? words[2] : string.Empty;
            // Tapping a picker on Android opens a list to choose from. The "pick" command sets
            // SelectedIndex directly, with no dialog; an index outside 0 to Items.Count - 1 falls
            // through to the "cannot" message.
            if (verb == "tap" && target.Tap != null)
                target.Tap();
            else if (verb == "type" && element is InputView || verb == "type" && element is SearchBar || verb == "type" && element is DatePicker)
                Type((VisualElement)element, argument);
            else if (verb == "pick" && element is Picker picker && int.TryParse(argument, out var index) && index >= 0 && index < picker.Items.Count)
                picker.SelectedIndex = index;
            else
                print("? cannot " + verb + " element " + number);
        }

        /// <summary>
        /// Typing: the field gets the focus, its text, and loses the focus; a search bar's search
        /// key is pressed.
        /// </summary>
        static void Type(VisualElement field, string value)
        {
            ((IElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole value is set in one assignment, so TextChanged fires once with the final
            // text, unlike a keyboard, which changes the text one character at a time. A search
            // bar also gets its search key pressed after every type command.
            if (field is InputView input)
                input.Text = value;
            else if (field is SearchBar searchBar)
                searchBar.Text = value;
            else
                ((DatePicker)field).Date = DateTime.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            ((IElementController)field).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            (field as ISearchBarController)?.OnSearchButtonPressed();
        }

        /// <summary>
        /// Android's back button: it cancels an open alert, closes the open menu, else the top modal
        /// page or MainPage handles it; at the root the app goes to the background.
        /// </summary>
        void Back()
        {
            if (alerts.Count > 0)
            {
                var alert = alerts.Last();
                alerts.Remove(alert);
                if (alert is AlertArguments a)
                    a.SetResult(false);
                else
                    ((ActionSheetArguments)alert).SetResult(((ActionSheetArguments)alert).Cancel);
                return;
            }
            var menu = Menu();
            if (menu != null && menu.IsPresented)
            {
                menu.IsPresented = false;
                return;
            }
            var navigation = Application.Current.MainPage.Navigation;
            var top = navigation.ModalStack.LastOrDefault();
            if (top != null)
            {
                if (!top.SendBackButtonPressed())
                    navigation.PopModalAsync();
            }
            else if (!Application.Current.MainPage.SendBackButtonPressed())
            {
                print("HOME (back at the first page: the app went to the background)");
            }
        }

        /// <summary>
        /// Answers the newest open alert or action sheet with the button of that text.
        /// </summary>
        void Answer(string button)
        {
            var alert = alerts.LastOrDefault();
            if (alert is AlertArguments a && (Same(button, a.Accept) || Same(button, a.Cancel)))
            {
                alerts.Remove(alert);
                a.SetResult(Same(button, a.Accept));
            }
            else if (alert is ActionSheetArguments sheet && sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Any(b => Same(button, b)))
            {
                alerts.Remove(alert);
                sheet.SetResult(sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).First(b => Same(button, b)));
            }
            else
            {
                print(alert == null ? "? no alert is open" : "? the alert has no button " + button);
            }
        }

        static bool Same(string typed, string button)
        {
            return button != null && string.Equals(typed.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
