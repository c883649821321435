/*
 * Maps one User_Profile row, a single record shape for every user type. It holds the user's
 * identity, role, password field, name, address and contact details. It also stores date of birth,
 * gender, three criticality codes and JSON qualification, certification and work-experience
 * details. An active flag, audit fields and a terms-and-conditions version string complete the
 * row.
 */
using FluentValidation;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection.Metadata;

namespace FenreVel.DAL.Entites
{
    [Table("User_Profile")]
    public class UserProfile
    {
        public UserProfile()
        {}
        /// <summary>
        /// Not generated, so the application must assign a unique Guid before inserting.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Guid UserId { get; set; }
        /// <summary>
        /// A separate long from the Guid key; this mapping configures no generation or uniqueness
        /// for it.
        /// </summary>
        public long UserPublicId { get; set; }
        public int UserType { get; set; }
        public int RoleId { get; set; }
        public string Password { get; set; }
        public int Salutation { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public int PinCode { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public DateTime DOB { get; set; }
        public int Gender { get; set; }
        public string ProfilePhotoUrl { get; set; }
        /// <summary>
        /// The three criticality integers are stored independently, and nothing here derives one
        /// from another.
        /// </summary>
        public int CriticalityStatus { get; set; }
        public int CriticalityStatusInitial { get; set; }
        public int CriticalityStatusFinal { get; set; }
        /// <summary>
        /// These json columns hold raw JSON text that EF does not parse, so callers serialize and
        /// deserialize them.
        /// </summary>
        [Column(TypeName = "json")]
        public string QualifDetails { get; set; }
        [Column(TypeName = "json")]
        public string CertDetails { get; set; }
        [Column(TypeName = "json")]
        public string WorkExpDetails { get; set; }
        public string RegisterReason { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public Guid CreatedBy { get; set; }
        public Guid? ModifiedBy { get; set; }
        public string TermConditionVersion { get; set; }
    }
}
