// Part of the stand-in for the phone (see Program.cs): its screen and touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace PrisaTec.PhoneHost
{
    /// <summary>
    /// The phone's screen and touch, as commands: show, type, tap, pick, cancel, scan and back.
    /// Each runs on the main thread, and the next waits until what it set going has settled.
    /// </summary>
    public class Screen
    {
        public const string Commands = "show | type NAME TEXT | tap NAME | pick NAME ITEM | cancel NAME | scan TEXT | back | quit";

        private readonly Phone phone;

        public Screen(Phone phone)
        {
            this.phone = phone;
        }

        public void Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : "";
            string[] pair = rest.Split(' ', 2);
            string last = pair.Length > 1 ? pair[1] : "";
            try
            {
                phone.Invoke(() => Run(words[0], rest, pair[0], last));
            }
            catch (InvalidOperationException e)
            {
                // On a phone an exception that nothing catches ends the app.
                phone.Write("crash: " + e.InnerException?.GetType().Name + ": " + e.Message);
            }
            phone.Settle();
        }

        private void Run(string command, string rest, string first, string last)
        {
            switch (command)
            {
                case "": break;
                case "show": Show(); break;
                case "type": Type(first, last); break;
                case "tap": Tap(rest); break;
                case "pick": Pick(first, last); break;
                case "cancel": Find(rest, t => t is Picker, picker => MessagingCenter.Send<object>(picker.Target, "Cancel_Clicked")); break;
                case "scan": Scan(rest); break;
                case "back": Back(); break;
                default: phone.Write("commands: " + Commands); break;
            }
        }

        private void Show()
        {
            foreach (Shown shown in Elements())
            {
                phone.Write(shown.Heading ?? $"{shown.Number,3}. {(shown.Name == null ? "" : shown.Name + " ")}{shown.Kind ?? shown.Target.GetType().Name}: {shown.Description}");
            }
        }

        private void Type(string name, string text)
        {
            Find(name, t => t is InputView, shown =>
            {
                var input = (InputView)shown.Target;
                input.Text = "";
                foreach (char c in text)
                {
                    input.Text = (input.Text ?? "") + c;
                }
            });
        }

        private void Tap(string name)
        {
            Find(name, t => true, shown =>
            {
                switch (shown.Target)
                {
                    case ToolbarItem item: ((IMenuItemController)item).Activate(); break;
                    case MasterDetailPage drawer: drawer.IsPresented = !drawer.IsPresented; break;
                    case Button button: button.SendClicked(); break;
                    case ImageButton button: button.SendClicked(); break;
                    case RadCheckBox box: box.IsChecked = !(box.IsChecked ?? false); break;
                    case ListView list: list.SelectedItem = shown.Item; break;
                    case View view when Taps(view).Any():
                        // Every tap recognizer on the view fires on one tap, whatever its
                        // NumberOfTapsRequired. In Xamarin.Forms on a device, a recognizer that
                        // needs two taps fires only on a double tap.
                        foreach (TapGestureRecognizer tap in Taps(view))
                        {
                            tap.SendTapped(view);
                        }
                        break;
                    default: phone.Write("cannot tap: " + name); break;
                }
            });
        }

        private void Pick(string name, string choice)
        {
            Find(name, t => t is Picker, shown =>
            {
                var picker = (Picker)shown.Target;
                int index = picker.Items.IndexOf(choice);
                if (index < 0 && int.TryParse(choice, out int number) && number >= 0 && number < picker.Items.Count)
                {
                    index = number;
                }
                if (index < 0)
                {
                    phone.Write("no item: " + choice);
                    return;
                }
                picker.SelectedIndex = index;
                MessagingCenter.Send<object>(picker, "Ok_Clicked");
            });
        }

        private void Scan(string code)
        {
            if (phone.ShownPage is ZXingScannerPage scanner)
            {
                // A code held to the camera stays in view for a few frames.
                scanner.RaiseScanResult(new Result(code, Encoding.UTF8.GetBytes(code), null, BarcodeFormat.QR_CODE), 3);
            }
            else
            {
                phone.Write("no scanner open");
            }
        }

        /// <summary>
        /// The back button: the top modal page first, else the main page; a press that nothing
        /// takes leaves the app.
        /// </summary>
        private void Back()
        {
            Page modal = phone.App.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                {
                    modal.Navigation.PopModalAsync();
                }
            }
            else if (!phone.App.MainPage.SendBackButtonPressed())
            {
                phone.Write("back: the app is left");
            }
        }

        /// <summary>
        /// An element on screen by its x:Name, else by the number show prints, else by its text.
        /// </summary>
        private void Find(string name, Func<object, bool> fits, Action<Shown> action)
        {
            var elements = Elements().Where(e => e.Heading == null && fits(e.Target)).ToList();
            Shown shown = elements.FirstOrDefault(e => e.Name == name)
                ?? elements.FirstOrDefault(e => e.Number.ToString() == name)
                ?? elements.FirstOrDefault(e => string.Equals(e.Text, name, StringComparison.OrdinalIgnoreCase));
            if (shown == null)
            {
                phone.Write("not on screen: " + name);
            }
            else if (shown.Target is VisualElement visual && !visual.IsEnabled)
            {
                phone.Write("not enabled: " + name);
            }
            else
            {
                action(shown);
            }
        }

        private List<Shown> Elements()
        {
            var list = new List<Shown>();
            Page page = phone.ShownPage;
            if (page == null)
            {
                return list;
            }
            list.Add(new Shown { Heading = $"page: {page.GetType().Name} \"{page.Title}\"" });
            var names = NamesIn(page);
            if (page.Parent is NavigationPage && !NavigationPage.GetHasNavigationBar(page))
            {
                list.Add(new Shown { Heading = "bar: hidden" });
            }
            else if (page.Parent is NavigationPage)
            {
                if (phone.App.MainPage is MasterDetailPage drawer)
                {
                    // The bar's button that opens and closes the menu.
                    list.Add(new Shown { Number = Count(list), Name = "menu", Kind = "bar button", Target = drawer, Text = "menu", Description = "\"menu\"" });
                }
                foreach (ToolbarItem item in page.ToolbarItems)
                {
                    Add(list, names, item, item.Text ?? (item.Icon as FileImageSource)?.File, null);
                }
            }
            Walk(page, names, list);
            if (phone.App.MainPage is MasterDetailPage main && main.IsPresented)
            {
                list.Add(new Shown { Heading = $"menu: {main.Master.GetType().Name} \"{main.Master.Title}\"" });
                Walk(main.Master, NamesIn(main.Master), list);
            }
            return list;
        }

        private void Walk(Element element, Dictionary<Element, string> names, List<Shown> list)
        {
            // A picker's dialog stays open over the page while the picker has focus.
            if (element is VisualElement visual && !visual.IsVisible && !(element is Picker && visual.IsFocused))
            {
                return;
            }
            switch (element)
            {
                case TabViewHeaderItem header:
                    Add(list, names, header, header.Text, header.IsSelected ? "selected" : null);
                    return;
                case ListView listView:
                    Add(list, names, listView, null, null);
                    foreach (object item in listView.ItemsSource ?? new object[0])
                    {
                        string text = CellText(listView, item, out int level);
                        list.Add(new Shown { Number = Count(list), Kind = "item", Target = listView, Item = item, Text = text, Description = new string(' ', level * 2) + "\"" + text + "\"" });
                    }
                    return;
                case Picker picker:
                    Add(list, names, picker, null, $"[{string.Join(", ", picker.Items)}] choice: {(picker.SelectedIndex < 0 ? "none" : picker.Items[picker.SelectedIndex])}" + (picker.IsFocused ? " (dialog open)" : ""));
                    return;
                case InputView input:
                    string placeholder = (input as Entry)?.Placeholder ?? (input as SearchBar)?.Placeholder;
                    bool hidden = (input as Entry)?.IsPassword == true;
                    Add(list, names, input, input.Text, string.IsNullOrEmpty(input.Text) ? $"[{placeholder}]"
                        : "\"" + (hidden ? new string('*', input.Text.Length) : input.Text) + "\"");
                    return;
                case Button button:
                    Add(list, names, button, button.Text, null);
                    return;
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                    {
                        Add(list, names, label, label.Text, null);
                    }
                    return;
                case ImageButton imageButton:
                    Add(list, names, imageButton, (imageButton.Source as FileImageSource)?.File, null);
                    return;
                case RadCheckBox box:
                    Add(list, names, box, null, box.IsChecked == true ? "[x]" : "[ ]");
                    return;
                case RadBusyIndicator busy:
                    if (busy.IsBusy)
                    {
                        Add(list, names, busy, null, "busy");
                    }
                    return;
                case WebView webView:
                    Add(list, names, webView, null, (webView.Source as UrlWebViewSource)?.Url);
                    return;
                case Image image:
                    string title = TextOf(image.BindingContext);
                    Add(list, names, image, title, (title == null ? "" : "\"" + title + "\" ") + (image.Source as FileImageSource)?.File);
                    return;
                case View view when Taps(view).Any():
                    Add(list, names, view, TextOf(view.BindingContext), null);
                    return;
            }
            foreach (Element child in element.LogicalChildren)
            {
                Walk(child, names, list);
            }
        }

        private static void Add(List<Shown> list, Dictionary<Element, string> names, Element target, string text, string description)
        {
            names.TryGetValue(target, out string name);
            list.Add(new Shown
            {
                Number = Count(list),
                Name = name,
                Target = target,
                Text = text,
                Description = description ?? (text == null ? "" : "\"" + text + "\"")
            });
        }

        /// <summary>
        /// What a list's row shows: its cell made from the list's template, and how far its text
        /// stands in (each 20 of margin is one level).
        /// </summary>
        private static string CellText(ListView listView, object item, out int level)
        {
            level = 0;
            var cell = listView.ItemTemplate?.CreateContent() as Cell;
            if (cell == null)
            {
                return item?.ToString();
            }
            cell.BindingContext = item;
            if (cell is TextCell textCell)
            {
                return textCell.Text;
            }
            View view = (cell as ViewCell)?.View;
            Label label = view as Label ?? ((IElementController)view)?.Descendants().OfType<Label>().FirstOrDefault();
            level = (int)((label?.Margin.Left ?? 0) / 20);
            return label?.Text;
        }

        /// <summary>
        /// The x:Name of each named element of a page: the fields its XAML made.
        /// </summary>
        private static Dictionary<Element, string> NamesIn(Page page)
        {
            var names = new Dictionary<Element, string>();
            foreach (FieldInfo field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.GetValue(page) is Element element && !names.ContainsKey(element))
                {
                    names[element] = field.Name;
                }
            }
            return names;
        }

        private static int Count(List<Shown> list)
        {
            return list.Count(e => e.Heading == null) + 1;
        }

        private static IEnumerable<TapGestureRecognizer> Taps(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        }

        private static string TextOf(object value)
        {
            return value as string ?? new[] { "Title", "Text", "Name" }
                .Select(p => value?.GetType().GetProperty(p)?.GetValue(value) as string)
                .FirstOrDefault(t => t != null);
        }

        private class Shown
        {
            public string Heading;
            public string Kind;
            public int Number;
            public string Name;
            public object Target;
            public object Item;
            public string Text;
            public string Description;
        }
    }
}
