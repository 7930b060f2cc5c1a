using System;

namespace Accelerator
{

    /// <summary>
    /// Accelerator time registry singleton class
    /// </summary>
    public class AcceleratorTimeRegistry
    {
        private static AcceleratorTimeRegistry instance;
        private bool useDefaults = true;
        private bool useShiftedCalendar;
        
        private int yearStartsOption = 2; //This variable value is aligned with the Options user interface
        private int shiftedMonths;

        //Mini Calculation registry
        private String yearFormat;
        private String yearNumberFormat;
        private String quarterNumberFormat;
        private String quarterFormat;
        private String weekFormat;
        private String monthNumberFormat;
        private String monthFormat;
        private String dateFormat;
        private String dateNumberFormat;
        private int yearsSinceStartYear;

        private String CalendaryearFormat;
        private String CalendaryearNumberFormat;
        private String CalendarquarterNumberFormat;
        private String CalendarquarterFormat;
        private String CalendarmonthNumberFormat;
        private String CalendarmonthFormat;
        private String CalendardateFormat;
        private String CalendardateNumberFormat;
        private String yearMonthNumberFormat;
        private String yearQuarterNumberFormat;
        private String calendarYearMonthNumberFormat;
        private String calendarYearQuarterNumberFormat;

        //Format option
        private int quarterFormatOption;
        private int weekFormatOption;
        private int monthFormatOption;
        private int dateFormatOption;
        private int calendarYearFormatOption;
        private int calendarQuarterFormatOption;
        private int calendarMonthFormatOption;
        private int calendarDateFormatOption;

        private AcceleratorTimeRegistry()
        {
        }

        public static AcceleratorTimeRegistry Instance {
            get { 
                return instance;
            }
        }
        public String YearMonthNumberFormat {
            get { return yearMonthNumberFormat; }
            set { yearMonthNumberFormat = value; }
        }

        public String YearQuarterNumberFormat {
            get { return yearQuarterNumberFormat; }
            set { yearQuarterNumberFormat = value; }
        }

        public String CalendarYearMonthNumberFormat {
            get { return calendarYearMonthNumberFormat; }
            set { calendarYearMonthNumberFormat = value; }
        }

        public String CalendarYearQuarterNumberFormat {
            get { return calendarYearQuarterNumberFormat; }
            set { calendarYearQuarterNumberFormat = value; }
        }

        /* since we store date as a number iteme for example 20070104, below property was set to show it as number  with free hand*/
        public String DateNumberFormat {
            get { return dateNumberFormat; }
            set { dateNumberFormat = value; }
        }

        ///<Label>Use Default</Label>
        ///<Default>true</Default>
        public bool UseDefault {
            get { return useDefaults; }
            set { useDefaults = value; }
        }

       

        /// <summary>
        /// method that returns the sql data conversion code
        /// reason for having this function is that sql has different codes for different regional dateformats
        /// (#DD-#MM-#YYYY) is in use by sql  and melmetix  can show it as (dd-MM-yyyy) 
        /// therefore this method will return corresponding sql conversion code even after regional settings are changed 
        /// </summary>
        /// <returns>corrsponding sql conversion code will be returned</returns>
        public String SQLDateFormatModifier()
        {
            string dateF = "";
            string convert = "";

            if (useShiftedCalendar)
            {
                dateF = dateFormat;
            }
            else
            {
                dateF = CalendardateFormat;
            }


            switch (dateF)
            {
                case ("#MM/#DD/#YYYY"):
                    convert = "101"; break;
                case ("#DD-#MM-#YYYY"):
                    convert = "105"; break;
                default:
                    convert = "120"; break;
            }

            return convert;
        }

        ///<Label>Year Number Format</Label>
        ///<Default>#YYYY</Default>
        public String YearNumberFormat {
            get
            {
                return yearNumberFormat;      
            }
            set
            {
                yearNumberFormat = value; 
            }

        }
        ///<Label>Date Format</Label>
        ///<Default>#YYYY-#MM-#DD</Default>
        ///<ValueList>
        ///<Value>YYYYMMDD</Value>
        ///<Value>#YYYY-#MM-#DD</Value>
        ///<Value>MMDDYYYY</Value>
        ///<Value>#MM/#DD/#YYYY</Value>
        ///<Value>DDMMYYYY</Value>
        ///<Value>#DD-#MM-#YYYY</Value>
        ///</ValueList>
        public String DateFormat {
            get { return dateFormat; }
            set { dateFormat = value; }
        }
        ///<Label>Month Format(long)</Label>
        ///<Default>#+Long</Default>
        public String MonthFormat {
            get {

                
                return monthFormat; }
            set { monthFormat = value; }
        }
        ///<Label>Month Number Format</Label>
        ///<Default>#MM</Default>
        public String MonthNumberFormat {
            get { return monthNumberFormat; }
            set { monthNumberFormat = value; }
        }
        ///<Label>Quarter Format</Label>
        ///<Default>#+Long</Default>
        public String QuarterFormat {
            get {

             
                return quarterFormat; }
            set { quarterFormat = value; }
        }
        ///<Label>Week Format</Label>
        ///<Default>#+Long</Default>
         public String WeekFormat {
            get { 
                return weekFormat; }
            set { weekFormat = value; }
        }
        ///<Label>Quarter Number Format</Label>
        ///<Default>Q</Default>
        public String QuarterNumberFormat {
            get { return quarterNumberFormat; }
            set { quarterNumberFormat = value; }
        }
        /// <summary>
        /// Number of Years to be included in Dimension
        /// </summary>
        public int YearsSinceStartYear {
            get { return yearsSinceStartYear; }
            set { yearsSinceStartYear = value; }
        }
        ///<Label>Year Format</Label>
        ///<Default>#+Long</Default>
        public String YearFormat {
            get {
                
               
                return yearFormat; }
            set { yearFormat = value; }
        }

