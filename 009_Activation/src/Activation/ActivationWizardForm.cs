/*
 * Defines the activation wizard dialog, which checks at construction whether the product is
 * already registered and, if so, hides the key entry and activation controls. The constructor
 * builds the designer controls, themes the wizard's buttons, labels and background to match the
 * DotNetBar style, and refreshes the wizard. The ActivationVisible property drives the check box
 * that shows the activated state. BeginServerActivation jumps straight to the license page and
 * fills in the stored key. Text helpers replace the default brand name with the current one
 * through a regular expression whose prefix comes from the embedded string table.
 */
using System;
using System.Reflection;
using System.Security;
using branolix.LicenseManager.ActivateProductOverTheWeb;
using System.Text.RegularExpressions;
using branolix.Common;
using System.Drawing;

namespace Activation
{
	internal partial class ActivationWizardForm : DevComponents.DotNetBar.Office2007Form
	{
		/// <summary>
		/// Backing field for ActivationVisible; it is written only through that property's setter.
		/// </summary>
		private bool isActivated;
		private branolix.LicenseManager.LicenseManager licenseManager;
		private ProductActivation productActivation;
		/// <summary>
		/// True only while BeginServerActivation switches the selected page and enables its Next
		/// button, then reset to false.
		/// </summary>
		private bool isNavigatingViaLink;
		private bool isActivating;
		private bool finished;
		private int retryCount;
		private branolix.LicenseManager.ActivationResult activationResult;
		private System.ComponentModel.IContainer components;
		private DevComponents.DotNetBar.Wizard wizard;
		private DevComponents.DotNetBar.WizardPage welcomePage;
		private DevComponents.DotNetBar.LabelX welcomeLabel;
		private DevComponents.DotNetBar.Controls.CheckBoxX exitOption;
		private DevComponents.DotNetBar.Controls.CheckBoxX activateOption;
		private DevComponents.DotNetBar.WizardPage entryKeyPage;
		private DevComponents.DotNetBar.LabelX infoHeaderLabel;
		private DevComponents.DotNetBar.LabelX infoFooterLabel;
		private DevComponents.DotNetBar.WizardPage productKeyPage;
		private System.Windows.Forms.PictureBox progressLogo;
		private DevComponents.DotNetBar.LabelX titleLabel;
		private DevComponents.DotNetBar.LabelX subtitleLabel;
		private DevComponents.DotNetBar.ButtonX checkButton;
		private DevComponents.DotNetBar.LabelX productKeyLabel;
		private DevComponents.DotNetBar.LabelX licenseTypeLabel;
		private DevComponents.DotNetBar.Controls.ProgressBarX activationProgress;
		private DevComponents.DotNetBar.WizardPage activationPage;
		private DevComponents.DotNetBar.LabelX completeTitleLabel;
		private DevComponents.DotNetBar.LabelX completeBodyLabel;
		private System.Windows.Forms.PictureBox completeLogo;
		private DevComponents.DotNetBar.WizardPage customerInfoPage;
		private DevComponents.DotNetBar.Controls.CheckBoxX manualEntryOption;
		private DevComponents.DotNetBar.Controls.CheckBoxX phoneOptionCheckBox;
		private DevComponents.DotNetBar.Controls.CheckBoxX emailOptionCheckBox;
		private DevComponents.DotNetBar.LabelX optionsTitleLabel;
		private DevComponents.DotNetBar.LabelX optionsHintLabel;
		private System.Windows.Forms.PictureBox errorPictureBox;
		private DevComponents.DotNetBar.LabelX keyLabel;
		private DevComponents.DotNetBar.LabelX companyLabel;
		private DevComponents.DotNetBar.LabelX emailLabel;
		private DevComponents.DotNetBar.LabelX nameLabel;
		private DevComponents.DotNetBar.Controls.TextBoxX productKeyBox2;
		private DevComponents.DotNetBar.Controls.TextBoxX companyBox;
		private DevComponents.DotNetBar.Controls.TextBoxX emailBox;
		private DevComponents.DotNetBar.Controls.TextBoxX firstKeyTextBox;
		private DevComponents.DotNetBar.WizardPage licensePage;
		private DevComponents.DotNetBar.Controls.TextBoxX keyEntryBox;
		private DevComponents.DotNetBar.Controls.CheckBoxX activateOnlineCheckBox;
		private DevComponents.DotNetBar.ButtonX nextButton;
		private DevComponents.DotNetBar.Controls.TextBoxX productKeyBox;
		private DevComponents.DotNetBar.LabelX serverLabel;
		private DevComponents.DotNetBar.LabelX proxyInfoLabel;
		private DevComponents.DotNetBar.Controls.CheckBoxX autoActivateCheckBox;
		private DevComponents.DotNetBar.Controls.CheckBoxX keyOption;
		private DevComponents.DotNetBar.LabelX offlineLabel;
		private DevComponents.DotNetBar.LabelX offlineHintLabel;
		private DevComponents.DotNetBar.LabelX footerLabel;
		private System.Windows.Forms.PictureBox footerLogo;
		private DevComponents.DotNetBar.ButtonX activateButton;
		private System.Windows.Forms.OpenFileDialog licenseFileDialog;
		private DevComponents.DotNetBar.WizardPage fileImportPage;
		private DevComponents.DotNetBar.Controls.TextBoxX licenseFileBox;
		private DevComponents.DotNetBar.LabelX fileHintLabel;
		private DevComponents.DotNetBar.Controls.CheckBoxX importCheckBox;
		private DevComponents.DotNetBar.WizardPage waitPage;
		private System.Windows.Forms.PictureBox progressPictureBox;
		private DevComponents.DotNetBar.ButtonX cancelButton;
		private DevComponents.DotNetBar.LabelX waitingLabel;
		private System.Windows.Forms.Timer elapsedTimer;
		private DevComponents.DotNetBar.LabelX statusLabel;
		private DevComponents.DotNetBar.LabelX statusMessageLabel;
		private DevComponents.DotNetBar.BalloonTip balloonTip;
		private DevComponents.DotNetBar.Controls.CheckBoxX activatedCheckBox;
		private System.Windows.Forms.Panel contentPanel;
		private DevComponents.DotNetBar.Controls.CheckBoxX registerOption;

