/*
 * Validates a RegisterUserProfileModel with FluentValidation using two named rule sets.
 * "RegisterAll" checks every profile field, and "SubsCodeMissing" checks only SubsCode. A rule set
 * runs only when the caller asks for it by name, so the caller decides which checks apply. Enum,
 * length and type checks are passed to CommonValidator, and the checks that depend on user type
 * are passed to CheckValueExist.
 */
using FluentValidation;
using FenreVel.Common;
using FenreVel.Model;
using System;

namespace FenreVel.ModelValidators
{
    /// <summary>
    /// class for all condition of register user
    /// </summary>
    public class RegisterUserProfileModelValidator : AbstractValidator<RegisterUserProfileModel>
    {
        public RegisterUserProfileModelValidator()
        {
            // Each rule below that uses Cascade(CascadeMode.Stop) runs its Custom check only after
            // NotNull passes, so a null value produces only the "null or empty" message and no
            // second failure.
            RuleSet("RegisterAll", () =>
            {
                #region all type check and preset check
                // The Custom lambda adds a failure when CommonValidator.CheckEnumType rejects the
                // value for UserTypeEnum; RoleId and Gender follow the same pattern with their own
                // enums.
                RuleFor(x => x.UserType).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((UserType, context) =>
                {
                    if (!CommonValidator.CheckEnumType(typeof(UserTypeEnum), UserType))
                    {
                        context.AddFailure("User Type is invalid");
                    }
                });
                RuleFor(x => x.RoleId).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((RoleId, context) =>
                {
                    if (!CommonValidator.CheckEnumType(typeof(RoleEnum), RoleId))
                    {
                        context.AddFailure("Role Type is invalid");
                    }
                });
                RuleFor(x => x.Password).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.Salutation).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.FirstName).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.MiddleName).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.LastName).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.Street).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.City).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.State).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.Country).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.PinCode).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((PinCode, context) =>
                {
                    // The expected length of 6 is passed to CommonValidator.CheckLength, and a
                    // rejected PinCode adds a single failure.
                    if (!CommonValidator.CheckLength(6, PinCode))
                    {
                        context.AddFailure("PinCode length is invalid");
                    }
                });
                // AspNetCoreCompatible mode only checks the shape of the text around the @ sign,
                // so the accepted addresses are broad.
                RuleFor(x => x.Email).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible).WithMessage("{PropertyName} is invalid email");
                RuleFor(x => x.PhoneNo).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((PhoneNo, context) =>
                {
                    // PhoneNo and DOB reach CommonValidator.checkType, with int and DateTime as
                    // the target types, only when they are not null.
                    if (!CommonValidator.checkType(typeof(int), PhoneNo))
                    {
                        context.AddFailure("Phone No type is invalid");
                    }
                });
                RuleFor(x => x.DOB).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((DOB, context) =>
                {
                    if (!CommonValidator.checkType(typeof(DateTime), DOB))
                    {
                        context.AddFailure("DOB type is invalid");
                    }
                });
                RuleFor(x => x.Gender).Cascade(CascadeMode.Stop).NotNull().WithMessage("{PropertyName} is null or empty").Custom((Gender, context) =>
                {
                    if (!CommonValidator.CheckEnumType(typeof(GenderEnum), Gender))
                    {
                        context.AddFailure("Gender is invalid");
                    }
                });
                RuleFor(x => x.QualifDetails).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.CertDetails).NotEmpty().WithMessage("{PropertyName} is null or empty");
                RuleFor(x => x.WorkExpDetails).NotEmpty().WithMessage("{PropertyName} is null or empty");
                // UserType and SubsCode are projected into one anonymous object so a single Must
                // rule can see both values at once. For example, a patient with SubsCode "" fails,
                // while any other user type passes even when SubsCode is null.
                RuleFor(x => new { x.UserType, x.SubsCode }).Must(y => CheckValueExist(y.UserType, y.SubsCode)).WithMessage("Plesae provide subscription code");
                RuleFor(x => new { x.UserType, x.RegisterReason }).Must(y => CheckValueExist(y.UserType, y.RegisterReason)).WithMessage("Plesae provide reason for registration");

                #endregion all type check and preset check
            });
            // This rule set is independent of RegisterAll, so if a caller runs both, a patient
            // with an empty SubsCode gets two failures.
            RuleSet("SubsCodeMissing", () =>
            {
                // for plan type it is empty but when user provide the value it should not be empty also
                RuleFor(x => x.SubsCode).NotEmpty().WithMessage("{PropertyName} is null or empty");
            });
        }
        /// <summary>
        /// A result of false is returned only when UserType matches
        /// UserTypeEnum.Patients.GetHashCode() and value is null or empty. For an int-backed enum,
        /// GetHashCode returns the member's numeric value, so this compares UserType with that
        /// number.
        /// </summary>
        private bool CheckValueExist(int UserType, string value)
        {
            if (UserType == UserTypeEnum.Patients.GetHashCode() && string.IsNullOrEmpty(value))
            {
                return false;
            }
            return true;
        }
    }
}
