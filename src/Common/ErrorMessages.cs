/*
 * Holds the message texts the services return or display: failure texts in ErrorMessages and
 * notification templates in NotificationMessages. Some error constants are readable sentences,
 * while others hold the same text as their identifier, so callers see whichever form the chosen
 * constant carries. The templates use composite-format placeholders such as {0} and {1}.
 * Formatting a template with fewer arguments than its highest index needs throws FormatException.
 */
using System;

namespace FenreVel.Common
{
    public static class ErrorMessages
    {
        /// <summary>
        /// Raised when a patient already has as many visitors as global setting
        /// Maximum_Visitor_Count allows.
        /// </summary>
        public const string Max_Visitor_Exceeded = "Maximum number of Visitors Exceeded for Patient";
        /// <summary>
        /// This is the update variant of Max_Visitor_Exceeded. Code that compares message text must
        /// match each variant separately.
        /// </summary>
        public const string Error_Update_Max_Visitor_Exceeded = "Maximum number of Visitors Exceeded for Patient So failed to update";

        public const string User_Registration_Failed = "User_Registration_Failed";
        public const string Transaction_Not_Started = "Transaction_Not_Started";
        public const string Error_In_Record_Found = "Error_In_Record_Found";
        public const string Error_In_OdataAPI = "Error_In_OdataAPI";
        public const string User_Login_Failed = "User_Login_Failed";
        public const string Medical_Log_Failed = "Medical_Log_Failed";
        public const string Record_Not_Found = "Record_Not_Found";
        public const string Subscription_Code_Generation_Error = "Subscription_Code_Generation_Error";
        public const string Password_Reset_Unsuccessful = "Password_Reset_Unsuccessful";
        public const string User_Login_Failed_UserId_PassWord_Any_MissMatch = "User_Login_Failed_UserId_PassWord_Any_MissMatch";
        public const string Daily_Logging_Failed = "Daily_Logging_Failed";
        public const string File_Size_Limit_Exceeded = "File_Size_Limit_Exceeded";
        public const string Daily_Log_File_Upload_Id_Not_Found = "Daily_Log_File_Upload_Id_Not_Found";
        /// <summary>
        /// The 2MB figure is literal text. It does not follow the limit the upload code enforces,
        /// so it must be edited by hand if that limit changes.
        /// </summary>
        public const string CHAT_FILE_SIZE_EXCEEDED = "Uploading File size over 2MB not permitted";
        public const string Error_In_Update = "Error_In_Update";
        /// <summary>
        /// This text differs from Error_In_OdataAPI and from Error_In_Odata_Fetch's own name.
        /// Comparing against the wrong constant never matches.
        /// </summary>
        public const string Error_In_Odata_Fetch = "Exception while data retrieval";
        public const string Error_System_Exception = "System Exception";
        public const string Error_Duplicate_Email = "User with this mail id already exists";
        /// <summary>
        /// This is a different constant from User_Login_Failed and carries a different text.
        /// </summary>
        public const string Login_failed= "Login failed";
        public const string User_Not_Found= "User not found";
        
        public const string Invalid_token = "Invalid token";
        
        /// <summary>
        /// The text of this constant matches its name. Unauthorized_Acess keeps the spelling used
        /// in its identifier.
        /// </summary>
        public const string UnAuthenticated = "UnAuthenticated";
        public const string Unauthorized_Acess = "Unauthorized Acess";
        public const string Validation_Failed = "Validation Failed";

        public const string No_valid_data_found_to_update = "No valid data found to update";

        public const string Record_not_found_to_update = "Record not found to update";

        /// <summary>
        /// The text names a missing active subscription for the user.
        /// </summary>
        public const string No_Active_Subscription_Found = "No Active Subscription Found For this User";


    }

    /* -----------------------------Notifications-------------------------             
        1. Registration Notification to Doctor after every Educator Registered       
        2. Registration Notification to Educator and Doctor after every Patient Registered along with order details
        4. Patient Subscription Renewal (Notify Educator) After Successful completion of Renewal        
        5. Patient Daily Log(Notify Educator) exceeds the Threshold value
        6. Patient Daily Log(Notify Educator) AND Criticality Status
    */
    public static class NotificationMessages
    {
        /// <summary>
        /// {0} is the only placeholder. Formatting with one argument, "E-7", gives "Educator E-7
        /// Registered Successfully".
        /// </summary>
        public const string Educator_Registration_Notification_Doctor  = "Educator {0} Registered Successfully";
        /// <summary>
        /// {0} is the patient and {1} the subscription code. Formatting with "P-1" and "MSC1" gives
        /// "Patient P-1 Registered Successfully with Subscription Code MSC1".
        /// </summary>
        public const string Patient_Registration_Notification_Educator_Doctor  = "Patient {0} Registered Successfully with Subscription Code {1}";
        public const string Patient_Renewal_Notification_Educator_Doctor  = "Patient {0} Subsription Renewed Successfully with Subscription Code {1}";
        /// <summary>
        /// {0} is the subscription code and {1} the due date. The template applies no date format,
        /// so a DateTime argument prints in the current culture's default form unless the caller
        /// formats it first.
        /// </summary>
        public const string Patient_Subscription_Renewal_Due_In  = "Renewal of Subscription with code {0} is due by {1}. Please Renew to avail continuous service";
        /// <summary>
        /// This template and the Below template share placeholders and differ only in their
        /// wording. {0} is the measured quantity and {1} the patient.
        /// </summary>
        public const string Patient_DailyLog_Exceed_Notification  = "{0} Value of Patient {1} exceeded over threshold value";
        public const string Patient_DailyLog_Below_Notification  = "{0} Value of Patient {1} below threshold value";
        /// <summary>
        /// If a CriticalityStatus value is passed for {1}, formatting prints its member name, such
        /// as Danger, and not the number 45.
        /// </summary>
        public const string Patient_CriticalityStatus_Update_Notification  = "Criticality Status of Patient {0} updated successfully with current status {1}";
    }
}
