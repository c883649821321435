/*
 * Validates a patient case history only inside the MedicalLog rule set, so these rules run only
 * when a caller asks for that set by name.
 */
using FluentValidation;

namespace FenreVel.ModelValidators
{
    public class PatientCaseHistoryModelValidator :AbstractValidator<FenreVel.Model.PatientCaseHistoryModel>
    {
        public PatientCaseHistoryModelValidator()
        {
            RuleSet("MedicalLog", () =>
            {
               
                // The Stop cascade skips the enum check once NotNull fails; otherwise Gender must
                // be a defined GenderEnum value.
                RuleFor(x => x.Gender).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty")
                    .Custom((Gender, context) =>
                    {
                        if (!CommonValidator.CheckEnumType(typeof(FenreVel.Common.GenderEnum), Gender))
                        {
                            context.AddFailure("Gender is invalid");
                        }
                    });

                // DOB gets only a not-null check, with no range or format rule.
                RuleFor(x => x.DOB).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty");
                
            });

        }
    }
}
