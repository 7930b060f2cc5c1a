/*
 * Loads the stored time-naming options into the page's combo boxes and writes the user's choices
 * back as format patterns in the shared time registry. A host calls InitializeUI to translate
 * labels and set the tab header, InitializeData to fill the combos and restore saved indices, and
 * ValidatePage to check and store the settings. The fiscal check box switches between two sets of
 * combos, and SetFiscalEnabled, run at start and on every CheckedChanged, enables only the active
 * set. ValidatePage builds patterns from combo indices, with fiscal patterns carrying the
 * start-month offset, and it also stores every raw index so InitializeData can reselect them
 * later.
 */
using Accelerator.Pages.UIMessaging;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Accelerator.Pages.Advanced
{
    public partial class AdvancedTimeControl : UserControl, IAdvancedPage
    {
        private ShowMessage msg;

        /// <summary>
        /// Builds the child controls and wires fiscalCheckBox.CheckedChanged to TimeClick and
        /// yearNameCombo.SelectedIndexChanged to yearNameCombo_SelectedIndexChanged. Labels keep
        /// their placeholder text until InitializeUI runs.
        /// </summary>
        public AdvancedTimeControl()
        {
            InitializeComponent();
            msg = text => Accelerator.Utilities.FormHelper.Instance.ShowMessage(text, Translator.TranslateUI("error", default(LangContext)), MessageBoxIcon.Error);
        }
        /// <summary>
        /// Initializes component
        /// </summary>
        public void InitializeUI()
        {
            Font = Accelerator.Registry.UIRegistry.MainFont;
            
            calendarCheckBox.Text = Translator.TranslateUI( "RbnTimeCalendar", default(LangContext) );
            quarterLabel.Text = Translator.TranslateUI( "LblTimeCalQuarterName", default(LangContext) );
            weekLabel.Text = Translator.TranslateUI( "LblTimeCalWeekName", default(LangContext) );
            monthLabel.Text = Translator.TranslateUI( "LblTimeCalMonthName", default(LangContext) );
            dateLabel.Text = Translator.TranslateUI( "LblTimeCalDateName", default(LangContext) );

            fiscalCheckBox.Text = Translator.TranslateUI( "RbnTimeFiscal", default(LangContext) );
            yearStartsLabel.Text = Translator.TranslateUI( "LblTimeFiscalYearStartsIn", default(LangContext) );
            yearNameLabel.Text = Translator.TranslateUI( "LblTimeFiscalYearName", default(LangContext) );
            quarterNameLabel.Text = Translator.TranslateUI( "LblTimeFiscalQuarterName", default(LangContext) );
            monthNameLabel.Text = Translator.TranslateUI( "LblTimeFiscalMonthName", default(LangContext) );
            // The next step writes the tab header into Parent, so this page must already sit in
            // its tab when InitializeUI is called. A null Parent throws there.
            dateNameLabel.Text = Translator.TranslateUI( "LblTimeFiscalDateName", default(LangContext) );

            // Set tab header
            Parent.Text = Translator.TranslateUI( "advDateHeader", default(LangContext) );

            // Init fiscal enabled
            SetFiscalEnabled();
        }

        /// <summary>
        /// Validates page and populates registry
        /// </summary>
        /// <returns>true if no errors in the page</returns>
        public bool ValidatePage()
        {
            // Validate runs the validation events of the control that has focus. The fiscal
            // year-number check below runs only if that passes.
            bool valid = Validate();

            // Index 4 of yearNameCombo is the option whose year name takes a number from
            // yearNameTextBox, so only then must the text parse as an int. An empty or non-numeric
            // entry refocuses the box and fails the page.
            if ( valid && fiscalCheckBox.Checked && yearNameCombo.SelectedIndex == 4 )
            {
                int year = 0;
                if ( !Int32.TryParse( yearNameTextBox.Text, out year ) )
                {
                    msg(Translator.TranslateUI("TimeError1", default(LangContext)));
                    yearNameTextBox.Focus();
                    valid = false;
                }
            }

            // Populate fields in case of success
            if ( valid )
            {
                // isFMI is true only when the platform name equals "InMemory". It selects the
                // shorter patterns in the calendar branch and in the week format, e.g. quarter
                // index 0 gives "Q#" instead of "Q#Q". The fiscal patterns ignore it.
                bool isFMI = (Accelerator.Registry.AcceleratorRegistry.Instance.PlatformName == "InMemory");

                // The fiscal check box alone decides which branch writes the patterns. The
                // inactive set of combos does not feed any stored format.
                AcceleratorTimeRegistry.Instance.UseShiftedCalendar = fiscalCheckBox.Checked;

                if ( fiscalCheckBox.Checked )
                {
                    // Fiscal Year Options
                    int months = yearStartsCombo.SelectedIndex + 1;

                    // The start month becomes the shift count. yearStartsCombo lists February to
                    // December, so index 0 gives 1 and April (index 2) gives 3. No selection (-1)
                    // would give 0.
                    AcceleratorTimeRegistry.Instance.ShiftedMonths= months;

                    // Fiscal patterns append the offset as {-nM} after each shifted part, while
                    // the calendar counterpart stays plain. With months = 3 this gives
                    // "#YYYY{-3M}#MM{-3M}#DD" against "#YYYY#MM#DD".
                    AcceleratorTimeRegistry.Instance.DateNumberFormat= "#YYYY{-" + months.ToString() + "M}#MM{-" + months.ToString() + "M}#DD";
                    AcceleratorTimeRegistry.Instance.CalendarDateNumberFormat= "#YYYY#MM#DD";

                    // Year Formats and Numbers
                    if ( yearNameCombo.SelectedIndex == 0 )
                    {
                        // Index 0 joins two year parts with a slash, the second also carrying {1}.
                        // With months = 3 it gives "#YYYY{-3M}/#YYYY{-3M}{1}". Index 1 differs
                        // only by a hyphen, like the slash and hyphen samples shown in
                        // yearNameCombo.
                        AcceleratorTimeRegistry.Instance.YearFormat = "#YYYY{-" + months.ToString() + "M}/#YYYY{-" + months.ToString() + "M}{1}";
                        AcceleratorTimeRegistry.Instance.CalendarYearFormat= "#YYYY";
                    }
                    else if ( yearNameCombo.SelectedIndex == 1 )
                    {
                        AcceleratorTimeRegistry.Instance.YearFormat = "#YYYY{-" + months.ToString() + "M}-#YYYY{-" + months.ToString() + "M}{1}";
                        AcceleratorTimeRegistry.Instance.CalendarYearFormat= "#YYYY";
                    }
                    else if ( yearNameCombo.SelectedIndex == 2 )
                    {
                        // Index 2 uses the single shifted year and index 3 the same year with {1}
                        // appended. This parallels the combo entries, which show the current year
                        // for index 2 and the next year for index 3.
                        AcceleratorTimeRegistry.Instance.YearFormat = "#YYYY{-" + months.ToString() + "M}";
                        AcceleratorTimeRegistry.Instance.CalendarYearFormat= "#YYYY";
                    }
                    else if ( yearNameCombo.SelectedIndex == 3 )
                    {
                        AcceleratorTimeRegistry.Instance.YearFormat = "#YYYY{-" + months.ToString() + "M}{1}";
                        AcceleratorTimeRegistry.Instance.CalendarYearFormat= "#YYYY";
                    }
                    else if ( yearNameCombo.SelectedIndex == 4 )
                    {
                        // This text has already passed the TryParse check above, so
                        // Convert.ToInt32 parses the same value. With months = 3 and text "5", the
                        // format becomes "#YYYY{-3M}{-5}".
                        AcceleratorTimeRegistry.Instance.YearsSinceStartYear = Convert.ToInt32( yearNameTextBox.Text );
                        AcceleratorTimeRegistry.Instance.YearFormat = ("#YYYY{-" + months.ToString() + "M}{-" + AcceleratorTimeRegistry.Instance.YearsSinceStartYear.ToString()) + "}";
                        AcceleratorTimeRegistry.Instance.CalendarYearFormat= "#YYYY";
                    }

                    // Number formats follow the name choice only for indices 3 and 4. Indices 0 to
                    // 2 all store the plain shifted year, so the slash and hyphen names share one
                    // number format.
                    if ( yearNameCombo.SelectedIndex == 3 )
                    {
                        AcceleratorTimeRegistry.Instance.YearNumberFormat= "#YYYY{-" + months.ToString() + "M}{1}";
                        AcceleratorTimeRegistry.Instance.CalendarYearNumberFormat= "#YYYY";
                    }
                    else if ( yearNameCombo.SelectedIndex == 4 )
                    {
                        // The typed text is spliced in directly, so "5" with months = 3 yields
                        // "#YYYY{-3M}{-5}", the same as the YearFormat built above.
                        AcceleratorTimeRegistry.Instance.YearNumberFormat= "#YYYY{-" + months.ToString() + "M}{-" + yearNameTextBox.Text + "}";
                        AcceleratorTimeRegistry.Instance.CalendarYearNumberFormat= "#YYYY";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.YearNumberFormat= "#YYYY{-" + months.ToString() + "M}";
                        AcceleratorTimeRegistry.Instance.CalendarYearNumberFormat= "#YYYY";
                    }


                    // Quarter Formats and Numbers
                    if ( quarterNameCombo.SelectedIndex == 0 )
                    {
                        // Only quarter index 0 adds the literal Q prefix. The number formats below
                        // are written the same way whatever quarter name is chosen.
                        AcceleratorTimeRegistry.Instance.QuarterFormat= "Q#Q{-" + months.ToString() + "M}";
                        AcceleratorTimeRegistry.Instance.CalendarQuarterFormat= "Q#Q";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.QuarterFormat= "#Q{-" + months.ToString() + "M}";
                        AcceleratorTimeRegistry.Instance.CalendarQuarterFormat= "#Q";
                    }

                    // Combined year-quarter and year-month numbers shift both parts by the same
                    // offset, e.g. "#YYYY{-3M}#Q{-3M}" for months = 3.
                    AcceleratorTimeRegistry.Instance.QuarterNumberFormat= "#Q{-" + months.ToString() + "M}";
                    AcceleratorTimeRegistry.Instance.YearQuarterNumberFormat= "#YYYY{-" + months.ToString() + "M}#Q{-" + months.ToString() + "M}";
                    AcceleratorTimeRegistry.Instance.CalendarQuarterNumberFormat= "#Q";
                    AcceleratorTimeRegistry.Instance.CalendarYearQuarterNumberFormat= "#YYYY#Q";

                    // Month Formats and Numbers
                    if ( monthNameCombo.SelectedIndex == 0 )
                    {
                        // Month index 0 stores the same unshifted named-month pattern for fiscal
                        // and calendar. Index 1 stores a numeric month shifted by the offset, e.g.
                        // "#M{-3M}" against "#M".
                        AcceleratorTimeRegistry.Instance.MonthFormat = "#Mmm";
                        AcceleratorTimeRegistry.Instance.CalendarMonthFormat= "#Mmm";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.MonthFormat = "#M{-" + months.ToString() + "M}";
                        AcceleratorTimeRegistry.Instance.CalendarMonthFormat= "#M";
                    }

                    AcceleratorTimeRegistry.Instance.MonthNumberFormat= "#M{-" + months.ToString() + "M}";
                    AcceleratorTimeRegistry.Instance.YearMonthNumberFormat= "#YYYY{-" + months.ToString() + "M}#MM{-" + months.ToString() + "M}";
                    AcceleratorTimeRegistry.Instance.CalendarMonthNumberFormat= "#M";
                    AcceleratorTimeRegistry.Instance.CalendarYearMonthNumberFormat= "#YYYY#MM";

                    //// Day Formats and Numbers

                    // Second Date Format is set
                    if ( dateNameCombo.SelectedIndex == 0 )
                    {
                        // Fiscal dates come from dateNameCombo and carry no offset, so the fiscal
                        // and calendar date formats written here are always equal.
                        AcceleratorTimeRegistry.Instance.DateFormat= "#MM/#DD/#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= "#MM/#DD/#YYYY";
                    }
                    else if ( dateNameCombo.SelectedIndex == 1 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat = "#DD-#MM-#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= "#DD-#MM-#YYYY";
                    }
                    else if ( dateNameCombo.SelectedIndex == 2 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat = "#YYYY-#MM-#DD";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= "#YYYY-#MM-#DD";
                    }
                    else if ( dateNameCombo.SelectedIndex == 3 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat = "#DD.#MM.#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= "#DD.#MM.#YYYY";
                    }
                    else
                    {
                        // Any index outside 0 to 3, including -1 for no selection, falls back to
                        // the year-month-day pattern that index 2 also uses.
                        AcceleratorTimeRegistry.Instance.DateFormat= "#YYYY-#MM-#DD";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= "#YYYY-#MM-#DD";
                    }
                }
                else
                {
                    // Calendar Name Formats

                    if ( quarterCombo.SelectedIndex == 0 )
                    {
                        // Calendar mode reads quarterCombo, monthCombo and dateCombo and writes
                        // identical values to the plain and Calendar properties.
                        AcceleratorTimeRegistry.Instance.QuarterFormat = isFMI ? "Q#" : "Q#Q";
                        AcceleratorTimeRegistry.Instance.CalendarQuarterFormat= isFMI ? "Q#" : "Q#Q";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.QuarterFormat = isFMI ? "#" : "#Q";
                        AcceleratorTimeRegistry.Instance.CalendarQuarterFormat= isFMI ? "#" : "#Q";
                    }

                    if ( monthCombo.SelectedIndex == 0 )
                    {
                        AcceleratorTimeRegistry.Instance.MonthFormat = isFMI ? "Mmm" : "#Mmm";
                        AcceleratorTimeRegistry.Instance.CalendarMonthFormat = isFMI ? "Mmm" : "#Mmm";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.MonthFormat = isFMI ? "#" : "#M";
                        AcceleratorTimeRegistry.Instance.CalendarMonthFormat = isFMI ? "#" : "#M";
                    }

                    if ( dateCombo.SelectedIndex == 0 )
                    {
                        // On the InMemory platform, dates use lowercase tokens without # signs,
                        // e.g. "mm/dd/yyyy" rather than "#MM/#DD/#YYYY".
                        AcceleratorTimeRegistry.Instance.DateFormat = isFMI ? "mm/dd/yyyy" : "#MM/#DD/#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= isFMI ? "mm/dd/yyyy" : "#MM/#DD/#YYYY";
                    }
                    else if ( dateCombo.SelectedIndex == 1 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat= isFMI ? "dd-mm-yyyy" : "#DD-#MM-#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= isFMI ? "dd-mm-yyyy" : "#DD-#MM-#YYYY";
                    }
                    else if ( dateCombo.SelectedIndex == 2 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat= isFMI ? "yyyy-mm-dd" : "#YYYY-#MM-#DD";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= isFMI ? "yyyy-mm-dd" : "#YYYY-#MM-#DD";
                    }
                    else if ( dateCombo.SelectedIndex == 3 )
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat = isFMI ? "dd.mm.yyyy" : "#DD.#MM.#YYYY";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= isFMI ? "dd.mm.yyyy" : "#DD.#MM.#YYYY";
                    }
                    else
                    {
                        AcceleratorTimeRegistry.Instance.DateFormat = isFMI ? "yyyy-mm-dd" : "#YYYY-#MM-#DD";
                        AcceleratorTimeRegistry.Instance.CalendarDateFormat= isFMI ? "yyyy-mm-dd" : "#YYYY-#MM-#DD";
                    }

                }

                // Calendar Week Format
                if ( weekCombo.SelectedIndex == 0 )
                {
                    // The week format is written in both modes, still inside the valid check, and
                    // always follows weekCombo. Index 0 gives "#W" (or "#"), and index 1 gives
                    // "W#W" (or "W#").
                    AcceleratorTimeRegistry.Instance.WeekFormat = isFMI ? "#" : "#W" ;
                }
                else
                {
                    AcceleratorTimeRegistry.Instance.WeekFormat = isFMI ? "W#" : "W#W" ;
                }

            }

            // Option indices are stored even when validation failed, so a rejected page still
            // keeps its selections for the next InitializeData. A combo with no selection stores
            // -1.
            AcceleratorTimeRegistry.Instance.YearStartsOption= yearStartsCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.QuarterFormatOption= quarterCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.WeekFormatOption= weekCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.MonthFormatOption= monthCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.DateFormatOption= dateCombo.SelectedIndex;

            // The Calendar…Option properties hold the fiscal combos' indices (yearNameCombo,
            // quarterNameCombo, monthNameCombo, dateNameCombo). InitializeData reads them back
            // into those same combos.
            AcceleratorTimeRegistry.Instance.CalendarYearFormatOption= yearNameCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.CalendarQuarterFormatOption= quarterNameCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.CalendarMonthFormatOption= monthNameCombo.SelectedIndex;
            AcceleratorTimeRegistry.Instance.CalendarDateFormatOption= dateNameCombo.SelectedIndex;

            return valid;
        }

        /// <summary>
        /// Initializes page Ui
        /// </summary>
        public void InitializeData()
        {
            // Items are cleared first so calling InitializeData more than once does not duplicate
            // entries. Each list's order must match the indices tested in ValidatePage.
            quarterCombo.Items.Clear();
            weekCombo.Items.Clear();
            monthCombo.Items.Clear();
            dateCombo.Items.Clear();
            yearStartsCombo.Items.Clear();
            yearNameCombo.Items.Clear();
            quarterNameCombo.Items.Clear();
            monthNameCombo.Items.Clear();
            dateNameCombo.Items.Clear();

            quarterCombo.Items.Add( Translator.TranslateUI( "TimeCalendarQuarterName0", default(LangContext) ));
            quarterCombo.Items.Add( Translator.TranslateUI( "TimeCalendarQuarterName1", default(LangContext) ));
            // Restoring a saved index throws ArgumentOutOfRangeException unless it lies between -1
            // and the item count minus one. Stored options must therefore fit these two-item
            // lists.
            quarterCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.QuarterFormatOption;

            weekCombo.Items.Add(Translator.TranslateUI( "TimeCalendarWeekName0", default(LangContext) ));
            weekCombo.Items.Add(Translator.TranslateUI( "TimeCalendarWeekName1", default(LangContext) ));
            weekCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.WeekFormatOption;

            monthCombo.Items.Add( Translator.TranslateUI( "TimeCalendarMonthName0", default(LangContext) ));
            monthCombo.Items.Add( Translator.TranslateUI( "TimeCalendarMonthName1", default(LangContext) ));
            monthCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.MonthFormatOption;

            // dateCombo's selection is set further down, after the culture check.
            dateCombo.Items.Add("MM/DD/YYYY");
            dateCombo.Items.Add("DD-MM-YYYY");
            dateCombo.Items.Add("YYYY-MM-DD");
            dateCombo.Items.Add("DD.MM.YYYY");

            // January is absent, so index 0 is February. ValidatePage's index + 1 then gives the
            // shift in months, up to 11 for December.
            yearStartsCombo.Items.Add(Translator.TranslateUI("February", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("March", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("April", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("May", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("June", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("July", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("August", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("September", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("October", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("November", default(LangContext)));
            yearStartsCombo.Items.Add(Translator.TranslateUI("December", default(LangContext)));
            yearStartsCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.YearStartsOption;

            // The first four year-name entries show samples built from the current year:
            // current/next, current-next, current, and next. Index 4 has no sample because its
            // number comes from yearNameTextBox.
            yearNameCombo.Items.Add(String.Format("{0} ({1}/{2})",Translator.TranslateUI("TimeFiscalYearName0", default(LangContext)),DateTime.Now.Year.ToString(),(DateTime.Now.Year+1).ToString()));
            yearNameCombo.Items.Add(String.Format("{0} ({1}-{2})",Translator.TranslateUI("TimeFiscalYearName1", default(LangContext)),DateTime.Now.Year.ToString(),(DateTime.Now.Year+1).ToString()));
            yearNameCombo.Items.Add(String.Format("{0} ({1})",Translator.TranslateUI("TimeFiscalYearName2", default(LangContext)), DateTime.Now.Year.ToString()));
            yearNameCombo.Items.Add(String.Format("{0} ({1})",Translator.TranslateUI("TimeFiscalYearName3", default(LangContext)), (DateTime.Now.Year+1).ToString()));
            yearNameCombo.Items.Add(Translator.TranslateUI("TimeFiscalYearName4", default(LangContext)));
            // Setting SelectedIndex raises SelectedIndexChanged when the index changes, so
            // yearNameTextBox is enabled or disabled here to match index 4.
            yearNameCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.CalendarYearFormatOption;
            // The combo starts enabled only for a stored fiscal setting, and SetFiscalEnabled
            // updates it when fiscalCheckBox changes.
            yearNameCombo.Enabled = AcceleratorTimeRegistry.Instance.UseShiftedCalendar;

            quarterNameCombo.Items.Add(Translator.TranslateUI("TimeFiscalQuarterName0", default(LangContext)));
            quarterNameCombo.Items.Add(Translator.TranslateUI("TimeFiscalQuarterName1", default(LangContext)));
            quarterNameCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.CalendarQuarterFormatOption;

            monthNameCombo.Items.Add(Translator.TranslateUI("TimeFiscalMonthName0", default(LangContext)));
            monthNameCombo.Items.Add(Translator.TranslateUI("TimeFiscalMonthName1", default(LangContext)));
            monthNameCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.CalendarMonthFormatOption;

            dateNameCombo.Items.Add("MM/DD/YYYY");
            dateNameCombo.Items.Add("DD-MM-YYYY");
            dateNameCombo.Items.Add("YYYY-MM-DD");
            dateNameCombo.Items.Add("DD.MM.YYYY");

            // Default date format follows the current culture
            if ( System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.StartsWith( "dd" ) )
            {
                // With UseDefault set, a culture whose short date pattern begins with "dd" picks a
                // day-first entry. Otherwise the saved indices are restored.
                if ( AcceleratorTimeRegistry.Instance.UseDefault )
                {
                    // A "." separator selects DD.MM.YYYY (index 3), and any other separator
                    // selects DD-MM-YYYY (index 1). For example, a "dd.MM.yyyy" culture gives 3
                    // and "dd/MM/yyyy" gives 1.
                    if ( System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator == "." )
                    {
                        dateCombo.SelectedIndex = 3;
                        dateNameCombo.SelectedIndex = 3;
                    }
                    else
                    {
                        dateCombo.SelectedIndex = 1;
                        dateNameCombo.SelectedIndex = 1;
                    }
                }
                else
                {
                    dateCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.DateFormatOption;
                    dateNameCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.CalendarDateFormatOption;
                }
            }
            else
            {
                if ( AcceleratorTimeRegistry.Instance.UseDefault )
                {
                    // Cultures whose pattern does not start with "dd", such as "M/d/yyyy", default
                    // to MM/DD/YYYY (index 0).
                    dateCombo.SelectedIndex = 0;
                    dateNameCombo.SelectedIndex = 0;
                }
                else
                {
                    dateCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.DateFormatOption;
                    dateNameCombo.SelectedIndex = AcceleratorTimeRegistry.Instance.CalendarDateFormatOption;
                }
            }

            // This is set last, after every combo is filled. Assigning Checked raises
            // CheckedChanged, and so TimeClick, only when the value actually changes.
            fiscalCheckBox.Checked = AcceleratorTimeRegistry.Instance.UseShiftedCalendar;
        }

        /// <summary>
        /// Handler for fiscalCheckBox.CheckedChanged, wired in InitializeComponent, so toggling
        /// fiscal mode re-enables the matching controls.
        /// </summary>
        private void TimeClick(object sender, EventArgs e)
        {
            SetFiscalEnabled();
        }

        /// <summary>
        /// Enables the calendar combos from calendarCheckBox, which InitializeComponent creates
        /// checked and disabled, and the fiscal controls from fiscalCheckBox.
        /// </summary>
        private void SetFiscalEnabled()
        {
            quarterCombo.Enabled = calendarCheckBox.Checked;
            monthCombo.Enabled = calendarCheckBox.Checked;
            weekCombo.Enabled = calendarCheckBox.Checked;
            dateCombo.Enabled = calendarCheckBox.Checked;
            
            yearStartsCombo.Enabled = fiscalCheckBox.Checked;
            yearNameCombo.Enabled = fiscalCheckBox.Checked;
            // The year-number box needs both fiscal mode and year-name index 4, the only case in
            // which ValidatePage reads it.
            yearNameTextBox.Enabled = fiscalCheckBox.Checked && yearNameCombo.SelectedIndex == 4;
            quarterNameCombo.Enabled = fiscalCheckBox.Checked;
            monthNameCombo.Enabled = fiscalCheckBox.Checked;
            dateNameCombo.Enabled = fiscalCheckBox.Checked;
        }

        /// <summary>
        /// Keeps the year-number box enabled only while index 4 is selected, as the user changes
        /// the year-name option.
        /// </summary>
        private void yearNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            yearNameTextBox.Enabled = fiscalCheckBox.Checked && (yearNameCombo.SelectedIndex == 4);
        }

        /// <summary>
        /// Always returns a new, empty list, so this page contributes no UI messages.
        /// </summary>
        public List<UIMessage> GenerateUIMessages()
        {
            return new List<UIMessage>();
        }
    }
}
