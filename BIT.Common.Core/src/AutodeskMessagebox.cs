/*
 * Builds and runs a modal WPF message box. The constructor fills the title, header, text and icon,
 * then adds one button per requested result; clicking a button stores its result in _result and
 * closes the window. Show creates the window, blocks in ShowDialog until it closes, and returns
 * whatever _result holds then. GetLabel and GetIcon turn enum values into button text and an
 * image.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// The message box of the suite.
    /// </summary>
    public partial class AutodeskMessagebox
    {
        /// <summary>
        /// Alias names share their member's value, so Info is Information and Critical is Error; a
        /// switch case on one name matches both.
        /// </summary>
        public enum AutodeskMessageboxImages
        {
            None,
            Information,
            Info = Information,
            Question,
            Warning,
            Warn = Warning,
            Exclamation,
            Alert = Exclamation,
            Error,
            Critical = Error
        }

        /// <summary>
        /// None is the default for the default and cancel parameters of Show, so unless a caller
        /// passes one, no button reacts to Enter or Escape and closing the window returns None.
        /// </summary>
        public enum AutodeskMessageboxResults
        {
            None,
            OK,
            Ok = OK,
            Cancel,
            Close,
            Continue,
            Yes,
            No,
            Button1,
            Button2
        }

        private AutodeskMessageboxResults _result;

        private AutodeskMessagebox(string title, string header, string text, AutodeskMessageboxImages image, List<AutodeskMessageboxResults> buttons, AutodeskMessageboxResults defaultButton, AutodeskMessageboxResults cancelButton)
        {
            InitializeComponent();
            Title = title;
            TbHeader.Text = header;
            TbText.Text = text;
            ImgIcon.Source = GetIcon(image);
            // Closing the window without a button gives the cancel result.
            _result = cancelButton;

            // Only a null list falls back to a single OK; an empty list adds no buttons.
            foreach (var button in buttons ?? [AutodeskMessageboxResults.OK])
            {
                // For example Buttons [Yes, No] with default Yes and cancel No: Enter clicks Yes,
                // Escape clicks No, and both return through the click handler below.
                var control = new BitButton { Content = GetLabel(button), MinWidth = 75, Margin = new Thickness(5, 0, 0, 0), IsDefault = button == defaultButton, IsCancel = button == cancelButton };
                // Each iteration has its own button variable, so every handler stores the result
                // of the button it was made for.
                control.Click += (sender, e) =>
                {
                    _result = button;
                    Close();
                };
                SpButtons.Children.Add(control);
            }
        }

        /// <summary>
        /// Shows the message and waits for the user. Without buttons there is one OK button; Enter
        /// presses the default button, and Escape or closing the window gives the cancel result.
        /// </summary>
        public static AutodeskMessageboxResults Show(string Title, string Header, string Text = "", AutodeskMessageboxImages Image = AutodeskMessageboxImages.Information,
            List<AutodeskMessageboxResults> Buttons = null, AutodeskMessageboxResults DefaultButton = AutodeskMessageboxResults.None, AutodeskMessageboxResults CancelButton = AutodeskMessageboxResults.None)
        {
            var box = new AutodeskMessagebox(Title, Header, Text, Image, Buttons, DefaultButton, CancelButton);
            box.ShowDialog();
            return box._result;
        }

        private static string GetLabel(AutodeskMessageboxResults button)
        {
            switch (button)
            {
                // OK has a second name, so its text isn't left to ToString.
                case AutodeskMessageboxResults.OK:
                    return "OK";
                case AutodeskMessageboxResults.Yes:
                    return CommonResources.Label_Yes;
                case AutodeskMessageboxResults.No:
                    return CommonResources.Label_No;
                // The first two choices of a question about unsaved changes.
                case AutodeskMessageboxResults.Button1:
                    return "Save";
                case AutodeskMessageboxResults.Button2:
                    return "Don't save";
                default:
                    // Other results show their enum name, for example Cancel or Continue.
                    return button.ToString();
            }
        }

        private static ImageSource GetIcon(AutodeskMessageboxImages image)
        {
            Icon icon;
            switch (image)
            {
                case AutodeskMessageboxImages.Information:
                    icon = SystemIcons.Information;
                    break;
                case AutodeskMessageboxImages.Question:
                    icon = SystemIcons.Question;
                    break;
                case AutodeskMessageboxImages.Warning:
                case AutodeskMessageboxImages.Exclamation:
                    icon = SystemIcons.Warning;
                    break;
                case AutodeskMessageboxImages.Error:
                    icon = SystemIcons.Error;
                    break;
                default:
                    // None and any unlisted value leave the icon empty.
                    return null;
            }

            // Converts the system icon's Win32 handle to a WPF image; Int32Rect.Empty takes the
            // whole icon.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
