namespace FenreVel.Common
{
    public static class AppConstants
    {
        //User public id prefix
        public const string User_Public_Id_Prefix_Doctor = "DOC";
        public const string User_Public_Id_Prefix_Educator = "EDU";
        public const string User_Public_Id_Prefix_Patients = "USR";

        //IT Ops..
        public const string System_User_GUID = "3FEB56B5-989A-4DCC-9CC5-9443625FD14E";
        public const string Doctor_User_GUID = "2b26dbe7-9309-48ca-96c8-7b56ad595bd7";
        public const string Super_Admin_User_GUID = "2ae26d23-2569-4ac4-ad1a-e895e1a05336";

        /// <summary>
        /// Id of the global setting that holds the per-patient visitor limit; exceeding it gives
        /// ErrorMessages.Max_Visitor_Exceeded.
        /// </summary>
        public const long Maximum_Visitor_Count = 10;

        //Subscription
        public const string Subscription_Prefix = "MSC";

        public const long Subscription_ActiveDays = 1;

        //Subscription Amount
        public const long Subscription_Amount = 2;

        //Subscription Renewal Notification in days before
        public const long Subscription_Due_In_Notification = 3;

        /// <summary>
        /// Day first: the fifth of March is written as "05-03-…".
        /// </summary>
        public const string Date_Format = "dd-MM-yyyy";
        /// <summary>
        /// 12-hour clock with no leading zero on the hour, for example 2:05:09 PM. The tt
        /// designator depends on the culture.
        /// </summary>
        public const string Time_Format = "h:mm:ss tt";

        public const long BP_Systolic_low = 4;
        public const long BP_Systolic_High = 5;
        public const long BP_Diastolic_low = 6;
        public const long BP_Diastolic_High = 7;
        public const long BloodSugar_Low = 8;
        public const long BloodSugar_High = 9;

        //Cookie Constants
        public const string HeadrKeyAccessToken = "cat";
        public const string HeadrKeyRefreshToken = "crt";
    }
}
