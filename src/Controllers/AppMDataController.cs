/*
 * Exposes read-only GET endpoints for code types, code values and application global settings, and
 * each one passes a single call through to IAppMDataService. Every action follows the same
 * pattern: it builds a ServiceResponse, awaits the service and marks the response Success. Any
 * exception is logged with its message and becomes an Error response carrying the fixed key
 * "Error_In_Record_Found" instead of the exception text. Actions share nothing but the injected
 * logger and service, so they can be called in any order.
 */
using FenreVel.BAL;
using FenreVel.Common;
using FenreVel.Filters;
using FenreVel.Model;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace FenreVel.Controllers
{
    /// <summary>
    /// Routes resolve to api/AppMData/v1/..., because the [controller] token is replaced by the
    /// class name without its Controller suffix.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public class AppMDataController : BaseController
    {
        private readonly ILogger<AppMDataController> _logger;
        /// <summary>
        /// Source of every result returned here; the controller adds no filtering or caching of its
        /// own.
        /// </summary>
        private readonly IAppMDataService _appMDataService;

        public AppMDataController(ILogger<AppMDataController> logger, IAppMDataService appMDataService)
        {
            _logger = logger;
            _appMDataService = appMDataService;
        }

        /// <summary>
        /// Every action in this class carries the same Authorize filter attribute from
        /// FenreVel.Filters.
        /// </summary>
        [Authorize("")]
        [HttpGet("v1/GetCodeTypes")]
        public async Task<ServiceResponse<List<CodeTypesModel>>> GetCodeTypes()
        {
            // The envelope starts with a default result and status. The try block sets both, or
            // the catch sets the error fields, so callers get an envelope rather than an unhandled
            // exception from this action.
            ServiceResponse<List<CodeTypesModel>> serviceResponse = new ServiceResponse<List<CodeTypesModel>>();
            try
            {
                serviceResponse.result = await _appMDataService.GetCodeTypes();
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                // The exception text goes only to the log. The client sees this key and the Error
                // status, and result keeps its default, which is null for the list.
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetCodeTypeById/{CodeTypeId}")]
        public async Task<ServiceResponse<CodeTypesModel>> GetCodeTypeById(long CodeTypeId)
        {
            ServiceResponse<CodeTypesModel> serviceResponse = new ServiceResponse<CodeTypesModel>();
            try
            {
                // Whether an unknown id yields null or throws is up to the service. Only a thrown
                // exception is turned into Error here; a null comes back as Success.
                serviceResponse.result = await _appMDataService.GetCodeTypeById(CodeTypeId);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetCodeValues")]
        public async Task<ServiceResponse<List<CodeValuesModel>>> GetCodeValues()
        {
            ServiceResponse<List<CodeValuesModel>> serviceResponse = new ServiceResponse<List<CodeValuesModel>>();
            try
            {
                serviceResponse.result = await _appMDataService.GetCodeValues();
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetCodeValueById/{CodeValueId}")]
        public async Task<ServiceResponse<CodeValuesModel>> GetCodeValueById(long CodeValueId)
        {
            ServiceResponse<CodeValuesModel> serviceResponse = new ServiceResponse<CodeValuesModel>();
            try
            {
                // Same flow as the code type lookup, keyed by the route's CodeValueId.
                serviceResponse.result = await _appMDataService.GetCodeValueById(CodeValueId);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetAppGlobalSettings")]
        public async Task<ServiceResponse<List<AppGlobalSettingsModels>>> GetAppGlobalSettings()
        {
            ServiceResponse<List<AppGlobalSettingsModels>> serviceResponse = new ServiceResponse<List<AppGlobalSettingsModels>>();
            try
            {
                serviceResponse.result = await _appMDataService.GetAppGlobalSettings();
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetAppGlobalSettingsById/{AppGlobalSettingsId}")]
        public async Task<ServiceResponse<AppGlobalSettingsModels>> GetAppGlobalSettingsById(long AppGlobalSettingsId)
        {
            ServiceResponse<AppGlobalSettingsModels> serviceResponse = new ServiceResponse<AppGlobalSettingsModels>();
            try
            {
                // Settings are looked up by the long id from the route; a null from the service is
                // still reported as Success.
                serviceResponse.result = await _appMDataService.GetAppGlobalSettingsById(AppGlobalSettingsId);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }

        [Authorize("")]
        [HttpGet("v1/GetCodeValueByCodeTypeId/{CodeTypeId}")]
        public async Task<ServiceResponse<List<CodeValuesModel>>> GetCodeValueByCodeTypeId(long CodeTypeId)
        {
            ServiceResponse<List<CodeValuesModel>> serviceResponse = new ServiceResponse<List<CodeValuesModel>>();
            try
            {
                // Lists the code values of one code type. An id with no values still returns
                // Success with whatever the service gives back, since only exceptions are mapped
                // to Error.
                serviceResponse.result = await _appMDataService.GetCodeValueByCodeTypeId(CodeTypeId);
                serviceResponse.apiResponseStatus = APIResponseStatus.Success;
            }
            catch (Exception ex)
            {
                serviceResponse.ErrorMessage = "Error_In_Record_Found";
                serviceResponse.apiResponseStatus = APIResponseStatus.Error;
                _logger.LogError(ex, ex.Message);
            }
            return serviceResponse;
        }
    }
}
