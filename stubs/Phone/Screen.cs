// Stand-in for what a phone's renderers show: the page on top as lines of text, and the things on
// it that take a tap or typing, found the way a user would point at them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace IxvoVel.Phone
{
    public class Screen
    {
        readonly List<string> lines = new List<string>();
        readonly List<(string Name, int Row, Action Act)> tappables = new List<(string, int, Action)>();
        readonly List<InputView> entries = new List<InputView>();
        readonly List<Switch> switches = new List<Switch>();
        readonly List<Picker> pickers = new List<Picker>();
        readonly List<Action> rows = new List<Action>();

        public bool Busy { get; private set; }
        public string Text => string.Join(Environment.NewLine, lines) + Environment.NewLine;

        /// <summary>
        /// The screen of a page: a navigation page shows its current page, a flyout page its
        /// detail, or its menu while that is open.
        /// </summary>
        public static Screen Of(Page page)
        {
            while (page is NavigationPage || page is FlyoutPage)
                page = page is NavigationPage nav ? nav.CurrentPage : ((FlyoutPage)page).IsPresented ? ((FlyoutPage)page).Flyout : ((FlyoutPage)page).Detail;

            var screen = new Screen();
            if (page == null)
                return screen;
            screen.lines.Add("=== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) + " ===");
            foreach (var item in page.ToolbarItems)
            {
                var name = item.Text ?? item.IconImageSource?.ToString().Replace("File: ", "");
                screen.lines.Add("toolbar: " + name);
                screen.tappables.Add((name, 0, () => ((IMenuItemController)item).Activate()));
            }
            if (page is ContentPage content)
                screen.Walk(content.Content, 0, screen.lines);
            return screen;
        }

        void Walk(Element element, int row, List<string> output)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                // A label is shown only through its Text, so a label that uses FormattedText,
                // which leaves Text empty, shows nothing here, whereas a renderer draws its spans.
                case Label label when !string.IsNullOrEmpty(label.Text):
                    output.Add(label.Text);
                    AddTap(label.Text, row, label);
                    break;
                case InputView input when input is Entry || input is Editor:
                    entries.Add(input);
                    var placeholder = (input as Entry)?.Placeholder ?? (input as Editor)?.Placeholder;
                    var text = (input as Entry)?.IsPassword == true ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    output.Add("entry " + entries.Count + ": " + placeholder + " = \"" + text + "\"");
                    break;
                case Button button:
                    var name = !string.IsNullOrEmpty(button.Text) ? button.Text : button.ImageSource != null ? FileName(button.ImageSource) : button.CommandParameter?.ToString();
                    output.Add("[" + name + "]");
                    tappables.Add((name, row, button.SendClicked));
                    break;
                case Picker picker:
                    pickers.Add(picker);
                    output.Add("picker: " + picker.Title + ": " + string.Join(" ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? "*" + item + "*" : item)));
                    break;
                case Switch toggle:
                    switches.Add(toggle);
                    output.Add("switch " + switches.Count + ": " + (toggle.IsToggled ? "on" : "off"));
                    break;
                // An image is shown only inside a list row or under a tap recognizer; other
                // images, which a renderer would draw, are left out.
                case Image image when image.Source != null && (row > 0 || TapTarget(image) != null):
                    output.Add("image: " + FileName(image.Source));
                    AddTap(FileName(image.Source), row, image);
                    break;
                case ActivityIndicator activity:
                    Busy |= activity.IsRunning;
                    break;
                case ListView list:
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        int index = i;
                        rows.Add(() => list.NotifyRowTapped(index, cell));
                        var texts = new List<string>();
                        // Only a ViewCell's view is read, so a TextCell or other built-in cell
                        // gives a row with no text, whereas a renderer shows that cell's text.
                        if (cell is ViewCell viewCell)
                            Walk(viewCell.View, rows.Count, texts);
                        output.Add("row " + rows.Count + ": " + string.Join(" | ", texts));
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)element)?.LogicalChildren ?? Enumerable.Empty<Element>())
                        Walk(child, row, output);
                    break;
            }
        }

        static string FileName(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri.ToString() : source.ToString();

        static View TapTarget(Element element)
        {
            for (; element != null && !(element is Page); element = element.Parent)
                if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    return view;
            return null;
        }

        /// <summary>
        /// A label or image is tapped through the nearest tap recognizer on it or around it, or
        /// else through the list row it stands in.
        /// </summary>
        void AddTap(string name, int row, View view)
        {
            var target = TapTarget(view);
            if (target != null)
                tappables.Add((name, row, () => target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target)));
            else if (row > 0)
                tappables.Add((name, row, () => rows[row - 1]()));
        }

        /// <summary>
        /// "tap 2" taps the second list row; "tap 2 Start" the thing named Start in that row;
        /// "tap Start" the first thing named Start.
        /// </summary>
        public string Tap(string what)
        {
            var parts = what.Split(new[] { ' ' }, 2);
            int row = 0;
            if (int.TryParse(parts[0], out var number) && !tappables.Any(t => Same(t.Name, what)))
            {
                if (parts.Length == 1)
                {
                    if (number < 1 || number > rows.Count)
                        return "no row " + number;
                    rows[number - 1]();
                    return null;
                }
                row = number;
                what = parts[1];
            }
            var found = tappables.FirstOrDefault(t => Same(t.Name, what) && (row == 0 || t.Row == row));
            if (found.Act == null)
                return "nothing to tap: " + what;
            found.Act();
            return null;
        }

        public string Type(string what)
        {
            var parts = what.Split(new[] { ' ' }, 2);
            if (!int.TryParse(parts[0], out var number) || number < 1 || number > entries.Count)
                return "no entry " + parts[0];
            entries[number - 1].Text = parts.Length > 1 ? parts[1] : "";
            return null;
        }

        public string Pick(string item)
        {
            var picker = pickers.FirstOrDefault(p => p.Items.Any(i => Same(i, item)));
            if (picker == null)
                return "nothing to pick: " + item;
            picker.SelectedIndex = picker.Items.IndexOf(picker.Items.First(i => Same(i, item)));
            return null;
        }

        public string Toggle(string what)
        {
            var parts = what.Split(' ');
            if (parts.Length != 2 || !int.TryParse(parts[0], out var number) || number < 1 || number > switches.Count || (parts[1] != "on" && parts[1] != "off"))
                return "no switch " + what;
            switches[number - 1].IsToggled = parts[1] == "on";
            return null;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
