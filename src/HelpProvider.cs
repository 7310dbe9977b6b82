using System.Windows;

namespace HelpProvider
{
    /// <summary>
    /// Attached properties that name the help file and the help keyword of a window.
    /// </summary>
    public static class Help
    {
        #region attached properties

        /// <summary>
        /// Name of the HTML Help file that belongs to the element.
        /// </summary>
        public static readonly DependencyProperty FilenameProperty =
            DependencyProperty.RegisterAttached("Filename", typeof(string), typeof(Help));

        /// <summary>
        /// Keyword of the help topic that belongs to the element.
        /// </summary>
        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.RegisterAttached("Keyword", typeof(string), typeof(Help));

        #endregion

        #region setters

        /// <summary>
        /// Sets the help file name of the element.
        /// </summary>
        public static void SetFilename(DependencyObject d, string value)
        {
            d.SetValue(FilenameProperty, value);
        }

        /// <summary>
        /// Sets the help keyword of the element.
        /// </summary>
        public static void SetKeyword(DependencyObject d, string value)
        {
            d.SetValue(KeywordProperty, value);
        }

        #endregion
    }
}
