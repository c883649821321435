/*
 * Reads reference data (code types, code values and global application settings) from their
 * repositories and returns it as model objects. Each method awaits one repository query, then
 * passes the entity or entity collection to AutoMapper, which needs a map from each entity type to
 * its model type. Collection results are mapped as ICollection and then copied into a List to fit
 * the return types. The service keeps no state beyond its injected dependencies and never writes
 * data, so its methods can be called in any order.
 */
using AutoMapper;
using FenreVel.DAL.Entites;
using FenreVel.DAL.IRepositories;
using FenreVel.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FenreVel.BAL
{
    public class AppMDataService : BaseService, IAppMDataService
    {
        private readonly ILogger<AppMDataService> _logger;
        private readonly IMapper _mapper;
        private readonly ICodeTypeRepository _codeTypeRepo;
        private readonly ICodeValueRepository _codeValueRepo;
        private readonly IAppGlobalSettingsRepository _appGlobalSettingsRepo;
        /// <summary>
        /// All collaborators arrive through constructor injection and are stored as they are.
        /// </summary>
        public AppMDataService(
                                ILogger<AppMDataService> logger,
                                IMapper mapper
                                , ICodeTypeRepository codeTypeRepo
                                , ICodeValueRepository codeValueRepo
                                , IAppGlobalSettingsRepository appGlobalSettingsRepo
            )
        {
            this._logger = logger;
            this._mapper = mapper;
            this._codeTypeRepo = codeTypeRepo;
            this._codeValueRepo = codeValueRepo;
            this._appGlobalSettingsRepo = appGlobalSettingsRepo;
        }
        #region CodeType
        public async Task<List<CodeTypesModel>> GetCodeTypes()
        {
            var CodeTypeEntites = await _codeTypeRepo.GetAllAsync();
            // AutoMapper maps the collection element by element through the CodeType to
            // CodeTypesModel map, and ToList then copies the result into a List for the return
            // type.
            return _mapper.Map<ICollection<CodeType>, ICollection<CodeTypesModel>>(CodeTypeEntites).ToList();
        }
        public async Task<CodeTypesModel> GetCodeTypeById(long CodeTypeId)
        {
            var CodeTypeEntite = await _codeTypeRepo.GetSingleAysnc(x => x.CodeTypeId == CodeTypeId);
            return _mapper.Map<CodeType, CodeTypesModel>(CodeTypeEntite);
        }
        #endregion CodeType
        #region CodeValue
        public async Task<List<CodeValuesModel>> GetCodeValues()
        {
            var CodeValueEntites = await _codeValueRepo.GetAllAsync();
            return _mapper.Map<ICollection<CodeValue>, ICollection<CodeValuesModel>>(CodeValueEntites).ToList();
        }
        public async Task<CodeValuesModel> GetCodeValueById(long CodeValueId)
        {
            var CodeValueEntite = await _codeValueRepo.GetSingleAysnc(x => x.CodeValueId == CodeValueId);
            return _mapper.Map<CodeValue, CodeValuesModel>(CodeValueEntite);
        }
        public async Task<List<CodeValuesModel>> GetCodeValueByCodeTypeId(long CodeTypeId)
        {
            // This follows the same mapping path as GetCodeValues, but only for the code values of
            // one code type.
            var CodeValueEntites = await _codeValueRepo.GetAllByConditionAsync(x => x.CodeTypeId == CodeTypeId);
            return _mapper.Map<ICollection<CodeValue>, ICollection<CodeValuesModel>>(CodeValueEntites).ToList();
        }
        #endregion CodeValue
        #region AppGlobalSettings
        public async Task<List<AppGlobalSettingsModels>> GetAppGlobalSettings()
        {
            var AppGlobalSettingsEntites = await _appGlobalSettingsRepo.GetAllAsync();
            return _mapper.Map<ICollection<AppGlobalSettings>, ICollection<AppGlobalSettingsModels>>(AppGlobalSettingsEntites).ToList();
        }
        public async Task<AppGlobalSettingsModels> GetAppGlobalSettingsById(long AppGlobalSettingsId)
        {
            // The lookup by id follows the same await-then-map pattern as GetCodeTypeById and
            // GetCodeValueById.
            var AppGlobalSettingsEntite = await _appGlobalSettingsRepo.GetSingleAysnc(x => x.AppGlobalSettingsId == AppGlobalSettingsId);
            return _mapper.Map<AppGlobalSettings, AppGlobalSettingsModels>(AppGlobalSettingsEntite);
        }
        #endregion AppGlobalSettings
    }
}
