/*
 * Holds the pages in adding order and shows one at a time in a ContentControl above a
 * right-aligned button row, with m_nCurrent recording which one. Loaded shows the first enabled
 * page. Back and Next look for the nearest enabled page in their direction and ask the current
 * page's OnWizardBack or OnWizardNext. Only on true do they call ShowPage, which sets the title
 * and buttons before OnSetActive runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// A wizard dialog: the pages (IPropertyPage controls) are shown one at a time above the
    /// Back, Next, Finish and Cancel buttons. On each page shown, Back is enabled when an earlier
    /// page can be shown, Next when a later one can and Finish on the last one; the page's
    /// OnSetActive may then change them through EnablePrevButton, EnableNextButton and
    /// EnableFinishButton. Finish closes the dialog with DialogResult true, Cancel with false.
    /// </summary>
    public class PropertySheet : Window
    {
        private readonly List<IPropertyPage> m_lstPage = new List<IPropertyPage>();
        private readonly ContentControl m_ccPage = new ContentControl();
        private readonly Button m_btnPrev = new Button();
        private readonly Button m_btnNext = new Button();
        private readonly Button m_btnFinish = new Button();
        private readonly Button m_btnCancel = new Button();
        /// <summary>
        /// -1 until a page is shown; OnLoaded tests it so a later Loaded event does not return to
        /// the first page.
        /// </summary>
        private int m_nCurrent = -1;

        public PropertySheet()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            m_btnPrev.Content = "< _Back";
            m_btnNext.Content = "_Next >";
            m_btnFinish.Content = "_Finish";
            m_btnCancel.Content = "Cancel";
            // As the cancel button, it also answers Esc and ends ShowDialog with false.
            m_btnCancel.IsCancel = true;

            StackPanel spButtons = new StackPanel();
            spButtons.Orientation = Orientation.Horizontal;
            spButtons.HorizontalAlignment = HorizontalAlignment.Right;
            spButtons.Margin = new Thickness(8);
            foreach (Button btn in new Button[] { m_btnPrev, m_btnNext, m_btnFinish, m_btnCancel })
            {
                btn.MinWidth = 80;
                btn.Margin = new Thickness(4, 0, 0, 0);
                spButtons.Children.Add(btn);
            }
            m_btnPrev.Click += OnPrevClick;
            m_btnNext.Click += OnNextClick;
            m_btnFinish.Click += OnFinishClick;

            DockPanel dock = new DockPanel();
            DockPanel.SetDock(spButtons, Dock.Bottom);
            dock.Children.Add(spButtons);
            // Added last, the page fills the space the docked buttons leave.
            dock.Children.Add(m_ccPage);
            Content = dock;

            Loaded += OnLoaded;
        }

        /// <summary>Adds a page (a control implementing IPropertyPage) after the others.</summary>
        public void Add(IPropertyPage page)
        {
            // Set before the page is ever shown, so OnSetActive can call the Enable methods
            // through it.
            page.ParentSheet = this;
            m_lstPage.Add(page);
        }

        public void EnablePrevButton(bool bEnable)
        {
            m_btnPrev.IsEnabled = bEnable;
        }

        public void EnableNextButton(bool bEnable)
        {
            m_btnNext.IsEnabled = bEnable;
        }

        public void EnableFinishButton(bool bEnable)
        {
            m_btnFinish.IsEnabled = bEnable;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // When no page is enabled, nothing is shown and m_nCurrent stays -1.
            if (m_nCurrent < 0)
            {
                int nFirst = FindEnabledPage(0, 1);
                if (nFirst >= 0)
                {
                    ShowPage(nFirst);
                }
            }
        }

        private void OnPrevClick(object sender, RoutedEventArgs e)
        {
            int nPrev = FindEnabledPage(m_nCurrent - 1, -1);
            // The target is found first; when there is none, the page's OnWizardBack is not asked.
            // The same order holds for Next.
            if (nPrev >= 0 && m_lstPage[m_nCurrent].OnWizardBack())
            {
                ShowPage(nPrev);
            }
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            int nNext = FindEnabledPage(m_nCurrent + 1, 1);
            if (nNext >= 0 && m_lstPage[m_nCurrent].OnWizardNext())
            {
                ShowPage(nNext);
            }
        }

        private void OnFinishClick(object sender, RoutedEventArgs e)
        {
            // Keeps Finish from indexing the list before any page is shown.
            if (m_nCurrent >= 0 && m_lstPage[m_nCurrent].OnWizardFinish())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Walks from nFrom in steps of nStep (1 or -1) and returns the first enabled index, or -1
        /// on running off either end; an nFrom of -1 or Count returns -1 at once. With pages 0 to 3
        /// and page 2 disabled, Next from page 1 starts at 2 and returns 3.
        /// </summary>
        private int FindEnabledPage(int nFrom, int nStep)
        {
            for (int i = nFrom; i >= 0 && i < m_lstPage.Count; i += nStep)
            {
                if (m_lstPage[i].IsPageEnabled())
                {
                    return i;
                }
            }
            return -1;
        }

        private void ShowPage(int nPage)
        {
            m_nCurrent = nPage;
            IPropertyPage page = m_lstPage[nPage];
            m_ccPage.Content = page;
            Title = page.SheetTitle;
            // Buttons follow IsPageEnabled at the moment of showing. Next and Finish exclude each
            // other by default, and a page enabled or disabled later counts only on the next show.
            EnablePrevButton(FindEnabledPage(nPage - 1, -1) >= 0);
            EnableNextButton(FindEnabledPage(nPage + 1, 1) >= 0);
            EnableFinishButton(FindEnabledPage(nPage + 1, 1) < 0);
            // Called last so that the page's own Enable calls override the defaults set above.
            page.OnSetActive();
        }
    }
}
