using System;
namespace FenreVel.Common
{
    /// <summary>
    /// Maps exactly one user id to a fixed doctor id; every other id passes through unchanged.
    /// </summary>
    public class EvmebexCommonUtility
    {

        public static Guid GetImpersonatedDoctorId(Guid UserIdTobeImpersonate)
        {
            if (UserIdTobeImpersonate == Guid.Parse("2ae26d23-2569-4ac4-ad1a-e895e1a05336"))
            {
                return Guid.Parse("2b26dbe7-9309-48ca-96c8-7b56ad595bd7");
            }
            return UserIdTobeImpersonate;  
        }

    }
}