        ///<Label>Date Number Format</Label>
        ///<Default>#YYYY#MM#DD</Default>
        public String CalendarDateNumberFormat
        {
            get { return CalendardateNumberFormat; }
            set { CalendardateNumberFormat = value; }
        }

       
        ///<Label>Year Number Format</Label>
        ///<Default>#YYYY</Default>
        public String CalendarYearNumberFormat
        {
            get {
               
                return CalendaryearNumberFormat; }
            set { CalendaryearNumberFormat = value; }
        }

        ///<Label>Date Format</Label>
        ///<Default>#YYYY-#MM-#DD</Default>
        ///<ValueList>
        ///<Value>YYYYMMDD</Value>
        ///<Value>#YYYY-#MM-#DD</Value>
        ///<Value>MMDDYYYY</Value>
        ///<Value>#MM/#DD/#YYYY</Value>
        ///<Value>DDMMYYYY</Value>
        ///<Value>#DD-#MM-#YYYY</Value>
        ///</ValueList>
        public String CalendarDateFormat
        {
            get { return CalendardateFormat; }
            set { CalendardateFormat = value; }
        }

        ///<Label>Month Format Long</Label>
        ///<Default>#+Long</Default>
        public String CalendarMonthFormat {
            get {
                
              
                return CalendarmonthFormat; }
            set { CalendarmonthFormat = value; }
        }
        ///<Label>Month Number Format</Label>
        ///<Default>#YYYY#MM</Default>
        public String CalendarMonthNumberFormat
        {
            get { return CalendarmonthNumberFormat; }
            set { CalendarmonthNumberFormat = value; }
        }
        ///<Label>Quarter Format</Label>
        ///<Default>#+Long</Default>
         public String CalendarQuarterFormat {
            get {
                
             
                return CalendarquarterFormat; }
            set { CalendarquarterFormat = value; }
        }
        ///<Label>Quarter Number Format</Label>
        ///<Default>#YYYYQ</Default>
        public String CalendarQuarterNumberFormat
        {
            get { return CalendarquarterNumberFormat; }
            set { CalendarquarterNumberFormat = value; }
        }

        ///<Label>Year Format</Label>
        ///<Default>#+Long</Default>
        public String CalendarYearFormat
        {
            get {
                
               
                return CalendaryearFormat; }
            set { CalendaryearFormat = value; }
        }
        /// <summary>
        /// Property to store Shifted Months
        /// </summary>
        public int ShiftedMonths {
            get { return shiftedMonths; }
            set { shiftedMonths = value; }
        }
        /// <summary>
        /// Property to store whether the shifted calendar is used 
        /// </summary>
        public bool UseShiftedCalendar {

            get { return useShiftedCalendar; }
            set { useShiftedCalendar = value; }
        }
        /// <summary>
        /// This property set kind of like a enum instead of using enum since it will be hard to put it into binder exchange
        /// [1]-StartYear, [2]- 01
        /// </summary>
        public int YearStartsOption {
            get { return yearStartsOption; }
            set { yearStartsOption = value; }
        }
        public int QuarterFormatOption
        {
            get { return quarterFormatOption; }
            set { quarterFormatOption = value; }
        }
        public int WeekFormatOption
        {
            get { return weekFormatOption; }
            set { weekFormatOption = value; }
        }
        public int MonthFormatOption
        {
            get { return monthFormatOption; }
            set { monthFormatOption = value; }
        }
        public int DateFormatOption
        {
            get { return dateFormatOption; }
            set { dateFormatOption = value; }
        }
        public int CalendarYearFormatOption
        {
            get { return calendarYearFormatOption; }
            set { calendarYearFormatOption = value; }
        }
        public int CalendarQuarterFormatOption
        {
            get { return calendarQuarterFormatOption; }
            set { calendarQuarterFormatOption = value; }
        }
        public int CalendarMonthFormatOption
        {
            get { return calendarMonthFormatOption; }
            set { calendarMonthFormatOption = value; }
        }
        public int CalendarDateFormatOption
        {
            get { return calendarDateFormatOption; }
            set { calendarDateFormatOption = value; }
        }
        static AcceleratorTimeRegistry()
        {
            instance = new AcceleratorTimeRegistry();
        }
    }
}