		#region Konstruktoren
		/// <summary>
		/// Chains to the main constructor with enableActivation set to false.
		/// </summary>
		public ActivationWizardForm() : this(false)
		{
		}

		/// <summary>
		/// Field initializers run before the constructor body, so the true default of
		/// enableActivation below is replaced by the constructor argument.
		/// </summary>
		private bool isWizardShown = true;
		private bool enableActivation = true;
		private string activationKey = string.Empty;

		public ActivationWizardForm(bool enableActivation)
		{
			// Erforderlich für die Windows Form-Designerunterstützung
			InitializeComponent();
			licenseManager = branolix.LicenseManager.LicenseManager.Instance;
			branolix.Common.Gui.FormFont.SetGuiFont(this);
			this.enableActivation = enableActivation;

			ApplyWizardTheme();
			RefreshWizard();

			// When a registration already exists, the entry controls are hidden rather than
			// disabled, and the option text is replaced with a hint.
			if (UserActivation.AlreadyRegistered(licenseManager))
			{
				nextButton.Visible = false;
				keyEntryBox.Visible = false;
				activateButton.Visible = false;
				proxyInfoLabel.Visible = false;
				autoActivateCheckBox.Visible = false;
				activateOnlineCheckBox.Visible = false;
				keyOption.Text = ActivationTexts.AlreadyActivatedHint;
			}
		}
		#endregion Konstruktoren

		#region Protected methods
		/// <summary>
		/// Applies one blue button colour table and the default label colour, then picks the wizard
		/// background from the current global DotNetBar style.
		/// </summary>
		private void ApplyWizardTheme()
		{
			// Reflects over fields declared directly on the wizard's own runtime type, including
			// private ones, so inherited fields are not visited.
			FieldInfo[] fields = wizard.GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			DevComponents.DotNetBar.eButtonColor buttonColor = DevComponents.DotNetBar.eButtonColor.BlueWithBackground;
			Color labelColor = System.Windows.Forms.Control.DefaultForeColor;
			foreach (FieldInfo field in fields)
			{
				// Compares full type names, so only fields whose declared type is exactly ButtonX
				// match; fields typed as a subclass are skipped.
				if (field.FieldType.FullName == typeof(DevComponents.DotNetBar.ButtonX).FullName)
				{
					DevComponents.DotNetBar.ButtonX button = field.GetValue(wizard) as DevComponents.DotNetBar.ButtonX;
					button.ColorTable = buttonColor;
				}
			}

			// Walks only two levels: the wizard's direct children (its pages) and their direct
			// children; labels nested deeper inside panels keep their colour.
			foreach (System.Windows.Forms.Control page in wizard.Controls)
			{
				foreach (System.Windows.Forms.Control control in page.Controls)
				{
					if (control.GetType().FullName == typeof(DevComponents.DotNetBar.LabelX).FullName)
					{
						DevComponents.DotNetBar.LabelX label = control as DevComponents.DotNetBar.LabelX;
						label.ForeColor = labelColor;
					}
				}
			}

			wizard.ForeColor = SystemColors.ControlText;
			// Blue styles get a light blue background, ARGB (255, 205, 229, 253); black and glass
			// styles get ControlDark; silver, Metro and any other style fall back to Control.
			switch (DevComponents.DotNetBar.StyleManager.Style)
			{
				case DevComponents.DotNetBar.eStyle.Office2007Blue:
				case DevComponents.DotNetBar.eStyle.Office2010Blue:
				case DevComponents.DotNetBar.eStyle.Windows7Blue:
				case DevComponents.DotNetBar.eStyle.VisualStudio2010Blue:
					wizard.BackColor = Color.FromArgb(255, 205, 229, 253);
					break;
				case DevComponents.DotNetBar.eStyle.Office2007Black:
				case DevComponents.DotNetBar.eStyle.Office2007VistaGlass:
				case DevComponents.DotNetBar.eStyle.Office2010Black:
					wizard.BackColor = SystemColors.ControlDark;
					break;
				case DevComponents.DotNetBar.eStyle.Office2007Silver:
				case DevComponents.DotNetBar.eStyle.Office2010Silver:
				case DevComponents.DotNetBar.eStyle.Metro:
					wizard.BackColor = SystemColors.Control;
					break;
				default:
					wizard.BackColor = SystemColors.Control;
					break;
			}
		}
		#endregion Protected methods

