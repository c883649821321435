/*
 * Replaces the super-admin user id with the fixed doctor user id; any other id is returned
 * unchanged.
 */
using System;
namespace FenreVel.Common
{
    public class EvmebexCommonUtility
    {

        public static Guid GetImpersonatedDoctorId(Guid UserIdTobeImpersonate)
        {
            if (UserIdTobeImpersonate == Guid.Parse(AppConstants.Super_Admin_User_GUID))
            {
                return Guid.Parse(AppConstants.Doctor_User_GUID);
            }
            return UserIdTobeImpersonate;  
        }

    }
}
