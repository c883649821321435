/*
 * Declares the AutoMapper type maps between persistence entities or projections and the API and
 * report models. Most maps toward models turn DateTime members into "dd-MM-yyyy" text, trim text
 * members such as phone numbers and id lists, and turn stored numeric codes into enum member
 * names. Maps back toward entities parse the same date text with ParseExact under the invariant
 * culture. Members without a ForMember rule are copied by AutoMapper's same-name convention. The
 * maps take effect only once a mapper configuration that includes this profile is built.
 */
using AutoMapper;
using FenreVel.Common;
using FenreVel.DAL.Entites;
using FenreVel.DAL.Projections;
using FenreVel.Model;
using FenreVel.Model.Report;
using System;
using System.Globalization;
using System.Linq;

namespace FenreVel.Mapper
{
    /// <summary>
    /// AutoMapper picks up the maps declared in this Profile's constructor when a configuration is
    /// built from it; nothing here runs at mapping time except the MapFrom expressions.
    /// </summary>
    public class MapperProfile : Profile
    {
        /// <summary>
        /// Each CreateMap registers one direction only, so where both directions are needed there
        /// are two separate calls. Any date rule added to one direction usually needs its
        /// counterpart in the other.
        /// </summary>
        public MapperProfile()
        {
            // Plain maps like these copy only members whose names match on both sides; differently
            // named members are left at their defaults.
            CreateMap<UserProfileDetailsModel, UserProfileDetails>();
            CreateMap<UserProfileDetailsModel, UserProfile>();

            CreateMap<RegisterUserProfileModel, UserProfileDetails>();
            CreateMap<RegisterUserProfileModel, UserProfile>();
            CreateMap<UserProfileDetails, RegisterUserProfileModel>();
            CreateMap<UserProfile, RegisterUserProfileModel>();
            CreateMap<UserProfile, EducatorModel>();

            // DOB becomes day-month-year text, so 5 March 2021 at any time of day gives
            // "05-03-2021" and the time is dropped. Trim strips only leading and trailing
            // whitespace from the stored id texts.
            CreateMap<PatientCaseHistory, PatientCaseHistoryReturnModel>()
                .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
                .ForMember(destination => destination.AddictionIds,
                       opts => { opts.MapFrom(source => source.AddictionIds.Trim()); })
                .ForMember(destination => destination.FamilyHistoryIds,
                       opts => { opts.MapFrom(source => source.FamilyHistoryIds.Trim()); })
                ;

            // Uses the same three rules as the return-model map above; change both together so the
            // report and API outputs stay consistent.
            CreateMap<PatientCaseHistory, CaseHistoryReportModel>()
                .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
                .ForMember(destination => destination.AddictionIds,
                       opts => { opts.MapFrom(source => source.AddictionIds.Trim()); })
                .ForMember(destination => destination.FamilyHistoryIds,
                       opts => { opts.MapFrom(source => source.FamilyHistoryIds.Trim()); })
                ;

            // Both ends of the period are formatted separately; the model carries no time of day.
            CreateMap<MedicalHistory, MedicalHistoryModel>()
               .ForMember(destination => destination.FromDate,
                      opts => { opts.MapFrom(source => source.FromDate.ToString("dd-MM-yyyy")); })
               .ForMember(destination => destination.ToDate,
                      opts => { opts.MapFrom(source => source.ToDate.ToString("dd-MM-yyyy")); })
               ;

            CreateMap<Medications, MedicationsModel>()
              .ForMember(destination => destination.StartDate,
                     opts => { opts.MapFrom(source => source.StartDate.ToString("dd-MM-yyyy")); })
              ;

            // Only SurgeryDate needs a rule; other members copy by name.
            CreateMap<Surgery, SurgeryModel>()
              .ForMember(destination => destination.SurgeryDate,
                     opts => { opts.MapFrom(source => source.SurgeryDate.ToString("dd-MM-yyyy")); })
              ;

            CreateMap<DAL.Entites.CodeType, CodeTypesModel>();
            CreateMap<CodeValue, CodeValuesModel>();
            CreateMap<AppGlobalSettings, AppGlobalSettingsModels>();

            // ParseExact accepts only the "dd-MM-yyyy" layout, so "05-03-2021" gives 5 March 2021
            // while "2021-03-05" throws FormatException. DoSmoke and DoDrink are true when
            // AddictionIds contains the matching enum member's hash code, which for an int-based
            // enum equals its numeric value.
            CreateMap<PatientCaseHistoryModel, PatientCaseHistory>()
                .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => DateTime.ParseExact(source.DOB, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
                .ForMember(d => d.DoSmoke,
                        opts => { opts.MapFrom(s => s.AddictionIds.Contains(AddictionCTEnum.Smoking.GetHashCode())); })
                .ForMember(d => d.DoDrink,
                        opts => { opts.MapFrom(s => s.AddictionIds.Contains(AddictionCTEnum.Alcohol.GetHashCode())); })
                ;

            // Reverse of the MedicalHistory map; text produced by that map parses back to the same
            // date at midnight.
            CreateMap<MedicalHistoryModel, MedicalHistory>()
               .ForMember(destination => destination.FromDate,
                      opts => { opts.MapFrom(source => DateTime.ParseExact(source.FromDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
               .ForMember(destination => destination.ToDate,
                      opts => { opts.MapFrom(source => DateTime.ParseExact(source.ToDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
               ;

            // Reverse of the Medications map; a StartDate in any other layout throws during
            // mapping.
            CreateMap<MedicationsModel, Medications>()
              .ForMember(destination => destination.StartDate,
                     opts => { opts.MapFrom(source => DateTime.ParseExact(source.StartDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
              ;

            CreateMap<SurgeryModel, Surgery>()
              .ForMember(destination => destination.SurgeryDate,
                     opts => { opts.MapFrom(source => DateTime.ParseExact(source.SurgeryDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
              ;

            CreateMap<SubscriptionDtlsProjection, SubscriptionDtlsModel>();

            CreateMap<NotificationDetailsModel, NotificationDetails>();
            CreateMap<NotificationDetails, NotificationDetailsModel>();

            // LogDate keeps only the date part, so a log taken at 18:40 on 5 March 2021 reads
            // "05-03-2021".
            CreateMap<PatientDailyLog, PatientDailyLogModel>()
                .ForMember(destination => destination.LogDate,
                       opts => { opts.MapFrom(source => source.LogDate.ToString("dd-MM-yyyy")); })
            ;

            // Parsing the text produced by the map above gives the original day at 00:00, not the
            // original time.
            CreateMap<PatientDailyLogModel, PatientDailyLog>()
                .ForMember(destination => destination.LogDate,
                       opts => { opts.MapFrom(source => DateTime.ParseExact(source.LogDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
                ;

            // No LogDate rule here, so the OData model receives the member by name without the
            // text formatting used above.
            CreateMap<PatientDailyLog, PatientDailyLogOdataModel>();

            // TestDate is formatted the same way as the other report dates.
            CreateMap<PatientLabReport, PatientLabReportModel>()
                .ForMember(destination => destination.TestDate,
                       opts => { opts.MapFrom(source => source.TestDate.ToString("dd-MM-yyyy")); })
            ;

            CreateMap<PatientLabReportModel, PatientLabReport>()
                .ForMember(destination => destination.TestDate,
                       opts => { opts.MapFrom(source => DateTime.ParseExact(source.TestDate, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
                ;

            // Like the daily-log OData map, this copies members by name with no date conversion.
            CreateMap<PatientLabReport, PatientLabReportOdataModel>();

            // MessageDate and TimeStamp both come from CreatedOn. "h:mm:ss tt" is a 12-hour clock
            // without a leading zero on the hour plus the AM/PM designator; no culture is passed,
            // so the current culture supplies that designator, giving "2:05:09 PM" for 14:05:09
            // under en-US.
            CreateMap<ChatMessage, ChatMessageModel>()
              .ForMember(destination => destination.MessageDate,
                       opts => { opts.MapFrom(source => source.CreatedOn.ToString("dd-MM-yyyy")); })
              .ForMember(destination => destination.TimeStamp,
                       opts => { opts.MapFrom(source => source.CreatedOn.ToString("h:mm:ss tt")); })
            ;

            CreateMap<ChatMessage, ChatUserModel>();

            // Same two CreatedOn rules as the ChatMessageModel map; keep their formats identical.
            CreateMap<ChatMessage, ChatResponseModel>()
              .ForMember(destination => destination.MessageDate,
                       opts => { opts.MapFrom(source => source.CreatedOn.ToString("dd-MM-yyyy")); })
              .ForMember(destination => destination.TimeStamp,
                       opts => { opts.MapFrom(source => source.CreatedOn.ToString("h:mm:ss tt")); })
            ;

            // PhoneNo is trimmed in both directions, so " 12345 " is stored and returned as
            // "12345".
            CreateMap<VisitorModel, UserProfile>()
              .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            ;

            CreateMap<UserProfile, VisitorModel>()
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            ;

            // The visitor maps below copy members by name in both directions with no conversions.
            CreateMap<VisitorModel, VistorPatientMap>();
            CreateMap<VistorPatientMap, VisitorModel>();
            CreateMap<VisitorModelProjection, VisitorModel>();
            CreateMap<VisitorModel, VisitorModelProjection>();

            CreateMap<VisitorModelProjection, VisitorReturnModel>();

            // GenderVal goes through Enum.Parse on Gender's text: a stored number that matches a
            // member becomes that member's name. An undefined number comes back as its digits.
            // Text that is neither a name nor a number throws ArgumentException.
            CreateMap<UserProfile, UserProfileDoctor>()
            .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            .ForMember(d => d.GenderVal,
                       opts => { opts.MapFrom(s => Enum.Parse(typeof(GenderEnum), s.Gender.ToString()).ToString()); })
            ;

            // The reverse direction sets only PhoneNo explicitly; all other members, DOB included,
            // fall back to name matching.
            CreateMap<UserProfileDoctor, UserProfile>()
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            ;

            // Repeats the three rules of the doctor map; the role-specific maps are meant to
            // render DOB, PhoneNo and GenderVal alike.
            CreateMap<UserProfile, UserProfileEducator>()
            .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            .ForMember(d => d.GenderVal,
                       opts => { opts.MapFrom(s => Enum.Parse(typeof(GenderEnum), s.Gender.ToString()).ToString()); })
            ;

            CreateMap<UserProfileEducator, UserProfile>()
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            ;

            // Same DOB, PhoneNo and GenderVal rules as the doctor and educator maps.
            CreateMap<UserProfile, UserProfilePatient>()
            .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            .ForMember(d => d.GenderVal,
                       opts => { opts.MapFrom(s => Enum.Parse(typeof(GenderEnum), s.Gender.ToString()).ToString()); })
            ;

            CreateMap<UserProfilePatient, UserProfile>()
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            ;

            // The general profile model follows the same three rules as the role-specific maps.
            CreateMap<UserProfile, UserProfileModel>()
            .ForMember(destination => destination.DOB,
                       opts => { opts.MapFrom(source => source.DOB.ToString("dd-MM-yyyy")); })
            .ForMember(destination => destination.PhoneNo,
                       opts => { opts.MapFrom(source => source.PhoneNo.Trim()); })
            .ForMember(d => d.GenderVal,
                       opts => { opts.MapFrom(s => Enum.Parse(typeof(GenderEnum), s.Gender.ToString()).ToString()); })
            ;

            // Update and feedback maps copy members by name only.
            CreateMap<UpdateUserProfileModel, UserProfile>();
            CreateMap<UserFeedbackModel, UserFeedback>();
            CreateMap<UserFeedback, UserFeedbackModel>();

            // Missing subscription dates become empty text instead of throwing. Both criticality
            // codes are turned into PatientStatus member names the same way GenderVal is built
            // above.
            CreateMap<SubscriptionReportProjection, SubscriptionRprtModel>()
                .ForMember(destination => destination.SubsStartDate,
                       opts => { opts.MapFrom(source => source.SubsStartDate.HasValue ? source.SubsStartDate.Value.ToString("dd-MM-yyyy") : ""); })
                .ForMember(destination => destination.SubsEndDate,
                       opts => { opts.MapFrom(source => source.SubsEndDate.HasValue ? source.SubsEndDate.Value.ToString("dd-MM-yyyy") : ""); })
                .ForMember(destination => destination.CriticalityStatusInitialStr,
                       opts => { opts.MapFrom(source => Enum.Parse(typeof(PatientStatus), source.CriticalityStatusInitial.ToString()).ToString()); })
                .ForMember(destination => destination.CriticalityStatusFinalStr,
                       opts => { opts.MapFrom(source => Enum.Parse(typeof(PatientStatus), source.CriticalityStatusFinal.ToString()).ToString()); })
           ;

            // Report variant of the daily-log map, with the same LogDate text.
            CreateMap<PatientDailyLog, PatientDailyLogReportModel>()
                .ForMember(destination => destination.LogDate,
                       opts => { opts.MapFrom(source => source.LogDate.ToString("dd-MM-yyyy")); })
            ;

            CreateMap<PatientLabReport, PatientLabRepReportModel>()
                .ForMember(destination => destination.TestDate,
                       opts => { opts.MapFrom(source => source.TestDate.ToString("dd-MM-yyyy")); })
            ;

            // Fills a projection type from log entities, adding the PatientStatus name of each
            // CriticalityStatus.
            CreateMap<PatientCriticalityLog, PatientCriticalityTrendProjection>()
                .ForMember(destination => destination.CriticalityStatusStr,
                       opts => { opts.MapFrom(source => Enum.Parse(typeof(PatientStatus), source.CriticalityStatus.ToString()).ToString()); })
            ;

            // CreatedOn and ModifiedOn are read from their own texts; an empty ModifiedOn stays
            // null. An empty or malformed CreatedOn throws here.
            CreateMap<PatientDietPlanModel, PatientDietPlan>()
                .ForMember(destination => destination.CreatedOn,
                       opts => { opts.MapFrom(source => DateTime.ParseExact(source.CreatedOn, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
                .ForMember(destination => destination.ModifiedOn,
                       opts => { opts.MapFrom(source => string.IsNullOrEmpty(source.ModifiedOn) ? (DateTime?)null : DateTime.ParseExact(source.ModifiedOn, "dd-MM-yyyy", CultureInfo.InvariantCulture)); })
            ;

            // A null ModifiedOn becomes empty text, which the reverse map reads back as null, so
            // an unmodified plan keeps a null ModifiedOn across a round trip.
            CreateMap<PatientDietPlan, PatientDietPlanModel>()
                .ForMember(destination => destination.CreatedOn,
                       opts => { opts.MapFrom(source => source.CreatedOn.ToString("dd-MM-yyyy")); })
                .ForMember(destination => destination.ModifiedOn,
                       opts => { opts.MapFrom(source => source.ModifiedOn.HasValue ? source.ModifiedOn.Value.ToString("dd-MM-yyyy") : ""); })
            ;

            // Both dates are nullable here and become empty text when missing; only this
            // entity-to-model direction is declared.
            CreateMap<TermsConditionMst, TermsConditionMstModel>()
               .ForMember(destination => destination.CreatedOn,
                      opts => { opts.MapFrom(source => source.CreatedOn.HasValue ? source.CreatedOn.Value.ToString("dd-MM-yyyy") : ""); })
               .ForMember(destination => destination.ModifiedOn,
                      opts => { opts.MapFrom(source => source.ModifiedOn.HasValue ? source.ModifiedOn.Value.ToString("dd-MM-yyyy") : ""); })
           ;
        }
    }
}
