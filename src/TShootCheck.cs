/*
 * Declares what each check supplies: runnable tests, a test count, a display name, a report tab,
 * and setters for parent and description.
 */
using System;
using System.Windows.Forms;

namespace Troubleshooter
{
    public interface TShootCheck
    {
        bool runTests();
        int getNumTests();
        String getDisplayName();
        TabPage getReportPage();
        void setParent(TShootReport report);
        void setDescriptionText(String text);
    }
}
