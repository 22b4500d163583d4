using System;

namespace MELDARIA.WPFHelper
{
    /// <summary>
    /// A page of a PropertySheet wizard. The sheet sets ParentSheet when it adds the page, shows
    /// SheetTitle as its title while the page is shown, calls OnSetActive each time the page is
    /// shown and OnWizardBack/OnWizardNext/OnWizardFinish when the buttons are pressed: false keeps
    /// the page. Pages whose IsPageEnabled is false are passed over.
    /// </summary>
    public interface IPropertyPage
    {
        PropertySheet ParentSheet { get; set; }

        string SheetTitle { get; }

        bool OnSetActive();

        bool OnWizardBack();

        bool OnWizardNext();

        bool OnWizardFinish();

        bool IsPageEnabled();
    }
}
