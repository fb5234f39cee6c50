/*
 * Stand-in of the Silverlight runtime: the HTML bridge. The browser's part, navigation, is printed
 * as one line with the address and the target ("_blank" opens a new window).
 */
namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public void Navigate(Uri navigateToUri)
        {
            Navigate(navigateToUri, "_self");
        }

        public void Navigate(Uri navigateToUri, string target)
        {
            Console.WriteLine("browser: navigate " + navigateToUri + " " + target);
        }
    }
}