		#region Properties
		/// <summary>
		/// The getter returns the stored flag; the setter also updates the check box's checked
		/// state, visibility, colour and font weight.
		/// </summary>
		internal bool ActivationVisible
		{
			get
			{
				return isActivated;
			}
			set
			{
				isActivated = value;
				// Reads back through the getter, which at this point returns the value just
				// stored.
				activatedCheckBox.Checked = ActivationVisible;
				// The check box is visible only when the value is true; both other branches hide
				// it, whatever the license manager's state.
				if (isActivated)
				{
					activatedCheckBox.Visible = true;
				}
				else if (licenseManager.State == branolix.LicenseManager.LicenseState.Activated)
				{
					activatedCheckBox.Visible = false;
				}
				else
				{
					activatedCheckBox.Visible = false;
				}

				if (activatedCheckBox.Checked)
				{
					activatedCheckBox.TextColor = Color.Green;
					// A new Font is built from the current one on every set, so repeated toggling
					// switches between bold and regular without accumulating styles.
					activatedCheckBox.Font = new System.Drawing.Font(activatedCheckBox.Font, FontStyle.Bold);
				}
				else
				{
					activatedCheckBox.TextColor = titleLabel.ForeColor;
					activatedCheckBox.Font = new System.Drawing.Font(activatedCheckBox.Font, FontStyle.Regular);
				}
			}
		}
		#endregion Properties

		#region Protected methods
		/// <summary>
		/// Removes every literal "%BRAND%" marker, so "%BRAND% Setup" becomes " Setup", keeping the
		/// leading space.
		/// </summary>
		private static string StripResourceMarkers(string text)
		{
			return text.Replace("%BRAND%", string.Empty);
		}
		/// <summary>
		/// Replaces the XML-escaped default brand name first, then the plain form. If a name
		/// contains characters such as '&amp;', the escaped occurrences are rewritten with the
		/// escaped new name before the plain pass runs.
		/// </summary>
		string NormalizeText(string _text)
		{
			_text = ReplaceMatches(_text, SecurityElement.Escape(Brand.DefaultName), SecurityElement.Escape(Brand.Name), RegexOptions.None);
			_text = ReplaceMatches(_text, Brand.DefaultName, Brand.Name, RegexOptions.None);
			return _text;
		}
		/// <summary>
		/// Prepends a prefix read from the embedded string table to matchPattern, which is not
		/// escaped, so both parts are read as one regular expression; replacementPattern follows
		/// Regex.Replace substitution rules, where '$' is special.
		/// </summary>
		public static string ReplaceMatches(string inputText, string matchPattern, string replacementPattern, RegexOptions options = RegexOptions.None)
		{
			string matchExpr = string.Concat(EmbeddedStringTable.ReadPrefixedString(3193), matchPattern);
			string replacedString = Regex.Replace(inputText, matchExpr, replacementPattern, options);
			return replacedString;
		}

		#endregion

		#region Privat methods
		/// <summary>
		/// Selects the license page directly instead of stepping through the earlier pages, enables
		/// its Next button and sets the footer to the re-activate title.
		/// </summary>
		internal void BeginServerActivation()
		{
			isNavigatingViaLink = true;
			wizard.SelectedPage = licensePage;
			licensePage.NextButtonEnabled = DevComponents.DotNetBar.eWizardButtonState.True;
			footerLabel.Text = Resources2.strTitleReActivate;
			isNavigatingViaLink = false;
			// The stored license key is copied into the key box only after the flag has been
			// reset, so this text change happens outside the navigation window.
			productKeyBox.Text = licenseManager.LicenseKey;
		}
		#endregion Privat methods
	}
}
