/*
 * Renders a restricted HTML string as rich text. Setting Html runs a change callback that splits
 * the markup on <p> tags and rebuilds the control's blocks, one paragraph per piece. Each piece
 * becomes either an image paragraph, when it contains an img tag, or a text paragraph with an
 * optional bold heading or an enlarged quote.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Markup;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace HackerNewsReader.Controls
{
    public class HtmlRichTextBox : RichTextBox
    {
        #region Html
        public string Html
        {
            get { return (string)GetValue(HtmlProperty); }
            set { SetValue(HtmlProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Html.
        // This enables animation, styling, binding, etc...
        public static DependencyProperty HtmlProperty = DependencyProperty.Register( "Html",
            typeof(string), typeof(HtmlRichTextBox), 
                        new PropertyMetadata("", new PropertyChangedCallback(OnHtmlChanged)));

        
        private static void OnHtmlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            HtmlRichTextBox rtb = sender as HtmlRichTextBox;
            if (rtb == null)
                return;

            // Null is treated as empty, so the split below always has a string to work on.
            string html = (string)args.NewValue ?? string.Empty;

            // The paragraphs of a previous value are replaced. Each piece, including any text before
            // the first <p>, becomes one paragraph. "a<p>b" gives two. An empty or null string gives
            // one empty paragraph.
            rtb.Blocks.Clear();
            var values = System.Text.RegularExpressions.Regex.Split(html, "<p>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            foreach (string piece in values)
            {
                Paragraph paragraph = new Paragraph();
                Run run = new Run();
                Bold bold = new Bold();
                paragraph.Foreground = new SolidColorBrush(Colors.Black);

                // Pieces holding an img tag with a src attribute take the image branch. All other
                // pieces are treated as text, and any tags this code does not handle stay in the
                // displayed text.
                if (!Regex.IsMatch(piece,
                @"<img\b[^<>]*?\bsrc\s*=\s*[""']?\s*(?<imgUrl>[^\s""'<>]*)[^<>]*?/?\s*>"))
                {
                    // For a heading, the text before </h3> goes into a Bold inline and the text
                    // after it into the plain run. For example, "<h3>Title</h3>body" gives bold
                    // "Title" followed by "body".
                    if (piece.Contains("</h3>"))
                    {
                        run.Text = piece;
                        run.Text = System.Text.RegularExpressions.Regex.Replace(run.Text, "<h3>", "");
                        var result = System.Text.RegularExpressions.Regex.Split(run.Text, "</h3>", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

                        bold.Inlines.Add(result[0]);
                        paragraph.Inlines.Add(bold);

                        run.Text = result[1];
                        paragraph.Inlines.Add(run);
                    }
                    else if (piece.Contains("<blockquote>"))
                    {
                        // The opening tag is replaced by a visible prefix, and the whole piece is
                        // shown at size 18.
                        run.Text = System.Text.RegularExpressions.Regex.Replace(piece, "<blockquote>", "blockquote:");
                        run.FontSize = 18;
                        paragraph.Inlines.Add(run);
                    }
                    else
                    {
                        run.Text = piece;
                        paragraph.Inlines.Add(run);
                    }
                   
                    rtb.Blocks.Add(paragraph);
                }
                else
                {
                   Regex reImg = new Regex(@"http://[^\[^>]*?(gif|jpg|png|jpeg|bmp|bmp)",
                                                     RegexOptions.IgnoreCase);
                   MatchCollection matchesImg = reImg.Matches(piece);
                   string value = null;
                   // Only the last match is kept, so with two such URLs the second one is shown.
                   foreach (Match match in matchesImg)
                   {
                       value = match.Value;
                   }

                   // With no such URL the paragraph is still added, left empty, so every piece
                   // still yields one block.
                   if (value != null)
                   {
                       Image image = new Image();
                       image.Stretch = System.Windows.Media.Stretch.Uniform;
                       image.Source = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
                       InlineUIContainer container = new InlineUIContainer();
                       container.Child = image;
                       paragraph.Inlines.Add(container);
                   }
                   rtb.Blocks.Add(paragraph);   
                }
            }
        }
        #endregion Html
    }
}
