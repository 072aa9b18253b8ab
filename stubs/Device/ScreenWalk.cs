// The screen as the device prints it: a header with the shown page's title and class, then one
// line per visible element (lists with their rows indented), then any dialog still open. The same
// walk finds what a command names: an x:Name, else a shown text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.CodeDom.Compiler;
using Android.App;
using Android.Gms.Ads;
using CalKj.Core.Controls;
using CalKj.Core.Views;
using SkiaSharp.Views.Forms;
using Syncfusion.XForms.Pickers;
using Xamarin.Forms;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace Device
{
    sealed class ScreenWalk
    {
        readonly Dictionary<Element, string> _names = new Dictionary<Element, string>();
        readonly List<string> _lines = new List<string>();

        public ScreenWalk()
        {
            var platform = Platform.Current;
            if (platform == null || ActivityThread.Top == null)
                return;
            platform.Render();
            Page = platform.TopPage;
            if (Page == null)
                return;
            platform.Layout(Page);
            Walk(Page, 0);
        }

        public Page Page { get; }

        // Everything shown, in screen order.
        public List<Shown> Items { get; } = new List<Shown>();

        public string Text()
        {
            var header = ActivityThread.Top == null ? "--- (home screen) ---"
                : Page == null ? "--- (no page) ---"
                : string.IsNullOrEmpty(Page.Title) ? $"--- ({Page.GetType().Name}) ---"
                : $"--- {Page.Title} ({Page.GetType().Name}) ---";
            var dialogs = AlertDialog.Showing.Select(d => "(open) " + d.Describe());
            return string.Join(Environment.NewLine, new[] { header }.Concat(_lines).Concat(dialogs));
        }

        public sealed class Shown
        {
            public Element Element;
            public string Name;
            public List<string> Texts = new List<string>();
            public ListView List;
            public int Row = -1;
            public Cell Cell;
            public Switch Switch;
        }

        void Walk(Element element, int indent)
        {
            NameFields(element);
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var name = _names.TryGetValue(element, out var n) ? "#" + n : "";
            var pad = new string(' ', indent);
            switch (element)
            {
                case ListView list:
                    Add(element, $"{pad}List{name}");
                    Rows(list, indent + 2);
                    return;
                case Label label:
                    Add(element, $"{pad}Label{name} {Quote(LabelText(label))}", LabelText(label));
                    return;
                case Entry entry:
                    Add(element, $"{pad}Entry{name} {Quote(entry.Text)} placeholder {Quote(entry.Placeholder)}", entry.Text, entry.Placeholder);
                    return;
                case Editor editor:
                    Add(element, $"{pad}Editor{name} {Quote(editor.Text)}", editor.Text);
                    return;
                case Button button:
                    Add(element, $"{pad}Button{name} {Quote(button.Text)}{(button.IsEnabled ? "" : " (disabled)")}", button.Text);
                    return;
                case Image image:
                    Add(element, $"{pad}Image{name} {Source(image.Source)}", Source(image.Source));
                    return;
                case Switch toggle:
                    var text = SwitchText(toggle);
                    Items.Add(new Shown { Element = toggle, Name = NameOf(toggle), Texts = { text }, Switch = toggle });
                    _lines.Add($"{pad}Switch{name} {Quote(text)} {(toggle.IsToggled ? "on" : "off")}");
                    return;
                case SKCanvasView canvas:
                    Add(element, $"{pad}Canvas{name} {Canvas(canvas)}");
                    return;
                case SfDatePicker picker:
                    if (picker.IsOpen)
                        Add(element, $"{pad}DatePicker{name} {picker.Date:yyyy-MM-dd} (open)");
                    return;
                case InlineDatePicker inline:
                    Add(element, $"{pad}DatePicker{name} {inline.SelectedDate:yyyy-MM-dd}");
                    return;
                case AdControlView ad:
                    Add(element, $"{pad}Ad{name} {(Platform.Current.NativeOf(ad) is AdView view && view.IsLoaded ? "loaded" : "blank")}");
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                        Add(element, $"{pad}ActivityIndicator{name} running");
                    return;
            }
            if (name != "")
                Items.Add(new Shown { Element = element, Name = name.Substring(1) });
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, indent);
        }

        void Rows(ListView list, int indent)
        {
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < rows.Count; i++)
            {
                var cell = rows[i];
                var shown = new Shown { Element = cell, List = list, Row = i, Cell = cell };
                var parts = new List<string>();
                void Collect(Element element)
                {
                    NameFields(element);
                    if (element is VisualElement visual && !visual.IsVisible)
                        return;
                    switch (element)
                    {
                        case Label label:
                            shown.Texts.Add(LabelText(label));
                            parts.Add(Quote(LabelText(label)));
                            return;
                        case Button button:
                            shown.Texts.Add(button.Text);
                            parts.Add(Quote(button.Text));
                            return;
                        case Switch toggle:
                            shown.Switch = toggle;
                            parts.Add("Switch " + (toggle.IsToggled ? "on" : "off"));
                            return;
                    }
                    foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                        Collect(child);
                }
                if (cell is TextCell textCell)
                {
                    foreach (var text in new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)))
                    {
                        shown.Texts.Add(text);
                        parts.Add(Quote(text));
                    }
                }
                else
                {
                    Collect(cell);
                }
                if (parts.Count == 0)
                    continue;
                if (list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext))
                    parts.Add("(selected)");
                Items.Add(shown);
                _lines.Add(new string(' ', indent) + string.Join(" ", parts));
            }
        }

        void Add(Element element, string line, params string[] texts)
        {
            Items.Add(new Shown { Element = element, Name = NameOf(element), Texts = texts.Where(t => t != null).ToList() });
            _lines.Add(line);
        }

        string NameOf(Element element) => _names.TryGetValue(element, out var name) ? name : null;

        // x:Name gives the XAML root a generated field for the element.
        void NameFields(Element root)
        {
            for (var type = root.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetCustomAttribute<GeneratedCodeAttribute>() != null
                        && field.GetValue(root) is Element named && !_names.ContainsKey(named))
                        _names[named] = field.Name;
                }
            }
        }

        static string LabelText(Label label)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            return text == null ? null : label.UpdateFormsText(text, label.TextTransform);
        }

        // A switch is shown with the first text beside it.
        static string SwitchText(Switch toggle)
        {
            var siblings = toggle.Parent is Layout<View> layout ? layout.Children.Where(c => c != toggle) : Enumerable.Empty<View>();
            return siblings.SelectMany(Labels).FirstOrDefault(l => l.IsVisible && !string.IsNullOrEmpty(l.Text))?.Text ?? "";
        }

        static IEnumerable<Label> Labels(Element element)
            => element is Label label ? new[] { label } : ((IElementController)element).LogicalChildren.SelectMany(Labels);

        static string Source(ImageSource source) => source switch
        {
            null => "(none)",
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            _ => "(" + source.GetType().Name + ")"
        };

        // Painted at its laid-out size; shown with the colour at its centre.
        static string Canvas(SKCanvasView canvas)
        {
            int width = (int)canvas.Width, height = (int)canvas.Height;
            if (width <= 0 || height <= 0)
                return $"{Math.Max(width, 0)}x{Math.Max(height, 0)}";
            using (var bitmap = canvas.Paint(width, height))
            {
                var centre = bitmap.GetPixel(width / 2, height / 2);
                return $"{width}x{height} centre=#{centre.Red:X2}{centre.Green:X2}{centre.Blue:X2}";
            }
        }

        internal static string Quote(string text)
            => text == null ? "\"\"" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";

        // What a command names: an x:Name, else a shown text (exactly, then ignoring case).
        public Shown Find(string target, Func<Shown, bool> fits = null)
        {
            fits = fits ?? (s => true);
            var found = Items.Where(fits).ToList();
            return found.FirstOrDefault(s => s.Name == target)
                ?? found.FirstOrDefault(s => s.Texts.Contains(target))
                ?? found.FirstOrDefault(s => string.Equals(s.Name, target, StringComparison.OrdinalIgnoreCase))
                ?? found.FirstOrDefault(s => s.Texts.Any(t => string.Equals(t, target, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
