/*
 * Declares asynchronous reads of master lookup data: code types, code values and global
 * application settings. Each can be fetched as a full list or by its long id, and code values can
 * also be fetched by their owning code type.
 */
using FenreVel.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreVel.BAL
{
    public interface IAppMDataService
    {
        Task<List<CodeTypesModel>> GetCodeTypes();
        Task<CodeTypesModel> GetCodeTypeById(long CodeTypeId);
        Task<List<CodeValuesModel>> GetCodeValues();
        Task<CodeValuesModel> GetCodeValueById(long CodeValueId);
        Task<List<AppGlobalSettingsModels>> GetAppGlobalSettings();
        Task<AppGlobalSettingsModels> GetAppGlobalSettingsById(long AppGlobalSettingsId);
        Task<List<CodeValuesModel>> GetCodeValueByCodeTypeId(long CodeTypeId);
    }
}
