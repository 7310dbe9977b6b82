/*
 * Shows one checkbox per EXIF tag line passed in and writes the chosen tags to
 * DiversityImageInspector.cfg in the user's home folder. Save writes the first 32 characters of
 * each checked line. Reset writes the fixed default list instead. Both ask for confirmation,
 * overwrite the file and close the window; errors are shown in a message box and leave the window
 * open. Help opens the CHM file next to the executable, and the help command stays disabled while
 * a help process started here is still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace DiversityImageInspector
{
    /// <summary>
    /// Interaction logic for SelectExifTags.xaml
    /// </summary>
    public partial class SelectExifTags : Window
    {
        const string StrCR = "\r\n";
        private System.Diagnostics.Process m_HelpProcess;

        /// <summary>
        /// Holds the list passed to the constructor, not a copy; m_CheckBoxList gets one checkbox
        /// per entry in the same order.
        /// </summary>
        private List<string> m_TagsList = new List<string>();
        private List<CheckBox> m_CheckBoxList = new List<CheckBox>();

        private string m_ConfigPath = String.Empty;

        String m_HelpFile = String.Empty;

        /// <summary>
        /// Default tags written by Reset, one per line and padded with spaces.
        /// </summary>
        const string m_ConfigDefault = "Create Date                    \r\n" +
                                       "Camera Model Name              \r\n" +
                                       "GPS Latitude                   \r\n" +
                                       "GPS Longitude                  \r\n" +
                                       "GPS Altitude                   \r\n";

        public SelectExifTags(List<string> tagsList)
        {
            InitializeComponent();
            Title = "Select EXIF Tags";
            string HOMEDRIVE = Environment.GetEnvironmentVariable("HOMEDRIVE");
            string HOMEPATH = Environment.GetEnvironmentVariable("HOMEPATH");
            // Built by plain concatenation; for example, HOMEDRIVE "C:" and HOMEPATH "\Home" give
            // "C:\Home\DiversityImageInspector.cfg".
            m_ConfigPath = HOMEDRIVE + HOMEPATH + "\\" + "DiversityImageInspector.cfg";

            m_TagsList = tagsList;

            foreach (String tag in m_TagsList)
            {
                CheckBox cb = new CheckBox();
                // Courier New is monospaced, so the padded tag text lines up in columns.
                cb.FontFamily = new FontFamily("Courier New");
                cb.Content = tag;
                m_CheckBoxList.Add(cb);
                stackPanelSelectTags.Children.Add(cb);
            }
            // Placed in the same folder as the running assembly.
            m_HelpFile = System.IO.Path.GetDirectoryName(
            System.Reflection.Assembly.GetExecutingAssembly().Location)
            + "\\" + "DiversityImageInspector.chm";

            SetHelpImageInspector(windowImageInspectorTags, "Tags selection");
        }

        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String tags = String.Empty;

                foreach (CheckBox cb in m_CheckBoxList)
                {
                    if (cb.IsChecked == true)
                    {
                        // Only the first 32 characters of each checked line are kept, and each is
                        // followed by CR LF.
                        tags = tags + cb.Content.ToString().Substring(0,32) + StrCR;
                    }
                }

                MessageBoxResult result = MessageBox.Show(
                    "Do you really want to save the new configuration?",
                    "Diversity Image Inspector",
                    MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    // StreamWriter replaces any existing file. Because every tag already ends in
                    // CR LF, WriteLine leaves an empty last line.
                    using (TextWriter sw = new StreamWriter(m_ConfigPath))
                    {
                        sw.WriteLine(tags);
                    }
                    // Closes only after a Yes; answering No leaves the window open and the file
                    // untouched.
                    this.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR - " + ex.Message);
            }
        }

        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult result = MessageBox.Show(
                    "Do you really want to reset your configuration to default values?",
                    "Diversity Image Inspector",
                    MessageBoxButton.YesNo);

                if (result == MessageBoxResult.Yes)
                {
                    using (TextWriter sw = new StreamWriter(m_ConfigPath))
                    {
                        sw.WriteLine(m_ConfigDefault);
                    }
                    this.Close();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR - " + ex.Message);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void HelpCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Help is disabled while a process started by HelpExecuted is still running, so only
            // one help viewer is opened from this window at a time.
            if (m_HelpProcess == null || m_HelpProcess.HasExited)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void HelpExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // If the start throws, the error is dropped and m_HelpProcess keeps its previous
                // value.
                m_HelpProcess = System.Diagnostics.Process.Start(m_HelpFile);
            }
            catch (Exception)
            {
            }
        }

        public void SetHelpImageInspector(DependencyObject d, string keyword)
        {
            // Gives element d the help file name and the keyword to look up.
            HelpProvider.Help.SetFilename(d, "DiversityImageInspector.chm");
            HelpProvider.Help.SetKeyword(d, keyword);
        }

    }
}
