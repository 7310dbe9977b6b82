/*
 * Runs a window that inspects a list of image files. For each file it starts exiftool, and
 * optionally zbarimg, as child processes from the program folder, then adds to a result text the
 * configured tag lines, decimal GPS coordinates, a unit code and the decoded QR values. If
 * renaming is on, it can also prefix the file name with an accession number. The path reaches the
 * tools through m_ExifToolArgs and m_ZBarArgs, so these must be set before ReadExifData or
 * ReadBarcodeFromImage is called. Every result line uses a 34-character "name : " layout, which
 * GetTabSepRows needs when Save turns the text into a tab-separated table. The checkbox states and
 * the accession text are kept across sessions by ReadSettings and SaveSettings.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DiversityImageInspector
{
    public partial class MainWindow : Window
    {
        #region private constants

        /// <summary>
        /// Filter for both file dialogs, offering every file type under a single entry.
        /// </summary>
        private const string StrFilterAll = "All files(*.*)|*.*";
        /// <summary>
        /// Appended to the folder of the running assembly in the constructor, so the leading
        /// backslash acts as the separator; zbarimg must sit beside the program.
        /// </summary>
        private const string ZBarImg = @"\zbarimg.exe";
        /// <summary>
        /// Milliseconds ReadBarcodeFromImage and ReadExifData wait for the tool to exit; ReadToEnd
        /// afterwards still reads until the tool closes its output stream.
        /// </summary>
        private const int MaxMSecWaitForProcess = 1000;
        private const string ExifTool = @"\exiftool.exe";
        /// <summary>
        /// Line break for every result line, also used to split tool output and the config file, so
        /// text split on it must use CR LF endings.
        /// </summary>
        private const string StrCR = "\r\n";
        private const string StrTAB = "\t";
        private const string StrUnderline = "_";
        /// <summary>
        /// The 32 spaces plus ": " give 34 characters, and every result line is padded to that
        /// width. GetTabSepRows reads the name from the first 32 characters and the value from
        /// character 34 onwards, so the two must change together. A tag name used for padding must
        /// not be longer than this template.
        /// </summary>
        private const string StrTagTemplate = "                                : ";
        /// <summary>
        /// Returned by ConvertCoordinateToDecimal when parsing fails; the value lies outside both
        /// the latitude and the longitude range checked in buttonScan_Click.
        /// </summary>
        private const double ConvertError = 12345.6;

        #endregion

        #region private members

        /// <summary>
        /// Set by the Stop button and polled by buttonScan_Click twice per file; the click can only
        /// be handled because the scan loop calls DoEvents.
        /// </summary>
        private bool m_StopFlag = false;
        /// <summary>
        /// These three flags mirror the checkboxes, are kept in sync by the Checked and Unchecked
        /// handlers, and are what SaveSettings stores.
        /// </summary>
        private bool m_CheckBoxQRcode = false;
        private bool m_CheckBoxQRcodeCreate = false;
        private bool m_CheckBoxRename = false;
        private string m_FilePath = string.Empty;
        /// <summary>
        /// Full path of zbarimg, built in the constructor from the program folder.
        /// </summary>
        private string m_ZBarImg = string.Empty;
        /// <summary>
        /// Quoted image path for zbarimg; buttonScan_Click sets it per file, because
        /// ReadBarcodeFromImage reads this field instead of taking a parameter.
        /// </summary>
        private string m_ZBarArgs = string.Empty;
        private string m_ExifTool = string.Empty;
        /// <summary>
        /// Quoted image path for exiftool, set per file by buttonScan_Click and buttonTags_Click
        /// before ReadExifData runs.
        /// </summary>
        private string m_ExifToolArgs = string.Empty;
        /// <summary>
        /// Stop button background captured at start-up, so the button can be reset after its green
        /// scanning state.
        /// </summary>
        private Brush m_ButtonBackground = Brushes.White;
        /// <summary>
        /// Last text of the accession box, written back by SaveSettings on close.
        /// </summary>
        private string m_TextBoxAccessionNumber = string.Empty;
        /// <summary>
        /// Value of the trailing digits of the accession text, or -1 when the text does not end in
        /// a digit; this is the running number for the next renamed file.
        /// </summary>
        private int m_AccessionNumberIndexStart = -1;
        /// <summary>
        /// Number of trailing digits in the accession text, capped at 8 by
        /// textBoxAccessionNumber_TextChanged.
        /// </summary>
        private int m_AccessionNumberIndexLength = 0;
        private string m_ConfigPath = string.Empty;
        /// <summary>
        /// Tag names from the config file, one per line; while null, the scan adds no exif lines.
        /// </summary>
        private string[] m_ExifTags = null;
        private string m_HelpFile = string.Empty;
        /// <summary>
        /// Process of the last opened help file; HelpCanExecute disables Help while it is still
        /// running.
        /// </summary>
        private Process m_HelpProcess = null;

        /// <summary>
        /// Every split on this array passes RemoveEmptyEntries, which also drops the blank line
        /// between file blocks.
        /// </summary>
        private string[] lineSeparators = new string[] { StrCR };

        /// <summary>
        /// Units and punctuation of a degrees-minutes-seconds text, all treated as separators so
        /// only numbers and a hemisphere letter remain: 52 deg 30' 36.00" N splits into 52, 30,
        /// 36.00 and N.
        /// </summary>
        private string[] coordinateSeparators = new string[] { "deg", "°", "'", "\"", " " };
        /// <summary>
        /// Trimmed from the end of the table text, because WriteLine adds its own line break.
        /// </summary>
        private char[] lineBreakChars = new char[] { '\r', '\n' };
        /// <summary>
        /// Trimmed from the 32-character name column to recover the bare name.
        /// </summary>
        private char[] spaceChars = new char[] { ' ' };
        #endregion

        #region constructors, destructors

        public MainWindow()
        {
            this.InitializeComponent();

            #region set window title (with version)
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Title = Title + " " + version.Substring(0, version.Length - 2);
            #endregion

            // Both tools are expected in the folder of the running assembly.
            m_ZBarImg = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + ZBarImg;
            m_ExifTool = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + ExifTool;
            // Both clear buttons show the same icon, loaded through GetImageFromFile.
            buttonClearFiles.Content = GetImageFromFile("Delete.ico");
            buttonClearResults.Content = GetImageFromFile("Delete.ico");
            // Captured before any scan turns the button green.
            m_ButtonBackground = buttonStop.Background;

            var homeDrive = System.Environment.GetEnvironmentVariable("HOMEDRIVE");
            var homePath = System.Environment.GetEnvironmentVariable("HOMEPATH");
            m_ConfigPath = homeDrive
                + homePath
                + @"\DiversityImageInspector.cfg";

            // Must follow InitializeComponent, because it sets the checkboxes and the text box.
            this.ReadSettings();
            // Parses the trailing running number explicitly, whether or not the Text assignment in
            // ReadSettings raised TextChanged; the handler ignores both arguments, so nulls are
            // accepted.
            this.textBoxAccessionNumber_TextChanged(null, null);

            // Help file path beside the program, opened by HelpExecuted.
            m_HelpFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\DiversityImageInspector.chm";
            this.SetHelpImageInspector(windowImageInspector, "DiversityImageInspector");
        }

        /// <summary>
        /// Settings are saved when the window is closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Settings are stored before the base class finishes closing the window.
            this.SaveSettings();
            base.OnClosed(e);
        }

        #endregion

        #region event handling

        /// <summary>
		/// handling of load button event:
		/// get input files
		/// </summary>

		private void buttonLoad_Click(object sender, RoutedEventArgs e)          
        {
            try
            {
                #region get input files

                var openFileDlg = new OpenFileDialog { Filter = StrFilterAll, Multiselect = true, Title = "Open input files" };
                // The dialog result is not checked; after a cancel FileNames is empty, so nothing
                // is added.
                openFileDlg.ShowDialog();

                string[] inputFiles = openFileDlg.FileNames;

                if (inputFiles.Length > 0)
                {
                    // New files are appended to the list without filtering duplicates, and each
                    // entry is scanned on its own.
                    foreach (string path in inputFiles)
                    {


                        var listboxItem = new ListBoxItem();
                        listboxItem.Content = path;
                        this.listBoxFiles.Items.Add(listboxItem);
                    }
                }

                #endregion
            }
            catch (Exception exc)
            {
                MessageBox.Show("ERROR - " + exc.Message);
            }
        }

        /// <summary>
		/// handling of scan button event:
		/// get information from input files:
		/// - rename input file
		/// - get and decode QR code
		/// - get exif information
		/// </summary>

		private void buttonScan_Click(object sender, RoutedEventArgs e)
        {
            // Field names padded to the 34-character template width, so GetTabSepRows can split
            // them into name and value.
            const string importFilename = "Import File Name                : ";
            const string unitCodeName = "Unit Code                       : ";
            const string renameName = "Renamed Image File              : ";

            // Results are cleared at each scan start, so Save writes only the latest scan.
            this.textBlockBarcode.Text = string.Empty;
            if ((bool)this.checkBoxRename.IsChecked)
            {
                var result = MessageBox.Show("ATTENTION: The original input files will be renamed during the scan procedure!\r\n"
                   + "Do you really want to use this feature?" ,
                         "Diversity Image Inspector",
                      MessageBoxButton.YesNo);
                if(result != MessageBoxResult.Yes)
                {
                    // Unchecking raises checkBoxRename_Unchecked, which also disables the
                    // accession box, and the scan then runs without renaming.
                    this.checkBoxRename.IsChecked = false;
                }

            }
            // Green marks a running scan; it is reset on stop and after the loop.
            this.buttonStop.Background = Brushes.LawnGreen;
            this.m_StopFlag = false;

            // The tag list is re-read at each scan, so config edits take effect without a restart;
            // on failure m_ExifTags keeps its previous value.
            if(!this.ReadConfigFile(this.m_ConfigPath))
                if(!this.ReadConfigFile(this.m_ConfigPath))
			{
				MessageBox.Show("Configuration file not found!", "WARNING");
			}
            // Each file is shown red while it is being processed and blue once done. The results
            // text gets one block per file, separated by an empty line. The loop runs over a copy
            // of the list, as DoEvents lets the user load or clear files meanwhile.
            foreach (ListBoxItem listboxItem in new System.Collections.ArrayList(this.listBoxFiles.Items))
            {
                // uuid holds the first decoded QR value of this file; accessionNumber becomes the
                // unit code and the rename prefix.
                var uuid = string.Empty;
                var accessionNumber = string.Empty;

                var path = listboxItem.Content as string;
                // Quotes keep a path with spaces as a single argument.
                this.m_ZBarArgs = "\"" + path + "\"";
                this.m_ExifToolArgs = "\"" + path + "\"";
                this.textBlockBarcode.Text += importFilename;
                this.textBlockBarcode.Text += path + StrCR;

                listboxItem.Foreground = Brushes.Red;

                #region exif tags
                // Each line of the tool output is taken as one "name : value" line; on a failed
                // start ReadExifData returns the exception message, which is matched like any
                // other line.
                var strExifData = this.ReadExifData();
                var strExifDataLines = strExifData.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
                bool found = false;
                // Each configured tag is matched as a substring against every output line, so one
                // tag can copy several lines; a tag GPS Latitude also matches a GPS Latitude Ref
                // line. Lines are copied as the tool printed them.
                if (this.m_ExifTags != null)
                {
                    foreach (string strExifTag in this.m_ExifTags)
                    {
                        foreach (var strExifDataLine in strExifDataLines)
                        {
                            if (strExifDataLine.Contains(strExifTag))
                            {
                                this.textBlockBarcode.Text += strExifDataLine + StrCR;
                                found = true;

                                #region check if coordinates should be converted to decimal
                                // The decimal line follows the matched line directly; the
                                // coordinate text is everything after the first colon.
                                if (strExifTag.Contains("GPS Latitude"))
                                {
                                    var coordinate = 0.0;
                                    var indexValue = strExifDataLine.IndexOf(':');
                                    // A matched line without a colon adds no decimal line.
                                    if (indexValue >= 0)
                                    {
                                        var strCoordinate = strExifDataLine.Substring(indexValue + 1);
                                        coordinate = ConvertCoordinateToDecimal(strCoordinate);
                                        // A failed or out-of-range value still adds the decimal
                                        // line with an empty value, so every file gets the same
                                        // columns.
                                        if (coordinate != ConvertError && coordinate >= -90.0 && coordinate <= 90)
                                        {
                                            var coordinateD = coordinate.ToString("F8", CultureInfo.InvariantCulture);
                                            this.textBlockBarcode.Text += "GPS Latitude (decimal)          : " + coordinateD + StrCR;
                                        }
                                        else
                                        {
                                            this.textBlockBarcode.Text += "GPS Latitude (decimal)          : " + StrCR;
                                        }
                                    }
                                }
                                if (strExifTag.Contains("GPS Longitude"))
                                {
                                    var coordinate = 0.0;
                                    var indexValue = strExifDataLine.IndexOf(':');
                                    if (indexValue >= 0)
                                    {
                                        var strCoordinate = strExifDataLine.Substring(indexValue + 1);
                                        coordinate = ConvertCoordinateToDecimal(strCoordinate);
                                        if (coordinate != ConvertError && coordinate >= -180.0 && coordinate <= 180.0)
                                        {
                                            var coordinateD = coordinate.ToString("F8", CultureInfo.InvariantCulture);
                                            this.textBlockBarcode.Text += "GPS Longitude (decimal)         : " + coordinateD + StrCR;
                                        }
                                        else
                                        {
                                            this.textBlockBarcode.Text += "GPS Longitude (decimal)         : " + StrCR;
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                        // An unmatched tag is still written, padded to the template width with an
                        // empty value, and GPS tags also get their empty decimal lines, so the
                        // table keeps a column for it.
                        if (!found)
                        {
                            this.textBlockBarcode.Text += strExifTag + StrTagTemplate.Substring(strExifTag.Length) + StrCR;
                            if (strExifTag.Contains("GPS Latitude"))
                            {
                                this.textBlockBarcode.Text += "GPS Latitude (decimal)          : " + StrCR;
                            }
                            if (strExifTag.Contains("GPS Longitude"))
                            {
                                this.textBlockBarcode.Text += "GPS Longitude (decimal)         : " + StrCR;
                            }
                        }

                        // Reset for the next tag, as found is tracked per tag.
                        found = false;
                    }
                }

                // First stop check, before QR reading and renaming; breaking leaves the current
                // file red and not renamed.
                if (this.m_StopFlag)
                {
                    this.m_StopFlag = false;
                    this.buttonStop.Background = this.m_ButtonBackground;
                    break;
                }
                #endregion

                // UUID lines are collected here and appended at the end of the file block, after
                // the rename line.
                var strUuidLines = string.Empty;
                #region QR code
                if (this.m_CheckBoxQRcode)
                {
                    // Lets the window redraw and handle clicks before zbarimg blocks the thread.
                    DoEvents();
                    #region read barcode from original image

                    var result = this.ReadBarcodeFromImage();
                    var resultLines = result.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
                    if (resultLines.Length > 0)
                    {
                        // Numbers the decoded symbols, so two codes give the fields UUID 1 and
                        // UUID 2.
                        int index = 0;
                        foreach (string resultLine in resultLines)
                        {
                            // Lines without a colon are skipped and do not advance the number; the
                            // value is the text after the first colon.
                            if (resultLine.Contains(":"))
                            {
                                int positionIndex = resultLine.IndexOf(":");
                                if (positionIndex > -1)
                                {
                                    var strField = "UUID " + (++index).ToString();
                                    strUuidLines += strField + StrTagTemplate.Substring(strField.Length);
                                    strUuidLines += resultLine.Substring(positionIndex + 1) + StrCR;
                                    // Only the first decoded value is used for renaming.
                                    if (uuid == string.Empty)
                                    {
                                        uuid = resultLine.Substring(positionIndex + 1);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Empty output still yields an empty UUID 1 line, keeping that column in
                        // the table.
                        strUuidLines += "UUID 1                          : " + StrCR;
                    }
                    #endregion
                }
                #endregion


                // Scrolls the file list so the file being processed is visible.
                listboxItem.BringIntoView();

                #region rename accession number and original image
                // Reads the checkbox itself for every file, not m_CheckBoxRename.
                if (this.checkBoxRename.IsChecked.Value)
                {
                    // Each file starts again from the current box text, which the running-number
                    // branch below advances.
                    accessionNumber = this.textBoxAccessionNumber.Text;
                    if (this.m_CheckBoxQRcode)
                    {
                        // The first 8 characters of the decoded value must be hex, so 1a2b3c4d-...
                        // appends 1a2b3c4d. Otherwise a new GUID prefix is appended when Create is
                        // checked; if not, the decoded value is appended unchanged, which is empty
                        // when nothing was decoded.
                        if (uuid.Length < 8
                            || !IsHexNumber(uuid.Substring(0, 8)))
                        {
                            if (this.m_CheckBoxQRcodeCreate)
                            {
                                accessionNumber += GetNewGUID().Substring(0, 8);
                            }
                            else
                            {
                                accessionNumber += uuid;
                            }
                        }
                        else
                        {
                            accessionNumber += uuid.Substring(0, 8);
                        }
                    }
                    else if (this.m_AccessionNumberIndexStart > -1)
                    {
                        // The running number replaces the digits at the end of the text and keeps
                        // their leading zeros: "ABC0042" stays "ABC0042" for this file and becomes
                        // "ABC0043" for the next, and "ABC99" is followed by "ABC100". Assigning
                        // Text raises TextChanged, which parses the new text back into
                        // m_AccessionNumberIndexStart before the increment below.
                        var strIndex = this.m_AccessionNumberIndexStart.ToString();
                        this.textBoxAccessionNumber.Text = accessionNumber =
                            accessionNumber.Substring(0, accessionNumber.Length
                                - Math.Min(strIndex.Length, this.m_AccessionNumberIndexLength)) + strIndex;
                        this.m_AccessionNumberIndexStart++;
                    }


                    // The unit code line is written in both branches, with an empty value when
                    // renaming is off.
                    this.textBlockBarcode.Text += unitCodeName;
                    this.textBlockBarcode.Text += accessionNumber + StrCR;
                }
                else
                {
                    this.textBlockBarcode.Text += unitCodeName + StrCR;
                }
                #endregion

                // Second stop check, after the unit code line but before the file is renamed.
                if (this.m_StopFlag)
                {
                    this.m_StopFlag = false;
                    this.buttonStop.Background = this.m_ButtonBackground;
                    break;
                }
                DoEvents();
                #region result

                if ((bool)this.checkBoxRename.IsChecked)
                {

                    // RenameOriginalFile returns an empty name when the rename failed, so the line
                    // then shows no value.
                    var filenameNew = RenameOriginalFile(path, accessionNumber);


                    this.textBlockBarcode.Text += renameName;
                    this.textBlockBarcode.Text += filenameNew + StrCR;
                }
                else
                {
                    this.textBlockBarcode.Text += renameName + StrCR;
                }
                // The blank line ends the block; GetTabSepRows starts a new row when the next
                // block's first name appears.
                this.textBlockBarcode.Text += strUuidLines;
                this.textBlockBarcode.Text += StrCR;

                this.scrollViewerBarcode.ScrollToBottom();
                listboxItem.Foreground = Brushes.Blue;
                #endregion
            }
            // Reached after the loop ends or breaks; resets the button and the flag for the next
            // scan.
            this.buttonStop.Background = m_ButtonBackground;
            this.m_StopFlag = false;
        }

        /// <summary>
		/// handling of save button event:
		/// save output file
		/// </summary>

		private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            var strFilenameSave = string.Empty;

            #region get output file

            var saveFileDlg = new SaveFileDialog { Filter = StrFilterAll, Title = "Save output files" };
            var resultSaveFileDlg = saveFileDlg.ShowDialog();

            // A cancel leaves without writing anything.
            if (resultSaveFileDlg == false)
            {
                return;
            }

            strFilenameSave = saveFileDlg.FileName;
            // Two files are derived from the chosen name: out.txt gives out_1.txt and out_2.txt,
            // and a name without a dot gets _1.txt and _2.txt appended.
            var strFilenameSave1 = strFilenameSave + "_1.txt";
            var strFilenameSave2 = strFilenameSave + "_2.txt";
            var pos = strFilenameSave.LastIndexOf('.');
            if (pos >= 0)
            {
                strFilenameSave1 = strFilenameSave.Substring(0, pos) + "_1" + strFilenameSave.Substring(pos);
                strFilenameSave2 = strFilenameSave.Substring(0, pos) + "_2" + strFilenameSave.Substring(pos);
            }



            #endregion

            try
            {
                // The table is built from the result text; lines shorter than the template make it
                // throw, and the catch below reports that.
                var outList = this.GetTabSepRows(this.textBlockBarcode.Text);
                // Null means the text had no lines; then only the plain copy is written.
                if(outList != null)
				{
                    // StreamWriter overwrites an existing file of that name.
                    using (TextWriter txtWriter1 = new StreamWriter(strFilenameSave1))
                    {
                        var textOut = string.Empty;
                        foreach (var lineList in outList)
						{
                            foreach (var itemList in lineList)
							{
                                // A missing field is a null cell, which concatenates as empty
                                // text, so every row keeps one tab per column.
                                textOut += itemList + StrTAB;
							}
                            textOut += StrCR;
						}
                        textOut = textOut.TrimEnd(this.lineBreakChars);
                        txtWriter1.WriteLine(textOut);
                    }
                }

                // The second file is an exact copy of the result text.
                using (TextWriter txtWriter2 = new StreamWriter(strFilenameSave2))
                {
                    txtWriter2.WriteLine(this.textBlockBarcode.Text);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show("ERROR - " + exc.Message);
            }
        }

        /// <summary>
		/// handling of stop button event:
		/// set stop flag
		/// </summary>

		private void buttonStop_Click(object sender, RoutedEventArgs e)
        {
            // Only sets the flag; the scan loop reads it at its next check.
            this.m_StopFlag = true;
        }

        /// <summary>
		/// handling of tags button event:
		/// show selection form for exif tags
		/// </summary>

		private void buttonTags_Click(object sender, RoutedEventArgs e)
        {
            var lstTags = new List<string>();

            // The tag list needs at least one loaded file to read from.
            if (listBoxFiles.Items.Count == 0)
            {
                MessageBox.Show("Please load an image to read the tags!", "Diversity Image Inspector");
                return;
            }
            // Only the first file is read: the loop breaks after the dialog, so the offered tags
            // come from that file.
            foreach (ListBoxItem listboxItem in this.listBoxFiles.Items)
            {
                var path = listboxItem.Content as string;
                listboxItem.Foreground = Brushes.Red;
                DoEvents();
                this.m_ExifToolArgs = "\"" + path + "\"";

                var strExifData = this.ReadExifData();
                var strExifDataLines = strExifData.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
                lstTags.Clear();
                foreach (var strExifDataLine in strExifDataLines)
                {
                    lstTags.Add(strExifDataLine);
                }
                listboxItem.Foreground = Brushes.Blue;
                DoEvents();

                // SelectExifTags receives every output line of that file as it was printed.
                var SelectExifTagWindow = new SelectExifTags(lstTags);
                SelectExifTagWindow.ShowDialog();
                break;
            }
        }

        /// <summary>
		/// handling of clear files button event:
		/// clear file list box
		/// </summary>

		private void buttonClearFiles_Click(object sender, RoutedEventArgs e)
        {
            this.listBoxFiles.Items.Clear();
        }

        /// <summary>
		/// handling of clear results button event:
		/// clear result text block
		/// </summary>

		private void buttonClearResults_Click(object sender, RoutedEventArgs e)
        {
            this.textBlockBarcode.Text = string.Empty;
        }

        /// <summary>
		/// handling of QR code checkbox event:
		/// read and decode QR code on original images
		/// </summary>

		private void checkBoxQRcode_Checked(object sender, RoutedEventArgs e)
        {
            this.m_CheckBoxQRcode = true;
        }

        /// <summary>
		/// handling of QR code checkbox event:
		/// do not read and decode QR code on original images
		/// </summary>

		private void checkBoxQRcode_Unchecked(object sender, RoutedEventArgs e)
        {
            this.m_CheckBoxQRcode = false;
        }

        /// <summary>
		/// handling of checkbox to create a new barcode event:
		/// create a new barcode if loaded barcode is false
		/// </summary>

		private void checkBoxQRcodeCreate_Checked(object sender, RoutedEventArgs e)
        {
            this.m_CheckBoxQRcodeCreate = true;
        }

        /// <summary>
		/// handling of checkbox to create a new barcode event:
		/// abort if input barcode is false
		/// </summary>

		private void checkBoxQRcodeCreate_Unchecked(object sender, RoutedEventArgs e)
        {
            this.m_CheckBoxQRcodeCreate = false;
        }

        /// <summary>
		/// handling of rename checkbox event:
		/// rename original images with accession number
		/// </summary>

		private void checkBoxRename_Checked(object sender, RoutedEventArgs e)
        {
            // The assignment chain enables the accession box and sets the flag in one step.
            m_CheckBoxRename = this.textBoxAccessionNumber.IsEnabled = true;
        }

        /// <summary>
		/// handling of check box rename event:
		/// do not rename original images with accession number
		/// </summary>

		private void checkBoxRename_Unchecked(object sender, RoutedEventArgs e)
        {
            m_CheckBoxRename = this.textBoxAccessionNumber.IsEnabled = false;
        }

        /// <summary>
		/// handling of text box accession number event:
		/// - save changed text
		/// - determine digits at end of accession number to increment 
		///   with loop processing
		/// </summary>

		private void textBoxAccessionNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.m_TextBoxAccessionNumber = this.textBoxAccessionNumber.Text;
            // Reset first, so text without trailing digits leaves running numbering off.
            this.m_AccessionNumberIndexStart = -1;
            this.m_AccessionNumberIndexLength = 0;
            // Counts ASCII digits from the end and stops at the first non-digit.
            for (int i = this.m_TextBoxAccessionNumber.Length -1;
                i >= 0 
                && m_TextBoxAccessionNumber[i] >= '0'
                && m_TextBoxAccessionNumber[i] <= '9';
                i--)
            {
                this.m_AccessionNumberIndexLength++;
            }
            if (m_AccessionNumberIndexLength > 0)
            {
				// At most 8 digits are taken, so the value fits Int32: X1234567890 yields
				// 34567890.
				if (m_AccessionNumberIndexLength > 8)
				{
                    m_AccessionNumberIndexLength = 8;
                }
                string numberString = this.m_TextBoxAccessionNumber.Substring(this.m_TextBoxAccessionNumber.Length - this.m_AccessionNumberIndexLength);
                // ABC0042 gives a start of 42 and a length of 4.
                this.m_AccessionNumberIndexStart = Convert.ToInt32(numberString);
            }
        }

        #region Help System

        public void SetHelpImageInspector(DependencyObject d, String keyword)
        {
            // Registers the help file and keyword for the element, used through HelpProvider.
            HelpProvider.Help.SetFilename(d, @"DiversityImageInspector.chm");
            HelpProvider.Help.SetKeyword(d, keyword);
        }

        private void HelpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is disabled only while a help process started here is still running; a null
            // process, as after a start that returned no process, enables it.
            if (this.m_HelpProcess == null || this.m_HelpProcess.HasExited)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The .chm file is opened through its shell association; a failed start is ignored
                // and m_HelpProcess keeps its previous value.
                this.m_HelpProcess = System.Diagnostics.Process.Start(this.m_HelpFile);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #endregion

        #region helper functions

        /// <summary>
        /// read configuration file with tags for additional exiftools output
        /// </summary>
        private bool ReadConfigFile(string path)
        {
            // Returns false when the file cannot be opened or read, leaving m_ExifTags unchanged.
            var returnValue = true;
            try
            {
                using (TextReader txtReader = new StreamReader(path))
                {
                    string text = txtReader.ReadToEnd();
                    // One tag per CR LF line, with empty lines dropped.
                    this.m_ExifTags = text.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch(Exception )
            {
                returnValue = false;
            }

            return returnValue;
        }

		private string ReadBarcodeFromImage()
        {
            string strRet = string.Empty;
            try
            {
                #region parameters

                // No shell and no window; standard output is redirected so the decoded text can be
                // read.
                var psi = new System.Diagnostics.ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.FileName = this.m_ZBarImg;
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                psi.Arguments = this.m_ZBarArgs;


                #endregion
                #region process

                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi))
                {
                    // Waits up to MaxMSecWaitForProcess, then reads whatever the tool has written
                    // until its output closes.
                    process.WaitForExit(MaxMSecWaitForProcess);
                    using (System.IO.StreamReader reader = process.StandardOutput)
                    {
                        strRet = reader.ReadToEnd();
                    }
                }

                #endregion
            }
            catch (Exception exc)
            {
                // A failure shows the message and returns an empty string, which the scan treats
                // as no code found.
                MessageBox.Show("ERROR - " + exc.Message);
            }

            return strRet;
        }


        private string ReadExifData()
        {
            var strRet = string.Empty;
            try
            {
                #region parameters

                var psi = new System.Diagnostics.ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                psi.FileName = this.m_ExifTool;
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                psi.Arguments = this.m_ExifToolArgs;


                #endregion
                #region process

                using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi))
                {
                    process.WaitForExit(MaxMSecWaitForProcess);
                    using (System.IO.StreamReader reader = process.StandardOutput)
                    {
                        strRet = reader.ReadToEnd();
                    }
                }

                #endregion
            }
            catch (Exception exc)
            {
                // A failure returns the exception message instead of showing it; buttonScan_Click
                // then matches that text against the tags like tool output.
                return exc.Message;
            }
            return strRet;
        }

		/// <summary>
		/// Builds a table whose columns are the distinct names in first-seen order. Each time the
		/// first name reappears, a new row starts, so two blocks that begin with Import File Name
		/// give a header row and two data rows. Each line must be at least 34 characters long.
		/// </summary>
		private List<string[]> GetTabSepRows(string text)
        {
            var textLines = text.Split(lineSeparators, StringSplitOptions.RemoveEmptyEntries);
            var headers = new List<string>();
            foreach (var textLine in textLines)
            {
                // Characters 0 to 31 hold the padded name, as StrTagTemplate lays it out.
                string head = textLine.Substring(0, 32);
                head = head.TrimEnd(this.spaceChars);
                if (!headers.Contains(head))
                    headers.Add(head);
            }
            int nrCols = headers.Count;
            if (nrCols == 0 )
            {

                // Empty text has no columns, and the caller skips the table file.
                return null;
            }
            var lstRet = new List<string[]>();

            var headLine = new string[nrCols];
            int pos = 0;
            foreach (var head in headers)
            {
                headLine[pos++] = head;
            }
            lstRet.Add(headLine);

            // Row being filled; values are placed by matching the name against the header row.
            var line = new string[nrCols];
            string head0 = headLine[0];
            bool first = true;
            foreach (var textLine in textLines)
            {
                var head = textLine.Substring(0, 32);
                head = head.TrimEnd(this.spaceChars);
                // The value starts after the 34-character template, past the colon and the space.
                var value = textLine.Substring(StrTagTemplate.Length);
                // The first name marks the start of a block and closes the previous row; the very
                // first line has no row to close.
                if (!first && head == head0)
                {
                    lstRet.Add(line);
                   line = new string[nrCols];
                }
                first = false;
                for (int p = 0; p < nrCols; p++)
                {
                    // When a name appears twice in one block, such as two matches of one tag, the
                    // later value overwrites the earlier one.
                    if (head == headLine[p])
                    {
                        line[p] = value;
                        break;
                    }
                }
                    
            }
            // The last block has no following first name, so its row is added here.
            lstRet.Add(line);
            return lstRet;
        }

        /// <summary>
        /// Rename the original imported image file with the scanned BLANK ID
        /// </summary>
        /// <returns>the new file name, or an empty string if the file was not renamed</returns>
        private string RenameOriginalFile(string path, string strBarcode)
        {
            string strRet = string.Empty;
            string newPath = string.Empty;

            #region rename original image file with BLANK ID

            // Splits at the last backslash: C:\img\a.jpg with ABC0042 gives ABC0042_a.jpg and
            // C:\img\ABC0042_a.jpg. Without a backslash newPath stays empty, GetFullPath throws,
            // and the file keeps its name.
            int index = path.LastIndexOf('\\');
            if (index >= 0)
            {
                strRet = strBarcode 
                    + StrUnderline
                    + path.Substring(index + 1);

                newPath = path.Substring(0, index + 1)
                    + strBarcode 
                    + StrUnderline 
                    + path.Substring(index + 1);
            }
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(path);
                var sourceFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
                var targetFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(newPath));
                // A unit code with path parts such as ..\ would point to another folder; the
                // comparison rejects that and reports it as an error.
                if (!string.Equals(sourceFolder, targetFolder, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Invalid file name: " + strRet);
                }
                // File.Move throws when the target already exists; the catch then returns an empty
                // name.
                System.IO.File.Move(path, newPath);
            }
            catch (Exception exc)
            {
                strRet = string.Empty;
                MessageBox.Show("ERROR - " + exc.Message);
            }

            #endregion
            return strRet;
        }

        /// <summary>
        /// Create a new UUID
        /// </summary>
        private string GetNewGUID()
        {
            // The default hyphenated format starts with 8 hex digits, which is the part
            // buttonScan_Click takes.
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Check if Hexadecimal number
        /// </summary>
        /// <returns>Returns true only if input is a hexadecimal number</returns>

        private bool IsHexNumber(string input)
        {
            
            try
            {
                // Base-16 parsing throws on any non-hex character, so for the 8-character inputs
                // from buttonScan_Click any 8 hex digits pass.
                Convert.ToInt32(input, 16);
               
            }
            catch
            {
                return false;
            }

            return true;
        }

        private Image GetImageFromFile(string fileName)
        {
            // The icon is looked up by a relative URI, not by an absolute file path.
            var originalImage = new BitmapImage(new Uri(fileName, UriKind.Relative));

            return new Image { Source = originalImage, Stretch = Stretch.Uniform };
        }

        /// <summary>
        /// Convert input string (deg min sec N/S/E/W) to coordinate in decimal notation
        /// </summary>
        /// <returns>coordinate in decimal notation</returns>
        private double ConvertCoordinateToDecimal(string line)
        {
            var retValue = ConvertError;
            var deg = 0.0;
            var min = 0.0;
            var sec = 0.0;
            var sign = 1;
            try
            {
                // A plain number such as 52.51 or 52,51 is returned at once, with a comma read as
                // the decimal point and no hemisphere sign; buttonScan_Click checks the range.
                retValue = Convert.ToDouble(line.Replace(',','.'), CultureInfo.InvariantCulture);
                return retValue;
            }
            catch
            { }
            // Only part counts of 2, 3 or 4 are a coordinate. Any other count, such as the single
            // word of a reference tag ("North"), returns ConvertError.
            var lineParts = line.Split(this.coordinateSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (lineParts.Length < 2 || lineParts.Length > 4)
            {
                return retValue;
            }
            try
            {
                // 52 deg 30' 36.00" S gives 52 + 30/60 + 36/3600 = 52.51, made negative by the S.
                if (lineParts.Length == 4)
                {
                    deg = Convert.ToDouble(lineParts[0], CultureInfo.InvariantCulture);
                    min = Convert.ToDouble(lineParts[1], CultureInfo.InvariantCulture);
                    sec = Convert.ToDouble(lineParts[2], CultureInfo.InvariantCulture);
                    if (lineParts[3].StartsWith("S") || lineParts[3].StartsWith("W"))
                    {
                        sign = -1;
                    }
                }
            }
            catch
            {
                return retValue;
            }
            try
            {
                if (lineParts.Length == 3)
                {
                    deg = Convert.ToDouble(lineParts[0], CultureInfo.InvariantCulture);
                    min = Convert.ToDouble(lineParts[1], CultureInfo.InvariantCulture);
                    // With a letter, 52 deg 30.6' N gives 52 + 30.6/60 = 52.51, and sec stays 0
                    // because TryParse fails on the letter.
                    if (lineParts[2].StartsWith("S") || lineParts[2].StartsWith("W"))
                    {
                        sign = -1;
                    }
                    // Without a hemisphere letter, as the plain EXIF GPS tag prints it, the third
                    // part is the seconds.
                    double.TryParse(lineParts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out sec);
                }
            }
            catch
            {
                return retValue;
            }
            try
            {
                if (lineParts.Length == 2)
                {
                    // Degrees with a letter only: 52.51 W gives -52.51.
                    deg = Convert.ToDouble(lineParts[0], CultureInfo.InvariantCulture);
                    if (lineParts[1].StartsWith("S") || lineParts[1].StartsWith("W"))
                    {
                        sign = -1;
                    }
                }
            }
            catch
            {
                return retValue;
            }
            // Each part that was not given stays 0, so the sum works for two, three and four parts
            // alike.
            retValue = (deg + (min / 60.0) + (sec / 3600.0)) * sign;
            return retValue;
        }

        /// <summary>
		/// allow interface updates by DoEvents
		/// </summary>
		private void DoEvents()
        {
            try
            {
                // Running an empty delegate at Background priority blocks until higher-priority
                // work, such as rendering and input like the Stop click, has been handled.
                this.Dispatcher.Invoke(DispatcherPriority.Background,
                    new Action(delegate {; }));
            }
            catch (Exception exc)
            {
                MessageBox.Show("ERROR - " + exc.Message);
            }
        }

        #region setting related functions

        /// <summary>
		/// Get UI elements from stored settings
		/// </summary>
		private void ReadSettings()
        {
            // Assigning IsChecked raises the Checked or Unchecked handlers, which set the same
            // flags again.
            this.checkBoxQRcode.IsChecked = this.m_CheckBoxQRcode = DiversityImageInspector.Properties.Settings.Default.CheckBoxQRcode;
            this.checkBoxQRcodeCreate.IsChecked = this.m_CheckBoxQRcodeCreate = DiversityImageInspector.Properties.Settings.Default.CheckBoxQRcodeCreate;
            this.checkBoxRename.IsChecked = this.m_CheckBoxRename = DiversityImageInspector.Properties.Settings.Default.CheckBoxRename;
            // The accession box is editable only when renaming is on, matching
            // checkBoxRename_Checked.
            this.textBoxAccessionNumber.IsEnabled = this.m_CheckBoxRename;
            this.textBoxAccessionNumber.Text = this.m_TextBoxAccessionNumber = DiversityImageInspector.Properties.Settings.Default.TextBoxAccessionNumber;
        }

        /// <summary>
		/// Save UI information to memory for retrieval during future calls
		/// </summary>
		private void SaveSettings()
        {
            // Stores the fields rather than the controls; the handlers keep both in step.
            DiversityImageInspector.Properties.Settings.Default.CheckBoxQRcode = this.m_CheckBoxQRcode;
            DiversityImageInspector.Properties.Settings.Default.CheckBoxQRcodeCreate = this.m_CheckBoxQRcodeCreate;
            DiversityImageInspector.Properties.Settings.Default.CheckBoxRename = this.m_CheckBoxRename;
            DiversityImageInspector.Properties.Settings.Default.TextBoxAccessionNumber = this.m_TextBoxAccessionNumber;

            // Writes the user-scoped settings, which ReadSettings loads at the next start.
            DiversityImageInspector.Properties.Settings.Default.Save();
        }

        #endregion

        #endregion
    }
}
