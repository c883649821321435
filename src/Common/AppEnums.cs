/*
 * Defines the integer codes used across the application. CodeType holds master-data code type
 * keys, and the enums after RoleEnum hold code value ids, so their numbers must match the stored
 * rows. None of these enums has a member for 0. A default or unset value is therefore not a named
 * member, and Enum.IsDefined returns false for it.
 */
using System;

namespace FenreVel.Common
{
    public enum TokenType
    {
        /// <summary>
        /// AccessToken is the only token type, starting at 1.
        /// </summary>
        AccessToken = 1
    }

    public enum ClaimType
    {
        UserId = 1,
        UserType = 2,
        Email = 3,        
        /// <summary>
        /// No member uses 4. The numbers are explicit, so adding a member does not shift the
        /// existing ones.
        /// </summary>
        Role = 5,
        TokenType = 6
    }

    public enum APIResponseStatus
    {
        Success=1,
        Error=2,
        NotFound=3,
        Created=4
    }

    //Master Data - Primary key of Code Types defined here
    public enum CodeType
    {
        Roles = 1,
        UserTypes = 2,
        Genders = 3,
        Salutations = 4,
        FamilyHistoryCT = 5,
        MedicalHistoryCT = 6,
        AddictionCT = 7,
        NotificationTypeCT = 8,
        DailyLogType = 9,
        CriticalityStatus = 10,
        PatientStatus = 11,
        ChatMessageType = 12,
        SubscriptionStatusCT = 13
    }

    public enum RoleEnum
    {
        SuperAdmin = 1,
        Admin = 2,
        Assistant = 3,
        User = 4,
        Visitor = 5
    }

    //Child tables to above Master tables 1.CodeTypes 2.Code Values to contain data lookups

    //CodeType 2 - UserType(2)
    public enum UserTypeEnum
    {
        Doctor = 6,
        Educator = 7,
        Patients = 8,
        /// <summary>
        /// Visitor is 58 and does not follow on from 6–8. Ids within one code type need not be
        /// contiguous.
        /// </summary>
        Visitor = 58
    }

    //CodeType 3 - Gender(3)
    public enum GenderEnum
    {
        Male = 9,
        Female = 10,
        Others = 11
    }

    //CodeType 4 - Salutation(4)
    public enum SalutationEnum
    {
        MR = 12,
        MRS = 13,
        DR = 14
    }

    //CodeType 5 - FamilyHistoryCT(5)
    public enum FamilyHistoryCTEnum
    {
        HeartAttack = 15,
        Stroke = 16,
        Diabetes = 17,
        Hypertension = 18,
        Cancer = 19,
        Other = 20,
        NA = 21
    }

    //CodeType 6 - MedicalHistoryCT(6)
    public enum MedicalHistoryCTEnum
    {
        HeartAttack = 22,
        Stroke = 23,
        Diabetes = 24,
        Hypertension = 25,
        Cancer = 26,
        Other = 27,
        NA = 28
    }

    //CodeType 7 - AddictionCT(7)
    public enum AddictionCTEnum
    {
        Smoking = 29,
        Alcohol = 30,
        PanGhutka = 31,
        Other = 32
    }

    //CodeType 8 - NotificationTypeCT(8)
    public enum NotificationTypeEnum
    {
        Working = 33,
        HealthStatus = 34, //Patient Daily log , Criticality alert etc..
        System = 35
    }

    //CodeType 9 - DailyLogType(9)
    public enum DailyLogType
    {
        InsulinUnit = 36,
        SugarValue = 37,
        BloodPressure = 38,
        Food = 39,
        Exercise = 40,
        Medication = 41,

        //New items
        AnyOtherValue = 42
    }

    //CodeType 10 - CriticalityStatus(10)
    public enum CriticalityStatus
    {
        Normal = 43,
        Warning = 44,
        Danger = 45
    }

    //CodeType 11 - PatientStatus(11)
    public enum PatientStatus
    {
        Normal = 46,
        Moderate = 47,
        Severe = 48
    }

    //CodeType 12 - ChatMessageType(12)
    public enum ChatMessageType
    {
        Text = 49,
        Image = 50,
        System = 51,
        Error = 52
    }

    //CodeType 13 - SubscriptionStatusCT(13)
    public enum SubscriptionStatus
    {
        Created = 53,
        Activated = 54,
        Renewed = 55,
        Deactivated = 56,
        Processing = 57,
        /// <summary>
        /// ProcessingRenewed is 62 and not 58, because 58 is UserTypeEnum.Visitor and 59–61 are
        /// LabTestStatusIndicator. Every code value id in these enums is distinct, and a new member
        /// must keep that.
        /// </summary>
        ProcessingRenewed = 62
    }


    //Table - Educator - Profile Update Type - DE219
    public enum EducatorProfileUpdateType
    {
        /// <summary>
        /// These ids, 111–113, are followed directly by UserProfileUpdateType's 114–116.
        /// </summary>
        QualifDetails = 111,
        WorkExpDetails = 112,
        CertDetails = 113
    }

    /// <summary>
    /// This enum has the same three grade names as PatientStatus but its own ids, 59–61. Casting a
    /// value of one enum to the other gives a wrong or undefined member.
    /// </summary>
    public enum LabTestStatusIndicator
    {
        Normal = 59,
        Moderate = 60,
        Severe = 61
    }

    //Table - User(Educator, Patient) - Profile Update Type - DE 555
    public enum UserProfileUpdateType
    {
        PersonalDetails = 114,
        AddressDetails = 115,
        OtherDetails=116
    }
}
