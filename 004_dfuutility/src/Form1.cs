namespace dfu_utility {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class Form1 {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Form1() {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new System.Resources.ResourceManager("dfu_utility.Form1", typeof(Form1).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static bool continueButton_AutoSize {
            get {
                return (bool)(ResourceManager.GetObject("continueButton.AutoSize", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode continueButton_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("continueButton.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point continueButton_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("continueButton.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size continueButton_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("continueButton.Size", resourceCulture));
            }
        }

        public static int continueButton_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("continueButton.TabIndex", resourceCulture));
            }
        }

        public static string continueButton_Text {
            get {
                return ResourceManager.GetString("continueButton.Text", resourceCulture);
            }
        }

        public static bool descriptionLabel_AutoSize {
            get {
                return (bool)(ResourceManager.GetObject("descriptionLabel.AutoSize", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode descriptionLabel_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("descriptionLabel.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point descriptionLabel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("descriptionLabel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size descriptionLabel_MaximumSize {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("descriptionLabel.MaximumSize", resourceCulture));
            }
        }

        public static System.Drawing.Size descriptionLabel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("descriptionLabel.Size", resourceCulture));
            }
        }

        public static int descriptionLabel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("descriptionLabel.TabIndex", resourceCulture));
            }
        }

        public static string descriptionLabel_Text {
            get {
                return ResourceManager.GetString("descriptionLabel.Text", resourceCulture);
            }
        }

        public static System.Windows.Forms.ImeMode dfuContinueButton_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuContinueButton.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuContinueButton_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuContinueButton.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuContinueButton_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuContinueButton.Size", resourceCulture));
            }
        }

        public static int dfuContinueButton_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuContinueButton.TabIndex", resourceCulture));
            }
        }

        public static string dfuContinueButton_Text {
            get {
                return ResourceManager.GetString("dfuContinueButton.Text", resourceCulture);
            }
        }

        public static System.Windows.Forms.ImeMode dfuDescriptionLabel_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuDescriptionLabel.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuDescriptionLabel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuDescriptionLabel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuDescriptionLabel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuDescriptionLabel.Size", resourceCulture));
            }
        }

        public static int dfuDescriptionLabel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuDescriptionLabel.TabIndex", resourceCulture));
            }
        }

        public static string dfuDescriptionLabel_Text {
            get {
                return ResourceManager.GetString("dfuDescriptionLabel.Text", resourceCulture);
            }
        }

        public static bool dfuInstructionLabel_AutoSize {
            get {
                return (bool)(ResourceManager.GetObject("dfuInstructionLabel.AutoSize", resourceCulture));
            }
        }

        public static System.Drawing.Font dfuInstructionLabel_Font {
            get {
                return (System.Drawing.Font)(ResourceManager.GetObject("dfuInstructionLabel.Font", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode dfuInstructionLabel_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuInstructionLabel.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuInstructionLabel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuInstructionLabel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuInstructionLabel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuInstructionLabel.Size", resourceCulture));
            }
        }

        public static int dfuInstructionLabel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuInstructionLabel.TabIndex", resourceCulture));
            }
        }

        public static string dfuInstructionLabel_Text {
            get {
                return ResourceManager.GetString("dfuInstructionLabel.Text", resourceCulture);
            }
        }

        public static System.Drawing.Point dfuNotesTextBox_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuNotesTextBox.Location", resourceCulture));
            }
        }

        public static bool dfuNotesTextBox_Multiline {
            get {
                return (bool)(ResourceManager.GetObject("dfuNotesTextBox.Multiline", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuNotesTextBox_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuNotesTextBox.Size", resourceCulture));
            }
        }

        public static int dfuNotesTextBox_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuNotesTextBox.TabIndex", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode dfuNoticeLabel_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuNoticeLabel.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuNoticeLabel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuNoticeLabel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuNoticeLabel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuNoticeLabel.Size", resourceCulture));
            }
        }

        public static int dfuNoticeLabel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuNoticeLabel.TabIndex", resourceCulture));
            }
        }

        public static string dfuNoticeLabel_Text {
            get {
                return ResourceManager.GetString("dfuNoticeLabel.Text", resourceCulture);
            }
        }

        public static System.Drawing.Point dfuPanel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuPanel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuPanel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuPanel.Size", resourceCulture));
            }
        }

        public static int dfuPanel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuPanel.TabIndex", resourceCulture));
            }
        }

        public static bool dfuPanel_Visible {
            get {
                return (bool)(ResourceManager.GetObject("dfuPanel.Visible", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode dfuProgressBar_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuProgressBar.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuProgressBar_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuProgressBar.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuProgressBar_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuProgressBar.Size", resourceCulture));
            }
        }

        public static int dfuProgressBar_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuProgressBar.TabIndex", resourceCulture));
            }
        }

        public static bool dfuProgressBar_Visible {
            get {
                return (bool)(ResourceManager.GetObject("dfuProgressBar.Visible", resourceCulture));
            }
        }

        public static bool dfuReleaseNotesLabel_AutoSize {
            get {
                return (bool)(ResourceManager.GetObject("dfuReleaseNotesLabel.AutoSize", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode dfuReleaseNotesLabel_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("dfuReleaseNotesLabel.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Point dfuReleaseNotesLabel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("dfuReleaseNotesLabel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size dfuReleaseNotesLabel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("dfuReleaseNotesLabel.Size", resourceCulture));
            }
        }

        public static int dfuReleaseNotesLabel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("dfuReleaseNotesLabel.TabIndex", resourceCulture));
            }
        }

        public static string dfuReleaseNotesLabel_Text {
            get {
                return ResourceManager.GetString("dfuReleaseNotesLabel.Text", resourceCulture);
            }
        }

        public static System.Windows.Forms.AnchorStyles headsetImage_Anchor {
            get {
                return (System.Windows.Forms.AnchorStyles)(ResourceManager.GetObject("headsetImage.Anchor", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode headsetImage_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("headsetImage.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Bitmap headsetImage_InitialImage {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("headsetImage.InitialImage", resourceCulture)));
            }
        }

        public static System.Drawing.Point headsetImage_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("headsetImage.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size headsetImage_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("headsetImage.Size", resourceCulture));
            }
        }

        public static System.Windows.Forms.PictureBoxSizeMode headsetImage_SizeMode {
            get {
                return (System.Windows.Forms.PictureBoxSizeMode)(ResourceManager.GetObject("headsetImage.SizeMode", resourceCulture));
            }
        }

        public static int headsetImage_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("headsetImage.TabIndex", resourceCulture));
            }
        }

        public static System.Windows.Forms.ImeMode headsetImgSmall_ImeMode {
            get {
                return (System.Windows.Forms.ImeMode)(ResourceManager.GetObject("headsetImgSmall.ImeMode", resourceCulture));
            }
        }

        public static System.Drawing.Bitmap headsetImgSmall_InitialImage {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("headsetImgSmall.InitialImage", resourceCulture)));
            }
        }

        public static System.Drawing.Point headsetImgSmall_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("headsetImgSmall.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size headsetImgSmall_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("headsetImgSmall.Size", resourceCulture));
            }
        }

        public static System.Windows.Forms.PictureBoxSizeMode headsetImgSmall_SizeMode {
            get {
                return (System.Windows.Forms.PictureBoxSizeMode)(ResourceManager.GetObject("headsetImgSmall.SizeMode", resourceCulture));
            }
        }

        public static int headsetImgSmall_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("headsetImgSmall.TabIndex", resourceCulture));
            }
        }

        public static System.Drawing.Point setupPanel_Location {
            get {
                return (System.Drawing.Point)(ResourceManager.GetObject("setupPanel.Location", resourceCulture));
            }
        }

        public static System.Drawing.Size setupPanel_Size {
            get {
                return (System.Drawing.Size)(ResourceManager.GetObject("setupPanel.Size", resourceCulture));
            }
        }

        public static int setupPanel_TabIndex {
            get {
                return (int)(ResourceManager.GetObject("setupPanel.TabIndex", resourceCulture));
            }
        }
    }
}
