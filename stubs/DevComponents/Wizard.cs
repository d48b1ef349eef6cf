// Stand-in for the outside DevComponents DotNetBar library: its wizard, pages and page-change
// events, with only the members that the activation wizard (009) calls. The wizard shows one page
// at a time above Back, Next, Finish and Cancel buttons and raises its events in this order:
// a button's own event first, then, for Back and Next, WizardPageChanging (which may cancel or
// redirect the change) and WizardPageChanged. Setting SelectedPage raises the last two as well.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eWizardButtonState { Auto, True, False }

    public enum eWizardStyle { Default, Office2007 }

    public enum eWizardTitleImageAlignment { Left, Right }

    public delegate void WizardCancelPageChangeEventHandler(object sender, WizardCancelPageChangeEventArgs e);

    public delegate void WizardPageChangeEventHandler(object sender, WizardPageChangeEventArgs e);

    public class WizardPageChangeEventArgs : EventArgs
    {
        public WizardPageChangeEventArgs(WizardPage oldPage, WizardPage newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }

        public WizardPage OldPage { get; private set; }

        public WizardPage NewPage { get; protected set; }
    }

    public class WizardCancelPageChangeEventArgs : WizardPageChangeEventArgs
    {
        public WizardCancelPageChangeEventArgs(WizardPage oldPage, WizardPage newPage)
            : base(oldPage, newPage)
        {
        }

        public new WizardPage NewPage
        {
            get { return base.NewPage; }
            set { base.NewPage = value; }
        }

        public bool Cancel { get; set; }
    }

    public class WizardPage : Panel
    {
        private eWizardButtonState backEnabled, backVisible, cancelEnabled, cancelVisible, nextEnabled, nextVisible, finishEnabled;

        public WizardPage()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Style = new ElementStyle();
            StyleMouseDown = new ElementStyle();
            StyleMouseOver = new ElementStyle();
        }

        public bool AntiAlias { get; set; }
        /// <summary>
        /// Changes nothing here; DotNetBar shows its header only on interior pages.
        /// </summary>
        public bool InteriorPage { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; private set; }
        public ElementStyle StyleMouseDown { get; private set; }
        public ElementStyle StyleMouseOver { get; private set; }

        public eWizardButtonState BackButtonEnabled { get { return backEnabled; } set { backEnabled = value; Changed(); } }
        public eWizardButtonState BackButtonVisible { get { return backVisible; } set { backVisible = value; Changed(); } }
        public eWizardButtonState CancelButtonEnabled { get { return cancelEnabled; } set { cancelEnabled = value; Changed(); } }
        public eWizardButtonState CancelButtonVisible { get { return cancelVisible; } set { cancelVisible = value; Changed(); } }
        public eWizardButtonState NextButtonEnabled { get { return nextEnabled; } set { nextEnabled = value; Changed(); } }
        public eWizardButtonState NextButtonVisible { get { return nextVisible; } set { nextVisible = value; Changed(); } }
        public eWizardButtonState FinishButtonEnabled { get { return finishEnabled; } set { finishEnabled = value; Changed(); } }

        private void Changed()
        {
            Wizard wizard = Parent as Wizard;
            if (wizard != null)
                wizard.UpdateButtons();
        }
    }

    public class WizardPageCollection : List<WizardPage>
    {
        private readonly Wizard wizard;

        internal WizardPageCollection(Wizard wizard)
        {
            this.wizard = wizard;
        }

        /// <summary>Adds the pages to the wizard; the first page added is shown.</summary>
        public new void AddRange(IEnumerable<WizardPage> pages)
        {
            foreach (WizardPage page in pages)
            {
                Add(page);
                page.Dock = DockStyle.Fill;
                page.Visible = false;
                wizard.Controls.Add(page);
                page.BringToFront();
            }
            wizard.ShowFirstPage();
        }
    }

    public class Wizard : Control
    {
        private readonly Panel footer = new Panel { Dock = DockStyle.Bottom, Height = 40 };
        private readonly ButtonX backButton = new ButtonX { Text = "< Back" };
        private readonly ButtonX nextButton = new ButtonX { Text = "Next >" };
        private readonly ButtonX finishButton = new ButtonX { Text = "Finish" };
        private readonly ButtonX cancelButton = new ButtonX { Text = "Cancel" };
        private WizardPage selectedPage;

        public Wizard()
        {
            WizardPages = new WizardPageCollection(this);
            HeaderStyle = new ElementStyle();
            FooterStyle = new ElementStyle();
            ButtonX[] buttons = { cancelButton, finishButton, nextButton, backButton };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
                footer.Controls.Add(buttons[i]);
            }
            footer.Resize += delegate { LayoutButtons(); };
            backButton.Click += delegate { OnButton(BackButtonClick, -1); };
            nextButton.Click += delegate { OnButton(NextButtonClick, 1); };
            finishButton.Click += delegate { OnButton(FinishButtonClick, 0); };
            cancelButton.Click += delegate { OnButton(CancelButtonClick, 0); };
            Controls.Add(footer);
        }

        public event CancelEventHandler BackButtonClick;
        public event CancelEventHandler NextButtonClick;
        public event CancelEventHandler FinishButtonClick;
        public event CancelEventHandler CancelButtonClick;
        public event WizardCancelPageChangeEventHandler WizardPageChanging;
        public event WizardPageChangeEventHandler WizardPageChanged;

        public WizardPageCollection WizardPages { get; private set; }
        public ElementStyle HeaderStyle { get; private set; }
        public ElementStyle FooterStyle { get; private set; }
        /// <summary>
        /// Kept only: the buttons look the same whatever this holds.
        /// </summary>
        public eWizardStyle ButtonStyle { get; set; }
        public int FinishButtonTabIndex { get; set; }
        /// <summary>
        /// The header settings are kept, but this stub draws no header, so pages show no title or
        /// description, unlike DotNetBar's wizard, which draws one above the page.
        /// </summary>
        public Font HeaderCaptionFont { get; set; }
        public Font HeaderDescriptionFont { get; set; }
        public int HeaderDescriptionIndent { get; set; }
        public int HeaderTitleIndent { get; set; }
        public int HeaderHeight { get; set; }
        public bool HeaderDescriptionVisible { get; set; }
        /// <summary>
        /// This stub has no Help button, so this value changes nothing.
        /// </summary>
        public bool HelpButtonVisible { get; set; }
        public eWizardTitleImageAlignment HeaderImageAlignment { get; set; }

        /// <summary>The outside library's own licence key; the stand-in needs none and ignores it.</summary>
        public string LicenseKey { get; set; }

        public WizardPage SelectedPage
        {
            get { return selectedPage; }
            set { ChangePage(value); }
        }

        internal void ShowFirstPage()
        {
            if (selectedPage == null && WizardPages.Count > 0)
                Display(WizardPages[0]);
        }

        private void OnButton(CancelEventHandler handler, int step)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (handler != null)
                handler(this, e);
            int index = WizardPages.IndexOf(selectedPage) + step;
            if (!e.Cancel && step != 0 && index >= 0 && index < WizardPages.Count)
                ChangePage(WizardPages[index]);
        }

        private void ChangePage(WizardPage page)
        {
            WizardCancelPageChangeEventArgs e = new WizardCancelPageChangeEventArgs(selectedPage, page);
            if (WizardPageChanging != null)
                WizardPageChanging(this, e);
            if (e.Cancel || e.NewPage == null)
                return;
            WizardPage old = selectedPage;
            Display(e.NewPage);
            if (WizardPageChanged != null)
                WizardPageChanged(this, new WizardPageChangeEventArgs(old, e.NewPage));
        }

        private void Display(WizardPage page)
        {
            if (selectedPage != null)
                selectedPage.Visible = false;
            selectedPage = page;
            page.Visible = true;
            UpdateButtons();
        }

        /// <summary>Auto: Back on all but the first page, Next on all but the last, Finish on the last.</summary>
        internal void UpdateButtons()
        {
            WizardPage page = selectedPage;
            if (page == null)
                return;
            int index = WizardPages.IndexOf(page);
            bool last = index == WizardPages.Count - 1;
            backButton.Enabled = State(page.BackButtonEnabled, index > 0);
            backButton.Visible = State(page.BackButtonVisible, true);
            nextButton.Enabled = State(page.NextButtonEnabled, !last);
            nextButton.Visible = State(page.NextButtonVisible, true);
            finishButton.Enabled = State(page.FinishButtonEnabled, last);
            cancelButton.Enabled = State(page.CancelButtonEnabled, true);
            cancelButton.Visible = State(page.CancelButtonVisible, true);
        }

        private static bool State(eWizardButtonState state, bool auto)
        {
            return state == eWizardButtonState.Auto ? auto : state == eWizardButtonState.True;
        }

        private void LayoutButtons()
        {
            int x = footer.Width - 8;
            foreach (Control button in footer.Controls)
            {
                x -= button.Width + 6;
                button.Location = new Point(x, (footer.Height - button.Height) / 2);
            }
        }
    }
}
